/*
 * Stores context for event log entries in a table for each device: a noise level and two signal
 * thresholds at a given time. Each reading is nullable, so an unknown value stays distinct from 0.
 */
using System;
using System.Collections.Generic;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    [Index("Time", "Time")]
    public sealed class EventLogContextDto : IGenericDatabaseDto, ILoadStoreDictionary, IDeviceTableName, INameConvention
    {
        [NonSerialized]
        readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public EventLogContextDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public uint CentralDeviceSerialNumber { get; set; }

        [Time]
        public DateTime Time { get; set; }
        public int? NoiseLevel { get; set; }
        public int? SignalThresholdLow { get; set; }
        public int? SignalThresholdMid { get; set; }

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

        /// <summary>
        /// Set to the current UTC time in the constructor, and separate from the Time property that
        /// is marked for indexing.
        /// </summary>
        public DateTime Version { get; set; }
    }
}
