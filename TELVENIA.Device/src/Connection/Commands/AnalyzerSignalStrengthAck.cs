/*
 * Reply to an AnalyzerSignalStrength with both directions of the link as signed dBm bytes. DataOK
 * tells whether the reply holds a usable measurement, and Decode shows ids and both values.
 */
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// The measured link: [from][target][channel][count][signal from, signed dBm][signal to,
    /// signed dBm]; a count of 0 means no measurement.
    /// </summary>
    [CommandCode(0xC3)]
    public sealed class AnalyzerSignalStrengthAck : Frame
    {
        public AnalyzerSignalStrengthAck()
        {
        }

        public bool DataOK
        {
            get
            {
                // A measurement is valid only if all six bytes are present, the count is nonzero
                // and both signed values pass SignalStrengthOK.
                return Payload.Length >= 6 && Payload[3] > 0
                    && SignalStrength.SignalStrengthOK((sbyte)Payload[4]) && SignalStrength.SignalStrengthOK((sbyte)Payload[5]);
            }
        }

        public SignalStrength SignalStrengthFrom
        {
            // The byte is reinterpreted as signed, so 0xB5 reads as -75 dBm.
            get { return (SignalStrength)(sbyte)Payload[4]; }
        }

        public SignalStrength SignalStrengthTo
        {
            get { return (SignalStrength)(sbyte)Payload[5]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameAnalyzerSignalStrengthAck; }
        }

        public override string Decode(Base device)
        {
            // A short payload is shown by name alone, because the offsets read below would be out
            // of range.
            if (Payload.Length < 6)
                return Name;
            return string.Format("{0} - {1} -> {2}: {3}/{4}", Name, FormatId((LogId)Payload[0]), FormatId((LogId)Payload[1]), SignalStrengthFrom, SignalStrengthTo);
        }
    }
}
