/*
 * Holds one line's state packed into a single byte: the high nibble is the line number and the low
 * nibble holds the alarm, fault and shutdown flags. The byte constructor and the byte[]
 * conversions split and rebuild that packing. The static name helpers and ToString turn a line and
 * its flags into short text. Line and Status raise PropertyChanged only on a real change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TELVENIA.Device.Types
{
    [Serializable]
    public class LineStatus : INotifyPropertyChanged
    {
        #region Line Enumeration
        /// <summary>
        /// The values travel in the high nibble, so they must stay between 0 and 15; sensor lines
        /// use 1 to 4 and sounder lines use 14 and 15.
        /// </summary>
        public enum LineEnum : byte 
        {
            SensorLine1 = 1,
            SensorLine2,
            SensorLine3,
            SensorLine4,
            SounderLine1 = 14,
            SounderLine2
        }

        [Flags]
        public enum LineStatusFlags : byte
        {
            Idle = 0,
            Alarm = 0x1,
            Fault = 0x2,
            Shutdown = 0x4
        }
        #endregion Line Enumeration

        #region protected fields
        private LineEnum _line; // in protected section because we will raise an event in a setter
        private LineStatusFlags _status;    // in protected section because we will raise an event in a setter

        /// <summary>
        /// The event field is not serialized, so after binary deserialization PropertyChanged is
        /// null instead of the empty delegate, which is why both setters test the handler.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (s,e) => {};  // Start out as an empty delegate with same method signature as PropertyChangedEventHandler
        #endregion protected fields

        #region internal constructors
        /// <summary>
        /// For 0x21 the high nibble gives 2 (SensorLine2) and the low nibble gives 1 (Alarm); 0xE4
        /// gives SounderLine1 with Shutdown.
        /// </summary>
        public LineStatus(byte status)
        {
            Line = (LineEnum)((status & 0xF0) >> 4);
            Status = (LineStatusFlags)((byte)(status & 0x0F));
        }

        public LineStatus(LineEnum line, LineStatusFlags flags)
        {
            Line = line;
            Status = flags;
        }
        #endregion internal constructors

        #region static methods
        /// <summary>
        /// A value with no fixed short name gets "UL" plus its value plus one, so 5 yields "UL6".
        /// </summary>
        public static string GetLineEnumName(LineEnum line)
        {
            switch (line)
            {
                case LineEnum.SensorLine1:
                    return "L1";
                case LineEnum.SensorLine2:
                    return "L2";
                case LineEnum.SensorLine3:
                    return "L3";
                case LineEnum.SensorLine4:
                    return "L4";
                case LineEnum.SounderLine1:
                    return "SL1";
                case LineEnum.SounderLine2:
                    return "SL2";
                default:
                    return String.Format("UL{0}",(byte)line+1);
            }
        }

        /// <summary>
        /// Set flags are listed in Alarm, Fault, Shutdown order, so 0x5 gives the alarm and
        /// shutdown names; a nonzero status with none of these bits, such as 0x8, yields an empty
        /// string.
        /// </summary>
        public static string GetLineStatusFlagNames(LineStatusFlags status)
        {
            if ((byte)status == (byte)LineStatusFlags.Idle)
                return Strings.LineStatusIdle;

            List<string> flags = new List<string>();

            if (((byte)status & ((byte)LineStatusFlags.Alarm)) > 0)
                flags.Add(Strings.LineStatusAlarm);
            if (((byte)status & ((byte)LineStatusFlags.Fault)) > 0)
                flags.Add(Strings.LineStatusFault);
            if (((byte)status & ((byte)LineStatusFlags.Shutdown)) > 0)
                flags.Add(Strings.LineStatusShutdown);

            return String.Join(", ", flags.ToArray());
        }
        #endregion static methods

        #region public properties
        public LineEnum Line { 
            get { return _line; }
            set
            {
                // An equal value returns early, so the constructors raise no Status event for
                // Idle, because the field already holds zero.
                if (_line == value)
                    return;
                _line = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs("Line"));
            }
        }
        public LineStatusFlags Status {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;
                _status = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs("Status"));
            }
        }
        #endregion public properties

        #region implicit conversion methods
        #region to byte[]
        /// <summary>
        /// This is the inverse of the byte constructor, so SensorLine3 with Fault becomes 0x32.
        /// </summary>
        public static implicit operator byte[](LineStatus cs)
        {
            return new byte[] { (byte)((byte)cs.Status | ((byte)cs.Line << 4)) };
        }
        #endregion

        #region from byte[]
        /// <summary>
        /// Only the first element is read, and an empty array throws IndexOutOfRangeException.
        /// </summary>
        public static implicit operator LineStatus(byte[] status)
        {
            return new LineStatus(status[0]);
        }
        #endregion from byte[]
        #endregion implicit conversion methods

        #region public methods
        public override string ToString()
        {
            return String.Format("{0} -> {1}", GetLineEnumName(Line), GetLineStatusFlagNames(Status));
        }
        #endregion
    }
}
