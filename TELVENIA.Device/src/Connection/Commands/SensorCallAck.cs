namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// The central's answer to a SensorCall or AnalyzerCall once the called component responded
    /// (or not): [source id][status], status 1 for success.
    /// </summary>
    [CommandCode(0x1D)]
    public sealed class SensorCallAck : Frame
    {
        public SensorCallAck()
        {
        }

        public Types.LogId FieldSource
        {
            get { return (Types.LogId)Payload[0]; }
        }

        public bool FieldStatus
        {
            get { return Payload[1] != 0; }
        }

        public override string Name
        {
            get { return Strings.CommandNameSensorCallAck; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}: {2}", Name, FormatId(FieldSource), FieldStatus ? Strings.Success : Strings.Failed);
        }
    }
}
