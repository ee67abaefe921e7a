using System;
using MiscUtil.Conversion;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.System {
    /// <summary>
    /// The access PIN of the central, a number of MinimumLength to MaximumLength digits. Changing
    /// it does not mark the project dirty (Data.Manager).
    /// </summary>
    [Serializable]
    [ParameterId(15)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice | SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)]
    public class PIN : DeviceParameter {

        public const int MinimumLength = 4;
        public const int MaximumLength = 8;

        public PIN() {
        }

        public override string Name {
            get { return Strings.ParameterPINName; }
        }

        public override string Description {
            get { return Strings.ParameterPINDescription; }
        }

        public override string Category {
            get { return Strings.ParameterCategorySystem; }
        }

        public override Type Converter {
            get { return typeof(PinConverter); }
        }

        /// <summary>
        /// The value must be a boxed uint with at most MaximumLength digits.
        /// </summary>
        protected override void CheckValue(object value) {
            uint val = (uint)value;
            if (val.ToString().Length > MaximumLength) {
                throw new ArgumentOutOfRangeException(Name, val, String.Format(Strings.ErrorPINLengthFormat, MinimumLength, MaximumLength));
            }
        }

        public override object DefaultValue {
            get { return 0u; }
        }

        public override byte[] DeviceValue {
            get { return EndianBitConverter.Little.GetBytes(CastedValue); }
            set { Value = EndianBitConverter.Little.ToUInt32(value, 0); }
        }

        public uint CastedValue {
            get { return (uint)Value; }
            set { Value = value; }
        }
    }
}
