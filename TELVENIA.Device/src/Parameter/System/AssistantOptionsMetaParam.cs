/*
 * Packs three boolean settings (server mode acoustic, cyclic RSSI measurement and local alarm
 * buzzer) into one hidden 16-bit bitmask. OnPropertyChanged sets or clears the matching bit when
 * one of them changes, and those parameters copy their bit back when this mask changes, so each
 * side mirrors the other. DefaultValue is built from each setting's own default, and DeviceValue
 * sends the mask as two little-endian bytes.
 */
using System;
using System.ComponentModel;
using MiscUtil.Conversion;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Parameter.Signalling;

namespace TELVENIA.Device.Parameter.System {
	[Serializable]
	[ReadOnly(true)]
	[Visibility(VisibilityAttribute.VisibilityEnum.Never)]
	[MinimumVersion(1,7,0)]
	[NoReset]
	[ParameterId(41)]
	[SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
	public class AssistantOptionsMetaParam: DeviceParameter {
		public AssistantOptionsMetaParam()
		{}

	    public override string Name => "Assistant Options Meta";

	    public override string Description => string.Empty;

	    public override string Category => Strings.ParameterCategorySystem;

	    public override string InfoText => "???";

	    public override void OnPropertyChanged (PropertySpec prop)
		{
			var whichFlag = MetaFlags.None;
			var newValue = false;
			if (prop is ServerModeAcoustic)
			{
				whichFlag = MetaFlags.ServerModeAcoustic;
				newValue = ServerModeAcoustic.CastedValue;
			}

			if (prop is CyclicRSSIMeasurement)
			{
				whichFlag = MetaFlags.CyclicRSSIMeasurement;
				newValue = CyclicRSSIMeasurement.CastedValue;
			}
			if (prop is LocalAlarmBuzzer)
			{
				whichFlag = MetaFlags.LocalAlarmBuzzer;
				newValue = LocalAlarmBuzzer.CastedValue;
			}
			// Only a change to one of the three sources alters the mask. For example, starting
			// from 0x0003, LocalAlarmBuzzer turning on gives 0x0007, and ServerModeAcoustic
			// turning off gives 0x0002.
			if (whichFlag != MetaFlags.None)
			{
				var meta = (MetaFlags)Value;
				if (newValue)
				{
					Value = (MetaFlags)((ushort)meta | (ushort)whichFlag);
				}
				else
				{
					Value = (MetaFlags)((ushort)meta & ~(ushort)whichFlag);
				}
			}

			// The base handler runs after the bit is updated, and it runs for every change.
			base.OnPropertyChanged (prop);
		}

	    public override object DefaultValue
		{
			get {
				// New instances are created so the default does not depend on current values; each
				// instance's own DefaultValue decides its bit.
				var acoustic = new ServerModeAcoustic ();
				var rssi = new CyclicRSSIMeasurement ();
				var localAlarmBuzzer = new LocalAlarmBuzzer ();

				var defaultValue = MetaFlags.None;

				if ((bool)acoustic.DefaultValue) {
					defaultValue |= MetaFlags.ServerModeAcoustic;
				}
				if ((bool)rssi.DefaultValue) {
					defaultValue |= MetaFlags.CyclicRSSIMeasurement;
				}
				if ((bool)localAlarmBuzzer.DefaultValue) {
					defaultValue |= MetaFlags.LocalAlarmBuzzer;
				}

				return defaultValue;
			}
		}

	    public override byte[] DeviceValue
		{
			// For example, a mask of 0x0005 is sent as {0x05, 0x00}.
			get { return EndianBitConverter.Little.GetBytes((UInt16)CastedValue); }
			set {
				if(value.Length != 2) {
					throw new ArgumentException("Needs to be 16 bit", Name);
				}
				// The enum cast keeps any bits beyond the three defined flags.
				Value = (MetaFlags)EndianBitConverter.Little.ToUInt16(value, 0);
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

		public ServerModeAcoustic ServerModeAcoustic => AllParameters != null ? AllParameters.GetParameter<ServerModeAcoustic>() : new ServerModeAcoustic();

	    public CyclicRSSIMeasurement CyclicRSSIMeasurement => AllParameters != null ? AllParameters.GetParameter<CyclicRSSIMeasurement>() : new CyclicRSSIMeasurement();

	    public LocalAlarmBuzzer LocalAlarmBuzzer => AllParameters != null ? AllParameters.GetParameter<LocalAlarmBuzzer>() : new LocalAlarmBuzzer();

	    [Flags]
		public enum MetaFlags: UInt16 {
			None						= 0x0000,
			ServerModeAcoustic			= 0x0001,
			CyclicRSSIMeasurement		= 0x0002,
			LocalAlarmBuzzer			= 0x0004,
		};
	}
}
