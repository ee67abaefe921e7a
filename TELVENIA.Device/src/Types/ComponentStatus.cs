/*
 * Keeps a component's status as a 32-bit set of alarm, fault, warning and info flags, and turns it
 * into masks, checks, display text and a four-byte little-endian form. Every change path (Flags,
 * Add, Remove, Filter, Clear) goes through the Flags setter, so PropertyChanged fires once per
 * real change and never when the value stays the same. The static masks sort the bits into
 * categories. The Has properties test against those masks, and Check drops the bits that lie
 * outside every category before comparing. GetStatusFlagsNames builds a comma-separated list of
 * names from Strings, optionally merging complete groups into one name and naming the parent that
 * has the radio fault.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using TELVENIA.Device;

namespace TELVENIA.Device.Types
{
	/// <summary>
	/// A mutable flag holder. Equality and hashing follow the current Flags value, not the
	/// instance.
	/// </summary>
	[Serializable]
	public class ComponentStatus : INotifyPropertyChanged, IEquatable<ComponentStatus>
    {                
        /// <summary>
        /// Backed by uint so that 0x80000000 fits. Each of the 32 bits from 0x1 to 0x80000000 is a
        /// named flag, and the names after FaultMissingBattery3 are unions of those single bits.
        /// </summary>
        [Flags]
        public enum ComponentStatusFlags : uint
        {
            None = 0,
            /// <summary>
            /// Sets all 32 bits, including ReadOrWriteError and the info bits.
            /// </summary>
            All = uint.MaxValue,

            ManualAlarmHFM = 0x1,
            ManualAlarmMCP = 0x2,
            /// <summary>
            /// The central could not read or write the component (the status refresh keeps it).
            /// </summary>
            ReadOrWriteError = 0x4,
            NetworkAlarm = 0x8,
            AutomaticAlarmSmoke = 0x10,
            AutomaticAlarmTemperature = 0x20,
            IOMAlarm = 0x40,
            AutomaticAlarmTest = 0x80,

            FaultBatteryLowEN = 0x100,
            FaultBatteryLowBS = 0x200,
            WarningBatteryBS = 0x400,
            FaultMainEnergySource = 0x800,
            FaultBackupEnergySource = 0x1000,
            FaultSounderBattery = 0x2000,
            FaultIOM = 0x4000,
            FaultMissingBattery1 = 0x8000,
            FaultMissingBattery2 = 0x10000,
            FaultSabotage = 0x20000,
            FaultRadioConnection = 0x40000,
            FaultSRDOptic = 0x80000,
            FaultSRDPollution = 0x100000,
            FaultSRDObstruction = 0x200000,
            FaultSRDBattery = 0x400000,
            FaultSRDInternal = 0x800000,
            FaultSRDVCC = 0x1000000,
            FaultSRDExtTemperature = 0x2000000,
            VirtualFaultRadioConnection = 0x4000000,

            Shutdown = 0x8000000,

            Startup = 0x10000000,
            
            Button1 = 0x20000000,
            Button2 = 0x40000000,
            
            FaultMissingBattery3 = 0x80000000,

            /// <summary>
            /// AllFaultsSRD and AllSmokeDetectorFaults have the same value, so either can be used
            /// wherever the seven SRD faults are meant.
            /// </summary>
            AllFaultsSRD = FaultSRDOptic | FaultSRDPollution | FaultSRDObstruction | FaultSRDBattery | FaultSRDInternal | FaultSRDVCC | FaultSRDExtTemperature,
            AllAlarms = ManualAlarmMCP | ManualAlarmHFM | AutomaticAlarmSmoke | AutomaticAlarmTemperature | IOMAlarm | AutomaticAlarmTest,
            /// <summary>
            /// Same as AllAlarms minus AutomaticAlarmTest.
            /// </summary>
            DisconnectWarningAlarms = ManualAlarmHFM | ManualAlarmMCP | AutomaticAlarmSmoke | AutomaticAlarmTemperature | IOMAlarm,
		    AllSmokeDetectorFaults = FaultSRDOptic | FaultSRDPollution | FaultSRDObstruction | FaultSRDBattery | FaultSRDInternal | FaultSRDVCC | FaultSRDExtTemperature,
            /// <summary>
            /// GetStatusFlagsNames prints one combined name when all three battery bits are set,
            /// even when groupedNames is false.
            /// </summary>
            FaultMissingBatteryAny = FaultMissingBattery1 | FaultMissingBattery2 | FaultMissingBattery3,
            FaultBatteryLowAny = FaultBatteryLowEN | FaultBatteryLowBS,
            FaultEnergySourceAny = FaultMainEnergySource | FaultBackupEnergySource | FaultSounderBattery,
            /// <summary>
            /// HasConnectionFault is true when either the real or the virtual radio fault is set.
            /// </summary>
            FaultRadioConnectionAny = FaultRadioConnection | VirtualFaultRadioConnection,

            // Combi flags.
            // Sabotage is not among the "must-be-off" faults, because the detector may be checked while in sabotage
            // (like function test to "clear" the sabotage)
            EN54On = VirtualFaultRadioConnection | FaultRadioConnection | FaultIOM | FaultBatteryLowEN | FaultMainEnergySource | FaultBackupEnergySource | FaultSounderBattery | FaultSabotage | AllFaultsSRD | ManualAlarmHFM | ManualAlarmMCP | AutomaticAlarmSmoke | AutomaticAlarmTemperature | IOMAlarm | AutomaticAlarmTest,
            /// <summary>
            /// Differs from EN54On only by using FaultBatteryLowBS instead of FaultBatteryLowEN.
            /// </summary>
            BS5839On = VirtualFaultRadioConnection | FaultRadioConnection | FaultIOM | FaultBatteryLowBS | FaultMainEnergySource | FaultBackupEnergySource | FaultSounderBattery | FaultSabotage | AllFaultsSRD | ManualAlarmHFM | ManualAlarmMCP | AutomaticAlarmSmoke | AutomaticAlarmTemperature | IOMAlarm | AutomaticAlarmTest,
            /// <summary>
            /// BS5839On plus WarningBatteryBS.
            /// </summary>
            OPT_BS5839On = VirtualFaultRadioConnection | FaultRadioConnection | FaultIOM | FaultBatteryLowBS | WarningBatteryBS | FaultMainEnergySource | FaultBackupEnergySource | FaultSounderBattery | FaultSabotage | AllFaultsSRD | ManualAlarmHFM | ManualAlarmMCP | AutomaticAlarmSmoke | AutomaticAlarmTemperature | IOMAlarm | AutomaticAlarmTest,
            /// <summary>
            /// Unlike OPT_HomeOn, this contains neither radio connection fault.
            /// </summary>
            HomeOn = FaultIOM | FaultBatteryLowEN | FaultMainEnergySource | FaultBackupEnergySource | FaultSounderBattery | FaultSabotage | AllFaultsSRD | ManualAlarmHFM | ManualAlarmMCP | AutomaticAlarmSmoke | AutomaticAlarmTemperature | IOMAlarm | AutomaticAlarmTest,
            OPT_HomeOn = VirtualFaultRadioConnection | FaultRadioConnection | FaultIOM | FaultBatteryLowEN | FaultMainEnergySource | FaultBackupEnergySource | FaultSounderBattery | FaultSabotage | AllFaultsSRD | ManualAlarmHFM | ManualAlarmMCP | AutomaticAlarmSmoke | AutomaticAlarmTemperature | IOMAlarm | AutomaticAlarmTest,
            
            /// <summary>
            /// Holds the BS battery flags, the counterpart of EN54On's FaultBatteryLowEN.
            /// </summary>
            EN54Off = FaultBatteryLowBS | WarningBatteryBS,
            BS5839Off = FaultBatteryLowEN,
            OPT_BS5839Off = FaultBatteryLowEN,
            BS5839Indicator = FaultBatteryLowBS | WarningBatteryBS,

            ServerModeDisabledFlags = FaultRadioConnection | FaultBatteryLowBS | FaultBatteryLowEN | WarningBatteryBS | VirtualFaultRadioConnection
        }

        /// <summary>
        /// Binary deserialization does not run field initializers, so after it this field is null.
        /// The null check in the Flags setter covers that case. Subscribers are not carried along
        /// when an instance is serialized.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChangedOverride = delegate { };
        private ComponentStatusFlags _flags = ComponentStatusFlags.None;

		/// <summary>
		/// The assignment goes through the setter, but it raises nothing because _flags already
		/// equals None.
		/// </summary>
		public ComponentStatus() { Flags = ComponentStatusFlags.None; }
		public ComponentStatus(ComponentStatusFlags flags) { Flags = flags; }
		
		/// <summary>
		/// Returns one name per set flag, in a fixed order: alarms, network alarm, SRD faults, low
		/// battery, BS warning, energy sources, missing batteries, IOM fault, sabotage, radio,
		/// shutdown, startup, buttons. ReadOrWriteError is never named. For example, FaultSRDOptic
		/// | FaultSabotage gives the optic name and the sabotage name joined by ", ". With an empty
		/// set, the result is an empty string.
		/// </summary>
		public static string GetStatusFlagsNames(ComponentStatusFlags flags, bool multiline = false, bool groupedNames = false, TELVENIA.Device.Component component = null)
		{
			var components = new List<String>();
            // Grouping applies only when every one of the six AllAlarms bits is set. If just some
            // are set, each is named on its own.
            if (groupedNames && (flags & ComponentStatusFlags.AllAlarms) == ComponentStatusFlags.AllAlarms)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusAllAlarms);
            }
            else
            {
                // HFM and MCP both map to the same manual alarm name.
                if ((flags & ComponentStatusFlags.ManualAlarmHFM) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusManualAlarm);
                }
                if ((flags & ComponentStatusFlags.ManualAlarmMCP) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusManualAlarm);
                }
                if ((flags & ComponentStatusFlags.AutomaticAlarmSmoke) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusAutomaticAlarmSmoke);
                }
                if ((flags & ComponentStatusFlags.AutomaticAlarmTemperature) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusAutomaticAlarmTemperature);
                }
                if ((flags & ComponentStatusFlags.AutomaticAlarmTest) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusAutomaticAlarmTest);
                }
                if ((flags & ComponentStatusFlags.IOMAlarm) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusIOMAlarm);
                }
            }
			// NetworkAlarm is not part of AllAlarms, so it is always listed separately, even when
			// the alarms are grouped.
			if ((flags & ComponentStatusFlags.NetworkAlarm) > 0)
			{
				components.Add(TELVENIA.Device.Strings.ComponentStatusNetworkAlarm);
			}
            // Tests all seven SRD bits. The else branch names them in its own order, with external
            // temperature before VCC.
            if (groupedNames && (flags & ComponentStatusFlags.AllFaultsSRD) == ComponentStatusFlags.AllFaultsSRD)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusAllFaultsSRD);
            }
            else
            {
                if ((flags & ComponentStatusFlags.FaultSRDOptic) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSRDOptic);
                }
                if ((flags & ComponentStatusFlags.FaultSRDPollution) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSRDPollution);
                }
                if ((flags & ComponentStatusFlags.FaultSRDObstruction) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSRDObstruction);
                }
                if ((flags & ComponentStatusFlags.FaultSRDBattery) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSRDBattery);
                }
                if ((flags & ComponentStatusFlags.FaultSRDInternal) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSRDInternal);
                }
                if ((flags & ComponentStatusFlags.FaultSRDExtTemperature) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSRDExtTemperature);
                }
                if ((flags & ComponentStatusFlags.FaultSRDVCC) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSRDVCC);
                }
            }
            // Both branches add the same name, so a single name appears whether one or both
            // low-battery bits are set.
            if (groupedNames && (flags & ComponentStatusFlags.FaultBatteryLowAny) == ComponentStatusFlags.FaultBatteryLowAny)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusFaultBatteryLowAny);
            }
            else if ((flags & ComponentStatusFlags.FaultBatteryLowAny) > 0)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusFaultBatteryLowAny);
            }
            if ((flags & ComponentStatusFlags.WarningBatteryBS) > 0)
			{
                components.Add(TELVENIA.Device.Strings.ComponentStatusWarningBatteryBS);
			}
            // The energy group needs main, backup and sounder battery faults all set. Otherwise
            // each set one is named.
            if (groupedNames && (flags & ComponentStatusFlags.FaultEnergySourceAny) == ComponentStatusFlags.FaultEnergySourceAny)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusFaultEnergySourceAny);
            }
            else
            {
                if ((flags & ComponentStatusFlags.FaultMainEnergySource) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultMainEnergySource);
                }
                if ((flags & ComponentStatusFlags.FaultBackupEnergySource) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultBackupEnergySource);
                }
                if ((flags & ComponentStatusFlags.FaultSounderBattery) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSounderBattery);
                }
            }
            // Unlike the other groups, this check ignores groupedNames. With all three
            // missing-battery bits set, it gives one combined name instead of three.
            if ((flags & ComponentStatusFlags.FaultMissingBatteryAny) == ComponentStatusFlags.FaultMissingBatteryAny)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusFaultMissingBatteryAny);
            }
            else
            {
                if ((flags & ComponentStatusFlags.FaultMissingBattery1) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultMissingBatterie1);
                }
                if ((flags & ComponentStatusFlags.FaultMissingBattery2) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultMissingBatterie2);
                }
                if ((flags & ComponentStatusFlags.FaultMissingBattery3) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultMissingBatterie3);
                }
            }
            if ((flags & ComponentStatusFlags.FaultIOM) > 0)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusIOMFault);
            }
            if ((flags & ComponentStatusFlags.FaultSabotage) > 0)
			{
				components.Add(TELVENIA.Device.Strings.ComponentStatusFaultSabotage);
			}
            // When grouped and both radio bits are set, the parent lookup below is skipped.
            if (groupedNames && (flags & ComponentStatusFlags.FaultRadioConnectionAny) == ComponentStatusFlags.FaultRadioConnectionAny)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusFaultRadioConnectionAny);
            }
            else
            {
                if ((flags & ComponentStatusFlags.FaultRadioConnection) > 0)
                {
                    components.Add(TELVENIA.Device.Strings.ComponentStatusFaultRadioConnection);
                }
                if ((flags & ComponentStatusFlags.VirtualFaultRadioConnection) > 0)
                {
                    var addedName = false;
                    // Only when a component is passed. ToString passes none, so it always gets the
                    // plain virtual radio name.
                    if (component != null)
                    {
                        // Walks up through Parent until it reaches a component whose status has
                        // the real FaultRadioConnection bit. Parents without a status are skipped.
                        // For example, a sensor under a repeater that has the real fault is shown
                        // as the virtual name followed by the repeater's FullName in parentheses.
                        Component parentComponent = (Component)component.Parent;
                        while (parentComponent != null && (parentComponent.ComponentStatus == null || !parentComponent.ComponentStatus.Has(ComponentStatusFlags.FaultRadioConnection)))
                        {
                            parentComponent = (Component)parentComponent.Parent;
                        }
                        if (parentComponent != null)
                        {
                            components.Add(String.Format("{0} ({1})", TELVENIA.Device.Strings.ComponentStatusVirtualFaultRadioConnection, parentComponent.FullName));
                            addedName = true;
                        }
                    }

                    // Falls back to the bare name when no component was given or no ancestor has
                    // the real radio fault.
                    if (!addedName)
                    {
                        components.Add(TELVENIA.Device.Strings.ComponentStatusVirtualFaultRadioConnection);
                    }
                }
            }
            if ((flags & ComponentStatusFlags.Shutdown) > 0)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusShutdown);
            }
            if ((flags & ComponentStatusFlags.Startup) > 0)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusStartup);
            }
            if ((flags & ComponentStatusFlags.Button1) > 0)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusButton1);
            }
            if ((flags & ComponentStatusFlags.Button2) > 0)
            {
                components.Add(TELVENIA.Device.Strings.ComponentStatusButton2);
            }

			// The multiline form keeps the comma and adds a newline after each separator.
			if (multiline)
			{
				return String.Join(", \n", components.ToArray());
			}
			else
			{
				return String.Join(", ", components.ToArray());
			}
		}

		#region Properties

		public ComponentStatusFlags Flags
		{ 
			get { return _flags;}
			// Does nothing when the value is unchanged. Add, Remove, Filter and Clear all go
			// through here, so a call that flips no bit raises no event.
			set
			{
				if (_flags == value)
					return;
                
				_flags = value;
				// Needed after deserialization, when the handler field is null.
				if (propertyChangedOverride != null)
					propertyChangedOverride(this, new PropertyChangedEventArgs("Flags"));
 			}
		}

		#endregion

        #region Key Flag Settings
        /// <summary>
        /// These masks are rebuilt on each get but always return the same constant union. This one
        /// holds the six named alarms plus NetworkAlarm.
        /// </summary>
        public static ComponentStatusFlags AlarmMask
        {
            get
            {
                return    ComponentStatusFlags.ManualAlarmHFM 
                        | ComponentStatusFlags.ManualAlarmMCP
                        | ComponentStatusFlags.NetworkAlarm
                        | ComponentStatusFlags.AutomaticAlarmSmoke
                        | ComponentStatusFlags.AutomaticAlarmTemperature
                        | ComponentStatusFlags.IOMAlarm
                        | ComponentStatusFlags.AutomaticAlarmTest;
            }
        }

        /// <summary>
        /// Shutdown counts as a fault here, so HasFault is true for a component that only has
        /// Shutdown set. WarningBatteryBS, ReadOrWriteError and the info bits are outside it.
        /// </summary>
        public static ComponentStatusFlags FaultMask
        {
            get
            {
                return    ComponentStatusFlags.FaultBatteryLowEN
                        | ComponentStatusFlags.FaultBatteryLowBS
                        | ComponentStatusFlags.FaultMainEnergySource
						| ComponentStatusFlags.FaultBackupEnergySource
						| ComponentStatusFlags.FaultSounderBattery
                        | ComponentStatusFlags.FaultIOM
                        | ComponentStatusFlags.FaultMissingBattery1
						| ComponentStatusFlags.FaultMissingBattery2
						| ComponentStatusFlags.FaultSabotage
						| ComponentStatusFlags.FaultRadioConnection
                        | ComponentStatusFlags.FaultSRDOptic
                        | ComponentStatusFlags.FaultSRDPollution
                        | ComponentStatusFlags.FaultSRDObstruction
                        | ComponentStatusFlags.FaultSRDBattery
                        | ComponentStatusFlags.FaultSRDInternal
                        | ComponentStatusFlags.FaultSRDVCC
                        | ComponentStatusFlags.FaultSRDExtTemperature
                        | ComponentStatusFlags.VirtualFaultRadioConnection
                        | ComponentStatusFlags.Shutdown
                        | ComponentStatusFlags.FaultMissingBattery3;
            }
        }

        /// <summary>
        /// Leaves out every energy and missing-battery fault, as well as Shutdown.
        /// </summary>
        public static ComponentStatusFlags FaultsForSOPWithPowerSupplyMask
        {
            get
            {
                return    ComponentStatusFlags.FaultIOM
                        | ComponentStatusFlags.FaultSabotage
                        | ComponentStatusFlags.FaultRadioConnection
                        | ComponentStatusFlags.FaultSRDOptic
                        | ComponentStatusFlags.FaultSRDPollution
                        | ComponentStatusFlags.FaultSRDObstruction
                        | ComponentStatusFlags.FaultSRDBattery
                        | ComponentStatusFlags.FaultSRDInternal
                        | ComponentStatusFlags.FaultSRDVCC
                        | ComponentStatusFlags.FaultSRDExtTemperature
                        | ComponentStatusFlags.VirtualFaultRadioConnection;
            }
        }

        /// <summary>
        /// Contains the energy faults and missing batteries, but leaves out FaultSabotage and
        /// Shutdown, which the mask with power supply contains or also omits.
        /// </summary>
        public static ComponentStatusFlags FaultsForSOPWithoutPowerSupplyMask
        {
            get
            {
                return    ComponentStatusFlags.FaultBatteryLowEN
                        | ComponentStatusFlags.FaultBatteryLowBS
                        | ComponentStatusFlags.FaultMainEnergySource
						| ComponentStatusFlags.FaultBackupEnergySource
						| ComponentStatusFlags.FaultSounderBattery
                        | ComponentStatusFlags.FaultIOM
                        | ComponentStatusFlags.FaultMissingBattery1
						| ComponentStatusFlags.FaultMissingBattery2
						| ComponentStatusFlags.FaultRadioConnection
                        | ComponentStatusFlags.FaultSRDOptic
                        | ComponentStatusFlags.FaultSRDPollution
                        | ComponentStatusFlags.FaultSRDObstruction
                        | ComponentStatusFlags.FaultSRDBattery
                        | ComponentStatusFlags.FaultSRDInternal
                        | ComponentStatusFlags.FaultSRDVCC
                        | ComponentStatusFlags.FaultSRDExtTemperature
                        | ComponentStatusFlags.VirtualFaultRadioConnection
                        | ComponentStatusFlags.FaultMissingBattery3;
            }
        }
        
        public static ComponentStatusFlags WarningMask
        {
            get
            {
                return ComponentStatusFlags.WarningBatteryBS;
            }
        }

        public static ComponentStatusFlags InfoMask
        {
            get
            {
                return    ComponentStatusFlags.Startup
                        | ComponentStatusFlags.Button1
                        | ComponentStatusFlags.Button2;
            }
        }

        /// <summary>
        /// Unlike FaultMask, this also contains WarningBatteryBS, so it cuts across the fault and
        /// warning categories.
        /// </summary>
        public static ComponentStatusFlags EnergyMask
        {
            get
            {
                return    ComponentStatusFlags.FaultBatteryLowEN
                        | ComponentStatusFlags.FaultBatteryLowBS
                        | ComponentStatusFlags.WarningBatteryBS
						| ComponentStatusFlags.FaultMainEnergySource
						| ComponentStatusFlags.FaultBackupEnergySource
						| ComponentStatusFlags.FaultSounderBattery
						| ComponentStatusFlags.FaultMissingBattery1
						| ComponentStatusFlags.FaultMissingBattery2
                        | ComponentStatusFlags.FaultMissingBattery3;
            }
		}

		/// <summary>
		/// Every bit outside the alarm, fault, info and warning masks. With the current masks that
		/// leaves only ReadOrWriteError (0x4). EnergyMask is not part of this, because all its bits
		/// are already covered by FaultMask or WarningMask.
		/// </summary>
		public static ComponentStatusFlags ReservedMask
		{
			get { return ~(AlarmMask | FaultMask | InfoMask | WarningMask); }
		}

		/// <summary>
		/// True when any single bit of the mask is set, unlike Has, which needs all the given bits.
		/// </summary>
		public bool HasAlarm { get { return (Flags & ComponentStatus.AlarmMask) != 0; } }
		
		public bool HasFault { get { return (Flags & ComponentStatus.FaultMask) != 0; } }

		public bool HasWarning { get { return (Flags & ComponentStatus.WarningMask) != 0; } }
		
		public bool HasInfo { get { return (Flags & ComponentStatus.InfoMask) != 0; } }

		public bool HasShutdown { get { return (Flags & ComponentStatus.ComponentStatusFlags.Shutdown) != 0; } }
		
		/// <summary>
		/// Tests both the real and the virtual radio fault.
		/// </summary>
		public bool HasConnectionFault { get { return (Flags & ComponentStatus.ComponentStatusFlags.FaultRadioConnectionAny) != 0; } }


        #endregion

		#region Methods
		
		/// <summary>
		/// Merges another status into this one. A null argument throws because its Flags is read.
		/// </summary>
		public void Add(ComponentStatus add)
		{
            Add(add.Flags);
		}

        public void Add(ComponentStatusFlags add)
        {
            Flags |= add;
        }

        public void Remove(ComponentStatus rem)
        {
            Remove(rem.Flags);
        }

        public void Remove(ComponentStatusFlags rem)
        {
			// Clears the given bits and leaves the rest. For example, 0x13 with 0x10 removed gives
			// 0x03.
			Flags &= ~rem;
        }

        public void Filter(ComponentStatus filter)
        {
            Filter(filter.Flags);
        }

        public void Filter(ComponentStatusFlags filter)
        {
			// Keeps only the bits present in filter. Filtering by None therefore clears
			// everything.
			Flags &= filter;
        }

        public void Clear()
        {
			Flags = ComponentStatus.ComponentStatusFlags.None;
		}
        
        /// <summary>
        /// True only if every given bit is set. Has(None) is always true, and a composite such as
        /// AllAlarms needs all six of its alarms.
        /// </summary>
        public bool Has(ComponentStatusFlags flag)
        {
            return ComponentStatus.Has(Flags, flag);
        }

        private static bool Has(ComponentStatusFlags my, ComponentStatusFlags theirs)
        {
            return (my & theirs) == theirs;
        }

        /// <summary>
        /// ((my ^ theirs) &amp; my) equals my &amp; ~theirs, so the result is true only when my
        /// shares no bit with theirs. For example, my = 0x11 and theirs = 0x10 give 0x01, which is
        /// not 0x11, so false. For an empty theirs, the result is always true.
        /// </summary>
        private static bool HasNot(ComponentStatusFlags my, ComponentStatusFlags theirs)
        {
            return ((my ^ theirs) & my) == my;
        }

		/// <summary>
		/// True when every mustbeon bit is set and no mustbeoff bit is set. ReadOrWriteError is
		/// removed from all three inputs first, so it never affects the result. For example, value
		/// = Smoke | ReadOrWriteError with mustbeon = Smoke and mustbeoff = ReadOrWriteError
		/// returns true.
		/// </summary>
		public static bool Check(ComponentStatusFlags value, ComponentStatusFlags mustbeon, ComponentStatusFlags mustbeoff)
		{
			ComponentStatusFlags v = value & ~ReservedMask;
			ComponentStatusFlags on = mustbeon & ~ReservedMask;
			ComponentStatusFlags off = mustbeoff & ~ReservedMask;

			return Has(v, on) && HasNot(v, off);
		}

		#endregion

		#region Events

        /// <summary>
        /// Adding and removing handlers changes the delegate that the Flags setter invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedOverride += value; }
            remove { propertyChangedOverride -= value; }
        }
        #endregion

        #region Equality & Comparison
        public bool Equals(ComponentStatus other)
        {
            // Uses ComponentStatus's reference ==, since no operator overload is declared.
            if (other == null)
                return false;

            return Flags == other.Flags;
        }

        public override bool Equals(object other)
        {
            if (other is ComponentStatus)
                return Equals((ComponentStatus)other);

            // Here other is not a ComponentStatus, so object reference equality always returns
            // false.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // Equal flags give equal hashes. Because Flags can change, an instance's hash changes
            // with it.
            return Flags.GetHashCode();
        }
        #endregion

        #region Conversion and Casting
        /// <summary>
		/// Writes uint endianness aware
		/// </summary>
        public static implicit operator byte[](ComponentStatus cs)
        {
            // Always produces four bytes, lowest byte first. For example, ManualAlarmMCP |
            // NetworkAlarm (0x0A) becomes { 0x0A, 0x00, 0x00, 0x00 }.
            return MiscUtil.Conversion.EndianBitConverter.Little.GetBytes((uint)cs.Flags);
        }

		/// <summary>
		/// Reads uint endianness aware, but expects little endian
		/// </summary>
        public static implicit operator ComponentStatus(byte[] flags)
        {
            // Reads the first four bytes of the array as a little-endian uint. Any bytes after
            // them are ignored, and the result is a new instance with no subscribers.
            return new ComponentStatus((ComponentStatusFlags)MiscUtil.Conversion.EndianBitConverter.Little.ToUInt32(flags, 0));
        }

		public override string ToString()
		{
			// Single-line and ungrouped, with no component, so a virtual radio fault never gets a
			// parent name.
			return GetStatusFlagsNames(Flags);
		}

		public string ToMultilineString(TELVENIA.Device.Component component = null)
		{
			// Passing a component lets the virtual radio fault name the ancestor that holds the
			// real radio fault.
			return GetStatusFlagsNames(Flags, true, false ,component);
		}

		#endregion

	}
}
