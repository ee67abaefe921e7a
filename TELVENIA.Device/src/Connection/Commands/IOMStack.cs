/*
 * Reads the single info byte the central sends about its I/O module message stack and logs it by
 * its enum name.
 */
namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the central about the state of its I/O module message stack: [info].
    /// </summary>
    [CommandCode(0x2A)]
    public sealed class IOMStack : Frame
    {
        public enum IOMStackInfo : byte
        {
            Overflow = 0x01,
            SenduartOverflow = 0x02,
            BuchhalterOverflow = 0x03,
            IOMisaboutovetakeKMinusMain = 0x04,
            BetaReceived = 0x05,
            BetaSend = 0x06,
            BuffEmptyWhenSend = 0x07
        }

        public IOMStack()
        {
        }

        public IOMStackInfo FieldInfo
        {
            // A byte with no matching member still casts, and Decode then prints it as a plain
            // number.
            get { return (IOMStackInfo)Payload[0]; }
        }

        public override string Name
        {
            get { return Strings.FrameIOMConfigDataName; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}", Name, FieldInfo);
        }
    }
}
