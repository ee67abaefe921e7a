using System;

namespace TELVENIA.Device.Connection.Commands {
	/// <summary>
	/// These are bit flags, so values combine. Disconnected is 0, meaning no bits are set, so use
	/// equality rather than HasFlag to test for it.
	/// </summary>
	[Flags]
	public enum OperationalStatusValue : ushort {
		Disconnected = 0x0000,
		Connected = 0x0001,
		Ready = 0x0002,
		Registering = 0x0004,
		StartingOp = 0x0008,
		Running = 0x0010,
		Shutdown = 0x0020,
		Logging = 0x0040,
		Blocking = 0x0080,
		Maintenance = 0x0100,
		Decommissoned = 0x0200,
		ParticipantDisabled = 0x0400,
		PanelRTCBatteryFail = 0x0800,
		/// <summary>
		/// The mode bits: Ready, Registering, StartingOp and Running.
		/// </summary>
		ModeMask = Ready | Registering | StartingOp | Running,
		/// <summary>
		/// States the GUI tests for that this central does not report: they have no bit, so a test
		/// with &amp; never finds them.
		/// </summary>
		Communicating = 0,
		SavingDailyJournal = 0,
		DaySwitchActive = 0,
		ConfirmCommunication = 0,
		UniFailureMaskPower12 = 0,
		UniFailureMaskPower24 = 0,
		OperationalValueTransponderWakeUte = 0
	}
}
