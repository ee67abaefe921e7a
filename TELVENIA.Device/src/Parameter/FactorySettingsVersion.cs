/*
 * Two-byte unsigned parameter with id 2 and sync policy None. It converts between its boxed UInt16
 * value and the device's little-endian byte form, and CastedValue gives typed access to the same
 * value.
 */
using System;
using MiscUtil.Conversion;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;


namespace TELVENIA.Device.Parameter
{
    [Serializable]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [ParameterId(2)]
    public class FactorySettingsVersion : DeviceParameter
    {
        public FactorySettingsVersion()
        {
        }

        public override string Name
        {
            get { return Strings.ParameterFactorySettingsVersionName; }
        }

        public override object DefaultValue
        {
            get { return (UInt16) 7; }
        }

        public override Byte[] DeviceValue
        {
            // The default 7 encodes as {0x07, 0x00}. Value must hold a boxed UInt16, or the
            // unboxing cast throws InvalidCastException.
            get { return EndianBitConverter.Little.GetBytes((UInt16) Value); }
            set
            {
                // Accepts exactly two bytes; any other length raises ArgumentException with this
                // parameter's Name.
                if (value.Length != (16/8))
                {
                    throw new ArgumentException("Needs to be 16 bit", Name);
                }
                Value = EndianBitConverter.Little.ToUInt16(value, 0);
            }
        }

        public UInt16 CastedValue
        {
            get { return ((UInt16) (Value)); }
            set { Value = value; }
        }
    }
}
