/*
 * Runs the main window's component grid: the context menu actions that reset the selected
 * components or open analyzers, the binding of a device's component list to the grid and tree
 * view, per-row cell formatting, tooltips and row colors, and opening and closing the connection
 * stream. The Device setter detaches the previous device's handlers and data sources, then binds
 * the new device and gives it the communication manager and this form's invokers. Component list
 * change events feed UpdateComponentRowColor, which ranks status flags to pick each row's color.
 * OpenStream shows its prompts through Invoke and keeps asking until a stream opens or the user
 * gives up.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;
using WcsShare;
using QuaraTro.Connection;
using QuaraTro.Controls;
using QuaraTro.Connection.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TELVENIA.GUI.States.Manager;
using Component = TELVENIA.Device.Component;
using DeviceBase = TELVENIA.Device.Base;
using TELVENIA.Device.Parameter;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Parameter.Signalling;
using Stream = QuaraTro.Connection.Stream;
using Product = QuaraTro.Product;
using Utilities = QuaraTro.Utilities;

namespace TELVENIA.GUI.Forms
{
    public partial class MainForm : Form, IInvokeHandler
    {
        /// <summary>
        /// Only selected components that have a ComponentStatus are handled. Each one gets its own
        /// modal wait form, and ShowDialog blocks until that worker is done, so the components are
        /// reset one after another.
        /// </summary>
        private void ContextResetToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                var nonNullComponents = _selectedComponents.Where(c => c.ComponentStatus != null);
                foreach (var c in nonNullComponents)
                {
                    // One handler per component, shared by all three outer attempts of the status
                    // query below.
                    var retryHandler = new RetryHandlerLimited(3, 500);
                    var wait = new FunctionWaitForm(5000, string.Format(Strings.Wait_ResetStatusFormat, c.FullName), () =>
                    {
                        // The local status is cleared before the reset is sent, so the row no
                        // longer shows the old flags even if the reset or the status query fails.
                        // It is bound to the grid, so it is cleared on the UI thread.
                        Invoke(new MethodInvoker(c.ComponentStatus.Clear));
                        // The frame is built once and resent unchanged on every attempt.
                        var resetTlnFrame = new ResetStartup(c.Id, c.Id);
                        // The delegate turns any send exception into false, so Retry sees a failed
                        // attempt and not the exception. If Retry reports failure, the worker
                        // stops before querying the status, and the row keeps the cleared status.
                        bool success = QuaraTro.Utilities.Small.Retry(3, 1000, () =>
                        {
                            try
                            {
                                _commManager.Send(resetTlnFrame);
                                return true;
                            }
                            catch(Exception)
                            {
                                return false;
                            }
                        });
                        if (!success)
                            return;

                        // The result of this Retry is ignored. If every query fails, the status
                        // stays cleared and the wait form still finishes.
                        var csreq = new GetComponentStatus(c.Id);
                        QuaraTro.Utilities.Small.Retry(3, 1000, () =>
                        {
                            try
                            {
                                var csans = _commManager.SendAndReceive<GetComponentStatus>(csreq, 2000, retryHandler);
                                Invoke(new MethodInvoker(() =>
                                {
                                    var status = csans.FieldStatus;
                                    // The device's optical filter, plus Startup, is applied
                                    // before the flags are copied, so the row shows the status the
                                    // same way other status updates do.
                                    status.Filter(Program.DataManager.Device.Parameters.GetParameter<OpticalSignalFilter>().CastedValue  | ComponentStatus.ComponentStatusFlags.Startup);
                                    c.ComponentStatus.Flags = status.Flags;
                                }));
                                return true;
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        });
                    });
                    wait.ShowDialog();
                }
            }
            finally
            {
                // The selection is cleared even when a dialog or worker throws, so the next
                // context action does not act on stale components.
                _selectedComponents.Clear();
            }
        }

        private void UpdateBatteryColumnsVisibility()
        {
            // Another version showed main and backup energy in separate columns when the optical
            // signal filter held an InvertOptics bit; this version's filter has no such bit, so
            // one combined energy column is used.
            BackupEnergyCol.Visible = false;
            // The grid reads each bound DisplayComponent's EnergyPercent property for this column,
            // so one column shows the combined value.
            MainEnergyCol.DataPropertyName = "EnergyPercent";
            MainEnergyCol.HeaderText = Strings.MainFormEnergyColHead;
            MainEnergyCol.ToolTipText = Strings.MainFormEnergyColToolTip;
        }

        /// <summary>
        /// Parameters report a change under the parameter type's full name, so only a change of the
        /// optical filter rebinds the energy columns.
        /// </summary>
        private void ParametersPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == typeof(OpticalSignalFilter).FullName)
                UpdateBatteryColumnsVisibility();
        }

        private void ContextAnalyzerToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Reset on every click, so af_FormClosed offers the switch back to running only when
            // this click switched to ready.
            mAnalyzerSwitchedToReady = false;
            // In running mode the user must agree to the mode switch first; answering anything
            // but Yes aborts before any analyzer opens or the selection is cleared.
            if((_stateManager.State & OperationalStatusValue.Running) > 0)
            {
                // Math.Ceiling(19.6875) is 20, so countDelay is 20 * 60 = 1200. It is formatted
                // into the prompt together with 300 by FormatTime.
                uint countDelay = (uint)Math.Ceiling(19.6875) * 60;
                var result = ShowMessageBox(
                    string.Format(Strings.AnalyzerStartSwitchModeFormat, QuaraTro.Utilities.Small.FormatTime(300), QuaraTro.Utilities.Small.FormatTime(countDelay), Strings.AnalyzerStartSwitchModeForAnalyzer),
                    Product.Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                    return;
                mAnalyzerSwitchedToReady = true;
                // The mode switch completes before any analyzer form opens.
                SwitchToReadyModeAndWaitFiveMinutes();
            }
            try
            {
                // Where is lazy, so the query runs once for Count and again for the loop. The full
                // count is added before the first dialog opens. With two targets the counter is 2,
                // the first close brings it to 1 and does nothing more, and only the second close
                // reaches 0 and runs the restore. With no targets the counter is unchanged, and no
                // close handler runs.
                var allComponents = _selectedComponents.Where(c => c.CanBeAnalyzerTarget);
                mAnalyzerOpenedCount += allComponents.Count();
                foreach (var c in allComponents)
                {
                    var af = new AnalyzerForm(c, Program.DataManager);
                    af.FormClosed += af_FormClosed;
                    af.ShowDialog(this);
                }
            }
            finally
            {
                _selectedComponents.Clear();
            }
        }

        /// <summary>
        /// Runs each time an analyzer form closes. The restore steps run only when the last open
        /// analyzer has closed.
        /// </summary>
        private void af_FormClosed(object sender, FormClosedEventArgs e)
        {
            mAnalyzerOpenedCount--;
            if (mAnalyzerOpenedCount <= 0)
            {
                // Clamped so that a counter pushed below zero starts again from zero.
                mAnalyzerOpenedCount = 0;
                var r = new ResetStartup();
                r.DestinationId = 14;
                // The send is made on the UI thread, inside the close event.
                _commManager.Send(r, 10000);
                Program.DataManager.Device.UpdateCRC();
                Program.DataManager.SendFileToDevice(this, Strings.Analyzer, false);
                uint countDelay = (uint) Math.Ceiling (19.6875) * 60;
                // If the user answers No, the flag stays true until the next analyzer click resets
                // it.
                if (mAnalyzerSwitchedToReady)
                {
                    var result = ShowMessageBox(
                        string.Format(Strings.AnalyzerStartSwitchModeToRunningFormat, QuaraTro.Utilities.Small.FormatTime(countDelay)),
                        Product.Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        SwitchToRunningModeAndWaitFor100Percent();
                        mAnalyzerSwitchedToReady = false;
                    }
                }
            }
        }

        public Base Device
        {
            get { return _device; }
            // Setting the same device again returns at once, so the grid is not rebound and no
            // handlers are added twice.
            set
            {
                if (_device == value)
                    return;

                _displayComponents = null;
                if (_device != null)
                {
                    // The old device loses the communication manager and this form's handlers, so
                    // it can no longer update the grid after being replaced.
                    _device.CommunicationManager = null;

                    _device.Parameters.PropertyChanged -= ParametersPropertyChanged;

                    _device.VirtualZones.ListChanged -= ZonesListChanged;
                    _device.PhysicalZones.ListChanged -= ZonesListChanged;
                    _device.Components.ListChanged -= Components_ListChanged;

                    // All data sources are dropped before the new ones are bound, so no control
                    // keeps showing the old device's lists.
                    componentDataGridView.DataSource = null;
                    if (_parentCol != null)
                        _parentCol.DataSource = null;
                    ZoneCol.DataSource = null;
                    componentTreeView.DataSource = null;

                }


                _device = value;
                // A null device leaves the grid and tree empty, with no device handlers attached.
                if (_device == null)
                    return;

                // The grid and the tree view share one DisplayComponentList wrapped around the
                // device's components.
                _displayComponents = new DisplayComponentList(this, _device.Components);

                componentTreeView.DataSource = _displayComponents;

                ZoneCol.DataSource = _device.ActiveZones;
                ZoneCol.DisplayMember = "FullName";
                // The value bound to each zone cell is the zone's Self property, while FullName is
                // the text shown.
                ZoneCol.ValueMember = "Self";
                if (_parentCol != null)
                {
                    // The parent column is optional. When _parentCol is null, no parent list is
                    // bound.
                    _parentCol.DataSource = _device.AllParents;
                    _parentCol.DisplayMember = "FullName";
                    _parentCol.ValueMember = "Self";
                }

                componentDataGridView.DataSource = _displayComponents;

                // The columns are resized after the data source is set, so the widths fit the
                // bound content.
                foreach (DataGridViewColumn col in componentDataGridView.Columns)
                {
                    componentDataGridView.AutoResizeColumn(col.Index);
                }

                componentDataGridView.Sort(NumCol, System.ComponentModel.ListSortDirection.Ascending);

                componentDataGridView.CellToolTipTextNeeded += OnComponentDataGridViewOnCellToolTipTextNeeded;
                componentDataGridView.CellFormatting += OnComponentDataGridViewCellFormatting;

                // Subscribing and then coloring all rows at once covers both the rows present now
                // and later changes.
                _device.Components.ListChanged += Components_ListChanged;
                UpdateComponentRowColor();
                _device.PhysicalZones.ListChanged += ZonesListChanged;
                _device.VirtualZones.ListChanged += ZonesListChanged;


                _device.Parameters.PropertyChanged += ParametersPropertyChanged;

                // The device is given the communication manager and this form's Invoke and
                // BeginInvoke, so it can send and marshal updates to the UI thread.
                _device.CommunicationManager = _commManager;
                _device.SetInvokers(Invoke, Invoke, BeginInvoke, BeginInvoke);

                UpdateNeedsStartingOperation();

                UpdateBatteryColumnsVisibility();
            }
        }

        private void OnComponentDataGridViewOnCellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs args)
        {
            // A tooltip already set by the cell or column is kept.
            if (!string.IsNullOrWhiteSpace(args.ToolTipText))
                return;

            var dgv = sender as QuaraTro.Controls.DataGridView;
            if (dgv == null)
                return;
            // Row and column indices can fall outside the grid, for example for header cells, so
            // those requests are ignored.
            if (args.ColumnIndex < 0 || args.ColumnIndex >= dgv.ColumnCount || args.RowIndex < 0 || args.RowIndex >= dgv.RowCount)
                return;
            var cell = dgv.Rows[args.RowIndex].Cells[args.ColumnIndex];

            var displayComponent = dgv.Rows[args.RowIndex].DataBoundItem as DisplayComponent;
            if (displayComponent == null)
                return;

            Component component = displayComponent.OriginalComponent;

            // Only admin mode gets signal tooltips. Otherwise signal cells, like every non-battery
            // cell, get no tooltip from here.
            if (Program.IsAdminExt)
            {
                var signalCell = cell as SignalSymbolCell;
                if (signalCell != null && signalCell.Value is SignalNoisePair)
                {
                    HandleSignalToolTip(args, signalCell.Value as SignalNoisePair, component);
                    return;
                }
            }

            var batteryCell = cell as BatterySymbolCell;
            // Only battery cells whose value is a uint get a tooltip. Any other value type is
            // skipped.
            if (batteryCell == null || batteryCell.Value == null || !(batteryCell.Value is uint))
                return;

            if (!component.ShowBattery)
                return;

            var batteryValue = (uint) batteryCell.Value;
            HandleBatteryToolTip(args, batteryValue, component);
        }

        private void OnComponentDataGridViewCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex > 0) // the formatting is needed only once for each row
                return;

            var row = componentDataGridView.Rows[e.RowIndex];
            // A direct cast, so every row must be bound to a DisplayComponent here.
            var displayComponent = (DisplayComponent) row.DataBoundItem;

            // Central rows get read-only, blank parent and zone cells and no signal symbols. Other
            // rows get the column defaults back, undoing these settings when the row shows a
            // non-central item.
            if (displayComponent.OriginalComponent is CentralComponent)
            {
                FormatNotApplicableComboBoxCell(row.Cells["ParentCol"]);
                FormatNotApplicableComboBoxCell(row.Cells["ZoneCol"]);
                FormatNotApplicableSignalSymbolCell(row.Cells["CurSignalCol"]);
                FormatNotApplicableSignalSymbolCell(row.Cells["RefSignalCol"]);
            }
            else
            {
                FormatApplicableComboBoxCell(row.Cells["ParentCol"], Strings.ParentUnassigned);
                FormatApplicableComboBoxCell(row.Cells["ZoneCol"], Strings.NoZone);
                FormatApplicableSignalSymbolCell(row.Cells["CurSignalCol"]);
                FormatApplicableSignalSymbolCell(row.Cells["RefSignalCol"]);
            }
        }

        private void FormatNotApplicableComboBoxCell(DataGridViewCell cell)
        {
            cell.ReadOnly = true;
            if (cell is DataGridViewComboBoxCell)
            {
                var comboCell = (DataGridViewComboBoxCell)cell;
                comboCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            }

            // A single space as NullValue makes an empty cell blank, not the column's placeholder
            // text such as NoZone.
            cell.Style.NullValue = " ";
        }

        private void FormatNotApplicableSignalSymbolCell(DataGridViewCell cell)
        {
            if (cell is SignalSymbolCell)
            {
                ((SignalSymbolCell)cell).DoDraw = false;
            }
        }

        private void FormatApplicableComboBoxCell(DataGridViewCell cell, string nullValue)
        {
            // The cell's column must be a DataGridViewComboBoxColumn, or this cast throws.
            var column = (DataGridViewComboBoxColumn)componentDataGridView.Columns[cell.ColumnIndex];

            cell.ReadOnly = column.ReadOnly;
            if (cell is DataGridViewComboBoxCell)
            {
                var comboCell = (DataGridViewComboBoxCell)cell;
                comboCell.DisplayStyle = column.DisplayStyle;
            }

            // A null nullValue leaves the cell's current NullValue unchanged.
            if (nullValue != null)
            {
                cell.Style.NullValue = nullValue;
            }
        }

        private void FormatApplicableSignalSymbolCell(DataGridViewCell cell)
        {
            if (cell is SignalSymbolCell)
            {
                ((SignalSymbolCell)cell).DoDraw = true;
            }
        }

        private void HandleBatteryToolTip(DataGridViewCellToolTipTextNeededEventArgs args, uint batteryValue, Component component)
        {
            var sOn = Strings.BatteryToolTipOn;

            // A battery value of 1000 marks the energy as unknown for every branch below.
            if (batteryValue == 1000)
                sOn = Strings.BatteryToolTipUnknown;

            var central = component as CentralComponent;

            // For a central with a status, only the five battery-related flags are copied into
            // flag, so the tooltip names just those. Both placeholders of the default text get
            // sOn.
            if (central != null && central.CentralStatus != null)
            {
                var flag = TELVENIA.Device.Types.CentralStatus.Flags.None;

                if(central.CentralStatus.Has(TELVENIA.Device.Types.CentralStatus.Flags.Discharged))
                    flag |= TELVENIA.Device.Types.CentralStatus.Flags.Discharged;
                if (central.CentralStatus.Has(TELVENIA.Device.Types.CentralStatus.Flags.CriticalDischargeGSM))
                    flag |= TELVENIA.Device.Types.CentralStatus.Flags.CriticalDischargeGSM;
                if (central.CentralStatus.Has(TELVENIA.Device.Types.CentralStatus.Flags.LowDischargeGSM))
                    flag |= TELVENIA.Device.Types.CentralStatus.Flags.LowDischargeGSM;
                if (central.CentralStatus.Has(TELVENIA.Device.Types.CentralStatus.Flags.NoBattery))
                    flag |= TELVENIA.Device.Types.CentralStatus.Flags.NoBattery;
                if (central.CentralStatus.Has(TELVENIA.Device.Types.CentralStatus.Flags.IncorrectBattery))
                    flag |= TELVENIA.Device.Types.CentralStatus.Flags.IncorrectBattery;

                args.ToolTipText = string.Format("{0}\n{1}", string.Format(Strings.BatteryToolTipDefault, sOn, sOn),
                                                 TELVENIA.Device.Types.CentralStatus.GetFlagNames(flag));
            }
            else if (component is TELVENIA.Device.Components.Repeater || component is CentralComponent)
            {
                if (component.ComponentStatus == null)
                    return;

                args.ToolTipText = string.Format(Strings.BatteryToolTipDefault,
                    component.ComponentStatus.Has(ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN)
                        ? ComponentStatus.GetStatusFlagsNames(ComponentStatus.ComponentStatusFlags.FaultBatteryLowEN)
                        : sOn,
                    component.ComponentStatus.Has(ComponentStatus.ComponentStatusFlags.FaultMissingBattery1)
                        ? ComponentStatus.GetStatusFlagsNames(ComponentStatus.ComponentStatusFlags.FaultMissingBattery1)
                        : sOn);
            }
            else
            {
                // 20 is the default voltage. Only a Sounder whose voltage differs from it gets the
                // sounder text. For example, a non-sounder at 85 shows the default text with 85,
                // and a value of 150 is shown as the bare number "150".
                float senderEnergyVoltage = 20;
                if (component is Sounder)
                {
                    senderEnergyVoltage = ((Sounder) component).SounderEnergyVoltage;
                }

                if (batteryValue == 1000)
                {
                    args.ToolTipText = Strings.BatteryToolTipBatteryUnknown;
                }
                else
                {
                    if (batteryValue <= 100 && senderEnergyVoltage != 20f)
                    {
                        args.ToolTipText = string.Format(Strings.BatteryToolTipBatterySounder, batteryValue,
                            senderEnergyVoltage);
                    }
                    else if (batteryValue <= 100)
                    {
                        args.ToolTipText = string.Format(Strings.BatteryToolTipBatteryDefault, batteryValue);
                    }
                    else
                    {
                        args.ToolTipText = batteryValue.ToString();
                    }

                    // Admin mode appends both energy percentages. For example, main 80 and backup
                    // 60 give " (80%|60%)".
                    if (Program.IsAdminExt)
                    {
                        args.ToolTipText += string.Format(" ({0}%|{1}%)", component.MainEnergyPercent, component.BackupEnergyPercent);
                    }
                }
            }
        }

        private void HandleSignalToolTip(DataGridViewCellToolTipTextNeededEventArgs args, SignalNoisePair signalNoisePair, Component component)
        {
            if (!Program.IsAdminExt)
                return;

            // For Signal 70, Noise 20 and SNR 50 this shows "70 - 20 = 50 dBc". The SNR is cast to
            // byte before formatting.
            args.ToolTipText = string.Format("{0} - {1} = {2} dBc", signalNoisePair.Signal, signalNoisePair.Noise, (byte)signalNoisePair.SNR);
        }

        private void UpdateComponentRowColor()
        {
            // Recolors every component, for example after a list reset or when a device is bound.
            foreach (var c in Device.Components)
            {
                UpdateComponentRowColor(c);
            }
        }

        private void UpdateComponentRowColor(object item)
        {
            // Rows are found by a linear search that compares references with OriginalComponent,
            // so a full recolor costs components times rows.
            var row = componentDataGridView.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.DataBoundItem is DisplayComponent && ((DisplayComponent) r.DataBoundItem).OriginalComponent == item);

            if (row == null)
                return;

            var component = item as Component;
            if (component == null)
                return;

            // A disabled component gets the disabled colors, whatever its status.
            if (!component.Enabled)
            {
                SetRowColor(row, DisabledBackColor, DisabledTextColor);
                return;
            }

            // For a central, an alarm ranks above a fault or a failed RTC battery. With no
            // CentralStatus, only a failed RTC battery changes the color from the default.
            if(component is CentralComponent)
            {
                var central = (CentralComponent) item;
                if (central.CentralStatus == null)
                    if (central.RTCBatteryFailed)
                        SetRowColor(row, FaultColor);
                    else
                        SetRowColor(row, StatusCol.CellTemplate.Style.BackColor);
                else
                {
                    if (central.CentralStatus.HasAlarm)
                        SetRowColor(row, AlarmColor);
                    else if (central.CentralStatus.HasFault || central.RTCBatteryFailed)
                        SetRowColor(row, FaultColor);
                    else
                        SetRowColor(row, StatusCol.CellTemplate.Style.BackColor);
                }
                return;
            }

            // For other components the order is alarm, fault, warning, empty battery, shutdown,
            // info, then default. For example, a component that has a warning and 0% backup energy
            // shows the warning color, because the warning is tested first.
            if (component.ComponentStatus == null)
                SetRowColor(row, StatusCol.CellTemplate.Style.BackColor);
            else
            {
                // Read on every call. When it is false, empty energies never pick the
                // battery-empty color.
                var emptyBatteriesReacts = _device.Parameters.GetParameter<BatteryEmptyInfo>().CastedValue;

                if (component.ComponentStatus.HasAlarm)
                    SetRowColor(row, AlarmColor);
                else if (component.ComponentStatus.HasFault)
                    SetRowColor(row, FaultColor);
                else if (component.ComponentStatus.HasWarning)
                    SetRowColor(row, WarningColor);
                else if (emptyBatteriesReacts && (component.MainEnergyPercent <= 0 || component.BackupEnergyPercent <= 0))
                    SetRowColor(row, BatteryEmptyColor);
                else if (component.ComponentStatus.HasShutdown || component.Config.Shutdown)
                    SetRowColor(row, ShutdownColor);
                else if (component.ComponentStatus.HasInfo)
                    SetRowColor(row, InfoColor);
                else
                    SetRowColor(row, StatusCol.CellTemplate.Style.BackColor);
            }
        }

        private void Components_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // A direct cast, so this handler works only on a ComponentList sender.
            var list = (ComponentList) sender;
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemChanged)
            {
                var item = list[e.NewIndex];
                UpdateComponentRowColor(item);
            }
            else if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded)
            {
                var item = list[e.NewIndex];
                UpdateComponentRowColor(item);
            }
            else if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemMoved)
            {
                // A moved item recolors the rows at both its old and its new index. Deletions and
                // other change types are ignored.
                var item = list[e.OldIndex];
                UpdateComponentRowColor(item);
                item = list[e.NewIndex];
                UpdateComponentRowColor(item);
            }
            else if(e.ListChangedType == System.ComponentModel.ListChangedType.Reset)
            {
                UpdateComponentRowColor();
            }
        }

        public Stream.Connection ConnStream
        {
            get { return _connStream; }
            // Assigning the same stream does nothing. A new stream, or null, is passed straight to
            // the communication thread if one exists.
            set
            {
                if (_connStream == value)
                    return;

                _connStream = value;
                if (_commThread != null)
                    _commThread.Stream = _connStream;
            }
        }

        public bool OpenStream()
        {
            // With no connection chosen, the user is asked first. Every dialog runs through
            // Invoke, so this method can be called from a worker thread.
            if (_connData == null)
            {
                // The default is Abort, so anything but OK ends the method with false.
                var res = DialogResult.Abort;
                MethodInvoker showRes = delegate
                {
                    res = MessageBox.Show(this, Strings.ErrorNeedToSelectAConnection, _product.FullName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                };
                Invoke(showRes);

                if (res != DialogResult.OK)
                    return false;

                MethodInvoker selAct = delegate
                {
                    _connData = _connSetup.GetConnection(this, false);
                };
                Invoke(selAct);
                if (_connData == null)
                {
                    return false;
                }
            }

            // Skipped when a stream is already open. In that case true is returned and no new
            // ConnectionError handler is added.
            while (ConnStream == null)
            {
                // The inner loop retries TryGetStream while the user answers Retry. The continue
                // jumps to while (true), and the break leaves after a success or a Cancel.
                do
                {
                    try
                    {
                        ConnStream = _connData.TryGetStream();
                    }
                    catch (ConnectionData.GetStreamException ex)
                    {
                        var retryRes = DialogResult.Abort;
                        MethodInvoker retryMi = delegate
                        {
                            retryRes = MessageBox.Show(ex.Message, ex.Subject, MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand);
                        };
                        Invoke(retryMi);
                        if (retryRes == DialogResult.Retry)
                            continue;
                        ConnStream = null;
                    }
                    break;
                } while (true);

                if (ConnStream != null)
                {
                    // The error handler is attached once per newly opened stream, and control
                    // leaves the outer loop with success.
                    ConnStream.ConnectionError += delegate(Stream.Connection
                                                   sender, Exception exception)
                    {
                        HandleCommunicationExcepion(exception);
                    };
                    break;
                }

                // Opening failed. Answering Yes opens the connection setup and tries again with
                // the new choice, while No or Cancel returns false.
                var selectRes = DialogResult.Abort;
                MethodInvoker sMi = delegate
                {
                    selectRes = MessageBox.Show(this, Strings.QuestionSelectDifferentConnection, _product.FullName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                };
                Invoke(sMi);

                if (selectRes != DialogResult.Yes)
                    return false;

                MethodInvoker sMi2 = delegate
                {
                    _connData = _connSetup.GetConnection(this, false);
                };
                Invoke(sMi2);
                // Cancelling the connection setup ends with false and no stream.
                if (_connData == null)
                {
                    return false;
                }
            }

            return true;
        }

        public void CloseStream()
        {
            if (ConnStream == null)
                return;
            ConnStream.ClosePort();
            // Setting the property to null also clears the communication thread's stream through
            // the ConnStream setter.
            ConnStream = null;
        }

        private void CloseConnectWaitForm()
        {
            // When called off the UI thread, the call is queued with BeginInvoke and the caller
            // does not wait.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(CloseConnectWaitForm));
                return;
            }

            if (mConnectWaitForm == null)
                return;

            // The FormClosing handler is detached before Finished is called, and the field is
            // cleared afterwards, so a second call returns at the null check.
            mConnectWaitForm.FormClosing -= mConnectWaitForm_FormClosing;
            QuaraTro.Login.LoginStore.SetDefaultFormProperties(this, Product.Global.Get().Icon);
            mConnectWaitForm.Finished(true);
            mConnectWaitForm = null;
        }
    }
}
