using System;
using System.Collections.Generic;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    /// <summary>
    /// Reset aimed at one device, addressed by LogicalId within the central unit given by
    /// CentralDeviceSerialNumber.
    /// </summary>
    [Serializable]
    public sealed class SendResetDto : ILoadStoreDictionary
    {
        /// <summary>
        /// Not serialized. Only the constructor assigns it.
        /// </summary>
        [NonSerialized] private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public SendResetDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        public uint CentralDeviceSerialNumber { get; set; }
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
