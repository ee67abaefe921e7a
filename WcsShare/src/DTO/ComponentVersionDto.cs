/*
 * Holds the version data of one component of a central device: transceiver id, firmware version,
 * feature byte and optional alarm groups. It is stored in a per-device table through the
 * LoadStoreDictionaryHelper created in the constructor. The constructor also sets Version to the
 * current UTC time; Version takes no part in comparisons.
 */
using System;
using System.Collections.Generic;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ComponentVersionDto : IComponentDto, IContentComparable, IDeviceTableName, INameConvention, IGenericDatabaseDto, ILoadStoreDictionary
    {
        [NonSerialized]
        readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ComponentVersionDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        // Requested Time
        public DateTime Version { get; set; }

        // fields from ReadoutVersionResponseTransmission
        public uint CentralDeviceSerialNumber { get; set; }
        public uint LogicalId { get; set; }
        public uint TransceiverId { get; set; }
        public byte FirmwareVersion { get; set; }
        public byte Features { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays distinct from 0.
        /// </summary>
        public ushort? AlarmGroups { get; set; }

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
            // AlarmGroups compares as a nullable: two nulls match, and null against any value does
            // not. Any other type or a null argument returns false. Version is ignored, so
            // repeated readouts with the same firmware and features count as equal.
            var dto = other as ComponentVersionDto;
            if (dto != null &&
                CentralDeviceSerialNumber.Equals(dto.CentralDeviceSerialNumber) &&
                LogicalId.Equals(dto.LogicalId) &&
                FirmwareVersion.Equals(dto.FirmwareVersion) &&
                Features.Equals(dto.Features) &&
                AlarmGroups.Equals(dto.AlarmGroups) &&
                TransceiverId.Equals(dto.TransceiverId))
            {
                return true;
                // intentionally rest is not checked. if data is uninteresting the gui does not care e.g. version
            }
            return false;
        }
    }
}
