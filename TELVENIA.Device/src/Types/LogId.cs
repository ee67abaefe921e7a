/*
 * Wraps a one-byte frame address that ProtoBuf serializes as field 1 and that converts to and from
 * byte, uint and int. The byte range decides the kind of address: 0 is central, 255 is broadcast,
 * 129 and above is repeater, and the rest are ordinary devices. ToString numbers each kind in its
 * own way. Equality, hashing and ordering all use the raw byte.
 */
using System;
using ProtoBuf;

namespace TELVENIA.Device.Types
{
    [Serializable, ProtoContract]
    public class LogId : IEquatable<LogId>, IComparable<LogId>
    {
        public static readonly byte Broadcast = 255;
        /// <summary>
        /// Frame addresses: the central unit, the PC as the source of a frame, and the project
        /// EEPROM as the destination of a ResetStartup read.
        /// </summary>
        public static readonly byte Center = 0;
        public static readonly byte PC = 0;
        public static readonly byte ProjectEEPROM = 9;
        /// <summary>
        /// No id: the end of a parent path and an unused I/O module entry (slot 0 is the central's).
        /// </summary>
        public static readonly byte Invalid = 0;
        [ProtoMember(1)] 
        private readonly byte _id;

        public LogId()
        {
            // ProtoBuf requires a default constructor
        }

        /// <summary>
        /// Only the low eight bits are kept, so 300 becomes 44.
        /// </summary>
        public LogId(uint id)
        {
            _id = (byte)id;
        }

        public LogId(byte id)
        {
            _id = id;
        }

        /// <summary>
        /// A null LogId throws NullReferenceException in this conversion and in the int one.
        /// </summary>
        public static implicit operator byte(LogId i)
        {
            return i._id;
        }

        public static implicit operator int(LogId i)
        {
            return i._id;
        }

        public static implicit operator LogId(byte i)
        {
            return new LogId(i);
        }

        public static implicit operator LogId(uint i)
        {
            return new LogId(i);
        }

        public override string ToString()
        {
            if (IsBroadcast)
            {
                return Strings.LogIdBroadcast;
            }

            if (IsCentral)
            {
                // The central unit is shown one-based, so id 0 prints as 1.
                return String.Format(Strings.LogIdCentralFormat, _id + 1);
            }

            // IsRepeater is also true for 255, which is why broadcast is tested first; repeaters
            // count from one, so 129 shows as 1 and 254 as 126.
            if (IsRepeater)
            {
                return String.Format(Strings.LogIdRepeaterFormat, _id + 1 - 129);
            }

            return String.Format(Strings.LogIdFormat, _id);
        }

        public bool IsBroadcast
        {
            get
            {
                return _id == Broadcast;
            }
        }

        public bool IsCentral
        {
            get
            {
                return _id == 0x00;
            }
        }

        public bool IsRepeater
        {
            get
            {
                return _id >= 129;
            }
        }

        /// <summary>
        /// This is true only for ids 1 to 128.
        /// </summary>
        public bool IsOrdinary
        {
            get
            {
                return !IsBroadcast && !IsCentral && !IsRepeater;
            }
        }

        #region IEquatable<LogId> Members

        public override bool Equals(object obj)
        {
            return obj is LogId && Equals((LogId) obj);
        }

        public override int GetHashCode()
        {
            // The id itself is the hash, which stays consistent with Equals.
            return _id;
        }

        public bool Equals(LogId other)
        {
            if (other == null)
            {
                return false;
            }
            return (_id == other._id);
        }

        /// <summary>
        /// Two nulls are equal, and a null left side with a non-null right side is not; otherwise
        /// Equals decides and returns false for a null right side.
        /// </summary>
        public static bool operator ==(LogId lhs, LogId rhs)
        {
            if (Object.ReferenceEquals(lhs, null))
            {
                if (Object.ReferenceEquals(rhs, null))
                {
                    return true;
                }
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(LogId lhs, LogId rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// A null argument throws NullReferenceException instead of sorting first.
        /// </summary>
        public int CompareTo(LogId other)
        {
            return _id.CompareTo(other._id);
        }

        #endregion
    }
}
