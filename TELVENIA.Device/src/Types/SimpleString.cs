/*
 * Holds a short zero-terminated text of at most 16 bytes in Windows-1252, which uses one byte per
 * character. Strings are cut to 15 characters and given a terminating zero. Byte arrays are taken
 * as they are, with only the length checked. ToString decodes up to the first zero.
 */
using System;
using System.Text;
using System.Linq;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class SimpleString
    {
        public static readonly Byte MaximumLength = 16;
        private Byte[] _data;
        private Encoding _encoding = Encoding.GetEncoding(1252);
        public SimpleString(Byte[] data)
        {
            // A 16-byte array without a zero is accepted; ToString then decodes all 16 bytes.
            if (data.Length > MaximumLength)
                throw new ArgumentException();
            _data = data;
        }
        public SimpleString(String data)
        {
            if (data == null)
                data = string.Empty;
            // Cutting to 15 characters leaves room for the terminator: a 17-character input
            // becomes 15 bytes plus 0, which is 16 in all. A null string becomes a single zero
            // byte.
            if (data.Length > MaximumLength - 1)
                data = data.Substring(0, (Int32)MaximumLength - 1);
            var bytesdata = new System.Collections.Generic.List<Byte>();
            bytesdata.AddRange(_encoding.GetBytes(data));
            bytesdata.Add(0);

            _data = bytesdata.ToArray();
        }

        public override string ToString()
        {
            Byte[] buf = _data.TakeWhile(d => d != 0x00).ToArray();
            return string.Format("{0}", _encoding.GetString(buf));
        }

        /// <summary>
        /// Returns the internal array without copying it.
        /// </summary>
        public static implicit operator Byte[](SimpleString ss)
        {
            return ss._data;
        }
        public static implicit operator String(SimpleString ss)
        {
            return ss.ToString();
        }

        public static implicit operator SimpleString(Byte[] data)
        {
            return new SimpleString(data);
        }
        public static implicit operator SimpleString(String data)
        {
            return new SimpleString(data);
        }
    }
}
