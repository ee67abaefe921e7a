using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;

namespace TELVENIA.Device.Parameter.Signalling
{
	/// <summary>
	/// Entspricht den tschechischen Parametern P36 und F36 "Automatisches Rücksetzen nach Störung"
	///
	/// Kann dieser P_37 aktiviert werden?
	/// Aktivität dieses P ist vv., dass block P_37 = "AUS" nicht aktiv ist.
	/// Default-Einstellung: "EIN"(aktiv)
	/// </summary>
	[Serializable]
	[Dependencies(typeof(Norm))]
	[Visibility(VisibilityAttribute.VisibilityEnum.Never)]
	[ParameterId(10)]
	[SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)]
	public class AutoResetMalfunction : DeviceParameter
	{
		#region Constructors and Destructors

		/// <summary>
		/// Constructor
		/// </summary>
		public AutoResetMalfunction()
		{ }

		#endregion

		public override string Name
		{
			get { return Strings.ParameterAutoResetMalfunctionName; }
		}

		public override string Description
		{
			get { return Strings.ParameterAutoResetMalfunctionDescription; }
		}

		public override string Category
		{
			get { return Strings.ParameterCategoryEventSignalling; }
		}

		/// <summary>
		/// Tell value norm limits in info text
		/// </summary>
		public override string InfoText
		{
			// Under an active norm the info text shows the fixed value "on" in place of the base
			// text.
			get { return Norm.CodeValue != Norm.NormCode.None ? string.Format(Strings.ParameterNormLimitFixed, Norm.CodeName, EnabledDisabledConverter.ConvertToString(true)) : base.InfoText; }
		}

		#region implementation of PropertySpec and DeviceParameter

		public override Type Converter
		{
			get { return typeof (EnabledDisabledConverter); }
		}

		protected override void CheckValue(object value)
		{
			// Any active norm forces this setting on; only with norm code None may it be switched
			// off. The cast assumes a bool value.
			if (Norm.CodeValue != Norm.NormCode.None && !((bool)value)) // In deutscher Norm muss es aktiv sein
				throw new ArgumentOutOfRangeException(Name);
		}

		/// <summary>
		/// Reset value to default if norm changes
		/// </summary>
		/// <param name="prop">Updated property</param>
		public override void OnPropertyChanged(PropertySpec prop)
		{
			// Switching the norm resets the value to its default, which already meets the new
			// norm, so no invalid state outlasts a norm change.
			if (prop is Norm)
				Value = DefaultValue;
		}

		public override object DefaultValue
		{
			get { return true; }
		}

		public override byte[] DeviceValue
		{
			// The device stores the flag as a single byte, 1 for on and 0 for off.
			get { return new[] { (byte)((bool)Value == true ? 1 : 0) }; }
			set
			{
				// Exactly one byte is accepted; any nonzero byte reads as on, so 0x02 gives true.
				if (value.Length != 1) throw new ArgumentException("Needs to be 8 bit", Name);
				Value = value[0] > 0;
			}
		}

		//In der Signalisierung werden keine Featuregesteuerten Parameter mehr verwendet
		public override string[] NeededFeatures
		{
			get { return new string[] { }; }
		}

		private Norm Norm
		{
			// Without a parameter set, a temporary norm with code None is used, so every value
			// passes the check.
			get { return AllParameters != null ? AllParameters.GetParameter<Norm>() : new Norm { CodeValue = Norm.NormCode.None }; }
		}

		#endregion
	}
}
