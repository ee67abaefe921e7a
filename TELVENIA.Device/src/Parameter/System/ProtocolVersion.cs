/*
 * Defines three system parameters exchanged with the device: two flag sets and a 16-bit
 * configuration checksum. CentralFeatureBits reacts to a change of the Norm parameter by setting
 * or clearing PsuIsNormallyClosed. FeatureBits reacts to a change of CentralFeatureBits by copying
 * its RadioAvailableOutputActive flag. Both flag parameters OR the Unknown flag into every value
 * they return, set or decode, and send only the low 8 bits of their flags. ConfigCRC is a
 * read-only unsigned word sent little-endian.
 */
using System;
using System.ComponentModel;
using System.Text;
using QuaraTro.Properties;
using TELVENIA.Device;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.System
{
    /// <summary>
    /// parameter CentralFeatureBits
    /// Since 1.2.3
    /// </summary>
    [Serializable]
    [ParameterId(26)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults |
        SyncPolicyAttribute.SyncPolicyEnum.ReadFromDevice |
        SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation |
        SyncPolicyAttribute.SyncPolicyEnum.CRCInclude)]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [Dependencies(typeof(System.Norm))]
    [MinimumVersion(1, 2, 3)]
    public class CentralFeatureBits : DeviceParameter
    {
        public override string Name
        {
            get { return Strings.ParameterCentralFeatureBitsName; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }

        public override Type Converter
        {
            get { return typeof(FeatureBitsFSCConverter); }
        }

        public override string Editor
        {
            get { return "TELVENIA.GUI.FeatureBitsFSCEditor, TELVENIA.GUI"; }
        }

        /// <summary>
        /// Only a change of the Norm parameter is handled; any other changed property is ignored.
        /// </summary>
        public override void OnPropertyChanged(PropertySpec prop)
        {
            if (prop is System.Norm)
            {
                // Under BS5839 the PSU flag is forced on, and under any other norm it is forced
                // off, overriding whatever was set before. Each branch goes through CastedValue,
                // which assigns Value only when the flags actually differ.
                if (Norm.CodeValue == System.Norm.NormCode.BS5839)
                {
                    CastedValue |= Types.ComponentData.FeatureBitsFSC.PsuIsNormallyClosed;
                }
                else
                {
                    CastedValue &= ~Types.ComponentData.FeatureBitsFSC.PsuIsNormallyClosed;
                }

                // Revert to default if new value does not fit anymore
                try
                {
                    // Runs after the flag update, so a combination that CheckValue rejects falls
                    // back to HfFilter instead of staying in place.
                    CheckValue(Value);
                }
                catch (Exception)
                {
                    Value = DefaultValue;
                }
            }
        }

        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// HfFilter
        /// </summary>
        public override object DefaultValue
        {
            // Returned without Unknown; CastedValue adds that flag on every read.
            get { return Types.ComponentData.FeatureBitsFSC.HfFilter; }
        }

        public override byte[] DeviceValue
        {
            get
            {
                // The byte cast keeps only the low 8 bits of the flag value, so no flag above bit
                // 7 is sent.
                return new byte[]
                {
                    (byte)CastedValue
                };
            }
            set
            {
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);

                // Exactly one byte is accepted. The received bits are stored with Unknown added,
                // matching what CastedValue would produce.
                Value = (Types.ComponentData.FeatureBitsFSC)value[0] | Types.ComponentData.FeatureBitsFSC.Unknown;
            }
        }

        /// <summary>
        /// get needed features for this parameter to be show in GUI
        /// </summary>
        public override string[] NeededFeatures
        {
            get { return new string[] { "admin" }; }
        }

        public Types.ComponentData.FeatureBitsFSC CastedValue
        {
            get 
            {
                // Unknown is ORed in on every read, so it is set in any value this property
                // returns.
                return (Types.ComponentData.FeatureBitsFSC)Value | Types.ComponentData.FeatureBitsFSC.Unknown;
            }
            set
            {
                // Both sides of the comparison carry Unknown, so assigning a value that differs
                // only by that flag leaves Value untouched.
                Types.ComponentData.FeatureBitsFSC newValue = value | Types.ComponentData.FeatureBitsFSC.Unknown;
                if (CastedValue != newValue)
                {
                    Value = newValue;
                }
            }
        }

        /// <summary>
        /// When AllParameters is null, a fresh Norm with code None is used, so a Norm change then
        /// clears PsuIsNormallyClosed.
        /// </summary>
        private System.Norm Norm
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<System.Norm>();
                }
                else
                    return new System.Norm {CodeValue = System.Norm.NormCode.None};
            }
        }
    }

    /// <summary>
    /// parameter FeatureBits of a device
    /// The radio available output follows the central feature bits.
    /// </summary>
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [ParameterId(27)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | 
        SyncPolicyAttribute.SyncPolicyEnum.ReadFromDevice | 
        SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | 
        SyncPolicyAttribute.SyncPolicyEnum.CRCInclude)]
    [Dependencies(typeof(CentralFeatureBits))]
    [MinimumVersion(1, 2, 3)]
    public class FeatureBits : DeviceParameter
    {
        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterFeatureBitsName; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }

        public override Type Converter
        {
            get { return typeof(FeatureBitsConverter); }
        }

        public override string Editor
        {
            get { return "TELVENIA.GUI.FeatureBitsEditor, TELVENIA.GUI"; }
        }

        /// <summary>
        /// Reacts only to CentralFeatureBits. Only the radio available output flag is taken from
        /// the central flags; the other device flags stay as they are.
        /// </summary>
        public override void OnPropertyChanged(PropertySpec prop)
        {
            if (prop is CentralFeatureBits)
            {
                if ((CentralFeatures.CastedValue & Types.ComponentData.FeatureBitsFSC.RadioAvailableOutputActive) != 0)
                {
                    CastedValue |= Types.ComponentData.FeatureBits.RadioAvailableOutputActive;
                }
                else
                {
                    CastedValue &= ~Types.ComponentData.FeatureBits.RadioAvailableOutputActive;
                }

                // Revert to default if new value does not fit anymore
                try
                {
                    // Same fallback as in CentralFeatureBits: if the updated flags fail
                    // CheckValue, Value is reset to HfFilter.
                    CheckValue(Value);
                }
                catch (Exception)
                {
                    Value = DefaultValue;
                }
            }
        }

        // public members
        /// <summary>
        /// get DefaultValue for device parameter
        /// HfFilter
        /// </summary>
        public override object DefaultValue
        {
            get { return Types.ComponentData.FeatureBits.HfFilter; }
        }

        public override byte[] DeviceValue
        {
            get
            {
                return new byte[]
                {
                    (byte)CastedValue
                };
            }
            set
            {
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);

                Value = (Types.ComponentData.FeatureBits)value[0] | Types.ComponentData.FeatureBits.Unknown;
            }
        }

        /// <summary>
        /// get needed features for this parameter to be show in GUI
        /// </summary>
        public override string[] NeededFeatures
        {
            get { return new string[] { "admin" }; }
        }

        public Types.ComponentData.FeatureBits CastedValue
        {
            get 
            {
                // The double cast amounts to a single unbox. As in CentralFeatureBits, Unknown is
                // added to every read.
                return (Types.ComponentData.FeatureBits)((Types.ComponentData.FeatureBits)Value) | Types.ComponentData.FeatureBits.Unknown; 
            }
            set 
            {
                Types.ComponentData.FeatureBits newValue = value | Types.ComponentData.FeatureBits.Unknown;
                if (CastedValue != newValue)
                {
                    Value = newValue;
                }
            }
        }

        /// <summary>
        /// When the parameter is not part of a set, a new CentralFeatureBits instance is read
        /// instead of the sibling parameter.
        /// </summary>
        private CentralFeatureBits CentralFeatures
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<CentralFeatureBits>();
                }
                else
                    return new CentralFeatureBits();
            }
        }
    }

    /// <summary>
    /// Holds a 16-bit configuration checksum under parameter id 0. It is marked read-only and
    /// NoReset, and it carries the ForceWriteDefaults and CRCExclude sync flags.
    /// </summary>
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
    [ParameterId(0)]
    [NoReset()]
    [ReadOnly(true)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.ForceWriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)] 
    public class ConfigCRC : DeviceParameter
    {
        public override string Name
        {
            get { return Strings.ParameterConfigCRCName; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }

        public override object DefaultValue
        {
            get { return (ushort)0; }
        }

        public override byte[] DeviceValue
        {
            // Little-endian, so a checksum of 0x1234 is sent as bytes 0x34 0x12.
            get { return MiscUtil.Conversion.EndianBitConverter.Little.GetBytes((ushort)Value); }
            set 
            {
                if (value.Length != 2)
                    throw new ArgumentException("Needs to be 16 bit", Name);

                // Exactly two bytes are accepted and decoded as unsigned, covering 0 to 65535.
                Value = MiscUtil.Conversion.EndianBitConverter.Little.ToUInt16(value, 0);
            }
        }

        public ushort CastedValue
        {
            get { return (ushort)Value; }
            set { Value = value; }
        }
    }

}
