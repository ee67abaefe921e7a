/*
 * Carries a central device serial number together with a logical id, and converts both to and from
 * a dictionary through a reflection helper. The helper is rebuilt after deserialization, so the
 * three dictionary methods work on both new and deserialized instances. It has no time, table name
 * or Version.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class SendResetDto : ILoadStoreDictionary
    {
        /// <summary>
        /// Not serialized. The constructor assigns it, and it is assigned again after deserialization.
        /// </summary>
        [NonSerialized] private LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public SendResetDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        public uint CentralDeviceSerialNumber { get; set; }
        /// <summary>
        /// The logical id is signed, unlike the unsigned serial number.
        /// </summary>
        public int LogicalId { get; set; }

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
    }
}
