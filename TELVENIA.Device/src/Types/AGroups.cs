/*
 * Holds a 16-bit alarm-group mask as two little-endian bytes, and converts it implicitly to and
 * from ushort and byte[] so the same value can be set from a number and written into a byte
 * buffer. Equality and hashing both go through the ushort form, so two instances with the same
 * bits compare equal.
 */
using MiscUtil.Conversion;
using System;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class AGroups : ICloneable
    {
        /// <summary>
        /// All sets every one of the 16 bits (0xFFFF) and None sets none.
        /// </summary>
        public static readonly AGroups All = new AGroups(ushort.MaxValue);
        public static readonly AGroups None = new AGroups(ushort.MinValue);
        public static readonly AGroups HomeReact = new AGroups(0x4003);
        public static readonly AGroups HomeReportManual = new AGroups(0x8003);
        public static readonly AGroups HomeReportAutomatic = new AGroups(0x8001);
        /// <summary>
        /// The react bit without any group: only what the central itself controls (value chosen
        /// here).
        /// </summary>
        public static readonly AGroups CentralControlledOnly = new AGroups(0x4000);

        // serialized data
        private readonly byte[] _ag;

        // constructors
        public AGroups(byte[] ag)
        {
            _ag = ag;
            // Only a two-byte array is accepted; any other length throws
            // ArgumentOutOfRangeException.
            if (ag.Length != 2)
            {
                throw new ArgumentOutOfRangeException(Strings.ErrorAlarmGroupsLength);
            }
        }

        public AGroups(ushort ag)
        {
            // Little-endian, so 0x4003 is stored as { 0x03, 0x40 }.
            _ag = EndianBitConverter.Little.GetBytes(ag);
        }

        // implicit conversions
        public static implicit operator byte[] (AGroups ag)
        {
            return ag._ag;
        }

        public static implicit operator ushort (AGroups ag)
        {
            // A null instance converts to 0, the same value as None.
            if (ag == null)
            {
                return 0;
            }
            return EndianBitConverter.Little.ToUInt16(ag._ag, 0);
        }

        public static implicit operator AGroups(byte[] ag)
        {
            return new AGroups(ag);
        }

        public static implicit operator AGroups(ushort ag)
        {
            return new AGroups(ag);
        }

        public override string ToString()
        {
            // Prints all 16 bits, most significant first and padded with zeros, so 0x4003 gives
            // "b0100000000000011".
            return string.Format("b{0}",
                Convert.ToString(EndianBitConverter.Little.ToUInt16(_ag, 0), 2).PadLeft(16, '0'));
        }

        public bool Equals(AGroups other)
        {
            if (other == null) return false;
            return (ushort)other == (ushort)this;
        }

        public override bool Equals(Object other)
        {
            if (other is AGroups)
            {
                return Equals((AGroups)other);
            }
            // Any object that is not an AGroups falls back to object equality.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return ((ushort)this).GetHashCode();
        }

        public object Clone()
        {
            return new AGroups(_ag);
        }
    }
}
