using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Writes a component's record: the payload is its 26-byte ComponentData. From field protocol
    /// version 1.1 on, the central answers with a response [id][status].
    /// </summary>
    [CommandCode(0x1B)]
    public sealed class SetComponentData : Frame
    {
        public SetComponentData()
        {
        }

        public SetComponentData(Component component)
        {
            Payload = (byte[])(ComponentData)component;
        }

        public bool IsResponse
        {
            get { return Payload.Length == 2; }
        }

        /// <summary>
        /// The id is the first byte of the record and of the response alike.
        /// </summary>
        public LogId FieldLogId
        {
            get { return (LogId)Payload[0]; }
        }

        public bool FieldStatus
        {
            get { return IsResponse && Payload[1] != 0; }
        }

        public override string Name
        {
            get { return Strings.CommandNameSetComponentData; }
        }

        public override string Decode(Base device)
        {
            if (IsResponse)
                return string.Format("{0} - {1}: {2}", Name, FormatId(FieldLogId), FieldStatus ? Strings.Success : Strings.Failed);
            return string.Format("{0} - {1}", Name, (ComponentData)Payload);
        }
    }
}
