/*
 * Carries only a central device serial number and converts it to and from a dictionary through a
 * reflection helper. The helper is not serialized and is recreated after deserialization. Unlike
 * the other DTOs here, it has no table name or Version.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public class SendResetCentralDeviceDto : ILoadStoreDictionary
    {
        /// <summary>
        /// Created in the constructor and again in OnDeserialized, since deserialization leaves it
        /// unset.
        /// </summary>
        [NonSerialized] private LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public SendResetCentralDeviceDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        /// <summary>
        /// This is the only value the dictionary methods have to carry.
        /// </summary>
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
    }
}
