/*
 * Acknowledge of an AnalyzerMove. It is only named, so Decode shows no participant or status even
 * though the payload carries them.
 */
namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// The central took an AnalyzerMove: [participant][status].
    /// </summary>
    [CommandCode(0xC1)]
    public sealed class AnalyzerMoveAck : Frame
    {
        public AnalyzerMoveAck()
        {
        }

        public override string Name
        {
            get { return Strings.CommandNameAnalyzerMoveAck; }
        }

        public override string Decode(Base device)
        {
            return Name;
        }
    }
}
