/*
 * Represents a signal strength measurement between two components on a channel. The PC sends four
 * bytes [source, destination, channel, count]. The central's 6-byte reply adds the source reading
 * at index 4 and the target reading at index 5. Decode chooses the text format by payload length
 * and returns an invalid-data text for any other length instead of throwing.
 */
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x24)]
    public sealed class SignalStrengthMeassure : Frame
    {

        public SignalStrengthMeassure()
            : base()
        {

        }

        /// <summary>
        /// Defaults the measurement count to 5.
        /// </summary>
        public SignalStrengthMeassure(LogId idSource, LogId idDest, Channel channel)
            : this(idSource, idDest, channel, 5)
        {

        }

        public SignalStrengthMeassure(LogId idSource, LogId idDest, Channel channel, byte count)
            : base()
        {
            Payload = new byte[] { (byte)idSource, (byte)idDest, (byte)channel, count };
        }

        /// <summary>
        /// True only when the count is above zero and both readings pass the check as signed bytes.
        /// It reads index 5, so it needs the 6-byte reply.
        /// </summary>
        public bool DataOK
        {
            get { return ((Payload[3] > 0) && SignalStrength.SignalStrengthOK((sbyte)Payload[4])) && SignalStrength.SignalStrengthOK((sbyte)Payload[5]); }
        }

        public LogId SignalStrengthParentId
        {
            get { return (LogId)Payload[0]; }
        }

        /// <summary>
        /// The readings exist only in the central's reply; on a 4-byte request these indices are
        /// out of range.
        /// </summary>
        public SignalStrength SignalStrengthParentValue
        {
            get { return (SignalStrength)Payload[4]; }
        }

        public LogId SignalStrengthTargetId
        {
            get { return (LogId)Payload[1]; }
        }

        public SignalStrength SignalStrengthTargetValue
        {
            get { return (SignalStrength)Payload[5]; }
        }

        public Channel MeasuredChannel
        {
            get { return (Channel)Payload[2]; }
        }

        public byte MeasureCount
        {
            get { return Payload[3]; }
        }

        public override string Name
        {
            get { return Strings.CommandSignalStrength; }
        }

        public override string Decode(Device.Base device)
        {
            switch (Payload.Length)
            {
                case 4: // nur aus dem PC
                    return string.Format(Strings.FrameSignalStrengthFormatPC, Name, FormatId(SignalStrengthParentId), FormatId(SignalStrengthTargetId), MeasuredChannel, MeasureCount);
                case 6: // vom Central
                    return string.Format(Strings.FrameSignalStrengthFormatCentral, Name, FormatId(SignalStrengthParentId), FormatId(SignalStrengthTargetId), MeasuredChannel, SignalStrengthParentValue, SignalStrengthTargetValue);
                default:
                    return string.Format("{0} - {1}", Name, Strings.ErrorInvalidFrameData);
            }
        }

    }
}
