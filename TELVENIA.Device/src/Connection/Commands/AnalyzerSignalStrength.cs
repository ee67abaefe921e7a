using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Measures the link between a parent and the target in analyzer mode:
    /// [from][target][channel][count]. The answer is an AnalyzerSignalStrengthAck.
    /// </summary>
    [CommandCode(0x43)]
    public sealed class AnalyzerSignalStrength : Frame
    {
        public AnalyzerSignalStrength()
        {
        }

        public AnalyzerSignalStrength(LogId from, LogId target, Channel channel, byte count)
        {
            Payload = new byte[] { (byte)from, (byte)target, (byte)channel, count };
        }

        public override string Name
        {
            get { return Strings.CommandNameAnalyzerSignalStrength; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1} -> {2}", Name, FormatId((LogId)Payload[0]), FormatId((LogId)Payload[1]));
        }
    }
}
