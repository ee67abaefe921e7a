using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Components
{
    /// <summary>
    /// Input/output module with up to a stack of relay modules. Each module (found by an IOM scan)
    /// carries two relays, module address n giving relays 2n-1 and 2n, each with its config.
    /// IOMModuleInfo and IOMData are not serializable, so the project file keeps their bytes.
    /// </summary>
    [Serializable]
    [TypeCode(TypeCodes.Components.IOModule)]
    public class IOModule : PointComponent
    {
        [NonSerialized]
        private List<IOMModuleInfo> _moduleInfos = new List<IOMModuleInfo>();
        [NonSerialized]
        private List<IOMData> _moduleConfigs = new List<IOMData>();

        public IOModule()
        {
        }

        public IList<IOMModuleInfo> AllModuleInfos
        {
            get { return _moduleInfos; }
        }

        public IList<IOMData> AllModuleConfigs
        {
            get { return _moduleConfigs; }
        }

        public byte ModuleCount
        {
            get { return (byte)_moduleInfos.Count; }
        }

        /// <summary>
        /// The position of the first relay config in the stack of all IO modules' configs (one
        /// central EEPROM entry each); the following configs take the next positions.
        /// </summary>
        public byte StackIndex
        {
            set
            {
                for (int i = 0; i < _moduleConfigs.Count; i++)
                    _moduleConfigs[i].StackIndex = (byte)(value + i);
            }
        }

        public void ResetIomData()
        {
            _moduleInfos.Clear();
            _moduleConfigs.Clear();
        }

        public void AddModuleData(IOMModuleInfo info)
        {
            _moduleInfos.Add(info);
            byte stackIndex = (byte)_moduleConfigs.Count;
            _moduleConfigs.Add(new IOMData { StackIndex = stackIndex, RelayNumber = (byte)(info.FieldModuleAddress * 2 - 1) });
            _moduleConfigs.Add(new IOMData { StackIndex = (byte)(stackIndex + 1), RelayNumber = (byte)(info.FieldModuleAddress * 2) });
        }

        protected IOModule(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _moduleInfos = ((byte[])info.GetValue("ModuleInfos", typeof(byte[]))).Select(b => new IOMModuleInfo(b)).ToList();
            _moduleConfigs = ((byte[][])info.GetValue("ModuleConfigs", typeof(byte[][]))).Select(raw => new IOMData { RawData = raw }).ToList();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ModuleInfos", _moduleInfos.Select(m => m.RawValue).ToArray());
            info.AddValue("ModuleConfigs", _moduleConfigs.Select(c => c.RawData).ToArray());
        }
    }
}
