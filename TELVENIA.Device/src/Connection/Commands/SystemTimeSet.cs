/*
 * Carries a time stamp to set the central's clock. It converts the stamp to payload bytes on the
 * way out and back to a TimeStamp when logged.
 */
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sets the central's clock; the payload is a 7-byte BCD TimeStamp.
    /// </summary>
    [CommandCode(0x05)]
    public sealed class SystemTimeSet : Frame
    {
        public SystemTimeSet()
        {
        }

        public SystemTimeSet(TimeStamp time)
        {
            Payload = (byte[])time;
        }

        public TimeStamp FieldTime
        {
            get { return new TimeStamp(Payload); }
        }

        public override string Name
        {
            get { return Strings.CommandNameSystemTimeSet; }
        }

        public override string Decode(Base device)
        {
            // The payload is parsed as a time stamp and shown as a DateTime.
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameSystemTimeSetFormatPC, (System.DateTime)FieldTime));
        }
    }
}
