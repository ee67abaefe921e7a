/*
 * Packs three boolean parameters (cross-zone repeaters, unassigned repeaters and unassigned
 * components) into one hidden byte-wide bitmask. OnPropertyChanged keeps the matching bit in step
 * whenever one of them changes. DefaultValue builds the mask from each parameter's own default,
 * and DeviceValue exchanges the mask as a single byte.
 */
using System;
using System.ComponentModel;
using WcsService.Model;
using TELVENIA.Device.Parameter.Attributes;
using QuaraTro.Properties;

namespace TELVENIA.Device.Parameter.StartingOperation {
	[Serializable]
	[NoReset]
	[MinimumVersion(1, 4, 3)]
	[SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
	[Visibility(VisibilityAttribute.VisibilityEnum.Never)]
	[ReadOnly(true)]
	[ParameterId(34)]
	public class StartingOpMetaParam: DeviceParameter {
		public StartingOpMetaParam()
		{}

	    public override string Name => Strings.ParameterCategoryStartingOperation + " Meta";

	    public override string Description => string.Empty;

	    public override string Category => Strings.ParameterCategoryStartingOperation;

	    public override string InfoText => "???";

	    /// <summary>
	    /// Only changes to the three source parameters touch the mask; any other change leaves it
	    /// as it is and is just passed on to the base handler.
	    /// </summary>
	    public override void OnPropertyChanged (PropertySpec prop)
		{
			var whichFlag = MetaFlags.None;
			var newValue = false;
			if (prop is CrossZoneRepeaters)
			{
				whichFlag = MetaFlags.CrossZoneRepeaters;
				newValue = CrossZoneRepeaters.CastedValue;
			}
			else if (prop is AllowUnassignedRepeaters)
			{
				whichFlag = MetaFlags.AllowUnassignedRepeaters;
				newValue = AllowUnassignedRepeaters.CastedValue;
			}
			else if (prop is AllowUnassignedComponents)
			{
				whichFlag = MetaFlags.AllowUnassignedComponents;
				newValue = AllowUnassignedComponents.CastedValue;
			}
			
			if (whichFlag != MetaFlags.None)
			{
				var meta = (MetaFlags)Value;
				// Sets or clears only the changed bit. For example, mask 0x05 becomes 0x07 when
				// AllowUnassignedRepeaters turns on, and becomes 0x04 when CrossZoneRepeaters
				// turns off.
				if (newValue)
				{
					Value = (MetaFlags)((byte)meta | (byte)whichFlag);
				}
				else
				{
					Value = (MetaFlags)((byte)meta & ~(byte)whichFlag);
				}
			}

			base.OnPropertyChanged (prop);
		}

	    public override object DefaultValue
		{
			get {
				// Uses fresh instances, so the default comes from each class's own default rather
				// than from the current settings.
				var crossZoneRepeaters = new CrossZoneRepeaters ();
				var allowUnassignedComponents = new AllowUnassignedComponents ();
				var allowUnassignedRepeaters = new AllowUnassignedRepeaters ();

				var defaultValue = MetaFlags.None;

				if ((bool)crossZoneRepeaters.DefaultValue) {
					defaultValue |= MetaFlags.CrossZoneRepeaters;
				}
				if ((bool)allowUnassignedComponents.DefaultValue) {
					defaultValue |= MetaFlags.AllowUnassignedComponents;
				}
				if ((bool)allowUnassignedRepeaters.DefaultValue) {
					defaultValue |= MetaFlags.AllowUnassignedRepeaters;
				}

				return defaultValue;
			}
		}

	    public override byte[] DeviceValue
		{
			get { return new[]{ (byte)CastedValue}; }
			set {
				// A payload of any length other than one byte is ignored without an error, and the
				// current mask stays unchanged.
				if(value.Length != 1) {
					return;
				}
				Value = (MetaFlags)value[0];
			}
		}

		public MetaFlags CastedValue
		{
			get { return (MetaFlags)Value; }
			set
			{
				Value = value;
			}
		}

		/// <summary>
		/// Each of these three accessors returns a new instance when no parameter set is attached.
		/// </summary>
		public CrossZoneRepeaters CrossZoneRepeaters => AllParameters != null ? AllParameters.GetParameter<CrossZoneRepeaters>() : new CrossZoneRepeaters();

	    public AllowUnassignedComponents AllowUnassignedComponents => AllParameters != null ? AllParameters.GetParameter<AllowUnassignedComponents>() : new AllowUnassignedComponents();

	    public AllowUnassignedRepeaters AllowUnassignedRepeaters => AllParameters != null ? AllParameters.GetParameter<AllowUnassignedRepeaters>() : new AllowUnassignedRepeaters();

	    [Flags]
		public enum MetaFlags : byte {
			None 						= 0x00,
			CrossZoneRepeaters 			= 0x01,
			AllowUnassignedRepeaters 	= 0x02,
			AllowUnassignedComponents	= 0x04,
		};
	}
}
