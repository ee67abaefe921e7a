/*
 * Holds one reading from a component, smoke and pollution percentages and a temperature, for a
 * central device. It is stored in a per-device table through the LoadStoreDictionaryHelper created
 * in the constructor. CompareContent treats two readings as equal when the device, the component
 * and the measured values match, whatever their Version.
 */
using System;
using System.Collections.Generic;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ComponentSrdDataDto : IComponentDto, IContentComparable, IDeviceTableName, INameConvention, IGenericDatabaseDto, ILoadStoreDictionary
    {
        [NonSerialized]
        readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ComponentSrdDataDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }

        public uint LogicalId { get; set; }
        public uint SmokePercent { get; set; }
        /// <summary>
        /// Signed, unlike the percentages, so temperatures below zero can be held.
        /// </summary>
        public int TemperatureCelsius { get; set; }
        public uint PollutionPercent { get; set; }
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

        // IContentComparable
        public bool CompareContent(IContentComparable other)
        {
            // A null argument or any other DTO type fails the cast and returns false. Two readings
            // with the same serial, logical id, smoke 5, temperature 21 and pollution 0 match even
            // when they were created minutes apart.
            var dto = other as ComponentSrdDataDto;
            if (dto != null &&
                CentralDeviceSerialNumber.Equals(dto.CentralDeviceSerialNumber) &&
                LogicalId.Equals(dto.LogicalId) &&
                SmokePercent.Equals(dto.SmokePercent) &&
                TemperatureCelsius.Equals(dto.TemperatureCelsius) &&
                PollutionPercent.Equals(dto.PollutionPercent))
            {
                return true; // intentionally rest is not checked. if data is uninteresting the gui does not care e.g. version
            }
            return false;
        }
    }
}
