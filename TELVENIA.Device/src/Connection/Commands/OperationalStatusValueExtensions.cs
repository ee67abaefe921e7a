/*
 * Extension methods on OperationalStatusValue: one masks out a single flag bit, and the other
 * turns the flags into the comma-separated text that OperationalStatus.Decode shows.
 */
using System.Collections.Generic;

namespace TELVENIA.Device.Connection.Commands {
	public static class OperationalStatusValueExtensions {
		/// <summary>
		/// The status without the ParticipantDisabled bit (0x0400), the same mask as
		/// StateManagerCentral.CleanState.
		/// </summary>
		public static OperationalStatusValue GetCleanStatus(this OperationalStatusValue status) {
			// Example: 0x0405 & 0xFBFF = 0x0005. All other bits pass through unchanged, and a
			// value without 0x0400 comes back as it was.
			return (OperationalStatusValue)((ushort)status & 0xFBFF);
		}

		/// <summary>
		/// The names of the set bits, comma separated; Disconnected when no bit is set.
		/// </summary>
		public static string GetStatusText(this OperationalStatusValue status) {
			// Disconnected gets its own text here, because the flag tests below would add no name
			// for it.
			if (status == OperationalStatusValue.Disconnected)
				return Strings.FrameOperationalStatusDisconnected;

			// Names are added in the order of the checks below, not by bit value. Bits outside
			// these twelve flags add nothing, so a value that holds only such bits returns an
			// empty string.
			var names = new List<string>();
			if ((status & OperationalStatusValue.Connected) != 0) names.Add(Strings.FrameOperationalStatusConnected);
			if ((status & OperationalStatusValue.Ready) != 0) names.Add(Strings.FrameOperationalStatusReady);
			if ((status & OperationalStatusValue.Registering) != 0) names.Add(Strings.FrameOperationalStatusRegistering);
			if ((status & OperationalStatusValue.StartingOp) != 0) names.Add(Strings.FrameOperationalStatusStartingOp);
			if ((status & OperationalStatusValue.Running) != 0) names.Add(Strings.FrameOperationalStatusRunning);
			if ((status & OperationalStatusValue.Shutdown) != 0) names.Add(Strings.FrameOperationalStatusShutdown);
			if ((status & OperationalStatusValue.Logging) != 0) names.Add(Strings.FrameOperationalStatusLogging);
			if ((status & OperationalStatusValue.Blocking) != 0) names.Add(Strings.FrameOperationalStatusBlocking);
			if ((status & OperationalStatusValue.Maintenance) != 0) names.Add(Strings.FrameOperationalStatusMaintenance);
			if ((status & OperationalStatusValue.Decommissoned) != 0) names.Add(Strings.FrameOperationalStatusDecommissoned);
			if ((status & OperationalStatusValue.ParticipantDisabled) != 0) names.Add(Strings.FrameOperationalStatusParticipantDisabled);
			// This flag takes its text from the central status strings, not from the operational
			// status ones.
			if ((status & OperationalStatusValue.PanelRTCBatteryFail) != 0) names.Add(Strings.CentralStatusRTCBatteryFailed);
			return string.Join(", ", names.ToArray());
		}
	}
}
