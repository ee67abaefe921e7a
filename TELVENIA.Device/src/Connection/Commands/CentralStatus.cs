/*
 * Status frame from the central. It decodes a little-endian u16 into CentralStatus flags and reads
 * an alarm count from the third byte.
 */
using MiscUtil.Conversion;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the central with its own status: [flags u16 little-endian][alarm count].
    /// </summary>
    [CommandCode(0x26)]
    public sealed class CentralStatus : Frame
    {
        public CentralStatus()
        {
        }

        public Types.CentralStatus FieldStatus
        {
            get { return new Types.CentralStatus((Types.CentralStatus.Flags)EndianBitConverter.Little.ToUInt16(Payload, 0)); }
        }

        public byte FieldAlarmCount
        {
            // A two-byte payload with flags only reads as zero alarms instead of failing.
            get { return Payload.Length < 3 ? (byte)0 : Payload[2]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameCentralStatus; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameCentralStatusFormat, FieldStatus, FieldAlarmCount, SourceId));
        }
    }
}
