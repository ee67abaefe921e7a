/*
 * Holds the cascade limit as a boxed uint from 1 to 126, with 126 as the default. It is sent to
 * the device as one byte.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.StartingOperation {
    /// <summary>
    /// Maximum number of components in one cascade of repeaters.
    /// </summary>
    [Serializable]
    [ParameterId(8)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    public class MaxComponentsInCascade : DeviceParameter {

        public MaxComponentsInCascade() {
        }

        public override string Name {
            get { return Strings.ParameterMaxComponentsInCascadeName; }
        }

        public override string Description {
            get { return Strings.ParameterMaxComponentsInCascadeDescription; }
        }

        public override string Category {
            get { return Strings.ParameterCategoryStartingOperation; }
        }

        /// <summary>
        /// The value must be a boxed uint from 1 to 126, the most components a central holds.
        /// </summary>
        protected override void CheckValue(object value) {
            // The unboxing needs exactly a uint, so a boxed int or byte throws
            // InvalidCastException before the range check.
            uint val = (uint)value;
            // Both 0 and 127 are rejected. The message names only the upper bound 126, even when
            // the value is 0.
            if (val < 1 || val > 126) {
                throw new ArgumentOutOfRangeException(Name, val, String.Format(Strings.ParameterMustBeSmallerThan, 126));
            }
        }

        public override object DefaultValue {
            get { return sDefaultValue; }
        }

        /// <summary>
        /// The setter takes only the first byte, widened to uint, so a device byte from 0 to 255
        /// becomes 0u to 255u.
        /// </summary>
        public override byte[] DeviceValue {
            get { return new byte[] { (byte)CastedValue }; }
            set { Value = (uint)value[0]; }
        }

        public uint CastedValue {
            get { return (uint)Value; }
        }

        /// <summary>
        /// Supplies DefaultValue, which is boxed anew on each read. It equals the upper bound that
        /// CheckValue allows.
        /// </summary>
        private static readonly uint sDefaultValue = 126;
    }
}
