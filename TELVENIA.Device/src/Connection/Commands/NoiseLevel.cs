/*
 * Represents a noise level measurement. The PC sends a 3-byte request [id, channel, duration], and
 * the central's 4-byte reply carries the measured value at index 3. Decode chooses the text format
 * by payload length and throws ArgumentOutOfRangeException for any other length.
 */
using System;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    // Note: Frame Type is struct but Length of 4 is end ok, not 6 (as with the SignalStrengthMeassure
    [CommandCode(0x1C)]
    public sealed class NoiseLevel : Frame
    {
        public NoiseLevel()
            : base()
        {
        }

        /// <summary>
        /// Builds the 3-byte request; FieldNoiseValue cannot be read until a fourth byte is
        /// present.
        /// </summary>
        public NoiseLevel(LogId id, Channel channel, byte duration)
            : base()
        {
            Payload = new byte[] { (byte)id, (byte)channel, duration };
        }

        public bool NoiseValueOK
        {
            get
            {
                // A 3-byte request has no measurement yet, so it is reported as not OK instead of
                // reading past the end.
                if (Payload.Length < 4)
                    return false;
                // The value is cast to sbyte before the range check.
                return SignalStrength.NoiseLevelOK((sbyte)FieldNoiseValue);
            }
        }

        public LogId FieldId
        {
            get { return (LogId)Payload[0]; }
        }

        public Channel FieldChannel
        {
            get { return (Channel)Payload[1]; }
        }

        public SignalStrength FieldNoiseValue
        {
            get { return (SignalStrength)Payload[3]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameNoiseLevel; }
        }

        public override string Decode(Device.Base device)
        {
            switch (Payload.Length)
            {
                case 3: // nur aus dem PC
                    return string.Format(Strings.FrameNoiseLevelFormatPC, Name, FieldId, FieldChannel);
                case 4: // vom Central
                    return string.Format(Strings.FrameNoiseLevelFormatCentral, Name, FieldId, FieldChannel, FieldNoiseValue);

                default: throw new ArgumentOutOfRangeException("Payload.Length");
            }
        }
    }
}
