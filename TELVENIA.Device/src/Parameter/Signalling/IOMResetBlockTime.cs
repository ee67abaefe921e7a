/*
 * Holds a read-only 16-bit device value that is limited to 0–1800 and defaults to 0, and converts
 * it to and from its little-endian wire form. The DeviceValue setter decodes incoming bytes into
 * Value, its getter encodes CastedValue, and CheckValue supplies the range test.
 */
using System;
using System.ComponentModel;
using MiscUtil.Conversion;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.Signalling
{
    [Serializable]
    [MinimumVersion(1, 7, 0)]
    [ReadOnly(true)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [ParameterId(48)]
    public class IOMResetBlockTime : DeviceParameter
    {
        public IOMResetBlockTime()
        {
        }

        public override string Name => Strings.ParameterIOMResetBlockTimeName;
        public override string Description => Strings.ParameterIOMResetBlockTimeDescription;
        public override string Category => Strings.ParameterCategoryEventSignalling;

        public override Type Converter => typeof (SecondsIntegerSuffixConverter);

        /// <summary>
        /// The value must arrive boxed as a ushort, because unboxing any other type throws
        /// InvalidCastException before the range test runs. Zero is the lower bound only because a
        /// ushort cannot be negative.
        /// </summary>
        protected override void CheckValue(object value)
        {
            var inUInt16 = (ushort)value;
            if(inUInt16 > MaxValue)
            {
                throw new ArgumentOutOfRangeException(Name,inUInt16,string.Format("Must be in [0, {0}]",MaxValue));
            }
        }

        public override object DefaultValue => (ushort)0;

        public ushort MaxValue => 1800;

        public override byte[] DeviceValue
        {
            get
            {
                return EndianBitConverter.Little.GetBytes(CastedValue);
            }
            set
            {
                // A 4-byte payload is also accepted, but only its first two bytes are read; for
                // example {0x08, 0x07, 0x00, 0x00} gives 0x0708 = 1800.
                if(value.Length != 2 && value.Length != 4)
                {
                    throw new ArgumentException("Needs to be 16 bit", Name);
                }
                Value = EndianBitConverter.Little.ToUInt16(value, 0);
            }
        }

        public ushort CastedValue
        {
            get { return (ushort)Value; }
            set
            {
                Value = value;
            }
        }
    }
}
