/*
 * Exposes a boolean device flag whose allowed value and default depend on three other parameters:
 * a norm code, the home edition switch and the assistant options bitmask. While a norm is in
 * force, the value is pinned to its default, CheckValue rejects anything else and InfoText says
 * so. OnPropertyChanged reacts to each of the three dependencies. AssistantOptionsMetaParam in
 * turn copies this value into its own LocalAlarmBuzzer bit, so the two mirror each other in both
 * directions. On the device the value is a single byte.
 */
using System;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Components;
using QuaraTro.Properties;

namespace TELVENIA.Device.Parameter.Signalling {
	[Serializable]
	[Visibility(VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly)]
	[SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation)]
	[Dependencies(typeof(AssistantOptionsMetaParam), typeof(HomeEditionFeatures),typeof(Norm))]
	public class LocalAlarmBuzzer : Parameter.DeviceParameter {
		#region PROPERTIES

		public LocalAlarmBuzzer() {
		}

		public override string Name => Strings.ParameterSignallingLocalAlarmBuzzerName;

	    public override string Description => Strings.ParameterSignallingLocalAlarmBuzzerDescription;

	    public override string Category => Strings.ParameterCategoryEventSignalling;

	    public override string InfoText {
			get {
				if(Norm.CodeValue != Norm.NormCode.None)
					return string.Format (Strings.ParameterNormLimitFixed, Norm.CodeName, EnabledDisabledConverter.ConvertToString(SRD4000.DefaultLocalAlarmIndicationEnabled));
				return base.InfoText;
			}
		}

		public override Type Converter => typeof(EnabledDisabledConverter);

	    protected override void CheckValue (object value)
		{
			if(Norm.CodeValue != Norm.NormCode.None && !value.Equals(DefaultValue)) {
				throw new ArgumentOutOfRangeException(Name);
			}
		}

		public override void OnPropertyChanged (PropertySpec prop)
		{
			if(prop is Norm) {
				if(Norm.CodeValue != Norm.NormCode.None)
					ResetToDefault();
			} else if(prop is HomeEditionFeatures) {
				if(HomeEdition.CastedValue)
					ResetToDefault();
			} else if(prop is AssistantOptionsMetaParam) {
				// Copies the LocalAlarmBuzzer bit of the assistant options. If reading it throws,
				// the value falls back to the current default.
				try {
					Value = AssistantOptions.CastedValue.HasFlag(AssistantOptionsMetaParam.MetaFlags.LocalAlarmBuzzer);
				} catch(Exception) {
					Value = DefaultValue;
				}
			}
		}

		/// <summary>
		/// Follows the home edition switch, so the default can differ between home and non-home
		/// setups.
		/// </summary>
		public override object DefaultValue => HomeEdition.CastedValue ? SRD4000.HomeLocalAlarmIndicationEnabled : SRD4000.DefaultLocalAlarmIndicationEnabled;

	    public override byte[] DeviceValue
		{
			get { return new[]{CastedValue ? (byte)1 : (byte)0}; }
			set {
				if(value.Length != 1) {
					throw new ArgumentException("Needs to be 8 bit", Name);
				}
				// Any nonzero byte reads as enabled, so 0x02 gives true; only 0x00 gives false.
				Value=value[0] > 0;
			}
		}

		public bool CastedValue {
			get { return (bool)Value; }
			set {
				if(CastedValue==value)
					return;
				Value=value;
			}
		}

		public HomeEditionFeatures HomeEdition => AllParameters != null ? AllParameters.GetParameter<HomeEditionFeatures>() : new HomeEditionFeatures();

	    public AssistantOptionsMetaParam AssistantOptions => AllParameters != null ? AllParameters.GetParameter<AssistantOptionsMetaParam>() : new AssistantOptionsMetaParam();

	    /// <summary>
	    /// With no parameter set attached, this falls back to a new Norm with code None, so the
	    /// norm restrictions above are inactive.
	    /// </summary>
	    private Norm Norm => AllParameters != null ? AllParameters.GetParameter<Norm>() : new Norm { CodeValue = Norm.NormCode.None };

	    #endregion

	}
}
