using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the central in register mode when a component asks to be registered. Payload:
    /// [id][version major][version minor][physical id u32 LE][type code: flags, code][location]
    /// [heartbeat level]; through a repeater two more fields follow: [parent id][parent physical
    /// id u32 LE].
    /// </summary>
    [CommandCode(0x07)]
    public sealed class RegisterRequest : Frame
    {
        public RegisterRequest()
            : base()
        {
        }

        public LogId FieldId
        {
            get { return (LogId)Payload[0]; }
        }

        public byte FieldVersionMajor
        {
            get { return Payload[1]; }
        }

        public byte FieldVersionMinor
        {
            get { return Payload[2]; }
        }

        public uint FieldPhysicalId
        {
            get { return EndianBitConverter.Little.ToUInt32(Payload, 3); }
        }

        public TypeCode FieldTypeCode
        {
            get { return new TypeCode(new byte[] { Payload[7], Payload[8] }); }
        }

        public byte FieldDeviceLocation
        {
            get { return Payload[9]; }
        }

        public byte FieldHbLevel
        {
            get { return Payload[10]; }
        }

        /// <summary>
        /// Whether the request came through a repeater (the parent fields are present).
        /// </summary>
        public bool HasParent
        {
            get { return Payload.Length >= 16; }
        }

        public LogId FieldParentId
        {
            get { return (LogId)Payload[11]; }
        }

        public uint FieldParentPhysicalId
        {
            get { return EndianBitConverter.Little.ToUInt32(Payload, 12); }
        }

        public override string Name
        {
            get { return Strings.CommandNameRegisterRequest; }
        }

        public override string Decode(Device.Base device)
        {
            TypeCode tc = FieldTypeCode;
            if (HasParent)
                return string.Format(Strings.FrameRegisterRequestFormatExtra, FieldId, FieldParentId, FieldParentPhysicalId,
                    FieldVersionMajor, FieldVersionMinor, FieldPhysicalId, tc.Code, tc.Flags, FieldDeviceLocation, FieldHbLevel);
            return string.Format(Strings.FrameRegisterRequestFormat, FieldId, FieldVersionMajor, FieldVersionMinor,
                FieldPhysicalId, tc.Code, tc.Flags, FieldDeviceLocation, FieldHbLevel);
        }
    }
}
