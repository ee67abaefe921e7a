/*
 * Sets up the main window when it loads and handles its menus. On load it picks connection data,
 * builds the communication manager and the state manager that wraps it, adds grid columns and
 * toolbar items, attaches the device data, and may open a project file. Events from the
 * communication side can arrive off the UI thread, so each handler first re-posts itself to the
 * form's thread. Menu handlers open dialogs that share `Program.DataManager` and `_stateManager`.
 * Activation and `TryExit` share the `_restartAfterActivation` and `_tryExitDone` flags, which
 * decide whether the window closes for a restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using QuaraTro.Activation;
using QuaraTro.Connection.Data;
using QuaraTro.Controls;
using QuaraTro.Login;
using QuaraTro.OEM;
using QuaraTro.Properties;
using TELVENIA.Data;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using TELVENIA.GUI.States.Manager;
using TELVENIA.Device;
using QuaraTro.Utilities;
using QuaraTro.Connection;
using QuaraTro.Product;
using QuaraTro.Utilities.Shared;

namespace TELVENIA.GUI.Forms
{
	public partial class MainForm : System.Windows.Forms.Form, IInvokeHandler
	{
		#region Constructor, form closing and load

		/// <summary>
		/// The order of steps matters here. The communication manager must exist before the state
		/// manager, which takes it. Grid columns and `AutoGenerateColumns` must be set before
		/// `Device` is assigned. A project file is opened only at the end, once the whole UI is
		/// wired. If `GetAutoConnection` returns null, the user is asked to choose a connection
		/// instead.
		/// </summary>
		private void MainFormLoad(object sender, EventArgs e)
		{
			UpdateProgramHelpFilename();

			/*
			 * Try to load last used connection data. If everything works out, _connData will
			 * contain a proper connection data object and it can be used for establishing a
			 * connection to the device.
			 */

			_connData = _connSetup.GetAutoConnection() ??
						_connSetup.ChooseConnection(this);

			// initialize connection
			_commThread = new CommunicationThread();
			// The retry handler is given this form, which implements `IInvokeHandler`, so it can
			// reach the UI thread.
			_commManager = new CommunicationManager(_commThread, 1000, new RetryHandlerLimitedInteractive(5, this));
			_commManager.FrameReceived += new CommunicationManager.FrameHandler(_commManager_FrameReceived);
			_commManager.LogAckCodeReceived += _commManager_LogAckCodeReceived;

			// initialize state manager
			_stateManager = new StateManagerCentral(_commManager, this, this);
			_stateManager.StateChanged += this.StateManagerStateChanged;
			_stateManager.StateTransitionStarted += this.StateManagerStateTransitionStarted;
			_stateManager.StatusTextChanged += this.StateManagerStatusTextChanged;
			_stateManager.CounterChanged += this._stateManager_CounterChanged;
			// `GetPIN` and `ShowMessageBox` are handed to the state manager as delegates. Both
			// marshal themselves onto the UI thread, so the state manager may call them from any
			// thread.
			_stateManager.GetPIN = GetPIN;
			_stateManager.mShowMessageBox = ShowMessageBox;
			// A reconnect request from the state manager simply runs `Connect` again.
			_stateManager.Reconnect += new StateManagerCentral.ReconnectEventHandler(_stateManager_Reconnect);

			// insert a bar
			this.componentContextMenuStrip.Items.Insert(0, new ToolStripSeparator());

			// initialize reset to default menu item
			_contextResetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			_contextResetToolStripMenuItem.Name = "contextResetToolStripMenuItem";
			_contextResetToolStripMenuItem.Text = Strings.ContextResetToolStripMenuItemName;
			_contextResetToolStripMenuItem.Click += new System.EventHandler(ContextResetToolStripMenuItemClick);
			// This item is inserted at index 0 after the separator, so it comes first and the
			// separator sits between it and the designer's items.
			this.componentContextMenuStrip.Items.Insert(0, _contextResetToolStripMenuItem);

			// The debug console button is added only for admins.
			if(Program.IsAdmin)
			{
				ToolStripButton debugToolStripButton = new ToolStripButton();
				debugToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
				debugToolStripButton.Image = TELVENIA.GUI.Properties.Resources.Debug;
				debugToolStripButton.Text = Strings.debugConsoleToolstripButtonText;
				debugToolStripButton.ToolTipText = Strings.debugConsoleToolstripButtonToolTip;
				debugToolStripButton.Click += (s2, e2) => { OpenDebugForm(); };
				this.mainToolStrip.Items.Add(debugToolStripButton);
			}

			// The UI starts in the disconnected state, because no connection exists yet at this
			// point.
			UpdateConnectionUi(OperationalStatusValue.Disconnected);
			UpdateUi(OperationalStatusValue.Disconnected);

			this.Icon = _product.Icon;
			this.mainLogoOEM.Image = _product.OEM.Logo;

			this.componentDataGridView.DropdownCellValidating += new QuaraTro.Controls.DataGridView.DropdownCellValidatingEventHandler(componentDataGridView_DropdownCellValidating);
			_parentCol = new DataGridViewComboBoxColumn();
			_parentCol.DataPropertyName = "Parent";
			_parentCol.DataSource = Program.DataManager.Device.AllParents;
			_parentCol.Name = "ParentCol";
			_parentCol.HeaderText = Strings.ParentColHeaderText;
			_parentCol.SortMode = DataGridViewColumnSortMode.Automatic;
			_parentCol.DefaultCellStyle.NullValue = Strings.ParentUnassigned; // set null replacement text for all columns at once
			_parentCol.DefaultCellStyle.DataSourceNullValue = null;

			// Inserting at `ZoneCol`'s current index places the parent column directly before the
			// zone column. Non-admins see it as plain read-only text with no dropdown.
			this.componentDataGridView.Columns.Insert(this.componentDataGridView.Columns.IndexOf(this.ZoneCol), _parentCol);
			if (!Program.IsAdmin)
			{
				_parentCol.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
				_parentCol.ReadOnly = true;
			}

			_physIdCol = new DataGridViewTextBoxColumn();
			_physIdCol.DataPropertyName = "PhysicalId";
			_physIdCol.Name = "PhysicalId";
			_physIdCol.HeaderText = Strings.PhysicalIDColumnHeader;
			_physIdCol.ToolTipText = Strings.PhysicalIDColumnToolTip;
			_physIdCol.ReadOnly = true;
			this.componentDataGridView.Columns.Add(_physIdCol);

			_softwareVersionCol = new DataGridViewTextBoxColumn();
			_softwareVersionCol.DataPropertyName = "SoftwareVersion";
			_softwareVersionCol.Name = "SoftwareVersion";
			_softwareVersionCol.HeaderText = Strings.SoftwareVersionColumnHeader;
			_softwareVersionCol.ToolTipText = Strings.SoftwareVersionColumnToolTip;
			_softwareVersionCol.ReadOnly = true;
			this.componentDataGridView.Columns.Add(_softwareVersionCol);

			this.componentDataGridView.DataError += ComponentDataGridViewDataError;
			this.componentDataGridView.AutoGenerateColumns = false; // important: i do this BEFORE setting the reference (which i do at the end of this function)
			this.componentDataGridView.VirtualMode = true;
			this.componentTreeView.TreeViewNodeSorter = new TreeViewComponentSorter();

			// Initialize data object
			this.Device = Program.DataManager.Device;
			// Update ui
			UpdateZoneIcon();
			// These refreshes bring zone icons, column widths, battery columns, the
			// starting-operation state and the title or file info into line with the device just
			// assigned.
			UpdateZoneListWidth(Program.DataManager);
			UpdateBatteryColumnsVisibility();
			UpdateNeedsStartingOperation();
			UpdateFileInfo(Program.DataManager);

			// Make sure event is only notified once
			this._connSetup.Load -= new EventHandler(this.SplashScreenCloser);
			// Both the connection dialog's `Load` and this form's `Load` are unhooked from the
			// splash screen closer, so it cannot fire a second time.
			this.Load -= new EventHandler(this.SplashScreenCloser);

			// Configure debug log
			_debugDiskLogger = new DebugDiskLogger(Program.DataManager, _commManager);
			_debugDiskLogger.LogEnabled = true;
			// The debug log is switched on now and turns itself back on whenever the log filename
			// changes.
			_debugDiskLogger.AutoReenableLogOnFilenameUpdate = true;

			_maintenanceDiskLogger = new MaintenanceDiskLogger(Program.DataManager);

			saveToolStripMenuItem.Click += new EventHandler(saveToolStripMenuItem_Click);
			saveToolStripMenuItem.DropDownItems.Clear();
			saveToolStripDropDownButton.Click += new EventHandler(saveToolStripMenuItem_Click);
			saveToolStripDropDownButton.DropDownItems.Clear();
			// The menu item and the toolbar dropdown both go to the same save handler. With their
			// dropdown lists cleared and the arrow hidden, they act as plain save buttons.
			saveToolStripDropDownButton.ShowDropDownArrow = false;

			LoginStore.SetDefaultFormProperties(this, QuaraTro.Product.Global.Get().Icon);

			this.componentDataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(componentDataGridView_RowsAdded);

			// A file from the command line wins if it exists. Otherwise the first MRU entry is
			// opened, but only when auto-open is enabled and the list is not empty.
			if (!string.IsNullOrEmpty(commandLineFilename) && File.Exists(commandLineFilename))
			{
                this.OpenProjectFile(commandLineFilename);
			}
			else if (TELVENIA.GUI.Properties.Settings.Default.AutoOpenLastUsedFile && (_mruList.Count > 0))
			{
                this.OpenProjectFile(_mruList.First());
			}

			Program.OnIsHomeChanged += new Program.IsHomeChangedHandler(Program_OnIsHomeChanged);
			// The handler is subscribed first and then called once, so the current home state is
			// applied straight away and not only on the next change.
			Program_OnIsHomeChanged();
		}

		void _stateManager_Reconnect()
		{
			Connect();
		}

		#endregion

		/// <summary>
		/// `BeginInvoke` re-posts the call to the UI thread without blocking the communication
		/// thread. The code acts only while a state manager exists and every bit of `Connected` is
		/// set in its flag state. Only the `Disconnected` code leads to a disconnect and an error
		/// box.
		/// </summary>
		void _commManager_LogAckCodeReceived(TELVENIA.Device.Connection.AckCode code)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MethodInvoker(() => _commManager_LogAckCodeReceived(code)));
				return;
			}

			if (_stateManager == null) return; // we are probably yet to connect

			if ((_stateManager.State & OperationalStatusValue.Connected) != OperationalStatusValue.Connected) return;

			// Only Disconnected is treated as a lost device; every other ack
			// code is ignored here.
			if (!(code == AckCode.Disconnected)) return; // not an ack code that indicates a lost device

			// `MessageBox.Show` runs a modal loop that can process other queued `BeginInvoke`
			// calls. This flag makes those calls return at once until the user closes the box,
			// where the flag is cleared.
			if (processing_commManager_LogAckCodeReceived) return; // we must have receved a bunch of messages which all indicate the same problem => prevent showing of multiple popups and stuff.

			processing_commManager_LogAckCodeReceived = true;

			Disconnect(true);

			MessageBox.Show(Strings.ErrorDeviceNotConnected,
				QuaraTro.Product.Global.Get().FullName,
				MessageBoxButtons.OK, MessageBoxIcon.Error);

			processing_commManager_LogAckCodeReceived = false;
		}

		/// <summary>
		/// Frames are handled on the UI thread. A `DebugString` frame with the `PopUpPC` bit set
		/// shows its text in a box with no owner window. `IOMStack` frames switch the status-strip
		/// indicator. Any exception in this handling is caught and dropped, so it does not reach
		/// the caller.
		/// </summary>
		private void _commManager_FrameReceived(Frame frame)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new MethodInvoker(() => _commManager_FrameReceived(frame)));
					return;
				}

				if(frame is DebugString)
				{
					var debugString = frame as DebugString;
					if((debugString.FieldFlags & DebugString.FlagsEnum.PopUpPC) > 0)
					{
						MessageBox.Show(null, debugString.FieldDebugString, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}

				if(frame is IOMStack)
				{
					var stackInfo = (frame as IOMStack);
					// The indicator is shown for the seven listed values and hidden for any other.
					// So it always reflects the most recent `IOMStack` frame received.
					switch(stackInfo.FieldInfo)
					{
						case TELVENIA.Device.Connection.Commands.IOMStack.IOMStackInfo.Overflow:
						case TELVENIA.Device.Connection.Commands.IOMStack.IOMStackInfo.SenduartOverflow:
						case TELVENIA.Device.Connection.Commands.IOMStack.IOMStackInfo.BuchhalterOverflow:
						case TELVENIA.Device.Connection.Commands.IOMStack.IOMStackInfo.IOMisaboutovetakeKMinusMain:
						case TELVENIA.Device.Connection.Commands.IOMStack.IOMStackInfo.BetaReceived:
						case TELVENIA.Device.Connection.Commands.IOMStack.IOMStackInfo.BetaSend:
						case TELVENIA.Device.Connection.Commands.IOMStack.IOMStackInfo.BuffEmptyWhenSend:
							this.toolStripIOMStackInfo.Visible = true;
							break;
						default:
							this.toolStripIOMStackInfo.Visible = false;
							break;
					}
				}
			} 
			catch(Exception) { }
		}

		#region Connection handling

		#endregion Connection handling

		#region Helper methods

		/// <summary>
		/// Off the UI thread, it reruns itself through a synchronous `Invoke`. A lambda cannot
		/// capture an `out` parameter, so the value is passed out through the local `invokePin`.
		/// `Cancel` yields false with pin 0. Any other dialog result counts as entered and returns
		/// `PINEntry.PIN`.
		/// </summary>
		public bool GetPIN(uint serialNumber, out uint pin)
		{
			if (this.InvokeRequired)
			{
				uint invokePin = 0;
				var res = (bool)this.Invoke(new Func<bool>(() => { return GetPIN(serialNumber, out invokePin); }));
				pin = invokePin;
				return res;
			}

			var pinForm = new PINEntry(serialNumber);
			if (pinForm.ShowDialog(this) == DialogResult.Cancel)
			{
				pin = 0;
				return false;
			}

			pin = pinForm.PIN;
			return true;
		}

		/// <summary>
		/// The synchronous `Invoke` lets a caller on another thread wait for the button the user
		/// chose. The box is owned by this form.
		/// </summary>
		public System.Windows.Forms.DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if (this.InvokeRequired)
			{
				return (System.Windows.Forms.DialogResult)this.Invoke(new Func<System.Windows.Forms.DialogResult>(() => { return ShowMessageBox(text, caption, buttons, icon); }));
			}

			return System.Windows.Forms.MessageBox.Show(this, text, caption, buttons, icon);
		}


		#endregion Helper methods

		#region data grid view and data manager handlers

		/// <summary>
		/// With a handler attached, the grid no longer shows its default error dialog. Each data
		/// error is only written to the console.
		/// </summary>
		private void ComponentDataGridViewDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			Console.WriteLine("Component data grid view throws a fit: {0} - {1}", e.Exception.GetType(), e.Exception.Message);
		}

		/// <summary>
		/// Runs on the UI thread through a synchronous `Invoke` and ignores senders that are not a
		/// `Manager`. Nested properties arrive as "Device.X" names. A filename change is added to
		/// the MRU list only when `FileNameSet` is true. `UpdateUi` runs after every change,
		/// including property names the switch does not list.
		/// </summary>
		private void DataManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(() => DataManagerPropertyChanged(sender, e)));
				return;
			}

			var manager = sender as TELVENIA.Data.Manager;

			if (manager == null)
				return;

			switch (e.PropertyName)
			{
				case "Device":
					this.Device = manager.Device;
					break;
				case "Device.AllZones":
					UpdateZoneListWidth(manager);
					break;
				case "Device.PhysicalZones":
				case "Device.SounderLineStatus":
					UpdateZoneIcon();
					break;
				case "Device.NeedsStartingOperation":
					UpdateNeedsStartingOperation();
					break;
				case "FileName":
				case "FileNameSet":
					if(manager.FileNameSet)
						AddMRU(manager.FileName);
					UpdateFileInfo(manager);
					break;
				case "IsDirty":
					UpdateFileInfo(manager);
					break;
			}

			if (_stateManager != null)
				UpdateUi(_stateManager.State);
		}
		#endregion

		private void InfoToolStripMenuItemClick(object sender, EventArgs e)
		{
			var infoBox = new AboutBox();
			infoBox.ShowDialog(this);
		}

		private void ExitToolStripMenuItemClick(object sender, EventArgs e)
		{
			Close();
		}
		
		private void SystemStabilityToolStripMenuItemClick(object sender, EventArgs e)
		{
			var xy = new SystemStatsForm(this._commManager);
			xy.Show();
		}

		/// <summary>
		/// The dialog normally starts from `Program.ActivationInfo`. While a demo is active, it
		/// uses the registry info for the current version instead, but only when that info exists
		/// and its keys match.
		/// </summary>
		private void ProductActivationToolStripMenuItemClick(object sender, EventArgs e)
		{
			Information currentInfo = Program.ActivationInfo;
			if(Program.ActivationInfo.Demo != null && Program.ActivationInfo.Demo.Active)
			{
				var infoTry = Information.FromRegistry(Program.ActivationVersionCurrent);
				if (infoTry != null && infoTry.KeysMatch)
					currentInfo = infoTry;
			}
			var af = new ActivationForm(currentInfo, Program.ActivationVersionCurrent);
			af.ActivationDone += new ActivationForm.ActivationDoneHandler(af_ActivationDone);
			af.ShowDialog(this);
			af.Dispose();
			// The main window closes for the restart only now: Mono ignores a Close while the
			// activation dialog's modal loop runs (the main window is disabled then).
			if (_restartAfterActivation)
				this.Close();
		}

		/// <summary>
		/// `Owner` is switched to the activation dialog for the whole handler and restored in
		/// `finally`, even if `TryExit` or `Process.Start` throws. If the data manager refuses to
		/// exit, the activation is cancelled. Otherwise a new instance of the executable is
		/// started. The flag set here makes the caller close this window once the dialog returns.
		/// </summary>
		void af_ActivationDone(ActivationForm sender, Information info, ActivationForm.ActivationDoneEventArgs args)
		{
			var existing = Program.DataManager.Owner;
			try
			{
				Program.DataManager.Owner = sender;
				if (!this.TryExit())
				{
					args.Cancel = true;
				}
				else
				{
					this._showDemoNagDialogOnClose = false;
					MessageBox.Show(sender, string.Format(Strings.ActivationChangedProgramWillRestart, QuaraTro.Product.Global.Get().FullName), QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					Process.Start(Application.ExecutablePath);
					_restartAfterActivation = true;
				}
			}
			finally
			{
				Program.DataManager.Owner = existing;
			}
		}

		/// <summary>
		/// A noise measurement runs first, but only when the current signal point has no noise
		/// value for the central component. The channels used are the first min(measure count, 2)
		/// of the channel group. For example, a count of 3 gives 2 channels and a progress range of
		/// 0 to 10 (2 × 5). The results go into a new store item seeded from the current point,
		/// which then becomes current. After that the register dialog is shown, and the device CRC
		/// is recomputed once it closes.
		/// </summary>
		private void RegisterPointToolStripMenuItemClick(object sender, EventArgs e)
		{
			var CurrentPoint = this._device.SignalStore.Current;

			if (CurrentPoint.GetNoise(this._device.CentralComponent) == null)
			{
				var chs = this._device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels.Take(Math.Min((int)this._device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelMeasureCount>().CastedValue, 2)).ToList();
				var signalStrengthSampleCount = (byte)this._device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.SignalStrengthSampleCount>().CastedValue;
				const int maxMeasurementsPerChannel = 5;

				var tmpHandler = new TELVENIA.Device.Connection.RetryHandlerNever();
				var signals = _device.SignalStore.AddItem(TELVENIA.Device.Strings.RegisterNoiseMeasure, _device);
				signals.CopyValuesFrom(CurrentPoint);

				ProgressForm pf = new ProgressForm(
						(pr) =>
						{
							pr.ProgressInit(0, chs.Count*maxMeasurementsPerChannel);
							MeasureNoise(_device.CentralComponent, chs, signalStrengthSampleCount, maxMeasurementsPerChannel, signals, pr);
							pr.ProgressFinished(true);
						})
					{ Icon = QuaraTro.Product.Global.Get().Icon };
				pf.ShowDialog(this);
				_device.SignalStore.RefreshCurrent(signals);
			}
			{
				RegisterForm rform = new RegisterForm(_stateManager, Program.DataManager);
				rform.ComponentRegistered += new RegisterForm.ComponentRegisteredHandler(reg_ComponentRegistered);
				rform.ShowDialog(this);
				_device.UpdateCRC();
			}
		}

		/// <summary>
		/// Resetting the component list's bindings makes bound views reread it after a new
		/// component is registered.
		/// </summary>
		void reg_ComponentRegistered(TELVENIA.Device.Component comp)
		{
			this.Device.Components.ResetBindings();
		}

		/// <summary>
		/// Alarm groups are offered only under the EN54 norm. The norm parameter is looked up by
		/// its type's full name. For any other norm a stop message naming the norm appears and
		/// nothing opens.
		/// </summary>
		private void AlarmGroupsToolStripMenuItemClick(object sender, EventArgs e)
		{
			var ps = Program.DataManager.Device.Parameters;
			var norm = (Norm)ps[typeof(Norm).FullName];
			if (norm.CodeValue != Norm.NormCode.EN54)
			{
				// currently unsupported in other norm
				var msg = string.Format(Strings.ErrorNoAlarmGroupsNorm, norm.CodeName);
				MessageBox.Show(this, msg, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			var gform = new AlarmGroupForm(Program.DataManager, _stateManager);
			gform.ShowDialog(this);
		}

		private void VirtualZonesToolStripMenuItemClick(object sender, EventArgs e)
		{
			var zform = new VirtualZoneForm(Program.DataManager.Device);
			zform.ShowDialog(this);
		}


		private void SystemTimeToolStripMenuItemClick(object sender, EventArgs e)
		{
			var tform = new SystemTimeForm(_stateManager);
			tform.ShowDialog(this);
		}

		private void ParametersToolStripMenuItemClick(object sender, EventArgs e)
		{
			var pform = new ParameterForm(Program.DataManager, _stateManager);
			pform.FormClosed += new FormClosedEventHandler(pf_FormClosed);
			pform.ShowDialog(this);
		}

		/// <summary>
		/// Once the parameter dialog closes, the grid is repainted and its row colors are applied
		/// again.
		/// </summary>
		void pf_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.componentDataGridView.Refresh();
			UpdateComponentRowColor();
		}

		private void EventLogToolStripMenuItemClick(object sender, EventArgs e)
		{
			var el = new EventLogForm(Program.DataManager.Device);
			el.Show(this);
		}

		private void ProjectDataToolStripMenuItemClick(object sender, EventArgs e)
		{
			var pr = new ProjectDataForm(Program.DataManager.Device);
			// The project data form is centered on this window before it is shown modelessly.
			CenterChildForm(pr);
			pr.Show(this);
		}

		private void MaintenanceIntervalToolStripMenuItemClick(object sender, EventArgs e)
		{
			var mr = new MaintenanceIntervalForm(Program.DataManager.Device, _stateManager);
			CenterChildForm(mr);
			mr.Show(this);
		}

		/// <summary>
		/// Builds a mailto URI from the OEM support address and the product name. `Process.Start`
		/// passes it to the system's default mail handler.
		/// </summary>
		private void SendReportToolStripMenuItemClick(object sender, EventArgs e)
		{
			var report = string.Format("mailto:{0}?Subject=Support {1}", QuaraTro.Product.Global.Get().OEM.SupportEmail, QuaraTro.Product.Global.Get().FullName);
			Process.Start(report);
		}

		/// <summary>
		/// Detector buzzer setup is, like alarm groups, limited to the EN54 norm.
		/// </summary>
		private void SigDevToolStripMenuItemClick(object sender, EventArgs e)
		{
			var ps = Program.DataManager.Device.Parameters;
			var norm = (Norm)ps[typeof(Norm).FullName];
			if (norm.CodeValue != Norm.NormCode.EN54)
			{
				// currently unsupported in other norm
				var msg = string.Format(Strings.ErrorNoDetectorBuzzersNorm, norm.CodeName);
				MessageBox.Show(this, msg, QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			var cform = new SensorBuzzerConfigForm(_stateManager, Program.DataManager);
			cform.ShowDialog(this);
		}

		/// <summary>
		/// Starts an empty project. The journal is disabled and the maintenance log turned off, and
		/// the device is marked as not home. The dirty flag is cleared after `New`, so a fresh
		/// project does not count as unsaved. This relies on `_stateManager`, which is set during
		/// load.
		/// </summary>
		private void NewToolStripMenuItemClick(object sender, EventArgs e)
		{
			Program.DataManager.New();
			this.operationJournalToolStripMenuItem.Enabled = false;  // disable until we can prove we are home.
			DisableMaintenanceLog();
			Program.UpdateDeviceIsHome(false);
			Program.DataManager.SetDirty(false);
			UpdateConnectionUi(_stateManager.State);

		}

		/// <summary>
		/// Once `OnExit` has agreed, the result is stored, so later calls return true without
		/// asking the data manager again. A refusal is not stored, so the next call asks once more.
		/// </summary>
		private bool TryExit()
		{
			if (_tryExitDone)
				return true;

			if (!Program.DataManager.OnExit())
				return false;

			_tryExitDone = true;
			return true;
		}
	}
}
