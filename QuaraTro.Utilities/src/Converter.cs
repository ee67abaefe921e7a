using System;
using System.Linq;

namespace QuaraTro.Utilities
{
    /// <summary>
    /// Conversions between bytes and hex strings.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Turns a string of hex digits into bytes; an odd count gets a leading zero.
        /// </summary>
        public static byte[] HexStr2Bytes(string hex)
        {
            hex = hex.Trim();
            if (hex.Length % 2 != 0)
            {
                hex = "0" + hex;
            }
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Writes bytes as space separated hex, each with "0x" in front when zeroXPrefix is set.
        /// </summary>
        public static string Bytes2HexStr(this byte[] data, bool zeroXPrefix)
        {
            return string.Join(" ", data.Select(b => (zeroXPrefix ? "0x" : "") + b.ToString("X2")));
        }
    }
}
