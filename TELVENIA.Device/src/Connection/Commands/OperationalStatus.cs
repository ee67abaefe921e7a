using MiscUtil.Conversion;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// An empty payload asks for the operational status; otherwise the payload is the status
    /// (16 bits, little-endian) and, in the central's frames, a counter byte. Sent with a status,
    /// it asks the central to change to that status, and the central echoes it.
    /// </summary>
    [CommandCode(0x03)]
    public sealed class OperationalStatus : Frame
    {
        public OperationalStatus()
        {
        }

        public OperationalStatus(OperationalStatusValue status)
        {
            Payload = EndianBitConverter.Little.GetBytes((ushort)status);
        }

        public OperationalStatusValue FieldStatus
        {
            get { return Payload.Length < 2 ? OperationalStatusValue.Disconnected : (OperationalStatusValue)EndianBitConverter.Little.ToUInt16(Payload, 0); }
        }

        public byte FieldCounter
        {
            get { return Payload.Length < 3 ? (byte)0 : Payload[2]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameOperationalStatus; }
        }

        public override string Decode(Base device)
        {
            if (Payload.Length < 2)
                return string.Format("{0} - {1}", Name, Strings.FrameOperationalStatusRequestFormat);
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameOperationalStatusValueFormat, FieldCounter, FieldStatus.GetStatusText()));
        }
    }
}
