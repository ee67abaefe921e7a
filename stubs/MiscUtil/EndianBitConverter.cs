// Stand-in for MiscUtil's EndianBitConverter (MiscUtil is not served here): only the
// little-endian converter and the members this program calls, written from its callers.
using System;

namespace MiscUtil.Conversion
{
    /// <summary>
    /// Converts between integers and their bytes in a fixed byte order.
    /// </summary>
    public abstract class EndianBitConverter
    {
        /// <summary>
        /// The little-endian converter (least significant byte first).
        /// </summary>
        public static LittleEndianBitConverter Little { get; } = new LittleEndianBitConverter();

        /// <summary>
        /// True when the least significant byte comes first.
        /// </summary>
        public abstract bool IsLittleEndian { get; }

        public byte[] GetBytes(short value) { return GetBytes((ulong)(ushort)value, 2); }
        public byte[] GetBytes(ushort value) { return GetBytes(value, 2); }
        public byte[] GetBytes(int value) { return GetBytes((ulong)(uint)value, 4); }
        public byte[] GetBytes(uint value) { return GetBytes(value, 4); }
        public byte[] GetBytes(long value) { return GetBytes((ulong)value, 8); }
        public byte[] GetBytes(ulong value) { return GetBytes(value, 8); }

        public short ToInt16(byte[] value, int startIndex) { return (short)ToUInt64(value, startIndex, 2); }
        public ushort ToUInt16(byte[] value, int startIndex) { return (ushort)ToUInt64(value, startIndex, 2); }
        public int ToInt32(byte[] value, int startIndex) { return (int)ToUInt64(value, startIndex, 4); }
        public uint ToUInt32(byte[] value, int startIndex) { return (uint)ToUInt64(value, startIndex, 4); }

        private byte[] GetBytes(ulong value, int size)
        {
            var bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                bytes[IsLittleEndian ? i : size - 1 - i] = (byte)(value >> (8 * i));
            }
            return bytes;
        }

        private ulong ToUInt64(byte[] value, int startIndex, int size)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            if (startIndex < 0 || startIndex + size > value.Length)
            {
                throw new ArgumentOutOfRangeException("startIndex");
            }
            ulong result = 0;
            for (int i = 0; i < size; i++)
            {
                result |= (ulong)value[startIndex + (IsLittleEndian ? i : size - 1 - i)] << (8 * i);
            }
            return result;
        }
    }

    /// <summary>
    /// Little-endian byte order.
    /// </summary>
    public sealed class LittleEndianBitConverter : EndianBitConverter
    {
        public override bool IsLittleEndian { get { return true; } }
    }
}
