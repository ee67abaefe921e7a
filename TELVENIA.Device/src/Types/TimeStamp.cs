/*
 * Stores a panel time as 7 packed-BCD bytes: second, minute, hour, day, weekday, month, then the
 * year minus 2000. A 6-byte input is reordered and masked into that layout, with weekday 0.
 * Implicit conversions build the bytes from a DateTime and read a local DateTime back. Reading
 * back ignores the weekday byte.
 */
using System;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class TimeStamp
    {
        private readonly Byte[] _ts;
        public TimeStamp(Byte[] ts)
        {
            // The 6-byte form runs year, month, day, hour, minute, second. The masks clear the
            // high bits of each field before the bytes are laid out in stored order.
            if (ts.Length == 6)
                ts = new byte[7] { (byte)(ts[5] & 0x7f), (byte)(ts[4] & 0x7f), (byte)(ts[3] & 0x3f), (byte)(ts[2] & 0x3f), 0, (byte)(ts[1] & 0x1f), ts[0] };
            if (ts.Length != 7)
                throw new ArgumentOutOfRangeException(Strings.ErrorTimeStampLength);
            _ts = ts;
        }

        public static implicit operator Byte[](TimeStamp ts)
        {
            return ts._ts;
        }
        public static implicit operator TimeStamp(Byte[] ts)
        {
            return new TimeStamp(ts);
        }
        public static implicit operator DateTime(TimeStamp ts)
        {
            // A null TimeStamp gives DateTime.MinValue. Bytes that decode to an impossible date,
            // such as month 0, make the DateTime constructor throw.
            if (ts != null)
            {
                Int32 year = BCD2Int(ts._ts[6]) + 2000;
                Int32 month = BCD2Int(ts._ts[5]);
                Int32 day = BCD2Int(ts._ts[3]);
                Int32 hour = BCD2Int(ts._ts[2]);
                Int32 minute = BCD2Int(ts._ts[1]);
                Int32 sec = BCD2Int(ts._ts[0]);
                return new DateTime(year, month, day, hour, minute, sec, DateTimeKind.Local);
            }
            else
                return DateTime.MinValue;
        }
        public static implicit operator TimeStamp(DateTime dt)
        {
            return new TimeStamp(new Byte[7] {
              Int2BCD(dt.Second),
              Int2BCD(dt.Minute),
              Int2BCD(dt.Hour),
              Int2BCD(dt.Day),
              Int2BCD((int)dt.DayOfWeek),
              Int2BCD(dt.Month),
              Int2BCD(dt.Year - 2000)
            });
        }

        /// <summary>
        /// Converts packed BCD (two BCDs per word) to number
        /// </summary>
        /// <param name="b">Byte with two packed BCDs</param>
        /// <returns>Converted value</returns>
        public static int BCD2Int( byte b ) {
            // Low nibble plus ten times the high nibble: 0x59 gives 59.
            return ( b & 0xf ) + ( ( ( b >> 4 ) & 0xf ) * 10 );
        }

        /// <summary>
        /// Converts numbers into packed BCD (two BCDs per word)
        /// </summary>
        /// <param name="i">Value</param>
        /// <returns>Packed BCD</returns>
        public static byte Int2BCD( int i ) {
            // Tens go into the high nibble and units into the low nibble: 47 gives 0x47.
            return ( byte )( ( i / 10 << 4 ) | ( i % 10 ) );
        }
    }
}
