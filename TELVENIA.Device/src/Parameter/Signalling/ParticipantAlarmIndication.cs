/*
 * Stores a 16-bit flag set that says, per component type, whether an alarm indication is enabled,
 * and EnabledFor answers that question for a given component. The three SRD types have two bits
 * each: one is used when the component's own alarm indication status is Enabled, and the other
 * when it is not. The other listed types have a single bit, and any unlisted type is never
 * enabled. The value travels to the device as two little-endian bytes.
 */
using WcsService.Model;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using System;
using QuaraTro.SystemDefs.TELVENIA;
using MiscUtil.Conversion;

namespace TELVENIA.Device.Parameter.Signalling
{
	[Serializable]
	[ParameterId(40)]
	[Visibility(VisibilityAttribute.VisibilityEnum.Debug)]
	[SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.WriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation | SyncPolicyAttribute.SyncPolicyEnum.CRCInclude | SyncPolicyAttribute.SyncPolicyEnum.PCParameter)]
	public class ParticipantAlarmIndication : DeviceParameter
	{
		#region PROPERTIES

		public ParticipantAlarmIndication()
		{
		}

		public override string Name => Strings.ParameterSignallingParticipantAlarmIndicationName;

	    public override string Category => Strings.ParameterCategoryEventSignalling;

	    public override string Editor => "TELVENIA.GUI.ParticipantAlarmIndicationEditor, TELVENIA.GUI";

        /// <summary>
        /// Equals 0x0001 | 0x0004 | 0x0010 = 0x0015, so each of the three SRD types is enabled when
        /// its own indication is enabled and disabled otherwise.
        /// </summary>
        public override object DefaultValue => ValueFlags.LED_SRD_O_BUZZER_ON | ValueFlags.LED_SRD_T_BUZZER_ON | ValueFlags.LED_SRD_OT_BUZZER_ON;

	    public override byte[] DeviceValue
	    {
	        get { return EndianBitConverter.Little.GetBytes((ushort) Value); }
	        set
	        {
	            if (value.Length != 2)
	            {
	                throw new ArgumentException("Needs to be 16 bit", Name);
	            }
	            // The enum cast keeps any bits outside the defined flags as they are; for example
	            // {0x15, 0x00} gives the default set.
	            Value = (ValueFlags) EndianBitConverter.Little.ToUInt16(value, 0);
	        }
	    }

	    public override string[] NeededFeatures => new []{"admin"};

	    public ValueFlags CastedValue
		{
			get { return (ValueFlags)Value; }
			set
			{
				if (CastedValue == value)
					return;
				Value = value;
			}
		}

		public bool EnabledFor(Component component)
		{
			// Decides which bit of an SRD pair is consulted. With the default 0x0015, an SRD_O
			// whose status is Enabled tests 0x0001 and returns true, while one with any other
			// status tests 0x0002 and returns false.
			var indicationEnabled = component.AlarmIndicationStatus == Component.AlarmIndicationStatusEnum.Enabled;
			switch (component.TypeCode)
			{
				case TypeCodes.Components.SRD_O:
					return indicationEnabled
						? CastedValue.HasFlag(ValueFlags.LED_SRD_O_BUZZER_ON)
						: CastedValue.HasFlag(ValueFlags.LED_SRD_O_BUZZER_OFF);
				case TypeCodes.Components.SRD_T:
					return indicationEnabled
						? CastedValue.HasFlag(ValueFlags.LED_SRD_T_BUZZER_ON)
						: CastedValue.HasFlag(ValueFlags.LED_SRD_T_BUZZER_OFF);
				case TypeCodes.Components.SRD_OT:
					return indicationEnabled
						? CastedValue.HasFlag(ValueFlags.LED_SRD_OT_BUZZER_ON)
						: CastedValue.HasFlag(ValueFlags.LED_SRD_OT_BUZZER_OFF);
				case TypeCodes.Components.HFM:
					return CastedValue.HasFlag(ValueFlags.LED_HFM);
				case TypeCodes.Components.MCP:
					return CastedValue.HasFlag(ValueFlags.LED_MCP);
				case TypeCodes.Components.Sounder:
					return CastedValue.HasFlag(ValueFlags.Pulse_Sounder);
				case TypeCodes.Components.Flasher:
					return CastedValue.HasFlag(ValueFlags.Pulse_Flasher);
				case TypeCodes.Components.FlasherSounder:
					return CastedValue.HasFlag(ValueFlags.Pulse_FlasherSounder);
				default:
					return false;
			}
		}

		[Flags]
		public enum ValueFlags:ushort {
			None = 0,
			LED_SRD_O_BUZZER_ON = (0x0001),
			LED_SRD_O_BUZZER_OFF = (0x0002),
			LED_SRD_T_BUZZER_ON = (0x0004),
			LED_SRD_T_BUZZER_OFF = (0x0008),
			LED_SRD_OT_BUZZER_ON = (0x0010),
			LED_SRD_OT_BUZZER_OFF = (0x0020),
			LED_HFM = (0x0040),
			LED_MCP = (0x0080),
			Pulse_Sounder = (0x0100),
			Pulse_Flasher = (0x0200),
			Pulse_FlasherSounder = (0x0400)
		}
		#endregion
	}
}
