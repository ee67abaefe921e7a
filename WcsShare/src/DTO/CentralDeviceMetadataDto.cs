/*
 * Stores connection metadata for each central device, its MAC address and optional remote port, in
 * one shared system table keyed by serial number. GetPrimaryKey and GetPrimaryKeyHeader return
 * parallel lists whose entries match by position. The dictionary methods delegate to a
 * LoadStoreDictionaryHelper, which is rebuilt after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class CentralDeviceMetadataDto : IUpdatableDatabaseDto, IGenericDatabaseDto, ILoadStoreDictionary, ISystemTableName, INameConvention
    {
        [NonSerialized] LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public CentralDeviceMetadataDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        /// <summary>
        /// The helper field is NonSerialized, and the binary formatter runs no constructor. Without
        /// this hook the field would be null after deserialization, and every dictionary method
        /// would throw.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        public DateTime Version { get; set; }
        public uint CentralDeviceSerialNumber { get; set; }
        
        [MaxStringLength(17)]
        public string MacAddress { get; set; }

        public ushort? RemotePort { get; set; }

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
            // There is no serial suffix here, unlike the per-device DTOs: every device shares this
            // one table.
            return GetType().Name;
        }

        public List<string> GetPrimaryKey()
        {
            return new List<string> { CentralDeviceSerialNumber.ToString() };
        }

        public List<string> GetPrimaryKeyHeader()
        {
            return new List<string> { "CentralDeviceSerialNumber" };
        }
    }
}
