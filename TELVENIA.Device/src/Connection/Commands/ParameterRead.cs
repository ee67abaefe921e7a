/*
 * Builds and reads a parameter read frame. A request carries only a little-endian id; a longer
 * payload is treated as a response, and the bytes after the id are the parameter data.
 */
using System;
using System.Linq;
using System.Text;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x0B)]
    public sealed class ParameterRead : Frame
    {
        public ParameterRead()
        { }

        public ParameterRead(Parameter.DeviceParameter dp)
            : this(dp.Id)
        {
        }

        public ParameterRead(ushort id)
        {
            // The id is written little-endian, so id 0x0123 becomes bytes 23 01.
            Payload = MiscUtil.Conversion.EndianBitConverter.Little.GetBytes(id);
        }

        public ushort FieldId
        {
            get
            {
                // An empty payload gives 0xFFFF. A leading 0x18 is read as a one-byte id whose
                // data starts at byte 1. Otherwise the id is one byte or two little-endian bytes.
                if (Payload.Length == 0)
                    return 0xFFFF;
                else if (Payload[0] == 0x18)
                    return (ushort)(0x18);
                else if (Payload.Length == 1)
                    return Payload[0];
                else
                    return MiscUtil.Conversion.EndianBitConverter.Little.ToUInt16(Payload, 0);
            }
        }

        public byte[] FieldData
        {
            get
            {
                if (Payload.Length == 0)
                    return new byte[] { };
                else if (Payload[0] == 0x18)
                    return Payload.Skip(1).ToArray();
                else
                    return Payload.Skip(2).ToArray();
            }
        }

        public override string Name
        {
            get { return Strings.CommandNameParameterRead; }
        }

        public override string Decode(Device.Base device)
        {
            // More than two bytes means data follows the id, so the response format with hex data
            // is used; otherwise the request format is used.
            if (Payload.Length > 2)
                return string.Format(Strings.FrameParameterReadResponseFormat, Name, FieldId, QuaraTro.Utilities.Converter.Bytes2HexStr(FieldData, true));
            else
                return string.Format(Strings.FrameParameterReadRequestFormat, Name, FieldId);
        }
    }
}
