/*
 * Records a timestamp for each central device in that device's own table, keyed by Version, which
 * the constructor sets to the current UTC time. The primary key value is Version turned into a
 * date-time string by UnitConverter, paired by position with the header Version. As in the
 * metadata DTO, the non-serialized helper is rebuilt after deserialization so the dictionary
 * methods keep working.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WcsShare.DTO.Model;
using WcsShare.Util;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ComponentTimestampDto : IUpdatableDatabaseDto, IGenericDatabaseDto, ILoadStoreDictionary, IDeviceTableName, INameConvention
    {
        [NonSerialized] LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ComponentTimestampDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        public DateTime Version { get; set; }
        public uint CentralDeviceSerialNumber { get; set; }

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
            return GetType().Name + CentralDeviceSerialNumber;
        }

        public List<string> GetPrimaryKey()
        {
            return new List<string> { UnitConverter.ToMySqlDateTimeString(Version) };
        }

        public List<string> GetPrimaryKeyHeader()
        {
            // Must name the same property that GetPrimaryKey uses, position for position.
            return new List<string> { "Version" };
        }
    }
}
