/*
 * Wraps a raw SB0 frame in a command (code 0xf9) that the device handles as if it had received it.
 * Readers interpret a 9-byte payload as component teach info: bytes 0-1 config (little-endian),
 * 2-3 type code, 4-7 physical id, 8 RSSI. Each reader falls back to zero or a default when the
 * payload is too short. The two factories build a set-component-status frame and a network alarm
 * frame, and Decode names a payload by its length and first byte.
 */
using System.Collections.Generic;
using System.Linq;
using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    using Zone = TELVENIA.Device.Types.Zone;

    [CommandCode(0xf9)]
    public sealed class SimulateSB0Frame : Frame
    {
        /// <summary>
        /// The kind of actuator in a simulated output status.
        /// </summary>
        public enum ActuatorType : byte
        {
            CI = 0x01
        }

        public SimulateSB0Frame() { }

		public SimulateSB0Frame(IEnumerable<byte> a_sb0_frame)
		{
			// The bytes are copied into an array, so later changes to the source sequence don't
			// reach the frame.
			Payload = a_sb0_frame.ToArray();
		}

		public IEnumerable<byte> FieldSB0Frame
		{
			get { return Payload; }
		}

        public ComponentConfig FieldComponentConfig
        {
            get { return Payload.Length < 2 ? (ComponentConfig)0 : (ComponentConfig)EndianBitConverter.Little.ToUInt16(Payload, 0); }
        }

        public TypeCode FieldComponentType
        {
            get { return Payload.Length < 4 ? new TypeCode() : (TypeCode)new byte[]{ Payload[2], Payload[3] }; }
        }

        public PhysId FieldComponentPhysicalID
        {
            get { return Payload.Length < 8 ? (PhysId)0u : (PhysId)new byte[]{ Payload[4], Payload[5], Payload[6], Payload[7] }; }
        }

		public SignalStrength FieldRSSI
		{
			get { return Payload.Length < 9 ? (SignalStrength)0 : (SignalStrength)Payload[8]; }
		}

        public override string Name
        {
            get { return Strings.CommandNameSimulateSB0Frame; }
        }

        public override string Decode(Base device)
		{
			if (Payload.Length > 0)
			{
				// Exactly 9 bytes is treated as the teach-info layout read by the field properties
				// above, whatever byte 0 holds.
				if (Payload.Length == 9)
					return string.Format(Strings.FrameComponentTeachInfoFormat,
										 Strings.CommandNameComponentTeachInfo,
										 FieldComponentPhysicalID,
										 FieldComponentType,
										 FieldComponentConfig,
										 FieldRSSI);
				if (Payload[0] == 0xf8)
					return string.Format("{0} ({1})", Name, Strings.CommandNameNetworkAlarm);
				// The output config value as byte 0 marks frames built by
				// CreateSetComponentStatus.
				if (Payload[0] == (byte)ComponentConfig.Output)
					return string.Format("{0} ({1})", Name, Strings.CommandNameSetComponentStatus);
			}
			return Name;
        }

		public static SimulateSB0Frame CreateSetComponentStatus(LogId a_id, ComponentStatus a_add, ComponentStatus a_remove)
		{
			var data = new List<byte>();

			// Layout: output config, logical id, actuator type, then the bytes of the status to
			// add followed by the status to remove.
			data.Add((byte)ComponentConfig.Output);
			data.Add((byte)a_id);
			data.Add((byte)ActuatorType.CI);
			data.AddRange((byte[])a_add);
			data.AddRange((byte[])a_remove);

			return new SimulateSB0Frame(data.ToArray());
		}

		public static SimulateSB0Frame CreateNetworkAlarm(byte a_panel_number, Zone a_zone, LogId a_participant_id, bool a_set, string a_display_text)
		{
			var data = new List<byte>();

			// Layout: network-event config, panel number, zone, participant id, a constant 1, set
			// flag as 1 or 0, then the display text bytes from SimpleString.
			data.Add((byte)ComponentConfig.NetworkEvent);
			data.Add(a_panel_number);
			data.Add((byte)a_zone);
			data.Add((byte)a_participant_id);
			data.Add(1);
			data.Add((byte)((a_set) ? 1 : 0));
			data.AddRange((byte[])new SimpleString(a_display_text));

			return new SimulateSB0Frame(data.ToArray());
		}
    }
}
