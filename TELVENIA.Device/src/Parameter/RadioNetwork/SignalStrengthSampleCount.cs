/*
 * Defines an admin-only radio-network parameter with id 30 that holds an unsigned sample count,
 * default 3. It is exchanged with the device as one byte. Its sync policy lacks the
 * NeedsStartingOperation flag that the two signal-noise parameters carry, and it keeps the base
 * converter.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using System.ComponentModel;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    [Serializable]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [ParameterId(30)]
    public class SignalStrengthSampleCount : DeviceParameter
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ParameterSignalStrengthSampleCountName; }
        }

        public override string Description
        {
            get { return Strings.ParameterSignalStrengthSampleCountDescription; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryRadioNetwork; }
        }
        #endregion

        #region Constructor

        public SignalStrengthSampleCount()
            : base()
        {
        }

        #endregion

        public override object DefaultValue
        {
            // The cast makes the boxed default a UInt32. CastedValue unboxes as UInt32, so a boxed
            // int here would throw InvalidCastException.
            get { return (UInt32)3; }
        }

        public override string[] NeededFeatures
        {
            get { return new string[] { "admin" }; }
        }

        #region Value transformation

        public override byte[] DeviceValue
        {
            // Values above 255 lose their high bits, e.g. 259 is sent as 3.
            get { return new byte[] { (byte)CastedValue }; }
            // Widening the byte to UInt32 keeps the stored type matching what CastedValue unboxes.
            // Only the first byte is read.
            set { Value = (UInt32)value[0]; }
        }

        public UInt32 CastedValue
        {
            get { return (UInt32)Value; }
        }

        #endregion
    }
}
