using System;
using System.ComponentModel;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.RadioNetwork
{
    /// <summary>
    /// device paramter sensitivity
    /// default value 2
    /// Allowed Values: 
    /// - Radioshort 1
    /// - Radiostandard 2 
    /// - Radiolong1 3
    /// - Radiolong2 4
    /// - Radiolong3 5
    /// - Radiolong4 6
    /// - Radiolong5 7
    /// </summary>
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Admin)]
    [ParameterId(0x19)]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice | 
        SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCExclude)]
    [Dependencies(typeof(System.Norm))]
    public class Sensitivity : DeviceParameter
    {
        public Sensitivity() : base() { }

        /// <summary>
        /// get name of device Parameter
        /// </summary>
        public override string Name
        {
            get { return Strings.ParameterSensitivityName; }
        }
        
        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryRadioNetwork; }
        }

        public override string InfoText
        {
            get
            {
                if (Norm.CodeValue != System.Norm.NormCode.None)
                {
                    return string.Format(Strings.ParameterNormLimitFixed, Norm.CodeName, "2");
                }
                else
                    return base.InfoText;
            }
        }
        /// <summary>
        /// checks if the value is allowed for this parameter, throws ArgumentOutOfRangeException otherwise
        /// Allowed values for sensitivity are 1 (ShortRange) to 7 (Long5)
        /// If a norm is set only the value 2=Standard is allowed
        /// </summary>
        protected override void CheckValue(object value)
        {
            // While a norm is active, only the standard value is accepted, matching the fixed
            // limit reported in InfoText.
            if (Norm.CodeValue != System.Norm.NormCode.None && (byte)value != (byte)Types.Sensitivity.Standard)
            {
                throw new ArgumentOutOfRangeException(Name);
            }
            // The range check runs after the norm check, so a value outside 1..7 under a norm
            // still fails with the same exception type.
            if ((byte)value < (byte)Types.Sensitivity.ShortRange || 
                (byte)value > (byte)Types.Sensitivity.Long5)
            {
                throw new ArgumentOutOfRangeException(Name);
            }
        }

        public override void OnPropertyChanged(PropertySpec prop)
        {
            // Changing the norm can make the stored value invalid, so it is rechecked here and
            // falls back to 2 instead of leaving a rejected value in place.
            if (prop is Parameter.System.Norm)
            {
                try
                {
                    // Any failure from CheckValue, including a bad cast, resets the value to the
                    // default.
                    CheckValue(Value);;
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
        /// 2
        /// </summary>
        public override object DefaultValue
        {
            get { return (byte)Types.Sensitivity.Standard; }
        }

        public byte CastedValue
        {
            get { return (byte)Value; }
        }

        /// <summary>
        /// get / set data in than format the device return them based.
        /// - sensitivity
        /// 	1 uint8 Range Value
        ///	        1 Radioshort
        ///	        2 Radiostandard
        ///	        3 Radiolong1
        ///	        4 Radiolong2
        ///	        5 Radiolong3
        ///	        6 Radiolong4
        ///	        7 Radiolong5
        /// </summary>
        public override byte[] DeviceValue
        {
            // The device expects exactly one byte holding the raw level 1..7.
            get { return new byte[] { CastedValue }; }
            set
            {
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);
                // The raw byte is assigned unchanged; validity depends on whatever the base Value
                // setter does with it.
                Value = value[0];
            }
        }

        /// <summary>
        /// get needed features for this parameter to be show in GUI
        /// </summary>
        public override string[] NeededFeatures
        {
            get { return new string[] { "admin" }; }
        }

        private System.Norm Norm
        {
            get
            {
                // Without a parameter set, a temporary norm of None is used, so only the 1..7
                // range applies.
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<System.Norm>();
                }
                else
                    return new System.Norm { CodeValue = System.Norm.NormCode.None };
            }
        }

    }
}
