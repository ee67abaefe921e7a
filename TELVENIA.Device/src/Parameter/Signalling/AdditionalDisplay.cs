/*
 * Keeps the number of additional displays as a boxed uint from 0 to MAX_VALUE and maps it to and
 * from a single device byte.
 */
using System;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Signalling {
    /// <summary>
    /// Number of additional displays connected to the central.
    /// </summary>
    [Serializable]
    [ParameterId(6)]
    public class AdditionalDisplay : DeviceParameter {

        public AdditionalDisplay() {
        }

        public override string Name {
            get { return Strings.ParameterAdditionalDisplayName; }
        }

        public override string Description {
            get { return Strings.ParameterAdditionalDisplayDescription; }
        }

        public override string Category {
            get { return Strings.ParameterCategoryEventSignalling; }
        }

        /// <summary>
        /// The value must be a boxed uint from 0 to MAX_VALUE.
        /// </summary>
        protected override void CheckValue(object value) {
            // The unboxing needs exactly a uint, so a boxed int or byte throws
            // InvalidCastException here.
            uint val = (uint)value;
            if (val > MAX_VALUE) {
                throw new ArgumentOutOfRangeException(Name, val, String.Format(Strings.ParameterMustBeSmallerThan, MAX_VALUE));
            }
        }

        public override object DefaultValue {
            get { return 0u; }
        }

        /// <summary>
        /// Uses one byte each way. The getter's cast keeps the low byte, so values in the checked
        /// range 0 to 4 pass unchanged. The setter reads only value[0] and ignores any further
        /// bytes.
        /// </summary>
        public override byte[] DeviceValue {
            get { return new byte[] { (byte)CastedValue }; }
            set { Value = (uint)value[0]; }
        }

        public uint CastedValue {
            get { return (uint)Value; }
        }

        public const uint MAX_VALUE = 4;
    }
}
