using System;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// The one-byte checksum of the device frames and of the block-transfer blocks. The central's
    /// own algorithm is not known; this is the program's own plain checksum: the sum of all bytes,
    /// modulo 256.
    /// </summary>
    public static class IxdalinCRC
    {
        public static byte Get(ArraySegment<byte> data)
        {
            byte sum = 0;
            for (int i = data.Offset; i < data.Offset + data.Count; i++)
            {
                sum += data.Array[i];
            }
            return sum;
        }
    }
}
