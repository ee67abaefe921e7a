/*
 * Builds a delete request carrying one log id, and decodes either that request or the reply. A
 * one-byte payload is treated as the outgoing request; a longer one also has a success byte at
 * index 1.
 */
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x22)]
    public sealed class DeleteComponent : Frame
    {
        public DeleteComponent()
            : base()
        {
        }

        public DeleteComponent(LogId id)
            : base()
        {
            FieldLogId = id;
        }

        public LogId FieldLogId
        {
            get { return (LogId)Payload[0]; }
            // The setter replaces the whole payload with that single byte, so any success byte
            // present before is dropped.
            set { Payload = new byte[] { (byte)value }; }
        }

        public bool FieldSuccess
        {
            // Any non-zero byte counts as success. It needs a payload of at least two bytes.
            get { return Payload[1] != 0; }
        }

        public override string Name
        {
            get { return Strings.CommandNameDeleteComponent; }
        }

        public override string Decode(Device.Base device)
        {
            return Payload.Length == 1
                ? string.Format(Strings.FrameDeleteComponentFormatPC, Name, FieldLogId)
                : string.Format(Strings.FrameDeleteComponentFormat, Name, FieldLogId,
                          FieldSuccess ? Strings.Success : Strings.Failed);
        }
    }
}
