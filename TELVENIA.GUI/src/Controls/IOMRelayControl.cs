/*
 * Shows and edits the two output relays of one I/O module. Init stores the module and derives both
 * relay addresses, and UpdateDisplay, the configure handlers and the type buttons all read those
 * fields, so Init needs to run before the control is used. The set and reset buttons send nothing
 * themselves: they raise RelayOnOff for the host to act on. The configure buttons open a dialog
 * and send the result to the device, while the type buttons edit a relay's event flags in a
 * dropdown and only mark the data dirty. AllowModifying and the Controls1Enabled and
 * Controls2Enabled properties together decide which buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Controls;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device;
using TELVENIA.Device.Types;
using System.Windows.Forms.VisualStyles;
using TELVENIA.GUI.Forms;

namespace TELVENIA.GUI.Controls
{
	public partial class IOMRelayControl : UserControl
	{
		#region Constructors
		
		public IOMRelayControl()
		{
			InitializeComponent();

			int widthExtra;

			// Without the configuration feature, the configure buttons are not switched on here.
			// The freed space is handed to set and reset instead: each grows by half the gap, and
			// reset also shifts right by it. For example, a 60 pixel gap gives each button 30
			// more, so reset's right edge moves 60.
			if (Program.GetFeatures().Contains("config.iom.output"))
			{
				mAllowConfiguration = true;

				relay1ConfigureButton.Visible = relay1ConfigureButton.Enabled = true;
				relay2ConfigureButton.Visible = relay2ConfigureButton.Enabled = true;
			}
			else
			{
				mAllowConfiguration = false;

				widthExtra = (relay1ConfigureButton.Right - relay1ResetButton.Right) / 2;
				relay1SetButton.Width += widthExtra;
				relay2SetButton.Width += widthExtra;
				relay1ResetButton.Width += widthExtra;
				relay2ResetButton.Width += widthExtra;
				relay1ResetButton.Left += widthExtra;
				relay2ResetButton.Left += widthExtra;
			}

			// Stays 0.0.0 unless the discovery data reports a central software version, and
			// OutputsAreConfigurable is then judged against that default.
			mPanelVersion = new Version(0, 0, 0);

			// Each link of the chain may be null, so the version is only read once every step is
			// present.
			Data.Manager dataMan = Program.DataManager;
			if (dataMan != null)
			{
				Device.Connection.CommunicationManager commMan = dataMan.Device.CommunicationManager;
				if (commMan != null)
				{
					Device.Connection.Commands.Discovery di = commMan.DiscoveryInformation;
					if (di != null && di.CentralSoftwareVersion != null)
					{
						mPanelVersion = commMan.DiscoveryInformation.CentralSoftwareVersion;
					}
				}
			}
		}

		#endregion

		#region Properties

		#region PUBLIC

		[System.ComponentModel.Browsable(false)]
		public int ModuleAddress { get { return mModuleAddress; } }

		[System.ComponentModel.Browsable(false)]
		public int Relay1Address { get { return mRelay1Address; } }

		[System.ComponentModel.Browsable(false)]
		public int Relay2Address { get { return mRelay2Address; } }

		[System.ComponentModel.Browsable(false)]
		public bool LED1On
		{
			get { return mLED1On; }
			set
			{
				mLED1On = value;
				relay1led.Image = mLED1On ? Properties.Resources.miniLEDon : Properties.Resources.miniLEDoff;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool LED2On
		{
			get { return mLED2On; }
			set
			{
				mLED2On = value;
				relay2led.Image = mLED2On ? Properties.Resources.miniLEDon : Properties.Resources.miniLEDoff;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool Controls1Enabled
		{
			get { return mControls1Enabled; }
			set
			{
				mControls1Enabled = value;
				// Set and reset need both the per-relay flag and AllowModifying. The type button
				// needs only the per-relay flag, so the event list can still be opened read-only.
				// Configure also needs the configuration feature.
				relay1SetButton.Enabled = relay1ResetButton.Enabled = (mControls1Enabled && mAllowModifying);
				relay1TypeButton.Enabled = mControls1Enabled;
				relay1ConfigureButton.Enabled = mAllowConfiguration && mControls1Enabled;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool Controls2Enabled
		{
			get { return mControls2Enabled; }
			set
			{
				mControls2Enabled = value;
				relay2SetButton.Enabled = relay2ResetButton.Enabled = (mControls2Enabled && mAllowModifying);
				relay2TypeButton.Enabled = mControls2Enabled;
				relay2ConfigureButton.Enabled = mAllowConfiguration && mControls2Enabled;
			}
		}

		/// <summary>
		/// Gets/sets whether this control will allow the user to change the state of the outputs.
		/// </summary>
		public bool AllowModifying
		{
			get { return mAllowModifying; }
			set
			{
				mAllowModifying = value;
				// Reassigning the stored values re-runs both setters, so the button states pick up
				// the new AllowModifying value.
				Controls1Enabled = mControls1Enabled;
				Controls2Enabled = mControls2Enabled;
			}
		}
		#endregion

		#endregion

		#region Methods

		#region PRIVATE

		/// <summary>
		/// Reads mModule, so it only works after Init. A type button is drawn flat when its outputs
		/// are not configurable, and its click handler then does nothing under the same test.
		/// </summary>
		private void UpdateDisplay()
		{
			moduleGroupBox.Text = String.Format(Strings.IOModuleCaptionFormat, mModuleAddress);
			relay1Label.Text = string.Format(Strings.OutputRelayCaptionFormat, mRelay1Address);
			relay1TypeButton.Text = GetRelayDescription(mModule, mRelay1Address);
			relay2Label.Text = string.Format(Strings.OutputRelayCaptionFormat, mRelay2Address);
			relay2TypeButton.Text = GetRelayDescription(mModule, mRelay2Address);

			relay1TypeButton.FlatStyle = IOMModuleInfo.OutputsAreConfigurable((ushort)(mRelay1Address), mPanelVersion) ? FlatStyle.System : FlatStyle.Flat;
			relay2TypeButton.FlatStyle = IOMModuleInfo.OutputsAreConfigurable((ushort)(mRelay2Address), mPanelVersion) ? FlatStyle.System : FlatStyle.Flat;
		}

		private void ConfigureRelay(byte relay)
		{
			// Only 1 and 2 are valid. The lookup below matches RelayNumber against the relay's
			// absolute address, not against this 1 or 2.
			if (relay < 1 || relay > 2)
				throw new ArgumentOutOfRangeException("relay");

			int relayAddr = relay == 1 ? mRelay1Address : mRelay2Address;

			IOMData relayData = mModule.AllModuleConfigs.FirstOrDefault(c => c.RelayNumber == relayAddr);
			if (relayData != null)
			{
				Forms.ConfigureIORelayForm dlg = new ConfigureIORelayForm(mModule, relayData, mModuleAddress) { AllowEditing = mAllowModifying };
				// The dialog opens read-only when modifying is not allowed. A read-only OK sends
				// nothing.
				if (dlg.ShowDialog(this) == DialogResult.OK && mAllowModifying)
				{
					IOMConfigData cmdToSend = new IOMConfigData(true, (LogId)mModule.Id, relayData.StackIndex, relayData);

					try
					{
						// Uses a 2000 timeout with RetryHandlerLimited(2, 2000).
						Program.DataManager.Device.CommunicationManager.Send(cmdToSend, 2000, new RetryHandlerLimited(2, 2000));
					}
					catch (Exception ex)
					{
						// Timeouts and acknowledge-code errors only show a message. Any other
						// exception is rethrown.
						if (!(ex is TimeoutException) && !(ex is AckCodeException))
						{
							throw;
						}
						else
						{
							MessageBox.Show(this, Strings.ErrorTimeout, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}

					// Runs even after the timeout message, because the catch block does not leave
					// the method.
					Program.DataManager.SetDirty();
				}
			}
			else
			{
				MessageBox.Show(this, String.Format("No configuration exists for module {0} relay {1}", mModuleAddress, relayAddr), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ConfigureEvents(Button sender, int relayAddress)
		{
			if (sender == null)
				return;

			IOMData relayData = mModule.AllModuleConfigs.FirstOrDefault(d => d.RelayNumber == relayAddress);
			if (relayData == null)
				return;

			AdvancedCheckListEditorControl editor = new AdvancedCheckListEditorControl();
			DropDownForm dropdown = new DropDownForm(editor);

			// Only absolute address 1 counts as the alarm output. For example, module 1 gives
			// relay addresses 1 and 2, so relay 1 gets the alarm options, while module 2 gives 3
			// and 4, which both get the general options.
			bool isAlarmOut = (relayAddress == 1);
			List<IOMData.ConfigDataEvent> options = isAlarmOut ? sEventAlarmOptions : sEventOptions;
			List<IOMData.ConfigDataEvent> forced = isAlarmOut ? sEventAlarmOptionsForced : sEventOptionsForced;

			List<AdvancedCheckListEditorItem> items = new List<AdvancedCheckListEditorItem>();
			foreach (IOMData.ConfigDataEvent opt in options)
			{
				// Forced flags are left out of the list, so on the alarm output only
				// SignalgeberEin can be checked.
				if (!(forced.Contains(opt)))
				{
					items.Add(new AdvancedCheckListEditorItem(opt,
						true,
						relayData.Event.HasFlag(opt),
						false,
						GetIOMOutputEventFlagName(opt, isAlarmOut)));
				}
			}
			editor.SetItems(items);

			// Set only by the confirm delegate, and read right after DoDropDown returns. When
			// modifying is not allowed the delegate is never attached, so nothing is applied.
			bool doApplyValue = false;

			if (mAllowModifying)
			{
				editor.OnEditConfirmed += delegate(object o)
				{
					doApplyValue = true;
					dropdown.Close();
				};
			}
			else
			{
				editor.EditingEnabled = false;
			}

			Point showLoc = this.PointToScreen(sender.Location);
			showLoc.Y += sender.Height;
			dropdown.Height = editor.GetPreferredHeight();
			dropdown.DoDropDown(this, showLoc);

			if (doApplyValue)
			{
				// Builds the new value from zero as the checked flags ORed with the forced ones,
				// so any old flag not offered in the list is cleared. For example, checking
				// SignalgeberEin on the alarm output stores SammelAlarm | SignalgeberEin.
				var newFlags = editor.GetCheckedItems().Select(ci => (object)ci.Data).OfType<IOMData.ConfigDataEvent>();
				var all = newFlags.Union(forced);
				IOMData.ConfigDataEvent newEvents = (IOMData.ConfigDataEvent)0;
				foreach (IOMData.ConfigDataEvent newFlag in all)
				{
					newEvents |= newFlag;
				}

				relayData.Event = newEvents;
				Program.DataManager.SetDirty();

				// Refreshes the type button text from the new flags.
				UpdateDisplay();
			}
		}

		/// <summary>
		/// On the alarm output, SignalgeberEin is shown with its own label instead of the generic
		/// event name.
		/// </summary>
		private static string GetIOMOutputEventFlagName(IOMData.ConfigDataEvent a_flag, bool a_adjustSignalingOn)
		{
			if (a_adjustSignalingOn && (a_flag == IOMData.ConfigDataEvent.SignalgeberEin))
				return Strings.IOMRelayControl_AlarmSignalingOption;

			return IOMData.GetConfigDataEventName(a_flag);
		}

		#endregion

		#endregion

		#region Static Methods

		#region PUBLIC

		/// <summary>
		/// Relay addresses follow from the module address. For example, module 3 gives relay 2
		/// address 6 and relay 1 address 5.
		/// </summary>
		public void Init(IOModule module, IOMModuleInfo moduleInfo)
		{
			mModule = module;
			mModuleInfo = moduleInfo;
			mModuleAddress = mModuleInfo.FieldModuleAddress;
			mRelay2Address = mModuleAddress * 2;
			mRelay1Address = mRelay2Address - 1;

			UpdateDisplay();
		}

		/// <summary>
		/// Summarises a relay's event flags as the first set flag in sEventAll order plus a count
		/// of the rest. For example, SammelStoerung, Zone1Alarm and Zone2Alarm give the name of
		/// SammelStoerung followed by " +2".
		/// </summary>
		public static string GetRelayDescription(IOModule module, int relayAddress)
		{
			// A missing record or a zero flag set both read as not defined.
			IOMData relayData = module.AllModuleConfigs.FirstOrDefault(d => d.RelayNumber == relayAddress);
			if (relayData == null || relayData.Event == (IOMData.ConfigDataEvent)0)
				return Strings.OutputRelayTypeNotDefined;

			// Only this exact pair gets the alarm-signaling label. Any further flag falls through
			// to the generic summary.
			if (relayData.Event == (IOMData.ConfigDataEvent.SammelAlarm | IOMData.ConfigDataEvent.SignalgeberEin))
				return Strings.IOMRelayControl_AlarmSignalingOption;

			IOMData.ConfigDataEvent event1 = (IOMData.ConfigDataEvent)0;
			int numMoreEvents = 0;
			// Flags absent from sEventAll are neither named nor counted.
			foreach (IOMData.ConfigDataEvent evt in sEventAll)
			{
				if (relayData.Event.HasFlag(evt))
				{
					if (event1 == (IOMData.ConfigDataEvent)0)
					{
						event1 = evt;
					}
					else
					{
						++numMoreEvents;
					}
				}
			}

			string eventName = IOMData.GetConfigDataEventName(event1);
			if (numMoreEvents > 0)
			{
				return String.Format("{0} +{1}", eventName, numMoreEvents);
			}
			else
			{
				return eventName;
			}
		}

		#endregion

		#endregion

		#region Events

		#region PUBLIC

		public delegate void RelayOnOffHandler(object sender, int moduleAddress, int relayNumber, int relayAddress, bool on);
		public event RelayOnOffHandler RelayOnOff;

		#endregion

		#region PRIVATE

		private void RaiseRelayOnOff(int relayNumber, int relayAddress, bool on)
		{
			// Nothing happens when no handler is attached.
			if (RelayOnOff == null)
				return;

			RelayOnOff(this, mModuleAddress, relayNumber, relayAddress, on);
		}
		#endregion

		#endregion

		#region Handlers

		#region PRIVATE

		/// <summary>
		/// Each handler passes the relay number (1 or 2) together with its absolute address, so the
		/// host can identify the output either way.
		/// </summary>
		private void relay1SetButton_Click(object sender, EventArgs e)
		{
			RaiseRelayOnOff(1, mRelay1Address, true);
		}

		private void relay1ResetButton_Click(object sender, EventArgs e)
		{
			RaiseRelayOnOff(1, mRelay1Address, false);
		}

		private void relay2SetButton_Click(object sender, EventArgs e)
		{
			RaiseRelayOnOff(2, mRelay2Address, true);
		}

		private void relay2ResetButton_Click(object sender, EventArgs e)
		{
			RaiseRelayOnOff(2, mRelay2Address, false);
		}

		private void relay1ConfigureButton_Click(object sender, EventArgs e)
		{
			ConfigureRelay(1);
		}

		private void relay2ConfigureButton_Click(object sender, EventArgs e)
		{
			ConfigureRelay(2);
		}

		private void relay1TypeButton_Click(object sender, EventArgs e)
		{
			// The same test sets the button's FlatStyle in UpdateDisplay, so a flat button ignores
			// clicks.
			if (IOMModuleInfo.OutputsAreConfigurable((ushort)(mRelay1Address), mPanelVersion))
			{
				ConfigureEvents(sender as Button, mRelay1Address);
			}
		}

		private void relay2TypeButton_Click(object sender, EventArgs e)
		{
			if (IOMModuleInfo.OutputsAreConfigurable((ushort)(mRelay2Address), mPanelVersion))
			{
				ConfigureEvents(sender as Button, mRelay2Address);
			}
		}

		#endregion

		#endregion

		#region Variables

		#region PRIVATE

		/// <summary>
		/// Left at 0.0.0 by the constructor unless discovery reports a version. Every
		/// OutputsAreConfigurable check passes it in.
		/// </summary>
		private Version mPanelVersion;
		private IOModule mModule;
		private IOMModuleInfo mModuleInfo;
		/// <summary>
		/// Set by Init.
		/// </summary>
		private int mModuleAddress; // 1 - based
		private int mRelay1Address; // 1 - based
		private int mRelay2Address; // 1 - based
		/// <summary>
		/// Fixed in the constructor from the feature list and never changed afterwards.
		/// </summary>
		private bool mAllowConfiguration;
		private bool mLED1On = false;
		private bool mLED2On = false;
		private bool mControls1Enabled = true;
		private bool mControls2Enabled = true;
		private bool mAllowModifying = true;

		#endregion

		#region PRIVATE STATIC

		/// <summary>
		/// The order here decides which flag GetRelayDescription names first.
		/// </summary>
		private static readonly List<IOMData.ConfigDataEvent> sEventAll = new List<IOMData.ConfigDataEvent>()
		{
			IOMData.ConfigDataEvent.SammelAlarm,
			IOMData.ConfigDataEvent.SammelStoerung,
			IOMData.ConfigDataEvent.SammelAbschaltung,
			IOMData.ConfigDataEvent.SammelPruefzustand,
			IOMData.ConfigDataEvent.Reset,
			IOMData.ConfigDataEvent.SignalgeberAbschaltung,
			IOMData.ConfigDataEvent.SignalgeberAus,
			IOMData.ConfigDataEvent.SignalgeberEin,
			IOMData.ConfigDataEvent.Zone1Alarm,
			IOMData.ConfigDataEvent.Zone2Alarm,
			IOMData.ConfigDataEvent.Zone3Alarm,
			IOMData.ConfigDataEvent.Zone4Alarm,
			IOMData.ConfigDataEvent.Zone1Abschaltung,
			IOMData.ConfigDataEvent.Zone2Abschaltung,
			IOMData.ConfigDataEvent.Zone3Abschaltung,
			IOMData.ConfigDataEvent.Zone4Abschaltung,
		};

		/// <summary>
		/// Offered on every output except address 1. SammelAlarm, Reset and the SignalgeberAus and
		/// SignalgeberEin flags are not in this list.
		/// </summary>
		private static readonly List<IOMData.ConfigDataEvent> sEventOptions = new List<IOMData.ConfigDataEvent>()
		{
			IOMData.ConfigDataEvent.SammelStoerung,
			IOMData.ConfigDataEvent.SammelAbschaltung,
			IOMData.ConfigDataEvent.SammelPruefzustand,
			IOMData.ConfigDataEvent.SignalgeberAbschaltung,
			IOMData.ConfigDataEvent.Zone1Alarm,
			IOMData.ConfigDataEvent.Zone2Alarm,
			IOMData.ConfigDataEvent.Zone3Alarm,
			IOMData.ConfigDataEvent.Zone4Alarm,
			IOMData.ConfigDataEvent.Zone1Abschaltung,
			IOMData.ConfigDataEvent.Zone2Abschaltung,
			IOMData.ConfigDataEvent.Zone3Abschaltung,
			IOMData.ConfigDataEvent.Zone4Abschaltung,
		};

		/// <summary>
		/// Empty, so the union in ConfigureEvents adds nothing for these outputs.
		/// </summary>
		private static readonly List<IOMData.ConfigDataEvent> sEventOptionsForced = new List<IOMData.ConfigDataEvent>();

		/// <summary>
		/// Only SignalgeberEin from this list reaches the editor, because SammelAlarm is forced.
		/// </summary>
		private static readonly List<IOMData.ConfigDataEvent> sEventAlarmOptions = new List<IOMData.ConfigDataEvent>()
		{
			IOMData.ConfigDataEvent.SammelAlarm,
			IOMData.ConfigDataEvent.SignalgeberEin,
		};

		/// <summary>
		/// SammelAlarm is always set on the alarm output and is never offered for unchecking.
		/// </summary>
		private static readonly List<IOMData.ConfigDataEvent> sEventAlarmOptionsForced = new List<IOMData.ConfigDataEvent>()
		{
			IOMData.ConfigDataEvent.SammelAlarm,
		};

		#endregion

		#endregion
	}
}
