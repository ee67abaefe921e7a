using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Configuration of an I/O module: [id][OpCode][data]. The module infos are one byte per
    /// relay address; a config entry is the 8-byte IOMData.RawData, read by its stack index. The
    /// answer to a Get repeats id and OpCode before the data.
    /// </summary>
    [CommandCode(0x19)]
    public sealed class IOMConfigData : Frame
    {
        public enum OpCode : byte
        {
            SetConfigData = 0x01,
            GetConfigData = 0x02,
            ClearConfigData = 0x03,
            SetModulInfo = 0x04,
            GetModulInfo = 0x05,
            ClearModulInfo = 0x06,
            ModeChange = 0x07,
            Reset = 0x08
        }

        public IOMConfigData()
        {
        }

        /// <summary>
        /// Writes (or, with null, clears) the module infos, or reads them when write is false.
        /// </summary>
        public IOMConfigData(bool write, LogId id, IEnumerable<IOMModuleInfo> moduleInfos)
        {
            var data = new List<byte> { (byte)id };
            if (!write)
                data.Add((byte)OpCode.GetModulInfo);
            else if (moduleInfos == null)
                data.Add((byte)OpCode.ClearModulInfo);
            else
            {
                data.Add((byte)OpCode.SetModulInfo);
                data.AddRange(moduleInfos.Select(m => m.RawValue));
            }
            Payload = data.ToArray();
        }

        /// <summary>
        /// Writes (or, with null, clears) the config entry at the stack index, or reads it when
        /// write is false.
        /// </summary>
        public IOMConfigData(bool write, LogId id, byte stackIndex, IOMData configData)
        {
            var data = new List<byte> { (byte)id };
            if (write && configData != null)
            {
                data.Add((byte)OpCode.SetConfigData);
                data.AddRange(configData.RawData);
            }
            else
            {
                data.Add((byte)(write ? OpCode.ClearConfigData : OpCode.GetConfigData));
                data.Add(stackIndex);
            }
            Payload = data.ToArray();
        }

        /// <summary>
        /// Clears the configuration of all I/O modules.
        /// </summary>
        public static IOMConfigData ResetAll()
        {
            return new IOMConfigData { Payload = new byte[] { (byte)LogId.Broadcast, (byte)OpCode.Reset } };
        }

        public LogId FieldLogId
        {
            get { return (LogId)Payload[0]; }
        }

        public OpCode FieldOpCode
        {
            get { return (OpCode)Payload[1]; }
        }

        public override string Name
        {
            get { return Strings.FrameIOMConfigDataName; }
        }

        public override string Decode(Base device)
        {
            if (Payload.Length < 2)
                return Name;
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameIOMConfigDataFormat,
                FormatId(FieldLogId), FieldOpCode, Payload.Length > 2 ? Payload[2] : 0, 0, Payload.Length - 2));
        }
    }
}
