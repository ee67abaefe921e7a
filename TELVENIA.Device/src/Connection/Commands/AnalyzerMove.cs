using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Moves a participant under another parent: [participant][new parent]. The central answers
    /// with an AnalyzerMoveAck, the parent reports the end with an HfDataPackage.
    /// </summary>
    [CommandCode(0x41)]
    public sealed class AnalyzerMove : Frame
    {
        public AnalyzerMove()
        {
        }

        public AnalyzerMove(LogId parent, LogId participant)
        {
            Payload = new byte[] { (byte)participant, (byte)parent };
        }

        public LogId FieldParticipant
        {
            get { return (LogId)Payload[0]; }
        }

        public LogId FieldParent
        {
            get { return (LogId)Payload[1]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameAnalyzerMove; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1} -> {2}", Name, FormatId(FieldParticipant), FormatId(FieldParent));
        }
    }
}
