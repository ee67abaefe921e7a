/*
 * Packs a file name into a fixed 12-byte 8.3 layout: eight name bytes and three extension bytes,
 * padded with spaces, then a zero terminator. Input is uppercased and non-printable bytes become
 * '_'. ToString turns the layout back into a quoted NAME.EXT string. Implicit conversions let byte
 * arrays and strings stand in for a FileName, and let a FileName be passed wherever the raw bytes
 * are needed.
 */
using System;
using System.Linq;
using System.Text;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class FileName
    {
        private byte[] _data;

        /// <summary>
        /// Encoding.ASCII turns characters outside ASCII into '?' before the byte constructor sees
        /// them.
        /// </summary>
        public FileName(string data)
            : this(Encoding.ASCII.GetBytes(data))
        { }

        public FileName(byte[] data)
        {
            // The buffer starts as 11 spaces and a zero, so any slot the input does not reach
            // reads as padding.
            _data = new byte[12];
            for (int i = 0; i < _data.Length - 1; ++i)
                _data[i] = 0x20;
            _data[_data.Length - 1] = 0x00;

            // A '.' jumps the write position to 8 and clears what a longer name spilled there.
            // Characters past 11 are dropped; a raw name without a '.' keeps all 11.
            int fnchars = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                // A zero byte ends the input, so anything after an embedded terminator is ignored.
                if (data[i] == 0x00)
                    break;
                if (data[i] == '.')
                {
                    for (int k = 8; k < 11; ++k)
                        _data[k] = 0x20;
                    fnchars = 8;
                }
                else
                {
                    // The case and range fixes are written back into the caller's array, so a
                    // byte[] passed in is changed in place. Example: "readme.txt" gives "README",
                    // two spaces, "TXT", then 0.
                    if ((data[i] >= 'a') && (data[i] <= 'z'))
                        data[i] = (byte)(data[i] - 0x20); // 'a' - 'A'
                    if ((data[i] < 0x20) || (data[i] > 0x7e))
                        data[i] = (byte)'_';

                    if (fnchars < 11)
                        _data[fnchars++] = data[i];
                }
            }
        }

        public override string ToString()
        {
            // Trimming drops the padding, and the dot is always added, so a name with no extension
            // renders as "A." in quotes.
            string fn = Encoding.ASCII.GetString(_data.Skip(0).Take(8).ToArray()).Trim();
            string ext = Encoding.ASCII.GetString(_data.Skip(8).Take(3).ToArray()).Trim();

            string name = fn + "." + ext;
            return string.Format("\"{0}\"", name);
        }

        /// <summary>
        /// Returns the internal array itself, so writes through the result change this FileName.
        /// </summary>
        public static implicit operator Byte[](FileName fn)
        {
            return fn._data;
        }
        public static implicit operator String(FileName fn)
        {
            return fn.ToString();
        }

        public static implicit operator FileName(Byte[] data)
        {
            return new FileName(data);
        }
        public static implicit operator FileName(String data)
        {
            return new FileName(data);
        }
    }
}
