namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the central when a component answered a communication check: [id].
    /// </summary>
    [CommandCode(0x1E)]
    public sealed class CommunicationCheckResponse : Frame
    {
        public CommunicationCheckResponse()
        {
        }

        public Types.LogId FieldId
        {
            get { return (Types.LogId)Payload[0]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameCommunicationCheckResponse; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameCommunicationCheckResponseFormat, FormatId(FieldId)));
        }
    }
}
