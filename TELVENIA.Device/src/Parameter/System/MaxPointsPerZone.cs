/*
 * Defines the device parameter that caps points per zone. It holds a boxed int and round-trips it
 * through one device byte, with -1 meaning unlimited and travelling as 255.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// Maximum number of points in any zone; -1 is unlimited.
    /// </summary>
    [Serializable]
    [ParameterId(13)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    public class MaxPointsPerZone : DeviceParameter {

        public MaxPointsPerZone() {
        }

        public override string Name {
            get { return Strings.ParameterMaxPointsPerZoneName; }
        }

        public override string Description {
            get { return Strings.ParameterMaxPointsPerZoneDescription; }
        }

        public override string Category {
            get { return Strings.ParameterCategorySystem; }
        }

        public override Type Converter {
            get { return typeof(MaxPointsPerZoneConverter); }
        }

        /// <summary>
        /// The value must be a boxed int: -1 (unlimited) or 1 to 254.
        /// </summary>
        protected override void CheckValue(object value) {
            // Unboxing with a cast means a boxed value of another type, such as a long, throws
            // InvalidCastException before the range check.
            int val = (int)value;
            // Example: 0 and 255 are rejected, while -1, 1 and 254 pass.
            if (val != -1 && (val < 1 || val > 254)) {
                throw new ArgumentOutOfRangeException(Name, val, String.Format(Strings.ParameterMustBeSmallerThan, 254));
            }
        }

        public override object DefaultValue {
            // -1 (unlimited) is encoded by DeviceValue as 255.
            get { return -1; }
        }

        /// <summary>
        /// One byte; unlimited is sent as 255.
        /// </summary>
        public override byte[] DeviceValue {
            // In the default unchecked context the cast keeps the low eight bits, so -1 becomes
            // 255 and 1 to 254 stay unchanged.
            get { return new byte[] { (byte)CastedValue }; }
            // Only the first byte is read. 255 maps back to -1, and any other byte, including 0,
            // is taken literally.
            set { Value = value[0] == 255 ? -1 : (int)value[0]; }
        }

        public int CastedValue {
            get { return (int)Value; }
        }
    }
}
