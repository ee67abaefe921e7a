/*
 * Main-form code that connects to and disconnects from the device, and keeps the title, help file
 * list, zone icon and component context menu in step with the connection state. Connect opens the
 * stream and runs the state manager's connect on a background thread while a modal wait form
 * blocks the GUI; the worker marshals its results back with Invoke. Disconnect first asks the user
 * about alarm kinds the acoustic filter would hide, then writes unsaved changes and closes the
 * stream. Methods called from other threads re-post themselves with BeginInvoke before touching
 * controls. Communication failures go through CatchCommunicationExceptions, which shows known
 * kinds and rethrows the rest.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;


using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Controls;

using QuaraTro.Activation;
using QuaraTro.Controls;
using QuaraTro.OEM;
using QuaraTro.Product;
using QuaraTro.ProductUpdate;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;

using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.GUI.Forms
{

	public partial class MainForm : Form, IInvokeHandler
	{
		/// <summary>
		/// Runs on the GUI thread. It shows a modal wait form while a background thread opens the
		/// stream and connects, and returns once that form is closed.
		/// </summary>
		private void Connect()
		{
			// Re-posts itself onto the GUI thread, because the wait form has to be created and
			// shown there.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.Connect));
				return;
			}

			// An expired demo stops the connect before any stream is opened.
			if (Program.ActivationInfo.Demo != null && !Program.ActivationInfo.Demo.CheckDemoStatus())
			{
				this.ShowMessageBox(Strings.ErrorDemoExpired, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			mConnectWaitForm = new PassiveWaitForm(Strings.StatusConnecting, Strings.StatusConnecting) { Icon = this.Icon, ShowIcon = true };
			// The handler cancels every user close of the dialog, so only the worker thread's
			// CloseConnectWaitForm calls end it.
			mConnectWaitForm.FormClosing += mConnectWaitForm_FormClosing;

			Thread mCommThread = new Thread(() =>
			{
				bool triedOpen = true;
				// If the stream can't be opened, the wait form is closed and nothing else happens;
				// the state is left unchanged.
				triedOpen = OpenStream();
				if (!triedOpen)
				{
					CloseConnectWaitForm();
					return;
				}

				bool connected = false;
				try
				{
					// An exception counts as a failed connect. Its message is shown first, and
					// then the generic failure message is shown as well.
					connected = _stateManager.Connect();
				}
				catch (Exception exc)
				{
					connected = false;
					// Invoke blocks the worker until the GUI thread has shown the box; the GUI
					// thread can do this because ShowDialog keeps pumping messages.
					Invoke(new System.Windows.Forms.MethodInvoker(() => this.ShowMessageBox(exc.Message, _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand)));
				}

				if (!connected)
				{
					StateManagerStateChanged(OperationalStatusValue.Disconnected);
					Invoke(new System.Windows.Forms.MethodInvoker(() =>
					{
						// The stream is closed on the GUI thread before the failure message is
						// shown.
						CloseStream();
						this.ShowMessageBox(Strings.StatusFailedToConnect, _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}));
				}
				else
				{
					StateManagerStateChanged(_stateManager.State);
					// Repaints the component grid so it shows the state just read from the device.
					Invoke(new System.Windows.Forms.MethodInvoker(() => componentDataGridView.Invalidate()));
				}

				// Reached on both the success and failure paths, so the modal dialog always ends
				// and Connect returns.
				CloseConnectWaitForm();
			});
			// As a background thread, it does not keep the process alive if the application exits
			// during a connect.
			mCommThread.IsBackground = true;
			mCommThread.Name = "connect";

			QuaraTro.Login.LoginStore.SetDefaultFormProperties(mConnectWaitForm, QuaraTro.Product.Global.Get().Icon);
			// The handle is made here, on the GUI thread, so a login the connection asks for is
			// invoked onto this thread even before the dialog is up.
			IntPtr waitFormHandle = mConnectWaitForm.Handle;

			// The thread is started before ShowDialog because ShowDialog blocks this method until
			// the form closes.
			mCommThread.Start();
			mConnectWaitForm.ShowDialog(this);
		}

		/// <summary>
		/// A user close of the wait form becomes an abort request to the state manager. The form
		/// stays open until the worker thread, once the connect returns, closes it itself.
		/// </summary>
		private void mConnectWaitForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			_stateManager.AbortConnect();
			e.Cancel = true;
		}

		/// <summary>
		/// A plain disconnect with force off.
		/// </summary>
		private void Disconnect()
		{
			this.Disconnect(false);
		}

		/// <summary>
		/// Returns true when the disconnect may go on. It returns false only when the user answers
		/// No to the warning about alarm kinds that the acoustic filter blocks for components
		/// present in the device.
		/// </summary>
		private bool CheckAcousticAlarmFilter()
		{
			ComponentStatus.ComponentStatusFlags filteredStatus = Program.DataManager.Device.Parameters.GetParameter<AcousticSignalFilter>().CastedValue;
			// If the filter already passes all four alarm kinds, nothing can be hidden and no
			// component scan is needed.
			if ((filteredStatus & (ComponentStatus.ComponentStatusFlags.AutomaticAlarmSmoke | ComponentStatus.ComponentStatusFlags.AutomaticAlarmTest | ComponentStatus.ComponentStatusFlags.ManualAlarmHFM | ComponentStatus.ComponentStatusFlags.ManualAlarmMCP)) == (ComponentStatus.ComponentStatusFlags.AutomaticAlarmSmoke | ComponentStatus.ComponentStatusFlags.AutomaticAlarmTest | ComponentStatus.ComponentStatusFlags.ManualAlarmHFM | ComponentStatus.ComponentStatusFlags.ManualAlarmMCP))
			{
				return true;
			}

			// Builds the set of alarm flags that the components present in the device can raise;
			// with no matching components it stays zero and the check passes.
			ComponentStatus.ComponentStatusFlags neededAlarms = 0;
			// (Another version also knew an SRD4000 central and SIMON detectors, for the manual
			// smoke alarm, and outdoor sounders; this version has none of them.)
			if(_device.Components.Any(c => c is SRD4000)) {
				neededAlarms |= ComponentStatus.ComponentStatusFlags.AutomaticAlarmSmoke;
			}
			if (_device.Components.Any(c => c.TypeCode == TypeCodes.Components.HFM)) {
				neededAlarms |= ComponentStatus.ComponentStatusFlags.ManualAlarmHFM;
			}
			if (_device.Components.Any(c => c.TypeCode == TypeCodes.Components.MCP)) {
				neededAlarms |= ComponentStatus.ComponentStatusFlags.ManualAlarmMCP;
			}
			// Sounders need the simulated (test) alarm to pass the filter.
			if (_device.Components.Any(c => c.TypeCode == TypeCodes.Components.Sounder)) {
				neededAlarms |= ComponentStatus.ComponentStatusFlags.AutomaticAlarmTest;
			}

			// Example: needed = Smoke|HFM, filter = Smoke gives HFM as missing; the user is asked
			// and only Yes lets the disconnect go on.
			if ((filteredStatus & neededAlarms) != neededAlarms)
			{
				// neededAlarms & ~filteredStatus keeps only the needed flags the filter does not
				// pass, so the message names just the missing ones.
				string message = string.Format(Strings.WarningDisconnectAlarmsMissingFormat, ComponentStatus.GetStatusFlagsNames(neededAlarms & (~filteredStatus), true, false, null));
				DialogResult result = this.ShowMessageBox(message, _product.FullName, MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);

				return (result == DialogResult.Yes);
			}

			return true;
		}

		/// <summary>
		/// Any exception in the inner block is swallowed, so CloseStream is still tried. Only a
		/// failure in CloseStream itself is shown to the user.
		/// </summary>
		private void Disconnect(bool force)
		{
			try
			{
				try
				{
					// When there is no live connection, all the checks and the save are skipped
					// and only the stream is closed.
					if (_stateManager != null && _stateManager.IsConnected)
					{
						if (!this.CheckAcousticAlarmFilter())
						{
							// A No in the alarm filter warning returns before CloseStream, leaving
							// the connection open.
							return;
						}

						if (Program.DataManager.IsDirty)
						{
							// Unsaved changes are sent to the device before the state manager
							// disconnects, while the link is still up.
							Program.DataManager.SendFileToDevice(this, this.Text, true);
						}

						if (Program.DataManager.Device.Parameters.GetParameter<CyclicRSSIMeasurement>().CastedValue)
						{
							CyclicRSSIEnablementAction.EnableCyclicRSSIMeasurements(this);
						}

						// The state manager disconnects only after the save and the RSSI step have
						// run.
						_stateManager.Disconnect();
					}
				}
				catch (Exception)
				{
				}

				this.CloseStream();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Can be called from any thread; it re-posts itself to the GUI thread before it sets the
		/// state to Disconnected and closes the stream.
		/// </summary>
		private void SetDisconnected()
		{
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.SetDisconnected));
				return;
			}

			if(_stateManager != null)
			{
				_stateManager.State = OperationalStatusValue.Disconnected;
			}

			this.CloseStream();
		}

		private void UpdateZoneListWidth(TELVENIA.Data.Manager man)
		{
		}

		/// <summary>
		/// Rebuilds the window title from the file name, the OEM name, the product name and the
		/// edition, then adds the admin and demo marks. For example, file "a", OEM "O", product
		/// "P", edition "E", admin and dirty gives "*a - O P E (Admin)".
		/// </summary>
		private void UpdateFileInfo(TELVENIA.Data.Manager man)
		{
			string newTtitle = string.Format("{0} - {1} {2}", man.FileName, _product.OEM.Name, _product.FullName);
			IEdition edition = Program.ActivationInfo.Edition;

			// The admin edition shows the full edition name in the title rather than its own.
			if (edition is QuaraTro.Product.AssTELVENIA.EditionAdmin)
			{
				newTtitle = newTtitle + " " + QuaraTro.Product.AssTELVENIA.EditionFull.EditionName;
			}
			else
			{
				newTtitle = newTtitle + " " + Program.ActivationInfo.Edition.Name;
			}

			if (Program.IsAdmin) {
				newTtitle += " (Admin)";
			}

			if(Program.ActivationInfo.Demo != null && Program.ActivationInfo.Demo.Active) {
				newTtitle += " DEMO";
			}

			if (man.IsDirty) {
				// The asterisk is inserted last at index 0, so it leads the title whatever marks
				// follow.
				newTtitle = newTtitle.Insert(0, "*");
			}

			this.Text = newTtitle;

		}

		/// <summary>
		/// Can be called from any thread; the build toolbar button is highlighted while the device
		/// still needs its starting operation.
		/// </summary>
		private void UpdateNeedsStartingOperation()
		{
			if(this.InvokeRequired)
			{
				this.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => this.UpdateNeedsStartingOperation()));
				return;
			}
			bool startNeeded = Program.DataManager.Device.NeedsStartingOperation;
			buildRNToolStripButton.HighlightEnabled = startNeeded;
		}

		/// <summary>
		/// Rebuilds _helpFilenames from scratch on each call. Within each group the German file
		/// comes before the English one, and the list always ends with the "len" file.
		/// </summary>
		private void UpdateProgramHelpFilename()
		{
			string helpStart = "AssTELVENIA";
			string helpEnd = ".chm";

			_helpFilenames.Clear();

			// German is added only when the locale string is exactly "de".
			bool german = Strings.Locale.Equals("de");
			if(!Program.IsHome)
			{
				if (Program.ActivationInfo.Edition != Program.ActivationInfo.Product.FullEdition ||
					Program.ActivationInfo.Edition != Program.ActivationInfo.Product.AdminEdition)
				{
					if (german)
					{
						_helpFilenames.Add(helpStart + "vde" + helpEnd);
					}

					_helpFilenames.Add(helpStart + "ven" + helpEnd);
				}
			}

			if(Program.IsHome && Program.ActivationInfo.Edition != Program.ActivationInfo.Product.LightEdition)
			{
				_helpFilenames.Add(helpStart + "hde" + helpEnd);
			}

			if(german)
			{
				_helpFilenames.Add(helpStart + "lde" + helpEnd);
			}

			_helpFilenames.Add(helpStart + "len" + helpEnd);
		}

		/// <summary>
		/// Draws a 48x32 status image with one cell per physical zone followed by one per sounder
		/// line, and puts it on the zone toolbar button. Shutdown fills a cell over everything
		/// else, then alarm, then fault; a cell with none of these keeps the control background.
		/// </summary>
		private void UpdateZoneIcon()
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new System.Windows.Forms.MethodInvoker(() => this.UpdateZoneIcon()));
				return;
			}

			Bitmap zoneIcon = new Bitmap(48, 32);
			var zones = Program.DataManager.Device.PhysicalZones;
			var sounders = Program.DataManager.Device.SounderLineStatus;
			using (Graphics grp = Graphics.FromImage(zoneIcon))
			{
				grp.Clear(SystemColors.Control);
				// Zone i uses area and text slot i, so _zoneIconAreas and _zoneIconTextPositions
				// must hold at least zones plus sounders entries.
				for (int i = 0; i < zones.Count; i++)
				{
					if ((zones[i].LineStatus & TELVENIA.Device.Types.LineStatus.LineStatusFlags.Shutdown) == 0)
					{
						if ((zones[i].LineStatus & TELVENIA.Device.Types.LineStatus.LineStatusFlags.Alarm) > 0)
						{
							grp.FillRectangle(_zoneIconPenAlarm.Brush, _zoneIconAreas[i]);
						}
						else if ((zones[i].LineStatus & TELVENIA.Device.Types.LineStatus.LineStatusFlags.Fault) > 0)
						{
							grp.FillRectangle(_zoneIconPenFault.Brush, _zoneIconAreas[i]);
						}
					}
					else
					{
						grp.FillRectangle(_zoneIconPenShutdown.Brush, _zoneIconAreas[i]);
					}
					// Zones are labelled 1, 2, … in list order.
					grp.DrawString(string.Format("{0}", (i + 1)), _zoneIconFont, _zoneIconPenOther.Brush, _zoneIconTextPositions[i]);
				}

				for (int i = 0; i < sounders.Count; i++)
				{
					if ((sounders[i].Status & TELVENIA.Device.Types.LineStatus.LineStatusFlags.Shutdown) == 0)
					{
						if ((sounders[i].Status & TELVENIA.Device.Types.LineStatus.LineStatusFlags.Alarm) > 0)
						{
							// Sounder cells come after the zone cells: with 4 zones, sounder 0
							// uses slot 4 and is labelled "S1".
							grp.FillRectangle(_zoneIconPenAlarm.Brush, _zoneIconAreas[i + zones.Count]);
						}
						else if ((sounders[i].Status & TELVENIA.Device.Types.LineStatus.LineStatusFlags.Fault) > 0)
						{
							grp.FillRectangle(_zoneIconPenFault.Brush, _zoneIconAreas[i + zones.Count]);
						}
					}
					else
					{
						grp.FillRectangle(_zoneIconPenShutdown.Brush, _zoneIconAreas[i + zones.Count]);
					}
					grp.DrawString(string.Format("S{0}", (i + 1)), _zoneIconFont, _zoneIconPenOther.Brush, _zoneIconTextPositions[i + zones.Count]);
				}

				// _zoneIconLines holds start and end points in pairs, so its length must be even.
				for (int i = 0; i < _zoneIconLines.Length; i += 2)
				{
					grp.DrawLine(_zoneIconPenLines, _zoneIconLines[i], _zoneIconLines[i + 1]);
				}
			}
			this.zoneStatusToolStripButton.Image = zoneIcon;
		}

		/// <summary>
		/// Keeps the row's default text color and changes only the background.
		/// </summary>
		private static void SetRowColor(DataGridViewRow dgvr, Color color)
		{
			SetRowColor(dgvr, color, dgvr.DefaultCellStyle.ForeColor);
		}

		private static void SetRowColor(DataGridViewRow dgvr, Color backColor, Color foreColor)
		{
			// The colors are set on each cell's own style, which takes precedence over the row's
			// DefaultCellStyle.
			foreach (DataGridViewCell dgvc in dgvr.Cells)
			{
				dgvc.Style.BackColor = backColor;
				dgvc.Style.ForeColor = foreColor;
			}
		}

		/// <summary>
		/// Only OK starts the reset. The wait form runs the reset and then marks the connection as
		/// disconnected, even if a communication error was caught and shown.
		/// </summary>
		private void GeneralResetToolStripMenuItemClick(object sender, EventArgs e)
		{
			DialogResult result = MessageBox.Show(this, Strings.ConfirmGeneralReset, _product.FullName, MessageBoxButtons.OKCancel,
				MessageBoxIcon.Asterisk);

			if (result != DialogResult.OK)
			{
				return;
			}

			FunctionWaitForm form = new FunctionWaitForm(0, Strings.GeneralReset, () =>
			{
				this.CatchCommunicationExceptions(() =>
				{
					Program.DataManager.Device.GeneralReset();
				});

				this.SetDisconnected();
			});
			form.ShowDialog(this);
		}

		/// <summary>
		/// Sets the visibility and enabled state of each component menu item from the connection
		/// state and the current selection, then shows the menu. With an empty selection, every
		/// All(...) test is true and every Any(...) test is false.
		/// </summary>
		private void ShowComponentContextMenu(Control parent, Point pos)
		{
			bool connected = _stateManager.IsConnected;
			bool running = _stateManager.IsRunning;
			// Blocking, ConfirmCommunication and Maintenance are bit flags tested inside the state
			// value, not whole-value comparisons.
			bool accessDenied = ((_stateManager.State & OperationalStatusValue.Blocking) > 0);
			bool inConfirmCom = ((_stateManager.State & OperationalStatusValue.ConfirmCommunication) > 0);
			bool directCommAllowed = ((_stateManager.State & OperationalStatusValue.Maintenance) > 0);
			bool allEnabled = _selectedComponents.All(c => c.Enabled);
			bool allReachable = _selectedComponents.All(c => c.Reachable);
			bool anyShutdown = _selectedComponents.Any(c => c.Shutdown);

			bool hasCentral = _selectedComponents.OfType<CentralComponent>().Any();
			bool isLight = Program.ActivationInfo.Edition == Program.ActivationInfo.Product.LightEdition;

			contextRemoveToolStripMenuItem.Visible = !hasCentral;
			contextRemoveToolStripMenuItem.Enabled = connected && !running && !hasCentral && !accessDenied;
			toolStripSeparatorContextRemove.Visible = !hasCentral;

			// Light editions show these items without consulting _availability.
			bool replaceAvailable = (!hasCentral && (isLight || _availability.IsControlAvailable(contextReplaceToolStripMenuItem)));
			contextReplaceToolStripMenuItem.Visible = replaceAvailable;
			contextReplaceToolStripMenuItem.Enabled = connected && !running && replaceAvailable && !accessDenied;

			_contextResetToolStripMenuItem.Enabled = connected && _selectedComponents.Any(c => c.Enabled) && !accessDenied;

			bool analyzerTarget = _selectedComponents.Any(c => c.CanBeAnalyzerTarget) &&
								(isLight || _availability.IsControlAvailable(contextAnalyzerToolStripMenuItem));
			contextAnalyzerToolStripMenuItem.Visible = analyzerTarget;
			contextAnalyzerToolStripMenuItem.Enabled = (connected && analyzerTarget && !inConfirmCom && _selectedComponents.All(c => c.CanBeAnalyzerTarget && c.Enabled) && !accessDenied && allEnabled);

			bool repeaterTarget = _selectedComponents.Any(c => c is Repeater) &&
								(isLight || _availability.IsControlAvailable(contextRepeaterSignalMeasurementToolStripMenuItem));
			contextRepeaterSignalMeasurementToolStripMenuItem.Visible = repeaterTarget;
			contextRepeaterSignalMeasurementToolStripMenuItem.Enabled = (connected && repeaterTarget && !inConfirmCom && _selectedComponents.All(c => c is Repeater) && !accessDenied && allEnabled);

			toolStripSeparatorContextAnalyzer.Visible = (analyzerTarget || repeaterTarget);

			if (_selectedComponents.All(c => c is SRD4000 || c is Sounder))
			{
				acusticToolStripMenuItem.Enabled = connected && !inConfirmCom && !accessDenied && allEnabled;
				acusticToolStripMenuItem.Visible = true;
			}
			else
			{
				acusticToolStripMenuItem.Enabled = false;
				acusticToolStripMenuItem.Visible = false;
			}

			if (_selectedComponents.All(c => c is SRD4000 || c is HFM || c is MCP))
			{
				optischToolStripMenuItem.Enabled = connected && !inConfirmCom && !accessDenied && allEnabled;
				optischToolStripMenuItem.Visible = true;

				testAlarmToolStripMenuItem.Enabled = connected && !inConfirmCom && !accessDenied && directCommAllowed && allEnabled;
				// The availability of the test alarm item is refreshed from the feature list each
				// time the menu opens, before its visibility is read.
				_availability.SetControlAvailability(testAlarmToolStripMenuItem, Program.GetFeatures().Contains("maintenance.testalarm"));

				testAlarmToolStripMenuItem.Visible = isLight || _availability.IsControlAvailable(testAlarmToolStripMenuItem);
			}
			else
			{
				optischToolStripMenuItem.Enabled = false;
				optischToolStripMenuItem.Visible = false;

				testAlarmToolStripMenuItem.Enabled = false;
				testAlarmToolStripMenuItem.Visible = false;
			}

			bool IOMSelected = false;
			if (_selectedComponents.All(c => c is IOModule))
			{
				IOMSelected = true;
				if (Program.IsAdminExt)
				{
					// Extended admin can open the IO module configuration without a connection or
					// any other condition.
					contextConfigIOMMenuItem.Enabled = IOMSelected;
				}
				else
				{
					contextConfigIOMMenuItem.Enabled = IOMSelected && connected && !inConfirmCom && !accessDenied && allEnabled;
				}
				contextConfigIOMMenuItem.Visible = IOMSelected;
			}
			else
			{
				contextConfigIOMMenuItem.Enabled = false;
				contextConfigIOMMenuItem.Visible = false;
			}

			bool inputModuleSelected = false;
			if (_selectedComponents.All(c => c is IModule))
			{
				inputModuleSelected = true;
				inputModuleScanToolStripMenuItem.Enabled = inputModuleSelected && connected && !inConfirmCom && !accessDenied && allEnabled;
				inputModuleScanToolStripMenuItem.Visible = inputModuleSelected;
			}
			else
			{
				inputModuleScanToolStripMenuItem.Enabled = false;
				inputModuleScanToolStripMenuItem.Visible = false;
			}

			contextCapacityEnergySourceToolStripMenuItem.Enabled = connected && !inConfirmCom && !accessDenied && allEnabled;
			contextSignalStrengthToolStripMenuItem.Enabled = connected && !inConfirmCom && !accessDenied && allEnabled;
			contextValuesToolStripMenuItem.Enabled = connected && !inConfirmCom && !accessDenied && allEnabled;

			bool bRepeatersOnly = connected && _selectedComponents.All(c => c is Repeater) && !inConfirmCom && !accessDenied && allEnabled;
			contextValuesFSC0ToolStripMenuItem.Enabled = bRepeatersOnly;

			// Visibility is only set for extended admin; otherwise the item keeps whatever
			// visibility it already had.
			if (Program.IsAdminExt)
			{
				contextValuesFSC0ToolStripMenuItem.Visible = bRepeatersOnly;
			}

			// A battery reset is offered to non-admins only when no selected component reports a
			// low battery; admins get it regardless. Restart, by contrast, needs admin and at
			// least one component with a low battery.
			bool batteryResetAllowed = _selectedComponents.All(c => c.CanResetBattery)
									&& (Program.IsAdmin || _selectedComponents.All(c => (c.ComponentStatus.Flags & ComponentStatus.ComponentStatusFlags.FaultBatteryLowAny) == 0));
			contextResetBatteryToolStripMenuItem.Visible = batteryResetAllowed;
			contextResetBatteryToolStripMenuItem.Enabled = connected && batteryResetAllowed && !inConfirmCom && !accessDenied && allEnabled;

			var restartAvailable = Program.IsAdmin && _selectedComponents.Any(c => (c.ComponentStatus.Flags & ComponentStatus.ComponentStatusFlags.FaultBatteryLowAny) != 0);

			this.restartToolStripMenuItem.Visible = restartAvailable;
			this.restartToolStripMenuItem.Enabled = restartAvailable && connected && !inConfirmCom && !accessDenied && allEnabled && allReachable && !anyShutdown;

			toolStripSeparatorContextResetBattery.Visible = batteryResetAllowed || restartAvailable;

			bool callAvailable = _selectedComponents.Any(c => c.CanBeCalled);
			contextCallToolStripMenuItem.Visible = callAvailable;
			contextCallToolStripMenuItem.Enabled = connected && callAvailable && !inConfirmCom && !accessDenied && allEnabled;
			toolStripSeparatorContextCall.Visible = (callAvailable || IOMSelected || inputModuleSelected);

			contextChangeStateToolStripMenuItem.Visible = false;
			contextBuzzerConfigurationToolStripMenuItem.Enabled = false;
			contextBuzzerConfigurationToolStripMenuItem.Visible = false;

			bool participantEnabledAvailable = _selectedComponents.All(c => !(c is CentralComponent));
			contextParticipantEnabledToolStripMenuItem.Visible = participantEnabledAvailable;
			contextParticipantEnabledToolStripMenuItem.Enabled = connected && participantEnabledAvailable && !running && !accessDenied;

			// For example, 2 of 3 selected components enabled gives Indeterminate, 3 of 3 gives
			// Checked and 0 gives Unchecked.
			int enabled = _selectedComponents.Count(c => c.Enabled);
			if (enabled <= 0)
			{
				contextParticipantEnabledToolStripMenuItem.CheckState = CheckState.Unchecked;
			}
			else if (enabled >= _selectedComponents.Count)
			{
				contextParticipantEnabledToolStripMenuItem.CheckState = CheckState.Checked;
			}
			else
			{
				contextParticipantEnabledToolStripMenuItem.CheckState = CheckState.Indeterminate;
			}

			toolStripSeparatorContextEnabled.Visible = participantEnabledAvailable;

			// These overrides run after the items were enabled above, so unreachable or shutdown
			// components disable them whatever was set earlier. Call stays enabled for shutdown
			// components.
			if (!allReachable)
			{
				this.contextCapacityEnergySourceToolStripMenuItem.Enabled = false;
				this.contextSignalStrengthToolStripMenuItem.Enabled = false;
				this.contextResetBatteryToolStripMenuItem.Enabled = false;
				this.contextCallToolStripMenuItem.Enabled = false;
				this.contextValuesToolStripMenuItem.Enabled = false;
				this.contextValuesFSC0ToolStripMenuItem.Enabled = false;
			}
			else if (anyShutdown) // no reading from shutdown components
			{
				this.contextCapacityEnergySourceToolStripMenuItem.Enabled = false;
				this.contextSignalStrengthToolStripMenuItem.Enabled = false;
				this.contextResetBatteryToolStripMenuItem.Enabled = false;
				this.contextValuesToolStripMenuItem.Enabled = false;
			}

			componentContextMenuStrip.Show(parent, pos);
		}

		private void ShowCentralContextMenu(Control parent, Point pos)
		{
			centralContextMenuStrip.Show(parent, pos);
		}

		private void channelGroupScanToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ChannelGroupScanForm form = new ChannelGroupScanForm(_stateManager);
			form.ShowDialog(this);
		}

		/// <summary>
		/// Returns false after an error box when DeviceHasAnyFaults(true) reports anything;
		/// otherwise returns true.
		/// </summary>
		private bool CheckForNoEvents()
		{
			if(this.DeviceHasAnyFaults(true))
			{
				MessageBox.Show(this, Strings.ErrorNeedsNoEvents, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true when func finished and false when a communication exception was handled.
		/// Exceptions outside the handled kinds are thrown on to the caller.
		/// </summary>
		private bool CatchCommunicationExceptions(CommunicationFunc func)
		{
			try
			{
				func();
				return true;
			}
			catch (Exception ex)
			{
				HandleCommunicationExcepion(ex);
				return false;
			}
		}

		/// <summary>
		/// Exceptions other than timeout, ack code, invalid operation, communication or IO are
		/// thrown again. The handled kinds are dealt with in this order: an IO error wrapping
		/// socket error code 10004 is ignored, anything after the comm thread has stopped is
		/// ignored, an invalid operation is treated as an unplugged device and disconnects, and any
		/// other handled exception has its message shown.
		/// </summary>
		private void HandleCommunicationExcepion(Exception ex)
		{
			if (!(ex is TimeoutException || ex is AckCodeException || ex is InvalidOperationException || ex is CommunicationException || ex is IOException))
			{
				Small.PreserveStackTrace(ex);
				throw ex;
			}

			IOException ioex = ex as IOException;

			if (ioex != null)
			{
				SocketException socketExc = ioex.InnerException as SocketException;

				if (socketExc != null)
				{
					if (socketExc.ErrorCode == 10004)
					{
						return;
					}
				}
			}

			if (_commThread.Stopped)
			{
				return;
			}

			if (ex is InvalidOperationException)
			{
				ShowMessageBox(Strings.ErrorDeviceUnplugged, _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				SetDisconnected();
				return;
			}

			string text = ex.Message;
			ShowMessageBox(text, _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}
}
