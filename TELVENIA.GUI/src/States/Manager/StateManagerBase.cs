/*
 * Runs a generic state machine whose transitions execute on a dedicated worker thread. A caller of
 * Transition first lets StateTransitionStarted listeners veto, then stores the target in
 * _nextState, signals _transitionEvent and blocks until StateChanged fires or the timeout lapses.
 * The worker calls the subclass's TryTransition while it returns Retry, then either assigns State,
 * which raises StateChanged, or on Failed raises StateChanged with the unchanged state. Subclasses
 * also handle frames from the CommunicationManager through CommManagerFrameReceived, subscribed in
 * the constructor and removed by Dispose or the finalizer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TELVENIA.Device.Connection;
using QuaraTro.Utilities.Shared;

namespace TELVENIA.GUI.States.Manager
{
    public abstract partial class StateManagerBase<T> : IDisposable
    {
        //
        // Fields
        //

        protected readonly CommunicationManager _commManager;
        protected readonly IInvokeHandler _invoker;
        protected readonly Form _owner;

        // current state, staged state
        private readonly T        _initialState;
        private       T           _state;
        /// <summary>
        /// Written by the thread calling Transition and read by the worker thread after
        /// _transitionEvent is signalled.
        /// </summary>
        private       T           _nextState;

        // transition thread
        private readonly AutoResetEvent   _transitionEvent;
        /// <summary>
        /// Manual-reset, so it stays signalled until TransitionThreadStop resets it after the
        /// worker has exited.
        /// </summary>
        private readonly ManualResetEvent _exitThreadEvent;
        private          Thread           _transitionThread;

        // get PIN event handler
        public GetPINHandler GetPIN;

        // show msg box special caller
        public ShowMessageBoxHandler mShowMessageBox = delegate { throw new NotImplementedException("Base Show Message Box"); };


        //
        // Events
        //

        public event StateChangeHandler StateChanged
        {
            // Lock-free compare-and-swap loop: CompareExchange installs the combined delegate only
            // if the field still holds the value read, otherwise it repeats with the value another
            // thread stored.
            add
            {
                StateChangeHandler handler2;
                StateChangeHandler handler = this._StateChanged;
                do
                {
                    handler2 = handler;
                    StateChangeHandler handler3 = (StateChangeHandler) Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<StateChangeHandler>(ref this._StateChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            // Same compare-and-swap loop as add, building the new list with Delegate.Remove
            // instead.
            remove
            {
                StateChangeHandler handler2;
                StateChangeHandler handler = this._StateChanged;
                do
                {
                    handler2 = handler;
                    StateChangeHandler handler3 = (StateChangeHandler) Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<StateChangeHandler>(ref this._StateChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        /// <summary>
        /// Starts with a no-op handler so raising the event before anyone subscribes does nothing.
        /// </summary>
        private StateChangeHandler _StateChanged = delegate { return; };

        public event StatusTextChangedHandler StatusTextChanged
        {
            add
            {
                StatusTextChangedHandler handler2;
                StatusTextChangedHandler handler = this._StatusTextChanged;
                do
                {
                    handler2 = handler;
                    StatusTextChangedHandler handler3 = (StatusTextChangedHandler) Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<StatusTextChangedHandler>(ref this._StatusTextChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                StatusTextChangedHandler handler2;
                StatusTextChangedHandler handler = this._StatusTextChanged;
                do
                {
                    handler2 = handler;
                    StatusTextChangedHandler handler3 = (StatusTextChangedHandler) Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<StatusTextChangedHandler>(ref this._StatusTextChanged, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        private StatusTextChangedHandler _StatusTextChanged = delegate { return; };
    
        /// <summary>
        /// Handlers run on whatever thread calls this, not necessarily the UI thread.
        /// </summary>
        protected void RaiseStatusTextChanged(string text)
        {
            if (_StatusTextChanged != null)
                _StatusTextChanged(text);
        }

        public event StateTransitionStartedHandler StateTransitionStarted
        {
            add
            {
                StateTransitionStartedHandler handler2;
                StateTransitionStartedHandler handler = this._StateTransitionStarted;
                do
                {
                    handler2 = handler;
                    StateTransitionStartedHandler handler3 = (StateTransitionStartedHandler) Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<StateTransitionStartedHandler>(ref this._StateTransitionStarted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                StateTransitionStartedHandler handler2;
                StateTransitionStartedHandler handler = this._StateTransitionStarted;
                do
                {
                    handler2 = handler;
                    StateTransitionStartedHandler handler3 = (StateTransitionStartedHandler) Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<StateTransitionStartedHandler>(ref this._StateTransitionStarted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        /// <summary>
        /// The default handler returns true, so on its own it never vetoes a transition.
        /// </summary>
        private StateTransitionStartedHandler _StateTransitionStarted = delegate { return true; };

        private bool RaiseStateTransitionStarted(T destState)
        {
            var delegates = _StateTransitionStarted.GetInvocationList();

            // Any stops at the first handler returning false, so later handlers are not asked;
            // with handlers returning true, false, true, the third is never invoked and the method
            // returns false.
            bool res = delegates.Any(d => !(bool)(d.DynamicInvoke(State, destState)));

            return !res;
        }


        //
        // Methods
        //

        protected StateManagerBase(CommunicationManager commManager, IInvokeHandler invoker, Form owner, T initialState)
        {
            _commManager = commManager;
            _invoker     = invoker;
            _owner       = owner;

            // Both Dispose and the finalizer remove this subscription.
            _commManager.FrameReceived += CommManagerFrameReceived;

            // The setter compares with the default-initialised _state, so an initialState equal to
            // default(T) raises no StateChanged here.
            State = _initialState = initialState;

            // create and start transition thread
            _transitionEvent = new AutoResetEvent(false);
            _exitThreadEvent = new ManualResetEvent(false);
            // Both wait handles must exist before the worker starts because it waits on them at
            // once.
            TransitionThreadStart();
        }

        /// <summary>
        /// Only unsubscribes from frames; it does not stop the worker thread.
        /// </summary>
        ~StateManagerBase()
        {
            _commManager.FrameReceived -= CommManagerFrameReceived;
        }

        protected abstract StateTransitionResult TryTransition(T currentState, T newState);

        protected abstract void CommManagerFrameReceived(Frame frame);

        public bool Transition(T newState)
        {
            // Default wait of 5000 ms.
            return Transition(newState, 5000);
        }

        /// <summary>
        /// Asks the StateTransitionStarted listeners, then hands newState to the transition thread
        /// and waits up to timeout milliseconds for the next StateChanged (raised on success, and on
        /// failure with the unchanged state). True when State is newState afterwards.
        /// </summary>
        public bool Transition(T newState, int timeout)
        {
            // The veto runs on the caller's thread before anything is handed to the worker.
            if (!RaiseStateTransitionStarted(newState))
                return false;

            var changed = new StateChangeEvent<T>();
            // Subscribing before signalling the worker ensures that a StateChanged raised quickly
            // still releases this wait.
            StateChanged += changed.StateChanged;
            try
            {
                _nextState = newState;
                _transitionEvent.Set();
                // The WaitOne result is ignored; success is decided by comparing State below. Any
                // StateChanged, including one raised by Reset on another thread, ends the wait.
                changed.StateChangedEvent.WaitOne(timeout);
            }
            finally
            {
                StateChanged -= changed.StateChanged;
            }
            // If newState already equals State, a successful TryTransition raises no event, so the
            // caller waits the full timeout but still gets true.
            return State.Equals(newState);
        }

        public void Reset()
        {
            // Goes through the setter, so StateChanged fires if the state differs; the worker
            // thread is not involved.
            State = _initialState;
        }

        public void TransitionThreadStart()
        {
            // Clears a previous stop request so the new worker does not exit immediately.
            _exitThreadEvent.Reset();

            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // TransitionThreadStop ends it.
            _transitionThread = new Thread(TransitionThreadRun);
            _transitionThread.Name = "State transition thread";
            _transitionThread.Start();
        }

        public void TransitionThreadStop()
        {
            if (_transitionThread == null)
            {
                return;
            }

            // A thread that was never started cannot be joined, so there is nothing to stop.
            if (_transitionThread.ThreadState == ThreadState.Unstarted)
            {
                return;
            }

            _exitThreadEvent.Set();

            // The exit event is only checked between transitions, so Join also waits for a
            // TryTransition loop that keeps returning Retry.
            _transitionThread.Join();

            // Reset after the join so TransitionThreadStart can launch a fresh worker later.
            _exitThreadEvent.Reset();
        }

        public void TransitionThreadRun()
        {
            while (true)
            {
                // When both handles are signalled WaitAny returns the lowest index, so a stop
                // request wins over a pending transition.
                int eventHandle = WaitHandle.WaitAny(new WaitHandle[] { _exitThreadEvent, _transitionEvent });

                if (eventHandle == 0)
                {
                    // stop thread
                    return;
                }

                bool retry = true;
                while (retry)
                {
                    // Reads _nextState on every retry, so a new target set meanwhile is picked up.
                    StateTransitionResult res = TryTransition(State, _nextState);
                    switch (res)
                    {                
                        case StateTransitionResult.Success:
                            // The setter raises StateChanged, which releases the waiting
                            // Transition call.
                            State = _nextState;
                            retry = false;
                            break;

                        case StateTransitionResult.Failed:
                            // Raised with the unchanged state so the waiting caller is released at
                            // once and returns false.
                            if (_StateChanged != null)
                                _StateChanged(State);
                            retry = false;
                            break;
                            
                        // Loops straight back into TryTransition with no delay.
                        case StateTransitionResult.Retry:
                            // try again
                            break;

                        // Any other result stops retrying without raising StateChanged, so a
                        // waiting caller runs to its timeout.
                        default:
                            retry = false;
                            break;
                    }
                }
            }
        }


        //
        //  Properties
        //

        public T State
        {
            get { return _state; }
            set
            {
                // check no change
                if (_state.Equals(value))
                {
                    // No event is raised when the value is unchanged.
                    return;
                }

                // update current state
                _state = value;

                // raise state changed event
                if (_StateChanged != null)
                    _StateChanged(_state);
            }
        }

        public CommunicationManager CommunicationManager
        {
            get { return _commManager; }
        }

        public IInvokeHandler Invoker
        {
            get { return _invoker; }
        }

        public Form Owner
        {
            get { return _owner; }
        }


        //
        // IDisposable
        //

        public void Dispose()
        {
            // Dispose stops the worker and removes the FrameReceived subscription.
            TransitionThreadStop();
            _commManager.FrameReceived -= CommManagerFrameReceived;
        }


        //
        // Delegates
        //

        public delegate void StateChangeHandler(T state);

        public delegate void StatusTextChangedHandler(string text);

        public delegate bool GetPINHandler(uint serialNumber, out uint pin);

        /// <summary>
        /// Returning false vetoes the transition to destState.
        /// </summary>
        public delegate bool StateTransitionStartedHandler(T currentState, T destState);

        public delegate DialogResult ShowMessageBoxHandler(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon); 

    }
}
