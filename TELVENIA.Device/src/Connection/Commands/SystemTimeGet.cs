using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// An empty payload asks for the central's clock; the answer carries it as a 7-byte BCD
    /// TimeStamp.
    /// </summary>
    [CommandCode(0x04)]
    public sealed class SystemTimeGet : Frame
    {
        public SystemTimeGet()
        {
        }

        /// <summary>
        /// Throws when the payload is not a time stamp.
        /// </summary>
        public TimeStamp FieldTime
        {
            get { return new TimeStamp(Payload); }
        }

        public override string Name
        {
            get { return Strings.CommandNameSystemTimeGet; }
        }

        public override string Decode(Base device)
        {
            if (Payload.Length == 0)
                return Name;
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameSystemTimeSetFormatPC, (System.DateTime)FieldTime));
        }
    }
}
