/*
 * Handles the main window's File, context, service and help menus and part of the component grid.
 * Saving and opening run through Program.DataManager, and the sync scope is chosen from the
 * _stateManager.State flags and the Control key. The recent-files list in _mruList is loaded by
 * LoadMRU and reordered by AddMRU or emptied by ClearMRU, and both write it back through SaveMRU.
 * Zone and parent dropdown edits in the grid are accepted or reverted depending on connection and
 * monitoring state. ContextConfigIOMMenuItemClick_openCount counts open IOM dialogs so that their
 * config sync runs when the count falls to zero. Long-running work such as the update check,
 * download and device queries runs inside modal ProgressForm or CommandWaitForm dialogs.
 */
using System;
using TELVENIA.Device;
using System.Windows.Forms;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Components;
using System.Diagnostics;
using TELVENIA.Device.Connection;
using System.Collections.Generic;
using TELVENIA.Device.Types;
using System.Linq;
using QuaraTro.Controls;
using TELVENIA.GUI.States.Manager;
using TELVENIA.GUI.Properties;
using QuaraTro.Product;
using System.IO;
using QuaraTro.Utilities;
using System.Xml.Serialization;
using System.Net;
using QuaraTro.ProductUpdate;
using QuaraTro.Utilities.Shared;
using CS = TELVENIA.Device.Connection.Commands.SetComponentValueV2;
using A = TELVENIA.Device.Connection.Commands;

namespace TELVENIA.GUI.Forms
{
    public partial class MainForm : Form, IInvokeHandler
    {
        #region File Menu items

        /// <summary>
        /// Returns the result of DataManager.Save or SaveAs, chosen by saveAs. The flags tell that
        /// call what to sync from the device. Example: connected, not blocking, not in maintenance,
        /// Control held, non-admin gives ComponentExtraData | Components | Parameters.
        /// </summary>
        bool saveToDisk(bool saveAs)
        {
            try
            {
                Base.SyncDataFlags syncFlags;
                // While the central is blocking (a sensor call transmission is running), only the
                // components are synced, and the save returns here without reaching the checks
                // below that could reset the flags to None.
                if ((_stateManager.State & A.OperationalStatusValue.Blocking) == A.OperationalStatusValue.Blocking)
                {
                    syncFlags = Base.SyncDataFlags.Components;
                    return saveAs ? Program.DataManager.SaveAs(this, syncFlags) : Program.DataManager.Save(this, syncFlags);
                }
                
                // Holding Control while saving widens the sync to the parameters, and to the
                // admin-only parameters for admins.
                bool doAdd = (ModifierKeys & Keys.Control) > 0;
                // This is the scope used when Control is not held.
                syncFlags = Base.SyncDataFlags.ComponentExtraData | Base.SyncDataFlags.Components;
                if (doAdd)
                {
                    // Components is already set above, so in effect this adds the parameters.
                    syncFlags |= Base.SyncDataFlags.Components | Base.SyncDataFlags.Parameters;
                    // Admin-only parameters are added only when Control is held, never on a plain
                    // save.
                    if (Program.IsAdmin)
                    {
                        syncFlags |= Base.SyncDataFlags.ParametersAdminOnly;
                    }
                }
                // If the device is not connected, or maintenance mode is on, nothing is synced from
                // the device and only the file is written. This overrides the Control-key choice
                // above.
                if ((_stateManager.State & A.OperationalStatusValue.Connected) == 0
                    || ((_stateManager.State & A.OperationalStatusValue.Maintenance) != 0))
                {
                    syncFlags = Base.SyncDataFlags.None;
                }
                return saveAs ? Program.DataManager.SaveAs(this, syncFlags) : Program.DataManager.Save(this, syncFlags);
            }
            finally
            {
                // This finally block runs after both returns, including the early Blocking one. It
                // also runs when saving throws, and the exception still propagates because there
                // is no catch. A connected device therefore always gets the file send, whatever
                // the save result.
                if ((_stateManager.State & A.OperationalStatusValue.Connected) > 0) { Program.DataManager.SendFileToDevice(this, this.Text, false); }
            }
        }

        void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A null name makes OpenProjectFile use the parameterless DataManager.Open and then
            // read the chosen name from DataManager.FileName.
            OpenProjectFile(null);
        }

        void quickSupportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string starterName = "QuaraTroViewerQSAD.exe";
            // The path is built from the running executable's directory, not the current working
            // directory, so the launch works wherever the process was started from.
            string topDir = Path.GetDirectoryName(Application.ExecutablePath);
            string filename = Path.Combine(topDir, starterName);
            Process.Start(filename);
        }

        void sRDConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Modal dialog that works on the shared state manager and data manager.
            var dlg = new SRDConfigForm(_stateManager, Program.DataManager);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// open the context menu when a column header is clicked with the right mouse button.
        /// </summary>
        void componentDataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The clicked column is kept in _rightClickedColumn because the menu item
                // handlers, such as fixToolStripMenuItem_Click, run later and need to know which
                // column the menu was opened for.
                _rightClickedColumn = componentDataGridView.Columns[e.ColumnIndex];
                // The check mark shows the column's current frozen state, so clicking the item
                // toggles from what the user sees.
                fixToolStripMenuItem.Checked = _rightClickedColumn.Frozen;
                exportAscsvToolStripMenuItem.Visible = _rightClickedColumn == NumCol || _rightClickedColumn == NameCol; //show this item only when one of these two columns are clicked with the right mouse

                // Cursor.Position is in screen coordinates, and PointToClient converts it to grid
                // coordinates because Show positions the menu relative to the grid.
                columnHeaderMenuStrip.Show(componentDataGridView, componentDataGridView.PointToClient(Cursor.Position));
            }
        }

        /// <summary>
        /// fix/unfix column when the fix item in the context menu is clicked. 
        /// </summary>
        void fixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Relies on the header right-click having set _rightClickedColumn; that click is the
            // only place shown that opens this menu.
            _rightClickedColumn.Frozen = !_rightClickedColumn.Frozen;
        }

        #region recently opened files

        /// <summary>
        /// Menu states are recomputed every time the File menu opens, so they follow connection and
        /// device changes without extra bookkeeping.
        /// </summary>
        void fileToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
        {
            // The journal item is enabled only when the device's SerialNumber parameter is
            // non-zero and _hasOperationJournal is set.
            operationJournalToolStripMenuItem.Enabled = _device.Parameters.GetParameter<SerialNumber>().CastedValue != 0 && _hasOperationJournal;
            
            // In the Light edition these items keep whatever visibility they already have; in
            // other editions _availability decides each one.
            if (Program.ActivationInfo.Edition != Program.ActivationInfo.Product.LightEdition)
            {
                operationJournalToolStripMenuItem.Visible = _availability.IsControlAvailable(operationJournalToolStripMenuItem);
                overviewToolStripMenuItem.Visible = _availability.IsControlAvailable(overviewToolStripMenuItem);
                completeToolStripMenuItem.Visible = _availability.IsControlAvailable(completeToolStripMenuItem);
                topologyToolStripMenuItem.Visible = _availability.IsControlAvailable(topologyToolStripMenuItem);
                projectDataPrintToolStripMenuItem.Visible = _availability.IsControlAvailable(projectDataPrintToolStripMenuItem);
                configurationPrintToolStripMenuItem.Visible = _availability.IsControlAvailable(configurationPrintToolStripMenuItem);
                listOfParticipantsWithStatusToolStripMenuItem.Visible = _availability.IsControlAvailable(listOfParticipantsWithStatusToolStripMenuItem);
                exportTopologyAsImageToolStripMenuItem.Visible = _availability.IsControlAvailable(exportTopologyAsImageToolStripMenuItem);
            }

            // Recent files are disabled while connected and when the list is empty.
            if (_mruList.Count() == 0 || (_stateManager.State & A.OperationalStatusValue.Connected) > 0)
            {
                lastOpenedToolStripMenuItem.Enabled = false;
            }
            else
            {
                lastOpenedToolStripMenuItem.Enabled = true;

                // A ToolStripMenuItem opens a drop-down only when it has drop-down items. The
                // empty placeholder makes the submenu openable, and
                // lastOpenedToolStripMenuItem_DropDownOpening replaces it with the real entries.
                if (lastOpenedToolStripMenuItem.DropDownItems.Count == 0) 
                { 
                    lastOpenedToolStripMenuItem.DropDownItems.Add(new ToolStripMenuItem());
                }
            }
        }

        void lastOpenedToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // The submenu is rebuilt from _mruList on every opening, numbered from 1. For example,
            // the third entry reads "3 " followed by its path.
            lastOpenedToolStripMenuItem.DropDownItems.Clear();
            int i = 1;
            foreach (string mru in _mruList)
            {
                ToolStripMenuItem m = new ToolStripMenuItem(String.Format("{0} {1}", i++, mru));
                // Each path is checked with CheckFileExistsWithTimeout and a timeout argument of
                // 500. Missing files stay in the list but are shown disabled rather than removed.
                if (Utilities.CheckFileExistsWithTimeout(mru, 500))
                {
                    // Since C# 5 a foreach variable is fresh for each iteration, so each lambda
                    // captures and opens its own path.
                    m.Click += (s, e2) => { OpenProjectFile(mru); };
                }
                else
                {
                    m.Enabled = false;
                }
                lastOpenedToolStripMenuItem.DropDownItems.Add(m);
            }
            // The clear entry is always added last, after the numbered files.
            var clearMenu = new ToolStripMenuItem(Strings.MRUClear);
            clearMenu.Click += delegate { ClearMRU(); };
            lastOpenedToolStripMenuItem.DropDownItems.Add(clearMenu);
        }

        /// <summary>
        /// initialize the list of recently opened files.
        /// </summary>
        private void LoadMRU()
        {
            try
            {
                // The settings string is first read with the project's Serialization format.
                _mruList = Serialization.Deserialize<List<string>>(Settings.Default.MRU);
            }
            catch (Exception)
            {
                // fallback to .net XML deserialization
                try
                {
                    // The XmlSerializer fallback is tried only for a non-empty string. If it also
                    // fails, _mruList keeps its prior value, which the null check below replaces
                    // with an empty list.
                    if (Settings.Default.MRU.Length > 0)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(List<String>));
                        StringReader reader = new StringReader(Settings.Default.MRU);
                        _mruList = (List<String>)serializer.Deserialize(reader);
                    }
                }
                catch { }
            }

            // Guarantees a non-null list, because menu code and AddMRU call Count, Contains and
            // Insert on it unchecked.
            if (_mruList == null)
            {
                _mruList = new List<string>();
            }
        }

        /// <summary>
        /// save the list of recently opened files.
        /// </summary>
        private void SaveMRU()
        {
            // Always written with Serialization.SerializeToString, so LoadMRU's XmlSerializer
            // branch is reached only for strings that Serialization.Deserialize cannot read.
            Settings.Default.MRU = Serialization.SerializeToString(_mruList);
            Settings.Default.Save();
        }

        /// <summary>
        /// add a new project file to the list.
        /// </summary>
        private void AddMRU(string file)
        {
            // Paths that do not exist are ignored and the settings are not rewritten.
            if (!File.Exists(file))
            {
                return;
            }

            // The newest file goes to index 0. A file already in the list is moved to the front
            // instead of added again, so AddMRU never creates a duplicate.
            if (!_mruList.Contains(file))
            {
                _mruList.Insert(0, file);
            }
            else
            {
                int index = _mruList.IndexOf(file);
                _mruList.RemoveAt(index);
                _mruList.Insert(0, file);
            }
            // Caps the list at 10 by dropping from the end. Example: with 10 entries, adding a new
            // file makes 11, and the oldest, now at index 10, is removed.
            while (_mruList.Count() > 10)
            {
                _mruList.RemoveAt(10);
            }
            SaveMRU();
        }

        private void ClearMRU()
        {
            // Clearing is persisted at once, so the list stays empty after a restart.
            _mruList.Clear();
            SaveMRU();
        }

        #endregion

        /// <summary>
        /// Returns true only when DataManager reports a successful open. On any exception it shows
        /// an error naming the file and returns false. When Open() itself throws, filename is still
        /// the value passed in, possibly null, in that message.
        /// </summary>
        private bool OpenProjectFile(string filename)
        {
            try
            {
                bool result = false;

                if (String.IsNullOrEmpty(filename))
                {
                    result = Program.DataManager.Open();
                    filename = Program.DataManager.FileName;
                }
                else
                {
                    result = Program.DataManager.Open(filename);
                }

                if (result)
                {
                    // After a successful open, this and the next three steps refresh the
                    // device-home flag, the connection UI and the journal item, then disable the
                    // maintenance log.
                    Program.UpdateDeviceIsHome(true);
                    UpdateConnectionUi(_stateManager.State);
                    // Here only _hasOperationJournal decides; the File menu opening handler also
                    // requires a non-zero serial number and overrides this when it next opens.
                    operationJournalToolStripMenuItem.Enabled = _hasOperationJournal;
                    DisableMaintenanceLog();
                }

                return result;
            }
            catch
            {
                ShowMessageBox(String.Format(Strings.ErrorOpeningProjectFileFormat, filename, QuaraTro.Product.Global.Get().FullName), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            return false;
        }

        #endregion

        #region Zone definition items

        void componentDataGridView_Sorted(object sender, EventArgs e)
        {
            // Sorting reorders rows, so row colors are reapplied after every sort.
            UpdateComponentRowColor();
        }

        /// <summary>
        /// Highlight the sounder cell of an alarm defect when a monitoring component of the same alarm groups signals it.
        /// </summary>
        void componentDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only data rows count, because header cells have RowIndex -1, and only in the sounder
            // column, and only while the device is not in maintenance.
            if (e.RowIndex >= 0 && e.ColumnIndex == SounderCol.Index && !_device.State.HasFlag(A.OperationalStatusValue.Maintenance))
            {
                DataGridViewCell cell = componentDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                if (cell.Value is Component.AlarmIndicationStatusEnum)
                {
                    Component.AlarmIndicationStatusEnum alarm = (Component.AlarmIndicationStatusEnum)cell.Value;
                    // Colors an AlarmDefect cell of an enabled component with AlarmColor when any
                    // ordinary component whose status flags intersect the mask shares at least one
                    // central alarm group with the row's alarm groups.
                    if (alarm == Component.AlarmIndicationStatusEnum.AlarmDefect)
                    {
                        bool isAcknowledged = false;
                        DisplayComponent row_comp = cell.OwningRow.DataBoundItem as DisplayComponent;
                        if (row_comp != null && row_comp.OriginalComponent.Enabled)
                        {
                            // The mask is the AcousticSignalFilter parameter value keeping only
                            // the bits that are set in 0xF3.
                            ComponentStatus.ComponentStatusFlags actsMask =
                                (ComponentStatus.ComponentStatusFlags)((uint)_device.Parameters.GetParameter<AcousticSignalFilter>().CastedValue & 0xF3);
                            AGroups row_ags = row_comp.OriginalComponent.AlarmGroups;
                            // This list is rebuilt on every paint of a qualifying cell, so the
                            // color follows the current component status without extra state.
                            List<Component> actMonitoringElements = new List<Component>(
                                _device.Components.Ordinary.Where(c => c.ComponentStatus != null && 
                                                                   (c.ComponentStatus.Flags & actsMask) != 0));
                            foreach (Component monitor in actMonitoringElements)
                            {
                                // Any common bit is enough. Example: if row_ags and
                                // AlarmGroupsCentral share one group, the AND is non-zero and the
                                // search stops at this monitor.
                                if ((monitor.AlarmGroupsCentral & row_ags) > 0)
                                {
                                    isAcknowledged = true;
                                    break;
                                }
                            }

                            if (isAcknowledged)
                            {
                                e.CellStyle.BackColor = AlarmColor;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region AutoOpenLastSavedFile

        private void automaticallyOpenLastUsedFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies the item's current Checked state into the settings and saves at once.
            Settings.Default.AutoOpenLastUsedFile = automaticallyOpenLastUsedFileToolStripMenuItem.Checked;
            Settings.Default.Save();
        }

        #endregion

        #region ?/Info


        /// <summary>
        /// Works in two phases, a check and then a download, each run inside a modal ProgressForm.
        /// Their result codes are mapped to one message box at the end, except where a branch
        /// returns early.
        /// </summary>
        void onlineUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IProduct product = QuaraTro.Product.Global.Get();

            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
            // All four parts of the executable's file version form the version that the server's
            // data is compared with.
            Version currentVersion = new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
            // The download goes to a fixed subfolder of the temp directory, and the appended
            // separator makes the value a directory path.
            string downloadDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "assw54update") + System.IO.Path.DirectorySeparatorChar;
            UpdateManager um = new UpdateManager(product.UpdateInfoProductName);

            UpdateManager.UpdateCheckResult ur = UpdateManager.UpdateCheckResult.Undefined;
            // Gives newVersion a value before the progress form runs the check that overwrites it.
            Version newVersion = currentVersion;
            ProgressForm pf = new ProgressForm((pr) =>
            {
                ur = um.CheckForUpdate(product.UpdateURL, product.UpdateInfoFilename, currentVersion, out newVersion, pr);
            })
            {
                Icon = QuaraTro.Product.Global.Get().Icon
            };
            // ServicePointManager's callback is process-wide, so it is attached only while the
            // dialog runs and detached right after. Meanwhile it applies to every HTTPS request in
            // the process.
            ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
            pf.ShowDialog(this);
            ServicePointManager.ServerCertificateValidationCallback -= ValidateServerCertificate;

            string msg = string.Empty;
            MessageBoxIcon icon = MessageBoxIcon.None;
            switch (ur)
            {
                case UpdateManager.UpdateCheckResult.InvalidUpdateInfo:
                    msg = Strings.ProductUpdateCorruptData;
                    icon = MessageBoxIcon.Error;
                    break;
                case UpdateManager.UpdateCheckResult.NoNewVersion:
                    msg = Strings.ProductUpdateNoNewVersion;
                    icon = MessageBoxIcon.Information;
                    break;
                case UpdateManager.UpdateCheckResult.ServerUnreachable:
                    msg = Strings.ProductUpdateConnectionFail;
                    icon = MessageBoxIcon.Error;
                    break;
                case UpdateManager.UpdateCheckResult.NewVersionAvailable:
                    // Answering anything but Yes returns without a further message.
                    DialogResult dr = ShowMessageBox(String.Format(Strings.ProductUpdateNewVersionConfirmDownloadFormat, newVersion.ToString(4), currentVersion.ToString(4), product.FullName), Strings.ProductUpdateCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr != DialogResult.Yes)
                    {
                        return;
                    }
                    UpdateManager.UpdateDownloadResult udr = UpdateManager.UpdateDownloadResult.Undefined;
                    string updateFilename = String.Empty;
                    ProgressForm pf2 = new ProgressForm((pr) =>
                    {
                        udr = um.DownloadUpdate(product.UpdateURL, downloadDir, out updateFilename, pr);
                    })
                    {
                        Icon = QuaraTro.Product.Global.Get().Icon
                    };
                    ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
                    pf2.ShowDialog(this);
                    ServicePointManager.ServerCertificateValidationCallback -= ValidateServerCertificate;

                    switch (udr)
                    {
                        case UpdateManager.UpdateDownloadResult.CorruptUpdateFile:
                            msg = Strings.ProductUpdateCorruptData;
                            icon = MessageBoxIcon.Error;
                            break;
                        case UpdateManager.UpdateDownloadResult.ServerUnreachable:
                        case UpdateManager.UpdateDownloadResult.UpdateDownloadFailed:
                            msg = Strings.ProductUpdateConnectionFail;
                            icon = MessageBoxIcon.Error;
                            break;
                        case UpdateManager.UpdateDownloadResult.StoringDataFailed:
                            msg = Strings.ProductUpdateStorageFail;
                            icon = MessageBoxIcon.Error;
                            break;
                        case UpdateManager.UpdateDownloadResult.UpdateSuccessfullyDownloaded:
                            // Yes tries to exit: if TryExit succeeds, the app disconnects, starts
                            // the downloaded file and closes. No, Cancel or a refused exit falls
                            // through to showing the file in Explorer.
                            DialogResult dr2 = ShowMessageBox(String.Format(Strings.ProductUpdateNewVersionFormat, newVersion.ToString(4), product.FullName), Strings.ProductUpdateCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                            if (dr2 == DialogResult.Yes)
                            {
                                if (TryExit()) //just try closing the app
                                {
                                    Disconnect();
                                    Process.Start(updateFilename);
                                    Close();
                                    return;
                                }
                            }
                            // The "/select," argument makes Explorer open the folder with the
                            // downloaded file highlighted; this path returns without the final
                            // message box.
                            Process.Start("explorer.exe", String.Format("/select,\"{0}\"", updateFilename));
                            return;
                        case UpdateManager.UpdateDownloadResult.CheckRequired:
                            msg = Strings.ProductUpdateCheckRequiredFail;
                            icon = MessageBoxIcon.Error;
                            break;
                        case UpdateManager.UpdateDownloadResult.Undefined:
                        default:
                            msg = Strings.ProductUpdateDownloadUnknownFail;
                            icon = MessageBoxIcon.Error;
                            break;
                    }
                    break;
                case UpdateManager.UpdateCheckResult.Undefined:
                default:
                    msg = Strings.ProductUpdateUnknownFail;
                    icon = MessageBoxIcon.Error;
                    break;
            }
            // Shows the one message box for every outcome that did not return earlier.
            ShowMessageBox(msg, Strings.ProductUpdateCaption, MessageBoxButtons.OK, icon);
        }

        private bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a server certificate only when SslPolicyErrors reports no error at all.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
        #endregion

        #region DataGridView

        /// <summary>
        /// validation for the zone cell value changes
        /// </summary>
        void componentDataGridView_DropdownCellValidating(object sender, QuaraTro.Controls.DataGridView.DropdownCellValidatingEventArgs e)
        {
            // Parent column edits have their own rule set and are handled there.
            if (e.Cell.OwningColumn == _parentCol)
            {
                componentDataGridView_DropdownCellValidating_parentCol(sender, e);
                return;
            }

            if (e.Cell.ColumnIndex != ZoneCol.Index)
            {
                return;
            }

            QuaraTro.Controls.DataGridView dgv = sender as QuaraTro.Controls.DataGridView;
            // With no active editing control, nothing below is reverted.
            IDataGridViewEditingControl dgve = dgv.EditingControl as IDataGridViewEditingControl;
            DataGridViewRow row = dgv.Rows[e.Cell.RowIndex];

            DisplayComponent dc = row.DataBoundItem as DisplayComponent;
            Component comp = dc.OriginalComponent;

            // A null state manager accepts the edit. While connected, the edit is accepted if
            // monitoring is not running or StopMonitoring returns true. When not connected an
            // error is shown, and in that case and when stopping is not accepted the editor is
            // reset to the component's current zone and the edit cancelled.
            if (dgve != null)
            {
                if (_stateManager != null)
                {
                    if (!_stateManager.IsConnected)
                    {
                        MessageBox.Show(Strings.ErrorOnlyApplyWhenConnected, QuaraTro.Product.Global.Get().FullName,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (!_stateManager.IsRunning ||
                             Utilities.StopMonitoring(this, Strings.ConfirmNeedsToStopMonitoring, this.Text, _stateManager, this.Device))
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                // Restores the displayed zone name before cancelling, so the cell does not keep
                // showing the rejected choice.
                dgve.EditingControlFormattedValue = comp.Zone.FullName;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Rejects picking as parent the edited component itself or any of its descendants. It
        /// finds the component whose FullName matches the edited value, walks up its Parent chain
        /// and, on reaching the edited component, restores comp.Parent and cancels.
        /// </summary>
        void componentDataGridView_DropdownCellValidating_parentCol(object sender, QuaraTro.Controls.DataGridView.DropdownCellValidatingEventArgs e)
        {
            if (e.Cell.OwningColumn != _parentCol)
            {
                return;
            }

            QuaraTro.Controls.DataGridView dgv = sender as QuaraTro.Controls.DataGridView;
            IDataGridViewEditingControl dgve = dgv.EditingControl as IDataGridViewEditingControl;
            DataGridViewRow row = dgv.Rows[e.Cell.RowIndex];

            DisplayComponent dc = row.DataBoundItem as DisplayComponent;
            Component comp = dc.OriginalComponent;

            if (dgve != null)
            {
                // No error context flags are passed; only the editor's current formatted value is
                // needed.
                DataGridViewDataErrorContexts dataGridViewDataErrorContexts = 0;
                object val = dgve.GetEditingControlFormattedValue(dataGridViewDataErrorContexts);

                IParent parent = comp as IParent;
                // Components that are not IParent have no hierarchy to protect, so the edit is
                // accepted.
                if (parent == null) { return; }

                IParent candChild = null;
                foreach (Component c in _device.Components)
                {
                    // A string is compared with an object here, so only a string value with the
                    // same text matches, and the first match wins.
                    if (c.FullName.Equals(val))
                    {
                        candChild = c as IParent;
                        break;
                    }
                }

                if (candChild != null)
                {
                    // The loop starts at the candidate itself, so choosing the component as its
                    // own parent is caught on the first step.
                    for (IParent p = candChild; p != null; p = p.Parent)
                    {
                        if (p == parent)
                        { // its a child...
                            dgve.EditingControlFormattedValue = comp.Parent;
                            e.Cancel = true;
                            break;
                        }
                    }
                }
            }
        }

        void componentDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            try
            {
                // Scrolls so the first newly added row is at the top, and any exception from
                // setting the index is ignored.
                componentDataGridView.FirstDisplayedScrollingRowIndex = e.RowIndex;
            }
            catch { }
        }

        #endregion

        #region Menus (general)

        void mainMenuStrip_MenuActivate(object sender, EventArgs e)
        {
            // Validate(false) validates the focused control, so a pending grid edit goes through
            // its validating handlers before the menu or toolbar command runs.
            Validate(false);
        }

        void mainToolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            Validate(false);
        }

        #endregion

        #region Context Menu

        void ContextChangeStateToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // Opens one modal ChangeStateForm at a time for each selected component it
                // accepts. The finally block clears the selection even if a dialog throws.
                foreach (Component c in _selectedComponents.Where(c => ChangeStateForm.IsValidForComponent(c)))
                {
                    ChangeStateForm d = new ChangeStateForm(c, Program.DataManager);
                    d.ShowDialog(this);
                }
            }
            finally
            {
                _selectedComponents.Clear();
            }
        }

        void ContextConfigIOMMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                foreach (Component c in _selectedComponents.Where(c => c is IOModule))
                {
                    CallIOModuleForm d = new CallIOModuleForm(c, Program.DataManager, _stateManager);
                    // The counter is raised before the dialog is shown and lowered by
                    // cimf_FormClosed, which triggers the IOM config sync.
                    ContextConfigIOMMenuItemClick_openCount++;
                    d.FormClosed += new System.Windows.Forms.FormClosedEventHandler(cimf_FormClosed);
                    d.ShowDialog(this);
                }
            }
            finally
            {
                _selectedComponents.Clear();
            }
        }

        /// <summary>
        /// only sync an edited IOM form if all opened IOM forms are closed
        /// </summary>
        void cimf_FormClosed(object sender, FormClosedEventArgs e)
        {
            ContextConfigIOMMenuItemClick_openCount--;
            // The sync runs when the counter reaches zero or below. Resetting it to zero keeps a
            // negative count from delaying later syncs, and the sync is skipped when not
            // connected.
            if (ContextConfigIOMMenuItemClick_openCount <= 0)
            {
                ContextConfigIOMMenuItemClick_openCount = 0; // just in case ...
                if (_stateManager.IsConnected)
                {
                    ProgressForm form = new ProgressForm(delegate(IProgressReceiver pr)
                    {
                        _device.SyncData(pr, Base.SyncDataFlags.ComponentIOMConfigs);
                    })
                    { Icon = QuaraTro.Product.Global.Get().Icon };
                    form.ShowDialog(this);
                }
            }
        }

        #endregion

        #region Service Menu

        void serviceBroadcastCheckToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CommunicationCheckForm dlg = new CommunicationCheckForm(Program.DataManager, _commManager);
            dlg.ShowDialog(this);
            // Disposed once closed: under Mono the finalizer of an undisposed form with an owner
            // can crash in GDI+.
            dlg.Dispose();
        }

        void ServiceMaintenanceModeEnabledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if ((_stateManager.State & A.OperationalStatusValue.Maintenance) == 0)
                {
                    // Entering maintenance needs CheckForNoEvents and, if disk logging is off, a
                    // chosen log file. Declining either returns before any state change, and the
                    // finally block still runs.
                    if (!CheckForNoEvents()) { return; }

                    if (!_maintenanceDiskLogger.LogEnabled)
                    {
                        bool result = ChooseMaintenanceLogFile();
                        if (!result) { return; }
                    }

                    // The target state is CleanState with the Maintenance bit set; the else branch
                    // clears it. StateChangeWaitForm carries out the transition.
                    StateChangeWaitForm dlg = new StateChangeWaitForm(_stateManager, _stateManager.CleanState | A.OperationalStatusValue.Maintenance) { Icon = QuaraTro.Product.Global.Get().Icon };
                    dlg.Start(this);
                }
                else
                {
                    StateChangeWaitForm dlg = new StateChangeWaitForm(_stateManager, _stateManager.CleanState & ~A.OperationalStatusValue.Maintenance) { Icon = QuaraTro.Product.Global.Get().Icon };
                    dlg.Start(this);
                }
            }
            finally
            {
                // The check mark is read back from the actual state, so it matches the device
                // after a cancelled or failed change as well.
                bool maintenanceModeEnabled = (_stateManager.State & A.OperationalStatusValue.Maintenance) == A.OperationalStatusValue.Maintenance;
                serviceMaintenanceModeEnabledToolStripMenuItem.Checked = maintenanceModeEnabled;
            }
        }

        void getCapacityEnergySourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only reachable, running ordinary components are queried. Their status values are
            // cleared first so that only fresh answers are shown.
            List<Component> comps = Device.Components.Ordinary.Where(c => c.Reachable == true && c.Shutdown == false).ToList();
            foreach (Component c in comps)
            {
                c.ClearValues(Component.ClearValueFlags.StatusValues);
            }

            // One broadcast query asks every participant for its energy values.
            var sccFrame = TELVENIA.Device.Connection.Commands.SensorCall.QueryParticipantValues(LogId.Broadcast,
                TELVENIA.Device.Connection.Commands.SensorCall.ParticipantValueQueryWhich.Energy);

            // Each SetComponentValueV2 answer removes the component whose Id equals FieldSourceId,
            // and OK is returned once the list is empty. Other frames are ignored. Example: with 3
            // components, the first two answers return Ignore and the third returns OK. An empty
            // list completes on the first such frame.
            CommandWaitForm dlg = new CommandWaitForm(_commManager, sccFrame, delegate(CommunicationManager cm, Frame frame)
            {
                if (frame is CS)
                {
                    CS scvframe = frame as CS;
                    comps.RemoveAll(c => (LogId) c.Id == scvframe.FieldSourceId);
                    if (comps.Count == 0)
                    {
                        return FrameEvaluatorResult.OK;
                    }
                }
                return FrameEvaluatorResult.Ignore;
            }, 300000)
            {
                // The query is resent every 12 seconds until done or until the 300000 limit passed
                // above. ShowErrorOnFailure false suppresses an error when not every component
                // answers.
                What = Strings.MainFormWaitForCapacityEnergySource,
                ResendAfterDelay = true,
                ResendAfterDelayMilliseconds = 12 * 1000,
                ShowErrorOnFailure = false
            };

            dlg.Start(this);
        }
        #endregion
    }
}
