/*
 * Builds and reads a parameter write frame whose payload is a flags byte, then a little-endian
 * 16-bit id, then the raw parameter data. Constructors that take a DeviceParameter use its Id and
 * DeviceValue and default to CurrentSettings. The getters parse the same layout back, and Decode
 * prints the id, hex data and flag names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TELVENIA.Device.Connection.Commands
{
    [CommandCode(0x0C)]
    public sealed class ParameterWrite : Frame
    {
        public ParameterWrite()
        { }

        public ParameterWrite(TELVENIA.Device.Parameter.DeviceParameter dp)
            : this(dp, ParameterWrite.ParameterWriteFlags.CurrentSettings)
        {
        }

        public ParameterWrite(TELVENIA.Device.Parameter.DeviceParameter dp, ParameterWrite.ParameterWriteFlags flags)
            : this(dp.Id, dp.DeviceValue, flags)
        {
        }

        /// <summary>
        /// For id 0x0203, data AA and CurrentSettings, the payload is 01 03 02 AA.
        /// </summary>
        public ParameterWrite(ushort id, byte[] data, ParameterWrite.ParameterWriteFlags flags)
        {
            List<byte> l_payload = new List<byte>();
            l_payload.Add((byte)flags);
            l_payload.AddRange(MiscUtil.Conversion.EndianBitConverter.Little.GetBytes(id));
            l_payload.AddRange(data);
            Payload = l_payload.ToArray();
        }

        /// <summary>
        /// These are bits of the first payload byte and can be combined, so 0x05 means
        /// CurrentSettings together with EndWrite.
        /// </summary>
        [Flags]
        public enum ParameterWriteFlags
        {
            None = 0x0,
            CurrentSettings = 0x01,
            FactorySettings = 0x02,
            EndWrite = 0x04
        }

        public ParameterWriteFlags FieldFlags
        {
            get
            {
                if (Payload.Length == 0)
                    return ParameterWriteFlags.None;
                else
                    return (ParameterWriteFlags)Payload[0];
            }
        }

        public ushort FieldId
        {
            get
            {
                // Fewer than three bytes cannot hold the flags and the full id, so 0xFFFF is
                // reported.
                if (Payload.Length < (3))
                    return 0xFFFF;
                else
                    return MiscUtil.Conversion.EndianBitConverter.Little.ToUInt16(Payload, 1);
            }
        }

        public byte[] FieldData
        {
            get
            {
                // Data starts after the three header bytes, so a header-only payload gives an
                // empty array.
                if (Payload.Length <= 3)
                    return new byte[] { };
                else
                    return Payload.Skip(3).ToArray();
            }
        }

        public override string Name
        {
            get { return Strings.CommandNameParameterWrite; }
        }

        /// <summary>
        /// Labels are added in bit order and joined with commas. None, or only bits outside the
        /// three named ones, gives an empty string.
        /// </summary>
        private string GetFlagNames(ParameterWrite.ParameterWriteFlags flags)
        {
            List<string> l_list = new List<string>();
            if ((flags & ParameterWriteFlags.CurrentSettings) > 0)
                l_list.Add(Strings.FrameParameterWriteFlagsCurrentSetting);
            if ((flags & ParameterWriteFlags.FactorySettings) > 0)
                l_list.Add(Strings.FrameParameterWriteFlagsFactorySetting);
            if ((flags & ParameterWriteFlags.EndWrite) > 0)
                l_list.Add(Strings.FrameParameterWriteFlagsEndWrite);
            return string.Join(", ", l_list.ToArray());
        }

        public override string Decode(Device.Base device)
        {
            return string.Format(Strings.FrameParameterWriteFormat, Name,
                FieldId, QuaraTro.Utilities.Converter.Bytes2HexStr(FieldData, true), GetFlagNames(FieldFlags));
        }
    }
}
