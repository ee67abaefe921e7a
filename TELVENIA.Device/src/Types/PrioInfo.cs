/*
 * Holds a two-byte priority value in little-endian order. It converts to and from ushort and
 * byte[], compares equal by numeric value and prints as four hex digits. Example: 0x0102 is stored
 * as 02 01 and prints "0102".
 */
using System;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class PrioInfo : IEquatable<PrioInfo>
    {
        private readonly Byte[] _pi;

        /// <summary>
        /// The array is kept by reference; any length other than 2 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public PrioInfo(byte[] pi)
        {
            _pi = pi;
            if (pi.Length != 2)
                throw new ArgumentOutOfRangeException(Strings.ErrorAlarmGroupsLength);
        }
        public PrioInfo(ushort pi)
            : this(EndianBitConverter.Little.GetBytes(pi))
        { }

        public static implicit operator Byte[](PrioInfo pi)
        {
            return pi._pi;
        }
        public static implicit operator UInt16(PrioInfo pi)
        {
            return EndianBitConverter.Little.ToUInt16(pi._pi, 0);
        }

        public static implicit operator PrioInfo(byte[] pi)
        {
            return new PrioInfo(pi);
        }
        public static implicit operator PrioInfo(ushort pi)
        {
            return new PrioInfo(pi);
        }

        public override String ToString()
        {
            return String.Format("{0:X4}", EndianBitConverter.Little.ToUInt16(_pi, 0));
        }

        public bool Equals(PrioInfo other)
        {
            if (other == null)
                return false;;
            // Compares the decoded values, so two instances built from different arrays with the
            // same bytes are equal.
            return (UInt16)this == (UInt16)other;
        }
        public override bool Equals(object other)
        {
            if (other is PrioInfo)
                return Equals((PrioInfo)other);
            // For anything that is not a PrioInfo, this falls back to object.Equals, which is
            // reference equality, so it gives false.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // The hash is value-based, so equal instances hash alike. This
            // matters in hash-based collections.
            return ((UInt16)this).GetHashCode();
        }
    }
}
