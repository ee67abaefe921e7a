using System;
using MiscUtil.Conversion;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.Signalling
{
	/// <summary>
	/// Entspricht den tschechischen Parametern P38 und F38 "Reaktionszeit der autom. Reaktion"
	///
	/// Einstellung legt die Zeit, in der die ESig-1-Meldung nach Auftreten des Signals im Alarmstatus bleiben soll.
	/// Aktivität dieses P ist vv., dass block P_39 = "AUS" nicht aktiv ist.
	/// Einstellbereich von 30s bis 300s
	/// Default-Einstellung: 300s
	/// </summary>
	[Serializable]
	[ParameterId(16)]
	[Visibility(VisibilityAttribute.VisibilityEnum.Never)]
	public class AutoReactExtSigAfter : DeviceParameter
	{
		#region Constructors and Destructors

		/// <summary>
		/// Constructor
		/// </summary>
		public AutoReactExtSigAfter()
		{ }

		#endregion

		public override string Name
		{
			get { return Strings.ParameterAutoReactExtSigAfterName; }
		}

		public override string Description
		{
			get { return Strings.ParameterAutoReactExtSigAfterDescription; }
		}

		public override string Category
		{
			get { return Strings.ParameterCategoryEventSignalling; }
		}

		#region implementation of PropertySpec and DeviceParameter

		protected override void CheckValue(object value)
		{
			var compval = (ushort)value;
			// Valid range is 30 to 300 seconds inclusive. The value must be a boxed ushort or the
			// cast throws.
			if (compval < 30 || compval > 300)
				throw new ArgumentOutOfRangeException(Name);
		}

		public override Type Converter
		{
			get { return typeof (Converter.SecondsIntegerSuffixConverter); }
		}

		public override object DefaultValue
		{
			// The default sits at the top of the allowed range.
			get { return (ushort)300; }
		}

		public override byte[] DeviceValue
		{
			// Two bytes little-endian: the default 300 is sent as 0x2C 0x01.
			get { return EndianBitConverter.Little.GetBytes((ushort)Value); }
			// Reads the first two bytes as little-endian; trailing bytes are ignored.
			set { Value = EndianBitConverter.Little.ToUInt16(value, 0); }
		}

		#endregion
	}
}
