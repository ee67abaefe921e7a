/*
 * Holds the optical event-signal filter, a set of ComponentStatus flags wrapped in
 * SignalFilterValue, and keeps it consistent with the norm, the acoustic signal filter and the
 * home-edition switch. UpdateNorm caches the norm in mNormCode, and OnPropertyChanged calls it
 * when Norm or AcousticSignalFilter changes. That cached code then selects the default, the
 * CheckValue rules, the InfoText and the extra flags the Value getter attaches. Reads and writes
 * of Value merge in the acoustic filter's current flags. DeviceValue moves only the filter flags,
 * as a little-endian 32-bit word.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Parameter.Signalling
{
    [Serializable]
    [ParameterId(0x16)]
    [Visibility(VisibilityAttribute.VisibilityEnum.LightReadOnly)]
    [Dependencies(typeof(Norm), typeof(AcousticSignalFilter), typeof(HomeEditionFeatures))]
    public class OpticalSignalFilter : DeviceParameter
    {
        #region Public Properties

        public override string Name
        {
            get { return Strings.ParameterOpticalSignalFilterName; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override string Category
        {
            get { return Strings.ParameterCategoryEventSignalling; }
        }

        #endregion
        #region Variables

        /// <summary>
        /// Norm code last stored by UpdateNorm. It starts as the enum's default value and changes
        /// only there. Until a Norm or AcousticSignalFilter change arrives, the norm-specific rules
        /// use that starting code rather than the live Norm.
        /// </summary>
        private Norm.NormCode mNormCode;

        #endregion Variables

        #region Constructor

        public OpticalSignalFilter()
            : base()
        {
        }

        #endregion

        #region MetaData

        public override string Editor
        {
            get { return "TELVENIA.GUI.EventMaskEditor, TELVENIA.GUI"; }
        }

        public override Type Converter
        {
            get { return typeof(EventMaskConverter); }
        }

        #endregion

        #region Helper Functions

        public override string InfoText
        {
            get
            {
                // Only EN54 and BS5839 get the fixed-limit text, which lists the names of the
                // currently set flags. DIN14675, None and any other code fall back to the base
                // text.
                switch (mNormCode)
                {
                    case Norm.NormCode.EN54:
                    case Norm.NormCode.BS5839:
                        return string.Format(Strings.ParameterNormLimitFixed, Norm.CodeName, ComponentStatus.GetStatusFlagsNames(CastedValue, true, true, null));
                    default:
                        return base.InfoText;
                }
            }
        }

        protected override void CheckValue(object value)
        {
            // Anything other than a SignalFilterValue, including a bare flags value, is rejected
            // before any norm rule runs.
            if (!(value is SignalFilterValue))
            {
                throw new ArgumentOutOfRangeException(Name);
            }

            var oFilter = ((SignalFilterValue)value).Filter;
            // Under EN54 and BS5839 the filter must pass ComponentStatus.Check with that norm's
            // two flags, otherwise the norm-specific message is thrown. Every other norm accepts
            // any filter.
            switch (mNormCode)
            {
                case Norm.NormCode.EN54:
                    if (!ComponentStatus.Check(oFilter, ComponentStatus.ComponentStatusFlags.EN54On, ComponentStatus.ComponentStatusFlags.EN54Off))
                    {
                        throw new ArgumentOutOfRangeException(Name, Strings.SignalFilterInvalidEN54);
                    }
                    break;
                case Norm.NormCode.BS5839:
                    if (!ComponentStatus.Check(oFilter, ComponentStatus.ComponentStatusFlags.OPT_BS5839On, ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN))
                    {
                        throw new ArgumentOutOfRangeException(Name, Strings.SignalFilterInvalidBS5839);
                    }
                    break;
                default:
                    return;
            }
        }

        public override void OnPropertyChanged(PropertySpec prop)
        {
            // A norm change only re-caches the norm. Through UpdateNorm, that resets Value to the
            // new default only when the code actually differs.
            if (prop is Norm)
            {
                UpdateNorm();
                return;
            }

            if (prop is AcousticSignalFilter)
            {
                // The norm is refreshed first so the assignment below uses the current norm. The
                // acoustic flags are ORed in, so flags already set here are kept.
                UpdateNorm();
                CastedValue |= AcousticSignalFilter.CastedValue;
                return;
            }

            // Switching the home edition on replaces the value with the home default, which has
            // only EN54On. Switching it off changes nothing.
            if (prop is HomeEditionFeatures && HomeEdition.CastedValue)
            {
                ResetToDefault();
            }
        }

        /// <summary>
        /// Reads the live norm and resets Value to that norm's default only when it differs from
        /// the cached code. A second call with the same norm does nothing.
        /// </summary>
        public void UpdateNorm()
        {
            var oNorm = Norm.CodeValue;
            if (mNormCode != oNorm)
            {
                mNormCode = oNorm;
                Value = DefaultValue;
            }
        }

        #endregion

        #region Value transformation

        public override object DefaultValue
        {
            get
            {
                // The home edition takes precedence over any norm and gives the same default as
                // norm None.
                if (HomeEdition.CastedValue)
                {
                    return new SignalFilterValue(ComponentStatus.ComponentStatusFlags.EN54On, ComponentStatus.ComponentStatusFlags.None, ComponentStatus.ComponentStatusFlags.None);
                }

                // DIN14675 shares the EN54 default. Any unlisted code falls through to the None
                // default.
                switch (mNormCode)
                {
                    case Norm.NormCode.BS5839:
                        return new SignalFilterValue(ComponentStatus.ComponentStatusFlags.OPT_BS5839On, ComponentStatus.ComponentStatusFlags.OPT_BS5839On, ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN);
                    case Norm.NormCode.EN54:
                    case Norm.NormCode.DIN14675:
                        return new SignalFilterValue(ComponentStatus.ComponentStatusFlags.EN54On, ComponentStatus.ComponentStatusFlags.EN54On, ComponentStatus.ComponentStatusFlags.EN54Off);
                    case Norm.NormCode.None:
                    default:
                        return new SignalFilterValue(ComponentStatus.ComponentStatusFlags.EN54On, ComponentStatus.ComponentStatusFlags.None, ComponentStatus.ComponentStatusFlags.None);
                }
            }
        }

        public override object Value
        {
            get
            {
                var oFilter = ComponentStatus.ComponentStatusFlags.None;
                // The stored base value may be bare flags or a SignalFilterValue. Anything else,
                // including null, reads as no flags.
                if (base.Value is ComponentStatus.ComponentStatusFlags)
                {
                    oFilter = (ComponentStatus.ComponentStatusFlags)base.Value;
                }
                else if (base.Value is SignalFilterValue)
                {
                    oFilter = ((SignalFilterValue)base.Value).Filter;
                }

                // Each get builds a new SignalFilterValue from the stored filter, the acoustic
                // filter's current flags and the norm's fixed flags. Changing the returned object
                // therefore does not alter the stored value; assign Value instead.
                var oAcoustic = AcousticSignalFilter.CastedValue;
                switch (mNormCode)
                {
                    case Norm.NormCode.BS5839:
                        return new SignalFilterValue(oFilter, oAcoustic | ComponentStatus.ComponentStatusFlags.OPT_BS5839On, ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN);
                    case Norm.NormCode.EN54:
                    case Norm.NormCode.DIN14675:
                        return new SignalFilterValue(oFilter, oAcoustic | ComponentStatus.ComponentStatusFlags.EN54On, ComponentStatus.ComponentStatusFlags.EN54Off);
                    case Norm.NormCode.None:
                    default:
                        return new SignalFilterValue(oFilter, oAcoustic, ComponentStatus.ComponentStatusFlags.None);
                }
            }
            set
            {
                var oValue = (SignalFilterValue)value;
                // One fixed bit is cleared before storing: 0x100 under BS5839 and 0x200 under
                // every other norm.
                if (mNormCode == Norm.NormCode.BS5839)
                {
                    oValue.Filter &= ~(ComponentStatus.ComponentStatusFlags)0x100;
                }
                else
                {
                    oValue.Filter &= ~(ComponentStatus.ComponentStatusFlags)0x200;
                }

                // Only the filter flags are stored; the norm-specific parts are rebuilt on each
                // get. If reading the acoustic filter throws, the filter is stored without the
                // acoustic flags.
                try
                {
                    oValue.Filter |= AcousticSignalFilter.CastedValue;
                    base.Value = new SignalFilterValue(oValue.Filter);
                }
                catch
                {
                    base.Value = new SignalFilterValue(oValue.Filter);
                }
            }
        }

        public override byte[] DeviceValue
        {
            // Flags are written low byte first, e.g. 0x00000201 becomes 01 02 00 00.
            get { return MiscUtil.Conversion.EndianBitConverter.Little.GetBytes((UInt32)CastedValue); }
            set
            {
                // Arrays of any length other than four are ignored without an error, leaving the
                // value unchanged.
                if (value.Length != 4)
                {
                    return;
                }
                CastedValue = (ComponentStatus.ComponentStatusFlags)MiscUtil.Conversion.EndianBitConverter.Little.ToUInt32(value, 0);
            }
        }

        public ComponentStatus.ComponentStatusFlags CastedValue
        {
            get
            {
                if (Value is ComponentStatus.ComponentStatusFlags)
                {
                    return (ComponentStatus.ComponentStatusFlags)Value;
                }
                return ((SignalFilterValue)Value).Filter;
            }
            // The acoustic flags are ORed in here and again by the Value setter. OR is idempotent,
            // so the result is the same either way.
            set { Value = new SignalFilterValue(value | AcousticSignalFilter.CastedValue); }
        }

        #endregion

        /// <summary>
        /// Outside a parameter set this returns a new Norm with code None, so the None rules apply.
        /// </summary>
        public Norm Norm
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

        /// <summary>
        /// Without a parameter set, a new default AcousticSignalFilter supplies the acoustic flags.
        /// </summary>
        public AcousticSignalFilter AcousticSignalFilter
        {
            get
            {
                if (AllParameters != null)
                {
                    return AllParameters.GetParameter<AcousticSignalFilter>();
                }
                else
                {
                    return new AcousticSignalFilter();
                }
            }
        }

        /// <summary>
        /// Without a parameter set, a new HomeEditionFeatures instance decides whether the home
        /// rules apply.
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
    }
}
