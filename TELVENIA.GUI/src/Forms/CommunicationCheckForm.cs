/*
 * Runs a broadcast test against one selected target (the all-components entry, an alarm group or a
 * physical zone) in one of three modes: communication check, test alarm or configuration check.
 * Start works out the expected members, sends the test frame and starts a one-second timer. Frames
 * from the communication manager may arrive off the UI thread; they are marshalled back and
 * matched against the expected list, and each responder is taken out of the missing list and
 * colored. After twelve seconds the frame is resent once with a shorter delay. When the progress
 * bar fills, the controls are unlocked and, outside configuration mode, a result dialog lists
 * missing and unexpected responders; the configuration check instead sends one more
 * configuration-check frame from a separate timer after the chosen timeout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using System.Timers;
using System.ComponentModel;
using Component = TELVENIA.Device.Component;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// Stellt ein Formular bereit, mit welchem ein Durchsagetest ausgeführt werden kann.
    /// </summary>
    public partial class CommunicationCheckForm : Form
    {
        /// <summary>
        /// Length of the broadcast itself in seconds. With two cycle times it gives the progress
        /// length: 148 * 2 + 30 = 326 seconds, or 341 with the test-alarm delay.
        /// </summary>
        private const int _broadcastTime = 30;
        private const int _testAlarmDelay = 15; // zusätzliche 15sec zum Test-Alarm versenden.
        /// <summary>
        /// Delay in seconds placed into the first frame. The retry at 12 seconds subtracts the
        /// elapsed time from it, so the resent frame carries 24 - 12 = 12.
        /// </summary>
        private const int _frameInitialDelay = 24;
        private const int _cycleTime = 148;
        /// <summary>
        /// Created anew on each configuration-check start. Its Elapsed event runs on a thread-pool
        /// thread, not on the UI thread.
        /// </summary>
        private System.Timers.Timer testConfigurationTimer;

        /// <summary>
        /// Cleared by UpdateGUI while a test runs, so FormClosing cancels any close until the
        /// controls are unlocked again.
        /// </summary>
        private bool _allowClosing = true;

        private readonly Color _greenCheckedColor = Color.FromArgb(128, 255, 128);
        private readonly Color _redCheckedColor = Color.FromArgb(255, 180, 180);
        /// <summary>
        /// Set by UpdateGUI to red for a test alarm and green otherwise, and used by
        /// ProcessResponse to mark responders.
        /// </summary>
        private Color _checkedColor = Color.Transparent;

        private Manager _dataManager;
        private CommunicationManager _commManager;

        private BindingList<IBroadcastTestable> _broadcastTargets;

        private int _elapsedSeconds;
        private int _maxSeconds;
        private bool _isRunning;
        private bool _retrySent;
        private SensorCall _frame;
        /// <summary>
        /// _expected holds the target's members for the current mode. _missing starts as a copy of
        /// it and shrinks with each response. _unexpected collects ids not found in _expected, one
        /// entry per such frame, so a repeated id is listed repeatedly.
        /// </summary>
        private List<Component> _expected;
        private List<Component> _missing;
        private List<LogId> _unexpected;

        /// <summary>
        /// Erstellt eine Instanz des <see cref="CommunicationCheckForm"/>.
        /// </summary>
        public CommunicationCheckForm(Manager dataManager, CommunicationManager commManager)
        {
            InitializeComponent();
            Icon = QuaraTro.Product.Global.Get().Icon;

            _dataManager = dataManager;
            _commManager = commManager;
            // Subscribed for the whole form lifetime; the handler ignores frames while no test is
            // running.
            _commManager.FrameReceived += _commManager_FrameReceived;
            _broadcastTargets = new BindingList<IBroadcastTestable>();
            // Selects the second timeout entry, which startBtn_Click turns into (1 + 1) * 60 + 18
            // = 138 seconds.
            checkConfigurationTimeoutUd.SelectedIndex = 1;
        }

        /// <summary>
        /// Finalisiert diese Instanz des <see cref="CommunicationCheckForm"/>.
        /// </summary>
        ~CommunicationCheckForm()
        {
            // The finalizer also detaches the handler from the communication manager.
            _commManager.FrameReceived -= _commManager_FrameReceived;
        }

        /// <summary>
        /// Rebuilds the target list. The all-components entry comes first, then each alarm group
        /// and physical zone that has at least one broadcast member for the current test-alarm
        /// setting. BeginUpdate and EndUpdate keep the combo box from redrawing while the bound
        /// list is emptied and refilled.
        /// </summary>
        private void UpdateBroadcastTargets()
        {
            targetSelector.BeginUpdate();
            var oldSelection = targetSelector.SelectedItem;
            _broadcastTargets.Clear();
            IEnumerable<Component> participants =
                this._dataManager.Device.Components.Participants;
            bool testalarm = testAlarmRadioButton.Checked;
            _broadcastTargets.Add(new AllComponents());
            List<AlarmGroup> alarmGroups = _dataManager.Device.AlarmGroups
                .Where(ag => ag.GetBroadcastMembers(participants, testalarm).Count > 0)
                .ToList();
            foreach (AlarmGroup alarmGroup in alarmGroups)
            {
                _broadcastTargets.Add(alarmGroup);
            }
            List<PhysicalZone> physicalZones = _dataManager.Device.PhysicalZones
                .Where(pz => pz.GetBroadcastMembers(participants, testalarm).Count > 0)
                .ToList();
            foreach (PhysicalZone physicalZone in physicalZones)
            {
                _broadcastTargets.Add(physicalZone);
            }
            targetSelector.EndUpdate();
            // The previous selection is kept if it is still in the rebuilt list; otherwise the
            // first entry is chosen.
            if (_broadcastTargets.Contains(oldSelection as IBroadcastTestable))
            {
                targetSelector.SelectedItem = oldSelection;
            }
            else if (_broadcastTargets.Count > 0)
            {
                targetSelector.SelectedIndex = 0;
            }
            else
            {
                targetSelector.SelectedIndex = -1;
            }
        }

        private void broadcastCheckForm_Load(object sender, EventArgs e)
        {
            // Each target shows its BroadcastName. The list mixes types, so the name is read from
            // each item rather than through a DisplayMember (Mono reads that from the first item's
            // type). Items then arrive through the BindingList that UpdateBroadcastTargets fills.
            targetSelector.Format += (s, a) => a.Value = ((IBroadcastTestable)a.ListItem).BroadcastName;
            targetSelector.DataSource = _broadcastTargets;
            // Runs after DataSource is bound so the filled list shows in the combo box.
            // PopulateResultBox then lists the members of the chosen target.
            UpdateBroadcastTargets();
            PopulateResultBox();
        }

        private void startBtn_Click(object sender, EventArgs e)
        {
            var target = targetSelector.SelectedItem as IBroadcastTestable;
            if (target == null)
            {
                return;
            }
            // Membership is computed with the flag set in both test-alarm and configuration mode,
            // the same way PopulateResultBox does it.
            this._expected = target.GetBroadcastMembers(
                _dataManager.Device.Components.Participants,
                this.testAlarmRadioButton.Checked || this.checkConfigurationRadioButton.Checked);
            this.participantsLb.ClearColors();
            _unexpected = new List<LogId>();
            _missing = new List<Component>(_expected);

            // UpdateGUI resets the progress maximum and the elapsed count, so it must run before
            // the configuration branch below sets its own maximum.
            UpdateGUI(true);
            _isRunning = true;
            _retrySent = false;
            foreach (Component participant in _dataManager.Device.Components.Participants)
            {
                // Removes the AutomaticAlarmTest flag from every participant's stored status
                // before the test frame is built and sent.
                participant.ComponentStatus.Remove(ComponentStatus.ComponentStatusFlags.AutomaticAlarmTest);
            }

            _frame = target.TestBroadcast(
                false,
                testAlarmRadioButton.Checked,
                checkConfigurationRadioButton.Checked,
                (byte)_frameInitialDelay);
            _commManager.Send(_frame);
            if (checkConfigurationRadioButton.Checked)
            {
                testConfigurationTimer = new System.Timers.Timer();
                if (checkConfigurationTimeoutUd.SelectedIndex == -1)
                {
                    testConfigurationTimer.Interval = 78000;
                    testProgress.Maximum = 78;
                }
                else
                {
                    // The timeout is the selected index plus one, in minutes, plus 18 seconds.
                    // Index 2 gives 3 * 60 * 1000 + 18000 = 198000 ms and a progress maximum of
                    // 198. The 78-second value used with no selection equals index 0.
                    testConfigurationTimer.Interval = (checkConfigurationTimeoutUd.SelectedIndex + 1) * 60 * 1000 + 18000;
                    testProgress.Maximum = (checkConfigurationTimeoutUd.SelectedIndex + 1) * 60 + 18;
                }
                testConfigurationTimer.Start();
                testConfigurationTimer.Elapsed += new ElapsedEventHandler(testConfigurationTimeElapsed);
            }
            else
            {
                testProgress.Maximum = this._maxSeconds;
            }
        }

        /// <summary>
        /// Fires once the configuration timeout has passed. It sends a configuration-check frame
        /// built with 0xFF for the first two arguments and all alarm groups, then disables the
        /// timer so it does not fire again.
        /// </summary>
        private void testConfigurationTimeElapsed(object sender, ElapsedEventArgs e)
        {
            _commManager.Send(SensorCall.TestConfigurationCheck(0xFF, 0xFF, AGroups.All, false, 0));
            testConfigurationTimer.Enabled = false;
        }

        private void targetSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.PopulateResultBox();
        }

        /// <summary>
        /// Called by the communication manager for each received frame. When invoked from another
        /// thread, it re-posts itself to the UI thread with BeginInvoke and returns, so the checks
        /// below and the list updates run on the UI thread. Any exception raised while handling a
        /// frame is discarded.
        /// </summary>
        private void _commManager_FrameReceived(Frame frame)
        {
            try
            {
                if (!_isRunning)
                {
                    return;
                }
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => _commManager_FrameReceived(frame)));
                    return;
                }
                // A test alarm only counts status frames that carry the AutomaticAlarmTest flag.
                // The other two modes count CommunicationCheckResponse frames.
                if (testAlarmRadioButton.Checked)
                {
                    if (frame is SetComponentStatus)
                    {
                        var setState = frame as SetComponentStatus;
                        if ((setState.FieldStatusAdd.Flags &
                            ComponentStatus.ComponentStatusFlags.AutomaticAlarmTest) > 0)
                        {
                            ProcessResponse(setState.FieldLogId);
                        }
                    }
                }
                else
                {
                    if (frame is CommunicationCheckResponse)
                    {
                        var response = frame as CommunicationCheckResponse;
                        ProcessResponse(response.FieldId);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ticks each second while a test runs and advances the progress bar. At 12 seconds the
        /// frame is sent once more with the remaining delay, never below 1, after OriginalData is
        /// cleared. _retrySent limits this to a single resend.
        /// </summary>
        private void secondTimer_Tick(object sender, EventArgs e)
        {
            _elapsedSeconds++;
            testProgress.Value = _elapsedSeconds;
            if (_elapsedSeconds >= 12 && !_retrySent)
            {
                int delay = _frameInitialDelay - _elapsedSeconds;
                _frame.FieldDelay = (byte)(delay > 0 ? delay : 1);
                _frame.OriginalData = null;
                _commManager.Send(_frame);
                _retrySent = true;
            }

            // The maximum is 326 or 341 seconds from UpdateGUI, or the configuration value set at
            // start.
            if (_elapsedSeconds >= testProgress.Maximum)
            {
                UpdateGUI(false);
                // testConfigurationTimer läuft bis zum timeout weiter
                if (!this.checkConfigurationRadioButton.Checked)
                {
                    // Only outside configuration mode does this timer end the test and show the
                    // result.
                    TestComplete();
                }
            }
        }

        private void CommunicationCheckForm_FormClosing(object sender,
            FormClosingEventArgs e)
        {
            if (!_allowClosing)
            {
                e.Cancel = true;
            }
        }

        private void testAlarmRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Target membership depends on the test-alarm flag, so the list is rebuilt before the
            // members are shown again.
            this.UpdateBroadcastTargets();
            this.PopulateResultBox();
        }

        private void checkConfigurationRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.PopulateResultBox();
            // CheckedChanged fires both when this button is checked and when it is unchecked, so
            // the timeout box and the participant list follow the current state.
            this.checkConfigurationTimeoutUd.Enabled =
                this.checkConfigurationRadioButton.Checked;
            this.participantsLb.Enabled = !this.checkConfigurationRadioButton.Checked;
        }

        /// <summary>
        /// Locks or unlocks the mode and target controls for a running test, and resets the
        /// progress bar and the elapsed seconds. Passing true starts the one-second timer; passing
        /// false stops it.
        /// </summary>
        private void UpdateGUI(bool running)
        {
            this.participantsLb.SelectedIndex = -1;
            if (this.testAlarmRadioButton.Checked)
            {
                this._checkedColor = _redCheckedColor;
            }
            else
            {
                this._checkedColor = _greenCheckedColor;
            }
            this._allowClosing = !running;
            this.startBtn.Enabled = !running;
            this.targetSelector.Enabled = !running;
            this.communicationCheckRadioButton.Enabled = !running;
            this.testAlarmRadioButton.Enabled = !running;
            this.checkConfigurationRadioButton.Enabled = !running;
            this.checkConfigurationTimeoutUd.Enabled =
                !running && this.checkConfigurationRadioButton.Checked;
            this._maxSeconds = _cycleTime * 2 + _broadcastTime;
            if (this.testAlarmRadioButton.Checked)
            {
                this._maxSeconds += _testAlarmDelay;
            }
            this.testProgress.Minimum = 0;
            this.testProgress.Maximum = this._maxSeconds;
            this.testProgress.Value = 0;
            this.testProgress.Enabled = running;
            this._elapsedSeconds = 0;
            if (running)
            {
                this.secondTimer.Start();
            }
            else
            {
                this.secondTimer.Stop();
            }
        }

        /// <summary>
        /// Ends the test and reports the result. A test alarm succeeds when nobody is missing or
        /// when at least 10 members responded. For example, 12 expected with 2 missing gives 10
        /// responded, which adds the EN54 line. With nobody missing and at least 10 responders,
        /// both lines are appended. Other modes succeed only when nobody is missing, and the text
        /// adds the missing names and unexpected ids when there are any.
        /// </summary>
        private void TestComplete()
        {
            string errorText;
            bool isSuccess = false;
            _isRunning = false;
            bool missingExist = this._missing.Count() > 0;
            bool unexpectedExist = this._unexpected.Count() > 0;
            int respondedCompenents = this._expected.Count - this._missing.Count;

            bool testAlarm = this.testAlarmRadioButton.Checked;
            if (testAlarm)
            {
                errorText =
                    string.Format(Strings.CommunicationCheckFormTestAlarmResultsFormat,
                        respondedCompenents,
                        this._expected.Count);
                if (!missingExist)
                {
                    isSuccess = true;
                    errorText =
                    string.Format("{0}\n{1}",
                    errorText,
                    Strings.CommunicationCheckFormTestAllSuccess);
                }
                if ((respondedCompenents) >= 10)
                {
                    isSuccess = true;
                    errorText =
                    string.Format("{0}\n{1}",
                    errorText,
                    Strings.CommunicationCheckFormTestEN54Fulfilled);
                }
            }
            else
            {
                // In this branch testAlarm is false, so isSuccess equals !missingExist.
                isSuccess = testAlarm ?
                    (!missingExist || respondedCompenents >= 10) :
                    !missingExist;
                string result = isSuccess ? Strings.CommunicationCheckFormTestSuccess :
                Strings.CommunicationCheckFormTestFailure;
                string missing =
                    string.Format(Strings.CommunicationCheckFormTestMissing,
                    string.Join(", ", this._missing.Select(c => c.FullName).ToArray()));
                string unexpected =
                    string.Format(Strings.CommunicationCheckFormTestUnexpected,
                    string.Join(", ", this._unexpected.Select(i => i.ToString()).ToArray()));
                if (missingExist && unexpectedExist)
                {
                    errorText = string.Format("{0}\n\n{1}\n\n{2}", result, missing, unexpected);
                }
                else if (missingExist)
                {
                    errorText = string.Format("{0}\n\n{1}", result, missing);
                }
                else if (unexpectedExist)
                {
                    errorText = string.Format("{0}\n\n{1}", result, unexpected);
                }
                else
                {
                    errorText = result;
                }
            }
            MessageBox.Show(
                this,
                errorText,
                this.Text,
                MessageBoxButtons.OK,
                isSuccess ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        /// <summary>
        /// Looks the id up in _expected rather than _missing, so a repeated response from a member
        /// already counted is not treated as unexpected; that member is only recolored.
        /// </summary>
        private void ProcessResponse(Device.Types.LogId id)
        {
            Component newRespondent = this._expected.FirstOrDefault(
                c => c.Id == id);
            if (newRespondent == null)
            {
                this._unexpected.Add(id);
            }
            else
            {
                _missing.Remove(newRespondent);
                this.participantsLb.SetColor(newRespondent, this._checkedColor);
            }
        }

        /// <summary>
        /// Replaces _expected with the current target's members and refills the list box with them,
        /// clearing earlier colors. Nothing happens when no target is selected.
        /// </summary>
        private void PopulateResultBox()
        {
            var target = targetSelector.SelectedItem as IBroadcastTestable;
            if (target == null)
            {
                return;
            }
            this._expected = target.GetBroadcastMembers(
                _dataManager.Device.Components.Participants,
                this.testAlarmRadioButton.Checked || this.checkConfigurationRadioButton.Checked);
            this.participantsLb.ClearColors();
            this.participantsLb.Items.Clear();
            this.participantsLb.Items.AddRange(this._expected.ToArray());
        }

        /// <summary>
        /// Escape clears the list selection.
        /// </summary>
        private void participantsLb_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.participantsLb.SelectedIndex = -1;
            }
        }
    }
}
