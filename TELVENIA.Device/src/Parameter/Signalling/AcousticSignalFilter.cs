/*
 * Selects which component status events are signalled acoustically, as a bit mask whose allowed
 * range depends on the norm, the acoustic server mode and the home edition switch, all looked up
 * from the shared parameter set. The stored value keeps only the filter mask. Each read rebuilds a
 * SignalFilterValue with the forced and forbidden flags for the cached norm and the current server
 * mode, and each write strips flags that may not be set. CheckValue enforces the norm limits, and
 * OnPropertyChanged reacts to the three dependencies by refreshing the cached norm, clearing
 * server-mode bits or resetting to the default.
 */
using System;
using QuaraTro.Properties;
using TELVENIA.Device.Types;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;
using TELVENIA.Device.Parameter.System;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Parameter.Signalling
{
    [ParameterId(21)]
    [Dependencies(new Type[] { typeof(Norm), typeof(ServerModeAcoustic), typeof(HomeEditionFeatures) })]
    [Visibility(VisibilityAttribute.VisibilityEnum.LightReadOnly)]
    [Serializable]
    public class AcousticSignalFilter : DeviceParameter
    {
        // This norm code is cached by UpdateNorm. DefaultValue and both Value accessors read this
        // copy, not Norm, so they only follow a norm change after UpdateNorm has run; until then
        // it holds the enum's default value.
        Norm.NormCode mNormCode;

        public AcousticSignalFilter()
            : base()
        {
            // NOOP
        }

        public override string Name
        {
            get
            {
                return Strings.ParameterAcousticSignalFilterName;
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
                return Strings.ParameterCategoryEventSignalling;
            }
        }

        public override string InfoText
        {
            get
            {
                // This reads the live Norm, not the cached code. For EN54 and BS5839 the text
                // names the norm and the currently selected flags, and every other norm uses the
                // base text.
                switch(Norm.CodeValue)
                {
                    case Norm.NormCode.EN54:
                    case Norm.NormCode.BS5839:
                        return string.Format(Strings.ParameterNormLimitFixed, Norm.CodeName, ComponentStatus.GetStatusFlagsNames(CastedValue, true));

                    default:
                        return base.InfoText;
                }
            }
        }

        public override string Editor
        {
            get
            {
                return "TELVENIA.GUI.EventMaskEditor, TELVENIA.GUI";
            }
        }

        public override Type Converter
        {
            get
            {
                return typeof(EventMaskConverter);
            }
        }

        protected override void CheckValue(object value)
        {
            // Only SignalFilterValue instances pass; a bare flag mask is rejected as out of range.
            if ((value is SignalFilterValue) == false)
            {
                throw new ArgumentOutOfRangeException(Name);
            }

            SignalFilterValue sfValue = (SignalFilterValue)value;
            ComponentStatus.ComponentStatusFlags filter = sfValue.Filter;

            // The required and forbidden masks stay None for norms other than EN54 and BS5839,
            // including DIN14675, and the error message then stays empty.
            ComponentStatus.ComponentStatusFlags normOnOffAcoustic = ComponentStatus.ComponentStatusFlags.None;
            ComponentStatus.ComponentStatusFlags normOffAcoustic = ComponentStatus.ComponentStatusFlags.None;
            string normOnOffAcousticNotAllowedErrorMessage = string.Empty;

            switch (Norm.CodeValue)
            {
                case Norm.NormCode.EN54:
                    normOnOffAcoustic = ComponentStatus.ComponentStatusFlags.EN54On;
                    normOffAcoustic = ComponentStatus.ComponentStatusFlags.EN54Off;
                    normOnOffAcousticNotAllowedErrorMessage = Strings.SignalFilterInvalidEN54;
                    break;

                case Norm.NormCode.BS5839:
                    normOnOffAcoustic = ComponentStatus.ComponentStatusFlags.OPT_BS5839On;
                    normOffAcoustic = ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN;
                    normOnOffAcousticNotAllowedErrorMessage = Strings.SignalFilterInvalidBS5839;
                    break;
            }

            // With acoustic server mode active outside the home edition, the server-mode-disabled
            // flags move out of the required set and into the forbidden set.
            if ((ServerMode != null) && (HomeEdition.CastedValue == false) && (ServerMode.CastedValue))
            {
                normOnOffAcoustic &= ~ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                normOffAcoustic |= ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
            }

            // ComponentStatus.Check gets the filter along with the required and forbidden masks,
            // and a false result throws with the norm-specific message.
            if (ComponentStatus.Check(filter, normOnOffAcoustic, normOffAcoustic) == false)
            {
                throw new ArgumentOutOfRangeException(Name, normOnOffAcousticNotAllowedErrorMessage);
            }

        }

        public override void OnPropertyChanged(PropertySpec prop)
        {
            // Norm is matched with is, but ServerModeAcoustic is matched by exact type, so
            // subclasses of it are ignored. A home edition change only resets the value when the
            // edition is switched on.
            if (prop is Norm)
            {
                UpdateNorm();
            }
            else if (prop.GetType() == typeof(ServerModeAcoustic))
            {
                UpdateServerMode();
            }
            else if ((prop is HomeEditionFeatures) &&
                    (HomeEdition.CastedValue))
            {
                ResetToDefault();
            }
        }

        public override object DefaultValue
        {
            get
            {
                // The home edition ignores the norm: only HomeOn is selected, and nothing is
                // forced or forbidden.
                if (HomeEdition.CastedValue)
                {
                    return new SignalFilterValue(ComponentStatus.ComponentStatusFlags.HomeOn,
                                                 ComponentStatus.ComponentStatusFlags.None,
                                                 ComponentStatus.ComponentStatusFlags.None);
                }

                SignalFilterValue defaultValue = new SignalFilterValue();
                // For norm-bound cases the forced mask equals the filter. For example, EN54 starts
                // with EN54On selected and forced and EN54Off forbidden, and DIN14675 shares the
                // EN54 defaults.
                switch (mNormCode)
                {
                    case Norm.NormCode.BS5839:
                        defaultValue = new SignalFilterValue(ComponentStatus.ComponentStatusFlags.OPT_BS5839On,
                                                             ComponentStatus.ComponentStatusFlags.OPT_BS5839On,
                                                             ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN);
                        break;

                    case Norm.NormCode.EN54:
                    case Norm.NormCode.DIN14675:
                        defaultValue = new SignalFilterValue(ComponentStatus.ComponentStatusFlags.EN54On,
                                                             ComponentStatus.ComponentStatusFlags.EN54On,
                                                             ComponentStatus.ComponentStatusFlags.EN54Off);
                        break;

                    default:
                        defaultValue = new SignalFilterValue(ComponentStatus.ComponentStatusFlags.EN54On,
                                                             ComponentStatus.ComponentStatusFlags.None,
                                                             ComponentStatus.ComponentStatusFlags.None);
                        break;
                }

                // Server mode removes the server-mode-disabled flags from both the filter and the
                // forced mask and adds them to the forbidden mask.
                if (ServerMode.CastedValue)
                {
                    defaultValue.Filter &= ~ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                    defaultValue.ForcedFlags &= ~ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                    defaultValue.ForbiddenFlags |= ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                }

                return defaultValue;
            }
        }

        public override object Value
        {
            get
            {
                // The base storage may hold either a bare flag mask or a SignalFilterValue; any
                // other content, null included, leaves the filter at None.
                ComponentStatus.ComponentStatusFlags filter = ComponentStatus.ComponentStatusFlags.None;
                if (base.Value is ComponentStatus.ComponentStatusFlags)
                {
                    filter = (ComponentStatus.ComponentStatusFlags)base.Value;
                }
                else if (base.Value is SignalFilterValue)
                {
                    filter = ((SignalFilterValue)base.Value).Filter;
                }
                // Forced and forbidden flags are never stored. They are recomputed here on each
                // read from the cached norm and the server mode, using the same per-norm masks as
                // DefaultValue.
                if (HomeEdition.CastedValue)
                {
                    return new SignalFilterValue(filter, ComponentStatus.ComponentStatusFlags.None, ComponentStatus.ComponentStatusFlags.None);
                }
                else
                {
                    SignalFilterValue minMaxFilter;

                    switch (mNormCode)
                    {
                        case Norm.NormCode.BS5839:
                            minMaxFilter = new SignalFilterValue(filter, ComponentStatus.ComponentStatusFlags.OPT_BS5839On,
                                                                 ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN);
                            break;

                        case Norm.NormCode.EN54:
                        case Norm.NormCode.DIN14675:
                            minMaxFilter = new SignalFilterValue(filter, ComponentStatus.ComponentStatusFlags.EN54On,
                                                                 ComponentStatus.ComponentStatusFlags.EN54Off);
                            break;

                        default:
                            minMaxFilter = new SignalFilterValue(filter, ComponentStatus.ComponentStatusFlags.None,
                                                                 ComponentStatus.ComponentStatusFlags.None);
                            break;
                    }

                    if (ServerMode.CastedValue)
                    {
                        minMaxFilter.Filter &= ~ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                        minMaxFilter.ForcedFlags &= ~ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                        minMaxFilter.ForbiddenFlags |= ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                    }

                    return minMaxFilter;
                }
            }

            set
            {
                // This expects a SignalFilterValue, and only its Filter is kept; any forced or
                // forbidden flags passed in are dropped.
                SignalFilterValue filter = (SignalFilterValue)value;
                // The norm's "off" flag is always cleared: OPT_BS5839Off under BS5839, and EN54Off
                // under any other cached norm, None included.
                if (mNormCode == Norm.NormCode.BS5839)
                {
                    filter.Filter &= ~ComponentStatus.ComponentStatusFlags.OPT_BS5839Off;
                }
                else
                {
                    filter.Filter &= ~ComponentStatus.ComponentStatusFlags.EN54Off;
                }
                // The server-mode-disabled flags are stripped only outside the home edition.
                if (ServerMode.CastedValue && (HomeEdition.CastedValue == false))
                {
                    filter.Filter &= ~ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
                }
                base.Value = new SignalFilterValue(filter.Filter);
            }
        }

        public override byte[] DeviceValue
        {
            get
            {
                // Only the filter mask is sent, as a 32-bit little-endian value.
                return (EndianBitConverter.Little).GetBytes((uint)CastedValue);
            }

            set
            {
                // Arrays that are not exactly four bytes long are ignored and leave the value
                // unchanged.
                if (value.Length != 4)
                {
                    return;
                }

                // This goes through CastedValue and so through the Value setter, which strips the
                // norm's off flag and the server-mode flags from what the device reports.
                CastedValue = (ComponentStatus.ComponentStatusFlags)(EndianBitConverter.Little).ToUInt32(value, 0);
            }
        }

        public ComponentStatus.ComponentStatusFlags CastedValue
        {
            get
            {
                // Only the filter mask is returned; forced and forbidden flags are dropped.
                return (Value is ComponentStatus.ComponentStatusFlags) ?
                        (ComponentStatus.ComponentStatusFlags)Value :
                        ((SignalFilterValue)Value).Filter;
            }
            set
            {
                // The mask is wrapped so that the cast in the Value setter succeeds.
                Value = new SignalFilterValue(value);
            }
        }

        public Norm Norm
        {
            get
            {
                // Without a parameter set, a fresh Norm with code None is used, so the norm
                // switches fall to their default branches.
                return (AllParameters != null) ? AllParameters.GetParameter<Norm>() : new Norm() { CodeValue = Norm.NormCode.None };
            }
        }

        public void UpdateNorm()
        {
            // The value is reset only when the norm really changes. The cache is updated first so
            // that DefaultValue picks up the new norm.
            if (mNormCode != Norm.CodeValue)
            {
                mNormCode = Norm.CodeValue;
                Value = DefaultValue;
            }
        }

        public ServerModeAcoustic ServerMode
        {
            get
            {
                // When no parameter set is attached, a fresh instance is returned, and its
                // CastedValue then decides the server mode.
                return (AllParameters != null) ? AllParameters.GetParameter<ServerModeAcoustic>() : new ServerModeAcoustic();
            }
        }

        public void UpdateServerMode()
        {
            // Switching server mode on only clears the server-mode-disabled bits from the current
            // selection. Switching it off restores the full default when a norm is cached, and
            // keeps the value when the cached norm is None.
            if (ServerMode.CastedValue)
            {
                CastedValue &= ~ComponentStatus.ComponentStatusFlags.ServerModeDisabledFlags;
            }
            else if (mNormCode != Norm.NormCode.None)
            {
                ResetToDefault();
            }
        }

        public HomeEditionFeatures HomeEdition
        {
            get
            {
                // This uses the same fallback as Norm and ServerMode: a fresh instance when no
                // parameter set is attached.
                return (AllParameters != null) ? AllParameters.GetParameter<HomeEditionFeatures>() : new HomeEditionFeatures();
            }
        }
    }
}
