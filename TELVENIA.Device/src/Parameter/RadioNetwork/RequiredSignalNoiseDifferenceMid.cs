/*
 * Defines an admin-only radio-network parameter with id 32 and a default of 31, sent to the device
 * as one byte. Apart from its id, name and default it works like RequiredSignalNoiseDifferenceLow
 * (id 31, default 25). CastedValue unboxes Value as int, so Value must stay a boxed int; the
 * default and DeviceValue's setter both keep it that way.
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
    [ParameterId(32)]
    public class RequiredSignalNoiseDifferenceMid : DeviceParameter
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ParameterRequiredSignalNoiseDifferenceMidName; }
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

        public RequiredSignalNoiseDifferenceMid()
            : base()
        {
        }

        #endregion

        public override object DefaultValue
        {
            get { return 31; }
        }

        public override string[] NeededFeatures
        {
            get { return new string[] { "admin" }; }
        }

        #region Value transformation

        public override byte[] DeviceValue
        {
            // The cast keeps only the low eight bits, so the default 31 goes out as 0x1F.
            get { return new byte[] { (byte)CastedValue }; }
            // Only the first byte is read, so the value lands in 0..255. An empty array throws.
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
