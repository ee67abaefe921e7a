/*
 * Defines an admin-only radio-network parameter with id 31. It holds a plain integer, default 25,
 * and is exchanged with the device as a single byte. Value stays a boxed int because DeviceValue's
 * setter widens the byte to int and CastedValue unboxes it as int. Storing any other numeric type
 * in Value would make CastedValue throw.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using System.ComponentModel;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    [Serializable]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [ParameterId(31)]
    public class RequiredSignalNoiseDifferenceLow : DeviceParameter
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ParameterRequiredSignalNoiseDifferenceLowName; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryRadioNetwork; }
        }

        
        public override Type Converter
        {
            get { return typeof(dBcIntegerSuffixConverter); }
        }

        #endregion

        #region Constructor

        public RequiredSignalNoiseDifferenceLow()
            : base()
        {
        }

        #endregion

        public override object DefaultValue
        {
            get { return 25; }
        }

        public override string[] NeededFeatures
        {
            get { return new string[] { "admin" }; }
        }

        #region Value transformation

        public override byte[] DeviceValue
        {
            // In the default unchecked context only the low eight bits survive the cast, so 25 is
            // sent as 0x19 and 300 would be sent as 44.
            get { return new byte[] { (byte)CastedValue }; }
            // Only the first byte is read, so the stored value lies in 0..255. An empty array
            // throws, and any extra bytes are ignored.
            set { Value = (int)value[0]; }
        }

        public int CastedValue
        {
            get { return (int)Value; }
            set { Value = value; }
        }

        #endregion
    }
}
