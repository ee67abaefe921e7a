/*
 * An admin-only radio network delay, stored as an int and shown through a millisecond suffix
 * converter. It is exchanged with the device as a signed 16-bit little-endian value. Its sync
 * policy writes defaults, includes it in the CRC and marks it as a PC parameter, and
 * NeededFeatures asks for "admin".
 */
using System;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    [ParameterId(33)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    [Serializable]
    public class AnalyzerDelay : DeviceParameter
    {
        public AnalyzerDelay()
            : base()
        {
            // NOOP
        }

        public override string Name
        {
            get
            {
                return Strings.ParameterAnalyzerDelayName;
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
                return Strings.ParameterCategoryRadioNetwork;
            }
        }
        public override Type Converter
        {
            get
            {
                return typeof(MilliSecondsIntegerSuffixConverter);
            }
        }
        public override object DefaultValue
        {
            get
            {
                // It is boxed as an int so that the (int)Value cast in CastedValue succeeds.
                return (int)1200;
            }
        }
        public override string[] NeededFeatures
        {
            get
            {
                return new string[] { "admin" };
            }
        }

        public override byte[] DeviceValue
        {
            get
            {
                // The value is narrowed to short before encoding, so exactly two bytes go out: the
                // default 1200 (0x04B0) becomes B0 04.
                return (MiscUtil.Conversion.EndianBitConverter.Little).GetBytes((short)CastedValue);
            }

            set
            {
                // Any other length is rejected, with the parameter name given as the ParamName.
                if (value.Length != 2)
                {
                    throw new ArgumentException("Needs to be 16 bit", Name);
                }
                // The value is widened back to int so the stored type matches DefaultValue; the
                // bytes B0 04 read back as 1200.
                Value = (int)(MiscUtil.Conversion.EndianBitConverter.Little).ToInt16(value, 0);
            }
        }
        public int CastedValue
        {
            get
            {
                return (int)Value;
            }
        }
    }
}
