using System;

namespace WcsShare.Util
{
    /// <summary>
    /// Byte array conversions for log texts.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// The bytes as one hex string, e.g. "0x01AB" or, without the prefix, "01AB".
        /// </summary>
        public static string Bytes2HexStr(byte[] data, bool zeroXPrefix)
        {
            return (zeroXPrefix ? "0x" : "") + BitConverter.ToString(data).Replace("-", "");
        }
    }
}
