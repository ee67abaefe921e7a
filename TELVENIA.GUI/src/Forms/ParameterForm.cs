/*
 * Edits the device's parameters in a property grid without touching the live collection until the
 * user applies. The constructor clones every parameter in dependency order and keeps the clones
 * whose needed features are present. It then filters them by visibility attribute, edition, admin
 * rights and running state into the set bound to the grid. Apply confirms side effects with the
 * user, commits the grid edits, updates affected components, copies the values back to the
 * device's collection, saves, and may sync and send the file to the device. Closing with pending
 * edits asks whether to apply them, discard them, or stay open.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using TELVENIA.Device;
using static TELVENIA.Device.Base;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Controls;
using TELVENIA.GUI.States;
using TELVENIA.GUI.States.Manager;

using QuaraTro.Controls;
using QuaraTro.Properties;
using QuaraTro.Product;
using QuaraTro.Utilities;

#endregion

namespace TELVENIA.GUI.Forms
{
    public sealed partial class ParameterForm : Form
    {
        /// <summary>
        /// The device's own collection. Apply writes to it only after every confirmation and the
        /// grid Apply have passed, and IsDirty reads its DeviceValue bytes as the baseline for
        /// comparison.
        /// </summary>
        private readonly PropertyCustomCollection _params;

        // parameter cloned for edit operation
        private readonly PropertyCustomCollection _paramsCloned;

        // parameter having to show on device parameter form
        private readonly PropertyCustomCollection _paramsVisible;

        /// <summary>
        /// Gives access to the device, its components and communication manager, and the Save call
        /// that persists and syncs the data.
        /// </summary>
        private readonly TELVENIA.Data.Manager _dataManager;

        /// <summary>
        /// Connection and running state are read from here live, so a state change while the form
        /// is open affects the later checks in Apply and in the change handler.
        /// </summary>
        private readonly StateManagerCentral _stateManager;

        /// <summary>
        /// Builds the edit set before any handler can run, because the handlers dereference all
        /// three collections.
        /// </summary>
        public ParameterForm(TELVENIA.Data.Manager dataManager, StateManagerCentral stateManager)
        {
            // Must run first: the Mono tweak and every later step use parameterGrid, the buttons
            // and the label that it creates.
            InitializeComponent();
            // Mono's single-line text box corrupts libgdiplus's heap when its text holds a line
            // break, as the signal filters' names do, one per line.
            if (Type.GetType("Mono.Runtime") != null)
                MakeTextBoxesMultiline(parameterGrid);

            Icon = Global.Get().Icon;

            _dataManager = dataManager;
            _stateManager = stateManager;

            // Held only by reference. Edits go to clones, so aborting leaves this collection
            // unchanged.
            _params = _dataManager.Device.Parameters;
            _paramsCloned = new PropertyCustomCollection();

            // only when needed features are available
            var paramsAvailable = new PropertyCustomCollection();

            // Captured once for the filtering below. Apply reads the running state again from the
            // state manager instead of using this value.
            bool isRunning = _stateManager.IsRunning;
            // Clones are created and added in the order returned by SortByDependencies, and that
            // order carries over to the available and visible sets.
            List<DeviceParameter> parameters =
                ParameterSorter.SortByDependencies(_params.Parameters.Cast<DeviceParameter>().ToList());
            foreach (DeviceParameter p in parameters)
            {
                // Each clone points at the cloned collection through AllParameters, so any lookup
                // it makes of other parameters sees the edited clones and not the live values.
                DeviceParameter pCloned = (DeviceParameter) p.Clone();
                _paramsCloned.AddProperty(pCloned);
                pCloned.AllParameters = _paramsCloned;

                // A parameter with an empty NeededFeatures list passes, because All returns true
                // on an empty sequence.
                if (p.NeededFeatures.All(f => Program.GetFeatures().Contains(f)))
                    paramsAvailable.AddProperty(pCloned);
            }

            // only visible and editable parameters
            _paramsVisible = new PropertyCustomCollection();

            List<string> features = Program.GetFeatures();
            foreach (DeviceParameter parameter in paramsAvailable.Properties.Values.Cast<DeviceParameter>())
            {
                // This runs before the visibility check, so it also marks parameters that are
                // later left out of the grid.
                if (isRunning && parameter.NeedsStartingOperation)
                    parameter.ReadOnly = true;

                // Only the first VisibilityAttribute counts. A parameter without one is skipped
                // and never reaches the grid.
                VisibilityAttribute visibilityAttribute = parameter.Attributes
                    .Select(a => a as VisibilityAttribute)
                    .FirstOrDefault(a => a != null);
                if (visibilityAttribute == null)
                    continue;

                // Never, and any value not listed here, adds nothing. Each other case adds the
                // parameter to the visible set, possibly marked read-only, except Admin and Debug
                // for non-admins.
                switch (visibilityAttribute.Visibility)
                {
                    // Never parameters are never shown.
                    case VisibilityAttribute.VisibilityEnum.Never:
                        break;

                    case VisibilityAttribute.VisibilityEnum.LightReadOnly:
                    case VisibilityAttribute.VisibilityEnum.Full:
                        // For example, a LightReadOnly parameter without the "params.advanced"
                        // feature is shown read-only. A Full parameter is shown editable unless
                        // the running check above made it read-only.
                        if (visibilityAttribute.Visibility == VisibilityAttribute.VisibilityEnum.LightReadOnly
                            && !features.Contains("params.advanced"))
                            parameter.ReadOnly = true;
                        _paramsVisible.AddProperty(parameter);
                        break;

                    case VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly:
                    case VisibilityAttribute.VisibilityEnum.HomeHidden:
                        // This continue skips to the next parameter, so home non-admin users never
                        // see HomeHidden or HomeHiddenLightReadOnly parameters.
                        if (Program.IsHome && !Program.IsAdmin)
                            continue;

                        if (visibilityAttribute.Visibility == VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly
                            && !features.Contains("params.advanced"))
                            parameter.ReadOnly = true;
                        _paramsVisible.AddProperty(parameter);
                        break;

                    // Shown to everyone, but editable only for admins.
                    case VisibilityAttribute.VisibilityEnum.NormalReadOnly:
                        if (!Program.IsAdmin)
                            parameter.ReadOnly = true;
                        _paramsVisible.AddProperty(parameter);
                        break;

                    // Non-admins do not see these at all, not even as read-only entries.
                    case VisibilityAttribute.VisibilityEnum.Admin:
                    case VisibilityAttribute.VisibilityEnum.Debug:
                        if (Program.IsAdmin)
                            _paramsVisible.AddProperty(parameter);
                        break;
                }
            }

            // Only shown parameters receive the feature list here. Hidden clones are not given it.
            foreach (DeviceParameter p in _paramsVisible.Properties.Values.Select(p => p as DeviceParameter))
                p.AvailableFeatures = Program.GetFeatures();

            // Subscribed only after filtering, so the ReadOnly changes made above do not reach the
            // handler. It is unsubscribed in ParameterFormFormClosing once closing goes ahead.
            _paramsVisible.PropertyChanged += ParamsVisiblePropertyChanged;

            parameterGrid.PropertySort = PropertySort.CategorizedAlphabetical;
            parameterGrid.SelectedObject = _paramsVisible;

            // UpdateButtons reads IsDirty right after this call, so the initial state of the apply
            // button reflects the set as applied here.
            _paramsVisible.Apply();

            // display label if device is not active
            if (!_stateManager.IsConnected && !Program.IsAdmin)
            {
                notEditableLabel.Text = Strings.ErrorOnlyApplyWhenConnected;
                notEditableLabel.Visible = true;
                // don't allow changing parameters from defaults when no connection is made
                resetBtn.Enabled = false;
                // Disabling the strip as well as the button blocks both reset entries.
                resetContextMenuStrip.Enabled = false;
            }

            // display label if device is not running
            else if (isRunning)
            {
                notEditableLabel.Text = Strings.ErrorOnlyApplyWhenNotRunning;
                notEditableLabel.Visible = true;
            }

            UpdateButtons();
        }

        /// <summary>
        /// The apply button and the initial-settings entry follow the visible set's dirty state.
        /// The defaults entry keeps whatever the constructor set.
        /// </summary>
        private void UpdateButtons()
        {
            bool dirty = _paramsVisible.IsDirty();
            applyBtn.Enabled = dirty;
            initialSettingsToolStripMenuItem.Enabled = dirty;
        }

        /// <summary>
        /// Compares each parameter's raw DeviceValue bytes with those of the live parameter of the
        /// same type in _params. It returns true at the first difference and false for empty input.
        /// For example, a clone holding {0x02,0x00} against a live value of {0x01,0x00} gives true.
        /// </summary>
        private bool IsDirty(IEnumerable<DeviceParameter> parameters)
        {
            foreach (DeviceParameter p in parameters)
            {
                byte[] deviceValueNew = p.DeviceValue;
                byte[] deviceValueOld = ((DeviceParameter) _params[p.GetType()]).DeviceValue;
                if (!deviceValueOld.SequenceEqual(deviceValueNew))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when nothing is pending or every step succeeds, and false when the user
        /// declines or an exception occurs. The steps run in order: confirmations, grid Apply,
        /// component updates, then the copy back, save and send.
        /// </summary>
        private bool Apply()
        {
            Device.Parameter.RadioNetwork.Sensitivity sensitivityParam;

            // don't apply when not necessary
            if (!_paramsVisible.IsDirty())
                return true;

            // copy values to parameters (@important: only when Apply is called)
            _paramsCloned.CopyValuesFrom(_paramsVisible);

            // for upload to device
            List<DeviceParameter> paramsToUpload =
                _paramsCloned.Parameters.OfType<DeviceParameter>()
                    .Where(p => p.SyncPolicy != SyncPolicyAttribute.SyncPolicyEnum.None).ToList();
            // parameters will sync, but is not connected, send message
            bool isDirty = IsDirty(paramsToUpload);
            // Set further down only for admins who changed AssistantFeatures. It is read after a
            // successful save.
            bool isAssistant = false;
            // Uploadable changes without a connection: admins may continue, and syncFlags then
            // stays None so the data is only saved locally. Everyone else is refused.
            if (isDirty && !_stateManager.IsConnected)
            {
                if (Program.IsAdmin)
                {
                    DialogResult result = MessageBox.Show(
                        Strings.ErrorOnlyApplyWhenConnected + "\n" + "... trotzdem fortfahren?",
                        Global.Get().FullName, MessageBoxButtons.YesNo, MessageBoxIcon.Hand);
                    if (result == DialogResult.No)
                        return false;
                }
                else
                {
                    MessageBox.Show(Strings.ErrorOnlyApplyWhenConnected, Global.Get().FullName, MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    return false;
                }
            }

            Norm norm;
            // A dirty Norm with a code other than None can need up to two confirmations. Any
            // answer other than Yes aborts.
            if (_paramsVisible.TryGetParameter(out norm) && norm.IsDirty() && norm.CodeValue != Norm.NormCode.None)
            {
                // AGroups.All is cast to ushort so that each component's AlarmGroups and
                // AlarmGroupsCentral compare as raw numbers.
                ushort agAll = (ushort) AGroups.All;
                if (_dataManager.Device.Components.Any(c =>
                    (ushort) c.AlarmGroups != agAll || (ushort) c.AlarmGroupsCentral != agAll))
                {
                    DialogResult result = MessageBox.Show(this,
                        string.Format(Strings.ConfirmParameterChangeAffectsAlarmGroups, norm.Name), this.Text,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                        return false;
                }

                // Names the enabled state as the one to warn about. The dialog adds
                // Strings.ActionWillDisable to its text.
                const bool alarmIndicationBadState = true;
                if (_dataManager.Device.Components.Where(c => c is IAlarmIndicator).Cast<IAlarmIndicator>().Any(a =>
                    a.AlarmIndicationToggleEnabled && a.AlarmIndicationEnabled == alarmIndicationBadState))
                {
                    DialogResult result = MessageBox.Show(this,
                        string.Format(Strings.ConfirmParameterChangeAffectsAlarmIndicators, norm.Name,
                            Strings.ActionWillDisable), this.Text, MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                        return false;
                }
            }

            Device.Parameter.RadioNetwork.ChannelGroup channelGroup;
            // A channel group change needs confirmation only when at least one participant exists.
            // Only Yes continues.
            if (_paramsVisible.TryGetParameter(out channelGroup) && channelGroup.IsDirty() &&
                Program.DataManager.Device.Components.Participants.Count() > 0)
            {
                DialogResult result =
                    MessageBox.Show(this, string.Format(Strings.ConfirmParameterChangeMustRegisterFormat,
                        channelGroup.Name, Strings.Participants), this.Text, MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                    return false;
            }

            // Yes pushes the new sensitivity to the repeaters at this point, ahead of the PIN
            // check and the grid Apply. No continues without updating the repeaters, and Cancel
            // aborts.
            if (_paramsVisible.TryGetParameter(out sensitivityParam) &&
                sensitivityParam.IsDirty() &&
                Program.DataManager.Device.Components.Repeaters.Count() > 0)
            {
                DialogResult result =
                    MessageBox.Show(this,
                        string.Format(Strings.ConfirmUpdateParameterInRepeaters, sensitivityParam.Name), this.Text,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // Replaced by the list that the wait form's delegate returns. For two failed
                    // repeaters, their DisplayIds are shown joined by ", ".
                    List<Repeater> failedRepeaters = new List<Repeater>();
                    FunctionWaitForm waitForm = new FunctionWaitForm(0,
                        string.Format(Strings.WaitFormTextUpdateParameterInRepeaters, sensitivityParam.Name),
                        delegate { failedRepeaters = _dataManager.Device.CommunicationManager
                            .SetRepeaterHeartbeatSensitivity(_dataManager.Device,
                                sensitivityParam.CastedValue);
                        });
                    waitForm.ShowDialog(this);

                    if (failedRepeaters.Count > 0)
                        MessageBox.Show(this,
                            string.Format(Strings.ErrorUpdateParameterInRepeatersFailed,
                                sensitivityParam.Name,
                                String.Join(", ",
                                    failedRepeaters.Select(r => r.DisplayId))),
                            this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else if (result != DialogResult.No)
                {
                    return false;
                }
            }

            PIN pin;
            // A changed PIN must be entered again to match. The loop repeats after a wrong entry
            // only if the user answers Yes. Any other answer, or cancelling the input, aborts.
            if (_paramsVisible.TryGetParameter(out pin) && pin.IsDirty())
            {
                bool pinMatch = false;
                while (!pinMatch)
                {
                    // The input is hidden and bounded by PIN.MinimumLength and PIN.MaximumLength,
                    // passed as minValue and maxValue.
                    NumberInputForm pinForm =
                        new NumberInputForm(Strings.ConfirmPINChanged,
                            Strings.ConfirmPINChangedMessage, hideinput: true,
                            minValue: PIN.MinimumLength, maxValue: PIN.MaximumLength) { Icon = Icon };
                    uint pinEntered;
                    if (pinForm.GetNumber(this, out pinEntered))
                    {
                        if (pinEntered == pin.CastedValue)
                        {
                            pinMatch = true;
                        }
                        else
                        {
                            DialogResult result = MessageBox.Show(this,
                                Strings.ConfirmPINChangedErrorWrongPIN,
                                Strings.ConfirmPINChanged, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                            if (result != DialogResult.Yes)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // The dirty state of the optical filter, the buzzer and the assistant features is
            // captured before _paramsVisible.Apply below. The components are updated only after
            // that step succeeds.
            OpticalSignalFilter osf;
            bool opticalSignalFilterChanged = false;
            if (_paramsVisible.TryGetParameter(out osf))
            {
                opticalSignalFilterChanged = osf.IsDirty();
            }

            LocalAlarmBuzzer lab;
            bool localAlarmBuzzerChanged = false;
            if (_paramsVisible.TryGetParameter(out lab))
            {
                localAlarmBuzzerChanged = lab.IsDirty();
            }

            AssistantFeatures features;
            // Checked only for admins, so isAssistant stays false for everyone else and the home
            // update after saving cannot run for them.
            if (Program.IsAdmin && _paramsVisible.TryGetParameter(out features))
            {
                isAssistant = features.IsDirty();
            }

            // use values
            try
            {
                // A lazy query that IsDirty enumerates. It compares bytes against _params, not
                // against the visible set's own dirty state.
                IEnumerable<DeviceParameter> paramsNeedingStartingOperation = _paramsVisible.Parameters
                    .OfType<DeviceParameter>()
                    .Where(dp => dp.NeedsStartingOperation);
                // If a changed parameter needs a starting operation while monitoring runs,
                // monitoring must be stopped first. Declining the stop aborts the apply and keeps
                // the edits pending.
                if (IsDirty(paramsNeedingStartingOperation) && _stateManager.IsRunning &&
                    !Utilities.StopMonitoring(this, Strings.ConfirmNeedsToStopMonitoring, Text, _stateManager,
                        _dataManager.Device))
                    return false;

                // Commits the grid edits. If this call or the monitoring stop throws, the message
                // is shown and false is returned before any component or _params is touched.
                _paramsVisible.Apply();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // The new filter flags are applied to the ComponentStatus of every participant.
            if (opticalSignalFilterChanged)
            {
                ComponentStatus.ComponentStatusFlags filter = osf.CastedValue;
                foreach (Device.Component dc in _dataManager.Device.Components.Participants)
                {
                    dc.ComponentStatus.Filter(filter);
                }
            }

            if (localAlarmBuzzerChanged)
            {
                // With no SRD4000 nothing changes. With mixed states, for example two enabled and
                // one disabled, only a warning is shown. Otherwise every device takes the new
                // buzzer value.
                List<SRD4000> devices = _dataManager.Device.Components.OfType<SRD4000>().ToList();
                if (devices.Any())
                {
                    bool hasBuzzerEnabled = devices.Any(srd => srd.LocalAlarmIndicationEnabled);
                    bool hasBuzzerDisabled = devices.Any(srd => !srd.LocalAlarmIndicationEnabled);

                    if (hasBuzzerEnabled && hasBuzzerDisabled)
                    {
                        MessageBox.Show(this,
                            string.Format(Strings.ParameterChangeLocalBuzzerCustomConfigurationWarningFormat,
                                lab.Name),
                            lab.Name,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        bool buzzerEnabled = lab.CastedValue;
                        foreach (SRD4000 srd in devices)
                        {
                            srd.LocalAlarmIndicationEnabled = buzzerEnabled;
                        }
                    }
                }
            }

            try
            {
                // copy back values from paramsVisible to parameters
                _params.CopyValuesFrom(_paramsVisible);

                // sync parameters when we have uploadable ones and a device is connected
                SyncDataFlags syncFlags;
                // The changed parameters are always synced. Those that need a starting operation are
                // added only while the central is not running, the admin-only ones only for admins. Without a connection or uploadable changes,
                // syncFlags is None and the data is just saved locally.
                if (isDirty && _stateManager.IsConnected)
                {
                    // For example, connected, not running and admin gives ParametersDirty |
                    // ParametersStartingOp | ParametersAdminOnly. Connected, running and not admin
                    // gives ParametersDirty alone.
                    syncFlags = SyncDataFlags.ParametersDirty;
                    // partial upload (no matrix data)
                    if ((_stateManager.State & TELVENIA.Device.Connection.Commands.OperationalStatusValue.Running) == 0)
                        syncFlags |= SyncDataFlags.ParametersStartingOp;
                    if (Program.IsAdmin)
                        syncFlags |= SyncDataFlags.ParametersAdminOnly;
                }
                else
                {
                    // just save in local database
                    syncFlags = SyncDataFlags.None;
                }

                // maybe cancel at this point
                if (!_dataManager.Save(this, syncFlags))
                    return false;

                // Sent only after Save succeeded, so a false result here returns false even though
                // the data is already saved.
                if (isDirty && _stateManager.IsConnected &&
                    !Program.DataManager.SendFileToDevice(this, this.Text, false))
                    return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // UpdateDeviceIsHome(false) runs only after an admin changed the assistant features
            // and the save and send both succeeded.
            if (Program.IsAdmin)
            {
                // after successful save, update form if "home ones"
                if (isAssistant)
                    Program.UpdateDeviceIsHome(false);
            }

            // Redraws so the grid shows the committed values. UpdateButtons then clears the apply
            // state if nothing is pending.
            parameterGrid.Refresh();

            UpdateButtons();

            return true;
        }

        /// <summary>
        /// Events from other senders are ignored, as are entries that are not DeviceParameters.
        /// </summary>
        private void ParamsVisiblePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != _paramsVisible)
                return;

            DeviceParameter deviceParameter = _paramsVisible.Properties[e.PropertyName] as DeviceParameter;
            if (deviceParameter == null)
                return;

            if (!Program.ProductIsHome && deviceParameter is AssistantFeatures)
            {
                // HomeEditionFeatures follows the Hausalarm (home alarm) flag of AssistantFeatures
                // in the cloned set.
                _paramsCloned.GetParameter<HomeEditionFeatures>().CastedValue =
                    _paramsCloned.GetParameter<AssistantFeatures>().CastedValue.Contains(
                        AssistantFeatureFlag.Hausalarm);
            }

            // check connection
            if (!_stateManager.IsConnected && !Program.IsAdmin &&
                deviceParameter.SyncPolicy != SyncPolicyAttribute.SyncPolicyEnum.None)
            {
                // For a non-admin without a connection, any change to a syncing parameter is
                // undone at once. An error balloon appears 6 pixels below the grid's context menu
                // point for 30000 ms, and the buttons are not updated in this branch.
                deviceParameter.Reset();
                // show hint
                Point position = parameterGrid.PointToClient(parameterGrid.ContextMenuDefaultLocation);
                position.Y += 6;
                propertyTip.ToolTipIcon = ToolTipIcon.Error;
                propertyTip.Show(Strings.ErrorOnlyApplyWhenConnected, parameterGrid, position, 30000);
            }
            else
            {
                UpdateButtons();
            }
        }


        /// <summary>
        /// The form closes only if Apply succeeds. ParameterFormFormClosing then asks again only if
        /// the set is still dirty.
        /// </summary>
        private void OkBtnClick(object sender, EventArgs e)
        {
            if (Apply())
                Close();
        }

        /// <summary>
        /// Resetting before Close lets the closing handler skip its prompt when the reset leaves no
        /// pending edits.
        /// </summary>
        private void AbortBtnClick(object sender, EventArgs e)
        {
            _paramsVisible.Reset();
            Close();
        }

        private void ApplyBtnClick(object sender, EventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Opens the reset menu at the button's top-left corner, offset (0,0).
        /// </summary>
        private void resetBtn_Click(object sender, EventArgs e)
        {
            resetContextMenuStrip.Show((Control) sender, 0, 0);
        }

        /// <summary>
        /// Reverts the pending edits of the visible set. This entry is enabled only while edits are
        /// pending.
        /// </summary>
        private void InitialSettingsToolStripMenuItemClick(object sender, EventArgs e)
        {
            _paramsVisible.Reset();
            parameterGrid.Refresh();
        }

        /// <summary>
        /// Resets every visible spec to its default except those carrying NoResetAttribute.
        /// </summary>
        private void DefaultSettingsToolStripMenuItemClick(object sender, EventArgs e)
        {
            IEnumerable<PropertySpec> pp =
                _paramsVisible.Properties.Values.Where(
                    dp => !dp.Attributes.OfType<NoResetAttribute>().Any());
            foreach (PropertySpec p in pp)
            {
                p.ResetToDefault();
            }

            // force refresh (for read-only fields)
            parameterGrid.Refresh();
        }

        /// <summary>
        /// No pending edits: the form closes. Yes applies and keeps the form open if Apply fails.
        /// No discards the edits. Cancel or dismissing the dialog keeps the form open. The change
        /// handler is detached only when closing goes ahead.
        /// </summary>
        private void ParameterFormFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_paramsVisible.IsDirty())
                return;

            DialogResult result = MessageBox.Show(this, Strings.ParametersNotApplied, Strings.Parameters,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            switch (result)
            {
                case DialogResult.Yes:
                    if (!Apply())
                        e.Cancel = true;
                    break;
                case DialogResult.No:
                    _paramsVisible.Reset();
                    break;
                default:
                    e.Cancel = true;
                    break;
            }

            if (!e.Cancel)
                _paramsVisible.PropertyChanged -= ParamsVisiblePropertyChanged;
        }

        /// <summary>
        /// Shows an info balloon for the new selection. The text is a version error when the
        /// central software is below the parameter's minimum version, otherwise the descriptor's
        /// InfoText. Null text clears all tips.
        /// </summary>
        private void ParameterGridSelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
        {
            if (e.OldSelection == null)
                return;
            GridItem gridItem = e.NewSelection;
            PropertyGrid gridControl = parameterGrid;
            PropertyCustomCollection.PropertySpecDescriptor descriptor =
                (PropertyCustomCollection.PropertySpecDescriptor) gridItem.PropertyDescriptor;
            if (descriptor == null)
                return;
            string text;
            DeviceParameter param = descriptor.Item as DeviceParameter;
            Device.Connection.Commands.Discovery discoveryInfo =
                _dataManager.Device.CommunicationManager.DiscoveryInformation;
            // The version check runs only when discovery information exists and the selected item
            // is a DeviceParameter.
            if (discoveryInfo != null && param != null && !param.CheckMinimumVersion(discoveryInfo.CentralSoftwareVersion))
            {
                text = string.Format(Strings.ErrorParameterVersion, param.Name,
                        param.MinimumVersionAttribute.Version,
                        _dataManager.Device.CommunicationManager.DiscoveryInformation.CentralSoftwareVersion);
            }
            else
            {
                text = descriptor.InfoText;
            }
            if (text != null)
            {
                Point point = gridControl.PointToClient(gridControl.ContextMenuDefaultLocation);
                point.Y += 6;
                propertyTip.ToolTipIcon = ToolTipIcon.Info;
                propertyTip.ToolTipTitle = "Info";
                propertyTip.Show(text, gridControl, point, 30000);
                propertyTip.Show(text, gridControl, point, 30000);
                return;
            }
            propertyTip.RemoveAll();
        }

        /// <summary>
        /// Places the splitter at 280 pixels. parameterGrid_Resize repeats this on every resize.
        /// </summary>
        private void ParameterForm_Load(object sender, EventArgs e)
        {
            parameterGrid.MoveSplitterTo(280);

            // remove exception when validation tries to figure out if error has to be displayed
            foreach (Control gridView in parameterGrid.Controls)
            {
                // Finds the grid's internal view by its full type name, compared
                // case-insensitively, and swaps its service provider for one bound to
                // parameterGrid.
                if (String.Compare(gridView.GetType().FullName,
                        "System.Windows.Forms.PropertyGridInternal.PropertyGridView",
                        StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // This relies on the private field name "serviceProvider" in the .NET framework's
                    // internal PropertyGridView; Mono's grid view has no such field and keeps its
                    // own error dialog.
                    FieldInfo fiServiceProvider = gridView.GetType().GetField("serviceProvider",
                        BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fiServiceProvider != null)
                        fiServiceProvider.SetValue(gridView, new PropertyGridErrorDialogServiceProvider(parameterGrid));
                }
            }
        }

        /// <summary>
        /// Walks all descendants depth-first and sets Multiline on every TextBox, including nested
        /// ones.
        /// </summary>
        private static void MakeTextBoxesMultiline(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is TextBox)
                    ((TextBox)child).Multiline = true;
                MakeTextBoxesMultiline(child);
            }
        }

        /// <summary>
        /// Keeps the label column at 280 pixels after each resize of the grid.
        /// </summary>
        private void parameterGrid_Resize(object sender, EventArgs e)
        {
            parameterGrid.MoveSplitterTo(280);
        }
    }
}
