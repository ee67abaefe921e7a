/*
 * Runs a radio analysis for one target component: it wakes the target, then keeps measuring signal
 * and noise between the target and each enabled candidate parent on every measure channel, until a
 * caller picks a parent. It then moves the target under that parent and pushes the new data to the
 * assigned parents. Start runs the whole sequence on the calling thread and blocks. Choose,
 * Paused, ParentsEnabled and the progress receiver's abort flag are read between steps, so another
 * thread steers the run. Per-parent state and progress and a rolling per-channel measurement
 * history are published through events. Communication, timeout and cancel errors end the run with
 * a message; other exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.EventLogV3;
using TELVENIA.Device.Types;
using TELVENIA.Device.Components;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Parameter.System;
using QuaraTro.Properties;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;

namespace TELVENIA.Device
{
    /// <summary>
    /// One instance holds the state of analysis runs for a single target. Start returns only after
    /// a parent has been chosen and moved to, or the run aborts. The only way out of the measuring
    /// loop other than an abort is Choose, so Choose, Paused and ParentsEnabled must be changed
    /// from a thread other than the one running Start.
    /// </summary>
    public sealed class Analyzer
    {
        /// <summary>
        /// Defines the analyzer progress handler.
        /// </summary>
        public interface IAnalyzerProgressReceiver : IProgressReceiver, IInvokeHandler
        {
            /// <summary>
            /// Called, when the progress is initialized.
            /// </summary>
            void ProgressInit();
        }

        /// <summary>
        /// Defines the state of a parent.
        /// </summary>
        public enum ParentState
        {
            /// <summary>
            /// Set between steps and after every measurement, so at most one parent shows an active
            /// state during the measuring rounds.
            /// </summary>
            Idle,
            Wakeup,
            MeasuringNoise,
            Measuring,
            Assigning,
            Unassigning,
            /// <summary>
            /// Shown while SetWakeUp sends its reset request at the end of a run.
            /// </summary>
            WakeupReset,
            /// <summary>
            /// Shown while the end of AnalyzerLoop waits up to 60 s for the target to report
            /// startup to its new parent.
            /// </summary>
            WaitForStartup,
            /// <summary>
            /// Shown on each parent that ResumeTarget tries in turn.
            /// </summary>
            Resume
        }

        /// <summary>
        /// Defines a parameterless invocation handler.
        /// </summary>
        public delegate void MethodInvoker();

        /// <summary>
        /// Defines the parent state changed handler.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="newState">The new state.</param>
        public delegate void ParentStateChangedHandler(IParent parent, ParentState newState);
        /// <summary>
        /// Defines the parent progress changed handler.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="current">Current.</param>
        /// <param name="max">The maximum.</param>
        public delegate void ParentProgressChangedHandler(IParent parent, int current, int max);
        /// <summary>
        /// Defines the signal history updated handler.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="parent">The parent.</param>
        public delegate void SignalHistoryUpdatedHandler(Channel channel, IParent parent);

        /// <summary>
        /// Occurs when [on parent state changed].
        /// </summary>
        public event ParentStateChangedHandler OnParentStateChanged;
        
        /// <summary>
        /// Raises the parent state changed.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="newState">The new state.</param>
        void RaiseParentStateChanged(IParent parent, ParentState newState)
        {
            // These raise helpers call handlers on the thread running the analysis, not through
            // the progress receiver's Invoke, so subscribers that touch UI state must marshal the
            // call themselves.
            if(this.OnParentStateChanged != null)
                this.OnParentStateChanged.Invoke(parent, newState);
        }

        /// <summary>
        /// Occurs when [on parent progress changed].
        /// </summary>
        public event ParentProgressChangedHandler OnParentProgressChanged;

        /// <summary>
        /// Raises the parent progress changed.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="current">The current.</param>
        /// <param name="max">The maximum.</param>
        void RaiseParentProgressChanged(IParent parent, int current, int max)
        {
            if(this.OnParentProgressChanged != null)
                this.OnParentProgressChanged.Invoke(parent, current, max);
        }

        /// <summary>
        /// Occurs when [on signal history updated].
        /// </summary>
        public event SignalHistoryUpdatedHandler OnSignalHistoryUpdated;

        /// <summary>
        /// Raises the signal history updated.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="parent">The parent.</param>
        void RaiseSignalHistoryUpdated(Channel channel, IParent parent)
        {
            if(this.OnSignalHistoryUpdated != null)
                this.OnSignalHistoryUpdated(channel, parent);
        }

        public Analyzer(Base device, Component target, List<IParent> parents, List<Channel> measureChannels,
            IAnalyzerProgressReceiver pr, SignalStoreItem ssi)
        {
            // The parents list is kept by reference: AnalyzerLoop moves the target's current
            // parent to its front, so the caller's list and GetParents see that reordering.
            this._device = device;
            this._target = target;
            this._parents = parents;
            this._measureChannels = measureChannels;
            this._pr = pr;
            this._ssi = ssi;

            this._chosenParent = null;

            this._targetAwake = false;

            // Every parent starts Idle and disabled, so nothing is measured until the caller sets
            // entries of ParentsEnabled to true. The loops index ParentsEnabled directly, so a
            // replacement dictionary must contain every parent in _parents.
            this._parentStates = new Dictionary<IParent, ParentState>();
            this.ParentsEnabled = new Dictionary<IParent, bool>();
            foreach(var par in this._parents) {
                this.SetParentState(par, ParentState.Idle);
                ParentsEnabled[par] = false;
            }

            this._channelMeasureCount = (byte) this._device.Parameters.
                GetParameter<ChannelMeasureCount>().CastedValue;
            // Milliseconds slept after each single channel measurement in AnalyzerLoop.
            this._delay = this._device.Parameters.GetParameter<AnalyzerDelay>().CastedValue;

            // Wakeup uses the channel group's channels, while signal measuring uses the
            // measureChannels passed in, so the two sets can differ.
            var cg = device.Parameters.GetParameter<ChannelGroup>();
            this._wakeupChannels = cg.Channels;
            this._dbcLow = this._device.Parameters.
                GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue;
            this._dbcMid = this._device.Parameters.
                GetParameter<RequiredSignalNoiseDifferenceMid>().CastedValue;

            // Filled lazily by UpdateHistory; each channel list keeps at most sMeasureHistoryCount
            // entries, where null marks a failed measurement.
            this._measureHistory = new Dictionary<IParent, Dictionary<Channel, List<Types.SignalNoisePair>>>();
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            // Per-run state is reset here, so Start can be called again on the same instance.
            // _targetWasAssigned is captured before anything moves the target, and it decides
            // whether WakeUpTarget first tries a direct wakeup call.
            this._chosenParent = null;
            this._targetAwake = false;
            this._targetWasAssigned = (this._target.Parent != null);
            this._resumeFailed = false;

            // CheckAbortConditions aborts as soon as the target carries the Startup flag, so a
            // flag left over from an earlier startup would end the run at the first check.
            this._target.ComponentStatus.Remove(Types.ComponentStatus.ComponentStatusFlags.Startup);

            try {
                this.AnalyzerLoop();
            }
            catch(Exception ex) {
                ex.PreserveStackTrace();
                // Only communication, timeout and cancel errors are turned into a message. Any
                // other exception is rethrown unchanged. By this point AnalyzerLoop's finally has
                // already reported ProgressFinished.
                if(!(ex is CommunicationException) && !(ex is OperationCanceledException) && !(ex is TimeoutException))
                    throw;
                // A user abort ends silently. Other cancels, such as a closed stream, a target
                // startup or a failed wakeup, show their text.
                if(ex is UserCanceledException == false) {
                    // When ResumeTarget gave up on every parent, the resume-failure text is put in
                    // front of the actual error, because a failed wakeup is then likely to follow
                    // from it.
                    string msg = this._resumeFailed
                        ? string.Format("{0}\n\n{1}", Strings.AnalyzerErrorResumeFailed, ex.Message)
                        : ex.Message;
                    this._pr.ShowError(msg);
                }
            }
        }

        /// <summary>
        /// Chooses the specified chosen parent.
        /// </summary>
        /// <param name="chosenParent">The chosen parent.</param>
        public void Choose(IParent chosenParent)
        {
            // AnalyzerLoop polls this field before each parent and each channel, so the move
            // begins only after the measurement in progress has finished.
            this._chosenParent = chosenParent;
        }

        /// <summary>
        /// Unassigns this instance.
        /// </summary>
        public void Unassign()
        {
            try {
                // Unassigning runs directly on the calling thread and does not depend on Start.
                // Clearing Startup keeps CheckAbortConditions inside Move from aborting at once.
                this._target.ComponentStatus.Remove(Types.ComponentStatus.ComponentStatusFlags.Startup);
                // Move(null) marks every parent Unassigning, writes a null parent, sends the
                // component data and pushes the new data to all assigned parents. Any failure
                // throws before the needs-data flag is cleared.
                this.Move(null);
                this._device.SetComponentNeedsData((LogId) this._target.Id, false);
                this._pr.ProgressFinished(true);
            }
            catch(Exception ex) {
                ex.PreserveStackTrace();
                if(!(ex is CommunicationException) && !(ex is OperationCanceledException) && !(ex is TimeoutException))
                    throw;
                this._pr.ShowError(ex.Message);
                this._pr.ProgressFinished(false);
            }
            finally {
                // Parents are put back to Idle on success and on failure, because Move leaves them
                // Unassigning.
                this.ResetAllParentsToIdle();
            }
        }

        /// <summary>
        /// Determines whether this instance can move to the specified parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>
        /// <c>true</c> if this instance can move to the specified parent; otherwise, <c>false</c>.
        /// </returns>
        public bool CanMoveTo(IParent parent)
        {
            // Staying with the current parent is always allowed, and the child limit is not
            // applied, because the target is already one of those children.
            if(parent == this._target.Parent) {
                return true;
            }
            // The central component is exempt from both the child limit and the zone limits.
            if(parent is CentralComponent) {
                return true;
            }

            // Ordinary components whose parent is the candidate are counted. For example, with
            // MaxChildren 8, a parent that already has 8 children is refused.
            int childCount = this._device.Components.Ordinary.Count(o => o.Parent == parent);
            uint maxChildCount = this._device.Parameters.GetParameter<MaxChildren>().CastedValue;
            if(childCount >= maxChildCount) {
                return false;
            }

            // The zone limits apply only when a target without a parent joins a parent that has a
            // zone, and only under the DIN14675 norm code.
            if(this._target.Parent == null && parent.Zone != null) {
                var normCode = this._device.Parameters.GetParameter<Norm>().CodeValue;
                if(normCode == Norm.NormCode.DIN14675) {
                    // The components counted are reachable ones in the target's own zone, and 32
                    // or more refuses the move.
                    var components = this._device.Components.Ordinary.Where(o => o.Reachable && o.Zone == this._target.Zone).ToList();
                    if(components.Count >= 32) {
                        return false;
                    }
                    // CO and COX targets have an extra cap: 10 or more CO/COX components among
                    // those counted refuses the move.
                    if(this._target.TypeCode == TypeCodes.Components.CO || this._target.TypeCode == TypeCodes.Components.COX) {
                        var coCount = components.Count(c =>
                            c.TypeCode == TypeCodes.Components.CO || c.TypeCode == TypeCodes.Components.COX);
                        if(coCount >= 10) {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the signal history.
        /// </summary>
        public void ResetSignalHistory()
        {
            // The lists are cleared but the parent and channel keys stay, so listeners get one
            // update per known channel and later measurements reuse the same lists.
            foreach(var parent in this._measureHistory.Keys) {
                var history = this._measureHistory[parent];
                foreach(var channel in history.Keys) {
                    history[channel].Clear();
                    this.RaiseSignalHistoryUpdated(channel, parent);
                }
            }
        }

        /// <summary>
        /// Gets the parents.
        /// </summary>
        /// <returns></returns>
        public List<IParent> GetParents()
        {
            // This returns the live list, including the reordering done by AnalyzerLoop.
            return this._parents;
        }

        /// <summary>
        /// Gets the signal history.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public Dictionary<Channel, List<Types.SignalNoisePair>> GetSignalHistory(IParent parent)
        {
            // The stored dictionary is returned directly, so a caller sees later measurements in
            // it. For an unknown parent a fresh empty dictionary is returned and not stored.
            if(this._measureHistory.ContainsKey(parent)) {
                return this._measureHistory[parent];
            }
            return new Dictionary<Channel, List<Types.SignalNoisePair>>();
        }

        /// <summary>
        /// Gets the average signals.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        public Dictionary<Channel, Types.SignalNoisePair> GetAverageSignals(IParent parent)
        {
            var avg = new Dictionary<Channel, Types.SignalNoisePair>();

            var history = this.GetSignalHistory(parent);
            foreach(var channel in history.Keys) {
                var measures = history[channel];
                double noise = 0;
                double signal = 0;
                double valid = 0;
                // Null entries are failed measurements and are left out of both the sum and the
                // divisor.
                foreach(var measure in measures) {
                    if(measure == null) {
                        continue;
                    }
                    noise += (double) measure.Noise;
                    signal += (double) measure.Signal;
                    valid++;
                }
                // The mean is rounded with Math.Round, which rounds halves to even. For example,
                // signals 40, null and 43 give 83 / 2 = 41.5, which becomes 42. A channel whose
                // entries are all null averages to 0 for both values.
                avg.Add(channel, new Types.SignalNoisePair() {
                    Noise = (SignalStrength) Math.Round(valid > 0 ? noise / valid : 0),
                    Signal = (SignalStrength) Math.Round(valid > 0 ? signal / valid : 0)
                });
            }
            return avg;
        }

        /// <summary>
        /// Pause in milliseconds after each channel measurement, read from the AnalyzerDelay
        /// parameter.
        /// </summary>
        private int _delay;

        private int _dbcLow;
        private int _dbcMid;

        /// <summary>
        /// Marks an abort requested through the progress receiver. Start shows no error for it.
        /// Because it derives from OperationCanceledException, every catch of
        /// OperationCanceledException still handles it.
        /// </summary>
        [Serializable]
        public class UserCanceledException : OperationCanceledException
        {
            #region Konstruktoren

            public UserCanceledException() : base() {}
            public UserCanceledException(System.Threading.CancellationToken token) : base(token) { }
            public UserCanceledException(string message) : base(message) { }
            protected UserCanceledException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
            public UserCanceledException(string message, System.Threading.CancellationToken token) : base(message, token) { }
            public UserCanceledException(string message, Exception innerException) : base(message, innerException) { }
            public UserCanceledException(string message, Exception innerException, System.Threading.CancellationToken token) : base(message, innerException, token) { }

            #endregion
        }

        private void AnalyzerLoop()
        {
            // The original parent is captured before Move changes it, for the "from" part of the
            // event-log text.
            var origParent = this._target.Parent;

            var success = false;
            try {
                // The current parent is moved to the front of the list, so each round measures it
                // first. Remove returns false for a parent that is not in the list, and then
                // nothing is inserted.
                if(this._target.Parent != null) {
                    if(this._parents.Remove(this._target.Parent)) {
                        this._parents.Insert(0, this._target.Parent);
                    }
                }
                // Resume must come before wakeup when the target is assumed to be decommissioned.
                if(this._assumeDecommissioned) {
                    this.ResumeTarget();
                }
                // WakeUpTarget throws OperationCanceledException once all its attempts fail. The
                // finally below then still reports the outcome, and Start shows the message.
                this.WakeUpTarget();

                // Each round goes through all enabled parents and all measure channels. The round
                // repeats until Choose sets a parent or an abort check throws.
                while(this._chosenParent == null) {
                    this.CheckAbortConditions();
                    foreach(var par in this._parents) {
                        // All parents are reset to Idle before each parent is measured, so only
                        // the parent being measured shows a non-idle state.
                        this.ResetAllParentsToIdle();
                        this.CheckAbortConditions();
                        if(this._chosenParent != null) {
                            break;
                        }
                        // Enablement is read each time a parent comes up, so toggling it takes
                        // effect from that parent's next turn.
                        if(!this.ParentsEnabled[par]) {
                            continue;
                        }
                        int chanCount = this._measureChannels.Count;
                        int chanCtr = 0;
                        foreach(var chan in this._measureChannels) {
                            this.CheckAbortConditions();
                            if(this._chosenParent != null) {
                                break;
                            }
                            try {
                                // The counter is incremented before the call, so progress runs
                                // from 1 to chanCount. A successful measurement also proves the
                                // target is awake.
                                if(this.MeasureSignal(par, chan, ++chanCtr, chanCount)) {
                                    this._targetAwake = true;
                                    // NOTE: We dont break here since we need signal 
                                    // measure values per channel - so iterate through all
                                    // specified measurement channels
                                }
                                else {
                                    // After a failed measurement, the stored signal for this
                                    // parent, target and channel is cleared, so stale values do
                                    // not stay in the signal store.
                                    this._pr.Invoke((MethodInvoker) (() => {
                                        this._ssi.ClearSignal(par, this._target, chan);
                                    }));
                                }
                            }
                            catch(CommunicationException) {
                            }
                            this.SetParentState(par, ParentState.Idle);
                            Thread.Sleep(this._delay);
                        }
                        if(this._chosenParent != null) {
                            break;
                        }
                    }
                    // The 100 ms pause between rounds keeps the loop from spinning when no parent
                    // is enabled.
                    Thread.Sleep(100);
                }
                // An abort requested after Choose still stops the run before anything is moved.
                this.CheckAbortConditions();
                this.ResetAllParentsToIdle();
                if(this._chosenParent != null) {
                    try {
                        this.Move(this._chosenParent);
                        success = true;
                        // After a successful move, the target's status is cleared and both its
                        // current and reference signal pairs are set to the worst channel of the
                        // chosen parent's averaged history. An exception in this block also counts
                        // as a failed move.
                        this._pr.Invoke((MethodInvoker) (() => {
                            this._target.ComponentStatus.Clear();
                            // Set current history value:
                            var signalNoisePair = this.GetAverageSignals(this._chosenParent);
                            var worstSignalNoise = SignalStoreItem.GetWorstChannel(signalNoisePair);
                            this._target.CurrentSignalNoisePair = this._target.ReferenceSignalNoisePair = worstSignalNoise.Value;
                        }));
                    }
                    catch(System.Exception) {
                        // Any exception from Move or from the update above only marks failure
                        // here. The finally then rolls the target back.
                        success = false;
                    }
                    finally {
                        this.SetParentState(this._chosenParent, ParentState.Idle);
                        // On failure the target is written back as unassigned. If even that fails,
                        // a CommunicationException with the everything-failed text reaches Start
                        // and is shown there.
                        if(!success) {
                            try {
                                this.Assign(null);
                            }
                            catch(System.Exception) {
                                throw new CommunicationException(Strings.AnalyzerFailedEverything);
                            }
                        }
                        else {
                            // NOTE: we want to give the stream time to change the createaddress
                            //       to ensure we can transmit packages directly afterwards.
                            Thread.Sleep(5000);
                        }
                    }
                }
            }
            finally {
                // This cleanup runs on every exit, including aborts and wakeup failures.
                try {
                    bool setDetectionOff = false;
                    // The wakeup reset goes to whatever parent the target has now: the new one
                    // after success, otherwise the old one or none. A refused reset is sent once
                    // more, but its result is not recorded.
                    if(this._target.Parent != null && this._target.Parent.Reachable) {
                        setDetectionOff = this.SetWakeUp(this._target.Parent, false);
                        if(!setDetectionOff)
                            this.SetWakeUp(this._target.Parent, false);
                    }
                    // The wait for startup happens only after a choice was made and the first
                    // reset was acknowledged.
                    if(this._chosenParent != null) {
                        if(setDetectionOff) {
                            this.SetParentState(this._target.Parent, ParentState.WaitForStartup);
                            // Wait for startup - abort after timeout
                            var rh = new EvalReceiveQueueHandler(this._device.CommunicationManager,
                                new List<Type> { typeof(SetComponentStatus) },
                                delegate(CommunicationManager communicationManager, Frame frame) {
                                    // Only a SetComponentStatus frame for this target that adds
                                    // the Startup flag completes the wait. All other frames are
                                    // ignored.
                                    var scs = frame as SetComponentStatus;
                                    if(scs != null &&
                                        scs.FieldLogId == (LogId) this._target.Id &&
                                        scs.FieldStatusAdd.Has(ComponentStatus.ComponentStatusFlags.Startup)) {
                                        return FrameEvaluatorResult.OK;
                                    }
                                    return FrameEvaluatorResult.Ignore;
                                });
                            // The wait lasts up to 60 s. A timeout marks the run as failed without
                            // throwing.
                            bool done = rh.ReceivedEvent.WaitOne(60000);
                            if(!done)
                                success = false;
                        }
                    }
                }
                catch(System.Exception) {
                    // Exceptions in this cleanup only mark failure. Any exception already leaving
                    // the measuring code keeps propagating.
                    success = false;
                }
                finally {
                    this.ResetAllParentsToIdle();
                    // A pending abort is always reported as failure, even if the move itself
                    // succeeded.
                    if(this._pr.AbortOperation) {
                        success = false;
                    }
                    if(this._chosenParent != null) {
                        // The event-log entry is queued with BeginInvoke, so it may be written
                        // after ProgressFinished below. Its format receives the target name, the
                        // original parent or the Unassigned text, and the chosen parent.
                        this._pr.BeginInvoke((MethodInvoker) (() => {
                            string msg = success ? Strings.AnalyzerEventLogMoveSuccessFormat : Strings.AnalyzerEventLogMoveFailureFormat;
                            string from = origParent == null ? Strings.Unassigned : origParent.FullName;
                            string to = this._chosenParent.FullName;
                            string text = string.Format(msg, this._target.FullName, from, to);
                            this._device.EventLogStoreV3.Add(new EventLogEntryText(text), false);
                            if(success) {
                                // The needs-data flag is cleared only after a successful move.
                                this._device.SetComponentNeedsData((LogId) this._target.Id, false);
                            }
                        }));
                    }
                    // ProgressFinished is called on every path out of the loop, before Start's
                    // catch shows any error.
                    this._pr.ProgressFinished(success);
                }
            }
        }

        /// <summary>
        /// Resumes the target.
        /// </summary>
        private void ResumeTarget()
        {
            // Each enabled parent is tried in list order with an AnalyzerCall flagged Measure,
            // SelectNext and NotInComponent on the analyzer channel. The method stops at the first
            // positive acknowledgement.
            var target = this._target;
            var chan = this._device.Parameters.GetParameter<ChannelGroup>().AnalyzerChannel;
            var rh = new RetryHandlerNever();
            bool ret = false;
            foreach(var par in this._parents) {
                this.CheckAbortConditions();
                if(!this.ParentsEnabled[par]) {
                    continue;
                }
                this.SetParentState(par, ParentState.Resume);
                try {
                    // The lambda returns true on a positive acknowledgement, and false after a 1.5
                    // s pause. Small.Retry with a count of 2 decides the final value of ret.
                    ret = Small.Retry(2, () => {
                        this.CheckAbortConditions();
                        var frm = new AnalyzerCall((LogId) par.Id, (LogId) target.Id,
                            AnalyzerCall.Flags.Measure | AnalyzerCall.Flags.SelectNext |
                            AnalyzerCall.Flags.NotInComponent,
                            chan, (byte) 2,
                            AnalyzerCall.CallType.NFCAruf);
                        var ack = this._device.CommunicationManager.
                            SendAndReceive<SensorCallAck>(frm, 30000, rh);
                        if(ack.FieldStatus) {
                            return true;
                        }
                        Thread.Sleep(1500);
                        return false;
                    });
                }
                catch(OperationCanceledException) {
                    // A cancel, including a user abort, stops the resume. Any other error just
                    // counts this parent as failed, and ret stays false from before.
                    throw;
                }
                catch(Exception) {
                }
                this.SetParentState(par, ParentState.Idle);
                if(ret) {
                    return;
                }
            }
            // The flag is reached only when no parent acknowledged. This includes the case where
            // no parent is enabled, because ret then stays false. The flag stops WakeUpTarget from
            // trying another resume and adds the resume text to Start's error message.
            this._resumeFailed = !ret;
        }

        /// <summary>
        /// Wakes up the target.
        /// </summary>
        private void WakeUpTarget()
        {
            this.CheckAbortConditions();

            var rh = new RetryHandlerNever();
            // A target that had a parent at Start gets one direct wakeup SensorCall first. An
            // IOModule is expected to reply with IOMCallAck, and any other component with
            // SensorCallAck.
            if(this._targetWasAssigned) {
                this.SetParentState(this._target.Parent, ParentState.Wakeup);
                try {
                    var frm = new SensorCall((LogId) this._target.Id,
                        SensorCall.Action.Wakeup, 17);
                    var res = false;
                    if(this._target is IOModule) {
                        res = Small.Retry(2, () => {
                            this.CheckAbortConditions();
                            var ack = this._device.CommunicationManager.
                                SendAndReceive<IOMCallAck>(frm, 30000, rh);
                            if(ack.FieldStatus) {
                                return true;
                            }
                            Thread.Sleep(1500);
                            return false;
                        });
                    }
                    else {
                        res = Small.Retry(2, () => {
                            this.CheckAbortConditions();
                            var ack = this._device.CommunicationManager.
                                SendAndReceive<SensorCallAck>(frm, 30000, rh);
                            if(ack.FieldStatus) {
                                return true;
                            }
                            Thread.Sleep(1500);
                            return false;
                        });
                    }
                    if(res) {
                        this._targetAwake = true;
                    }
                    else {
                        // After a failed direct attempt, there is a 1.5 s pause before the
                        // broadcast phase below.
                        Thread.Sleep(1500);
                    }
                }
                catch(OperationCanceledException) {
                    // On cancel, the parent is set back to Idle before rethrowing. Other errors
                    // are ignored and the broadcast phase follows.
                    this.SetParentState(this._target.Parent, ParentState.Idle);
                    throw;
                }
                catch(Exception) {
                }
                this.SetParentState(this._target.Parent, ParentState.Idle);
            }

            this.CheckAbortConditions();
            var counter = 0;
            // The broadcast phase sends a Wakeup/OtherChannel request through every enabled parent
            // on every wakeup channel, and returns at the first acknowledgement.
            if(!this._targetAwake) {
                while(!this._targetAwake) {
                    if(this._targetAwake) {
                        break;
                    }
                    this.CheckAbortConditions();
                    // The counter counts passes. Passes 1 and 2 run, and the check at the start of
                    // pass 3 throws the wakeup-failed cancel, so at most two full passes are made.
                    if(++counter > 2) {
                        throw new OperationCanceledException(Strings.AnalyzerErrorWakeupFailed);
                    }
                    var chanCount = this._wakeupChannels.Count;
                    var chanCtr = 0;
                    foreach(var chan in this._wakeupChannels) {
                        if(this._targetAwake) {
                            return;
                        }
                        this.CheckAbortConditions();
                        chanCtr++;
                        foreach(var par in this._parents) {
                            this.CheckAbortConditions();
                            if(this.ParentsEnabled[par] == false) {
                                continue;
                            }
                            this.SetParentState(par, ParentState.Wakeup);
                            // Progress is reported per parent as the index of the wakeup channel
                            // against the channel count.
                            this.SetParentProgress(par, chanCtr, chanCount);
                            var flags = AnalyzerCall.Flags.Wakeup | AnalyzerCall.Flags.OtherChannel;
                            try {
                                this._targetAwake = Small.Retry(2, () => {
                                    this.CheckAbortConditions();
                                    var frm = AnalyzerCall.SetWakeup((LogId) par.Id,
                                        (LogId) this._target.Id, 17, flags, chan);
                                    var ack = this._device.CommunicationManager.
                                        SendAndReceive<SensorCallAck>(frm, 30000, rh);
                                    if(ack.FieldStatus) {
                                        return true;
                                    }
                                    Thread.Sleep(1500);
                                    return false;
                                });
                            }
                            catch(OperationCanceledException) {
                                this.SetParentState(par, ParentState.Idle);
                                throw;
                            }
                            catch(Exception) {
                            }
                            this.SetParentState(par, ParentState.Idle);
                            if(this._targetAwake) {
                                return;
                            }
                        }
                    }
                    // After each pass that fails, a resume is tried, but only while no earlier
                    // resume has failed. If a resume succeeds, the next pass retries the wakeup.
                    if(this._resumeFailed == false) {
                        this.ResumeTarget();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the wake up.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="on">if set to <c>true</c> [on].</param>
        /// <returns></returns>
        private bool SetWakeUp(IParent from, bool on)
        {
            // The on and off requests use different action codes, and the parent state shown
            // matches the direction.
            var action = (byte) (on ? 17 : 32);
            this.SetParentState(from, on ? ParentState.Wakeup : ParentState.WakeupReset);
            // The off request is a single SetWakeup with the Measure flag on the analyzer channel.
            // Its acknowledgement status is the result, and any exception gives false, so the
            // caller can retry.
            if(on == false) {
                try {
                    var frm = AnalyzerCall.SetWakeup((LogId) from.Id, (LogId) this._target.Id, action,
                        AnalyzerCall.Flags.Measure,
                        this._device.Parameters.GetParameter<ChannelGroup>().AnalyzerChannel);
                    var ack = this._device.CommunicationManager.
                        SendAndReceive<SensorCallAck>(frm, 30000, new RetryHandlerNever());
                    return ack.FieldStatus;
                }
                catch(System.Exception) {
                    return false;
                }
            }
            else {
                // The progress maximum is the number of wakeup channels plus one step for the
                // Discover request, plus one more for the direct call when the target was
                // assigned. For example, 4 channels on an assigned target give 6 steps.
                var max = this._wakeupChannels.Count + (this._targetWasAssigned && on != false ? 2 : 1);
                var counter = 0;
                var rh = new RetryHandlerLimited(2, 1500);
                if(this._targetWasAssigned) {
                    // An assigned target is first addressed directly, with the ack type chosen by
                    // component kind as in WakeUpTarget. A positive ack returns at once, and
                    // errors fall through to the next step.
                    if(on) {
                        this.SetParentProgress(from, ++counter, max);
                        try {
                            var frm = new SensorCall((LogId) this._target.Id,
                                SensorCall.Action.Wakeup, action);
                            if(this._target is IOModule) {
                                var sa = this._device.CommunicationManager.
                                    SendAndReceive<IOMCallAck>(frm, 30000, rh);
                                if(sa.FieldStatus) {
                                    return true;
                                }
                                Thread.Sleep(1500);
                            }
                            else {
                                var sa = this._device.CommunicationManager.
                                    SendAndReceive<SensorCallAck>(frm, 30000, rh);
                                if(sa.FieldStatus) {
                                    return true;
                                }
                                Thread.Sleep(1500);
                            }
                        }
                        catch(Exception) {
                        }
                    }
                }
                this.CheckAbortConditions();
                this.SetParentProgress(from, ++counter, max);
                try {
                    // The Discover request has no channel. After it, each wakeup channel is tried
                    // with Wakeup/OtherChannel. Each refused step pauses 1.5 s, and abort is
                    // checked between steps.
                    var frm = AnalyzerCall.SetWakeup((LogId) from.Id, (LogId) this._target.Id,
                        action, AnalyzerCall.Flags.Discover, null);
                    var sa = this._device.CommunicationManager.
                        SendAndReceive<SensorCallAck>(frm, 30000, rh);
                    if(sa.FieldStatus) {
                        return true;
                    }
                    Thread.Sleep(1500);
                }
                catch(Exception) {
                }
                this.CheckAbortConditions();
                foreach(var chan in this._wakeupChannels) {
                    this.SetParentProgress(from, ++counter, max);
                    try {
                        var frm = AnalyzerCall.SetWakeup((LogId) from.Id, (LogId) this._target.Id, action,
                            AnalyzerCall.Flags.Wakeup | AnalyzerCall.Flags.OtherChannel, chan);
                        var sa = this._device.CommunicationManager.
                            SendAndReceive<SensorCallAck>(frm, 30000, rh);
                        if(sa.FieldStatus) {
                            return true;
                        }
                        Thread.Sleep(1500);
                    }
                    catch(Exception) {
                    }
                    this.CheckAbortConditions();
                }
                return false;
            }
        }

        /// <summary>
        /// Capacity of each per-channel history list; adding an eleventh entry drops the oldest.
        /// </summary>
        private const int sMeasureHistoryCount = 10;

        private Dictionary<IParent, Dictionary<Channel, List<Types.SignalNoisePair>>> _measureHistory;

        /// <summary>
        /// A measurement takes up to two exchanges. Noise is measured only when the signal store
        /// has no usable value for this channel. The signal strength is always requested. The
        /// result is true only when the strength reply reports valid data.
        /// </summary>
        private bool MeasureSignal(IParent from, Channel channel, int currentChannelNo, int maxChannelNo)
        {
            var rh = new RetryHandlerNever();
            var noise = this._ssi.GetNoise(from);
            // Noise is cached per parent in the signal store and measured again only when it is
            // missing or NoiseLevelOK rejects it.
            if(noise == null || !noise.ContainsKey(channel) || !SignalStrength.NoiseLevelOK((sbyte) noise[channel])) {
                this.SetParentState(from, ParentState.MeasuringNoise);
                // Per-parent progress is reported only when more than one channel is measured.
                if(maxChannelNo > 1) {
                    this.SetParentProgress(from, currentChannelNo, maxChannelNo);
                }
                var nl = new NoiseLevel((LogId) from.Id, channel, 1);
                NoiseLevel nlResponse = null;
                try {
                    nlResponse = this._device.CommunicationManager.
                        SendAndReceive<NoiseLevel>(nl, 20000, rh);
                }
                catch(Exception ex) {
                    // A timeout or an ack-code error counts as a failed measurement, and the
                    // caller then clears the stored signal. Other errors propagate: communication
                    // errors are absorbed by AnalyzerLoop, and the rest reach Start.
                    if(ex is TimeoutException == false &&
                        ex is AckCodeException == false) {
                        throw;
                    }
                    return false;
                }
                // A reply from a different parent, or one with an invalid noise value, fails the
                // measurement without storing any noise.
                if(nlResponse.FieldId != (LogId) from.Id || !nlResponse.NoiseValueOK) {
                    return false;
                }
                this._pr.Invoke((MethodInvoker) (() => {
                    this._ssi.SetNoise(from, channel, nlResponse.FieldNoiseValue);
                }));
            }
            this.SetParentState(from, ParentState.Measuring);
            if(maxChannelNo > 1) {
                this.SetParentProgress(from, currentChannelNo, maxChannelNo);
            }

            var frm = new AnalyzerSignalStrength((LogId) from.Id, (LogId) this._target.Id,
                channel, 1);
            AnalyzerSignalStrengthAck asa = null;
            try {
                asa = this._device.CommunicationManager.
                    SendAndReceive<AnalyzerSignalStrengthAck>(frm, 20000, rh);
            }
            catch(Exception ex) {
                if((ex is TimeoutException || ex is AckCodeException) == false) {
                    throw;
                }
                return false;
            }
            if(asa.DataOK) {
                // The weaker of the two link directions is used. For example, 45 towards the
                // target and 38 back gives 38.
                var toss = (int) asa.SignalStrengthTo;
                var fromss = (int) asa.SignalStrengthFrom;
                var ss = Math.Min(toss, fromss);
                var nz = this._ssi.GetNoise(from);
                // A zero strength, or no acceptable noise for the channel, still stores the signal
                // and returns true, but the history gets null. Averages therefore leave that
                // measurement out.
                if(ss == 0 || !nz.ContainsKey(channel) || !SignalStrength.NoiseLevelOK((sbyte) nz[channel])) {
                    this.UpdateHistory(from, channel, null);
                }
                else {
                    this.UpdateHistory(from, channel,
                        new Types.SignalNoisePair((SignalStrength) ss, this._ssi.GetNoise(from)[channel]));
                }

                this._pr.Invoke((MethodInvoker) (() => {
                    this._ssi.SetSignal(from, this._target, channel, (SignalStrength) ss);
                }));
            }
            else {
                // A reply without valid data adds a null history entry, and the false result makes
                // the caller clear the stored signal.
                this.UpdateHistory(from, channel, null);
            }
            return asa.DataOK;
        }

        /// <summary>
        /// Updates the history.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="values">The values.</param>
        void UpdateHistory(IParent parent, Channel channel, Types.SignalNoisePair values)
        {
            Dictionary<Channel, List<Types.SignalNoisePair>> singleMeasureHistory;
            // The parent and channel lists are created on first use. Because null values are
            // accepted, failed measurements take up slots in the rolling window too.
            if(!this._measureHistory.TryGetValue(parent, out singleMeasureHistory)) {
                singleMeasureHistory = new Dictionary<Channel, List<Types.SignalNoisePair>>();
                this._measureHistory.Add(parent, singleMeasureHistory);
            }
            List<Types.SignalNoisePair> channelHistory;
            if(!singleMeasureHistory.TryGetValue(channel, out channelHistory)) {
                channelHistory = new List<Types.SignalNoisePair>();
                singleMeasureHistory.Add(channel, channelHistory);
            }
            channelHistory.Add(values);
            // Only the newest sMeasureHistoryCount entries are kept, and the oldest is removed
            // first.
            if(channelHistory.Count > sMeasureHistoryCount) {
                channelHistory.RemoveAt(0);
            }
            this.RaiseSignalHistoryUpdated(channel, parent);
        }

        /// <summary>
        /// Assigns the specified target.
        /// </summary>
        /// <param name="to">To.</param>
        private void Assign(IParent to)
        {
            // The parent and the signal store are updated through the progress receiver's Invoke.
            // A null parent means unassigned. The component data is then sent from the analyzer
            // thread.
            this._pr.Invoke((MethodInvoker) (() => {
                this._target.Parent = to;
                this._ssi.SetParent(this._target, to);
            }));
            CommunicationHelper.SetComponentData(this._device.CommunicationManager, this._target);
        }

        /// <summary>
        /// Moves the specified to.
        /// </summary>
        /// <param name="to">To.</param>
        private void Move(IParent to)
        {
            // The states are set before CanMoveTo runs, so a refused move leaves the parents in
            // Assigning or Unassigning. The callers' finally blocks reset them to Idle.
            if(to == null) {
                foreach(var par in this._parents) {
                    this.SetParentState(par, ParentState.Unassigning);
                }
            }
            else {
                this.SetParentState(to, ParentState.Assigning);
            }
            // A refusal becomes a CommunicationException, so Start and Unassign handle it as an
            // expected error with the cannot-move text.
            if(this.CanMoveTo(to) == false) {
                throw new CommunicationException(string.Format(
                    Strings.AnalyzerErrorCannotMoveTo, to == null ? Strings.Unassigned : to.FullName));
            }
            this.Assign(to);

            // Wait for target to be available
            Thread.Sleep(2000);

            // Send new target data
            this._device.CommunicationManager.
                Send(new AnalyzerSetComponentData((ComponentData) this._target));

            // Send data to related repeater(s)
            var reps = this._device.Components.AssignedParents.OrderBy(r => r.Level);
            // Every assigned parent is updated in ascending Level order, and abort is checked
            // between them. TransferTo is retried via Small.Retry with a count of 3, and the first
            // parent that still fails aborts the move with its name in the message.
            foreach(var rep in reps) {
                this.CheckAbortConditions();
                if(Small.Retry(3, () => this.TransferTo(rep)) == false) {
                    throw new CommunicationException(string.Format(
                        Strings.AnalyzerFailedSendDataTo, rep.FullName));
                }
            }
        }

        /// <summary>
        /// Transfers to.
        /// </summary>
        /// <param name="to">To.</param>
        /// <returns></returns>
        private bool TransferTo(IParent to)
        {
            // A null parent has nothing to transfer to, so it counts as done.
            if(to == null) {
                return true;
            }
            var rh = new RetryHandlerNever();
            // The queue handler is created before the move command is sent, so HfDataPackage
            // replies that arrive right after sending are already collected.
            var rq = new ReceiveQueueHandler(this._device.CommunicationManager,
                new List<Type> { typeof(HfDataPackage) });
            try {
                // Wait for target to finish black blink e.g.
                Thread.Sleep(3000);
                var frm = new AnalyzerMove((LogId) to.Id, (LogId) this._target.Id);
                this._device.CommunicationManager.Send(frm, 5000, rh);
                this.CheckAbortConditions();
                bool ccle = false, cmle = false;
                // Each wait allows up to 30 s for the next batch of packages. A longer silence
                // throws TimeoutException, which the catch below turns into false.
                while(true) {
                    if(!rq.ReceivedEvent.WaitOne(30000)) // NOTE: max possible time
                        throw new TimeoutException();
                    // We've received packages - try to peek if we have the one we want to see
                    var list = rq.DequeueAll();
                    foreach(HfDataPackage hdp in list) {
                        switch(hdp.FieldCommandType) {
                            // Analyser-end packages count only for the chosen parent. A negative
                            // status fails at once. Success needs one end reported for the chosen
                            // parent's own parent, or no parent at all, and one for the chosen
                            // parent itself. The two flags persist across packages, so the two
                            // ends may arrive separately.
                            case HfDataPackage.CommandType.HfAnalyserEnd:
                                if(to != this._chosenParent) {
                                    // Inside the switch, continue skips to the next package in the
                                    // batch.
                                    continue;
                                }
                                if(!hdp.FieldStatus) {
                                    return false;
                                }
                                if(to.Parent == null || hdp.FieldTarget == (LogId) to.Parent.Id) {
                                    cmle = true;
                                }
                                if(hdp.FieldTarget == (LogId) to.Id) {
                                    ccle = true;
                                }
                                if(cmle && ccle) {
                                    return true;
                                }
                                break;
                            // For parents other than the chosen one, completion is signalled by a
                            // component-loop-end package addressed to that parent.
                            case HfDataPackage.CommandType.HfCompLoopEnd:
                                if(hdp.FieldTarget == (LogId) to.Id) {
                                    return true;
                                }
                                break;
                            default: // NOTE: no-op
                                break;
                        }
                    }
                }
            }
            catch(Exception ex) {
                // Any error, including the timeout above, is logged and reported as false, so the
                // retry in Move can send the move again.
                this._device.CommunicationManager.DoLogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the state of the parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="state">The state.</param>
        private void SetParentState(IParent parent, ParentState state)
        {
            // The state is stored and the event is raised on every call, even when the state does
            // not change.
            this._parentStates[parent] = state;
            this.RaiseParentStateChanged(parent, state);
        }

        /// <summary>
        /// Sets the parent progress.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="current">The current.</param>
        /// <param name="max">The maximum.</param>
        private void SetParentProgress(IParent parent, int current, int max)
        {
            this.RaiseParentProgressChanged(parent, current, max);
        }

        /// <summary>
        /// Resets all parents state to idle.
        /// </summary>
        private void ResetAllParentsToIdle()
        {
            // Goes through the same path as SetParentState, so one event is raised per parent.
            foreach(var par in this._parents) {
                this.SetParentState(par, ParentState.Idle);
            }
        }

        /// <summary>
        /// Checks the abort conditions.
        /// </summary>
        /// <exception cref="OperationCanceledException"></exception>
        private void CheckAbortConditions()
        {
            // NOTE: No ugly thread.sleep() outside while loop - would that create a lag
            // when resuming due to cancel..
            while(this.Paused && !this._pr.AbortOperation) {
                // While paused, this waits in 100 ms steps, but an abort request ends the wait at
                // once so it can be handled below.
                Thread.Sleep(100);
            }
            if(this._pr.AbortOperation) {
                // This is the only place a user abort is raised, as UserCanceledException, so
                // Start can end without an error message.
                throw new UserCanceledException(Strings.ErrorUserCanceled);
            }
            // A device whose state lacks the Connected bit ends the run with the stream-closed
            // text.
            if((this._device.State & Connection.Commands.OperationalStatusValue.Connected) == 0) {
                throw new OperationCanceledException(Strings.ErrorStreamClosed);
            }
            if(this._target.ComponentStatus.Has(Types.ComponentStatus.ComponentStatusFlags.Startup)) {
                // A target reporting startup during the run stops it, which is why Start and
                // Unassign clear this flag before starting.
                throw new OperationCanceledException(Strings.AnalyzerErrorTargetStartup);
            }
        }

        #region Member

        private Base _device;
        private Component _target;
        private List<IParent> _parents;
        private List<Channel> _wakeupChannels;
        private List<Channel> _measureChannels;
        private IAnalyzerProgressReceiver _pr;
        private SignalStoreItem _ssi;

        /// <summary>
        /// Backing field for AssumeDecommissoned, read once at the start of AnalyzerLoop.
        /// </summary>
        private bool _assumeDecommissioned;
        /// <summary>
        /// Set by ResumeTarget when no parent acknowledged, and reset by Start. It prevents further
        /// resume attempts and extends Start's error text.
        /// </summary>
        private bool _resumeFailed;
        /// <summary>
        /// Set only by Choose and reset by Start; a non-null value ends the measuring rounds and
        /// selects the move target.
        /// </summary>
        private IParent _chosenParent;
        private Dictionary<IParent, ParentState> _parentStates;
        /// <summary>
        /// Set by a successful wakeup or measurement, and ends WakeUpTarget's loops.
        /// </summary>
        private bool _targetAwake;
        /// <summary>
        /// Captured at Start, before any move, and decides whether the direct SensorCall wakeup is
        /// tried.
        /// </summary>
        private bool _targetWasAssigned;
        private byte _channelMeasureCount;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the parents for analysis.
        /// </summary>
        /// <value>The parents.</value>
        public Dictionary<IParent, bool> ParentsEnabled
        {
            // Keyed by parent; every parent in _parents needs an entry, because the loops index it
            // without checking for a missing key.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether analyzer is paused.
        /// </summary>
        /// <value><c>true</c> if paused; otherwise, <c>false</c>.</value>
        public bool Paused
        {
            // Read by CheckAbortConditions, which blocks the analyzer thread while this is true
            // unless an abort is requested.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether device is assumed to be in
        /// decommission mode.
        /// </summary>
        /// <remarks>
        /// By setting this flag "true"
        /// the analyzer will try to resume the device prior to searching for
        /// new parents. This is needed, when the W54Admin is unable to test the 
        /// device is currently in decommissioning mode by querying the scanner mode.
        /// This is e.g. the case when using Xatrix DUOPAQ modems.
        /// </remarks>
        public bool AssumeDecommissoned
        {
            // Only read when AnalyzerLoop begins, so changing it after Start has no effect on the
            // current run.
            get { return this._assumeDecommissioned; }
            set { this._assumeDecommissioned = value; }
        }

        #endregion
    }
}
