using System;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.System;

namespace TELVENIA.Device.Parameter.Signalling
{
	/// <summary>
	/// Entspricht den tschechischen Parametern P37 und F37 "Automatische Reaktion auf ESig-1"
	///
	/// Kann diese Funktion aktiviert werden?
	/// Aktivität dieses P ist vv., dass block P_39 = "AUS" nicht aktiv ist.
	/// Default-Einstellung: "AUS" (inaktiv)
	/// </summary>
	[Serializable]
	[Dependencies(typeof(Norm))]
	[Visibility(VisibilityAttribute.VisibilityEnum.Never)]
	[ParameterId(11)]
	public class AutoReactExtSig : DeviceParameter
	{
		#region Constructors and Destructors

		/// <summary>
		/// Constructor
		/// </summary>
		public AutoReactExtSig()
		{ }

		#endregion

		public override string Name
		{
			get { return Strings.ParameterAutoReactExtSigName; }
		}

		public override string Description
		{
			get { return string.Empty; }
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
			// Under an active norm the info text shows the fixed value "off".
			get { return Norm.CodeValue != Norm.NormCode.None ? string.Format(Strings.ParameterNormLimitFixed, Norm.CodeName, EnabledDisabledConverter.ConvertToString(false)) : base.InfoText; }
		}

		#region implementation of PropertySpec and DeviceParameter

		public override Type Converter
		{
			get { return typeof (EnabledDisabledConverter); }
		}

		protected override void CheckValue(object value)
		{
			// Any active norm forces this setting off; only with norm code None may it be enabled.
			if (Norm.CodeValue != Norm.NormCode.None && ((bool)value)) // In deutscher Norm muss es aus sein
				throw new ArgumentOutOfRangeException(Name);
		}

		/// <summary>
		/// Reset value to default if norm changes
		/// </summary>
		/// <param name="prop">Updated property</param>
		public override void OnPropertyChanged(PropertySpec prop)
		{
			// A norm change resets the value to the default off, which every norm allows.
			if (prop is Norm)
				Value = DefaultValue;
		}

		public override object DefaultValue
		{
			get { return false; }
		}

		public override byte[] DeviceValue
		{
			get { return new[] { (byte)((bool)Value == true ? 1 : 0) }; }
			// Any nonzero first byte means on; the length is not checked, so an empty array throws
			// on the index.
			set { Value = value[0] > 0; }
		}

		private Norm Norm
		{
			// With no parameter set the norm counts as None, so the check lets both values
			// through.
			get { return AllParameters != null ? AllParameters.GetParameter<Norm>() : new Norm { CodeValue = Norm.NormCode.None }; }
		}

		#endregion
	}
}
