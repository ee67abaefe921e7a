/*
 * Holds one averaged signal and noise reading between a master and a target, together with its
 * time. Besides an empty constructor and a copy constructor, it can be built from a
 * MovingAverageRSSIDto, either explicitly or through the implicit conversion.
 */
using System;

using TELVENIA.Device.Types;


namespace TELVENIA.Device
{
    public class SignalHistoryValue
    {
        public LogId Master;
        public LogId Target;
        public DateTime Timestamp;
        public SignalStrength Signal;
        public SignalStrength Noise;

        public SignalHistoryValue()
        { }

        /// <summary>
        /// Constructs new LogId and SignalStrength values from the other instance's fields. A null
        /// argument throws.
        /// </summary>
        public SignalHistoryValue(SignalHistoryValue a_other)
        {
            Master = new LogId(a_other.Master);
            Target = new LogId(a_other.Target);
            Timestamp = a_other.Timestamp;
            Signal = new SignalStrength(a_other.Signal);
            Noise = new SignalStrength(a_other.Noise);
        }

        public SignalHistoryValue(WcsShare.DTO.MovingAverageRSSIDto a_rssi)
        {
            Master = (LogId) a_rssi.ParentLogicalId;
            Target = (LogId) a_rssi.TargetLogicalId;
            // The DTO's Version timestamp is converted to local time, and a missing average noise
            // defaults to -110.
            Timestamp = a_rssi.Version.ToLocalTime();
            Signal = (SignalStrength) a_rssi.AverageSignalStrength;
            Noise = (SignalStrength) (a_rssi.CurrentAverageNoise ?? -110);
        }

        /// <summary>
        /// Lets a MovingAverageRSSIDto be assigned directly wherever a SignalHistoryValue is
        /// expected.
        /// </summary>
        public static implicit operator SignalHistoryValue(WcsShare.DTO.MovingAverageRSSIDto a_rssi)
        {
            return new SignalHistoryValue(a_rssi);
        }
    }

}
