/*
 * Holds the previous maintenance timestamp as a hidden parameter and maps it to and from the
 * device's TimeStamp bytes. Its sync policy is the default policy with CRCExclude added. The typed
 * CastedValue sits between the stored Value and the DeviceValue byte conversion.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.Maintenance
{
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [SyncPolicy(SyncPolicyAttribute.DefaultSyncPolicy | SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)]
    [ParameterId(5)]
    [Serializable]
    public class Previous : DeviceParameter
    {
        /// <summary>
        /// This is the shared fallback returned by DefaultValue.
        /// </summary>
        private static readonly DateTime sDefaultValue = new DateTime(2017, 1, 1, 12, 0, 0);

        public Previous()
            : base()
        {
            Initialize();
        }

        public override string Name
        {
            get
            {
                return Strings.ParameterMaintenancePreviousName;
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
                // The DateTime is converted to a TimeStamp and then to bytes, through TimeStamp's
                // explicit conversions.
                return (byte[])(TimeStamp)CastedValue;
            }

            set
            {
                // If every byte is 0xFF, or the array is empty, the timestamp counts as unset and
                // is stored as DateTime.MinValue. Otherwise the bytes are decoded through
                // TimeStamp.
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
                // A Value that is not a DateTime makes this cast throw.
                return (DateTime)Value;
            }

            set
            {
                Value = value;
            }
        }
    }
}
