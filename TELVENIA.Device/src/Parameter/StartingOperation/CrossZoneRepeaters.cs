/*
 * Boolean starting-operation parameter that mirrors the CrossZoneRepeaters bit of
 * StartingOpMetaParam and is constrained by the norm. Under DIN14675 the default is false,
 * CheckValue rejects true and InfoText reports the value as fixed. Every other norm defaults to
 * true and allows both values. A norm change resets to that norm's default, a meta change copies
 * its bit, and switching the home edition on also resets to the default. The value travels to the
 * device as one 0/1 byte.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;
using System.ComponentModel;

namespace TELVENIA.Device.Parameter.StartingOperation
{
    [Serializable]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation)]
    [Dependencies(typeof(Norm), typeof(StartingOpMetaParam), typeof(HomeEditionFeatures))]
    [Visibility(VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly)]
    public class CrossZoneRepeaters : DeviceParameter
    {
        #region Public Properties

        /// <summary>
        /// The live Norm is read again on every call; nothing is cached here. Outside a parameter
        /// set the code is None, so the default is true and no constraint applies.
        /// </summary>
        private Norm Norm
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<Norm>();
                }
                else
                {
                    return new Norm() { CodeValue = Norm.NormCode.None };
                }
            }
        }

        public override string Name
        {
            get { return Strings.ParameterCrossZoneRepeatersName; }
        }

        public override string Description
        {
            get { return Strings.ParameterCrossZoneRepeatersDescription; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryStartingOperation; }
        }
        #endregion

        #region Constructor

        public CrossZoneRepeaters()
            : base()
        {
        }

        #endregion

        #region MetaData


        public override Type Converter
        {
            get { return typeof(EnabledDisabledConverter); }
        }

        #endregion

        #region Helper

        public override string InfoText
        {
            get
            {
                // Only DIN14675 produces the fixed-limit text, formatted with the norm's name and
                // false. Every other norm uses the base text.
                var oNorm = Norm.CodeValue;
                switch (oNorm)
                {
                    case Norm.NormCode.DIN14675:
                        return string.Format(Strings.ParameterNormLimitFixed, Norm.CodeName, false);
                    default:
                        return base.InfoText;
                }
            }
        }

        public override void OnPropertyChanged(PropertySpec prop)
        {
            if (prop is Norm)
            {
                // Any norm change resets the value, even between two norms that both default to
                // true, so an earlier user choice is lost.
                Value = DefaultValue;
                return;
            }

            if (prop is StartingOpMetaParam)
            {
                // If reading or assigning the bit throws, the parameter falls back to the norm
                // default: false under DIN14675, true otherwise.
                try
                {
                    Value = StartingOpMeta.CastedValue.HasFlag(StartingOpMetaParam.MetaFlags.CrossZoneRepeaters);
                }
                catch (Exception)
                {
                    Value = DefaultValue;
                }
                
                return;
            }

            // Reached only for properties other than Norm and the meta parameter. Enabling the
            // home edition forces the norm default.
            if (prop is HomeEditionFeatures && HomeEdition.CastedValue)
            {
                ResetToDefault();
            }
        }

        protected override void CheckValue(object value)
        {
            // The cast throws InvalidCastException for any non-bool before the norm is even looked
            // at.
            var oBool = (bool)value;
            var oNorm = Norm.CodeValue;

            switch (oNorm)
            {
                // Under DIN14675 only false passes, and true throws with the norm-constraint
                // message. Every value that is not rejected then goes through the base check.
                case Norm.NormCode.DIN14675:
                    {
                        if (oBool)
                        {
                            throw new ArgumentOutOfRangeException(Strings.ParameterCrossZoneRepeatersName, oBool, Strings.ParameterNormConstrained);
                        }
                    }
                    break;
            }
            base.CheckValue(value);
        }
        #endregion Helper
        #region Value transformation

        public override object DefaultValue
        {
            get
            {
                // For example, norm DIN14675 gives false, while EN54 or None gives true.
                var oNorm = Norm.CodeValue;
                switch (oNorm)
                {
                    case Norm.NormCode.DIN14675:
                        return false;
                    default:
                        return true;
                }
            }
        }

        #region Helper

        /// <summary>
        /// Unboxes Value as bool, so Value must hold a boolean.
        /// </summary>
        public bool CastedValue
        {
            get { return (bool)Value; }
        }

        #endregion

        public override byte[] DeviceValue
        {
            // True is sent as 1 and false as 0.
            get { return new byte[] { (byte)(CastedValue ? 1 : 0) }; }
            set
            {
                // Exactly one byte is required. Any nonzero byte becomes true.
                if (value.Length != 1)
                {
                    throw new ArgumentException("Needs to be 8 bit", Name);
                }

                Value = value[0] == 0x00 ? false : true;
            }
        }

        #endregion

        public override string[] NeededFeatures
        {
            get { return new string[] { }; }
        }

        /// <summary>
        /// Outside a parameter set, a new HomeEditionFeatures decides the home-edition reset.
        /// </summary>
        public HomeEditionFeatures HomeEdition
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<HomeEditionFeatures>();
                }
                else
                {
                    return new HomeEditionFeatures();
                }
            }
        }

        /// <summary>
        /// Without a parameter set, a new default StartingOpMetaParam supplies the flags.
        /// </summary>
        public StartingOpMetaParam StartingOpMeta
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<StartingOpMetaParam>();
                }
                else
                {
                    return new StartingOpMetaParam();
                }
            }
        }
    }
}
