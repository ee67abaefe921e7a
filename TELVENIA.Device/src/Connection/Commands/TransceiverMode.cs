/*
 * Reads the mode frame of a radio transceiver and turns its mode byte into display text. Missing
 * bytes fall back to defaults instead of throwing, so Decode works on frames of any length.
 */
namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Mode of a radio transceiver of the central (DestinationId selects it): [id][mode][slot].
    /// The central echoes the frame once the mode is set. The mode values are also sent in
    /// SensorCall.SetState and DirectCommand.HfWakeUp.
    /// </summary>
    [CommandCode(0x31)]
    public sealed class TransceiverMode : Frame
    {
        public enum Mode : byte
        {
            Base = 0x00,
            Ready = 0x01,
            Register = 0x02,
            StartingOp = 0x03,
            Run = 0x04,
            Shutdown = 0x05,
            Wakeup = 0x06
        }

        /// <summary>
        /// Maps each mode to its text. Wakeup uses the enum name, and a byte with no member gives
        /// the unknown text.
        /// </summary>
        public static string GetModeName(Mode mode)
        {
            switch (mode)
            {
                case Mode.Base: return Strings.FrameTransceiverModeBase;
                case Mode.Ready: return Strings.FrameTransceiverModeReady;
                case Mode.Register: return Strings.FrameTransceiverModeRegister;
                case Mode.StartingOp: return Strings.FrameTransceiverModeStartingOp;
                case Mode.Run: return Strings.FrameTransceiverModeRun;
                case Mode.Shutdown: return Strings.FrameTransceiverModeShutdown;
                case Mode.Wakeup: return mode.ToString();
                default: return Strings.FrameTransceiverModeUnknown;
            }
        }

        public TransceiverMode()
        {
        }

        public byte FieldId
        {
            // An empty payload gives id 0.
            get { return Payload.Length < 1 ? (byte)0 : Payload[0]; }
        }

        public Mode FieldMode
        {
            // Without a mode byte the mode reads as Base, so a short frame also decodes with the
            // Base text.
            get { return Payload.Length < 2 ? Mode.Base : (Mode)Payload[1]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameTransceiverMode; }
        }

        public override string Decode(Base device)
        {
            // Only the mode is shown; the id and slot bytes do not appear in the line.
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameTransceiverModeFormat, GetModeName(FieldMode)));
        }
    }
}
