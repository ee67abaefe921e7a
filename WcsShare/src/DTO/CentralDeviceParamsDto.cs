/*
 * Carries the parameter set of one central device as plain numbers, flags and arrays, for storage
 * in a table of its own for each device. The constructor creates the LoadStoreDictionaryHelper
 * that the three dictionary methods delegate to, and stamps Version with the current UTC time.
 */
using System;
using System.Collections.Generic;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class CentralDeviceParamsDto : IGenericDatabaseDto, ILoadStoreDictionary, IDeviceTableName, INameConvention, IDynamicCommandResultDto
    {
        [NonSerialized]
        readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public CentralDeviceParamsDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public ushort FactorySettingsVersion { get; set; }
        public uint Pin { get; set; }
        public DateTime Next { get; set; }
        public bool AdditionalDisplay { get; set; }
        public bool AutoResetMalfunction { get; set; }
        public bool AutoReactExtSig { get; set; }
        public bool Reminder { get; set; }
        public uint AutoReactExtSigAfter { get; set; }
        public uint SystemKey { get; set; }
        /// <summary>
        /// Left null by the constructor, as is AssistantFeatures, so callers must not assume the
        /// arrays exist.
        /// </summary>
        public ushort[] ChannelGroup { get; set; }
        public uint AcousticSignalFilter { get; set; }
        public uint OpticalSignalFilter { get; set; }
        public uint CentralDeviceSerialNumber { get; set; }
        public int Norm { get; set; }
        public uint Sensitivity { get; set; }
        public int RequiredSignalNoiseDifferenceLow { get; set; }
        public int RequiredSignalNoiseDifferenceMid { get; set; }
        public DateTime DataTimeStamp { get; set; }
        public byte[] AssistantFeatures { get; set; }

        /// <summary>
        /// Version, not DataTimeStamp, carries the Time marker; DataTimeStamp is a separate plain
        /// property.
        /// </summary>
        [Time]
        public DateTime Version { get; set; }

        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }

        public string GetTableName()
        {
            // Serial 12345 yields the table name CentralDeviceParamsDto12345.
            return GetType().Name + CentralDeviceSerialNumber;
        }
    }
}
