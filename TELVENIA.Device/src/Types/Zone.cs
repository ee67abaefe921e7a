/*
 * Wraps a one-byte zone id and formats it by range: 0 to 4 print as "Z", 5 to 20 as "VZ", 0xFF as
 * "ZB" and anything else as "UZ". Example: 3 gives "Z3", 12 gives "VZ12" and 48 gives "UZ48".
 */
using System;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class Zone
    {
        /// <summary>
        /// Every zone: the zone broadcast (ZB).
        /// </summary>
        public static readonly Zone AllAll = new Zone(0xFF);

        private readonly Byte _id;

        public Zone(TELVENIA.Device.Zone zone)
        {
            // A null device zone maps to id 0, which prints as "Z0".
            if (zone == null)
            {
                _id = 0;
                return;
            }
            // The device zone's Id is cast to a byte.
            _id = (Byte)zone.Id;
        }
        public Zone(Byte id)
        {
            _id = id;
        }

        public static implicit operator Byte(Zone z)
        {
            return z._id;
        }

        public static implicit operator Zone(TELVENIA.Device.Zone zone)
        {
            return new Zone(zone);
        }
        public static implicit operator Zone(Byte id)
        {
            return new Zone(id);
        }

        public override String ToString()
        {
            // The checks run in order, so 0xFF reaches its own case only because it fails both
            // range tests.
            if (_id <= 4)
                return String.Format("Z{0}", _id);
            if (_id <= 20)
                return String.Format("VZ{0}", _id);
            if (_id == 0xFF)
                return "ZB";
            return String.Format("UZ{0}", _id);
        }
    }
}
