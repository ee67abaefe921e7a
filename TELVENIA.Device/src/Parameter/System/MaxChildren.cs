/*
 * Holds the child limit of a parent as a boxed uint from 1 to 254, with 31 as the default. It is
 * sent to the device as one byte.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// Maximum number of direct (ordinary) children of a parent in the radio tree.
    /// </summary>
    [Serializable]
    [ParameterId(9)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    public class MaxChildren : DeviceParameter {

        public MaxChildren() {
        }

        public override string Name {
            get { return Strings.ParameterMaxChildrenName; }
        }

        public override string Description {
            get { return Strings.ParameterMaxChildrenDescription; }
        }

        public override string Category {
            get { return Strings.ParameterCategorySystem; }
        }

        /// <summary>
        /// The value must be a boxed uint from 1 to 254.
        /// </summary>
        protected override void CheckValue(object value) {
            // The unboxing needs exactly a uint, so a boxed int or byte throws
            // InvalidCastException before the range check.
            uint val = (uint)value;
            // Both 0 and 255 are rejected. The message names only the upper bound 254, even when
            // the value is 0.
            if (val < 1 || val > 254) {
                throw new ArgumentOutOfRangeException(Name, val, String.Format(Strings.ParameterMustBeSmallerThan, 254));
            }
        }

        public override object DefaultValue {
            get { return sDefaultValue; }
        }

        /// <summary>
        /// The getter's cast keeps the low byte, and every value from 1 to 254 fits. The setter
        /// reads only value[0].
        /// </summary>
        public override byte[] DeviceValue {
            get { return new byte[] { (byte)CastedValue }; }
            set { Value = (uint)value[0]; }
        }

        public uint CastedValue {
            get { return (uint)Value; }
        }

        /// <summary>
        /// The default 31 lies inside the range 1 to 254 that CheckValue allows.
        /// </summary>
        private static readonly uint sDefaultValue = 31;
    }
}
