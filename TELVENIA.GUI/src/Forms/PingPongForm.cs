/*
 * Runs a signal test against one selected component: it puts the system into a starting-operation
 * mode, sends the target an HF switch command, takes ten signal-strength measurements, resets the
 * target, and then restores the earlier operational status. Every step goes through the State
 * property, and each change of value runs ChangeState on the UI thread to start that step's action
 * and its timeout. Received frames, state-manager status changes, button clicks and timer ticks
 * move State forward. The form shares one timeout timer across all steps, so each step stops it
 * and re-arms it with its own interval.
 */
using System;
using System.Linq;
using TELVENIA.Device;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TELVENIA.GUI.States.Manager;
using Frame = TELVENIA.Device.Connection.Frame;

namespace TELVENIA.GUI.Forms
{
    public partial class PingPongForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Steps of the test sequence; Invalid is the default value of _state before the
        /// constructor first sets State.
        /// </summary>
        public enum StateEnum
        {
            Invalid,
            Stopped,
            StartingOperationStart,
            TargetWakeUp,
            TargetWokenUp,
            Failed,
            Succeeded,
            TargetReset,
            StartingOperationStop,
            StartingOperationStopped
        }

        private Component _target;
        private readonly StateManagerCentral _stateManager;
        private readonly Data.Manager _dataManager;
        /// <summary>
        /// Operational status captured at construction and restored in the StartingOperationStop
        /// step.
        /// </summary>
        private OperationalStatusValue _lastStatus;
        private StateEnum _state;
        private uint _measCount;
        private uint _measOk;
        /// <summary>
        /// First channel of the device's channel group; MeasureTarget casts it to byte for each
        /// measurement request.
        /// </summary>
        private Device.Types.Channel _channel;

        /// <summary>
        /// Like MeasOk, the setter refreshes the "ok/count" label only when the value actually
        /// changes.
        /// </summary>
        private uint MeasCount
        {
            get { return _measCount;}
            set 
            { 
                if (value == _measCount) { return; }
                _measCount = value; 
                UpdateMeasureStatus();
            }
        }

        private uint MeasOk
        {
            get { return _measOk; }
            set
            {
                if (value == _measOk) { return; }
                _measOk = value;
                UpdateMeasureStatus();
            }
        }

        /// <summary>
        /// Assigning the current value does nothing, so ChangeState runs only on real transitions;
        /// assignments made inside ChangeState re-enter it synchronously, for example Failed
        /// leading straight into TargetReset.
        /// </summary>
        public StateEnum State
        {
            get { return _state;}
            set
            {
                if (_state == value) { return; }
                _state = value;
                ChangeState(_state);
            }
        }

        /// <summary>
        /// _lastStatus is read before any transition, and because _state starts as Invalid, setting
        /// Stopped runs ChangeState, which stops the timer the designer leaves enabled.
        /// </summary>
        public PingPongForm(Component target, StateManagerCentral stateManager, Data.Manager dataManager)
        {
            InitializeComponent();

            Icon = QuaraTro.Product.Global.Get().Icon;
            _target = target;
            _stateManager = stateManager;
            _dataManager = dataManager;
            _lastStatus = _stateManager.State;
            idSelector.Value = _target.Id;
            _stateManager.StateChanged += StateChanged;
            _stateManager.CommunicationManager.FrameReceived += FrameReceived;
            State = StateEnum.Stopped;
            statusImage.Image = Properties.Resources.SignalSmallRectNone;
            _channel = dataManager.Device.Parameters.GetParameter<Device.Parameter.RadioNetwork.ChannelGroup>().Channels.First();
        }

        /// <summary>
        /// While a run is active, the target selector and Start are locked and only Stop is
        /// available.
        /// </summary>
        private void SetButtons(bool started)
        {
            idSelector.Enabled = !started;
            startBtn.Enabled = !started;
            stopBtn.Enabled = started;
        }

        /// <summary>
        /// After ten requests, the test succeeds only if every one was answered with valid data;
        /// for example 10 sent and 9 ok gives 10 - 9 = 1 &gt; 0, so the result is Failed.
        /// </summary>
        private void MeasureTarget()
        {
            if (MeasCount >= 10)
            {
                if ((MeasCount - MeasOk) > 0)
                {
                    State = StateEnum.Failed;
                }
                else
                {
                    State = StateEnum.Succeeded;
                }
                return;
            }

            // A 10 s timeout covers each request; the count rises after sending, so a request
            // whose reply times out still counts toward the ten.
            timeoutTimer.Interval = 10000;
            timeoutTimer.Start();
            var fsg = new DirectCommand();
            fsg.DestinationId = (byte)1;
            fsg.MeasureSignalStrengthHF(_target.Parent, _target, (byte)_channel, 1);
            _stateManager.CommunicationManager.Send(fsg);
            MeasCount += 1;
        }

        private void UpdateMeasureStatus()
        {
            statusLabel.Text = $"{MeasOk}/{MeasCount}";
        }

        /// <summary>
        /// Dispatches on the current _state field rather than the argument, after marshalling to
        /// the UI thread and stopping any running timeout.
        /// </summary>
        private void ChangeState(StateEnum state)
        {
            if (InvokeRequired)
            {
                BeginInvoke((System.Windows.Forms.MethodInvoker)(() => ChangeState(state)));
                return;
            }

            timeoutTimer.Stop();
            switch (_state)
            {
                case StateEnum.Stopped:
                    logLabel.Text = "Ruht";
                    SetButtons(false);
                    break;
                case StateEnum.StartingOperationStart:
                    // If the system is already in StartingOp, the wait form is skipped and the
                    // sequence goes directly to waking the target.
                    if ((_stateManager.State & OperationalStatusValue.StartingOp) > 0)
                    {
                        State = StateEnum.TargetWakeUp;
                        break;
                    }
                    logLabel.Text = "Starte Inbetriebnahme";
                    timeoutTimer.Interval = 5000;
                    timeoutTimer.Start();
                    // The StateChanged handler advances to TargetWakeUp once the StartingOp bit
                    // appears; the 5 s timeout covers the case where it never does.
                    new StateChangeWaitForm(_stateManager, 
                        new StartingOperationStart(),
                        OperationalStatusValue.StartingOp).Start(this);
                    break;
                case StateEnum.TargetWakeUp:
                    SetButtons(true);
                    statusImage.Image = Properties.Resources.SignalSmallRectNone;
                    logLabel.Text = "Wecke Ziel";
                    timeoutTimer.Interval = 15000;
                    timeoutTimer.Start();
                    var cmd = new DirectCommand();
                    // FrameReceived treats the acknowledgement as TargetWokenUp; if none arrives,
                    // the 15 s timeout aborts through StartingOperationStop.
                    cmd.HfSwitchMode((byte)_target.Parent.Id, (byte)_target.Id, 8, 64, 1);
                    cmd.DestinationId = (byte)1;
                    _stateManager.CommunicationManager.Send(cmd);
                    // Frame received TargetWokenUp
                    break;
                case StateEnum.TargetWokenUp:
                    logLabel.Text = "Ziel geweckt, messe Ziel";
                    // Both counters go back to zero before the first measurement; the label
                    // refreshes only if a counter was non-zero.
                    MeasCount = MeasOk = 0;
                    MeasureTarget();
                    break;
                case StateEnum.Failed:
                    statusImage.Image = Properties.Resources.SignalSmallRectLow;
                    State = StateEnum.TargetReset;
                    break;
                case StateEnum.Succeeded:
                    timeoutTimer.Stop();
                    statusImage.Image = Properties.Resources.SignalSmallRectHigh;
                    State = StateEnum.TargetReset;
                    break;
                case StateEnum.TargetReset:
                    logLabel.Text = "Setze Ziel zurueck";
                    timeoutTimer.Interval = 15000;
                    timeoutTimer.Start();
                    var cmd2 = new DirectCommand();
                    // The mode argument depends on whether the transponder wake flag is set in the
                    // current operational status.
                    if ((_stateManager.State & OperationalStatusValue.OperationalValueTransponderWakeUte) > 0)
                    {
                        cmd2.HfSwitchMode((byte)_target.Parent.Id, (byte)_target.Id, 16, 64, 1);
                    }
                    else {
                        cmd2.HfSwitchMode((byte)_target.Parent.Id, (byte)_target.Id, 2, 64, 1);
                    }
                    cmd2.DestinationId = (byte)1;
                    _stateManager.CommunicationManager.Send(cmd2);
                    // Receive Frame From Target
                    break;
                case StateEnum.StartingOperationStop:
                    logLabel.Text = "Beende Inbetriebnahmemodus";
                    // Even if restoring the earlier status fails, the form still returns to
                    // Stopped after reporting the failure.
                    if (!_stateManager.Transition(_lastStatus))
                    {
                        System.Windows.Forms.MessageBox.Show(this, "Rueckschalten des Betriebszustands fehlgeschlagen");
                    }
                    State = StateEnum.Stopped;
                    break;

            }
        }

        private void startBtn_Click(object sender, EventArgs e)
        {
            State = StateEnum.StartingOperationStart;
        }

        private void stopBtn_Click(object sender, EventArgs e)
        {
            // Stop does not halt at once: it resets the target, which then leads through
            // StartingOperationStop to Stopped.
            State = StateEnum.TargetReset;
        }

        private void idSelector_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // The selector value is converted through uint to LogId; a failed lookup sets the
                // selector back to the current target's id, which raises ValueChanged again with
                // an id that can be looked up.
                _target = _dataManager.Device.Components[(Device.Types.LogId)(uint)idSelector.Value];
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(this, $"Setzen des Ziels fehlgeschlagen: {ex.Message}");
                idSelector.Value = _target.Id;
            }
        }

        /// <summary>
        /// Losing the StartingOp bit stops the form whatever step it is in; gaining it only matters
        /// while waiting in StartingOperationStart.
        /// </summary>
        private void StateChanged(OperationalStatusValue state)
        {
            if (InvokeRequired)
            {
                BeginInvoke((System.Windows.Forms.MethodInvoker)(() => StateChanged(state)));
                return;
            }

            if ((state & OperationalStatusValue.StartingOp) == 0)
            {
                State = StateEnum.Stopped;
            }
            else if (State == StateEnum.StartingOperationStart)
            {
                State = StateEnum.TargetWakeUp;
            }
        }

        /// <summary>
        /// Any exception in handling is caught and discarded, so a bad frame leaves State
        /// unchanged.
        /// </summary>
        private void FrameReceived(Frame frame)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke((System.Windows.Forms.MethodInvoker)(() => FrameReceived(frame)));
                    return;
                }

                if ((State == StateEnum.TargetWakeUp) || (State == StateEnum.TargetReset))
                {
                    // The same acknowledgement frames serve both steps: while waking, they lead to
                    // TargetWokenUp, and while resetting, they lead to StartingOperationStop.
                    var targetState = State == StateEnum.TargetWakeUp ? StateEnum.TargetWokenUp : StateEnum.StartingOperationStop;
                    if (frame is DirectCommand)
                    {
                        var dc = frame as DirectCommand;
                        if ((dc.Type == 0x35) && (dc.SubType == 0x10))
                        {
                            State = targetState;
                        }
                    }
                    else if (frame is HfDataPackage)
                    {
                        var hdp = frame as HfDataPackage;
                        // An HF loop-end package with subtype 0x10, or any general HF frame, is
                        // accepted as the acknowledgement.
                        if (((hdp.FieldCommandType == HfDataPackage.CommandType.HfCompLoopEnd) && (hdp.FieldSubType == 0x10)) || (hdp.FieldCommandType == HfDataPackage.CommandType.HfGeneralHfFrame))
                        {
                            State = targetState;
                        }
                    }
                } else if (State == StateEnum.TargetWokenUp)
                {
                    // Each measurement reply cancels its timeout, adds one to MeasOk only when its
                    // data is valid, and triggers the next request or the final verdict.
                    if (frame is SignalStrengthMeassure)
                    {
                        var ssm = frame as SignalStrengthMeassure;
                        timeoutTimer.Stop();
                        if (ssm.DataOK)
                        {
                            MeasOk += 1;
                        }
                        MeasureTarget();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A measurement timeout just sends the next request, so an unanswered one ends up counting
        /// as a failure. Timeouts in the other steps report the problem and unwind: a failed start
        /// returns to Stopped, and a failed wake or reset leaves starting-operation mode.
        /// </summary>
        private void timeoutTimer_Tick(object sender, EventArgs e)
        {
            timeoutTimer.Stop();
            if (State == StateEnum.StartingOperationStart)
            {
                System.Windows.Forms.MessageBox.Show(this, "Starten der Inbetriebnahme fehlgeschlagen");
                State = StateEnum.Stopped;
            } else if (State == StateEnum.TargetWakeUp)
            {
                System.Windows.Forms.MessageBox.Show(this, "Ziel in Inbetriebnahmezustand schalten fehlgeschlagen");
                State = StateEnum.StartingOperationStop;
            } else if (State == StateEnum.TargetWokenUp)
            {
                timeoutTimer.Stop();
                MeasureTarget();
            } else if (State == StateEnum.TargetReset)
            {
                System.Windows.Forms.MessageBox.Show(this, "Ruecksetzen des Ziels fehlgeschlagen");
                State = StateEnum.StartingOperationStop;
            }
        }
    }
}
