/*
 * Holds a 4-byte physical id in little-endian order and converts it to and from UInt32 and byte[].
 * ToString prints the id as a decimal number. Example: 0x12345678 is stored as 78 56 34 12.
 */
using System;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class PhysId
    {
        private readonly Byte[] _pid;
        public PhysId(UInt32 pid)
        {
            _pid = EndianBitConverter.Little.GetBytes(pid);
            if (_pid.Length != 4)
                throw new ArgumentOutOfRangeException(Strings.ErrorPhysIdLength);
        }
        /// <summary>
        /// The array is kept by reference, not copied, and any length other than 4 throws.
        /// </summary>
        public PhysId(byte[] pid)
        {
            _pid = pid;
            if (_pid.Length != 4)
                throw new ArgumentOutOfRangeException(Strings.ErrorPhysIdLength);
        }

        /// <summary>
        /// Returns the internal array, so writing to it changes this id.
        /// </summary>
        public static implicit operator Byte[](PhysId pi)
        {
            return pi._pid;
        }
        public static implicit operator UInt32(PhysId pi)
        {
            return EndianBitConverter.Little.ToUInt32(pi._pid, 0);
        }

        public static implicit operator PhysId(byte[] pi)
        {
            return new PhysId(pi);
        }
        public static implicit operator PhysId(UInt32 pi)
        {
            return new PhysId(pi);
        }

        public override String ToString()
        {
            return String.Format("{0}", (UInt32)this);
        }
    }
}
