/*
 * A reset frame that reads no payload, so decoding yields just the command name.
 */
namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x21)]
    public sealed class ResetCentral : Frame
    {
        public override string Name
        {
            get { return Strings.CommandNameResetCentral; }
        }

        public override string Decode(Device.Base device)
        {
            return Name;
        }
    }
}
