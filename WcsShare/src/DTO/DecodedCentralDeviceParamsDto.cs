/*
 * Readable form of a central device's parameters that mirrors CentralDeviceParamsDto. The signal
 * filters become arrays of named flags, Norm becomes a string, AssistantFeatures becomes strings,
 * and two fields carry longer names. It has no persistence methods, only serializable properties.
 */
using System;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class DecodedCentralDeviceParamsDto
    {
        public ushort FactorySettingsVersion { get; set; }
        public uint Pin { get; set; }
        public DateTime NextMaintenance { get; set; }
        public bool AdditionalDisplay { get; set; }
        public bool AutoResetMalfunction { get; set; }
        public bool AutoReactExtSig { get; set; }
        public bool Reminder { get; set; }
        /// <summary>
        /// Named in seconds, whereas the raw counterpart AutoReactExtSigAfter carries no unit in
        /// its name.
        /// </summary>
        public uint AutomaticReactivationOfExternalSignalsAfterSeconds { get; set; }
        public uint SystemKey { get; set; }
        public ushort[] ChannelGroup { get; set; }
        public Container.FlagDescriptor<bool>[] AcousticSignalFilter { get; set; }
        public Container.FlagDescriptor<bool>[] OpticalSignalFilter { get; set; }
        public uint CentralDeviceSerialNumber { get; set; }
        public string Norm { get; set; }
        public uint Sensitivity { get; set; }
        public DateTime Time { get; set; }
        public string[] AssistantFeatures { get; set; }
    }
}
