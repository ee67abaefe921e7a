/*
 * Holds the next maintenance timestamp as a hidden parameter and maps it to and from the device's
 * TimeStamp byte encoding. Its sync policy sets ReadFromDevice without WriteToDevice and excludes
 * it from the CRC. CastedValue is the typed view of the stored Value, and DeviceValue converts
 * through it in both directions.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.Maintenance
{
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.ReadFromDevice | SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)]
    [ParameterId(7)]
    [Serializable]
    public class Next : DeviceParameter
    {
        /// <summary>
        /// This is the fixed fallback timestamp that DefaultValue returns, and every instance
        /// shares it.
        /// </summary>
        private static readonly DateTime sDefaultValue = new DateTime(2018, 1, 1, 12, 0, 0);

        public Next()
            : base()
        {
            Initialize();
        }

        public override string Name
        {
            get
            {
                return Strings.ParameterMaintenanceNextName;
            }
        }

        public override string Description
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Category
        {
            get
            {
                return Strings.ParameterCategoryMaintenanceInterval;
            }
        }

        public override object DefaultValue
        {
            get
            {
                return sDefaultValue;
            }
        }

        public override byte[] DeviceValue
        {
            get
            {
                // The encoding goes from DateTime to TimeStamp to byte[] through explicit
                // conversions defined on TimeStamp.
                return (byte[])(TimeStamp)CastedValue;
            }

            set
            {
                // A block of all 0xFF bytes marks an unset timestamp and becomes
                // DateTime.MinValue. An empty array also leaves isNull true and gives MinValue.
                bool isNull = true;
                for (int i = 0; i < value.Length; ++i)
                {
                    if (value[i] != 0xFF)
                    {
                        isNull = false;
                        break;
                    }
                }

                CastedValue = isNull ? DateTime.MinValue : (DateTime)new TimeStamp(value);
            }
        }

        public DateTime CastedValue
        {
            get
            {
                // This throws InvalidCastException if Value holds anything other than a DateTime.
                return (DateTime)Value;
            }

            set
            {
                Value = value;
            }
        }
    }
}
