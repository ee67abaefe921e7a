/*
 * Holds one signal measurement between a parent and a target logical id on a channel, reported for
 * a central device. It is stored through a LoadStoreDictionaryHelper that is bound to the
 * instance. The three dictionary methods only delegate to that helper, so the helper must exist
 * before any of them is called. The constructor creates it and stamps Version with the current UTC
 * time. GetTableName gives each central device its own table, and CompareContent decides whether
 * two measurements carry the same data while ignoring Version.
 */
using System;
using System.Collections.Generic;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class AnalyserMeasurementDto : IGenericDatabaseDto, ILoadStoreDictionary, IDeviceTableName, INameConvention, IDynamicCommandResultDto, IContentComparable
    {
        [NonSerialized]
        readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public AnalyserMeasurementDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        // primary key fields
        // Requested Time
        public DateTime Version { get; set; }

        // IContentComparable
        public bool CompareContent(IContentComparable other)
        {
            // A null argument or any other type makes the cast yield null, so the result is false.
            // Version is left out of the comparison, so two readings taken at different times can
            // still match.
            var dto = other as AnalyserMeasurementDto;
            if (dto != null &&
                CentralDeviceSerialNumber.Equals(dto.CentralDeviceSerialNumber) &&
                ParentLogicalId.Equals(dto.ParentLogicalId) &&
                TargetLogicalId.Equals(dto.TargetLogicalId) &&
                Channel.Equals(dto.Channel) &&
                SignalStrengthMinimum.Equals(dto.SignalStrengthMinimum) &&
                SignalStrengthMaximum.Equals(dto.SignalStrengthMaximum) &&
                Noise.Equals(dto.Noise))
            {
                return true;
            }
            return false;
        }

        // identifier fields describing the transaction
        public uint ParentLogicalId { get; set; }
        public uint TargetLogicalId { get; set; }
        public byte Channel { get; set; }

        // actual results, measured by level 1
        public int SignalStrengthMinimum { get; set; }
        public int SignalStrengthMaximum { get; set; }
        public int Noise { get; set; }

        //IGenericDatabaseDto
        public uint CentralDeviceSerialNumber
        {
            get; set;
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
            // Serial 12345 gives the table name AnalyserMeasurementDto12345, so each central
            // device gets a table of its own.
            return GetType().Name + CentralDeviceSerialNumber;
        }
    }
}
