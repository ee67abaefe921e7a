namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Asks the module named by DestinationId (a DeviceId) for its software version; the central
    /// answers with a SetComponentValueV2 of type VersionAndFeatures.
    /// </summary>
    [CommandCode(0x06)]
    public sealed class SoftwareVersionRequest : Frame
    {
        public SoftwareVersionRequest()
        {
        }

        public override string Name
        {
            get { return Strings.CommandNameSoftwareVersionRequest; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}", Name, (DeviceId)DestinationId);
        }
    }
}
