namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// An acknowledge of an AnalyzerCall; the callers wait for the SensorCallAck that follows.
    /// </summary>
    [CommandCode(0xC0)]
    public sealed class AnalyzerCallAck : Frame
    {
        public AnalyzerCallAck()
        {
        }

        public override string Name
        {
            get { return Strings.CommandNameAnalyzerCall; }
        }

        public override string Decode(Base device)
        {
            return Name;
        }
    }
}
