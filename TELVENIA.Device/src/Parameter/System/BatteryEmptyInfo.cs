/*
 * Holds a single on/off flag as a boolean and maps it to one device byte, shown through the
 * enabled/disabled converter. It carries Never visibility and a None sync policy, and it defaults
 * to false.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.System
{
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)]
    public class BatteryEmptyInfo : DeviceParameter
    {
        public BatteryEmptyInfo()
        {
        }
        public override string Name
        {
            get { return Strings.ParameterSystemBatteryInfoEmptyName; }
        }
        public override string Description
        {
            get { return Strings.ParameterSystemBatteryInfoEmptyDescription; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }
        public override Type Converter
        {
            get { return typeof(EnabledDisabledConverter); }
        }
        public override Object DefaultValue
        {
            get { return false; }
        }
        public override byte[] DeviceValue
        {
            get { return new[] {CastedValue ? (byte) 1 : (byte) 0}; }
            // Any nonzero first byte reads as true, so 0x02 becomes true and is written back as
            // 0x01. Bytes after the first are ignored, and an empty array throws
            // IndexOutOfRangeException.
            set { CastedValue = (value[0] > 0 ? 1 : 0) != 0; }
        }

        public bool CastedValue
        {
            // Value must hold a boxed bool for this cast to succeed; the default supplies false.
            get { return (bool) Value; }
            set { Value = value; }
        }
    }
}
