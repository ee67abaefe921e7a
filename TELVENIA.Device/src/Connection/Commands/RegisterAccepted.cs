using System.Collections.Generic;
using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sent by the PC to accept a register request: [physical id u32 LE][logical id][type code:
    /// flags, code]. The central answers with a Register frame of the component.
    /// </summary>
    [CommandCode(0x08)]
    public sealed class RegisterAccepted : Frame
    {
        public RegisterAccepted()
            : base()
        {
        }

        public RegisterAccepted(uint physicalId, LogId id, TypeCode typeCode)
            : base()
        {
            var data = new List<byte>(EndianBitConverter.Little.GetBytes(physicalId));
            data.Add((byte)id);
            data.AddRange((byte[])typeCode);
            Payload = data.ToArray();
        }

        public uint FieldPhysicalId
        {
            get { return EndianBitConverter.Little.ToUInt32(Payload, 0); }
        }

        public LogId FieldId
        {
            get { return (LogId)Payload[4]; }
        }

        public TypeCode FieldTypeCode
        {
            get { return new TypeCode(new byte[] { Payload[5], Payload[6] }); }
        }

        public override string Name
        {
            get { return Strings.CommandNameRegisterAccepted; }
        }

        public override string Decode(Device.Base device)
        {
            TypeCode tc = FieldTypeCode;
            return string.Format(Strings.FrameRegisterAcceptedFormatPC, FieldPhysicalId, FieldId, tc.Code, tc.Flags);
        }
    }
}
