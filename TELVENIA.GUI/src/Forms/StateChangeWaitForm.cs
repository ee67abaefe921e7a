using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.Utilities;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.GUI.States.Manager;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// Displays a wait form until the central state has changed to a certain value
    /// </summary>
    public class StateChangeWaitForm : WaitForm
    {
        /// <summary>
        /// Default wait of 70000 ms, i.e. 70 seconds. It is also the progress bar maximum, so one
        /// millisecond is one progress unit.
        /// </summary>
        private const int _defaultTimeout = 70000;
        private StateManagerCentral _stateManager;
        private OperationalStatusValue _state;
        private bool _requireCounterZero;
        private int _timeout;

        private OperationalStatusValue _currentState;
        private bool _counterReachedZero;
        private Device.Connection.Frame _frame;
        private Stopwatch _stopWatch;
        private bool _success;

        /// <summary>
        /// Creates the form
        /// </summary>
        public StateChangeWaitForm(StateManagerCentral stateManager, OperationalStatusValue state)
            : this(stateManager, new OperationalStatus(state), state, false, _defaultTimeout) { }

        /// <summary>
        /// Creates the form. Use this form when there's a chance the counter will be zero before
        /// you start waiting for the state to change.
        /// </summary>
        public StateChangeWaitForm(StateManagerCentral stateManager, OperationalStatusValue state, bool requireCounterZero)
            : this(stateManager, new OperationalStatus(state), state, requireCounterZero, _defaultTimeout) { }

        /// <summary>
        /// Creates the form. Use this form when there's a chance the counter will be zero before
        /// you start waiting for the state to change.
        /// </summary>
        public StateChangeWaitForm(StateManagerCentral stateManager, OperationalStatusValue state, bool requireCounterZero, int timeout)
            : this(stateManager, new OperationalStatus(state), state, requireCounterZero, timeout) { }
            

        /// <summary>
        /// Creates the form
        /// </summary>
        public StateChangeWaitForm(StateManagerCentral stateManager, Device.Connection.Frame frame, OperationalStatusValue state)
            : this(stateManager, frame, state, false, _defaultTimeout) { }

        /// <summary>
        /// Initializes the form to change central state
        /// </summary>
        /// <param name="stateManager">The state manager for the central state</param>
        /// <param name="frame">Frame that changes the state</param>
        /// <param name="state">The new wanted state value</param>
        /// <param name="requireCounterZero">Check that the operational status counter reaches zero as well</param>
        /// <param name="timeout">Timeout in milliseconds</param>
        public StateChangeWaitForm(StateManagerCentral stateManager, Device.Connection.Frame frame, OperationalStatusValue state, bool requireCounterZero, int timeout)
        {
            _stateManager = stateManager;
            _frame = frame;
            // Target and current states are compared only in their clean form, so extra status
            // bits never block a match.
            _state = state.GetCleanStatus();
            _requireCounterZero = requireCounterZero;
            _timeout = timeout;
            _counterReachedZero = false;
            _success = false;

            this.FormClosing += StateChangeWaitForm_FormClosing;
            this.Shown += StateChangeWaitForm_Shown;
            _stateManager.StateChanged += new StateManagerBase<OperationalStatusValue>.StateChangeHandler(_stateManager_StateChanged);
            _stateManager.CounterReachedZero += new StateManagerCentral.CounterZeroHandler(_stateManager_CounterReachedZero);

            StatusLabel.Text = string.Format(Strings.StateChangeWaitFormStatusText, _state.GetStatusText());

            ProgressBar.Minimum = 0;
            // The bar counts elapsed milliseconds, e.g. a 70000 ms timeout gives a 0..70000 range.
            ProgressBar.Maximum = _timeout;
            ProgressBar.Style = ProgressBarStyle.Continuous;

            Icon = Global.Get().Icon; // Titlebar icon
        }

        /// <summary>
        /// Starts the wait.
        /// </summary>
        /// <returns>True when the state is reached (success), false if the user closes the form</returns>
        public bool Start(IWin32Window owner)
        {
            // If the central is already in the target state, returns true at once without sending
            // the frame or showing the form. The counter is not checked on this path.
            _currentState = _stateManager.State.GetCleanStatus();
            if (checkState())
            {
                _stateManager.StateChanged -= new StateManagerBase<OperationalStatusValue>.StateChangeHandler(_stateManager_StateChanged);
                _stateManager.CounterReachedZero -= new StateManagerCentral.CounterZeroHandler(_stateManager_CounterReachedZero);
                return true;
            }
            ShowDialog(owner);
            return _success;
        }

        #region Events

        private void StateChangeWaitForm_Shown(object sender, EventArgs e)
        {
            // The frame is sent only after the form is shown, so the dialog is already up when
            // updates start arriving.
            StartStateChange();
        }

        private void StateChangeWaitForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsubscribing on close keeps the state manager from calling into a disposed form.
            _stateManager.StateChanged -= new StateManagerBase<OperationalStatusValue>.StateChangeHandler(_stateManager_StateChanged);
            _stateManager.CounterReachedZero -= new StateManagerCentral.CounterZeroHandler(_stateManager_CounterReachedZero);
        }

        private void _stateManager_StateChanged(OperationalStatusValue state)
        {
            if (InvokeRequired)
            {
                // State events may arrive on another thread, so they are marshalled to the UI
                // thread before any form fields are touched.
                BeginInvoke(new MethodInvoker(() => { _stateManager_StateChanged(state); }));
                return;
            }
            _currentState = state.GetCleanStatus();
            checkStateAndCounter();
        }

        private void _stateManager_CounterReachedZero()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { _stateManager_CounterReachedZero(); }));
                return;
            }
            // Once set, the flag stays true for the life of the form, even across a retry.
            _counterReachedZero = true;
            checkStateAndCounter();
        }

        #endregion

        #region Operation

        private void checkStateAndCounter()
        {
            // Succeeds when the state matches and, if requested, the counter has reached zero.
            // Clearing the stopwatch stops Tick from doing any more work.
            if (checkState())
                if (!_requireCounterZero || _counterReachedZero)
                {
                    _stopWatch = null;
                    _success = true;
                    Finished();
                }
        }

        private bool checkState()
        {
            return _currentState == _state;
        }

        protected override void Tick()
        {
            // A null stopwatch means the wait is finished or has not started yet.
            if (_stopWatch == null) return;
            // Polls the manager directly as well, so a missed event still ends the wait. This path
            // sets _success before calling Finished, so Start returns true.
            if (_stateManager.State.GetCleanStatus() == _state)
            {
                if (!_requireCounterZero || _stateManager.Counter == 0)
                {
                    _success = true;
                    Finished();
                    return;
                }
            }
            
            long deltaTime = _stopWatch.ElapsedMilliseconds;
            if (deltaTime <= _timeout)
            {
                ProgressBar.Value = (int)deltaTime;
                ProgressBar.Invalidate();
                return; // Continue until we timeout
            }
            
            // Time has been exceeded! Message the user
            Timer.Enabled = false;
            ProgressBar.Value = _timeout;
            DialogResult result = MessageBox.Show(this, string.Format(Strings.StateChangeWaitFormTimeoutMessage, _state.GetStatusText()), Strings.StateChangeWaitFormTimeoutTitle, MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand);
            switch (result)
            {
                case DialogResult.Retry:
                    // Retry resends the frame and restarts the stopwatch and timer from zero.
                    StartStateChange();
                    break;
                case DialogResult.Cancel:
                    Finished();
                    break;
            }
        }

        private void StartStateChange()
        {
            try
            {
                _stateManager.CommunicationManager.Send(_frame);
            }
            catch (Exception ex)
            {
                // Small.FilterExceptions is given the communication and timeout exception types
                // before the error is shown and the form closes; Start then returns false.
                Small.FilterExceptions(ex, new List<Type>() { typeof(Device.Connection.CommunicationException), typeof(TimeoutException) });
                Small.ShowException(ex, this, Text);
                Close();
                return;
            }

            // Resets the result so that a retry reports success only from a new match.
            _success = false;
            _stopWatch = System.Diagnostics.Stopwatch.StartNew();
            Timer.Enabled = true;
        }

        #endregion
    }
}
