/*
 * Collects per-component status values that a device reports through SetComponentValueV2 frames
 * and turns them into a text report. ProcessFrame looks up or creates a ComponentValueSet keyed by
 * the frame's source LogId, then fills one group of fields chosen by the frame's value type and
 * sets that group's Has flag. GetValuesString walks the stored sets in ascending LogId order and
 * writes a title line plus optional serial, version, battery, sensor and signal lines for each
 * set, with extra detail when Program.IsAdminExt is true. The Device.Base given to the constructor
 * supplies component lookup, average noise and signal-difference parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TELVENIA.Device;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI
{
	public class ComponentValueCollector
	{
		/// <summary>
		/// Sammelt Informationen über Geräte, welche über SetComponentValue Kommandos gesendet werden
		/// </summary>
		public ComponentValueCollector(Base device)
		{
			mValueSets = new Dictionary<LogId, ComponentValueSet>();
			mDevice = device;
		}
		
		/// <summary>
		/// Zum Zugriff auf einzelne ComponentValueSets muss die Id des Geräts bekannt sein.
		/// </summary>
		public ComponentValueSet this[LogId id]
		{
			// The getter throws KeyNotFoundException for an id that was never stored; the setter
			// adds or replaces the entry without checking the set's Component.
			get { return mValueSets[id]; }
			set { mValueSets[id] = value; }
		}
		
		/// <summary>
		/// Liefert die Anzahl der vorhandenen ComponentValueSets
		/// </summary>
		public int Count 
		{
			get 
			{
				return mValueSets.Count;
			}
		}
		
		/// <summary>
		/// Holds the latest received values of one component; each Has flag records whether its
		/// group of fields has been filled at least once, and until then those fields keep their
		/// defaults.
		/// </summary>
		public class ComponentValueSet
		{
			public Device.Component Component;
			
			public ComponentValueSet(Device.Component component)
			{
				Component = component;
				// None marks "no type code received", which GetValuesString checks before printing
				// a type line.
				TypeCode = QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.None;
				SRDVersion = 0;
			}

			public bool HasVersion { get; set; }
			public byte SoftwareVersion { get; set; }
			public byte Features { get; set; }
			public AGroups AlarmGroups { get; set; }
			public byte BSDVersion { get; set; }
			public QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components TypeCode { get; set; }
			public byte SRDVersion { get; set; }
			public uint SerialNumber { get; set; }

			public bool HasBattery { get; set; }
			public uint PrimaryBatteryPercent { get; set; }
			public float PrimaryBatteryVoltage { get; set; }
			public float PrimaryBatteryResistance { get; set; }
			public uint SecondaryBatteryPercent { get; set; }
			public float SecondaryBatteryVoltage { get; set; }
			public float SecondaryBatteryResistance { get; set; }
			public float TertiaryBatteryVoltage { get; set; }
			
			public bool HasSRDValues { get; set; }
			public uint SmokePercent { get; set; }
			public int Temperature { get; set; }
			public uint Pollution { get; set; }

			public bool HasSignal { get; set; }
			public SignalStrength SignalStrength { get; set; }
			public byte Amplifier { get; set; }

			/// <summary>
			/// A received serial number is only trusted once version data has arrived and the
			/// software version reaches a threshold picked from the component's own TypeCode, not
			/// the received one: HFM 133; IOModule, Central and SRD_OT 161; all others 144.
			/// </summary>
			public bool HasSerialNumber 
			{
				get
				{
					if (!HasVersion) return false;

					byte version = 0;
					switch (Component.TypeCode)
					{
						case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.HFM:
							version = 133;
							break;
						case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.IOModule:
						case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.Central:
						case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_OT:
							version = 161;
							break;
						default:
							version = 144;
							break;
					}

					if (SoftwareVersion >= version)
					{
						return true;
					}

					// Versions below 100 pass when they reach the threshold minus 100; with
					// threshold 144, versions 44 to 99 pass, 43 fails, and 150 passes through the
					// check above.
					if (SoftwareVersion < 100 && SoftwareVersion >= version-100)
					{
						return true;
					}

					return false;
				}
			}
		}
		
		private Dictionary<LogId, ComponentValueSet> mValueSets;
		private Device.Base mDevice;

		public IEnumerable<ComponentValueSet> ValueSets
		{
			get
			{
				// ToList hands out a snapshot, so callers can iterate while ProcessFrame adds new
				// sets.
				return mValueSets.Values.ToList();
			}
		}

		public void AddComponentValues(ComponentValueSet cvs)
		{
			// The dictionary key comes from Component.Id, so a set without a component cannot be
			// stored.
			if (cvs.Component == null)
			{
				return;
			}

			mValueSets[cvs.Component.Id] = cvs;
		}
		
		public ComponentValueSet ProcessFrame(SetComponentValueV2 frame)
		{
			// An empty payload yields null and leaves the collection unchanged.
			if (frame.Payload.Length == 0) return null;
			
			ComponentValueSet set;
			LogId id = frame.FieldSourceId;
			Component c;
			// Reusing the stored set lets frames of different value types build up one set over
			// time.
			if (mValueSets.ContainsKey(id))
			{
				set = mValueSets[id];
			}
			else
			{
				// For an id the device does not know, a fresh set with a null Component is
				// returned but not stored, so the caller still gets a non-null result.
				if (!mDevice.Components.Contains(id))
				{
					return new ComponentValueSet(null);
				}
				c = mDevice.Components[id];
				set = new ComponentValueSet(c);
				mValueSets.Add(set.Component.Id, set);
			}
			
			// Only one group of fields is updated per frame; an unlisted value type changes
			// nothing but still returns the set, which stays stored if it was just created.
			switch (frame.FieldComponentValueType)
			{
				case SetComponentValueV2.ComponentValueType.BatteryValues:
					set.PrimaryBatteryPercent = frame.FieldPrimaryBatteryPercent;
					set.PrimaryBatteryVoltage = frame.FieldPrimaryBatteryVoltage;
					set.PrimaryBatteryResistance = frame.FieldPrimaryBatteryInternalResistance;
					set.SecondaryBatteryPercent = frame.FieldSecondaryBatteryPercent;
					set.SecondaryBatteryVoltage = frame.FieldSecondaryBatteryVoltage;
					set.SecondaryBatteryResistance = frame.FieldSecondaryBatteryInternalResistance;
					set.TertiaryBatteryVoltage = frame.FieldTertiaryBatteryVoltage;
					set.HasBattery = true;
					break;
				
				case SetComponentValueV2.ComponentValueType.SensorData:
					set.SmokePercent = frame.FieldSensorDataSRDSmokePercent;
					set.Temperature = frame.FieldSensorDataSRDTemperatureCelsius;
					set.Pollution = frame.FieldSensorDataSRDPollutionPercent;
					set.HasSRDValues = true;
					break;
				
				case SetComponentValueV2.ComponentValueType.VersionAndFeatures:
					set.SoftwareVersion = frame.FieldVersion;
					set.Features = frame.FieldFeatures;
					set.AlarmGroups = frame.FieldAGroups;

					// Optional fields only overwrite when present, and a BAS01 version of 0 is
					// ignored, so earlier values persist across frames.
					if (frame.HasFieldBAS01Version && frame.FieldBAS01Version != 0)
					{
						set.BSDVersion = frame.FieldBAS01Version;
					}
					if (frame.HasFieldTypeCode)
					{
						set.TypeCode = frame.FieldTypeCode;
					}
					if (frame.HasFieldSRDVersion)
					{
						set.SRDVersion = frame.FieldSRDVersion;
					}
					if (frame.HasFieldSerialNumber)
					{
						set.SerialNumber = frame.FieldSerialNumber;
					}

					// HasVersion is set even when none of the optional fields were present.
					set.HasVersion = true;
					break;
				
				case SetComponentValueV2.ComponentValueType.SignalStrengthAndAmplifier:
					set.SignalStrength = frame.FieldSignalStrength;
					set.Amplifier = frame.FieldAmplifier;
					set.HasSignal = true;
					break;
			}
			
			return set;
		}
		
		public string GetValuesString()
		{
			// Shows every section.
			return GetValuesString(true, true, true, true, true, true);
		}
		
		public string GetValuesString(
			bool a_showSerialNumber, 
			bool a_showVersion, 
			bool a_showBattery, 
			bool a_showSRDValues, 
			bool a_showSignal,
			bool a_showAmplifier)
		{
			List<string> lines = new List<string>();
			// The keys are copied and sorted with LogId's comparison operators, so components
			// always appear in ascending id order.
			var keySort = new List<LogId>(mValueSets.Keys);
			keySort.Sort( (a,b) => { if (a < b) return -1; if (a > b) return 1; return 0; } );
			foreach (LogId key in keySort)
			{
				ComponentValueSet set = mValueSets[key];
				// Sets without a component can only arrive through the indexer setter and are
				// skipped.
				if (set.Component == null) continue;
				lines.Add(String.Format(Strings.ComponentStatusTitleFormat, set.Component.FullName));
				if (a_showSerialNumber)
				{
					// The received serial number is shown only when the firmware is new enough;
					// otherwise the component's PhysicalId is printed in the same format.
					if (set.HasSerialNumber)
					{
						lines.Add(String.Format(Strings.StatusPhysIdFormat, set.SerialNumber));
					}
					else
					{
						lines.Add(String.Format(Strings.StatusPhysIdFormat, set.Component.PhysicalId));
					}
				}
				if (a_showVersion)
				{
					if (set.HasVersion)
					{
						lines.Add(String.Format(Strings.StatusSoftwareVersion, set.SoftwareVersion));
						if (Program.IsAdminExt)
						{
							// Features are printed as eight binary digits, for example 5 becomes
							// "00000101".
							lines.Add(String.Format(Strings.StatusFeatures,
								Convert.ToString(set.Features, 2).PadLeft(8, '0')));
							// Alarm groups are shown only for non-repeater ids and the BSD version
							// only for repeaters.
							if (set.AlarmGroups != null && !key.IsRepeater)
							{
								lines.Add(String.Format(Strings.StatusAlarmGroups, set.AlarmGroups));
							}
							if (set.BSDVersion > 0 && key.IsRepeater)
							{
								lines.Add(String.Format(Strings.StatusBSDVersion, set.BSDVersion));
							}
							if (set.TypeCode != QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.None)
							{
								lines.Add(String.Format(
									"Typ: {0}", 
									QuaraTro.SystemDefs.TELVENIA.TypeCodes.GetLocalizedShortName(
										set.TypeCode)));
							}
							if (set.SRDVersion != 0)
							{
								lines.Add(String.Format(
									"SRD Version: {0}",
									set.SRDVersion));
							}
						}
					}
					else
					{
						// Without version data a "not all data received" line stands in for the
						// version block.
						lines.Add(Strings.StatusNotAllDataReceived);
					}
				}
				if (a_showBattery && set.HasBattery)
				{
					// The default main/secondary labels are replaced according to the component's
					// class; classes not listed keep the defaults.
					var energy1Text = Strings.MainEnergy;
					var energy2Text = Strings.SecondaryEnergy;
					if (set.Component is TELVENIA.Device.Components.CentralComponent || set.Component is TELVENIA.Device.Components.Repeater)
					{
						energy1Text = Strings.PowerSupply;
						energy2Text = Strings.RechargableBattery;
					}
					else if (set.Component is TELVENIA.Device.Components.SRD4000 || set.Component is TELVENIA.Device.Components.HFM || set.Component is TELVENIA.Device.Components.MCP|| set.Component is TELVENIA.Device.Components.Sounder)
					{
						energy1Text = Strings.Battery1;
						energy2Text = Strings.Battery2;
					}
					else if (set.Component is Device.Components.IOModule)
					{
						energy1Text = Strings.PowerSupply;
						energy2Text = Strings.Battery;
					}
					if (Program.IsAdminExt)
					{
						// The admin view adds voltage, resistance and the flag text decoded from
						// the resistance value.
						lines.Add(String.Format(Strings.StatusEnergyFull, 
							energy1Text, set.PrimaryBatteryPercent, set.PrimaryBatteryVoltage,
							set.PrimaryBatteryResistance, 
							FormatBatterySpecialData(set.PrimaryBatteryResistance)));
						lines.Add(String.Format(Strings.StatusEnergyFull,
							energy2Text, set.SecondaryBatteryPercent, set.SecondaryBatteryVoltage,
							set.SecondaryBatteryResistance, 
							FormatBatterySpecialData(set.SecondaryBatteryResistance)));
					}
					else
					{
						lines.Add(String.Format(Strings.StatusEnergyPerc, energy1Text, set.PrimaryBatteryPercent));
						lines.Add(String.Format(Strings.StatusEnergyPerc, energy2Text, set.SecondaryBatteryPercent));
					}
					// A tertiary voltage line is added only for sounders.
					if (set.Component is Device.Components.Sounder)
					{
						lines.Add(String.Format(Strings.StatusTertiaryEnergyVolt, set.TertiaryBatteryVoltage));
					}
				}
				if (a_showSRDValues && set.HasSRDValues)
				{
					if (Program.IsAdminExt)
					{
						lines.Add(String.Format(Strings.StatusSmoke, set.SmokePercent));
						lines.Add(String.Format(Strings.StatusPollution, set.Pollution));
						lines.Add(String.Format(Strings.StatusTemperature, set.Temperature));
					}
					else
					{
						// The non-admin view picks values by the component's TypeCode: SRD_O shows
						// smoke and pollution, SRD_OT shows all three values, SRD_T only
						// temperature, and any other type shows none.
						var typecode = set.Component.TypeCode;
						// SRD4000 und SRD4 Smoke
						if (typecode == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_O | typecode == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_OT)
						{
							// Smoke (unter 10% wird 0% angezeigt, maximal 100%)
							uint anzeigeSmoke = set.SmokePercent;
							// For example a reading of 7 is shown as 0 and 130 as 100.
							if (anzeigeSmoke < 10) anzeigeSmoke = 0;
							if (anzeigeSmoke > 100) anzeigeSmoke = 100;
							lines.Add(String.Format(Strings.StatusSmoke, anzeigeSmoke));

							// Pollution (unter 10% wird 0% angezeigt, maximal 100%)
							uint anzeigePollution = set.Pollution;
							if (anzeigePollution < 10) anzeigePollution = 0;
							if (anzeigePollution > 100) anzeigePollution = 100;
							lines.Add(String.Format(Strings.StatusPollution, anzeigePollution));
						}
						// SRD4000 und SRD4 Temperatur anzeigen
						if (typecode == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_OT | typecode == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_T)
						{
							lines.Add(String.Format(Strings.StatusTemperature, set.Temperature));
						}
					}
				}
				if (set.HasSignal)
				{
					if (a_showSignal)
					{
						// The average noise of the component's Parent in the current signal store
						// is needed to build the signal/noise pair; if it is null no signal line
						// is written.
						var average = mDevice.SignalStore.Current.GetAverageNoise(set.Component.Parent);
						if (average != null)
						{
							var snp = new SignalNoisePair
							{
								Noise = average,
								Signal = set.SignalStrength,
							};

							// The low and mid difference parameters are the thresholds
							// GetSignalClass uses to classify the pair.
							var diffLow = mDevice
								.Parameters
								.GetParameter<Device.Parameter.RadioNetwork.RequiredSignalNoiseDifferenceLow>()
								.CastedValue;
							var diffMid = mDevice
								.Parameters
								.GetParameter<Device.Parameter.RadioNetwork.RequiredSignalNoiseDifferenceMid>()
								.CastedValue;
							// The admin view with amplifier shows the SNR cast to sbyte, the
							// signal class name and the amplifier; everyone else sees only the
							// class name.
							if (a_showAmplifier && Program.IsAdminExt)
							{
								lines.Add(String.Format(
									Strings.StatusSignalStrength, 
									(sbyte)snp.SNR,
									SignalNoisePair.GetSignalClassName(snp.GetSignalClass(diffLow, diffMid)),
									set.Amplifier));
							}
							else 
							{
								lines.Add(String.Format(
									Strings.StatusSignalClass, 
									SignalNoisePair.GetSignalClassName(snp.GetSignalClass(diffLow, diffMid))));
							}
						}
					}
					else if (a_showAmplifier && Program.IsAdminExt)
					{
						// With the signal hidden, admins can still see the amplifier value on its
						// own.
						lines.Add(String.Format(Strings.StatusAmplifier, set.Amplifier));
					}
				}
				// An empty line separates components, so a non-empty report ends with a newline.
				lines.Add("");
			}
			// With no stored sets the result is an empty string.
			return String.Join("\n", lines);
		}

		/// <summary>
		/// Reads bit flags from the whole part of the resistance value: 1 is "active", 2 is "30d",
		/// 4 is "7d". For example 5.0 gives " active 7d" and 3.7 truncates to 3, giving " active
		/// 30d"; the leading space lets the text follow the resistance directly.
		/// </summary>
		private string FormatBatterySpecialData(float resistance)
		{
			if (!Program.IsAdminExt)
			{
				return String.Empty;
			}

			byte resInt = (byte) resistance;
			var list = new List<String>();

			if ((resInt & 1) > 0)
			{
				list.Add("active");
			}
			if ((resInt & 2) > 0)
			{
				list.Add("30d");
			}
			if ((resInt & 4) > 0)
			{
				list.Add("7d");
			}
			if (list.Count == 0)
			{
				return String.Empty;
			}
			return " " + String.Join(" ", list);
		}
	}
}
