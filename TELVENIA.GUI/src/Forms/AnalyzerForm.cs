/*
 * Runs an Analyzer that measures or unassigns the target component against its candidate parents,
 * with one AnalyzerParentControl per parent in the flow panel. Load builds the parent list and its
 * controls. The start button creates fresh signal store items, loads each control's state into a
 * new Analyzer, and runs Start or Unassign on a background thread. The Analyzer reports back
 * through events and the IAnalyzerProgressReceiver methods, which re-enter on the UI thread
 * through Invoke before touching controls. ProgressFinished ends a run by keeping or discarding
 * the stored results, closing any abort wait form and reporting the outcome.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.Utilities.Shared;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Parameter.StartingOperation;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Controls;

namespace TELVENIA.GUI.Forms
{
    public partial class AnalyzerForm : Form, Analyzer.IAnalyzerProgressReceiver, IProgressReceiver, IInvokeHandler
    {
        private readonly Component _target;
        private readonly Manager _dataManager;
        /// <summary>
        /// _ssi receives the current run's values. _ssiFull starts as a copy of the previous
        /// contents and is kept in step with _ssi by AnalyzerSignalStoreChanged.
        /// CreateNewSignalStore replaces both on each start.
        /// </summary>
        private SignalStoreItem _ssi, _ssiFull;
        /// <summary>
        /// Set only when a channel signal is copied into _ssiFull. If it is still false when the
        /// run ends, ProgressFinished removes both store items instead of keeping them.
        /// </summary>
        private bool _hasAnyMeasurements;
        /// <summary>
        /// Holds only the analyzer channel from ChannelGroup. SetTransmissionPower sends on its
        /// last entry.
        /// </summary>
        private List<Channel> _channels;
        private List<IParent> _parents;
        private Analyzer _analyzer;
        /// <summary>
        /// Keyed by parent. The state and progress callbacks index it directly, so every parent the
        /// Analyzer reports must have a control here.
        /// </summary>
        private Dictionary<IParent, AnalyzerParentControl> _apcs;
        private bool _running;
        /// <summary>
        /// Returned by AbortOperation to the Analyzer. Set by AbortProcess and cleared on each
        /// start.
        /// </summary>
        private bool _abort;
        /// <summary>
        /// Copy of setUnassignedCheck taken at start. It decides between Unassign and Start,
        /// whether history is reset, and which result message is shown.
        /// </summary>
        private bool _unassign;
        private System.Threading.Thread _backgroundThread;
        /// <summary>
        /// Set when the Analyzer reports Assigning or Unassigning. ProgressFinished shows a failure
        /// message only when it is set.
        /// </summary>
        private bool mParentChosen;
        /// <summary>
        /// Non-null while an abort is pending. It stops AbortProcess from opening a second wait
        /// form, and ProgressFinished closes and clears it.
        /// </summary>
        private PassiveWaitForm mStopWaitForm;

        public AnalyzerForm(Component target, Manager dataManager)
        {
            InitializeComponent();

            Icon = QuaraTro.Product.Global.Get().Icon;
            _target = target;
            _dataManager = dataManager;

            // Choose channel
            ChannelGroup cg = _dataManager.Device.Parameters.GetParameter<ChannelGroup>();
            // Only the analyzer channel from the device's ChannelGroup is measured.
            _channels = new List<Channel>();
            _channels.Add(cg.AnalyzerChannel);

            Running = false;
            _abort = false;
        }

        private void AnalyzerFormLoad(object sender, EventArgs e)
        {
            DoubleBuffered = true;

            // Starts from every assigned parent. When the CrossZoneRepeaters parameter is false,
            // only parents with no zone or with the target's zone are kept. For example, a parent
            // in another zone is dropped, while a parent with a null zone stays.
            _parents = _dataManager.Device.Components.AssignedParents.ToList();
            if (!_dataManager.Device.Parameters.GetParameter<CrossZoneRepeaters>().CastedValue)
            {
                _parents = _parents.Where(p => (p.Zone == null) || (p.Zone == _target.Zone)).ToList();
            }

            _apcs = new Dictionary<IParent, AnalyzerParentControl>();
            foreach (IParent parent in _parents)
            {
                // A control is created for every parent before any is added to the panel, so the
                // panel order follows the dictionary's enumeration.
                _apcs[parent] = new AnalyzerParentControl(_dataManager.Device, parent);
            }

            foreach (KeyValuePair<IParent, AnalyzerParentControl> kvp in _apcs)
            {
                kvp.Value.OnParentChosen += apc_ParentChosen;
                kvp.Value.MeasurementEnabledChanged += apc_MeasurementEnabledChanged;
                flowLayoutPanel.Controls.Add(kvp.Value);
            }

            _analyzer = null;

            targetPictureBox.Image = new Icon(DisplayComponent.GetIcon(_target), targetPictureBox.Size).ToBitmap();
            targetNameLabel.Text = _target.FullName;

            // The target's current parent starts out enabled for measurement, but only if it is
            // reachable. Its control is looked up directly, so the parent must be in the filtered
            // list.
            if (_target.Parent != null && _target.Parent.Reachable)
            {
                _apcs[_target.Parent].MeasurementEnabled = true;
            }

            // The history reset button and the pause box are shown only to extended admins.
            if (Program.IsAdminExt)
            {
                resetHistoryBtn.Visible = true;
                pauseCb.Visible = true;
            }
        }

        /// <summary>
        /// Raised from the analyzer thread. Invoke is synchronous, so the analyzer waits until the
        /// control is updated. The state selects the control's text and icon, and Assigning or
        /// Unassigning also marks that a parent was chosen.
        /// </summary>
        private void _analyzer_ParentStateChanged(IParent parent, Analyzer.ParentState newState)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => _analyzer_ParentStateChanged(parent, newState)));
                return;
            }

            var apc = _apcs[parent];
            apc.Idle = (newState == Analyzer.ParentState.Idle);
            switch (newState)
            {
            case Analyzer.ParentState.Idle:
                apc.Text = Strings.AnalyzerStatusIdle;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.None;
                break;
            case Analyzer.ParentState.Wakeup:
                apc.Text = Strings.AnalyzerStatusWakeup;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.AlarmClock;
                break;
            case Analyzer.ParentState.MeasuringNoise:
                apc.Text = Strings.AnalyzerStatusMeasuringNoise;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.Measure;
                break;
            case Analyzer.ParentState.Measuring:
                apc.Text = Strings.AnalyzerStatusMeasuring;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.Measure;
                break;
            case Analyzer.ParentState.Assigning:
                apc.Text = Strings.AnalyzerStatusAssigning;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.Save;
                mParentChosen = true;
                break;
            case Analyzer.ParentState.Unassigning:
                apc.Text = Strings.AnalyzerStatusUnassigning;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.Save;
                mParentChosen = true;
                break;
            case Analyzer.ParentState.WakeupReset:
                apc.Text = Strings.AnalyzerStatusWakeupReset;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.AlarmClockHammer;
                break;
            case Analyzer.ParentState.WaitForStartup:
                apc.Text = Strings.AnalyzerStatusWaitForStartup;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.Wait;
                break;
            case Analyzer.ParentState.Resume:
                apc.Text = Strings.AnalyzerStatusResume;
                apc.StateIcon = AnalyzerParentControl.AnalyzerStateIcon.Wait;
                break;
            }

            // The progress bar is reset to 0 of 0 on every state change, before the new state
            // reports its own progress.
            _analyzer_ParentProgressChanged(parent, 0, 0);
        }

        /// <summary>
        /// Marshals to the UI thread like the state handler, then passes current and max straight
        /// to the parent's control.
        /// </summary>
        private void _analyzer_ParentProgressChanged(IParent parent, int current, int max)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => _analyzer_ParentProgressChanged(parent, current, max)));
                return;
            }

            _apcs[parent].SetProgress(current, max);
        }

        /// <summary>
        /// Ignored once ProgressFinished has cleared _analyzer. Parents without a control are
        /// skipped. The control gets both the averages and the full history for the channel.
        /// </summary>
        private void _analyzer_OnSignalHistoryUpdated(Channel channel, IParent parent)
        {
            if (_analyzer == null)
                return;

            if (_apcs.ContainsKey(parent))
            {
                _apcs[parent].UpdateSignalData(
                    _analyzer.GetAverageSignals(parent),
                    _analyzer.GetSignalHistory(parent),
                    channel
                );
            }
        }

        /// <summary>
        /// The tri-state "all parents" box is refreshed first, even before a run. The Analyzer is
        /// updated only while one exists; otherwise the state is read from the controls at start.
        /// </summary>
        private void apc_MeasurementEnabledChanged(IParent parent, bool enabled)
        {
            UpdateEnabledParentsCheck();

            if (_analyzer == null)
                return;

            _analyzer.ParentsEnabled[parent] = enabled;
        }

        /// <summary>
        /// Every control is disabled first, so no second parent can be chosen while the choice is
        /// being handled.
        /// </summary>
        private void apc_ParentChosen(IParent parent)
        {
            foreach (KeyValuePair<IParent, AnalyzerParentControl> kvp in _apcs)
            {
                kvp.Value.ControlsEnabled = false;
            }

            if (_analyzer == null)
                return;

            _analyzer.Choose(parent);
        }

        private void StartStopButtonClick(object sender, EventArgs e)
        {
            if (!Running)
            {
                // Kill the old thread, in case its still bound to some wait handle.
                if (_backgroundThread != null && _backgroundThread.ThreadState == System.Threading.ThreadState.Running)
                {
                    _backgroundThread.Abort();
                }

                // The mode is fixed for the whole run; later changes to the box do not affect it.
                _unassign = setUnassignedCheck.Checked;

                if (!_unassign)
                {
                    // In measurement mode at least one parent must be enabled, or an error is
                    // shown and nothing starts. In unassign mode neither this check nor the reset
                    // of mParentChosen happens.
                    if (_apcs.All(apc => apc.Value.MeasurementEnabled == false))
                    {
                        MessageBox.Show(
                            this,
                            Strings.AnalyzerErrorNoParentEnabled,
                            QuaraTro.Product.Global.Get().FullName, MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                        );
                        return;
                    }

                    mParentChosen = false;
                }
                // Setting Running updates the button text and locks the option boxes.
                Running = true;
                _abort = false;
                // Must come before the Analyzer is created, because the new _ssi is passed to it.
                CreateNewSignalStore();

                // Create analyzer
                _analyzer = new Analyzer(
                    _dataManager.Device,
                    _target,
                    _parents,
                    _channels,
                    this,
                    _ssi
                );
                // These handlers are attached to each new Analyzer instance. ProgressFinished
                // detaches them when it keeps the results.
                _analyzer.OnParentStateChanged += _analyzer_ParentStateChanged;
                _analyzer.OnParentProgressChanged += _analyzer_ParentProgressChanged;
                _analyzer.OnSignalHistoryUpdated += _analyzer_OnSignalHistoryUpdated;

                // Setup analyzer
                foreach (KeyValuePair<IParent, AnalyzerParentControl> kvp in _apcs)
                {
                    // Each control's enabled flag is copied into the Analyzer, and its old plot
                    // data is cleared.
                    _analyzer.ParentsEnabled[kvp.Value.IParent] = kvp.Value.MeasurementEnabled;
                    kvp.Value.ClearSignalData();
                }
                _analyzer.AssumeDecommissoned = decommissionedCheck.Checked;
                _analyzer.Paused = pauseCb.Checked;

                // Signal history is reset only for measurement runs.
                if (!_unassign)
                    _analyzer.ResetSignalHistory();

                                // Execute analyzer in its own thread.
                _backgroundThread = new System.Threading.Thread(
                    !_unassign ? (System.Threading.ThreadStart)(() => _analyzer.Start()) : () =>
                    {
                        _analyzer.Unassign();
                    }
                )
                {
                    Name = "Analyzer" + (_unassign ? " unassign" : "") + " thread"
                };
                // As a background thread, it does not keep the process alive after the foreground
                // threads end.
                _backgroundThread.IsBackground = true;
                _backgroundThread.Start();

                // This runs after the thread starts. Each parent's control is enabled only where
                // CanMoveTo allows the target to be moved to that parent.
                foreach (AnalyzerParentControl apc in _apcs.Values)
                {
                    apc.ControlsEnabled = _analyzer.CanMoveTo(apc.IParent);
                }
            }
            else
            {
                AbortProcess();
            }
        }

        /// <summary>
        /// Mirrors one change in _ssi into _ssiFull. The case is chosen by which arguments are
        /// null: a null component means a noise update, a non-null channel means a signal update,
        /// and otherwise it is a parent assignment.
        /// </summary>
        private void AnalyzerSignalStoreChanged(
            SignalStoreItem ssi,
            IParent parent,
            Component component, Channel channel
        )
        {
            // Nothing is mirrored once _ssiFull is null.
            if (_ssiFull == null)
                return;

            if (component == null)
            {
                // Noise is copied only if _ssi actually holds a value for that parent and channel.
                var noise = ssi.GetNoise(parent);
                if (noise != null && noise.ContainsKey(channel))
                {
                    var signalStrength = noise[channel];
                    _ssiFull.SetNoise(parent, channel, signalStrength);
                }
                return;
            }

            if (channel != null)
            {
                if (parent == null)
                    return;

                // The target's existing signals under this parent are cleared in _ssiFull before
                // the new value from _ssi is written.
                _ssiFull.ClearSignals(parent, _target);
                var cd = _ssi.GetComponentData(component, parent);
                if (cd != null && cd.ContainsKey(channel))
                {
                    var snp = cd[channel];
                    _ssiFull.SetSignal(parent, component, channel, snp.Signal);
                    // Marks that the run produced a measured signal, so the store items are kept
                    // at the end.
                    _hasAnyMeasurements = true;
                }
                return;
            }

            _ssiFull.SetParent(component, parent);
        }

        private void SetTransmissionPower(bool max, byte power = 0xff)
        {
            // An explicit level is sent only when max is false and power is not the default 0xff.
            // For example, (false, 40) sends MinimumPower with 40, (false) sends
            // MinimumPower with 1, and (true) sends MaximumPower with 0.
            bool hasPower = !max && (power != 0xff);

            // The call is addressed from the center to the target's id on the last analyzer
            // channel, with the flag for setting the target's transmission power level.
            AnalyzerCall call =
                new AnalyzerCall(
                    LogId.Center, _target.Id,
                    AnalyzerCall.Flags.SetTargetTransmissionPowerLevel,
                    _channels.Last(),
                    hasPower ? power : max ? (byte)0 : (byte)1,
                    hasPower
                        ? AnalyzerCall.CallType.MinimumPower
                        : max
                            ? AnalyzerCall.CallType.MaximumPower
                            : AnalyzerCall.CallType.MinimumPower
                );
            // The wait form sends the call through the device's CommunicationManager. A reply
            // counts as success only if SensorCallAckFrameEvaluator accepts it for the target's
            // id. The timeout argument is 15000.
            CommandWaitForm dlg =
                new CommandWaitForm(_dataManager.Device.CommunicationManager, call,
                    (CommunicationManager cm, Frame frame) =>
                        CommandWaitForm.SensorCallAckFrameEvaluator(frame, _target.Id),
                    15000)
                {
                    What = hasPower
                        ? string.Format("Sendeleistung Umschalten von {0} auf {1}", _target.DisplayId, power)
                        : string.Format("Sendeleistung Umschalten von {0}", _target.DisplayId)
                };
            dlg.Start(this);
        }

        private void CreateNewSignalStore()
        {
            if (_ssi != null)
            {
                // The old _ssi is detached, so the previous run's item no longer writes into the
                // mirror.
                _ssi.SignalStoreChanged -= AnalyzerSignalStoreChanged;
            }

            // The baseline is the previous run's complete item, or the store's current item on the
            // first run. This lets repeated runs build on earlier results.
            var oldCurrent = _ssiFull ?? _dataManager.Device.SignalStore.Current;
            // Each call adds two new items to the device's signal store: the run item and the
            // complete item.
            _ssi = _dataManager.Device.SignalStore.AddItem(Strings.Analyzer, _dataManager.Device);
            _ssiFull = _dataManager.Device.SignalStore.AddItem(
                string.Format("{0} ({1})", Strings.Analyzer, Strings.Complete),
                _dataManager.Device
            );
            _ssiFull.CopyValuesFrom(oldCurrent);

            _ssi.SignalStoreChanged += AnalyzerSignalStoreChanged;

            // The new items start without measurements until AnalyzerSignalStoreChanged copies a
            // signal.
            _hasAnyMeasurements = false;
        }

        #region IAnalyzerProgressReceiver Members

        public int CurrentProgress { get; private set; }

        public void ProgressInit()
        {
        }

        public void ProgressInit(int min, int max)
        {
        }

        /// <summary>
        /// Called from the analyzer thread when the run ends. It marshals to the UI thread, clears
        /// Running and closes any abort wait form.
        /// </summary>
        public void ProgressFinished(bool success)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => ProgressFinished(success)));
                return;
            }

            Running = false;

            if (mStopWaitForm != null)
            {
                mStopWaitForm.Finished(true);
                mStopWaitForm = null;
            }

            if (_hasAnyMeasurements)
            {
                if (_analyzer != null)
                {
                    if (_ssi != null)
                    {
                        // The Analyzer's averaged noise and signal for every parent and channel
                        // are written into the run's store item.
                        foreach (IParent parent in _analyzer.GetParents())
                        {
                            foreach (KeyValuePair<Channel, SignalNoisePair> kvp in _analyzer.GetAverageSignals(parent))
                            {
                                _ssi.SetNoise(parent, kvp.Key, kvp.Value.Noise);
                                _ssi.SetSignal(parent, _target, kvp.Key, kvp.Value.Signal);
                            }
                        }
                    }

					// The handlers are detached and the Analyzer is dropped, so late history
					// events stop at the null check.
					_analyzer.OnParentStateChanged -= _analyzer_ParentStateChanged;
					_analyzer.OnParentProgressChanged -= _analyzer_ParentProgressChanged;
					_analyzer.OnSignalHistoryUpdated -= _analyzer_OnSignalHistoryUpdated;

                    _analyzer = null;
                }
            }
            else
            {
				// If there is nothing to show, the "Analyzer" and "Analyzer (complete)" tabs shall be removed.
                if (_ssi != null)
                {
                    _dataManager.Device.SignalStore.Remove(_ssi);
                }

                if (_ssiFull != null)
                {
                    _dataManager.Device.SignalStore.Remove(_ssiFull);
                }
            }

			// All choose controls stay disabled after a run, whatever its outcome.
			foreach (KeyValuePair<IParent, AnalyzerParentControl> kvp in _apcs)
			{
				kvp.Value.ControlsEnabled = false;
			}
			// The complete item becomes the refreshed current view, unless it is null.
			if (_ssiFull != null)
				_dataManager.Device.SignalStore.RefreshCurrent(_ssiFull);

            // On success a message is shown and the form closes, which goes through
            // AnalyzerForm_FormClosing with Running already false.
            if (success)
            {
                MessageBox.Show(
                    this,
                    _unassign ? Strings.AnalyzerUnassignSuccess : Strings.AnalyzerMoveSuccess,
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Information
                );
                Close();
                return;
            }

            if (mParentChosen)
            {
                // If there was a parent chosen, some error has happened during operation, which needs to be displayed.
                // When nothing has been chosen, the process has already displayed the reason why it could not be choosen. (in case of unasssign only MessenCollectors can be chosen - show related msg.)
                MessageBox.Show(
                    this,
                    _unassign ? Strings.AnalyzerUnassignFailure : Strings.AnalyzerMoveFailure,
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// A non-null exception is not handled here and raises NotImplementedException. Only the
        /// call without an exception goes on to ProgressFinished(bool).
        /// </summary>
        public void ProgressFinished(bool success, Exception ex)
        {
            if (ex != null)
            {
                throw new NotImplementedException("Analyzer ProgressFinished with Exception");
            }

            ProgressFinished(success);
        }

        public void ProgressChanged(int value)
        {
        }

        public void ProgressMessageLogged(string message)
        {
        }

        /// <summary>
        /// This may be called from the analyzer thread, so the message box is shown on the UI
        /// thread.
        /// </summary>
        public void ShowError(string message)
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => ShowError(message)));
                return;
            }

            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Gives the Analyzer the abort flag set by AbortProcess.
        /// </summary>
        public bool AbortOperation
        {
            get { return _abort; }
        }

        public bool CanAbort { get; set; }
        #endregion

        #region IInvokeHandler Members

        /// <summary>
        /// These let non-UI code run delegates on the form's thread through Control.Invoke and
        /// BeginInvoke.
        /// </summary>
        object IInvokeHandler.Invoke(Delegate method)
        {
            return Invoke(method);
        }

        IAsyncResult IInvokeHandler.BeginInvoke(Delegate method)
        {
            return BeginInvoke(method);
        }
        #endregion

        #region UI updates

        /// <summary>
        /// The setter does nothing when the value is unchanged. Otherwise it refreshes the
        /// start/stop button and the option boxes.
        /// </summary>
        public bool Running
        {
            get
            {
                return _running;
            }
            private set
            {
                if (_running == value)
                    return;

                _running = value;

                updateStartStopButton();
            }
        }

        /// <summary>
        /// During a run all three option boxes are locked. When idle, the unassign box is enabled
        /// again, and the other two only while unassign mode is off, the same as
        /// setUnassignedCheck_CheckedChanged.
        /// </summary>
        private void updateStartStopButton()
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => updateStartStopButton()));
                return;
            }

            if (Running)
            {
                startStopButton.Text = Strings.AnalyzerStop;
                enabledParentsCheck.Enabled = decommissionedCheck.Enabled = setUnassignedCheck.Enabled = false;
            }
            else
            {
                startStopButton.Text = Strings.AnalyzerStart;
                setUnassignedCheck.Enabled = true;
                enabledParentsCheck.Enabled = decommissionedCheck.Enabled = !setUnassignedCheck.Checked;
            }
        }

        /// <summary>
        /// Sets the tri-state box from the controls. With 5 parents, 0 enabled gives Unchecked, 3
        /// gives Indeterminate, and 5 gives Checked; with no parents it is Unchecked.
        /// </summary>
        private void UpdateEnabledParentsCheck()
        {
            var numChecked = _apcs.Values.Count(apc => apc.MeasurementEnabled == true);
            if (numChecked <= 0)
                enabledParentsCheck.CheckState = CheckState.Unchecked;
            else if (numChecked < _apcs.Count)
                enabledParentsCheck.CheckState = CheckState.Indeterminate;
            else
                enabledParentsCheck.CheckState = CheckState.Checked;
        }
        #endregion

        /// <summary>
        /// Closing during a run is turned into an abort and the close is cancelled. Otherwise the
        /// data must save, or the close is cancelled; the CRC is updated only after a successful
        /// save.
        /// </summary>
        private void AnalyzerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_running)
            {
                AbortProcess();
                e.Cancel = true;
                return;
            }

            if (!Program.DataManager.Save(this))
            {
                e.Cancel = true;
                return;
            }

            Program.DataManager.Device.UpdateCRC();

            if (_ssi != null)
            {
                _ssi.SignalStoreChanged -= AnalyzerSignalStoreChanged;
            }
        }

        /// <summary>
        /// The abort flag is set on every call. The first call disables the choose controls and
        /// opens a non-modal wait form; later calls only bring that form to the front.
        /// </summary>
        private void AbortProcess()
        {
            _abort = true;
            if (mStopWaitForm == null)
            {
                foreach (KeyValuePair<IParent, AnalyzerParentControl> kvp in _apcs)
                {
                    kvp.Value.ControlsEnabled = false;
                }

                mStopWaitForm = new PassiveWaitForm(Strings.CanceledWaitForOperationFinished, Text)
                {
                    Icon = QuaraTro.Product.Global.Get().Icon,
                    ShowIcon = true
                };
                mStopWaitForm.Show(this);
                return;
            }

            mStopWaitForm.Activate();
        }

        private void AnalyzerForm_Shown(object sender, EventArgs e)
        {
            var repeaters = _dataManager.Device.Components.Repeaters;
            // Collects the names of repeaters that report a connection fault. If there are any,
            // they are listed one per line and the form closes before any run can start.
            string[] unreachableRepeaters = repeaters
                .Where((r) => r.ComponentStatus.HasConnectionFault)
                .Select((r) => r.FullName)
                .ToArray();
            if (unreachableRepeaters.Count() > 0)
            {
                string msg = string.Format(Strings.AnalyzerErrorRepeatersUnreachable, string.Join(",\n", unreachableRepeaters));
                MessageBox.Show(this, msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        private void activateAllButton_Click(object sender, EventArgs e)
        {
            if (Running)
                return;

            foreach (var apc in _apcs.Values)
            {
                apc.MeasurementEnabled = true;
            }
        }

        private void activateNoneButton_Click(object sender, EventArgs e)
        {
            if (Running)
                return;

            foreach (var apc in _apcs.Values)
            {
                apc.MeasurementEnabled = false;
            }
        }

        /// <summary>
        /// Does nothing unless an Analyzer exists, that is, during a run.
        /// </summary>
        private void resetHistoryBtn_Click(object sender, EventArgs e)
        {
            if (_analyzer == null)
                return;
            _analyzer.ResetSignalHistory();
        }

        private void enabledParentsCheck_CheckStateChanged(object sender, EventArgs e)
        {
            // Ignores the changes caused by the propagation loop below.
            if (mChangingEnabledParentsCbChecked)
                return;

            switch (enabledParentsCheck.CheckState)
            {
            case CheckState.Checked:
                enabledParentsCheck.Text = Strings.AnalyzerEnabledParentsAll;
                break;
            case CheckState.Indeterminate:
                enabledParentsCheck.Text = Strings.AnalyzerEnabledParentsSome;
                // Indeterminate only updates the text; the parents' states are left as they are.
                return;
            case CheckState.Unchecked:
                enabledParentsCheck.Text = Strings.AnalyzerEnabledParentsNone;
                break;
            }

            // Each control raises MeasurementEnabledChanged, which calls UpdateEnabledParentsCheck
            // and sets this box's state again. The flag makes that nested event return at once.
            mChangingEnabledParentsCbChecked = true;
            bool newValue = enabledParentsCheck.Checked;
            foreach (AnalyzerParentControl apc in _apcs.Values)
            {
                apc.MeasurementEnabled = newValue;
            }
            mChangingEnabledParentsCbChecked = false;
        }

        /// <summary>
        /// Unassign mode disables every parent control and the other two option boxes.
        /// </summary>
        private void setUnassignedCheck_CheckedChanged(object sender, EventArgs e)
        {
            bool enabled = !setUnassignedCheck.Checked;
            foreach (AnalyzerParentControl apc in _apcs.Values)
            {
                apc.Enabled = enabled;
            }
            enabledParentsCheck.Enabled = enabled;
            decommissionedCheck.Enabled = enabled;
        }

        private void pauseCb_CheckedChanged(object sender, EventArgs e)
        {
            // Pause is passed on right away only during a run. Otherwise it is read when the next
            // run starts.
            if (Running && _analyzer != null)
            {
                _analyzer.Paused = pauseCb.Checked;
            }
        }

        private void transmitPwrMaxBtn_Click(object sender, EventArgs e)
        {
            SetTransmissionPower(true);
        }

        private void transmitPwr10Btn_Click(object sender, EventArgs e)
        {
            SetTransmissionPower(false);
        }

        private void transmitPwrCustomBtn_Click(object sender, EventArgs e)
        {
            // The edit's range is 1 to 63, so the cast value is never the default 0xff and an
            // explicit level is always sent.
            SetTransmissionPower(false, (byte)transmitPwrCustomEdit.Value);
        }

        /// <summary>
        /// True only while enabledParentsCheck_CheckStateChanged is pushing its state to the parent
        /// controls.
        /// </summary>
        private bool mChangingEnabledParentsCbChecked;
    }
}
