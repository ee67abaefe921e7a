namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// The central's answer to a call of an I/O module: [source id][status], status 1 for
    /// success. A scan request is followed by an IOMScanResponse.
    /// </summary>
    [CommandCode(0x28)]
    public sealed class IOMCallAck : Frame
    {
        public IOMCallAck()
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
            return string.Format("{0} (IOM) - {1}: {2}", Name, FormatId(FieldSource), FieldStatus ? Strings.Success : Strings.Failed);
        }
    }
}
