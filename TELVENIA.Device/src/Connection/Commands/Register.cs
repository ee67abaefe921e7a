/*
 * Reads the Register frame the central sends, taking each property from a fixed offset in the
 * payload, and formats the fields into one log line.
 */
using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the central once an accepted component has taken its logical id: [id][physical id
    /// u32 LE][type code: flags, code][location][heartbeat level].
    /// </summary>
    [CommandCode(0x09)]
    public sealed class Register : Frame
    {
        public Register()
            : base()
        {
        }

        public LogId FieldId
        {
            get { return (LogId)Payload[0]; }
        }

        public uint FieldPhysicalId
        {
            // Bytes 1 to 4, low byte first: 01 02 03 04 gives 0x04030201.
            get { return EndianBitConverter.Little.ToUInt32(Payload, 1); }
        }

        public TypeCode FieldTypeCode
        {
            // Builds a new TypeCode from bytes 5 and 6 on every read. A payload shorter than 9
            // bytes makes this getter or the next two throw.
            get { return new TypeCode(new byte[] { Payload[5], Payload[6] }); }
        }

        public byte FieldDeviceLocation
        {
            get { return Payload[7]; }
        }

        public byte FieldHbLevel
        {
            get { return Payload[8]; }
        }

        public override string Name
        {
            get { return Strings.CommandNameRegister; }
        }

        public override string Decode(Device.Base device)
        {
            TypeCode tc = FieldTypeCode;
            // The type code is read once and then split into code and flags for the format string.
            return string.Format(Strings.FrameRegisterFormat, FieldId, FieldPhysicalId, tc.Code, tc.Flags, FieldDeviceLocation, FieldHbLevel);
        }
    }
}
