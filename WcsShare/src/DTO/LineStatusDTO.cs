/*
 * Records a snapshot of six byte-valued line states of a central device: four sensor lines and two
 * sounder lines. A reflection helper converts values to and from dictionaries, and it is recreated
 * after deserialization. Each device serial has its own table. Content comparison ignores Time and
 * Version, so it can tell whether the line states changed between snapshots.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class LineStatusDto : IGenericDatabaseDto, ILoadStoreDictionary, IContentComparable
    {
        /// <summary>
        /// Not serialized, so the constructor creates it and OnDeserialized creates it again;
        /// without that it would be null after deserialization.
        /// </summary>
        [NonSerialized] private LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public LineStatusDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        public uint CentralDeviceSerialNumber { get; set; }
        [Time] public DateTime Time { get; set; }
        public byte SensorLine1 { get; set; }
        public byte SensorLine2 { get; set; }
        public byte SensorLine3 { get; set; }
        public byte SensorLine4 { get; set; }
        public byte SounderLine1 { get; set; }
        public byte SounderLine2 { get; set; }

        public byte[] GetLineBytes()
        {
            return new[] { SensorLine1, SensorLine2, SensorLine3, SensorLine4, SounderLine1, SounderLine2 };
        }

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
            // For example, serial 7 gives "LineStatusDto7".
            return GetType().Name + CentralDeviceSerialNumber;
        }

        public DateTime Version { get; set; }

        /// <summary>
        /// Time and Version are left out, so two snapshots taken at different times with the same
        /// serial and line bytes compare equal; null or any other type gives false.
        /// </summary>
        public bool CompareContent(IContentComparable other)
        {
            var dto = other as LineStatusDto;
            if (dto != null)
            {
                return CentralDeviceSerialNumber.Equals(dto.CentralDeviceSerialNumber) &&
                       SensorLine1.Equals(dto.SensorLine1) &&
                       SensorLine2.Equals(dto.SensorLine2) &&
                       SensorLine3.Equals(dto.SensorLine3) &&
                       SensorLine4.Equals(dto.SensorLine4) &&
                       SounderLine1.Equals(dto.SounderLine1) &&
                       SounderLine2.Equals(dto.SounderLine2);
            }
            return false;
        }
    }
}
