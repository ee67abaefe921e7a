/*
 * Backs the main window's connection handling: closing the form, connecting and disconnecting, the
 * help and debug windows, the state-driven enabling of menus and toolbar buttons, and removing
 * components chosen from the grid's context menu. State-manager events may arrive on other
 * threads, so each handler marshals back to the UI thread before it touches controls.
 * StateManagerStateChanged is the main path. It updates the status bar and LEDs, calls
 * UpdateConnectionUi and UpdateUi, and then compares the new state with _lastState to catch entry
 * into maintenance mode and the loss of the connection. Deletion runs a confirmation, optional
 * unassignment on the parent repeater, a radio-stack delete per component, and a CRC update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;


using QuaraTro.Connection.Data;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.Properties;
using QuaraTro.Utilities.Shared;

using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;

using Component = TELVENIA.Device.Component;

namespace TELVENIA.GUI.Forms
{
    public partial class MainForm : Form, IInvokeHandler
    {
        /// <summary>
        /// Handles form closing in order: confirm, disconnect, dispose the loggers, state manager
        /// and communication thread, show any demo notice, then save the project locally.
        /// </summary>
        private void MainFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // If TryExit returns false, the close is cancelled and nothing is disposed or saved.
            if (!TryExit())
            {
                e.Cancel = true;
                return;
            }

            // Disconnects before the state manager and communication thread are disposed, since
            // disconnecting may still need them.
            Disconnect();

            // Each disposed resource is set to null afterwards, so a second close or a late event
            // sees null instead of a disposed object.
            if (_debugDiskLogger != null)
            {
                _debugDiskLogger.Dispose();
                _debugDiskLogger = null;
            }

            if (_maintenanceDiskLogger != null)
            {
                _maintenanceDiskLogger.Dispose();
                _maintenanceDiskLogger = null;
            }

            if (_stateManager != null)
            {
                _stateManager.Dispose();
                _stateManager = null;
            }

            if (_commThread != null)
            {
                _commThread.Dispose();
                _commThread = null;
            }

            // An expired demo gets the expiry message; otherwise the message is formatted with the
            // remaining demo days.
            if (_showDemoNagDialogOnClose)
            {
                string msg;
                if (Program.ActivationInfo.Demo.IsDemoExpired())
                    msg = Strings.ErrorDemoExpired;
                else
                    msg = string.Format(Strings.DemoProgramEndNagMessageFormat, Program.ActivationInfo.Demo.DaysLeft);

                ShowMessageBox(msg, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // The local project copy is saved last, after every other shutdown step has run.
            Program.DataManager.SaveLocalOnly(Utilities.GetAppDataProjectFileName(_device));
        }

        private void ZonesListChanged(object sender, ListChangedEventArgs e)
        {
            // Any change to the zone list recomputes the zone column width from the data manager.
            UpdateZoneListWidth(Program.DataManager);
        }

        /// <summary>
        /// Opens the debug window only when a communication manager exists to debug.
        /// </summary>
        private void OpenDebugForm()
        {
            if (_stateManager == null || _stateManager.CommunicationManager == null)
                return;

            // ShowDialog runs on its own thread, which gives the debug window its own message
            // loop; the main form stays usable while it is open.
            ThreadStart del = delegate { new DebugForm(this, _stateManager, Program.DataManager).ShowDialog(); };
            Thread threadObj = new Thread(del) { Name = "Debug window" };
            threadObj.Start();
        }

        private void SetupToolStripMenuItemClick(object sender, EventArgs e)
        {
            // GetConnection returns null when the setup dialog yields no connection, and the
            // previous _connData is kept in that case.
            ConnectionData connTemp = _connSetup.GetConnection(this, false);
            if (connTemp != null)
                _connData = connTemp;
        }

        private void ConnectToolStripMenuItemClick(object sender, EventArgs e)
        {
            Connect();
        }

        private void DisconnectToolStripMenuItemClick(object sender, EventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// The toolbar button toggles: it disconnects when the Connected flag is set and connects
        /// otherwise. It does nothing before a state manager exists.
        /// </summary>
        private void ConnectToolStripButtonClick(object sender, EventArgs e)
        {
            if (_stateManager == null)
                return;

            if ((_stateManager.State & OperationalStatusValue.Connected) != 0)
                Disconnect();
            else
                Connect();
        }

        /// <summary>
        /// Tries each configured help file in list order and opens the first one that exists and
        /// opens without an exception.
        /// </summary>
        private void HelpToolStripMenuItemClick(object sender, EventArgs e)
        {
            bool helpShown = false;

            foreach (string helpFilename in _helpFilenames)
            {
                string helpPath = Application.StartupPath + "\\Help\\" + helpFilename;
                if (!File.Exists(helpPath))
                    continue;

                // A failure to open one file is swallowed, so the loop moves on to the next
                // candidate instead of stopping.
                try
                {
                    Help.ShowHelp(this, helpPath);
                    helpShown = true;
                    break;
                }
                catch
                {

                }
            }

            // The error message appears only when no candidate could be shown, including when the
            // list is empty.
            if (!helpShown)
                ShowMessageBox(Strings.HelpFileError, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Enables the connection controls from the requested or current state. It is called both
        /// at the start of a transition and after a state change.
        /// </summary>
        private void UpdateConnectionUi(OperationalStatusValue os)
        {
            bool connected = (os & OperationalStatusValue.Connected) != 0;
            // This is true only for the home product when the HomeEditionFeatures parameter is
            // false; in that case connecting is blocked.
            bool startTrafficPermitted = Program.ProductIsHome && !Program.DataManager.Device.Parameters.GetParameter<HomeEditionFeatures>().CastedValue;

            setupToolStripMenuItem.Enabled = !connected;
            // For example, on the home product with the feature parameter false and no connection,
            // both the menu item and the toolbar button are disabled. Once connected, the button
            // stays enabled so the user can disconnect.
            connectToolStripMenuItem.Enabled = !connected && !startTrafficPermitted;
            disconnectToolStripMenuItem.Enabled = connected;
            connectToolStripButton.Enabled = connected || !startTrafficPermitted;
            connectToolStripButton.Checked = connected;
        }

        /// <summary>
        /// Recomputes every state-dependent menu and toolbar item from the status flags. It then
        /// applies the feature list through _availability.
        /// </summary>
        private void UpdateUi(OperationalStatusValue os)
        {
            bool connected = (os & OperationalStatusValue.Connected) != 0;
            bool maintenanceModeEnabled = (os & OperationalStatusValue.Maintenance) != 0;
            bool stackRunning = (os & OperationalStatusValue.Running) != 0;
            // Communicating and SavingDailyJournal are read from the state manager's live State,
            // not from the os argument, so these two flags can differ from the state being
            // displayed.
            bool commActive = (_stateManager.State & OperationalStatusValue.Communicating) != 0;
            bool systemShutingDown = (os & OperationalStatusValue.Shutdown) != 0;
            bool savingDailyJournal = (_stateManager.State & OperationalStatusValue.SavingDailyJournal) != 0;

            // File menu
            newToolStripMenuItem.Enabled = !connected;
            newToolStripButton.Enabled = !connected;
            openToolStripMenuItem.Enabled = !connected;
            openToolStripButton.Enabled = !connected;

            // Start menu
            bool canRegister = connected && !maintenanceModeEnabled && !stackRunning && !commActive && !savingDailyJournal;
            // Registration needs a connection with no maintenance mode, no running stack, no
            // active communication and no journal save in progress.
            registerParticipantToolStripMenuItem.Enabled = canRegister;
            registerParticipantToolStripButton.Enabled = canRegister;
            systemTimeToolStripMenuItem.Enabled = connected;
            generalResetToolStripMenuItem.Enabled = connected && !stackRunning && !savingDailyJournal;
            zoneStatusToolStripButton.Enabled = connected && !savingDailyJournal;

            // Service menu
            radioNetworkToolStripMenuItem.Enabled = connected && !maintenanceModeEnabled && !savingDailyJournal;
            buildRNToolStripButton.Enabled = connected && !maintenanceModeEnabled && !savingDailyJournal;
            fullStartingOperationToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            repeaterStartingOperationToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            // These two start options also depend on NormAllowsStartingOperation; the
            // full-existing variant passes true and applies the stricter per-zone component
            // checks.
            startExistingToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal && NormAllowsStartingOperation(true);
            startRepeatersBuildComponentsToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal && NormAllowsStartingOperation(false);
            serviceMaintenanceModeEnabledToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            // The checked mark and the toolbar image both follow maintenance mode. The image shows
            // the opposite action, MaintenanceOff while maintenance is on.
            serviceMaintenanceModeEnabledToolStripMenuItem.Checked = maintenanceModeEnabled && !savingDailyJournal;
            maintenanceModeEnabledToolStripButton.Enabled = connected && !commActive && !savingDailyJournal;
            maintenanceModeEnabledToolStripButton.Image = maintenanceModeEnabled ? Properties.Resources.MaintenanceOff : Properties.Resources.MaintenanceOn;
            serviceBroadcastCheckToolStripMenuItem.Enabled = maintenanceModeEnabled && !commActive && !savingDailyJournal;
            getCapacityEnergySourceToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            getSignalStrengthToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            getSRDValuesToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            getFirmwareVersionsToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            getRepeaterSNToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            maintenancePeriodToolStripMenuItem.Enabled = connected && !savingDailyJournal;
            maintenanceJournalToolStripMenuItem.Enabled = connected;
            systemStabilityToolStripMenuItem.Enabled = connected && !savingDailyJournal;
            channelGroupScanToolStripMenuItem.Enabled = connected && !stackRunning && !savingDailyJournal;
            // These two items are updated only for the extended admin; for other users their
            // enabled state is left as it was.
            if (Program.IsAdminExt)
            {
                tsmiFormatSDCard.Enabled = connected && !commActive && !savingDailyJournal;
                resetBatteriesToolStripMenuItem.Enabled = connected && !commActive && !savingDailyJournal;
            }

            contextCentralResetToolStripMenuItem.Enabled = connected && !savingDailyJournal;
            resetCentralToolStripButton.Enabled = connected && !savingDailyJournal;

            // The entire form can be disabled
            Enabled = !systemShutingDown;

            // Feature availability is applied on every call, separately from the state-based
            // enabling, so a control can be enabled by state yet still marked unavailable.
            List<string> features = Program.GetFeatures();
            _availability.SetControlAvailability(alarmGroupsToolStripMenuItem, features.Contains("config.agroups"));
            _availability.SetControlAvailability(generalResetToolStripMenuItem, features.Contains("config.greset"));
            _availability.SetControlAvailability(sRDConfigurationToolStripMenuItem, features.Contains("config.srd"));
            _availability.SetControlAvailability(stopRadioTrafficToolStripMenuItem, features.Contains("radio.stoptraffic"));
            bool sopAdvanced = features.Contains("sop.advanced");
            _availability.SetControlAvailability(repeaterStartingOperationToolStripMenuItem, sopAdvanced);
            _availability.SetControlAvailability(startExistingToolStripMenuItem, sopAdvanced);
            _availability.SetControlAvailability(startRepeatersBuildComponentsToolStripMenuItem, sopAdvanced);
            bool maintenance = features.Contains("maintenance");
            _availability.SetControlAvailability(serviceMaintenanceModeEnabledToolStripMenuItem, maintenance);
            _availability.SetControlAvailability(maintenanceModeEnabledToolStripButton, maintenance);
            _availability.SetControlAvailability(serviceBroadcastCheckToolStripMenuItem, features.Contains("maintenance.commcheck"));
            _availability.SetControlAvailability(channelGroupScanToolStripMenuItem, features.Contains("service.cgscan"));
            _availability.SetControlAvailability(signalHistoryToolStripMenuItem, features.Contains("service.signalhistory"));
            _availability.SetControlAvailability(onlineUpdateToolStripMenuItem, features.Contains("help.webupdate"));
            // Context menu
            bool contextMeasurement = features.Contains("context.analyzer");
            _availability.SetControlAvailability(contextAnalyzerToolStripMenuItem, contextMeasurement);
            _availability.SetControlAvailability(contextRepeaterSignalMeasurementToolStripMenuItem, contextMeasurement);
            _availability.SetControlAvailability(contextReplaceToolStripMenuItem, features.Contains("context.replace"));
            // Print menu
            bool printParticipants = features.Contains("print.participants");
            bool printComplete = features.Contains("print.complete");
            _availability.SetControlAvailability(overviewToolStripMenuItem, printParticipants);
            // When complete printing is available, the overview item gives up its shortcut;
            // otherwise it gets _printShortcutKeys. Without participant printing, the shortcut is
            // left unchanged.
            if (printParticipants)
            {
                if (printComplete)
                    overviewToolStripMenuItem.ShortcutKeys = Keys.None;
                else
                    overviewToolStripMenuItem.ShortcutKeys = _printShortcutKeys;
            }
            _availability.SetControlAvailability(completeToolStripMenuItem, printComplete);
            _availability.SetControlAvailability(topologyToolStripMenuItem, features.Contains("print.topology"));
            _availability.SetControlAvailability(projectDataPrintToolStripMenuItem, features.Contains("print.projectdata"));
            _availability.SetControlAvailability(configurationPrintToolStripMenuItem, features.Contains("print.parameter"));
            _availability.SetControlAvailability(listOfParticipantsWithStatusToolStripMenuItem, features.Contains("print.participants.status"));
            _availability.SetControlAvailability(exportTopologyAsImageToolStripMenuItem, features.Contains("print.topology.image"));

            _availability.SetControlAvailability(operationJournalToolStripMenuItem, features.Contains("operationjournal"));
            // The operation journal item is always made visible and _hasOperationJournal is always
            // set, whatever the feature list holds.
            operationJournalToolStripMenuItem.Visible = true;
            _hasOperationJournal = true;
        }

        /// <summary>
        /// Decides whether a starting operation is allowed under the configured norm. Any norm
        /// other than EN54 allows it at once.
        /// </summary>
        private bool NormAllowsStartingOperation(bool fullexisting)
        {
            if (_device.Parameters.GetParameter<Norm>().CodeValue != Norm.NormCode.EN54)
                return true;

            // Under EN54, every reachable repeater whose parent is not the central must be in the
            // same zone as its parent; one mismatch forbids the operation.
            List<Repeater> repeaters = _device.Components.Repeaters.Where(r => r.Reachable).ToList();
            foreach (Repeater repeater in repeaters)
            {
                IParent parent = repeater.Parent;
                if (!(parent is CentralComponent) && parent.Zone != repeater.Zone)
                    return false;
            }

            // The full-existing check also applies per-zone limits to reachable ordinary
            // components. hcpCountDict counts HFM and MCP components, and hfmCountDict counts
            // every other ordinary component.
            if (fullexisting)
            {
                Dictionary<TELVENIA.Device.Zone, int> hfmCountDict = new Dictionary<TELVENIA.Device.Zone, int>();
                Dictionary<TELVENIA.Device.Zone, int> hcpCountDict = new Dictionary<TELVENIA.Device.Zone, int>();

                // Each reachable ordinary component must also share its parent's zone unless its
                // parent is the central.
                List<Component> ordinaryComponents = _device.Components.Ordinary.Where(o => o.Reachable).ToList();
                foreach (Component ordinaryComponent in ordinaryComponents)
                {
                    IParent parent = ordinaryComponent.Parent;
                    if (!(parent is CentralComponent) && parent.Zone != ordinaryComponent.Zone)
                        return false;

                    TELVENIA.Device.Zone zone = ordinaryComponent.Zone;
                    // A zone not seen yet starts with a count of zero.
                    if (!hfmCountDict.TryGetValue(zone, out var hfmCount)) hfmCount = 0;
                    if (!hcpCountDict.TryGetValue(zone, out var hcpCount)) hcpCount = 0;

                    // HFM and MCP components may not share a zone with other component types, and
                    // at most 10 fit in one zone. For example, an eleventh MCP in a zone returns
                    // false.
                    if (ordinaryComponent is HFM || ordinaryComponent is MCP)
                    {
                        if (hfmCount > 0)
                            return false;
                        if (hcpCount >= 10)
                            return false;
                        hcpCountDict[zone] = hcpCount + 1;
                    }
                    else
                    {
                        // Other components may not join a zone that already holds an HFM or MCP,
                        // and at most 32 fit in one zone.
                        if (hcpCount > 0)
                            return false;
                        if (hfmCount >= 32)
                            return false;
                        hfmCountDict[zone] = hfmCount + 1;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs when a control marked unavailable is clicked: it closes the item's open drop-down,
        /// then shows the shared unavailable message.
        /// </summary>
        private void _availability_OnUnavailableControlClick(object a_sender, object a_original_sender, EventArgs a_evArgs)
        {
            if (a_original_sender is ToolStripDropDownItem)
            {
                ToolStripDropDownItem item = (ToolStripDropDownItem)a_original_sender;
                item.DropDown.Close();
            }

            Utilities.ShowControlUnavailableMessage(this);
        }

        /// <summary>
        /// Marshals to the UI thread through BeginInvoke, then swaps the logo, refreshes the menus
        /// and type column width, and updates the help file name for the new product mode.
        /// </summary>
        private void Program_OnIsHomeChanged()
        {
            MethodInvoker del = null;
            if (InvokeRequired)
            {
                if (del == null)
                    del = delegate { Program_OnIsHomeChanged(); };

                BeginInvoke(del);
                return;
            }

            // The logo variant is chosen by Program.IsHome at call time.
            mainLogoProduct.Image = Program.IsHome ? _product.MainLogoHA : _product.MainLogo;
            UpdateUi(_stateManager.State);
            componentDataGridView.AutoResizeColumn(TypeCol.Index);
            UpdateProgramHelpFilename();
        }

        /// <summary>
        /// Shows status text from the state manager in the status bar, and in the connect wait form
        /// while it exists.
        /// </summary>
        private void StateManagerStatusTextChanged(string text)
        {
            MethodInvoker del = null;
            if (InvokeRequired)
            {
                if (del == null)
                    del = delegate { StateManagerStatusTextChanged(text); }; // Re-invoke this method

                BeginInvoke(del);
                return;
            }

            toolStripStatus.Text = text;
            if (mConnectWaitForm != null)
                mConnectWaitForm.SetMessage(text);
        }

        /// <summary>
        /// Called before a state transition, and uses a blocking Invoke because the caller waits
        /// for the bool result. This handler always returns true.
        /// </summary>
        private bool StateManagerStateTransitionStarted(OperationalStatusValue currentState, OperationalStatusValue destState)
        {
            if (InvokeRequired)
                return (bool)Invoke(new Func<bool>(() => { return StateManagerStateTransitionStarted(currentState, destState); }));

            // Only transitions toward a Connected state show the connecting text; other
            // transitions leave the status text unchanged.
            if ((destState & OperationalStatusValue.Connected) != 0)
                toolStripStatus.Text = Strings.StatusConnecting;

            // The connection controls reflect the destination state while the transition is still
            // running.
            UpdateConnectionUi(destState);

            return true;
        }

        /// <summary>
        /// Applies a new operational state to the UI and tracks transitions against _lastState.
        /// </summary>
        private void StateManagerStateChanged(OperationalStatusValue state)
        {
            MethodInvoker del = null;
            // This check runs on the calling thread before marshalling. States raised during a
            // connect are dropped entirely, not queued.
            if (_stateManager == null || _stateManager.IsConnecting)
                return; // Don't do anything as a connect is in process

            if (InvokeRequired)
            {
                if (del == null)
                    del = delegate { StateManagerStateChanged(state); }; // Re-invoke this method

                BeginInvoke(del);
                return;
            }

            toolStripStatus.Text = state.GetStatusText();

            // While connected, the LED shows the run state. A red LED means connected but not
            // running.
            if ((state & OperationalStatusValue.Connected) != 0)
            {
                if ((state & OperationalStatusValue.Running) != 0)
                {
                    // Counter counts down during start-up. For example, 3 shows the 0 percent LED,
                    // 2 shows 33, 1 shows 66 and 0 shows green. Any other value falls to the
                    // default and shows the 0 percent LED.
                    switch (_stateManager.Counter)
                    {
                        default:
                        case 3: sysStatToolStripButton.Image = Properties.Resources.LedStartRunning0; break;
                        case 2: sysStatToolStripButton.Image = Properties.Resources.LedStartRunning33; break;
                        case 1: sysStatToolStripButton.Image = Properties.Resources.LedStartRunning66; break;
                        case 0: sysStatToolStripButton.Image = Properties.Resources.LedGreen; break;
                    }
                }
                else
                    sysStatToolStripButton.Image = Properties.Resources.LedRed;

                // The debug log filename includes the date only while the day-switch flag is set.
                _debugDiskLogger.IncludeDateInFilename = (state & OperationalStatusValue.DaySwitchActive) != 0;
            }
            else
            {
                // When disconnected, the stack info is hidden and the LED turns yellow.
                toolStripIOMStackInfo.Visible = false;
                sysStatToolStripButton.Image = Properties.Resources.LedYellow;
            }

            // Logging starts only on the transition into maintenance, and only if the maintenance
            // logger is not already enabled, so repeated maintenance states do not reconfigure it.
            if ((state & OperationalStatusValue.Maintenance) != 0 && (_lastState & OperationalStatusValue.Maintenance) == 0 && !_maintenanceDiskLogger.LogEnabled)
            {
                // With no file set, the log goes next to the project file, for example project.telvenia
                // becomes project.maintenance.log.
                if (_maintenanceDiskLogger.LogFileName == null)
                    _maintenanceDiskLogger.LogFileName = Path.ChangeExtension(Program.DataManager.FileName, "maintenance.log");

                // A file name set earlier is kept; only a missing one is derived from the project
                // file.
                _maintenanceDiskLogger.LogEnabled = true;
            }

            // Both control updates run on every accepted state change, after the LED and logger
            // handling.
            UpdateConnectionUi(state);
            UpdateUi(state);

            // Only the change from connected to disconnected closes the stream and resets the
            // central's status and RTC battery flag.
            if ((_lastState & OperationalStatusValue.Connected) != 0 && (state & OperationalStatusValue.Connected) == 0)
            {
                CloseStream();
                _device.CentralComponent.CentralStatus = new TELVENIA.Device.Types.CentralStatus(0);
                _device.CentralComponent.RTCBatteryFailed = false;
            }

            // _lastState must be updated after the transition checks above, which compare against
            // the previous value.
            _lastState = state;

            // Every disconnected state marks the device as disconnected, not only the first one.
            if ((state & OperationalStatusValue.Connected) == 0)
                _device.SetDisconnected();
        }

        /// <summary>
        /// Counter changes re-run the full state update only while running, which moves the
        /// start-up LED through its steps.
        /// </summary>
        private void _stateManager_CounterChanged(byte counter)
        {
            if ((_stateManager.State & OperationalStatusValue.Running) != 0)
                StateManagerStateChanged(_stateManager.State);
        }

        /// <summary>
        /// On a right click over a grid row, fixes the selection, builds _selectedComponents and
        /// _selectedCentral from it, and opens the matching context menu.
        /// </summary>
        private void ComponentDataGridViewMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;

            QuaraTro.Controls.DataGridView dataGridView = sender as QuaraTro.Controls.DataGridView;
            if (dataGridView == null)
                return;

            System.Windows.Forms.DataGridView.HitTestInfo info = dataGridView.HitTest(e.X, e.Y);
            // Clicks on the column header or below the last row have a negative row index and are
            // ignored.
            if (info.RowIndex < 0)
                return;

            // Only row headers and cells open a menu; hits on other grid areas are ignored.
            if (info.Type != DataGridViewHitTestType.RowHeader && info.Type != DataGridViewHitTestType.Cell)
                return;

            DataGridViewRow selectedRow = dataGridView.Rows[info.RowIndex];
            // A right click inside an existing multi-row selection keeps that selection. Otherwise
            // the selection is replaced by the clicked row alone.
            if (dataGridView.SelectedRows.Count <= 1 || !dataGridView.SelectedRows.Contains(selectedRow))
            {
                dataGridView.ClearSelection(); // this should also clear the selected components list
                selectedRow.Selected = true; // add the selected row to the list of currently selected components, will be reset next time the user selects a row
            }

            // Rows whose bound item is not a DisplayComponent are skipped, and each remaining item
            // is mapped to its underlying component.
            List<DisplayComponent> allSelectedComponents = dataGridView.SelectedRows.Cast<DataGridViewRow>().Select(row => row.DataBoundItem).OfType<DisplayComponent>().ToList();
            _selectedComponents = allSelectedComponents.Select(dc => dc.OriginalComponent).ToList();
            _selectedCentral = _selectedComponents.OfType<CentralComponent>().FirstOrDefault();
            // Validation runs on the active control before the menu appears.
            Validate();

            // If the selection contains any central component, the central menu is shown instead
            // of the component menu.
            if (_selectedCentral == null)
                ShowComponentContextMenu(dataGridView, new Point(e.X, e.Y));
            else
                ShowCentralContextMenu(dataGridView, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Deletes the selected components after confirmation. Components under a repeater may
        /// first be unassigned in that parent, then each component is deleted through the radio
        /// stack.
        /// </summary>
        private void ContextRemoveToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Collect and show the components to be removed in a multi-line string
            string sComponentsToRemove = string.Join(",\n", _selectedComponents.Select(c => c.FullName).ToArray());
            // The confirmation lists each selected component's full name on its own line.
            string text = string.Format(Strings.DeleteConfirm, sComponentsToRemove);
            DialogResult result = TextDisplayForm.ShowTextDisplay(this, _product.FullName, text, MessageBoxButtons.YesNo, Icon);
            if (result != DialogResult.Yes)
                return;

            // safelyDeleted becomes false whenever the device may be left inconsistent, which
            // later raises the starting-operation flag.
            List<Component> failedToDelete = new List<Component>();
            bool safelyDeleted = true;

            bool deleteInParent = false;
            // These are reachable, non-parent components whose parent is not the central parent,
            // so they are assigned on a repeater.
            List<Component> componentsOnRepeaters = _selectedComponents.Where(c => c.Reachable && !c.IsParent && c.Parent != Device.CentralParent).ToList();
            // The extra prompt uses the parent's name for a single component, or a list of display
            // ids for several.
            if (componentsOnRepeaters.Count > 0)
            {
                DialogResult dr = DialogResult.Cancel;
                if (componentsOnRepeaters.Count == 1)
                {
                    Component c = componentsOnRepeaters[0];
                    dr = this.ShowMessageBox(string.Format(Strings.DeleteInParentConfirmFormat, c.FullName, c.Parent.FullName), _product.FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                }
                else
                {
                    dr = this.ShowMessageBox(string.Format(Strings.DeleteInParentConfirmMultipleFormat, string.Join(", ", componentsOnRepeaters.Select(c => c.DisplayId))), _product.FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                }

                // Yes unassigns them on their parents as well. Cancel drops only these components
                // from the deletion and still deletes the rest. No deletes them without
                // unassigning and marks the result unsafe.
                if (dr == DialogResult.Yes)
                    deleteInParent = true;
                else if (dr == DialogResult.Cancel)
                    _selectedComponents.RemoveAll(c => componentsOnRepeaters.Contains(c));
                else
                    safelyDeleted = false;
            }

            // The finally block clears _selectedComponents on every path, including the early
            // return when communication fails.
            try
            {
                // Get the delete confimation from the radio stack
                foreach (Component component in _selectedComponents)
                {
                    // Same repeater condition as above, checked again per component because only
                    // those still selected reach this loop.
                    if (deleteInParent && component.Reachable && !component.IsParent && component.Parent != Device.CentralParent)
                    {
                        PassiveWaitForm deleteInParentThreadWaitForm = new PassiveWaitForm(string.Format(Strings.DeleteInParentWaitMsgFormat, component.FullName, component.Parent.FullName), Strings.DeleteInParentDlgTitle) { Icon = QuaraTro.Product.Global.Get().Icon };
                        bool deleteInParentThreadFinished = false;

                        // Unassignment runs on a background thread while the UI thread shows a
                        // modal wait form. Failure prompts on the wait form's thread until it
                        // succeeds or the user stops retrying.
                        Thread deleteInParentThread = new Thread(() =>
                        {
                            bool succeeded = false;
                            bool abandonned = false;
                            while (!succeeded && !abandonned)
                            {
                                succeeded = CommunicationHelper.UnassignParticipantInParent(_commManager, component);

                                if (!succeeded)
                                {
                                    DialogResult dr = DialogResult.Abort;
                                    // Invoke blocks the worker until the Retry/Cancel answer is
                                    // known. Any answer other than Retry abandons the attempt and
                                    // marks the deletion unsafe.
                                    deleteInParentThreadWaitForm.Invoke(new MethodInvoker(() => { dr = MessageBox.Show(deleteInParentThreadWaitForm, string.Format(Strings.DeleteInParentFailedFormat, component.FullName, component.Parent.FullName), Strings.DeleteInParentDlgTitle, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error); }));
                                    if (dr != DialogResult.Retry)
                                    {
                                        safelyDeleted = false;
                                        abandonned = true;
                                    }
                                }
                            }

                            // Closing the wait form through Invoke ends the ShowDialog call below,
                            // so the loop can move on to the next component.
                            Invoke(new MethodInvoker(() => { deleteInParentThreadWaitForm.Finished(true); }));
                            deleteInParentThreadFinished = true;
                        }) { Name = "Delete in Parent Thread", IsBackground = true };

                        deleteInParentThread.Start();
                        // The dialog is skipped if the thread has already finished, since no one
                        // would close it after that.
                        if (deleteInParentThread.IsAlive && !deleteInParentThreadFinished)
                            deleteInParentThreadWaitForm.ShowDialog(Owner);
                    }

                    // CLB-51: If deleting a parent, clear all components placed in this subnet
                    if (component.IsParent)
                    {
                        // Deleting a parent always counts as unsafe, and all of its direct and
                        // nested children lose their parent assignment.
                        safelyDeleted = false;

                        IParent parent = component as IParent;
                        if (parent != null)
                            ClearChildAssignment(parent);
                    }
                    // Additional actions for a IOM
                    else if (component is IOModule)
                    {
                        // Release ressources on IOM
                        IOModule iom = (IOModule)component;
                        // For an IO module, a release command is sent for the module itself and
                        // then one for each module config's stack index, before the component
                        // delete.
                        IOMConfigData command = new IOMConfigData(true, iom.Id, null);
                        _commManager.Send(command);

                        for (int i = 0; i < iom.AllModuleConfigs.Count; i++)
                        {
                            command = new IOMConfigData(true, iom.Id, iom.AllModuleConfigs[i].StackIndex, null);
                            _stateManager.CommunicationManager.Send(command);
                        }
                    }

                    DeleteComponent retDeleteComponent = null;
                    // If the delete exchange throws a communication error, the method returns at
                    // once. The remaining components, the CRC update and the warnings are all
                    // skipped.
                    if (!CatchCommunicationExceptions(() => retDeleteComponent = _commManager.SendAndReceive<DeleteComponent>(new DeleteComponent(component.Id))))
                        return;

                    // The component leaves the local model only when the stack reports success;
                    // failures are collected and listed afterwards.
                    if (retDeleteComponent.FieldSuccess)
                    {
                        Program.DataManager.Device.Components.Remove(component);
                    }
                    else
                    {
                        // We failed to delete the component on the RS
                        failedToDelete.Add(component);
                    }
                }
            }
            finally
            {
                // Clear the remove components
                _selectedComponents.Clear();
            }

            // Any unsafe path marks the device as needing a new starting operation.
            if (!safelyDeleted)
                _device.DeviceNeedsStartingOperation = true;

            // The CRC is recomputed after the deletions, whether or not all of them succeeded.
            _device.UpdateCRC();

            if (failedToDelete.Count > 0)
            {
                string slistOfFailed = string.Join(",\n", failedToDelete.Select(c => c.FullName).ToArray());
                text = string.Format(Strings.DeleteFailed, slistOfFailed);
                MessageBox.Show(this, text, _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // This general deletion warning is shown every time the loop completes, even if
            // nothing was deleted.
            MessageBox.Show(this, Strings.DeleteWarning, _product.FullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Recursively clears the parent of every descendant of the given parent, depth first; a
        /// null parent does nothing.
        /// </summary>
        private void ClearChildAssignment(IParent a_parent)
        {
            if (a_parent == null)
                return;

            IEnumerable<Component> children = Device.Components.GetChildren(a_parent);
            foreach (Component c in children)
            {
                // Each child is detached before its own children are visited, so a child that is
                // itself a parent clears its whole subtree.
                c.Parent = null;
                if (c is IParent)
                    ClearChildAssignment((IParent)c);
            }
        }
    }
}
