/*
 * Stores a date and time that the device carries as the byte form of TimeStamp, converting through
 * its explicit casts in both directions. Reading goes from DateTime to TimeStamp to a byte array.
 * Writing treats a block of all 0xFF bytes as no value and otherwise builds a TimeStamp from the
 * bytes.
 */
using System;
using System.ComponentModel;
using QuaraTro.Utilities;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.System
{
    [ParameterId(28)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCExclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [ReadOnly(true)]
    [Serializable]
    public class DataTimeStamp : DeviceParameter
    {
        public DataTimeStamp()
        {
        }
        public override string Name
        {
            get { return Strings.ParameterDataTimeStampName; }
        }
        public override string Description
        {
            get { return String.Empty; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }
        public override Object DefaultValue
        {
            // Evaluated on every read, so each call returns the current local time.
            get { return DateTime.Now; }
        }
        public override byte[] DeviceValue
        {
            get { return (byte[]) (TimeStamp) CastedValue; }
            set
            {
                // A block of all 0xFF bytes leaves empty true and maps to DateTime.MinValue, and
                // so does an empty array, where the loop never runs. The first byte that is not
                // 0xFF ends the scan.
                var empty = true;
                for (var i = 0;i<value.Length;i++)
                {
                    if (value[i] == 0xFF)
                        continue;
                    empty = false;
                    break;
                }
                CastedValue = empty ? DateTime.MinValue : (DateTime) new TimeStamp(value);
            }
        }
        public DateTime CastedValue
        {
            get { return (DateTime) Value; }
            set { Value = value; }
        }
    }
}
