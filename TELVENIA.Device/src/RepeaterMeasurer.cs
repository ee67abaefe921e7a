/*
 * Measures, round after round, the noise floor and the signal strength between each enabled parent
 * and one target repeater, on two channels picked from the channel group. Start runs the loop on
 * the caller's thread until CheckAbortConditions throws because of an abort or a lost connection.
 * While it runs, other code switches parents on and off with SetParentEnabled and sets Paused or
 * Reverse. Each result goes into the shared SignalStoreItem through the progress receiver's
 * Invoke, and into a rolling history per parent and channel that GetAverageSignals averages.
 * Events report each parent state change and each history update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using QuaraTro.Utilities.Shared;
using QuaraTro.Utilities;

namespace TELVENIA.Device
{
    public class RepeaterMeasurer
    {
        /// <summary>
        /// Phase of each parent, reported through OnParentStateChanged. A parent is Idle between
        /// its measurements and whenever the loop ends.
        /// </summary>
        public enum ParentState
        {
            Idle,
            MeasuringNoise,
            MeasuringSignal
        }


        /// <summary>
        /// When true and the measured parent is a Repeater, MeasureSignal swaps master and target.
        /// It is changed only through the Reverse property.
        /// </summary>
        private bool mReverse;
        private Base mDevice;
        private Repeater mTarget;
        private List<IParent> mParents;
        private IProgressReceiver mProgressReceiver;

        private SignalStoreItem mSignals;

        /// <summary>
        /// Holds the latest results per parent and channel, oldest first. A null entry marks a
        /// round that gave no usable reading.
        /// </summary>
        private Dictionary<IParent, Dictionary<Channel, List<SignalNoisePair>>> mMeasureHistory;
        /// <summary>
        /// Cap on each history list: when an eleventh entry arrives, the oldest is dropped.
        /// </summary>
        private static int sMeasureHistoryCount = 10;

        /// <summary>
        /// Last state sent for each parent. SetParentState compares against it so that events fire
        /// only on a change.
        /// </summary>
        private Dictionary<IParent, ParentState> mParentStates;

        /// <summary>
        /// Parents start disabled. The loop measures a parent only after SetParentEnabled turns it
        /// on.
        /// </summary>
        private Dictionary<IParent, bool> mParentEnabled;

        /// <summary>
        /// Pause in milliseconds after each measurement, read from the AnalyzerDelay parameter.
        /// </summary>
        private int mDelay;

        private List<Channel> mChannels;

        /// <summary>
        /// Channels measured with destination id 0 (FSC1) and destination id 1 (FSC0). A null
        /// channel skips that half of a parent's round.
        /// </summary>
        private Channel mRepeaterSignalMeassureChannelFSC0;
        private Channel mRepeaterSignalMeassureChannelFSC1;

        public RepeaterMeasurer(Base device, Repeater target, List<IParent> parents, IProgressReceiver progressReceiver, SignalStoreItem signals)
        {
            mDevice = device;
            mTarget = target;
            mParents = parents;
            mProgressReceiver = progressReceiver;

            mSignals = signals;

            mParentStates = new Dictionary<IParent, ParentState>();
            mParentEnabled = new Dictionary<IParent, bool>();

            // Every listed parent gets an entry in both maps here, so the loop's mParentEnabled[p]
            // lookup finds each parent in mParents.
            foreach (var p in mParents)
            {
                SetParentState(p, ParentState.Idle);
                mParentEnabled[p] = false;
            }

            mDelay = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.AnalyzerDelay>().CastedValue;

            {
                var cgrp = mDevice.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>();
                mChannels = cgrp.Channels;
                // The analyzer channel is appended to the group's list. With exactly two group
                // channels, index 2 is therefore the analyzer channel; with fewer than two, the
                // indexing below throws.
                mChannels.Add(cgrp.AnalyzerChannel);

                //
                // NOTE
                // The mapping between FSC0/FSC1 and the radio channels is hard coded here
                // once more. There should be only ONE point that defines it.
                //
                mRepeaterSignalMeassureChannelFSC1 = mChannels[1];
                mRepeaterSignalMeassureChannelFSC0 = mChannels[2];

                mMeasureHistory = new Dictionary<IParent, Dictionary<Channel, List<SignalNoisePair>>>();

                mReverse = false;
            }

        }

        /// <summary>
        /// Raises OnParentStateChanged only when the state differs from the stored one. A parent
        /// with no entry yet always raises.
        /// </summary>
        private void SetParentState(IParent parent, ParentState state)
        {
            if (mParentStates.ContainsKey(parent) && mParentStates[parent] == state) return;
            mParentStates[parent] = state;
            RaiseParentStateChanged(parent, state);
        }

        /// <summary>
        /// The while loop has no exit of its own, so only an exception ends it. The finally block
        /// then resets all parents to Idle and calls the receiver's ProgressFinished in every case.
        /// </summary>
        private void MeasurementLoop()
        {
            var progressFinished = false;
            try
            {
                foreach (var p in mParents)
                {
                    SetParentState(p, ParentState.Idle);
                }
                
                // Moves the target's own parent to the front so it is measured first in each
                // round. This happens only when the target is reachable and its parent is in the
                // list. The list is reordered in place, and GetParents returns this same list.
                if (mTarget.Reachable && mParents.Remove(mTarget.Parent))
                    mParents.Insert(0, mTarget.Parent);
                
                while (true)
                {
                    // Checked again before each parent and after each measurement, so a pause,
                    // abort or disconnect takes effect within one step.
                    CheckAbortConditions();

                    foreach (var p in mParents)
                    {
                        CheckAbortConditions();

                        // Disabled parents are skipped with no sleep.
                        if (mParentEnabled[p])
                        {
                            if (mRepeaterSignalMeassureChannelFSC1 != null)
                            {
                                TryMeasureSignal(p, 0, mRepeaterSignalMeassureChannelFSC1);
                                CheckAbortConditions();
                                System.Threading.Thread.Sleep(mDelay);
                            }
                            if (mRepeaterSignalMeassureChannelFSC0 != null)
                            {
                                TryMeasureSignal(p, 1, mRepeaterSignalMeassureChannelFSC0);
                                CheckAbortConditions();
                            }

                            SetParentState(p, ParentState.Idle);
                            System.Threading.Thread.Sleep(mDelay);
                        }

                    }

                    // With no parent enabled a pass does no work, so a 100 ms sleep keeps the loop
                    // from spinning.
                    if (mParentEnabled.Values.Count(v => v) == 0)
                        System.Threading.Thread.Sleep(100);
                }
            }
            finally
            {
                foreach (var p in mParents)
                {
                    SetParentState(p, ParentState.Idle);
                }
                mProgressReceiver.ProgressFinished(progressFinished);
            }
        }

        /// <summary>
        /// Blocks while Paused, polling every 100 ms, but stops waiting as soon as an abort is
        /// requested. It then throws UserCanceledException on abort, or OperationCanceledException
        /// once the device's Connected flag is clear. Abort is checked before the connection.
        /// </summary>
        private void CheckAbortConditions()
        {

            while (Paused && !mProgressReceiver.AbortOperation)
            {
                System.Threading.Thread.Sleep(100);
            }
            
            if (mProgressReceiver.AbortOperation)
                throw new Analyzer.UserCanceledException(Strings.ErrorUserCanceled);

            if ((mDevice.State & OperationalStatusValue.Connected) == 0)
                throw new OperationCanceledException(Strings.ErrorStreamClosed);

        }

        /// <summary>
        /// Returns false on any failure. A measurement that completes but fails also clears the
        /// stored signal for this parent, target and channel. A CommunicationException returns
        /// false and leaves the stored signal as it was.
        /// </summary>
        private bool TryMeasureSignal(IParent p, byte destinationId, Channel channel)
        {
            try
            {
                var success = MeasureSignal(p, destinationId, channel);

                if (!success)
                    mProgressReceiver.Invoke(new MethodInvoker(delegate
                        {
                            mSignals.ClearSignal(p, mTarget, channel);
                        }));

                return success;
            }
            catch (CommunicationException) { return false; }
        }

        /// <summary>
        /// First measures noise on the master if no usable stored value exists, then measures the
        /// signal between master and target. Returns false on a timeout, an ack-code error, a
        /// mismatched or invalid noise reply, or a signal reply without valid data. Other
        /// exceptions propagate to the caller.
        /// </summary>
        private bool MeasureSignal(IParent from, byte destinationId, Channel channel)
        {
            // no retry is needed because the application periodically does measurements;
            // if the communication fails, the values will be measured the next time anyway
            var retryNever = new RetryHandlerNever();
            
            IParent measureMaster;
            IParent measureTarget;

            // Reverse swaps roles only for a Repeater parent; any other parent stays the master.
            if (mReverse && from is Repeater) {
                measureMaster = mTarget;
                measureTarget = from;
            } else {
                measureMaster = from;
                measureTarget = mTarget;
            }

            var storedNoise = mSignals.GetNoise(measureMaster);

            // A stored noise value that exists and passes NoiseLevelOK is reused. Noise is
            // measured again only when it is missing or invalid for this channel.
            if (storedNoise == null || !storedNoise.ContainsKey(channel) || !SignalStrength.NoiseLevelOK(storedNoise[channel]))
            {
                SetParentState(from, ParentState.MeasuringNoise);

                var noiseLevelMeasurement = new NoiseLevel(measureMaster.Id, channel, 5); //5 = maxRetries

                NoiseLevel nlResponse = null;
                try
                {
                    nlResponse = mDevice.CommunicationManager.SendAndReceive<NoiseLevel>(noiseLevelMeasurement, 1000 * 15, retryNever);
                }
                catch (Exception ex)
                {
                    // Timeouts and negative acknowledgements count as a failed round. The loop
                    // tries again on its next pass.
                    if (ex is TimeoutException || ex is AckCodeException)
                        return false;

                    throw;
                }

                // A reply for another field id, or one with an invalid noise value, is discarded
                // without being stored.
                if (nlResponse.FieldId != measureMaster.Id || !nlResponse.NoiseValueOK)
                    return false;

                // Store writes go through the receiver's Invoke, as every write to mSignals does
                // here.
                mProgressReceiver.Invoke(new MethodInvoker(delegate
                    {
                        mSignals.SetNoise(measureMaster, channel, nlResponse.FieldNoiseValue);
                    }));
            }

            CheckAbortConditions();

            SetParentState(from, ParentState.MeasuringSignal);

            var directCommand = new DirectCommand();
            directCommand.DestinationId = destinationId;
            // The command carries the master, the target and the channel number, and goes to
            // destinationId 0 or 1 as chosen by the loop.
            directCommand.MeasureSignalStrengthHF(measureMaster, (Component)measureTarget, (byte)channel, 3); //3 = maxRetries

            SignalStrengthMeassure signalMeassure;
            try
            {
                signalMeassure = mDevice.CommunicationManager.SendAndReceive<SignalStrengthMeassure>(directCommand, 1000 * 30, retryNever);
            }
            catch (Exception ex)
            {
                if (ex is TimeoutException || ex is AckCodeException)
                    return false;

                throw;
            }

            if (signalMeassure.DataOK)
            {
                int spv = signalMeassure.SignalStrengthParentValue;
                int stv = signalMeassure.SignalStrengthTargetValue;

                // Keeps the smaller of the parent-side and target-side readings; for example, 40
                // and 35 give 35.
                var ss = Math.Min(spv, stv);

                var n = mSignals.GetNoise(measureMaster);

                // A zero reading, or no usable noise for this channel, records null in the
                // history. The store below still receives the reading.
                if (ss == 0 || !n.ContainsKey(channel) || !SignalStrength.NoiseLevelOK(n[channel]))
                    UpdateHistory(from, channel, null);
                else
                    UpdateHistory(from, channel, new SignalNoisePair((SignalStrength)ss, mSignals.GetNoise(measureMaster)[channel]));

                mProgressReceiver.Invoke(new MethodInvoker(delegate
                {
                    mSignals.SetSignal(measureMaster, (Component)measureTarget, channel, (SignalStrength)ss);
                }));                
            }
            else
            {
                // Invalid data also records a null, so a failed reading still takes a history
                // slot.
                UpdateHistory(from, channel, null);
            }


            return signalMeassure.DataOK;
        }

        /// <summary>
        /// Creates the nested dictionary and list on first use, appends the value and trims to the
        /// newest ten. With ten entries already present, adding one drops index 0 and leaves ten.
        /// It then raises OnSignalHistoryUpdated.
        /// </summary>
        private void UpdateHistory(IParent parent, Channel channel, SignalNoisePair values)
        {
            Dictionary<Channel, List<SignalNoisePair>> dict;

            if (!mMeasureHistory.TryGetValue(parent, out dict))
            {
                dict = new Dictionary<Channel, List<SignalNoisePair>>();
                mMeasureHistory.Add(parent, dict);
            }

            List<SignalNoisePair> history;

            if (!dict.TryGetValue(channel, out history))
            {
                history = new List<SignalNoisePair>();
                dict.Add(channel, history);
            }

            history.Add(values);

            if (history.Count > sMeasureHistoryCount)
                history.RemoveAt(0);

            RaiseSignalHistoryUpdated(channel, parent);
        }

        /// <summary>
        /// Runs the measurement loop synchronously. Communication, cancel and timeout errors end
        /// it, and their message is shown through the receiver, except that a UserCanceledException
        /// in that group shows nothing. Any other exception is rethrown.
        /// </summary>
        public void Start()
        {
            try
            {
                MeasurementLoop();
            }
            catch (Exception ex)
            {
                ex.PreserveStackTrace();
                if (ex is CommunicationException || ex is OperationCanceledException || ex is TimeoutException)
                {
                    if (!(ex is Analyzer.UserCanceledException))
                        mProgressReceiver.ShowError(ex.Message);
                }
                else
                    throw;
            }
        }
        /// <summary>
        /// Takes effect the next time the loop reaches this parent. A parent that is not in the
        /// list is stored but never visited.
        /// </summary>
        public void SetParentEnabled(IParent parent, bool enabled)
        {
            mParentEnabled[parent] = enabled;
        }

        /// <summary>
        /// Empties every list but keeps the keys. It raises a history update for each parent and
        /// channel, so listeners see empty histories.
        /// </summary>
        public void ResetSignalHistory()
        {
            foreach (var p in mMeasureHistory.Keys)
            {
                var dict = mMeasureHistory[p];
                foreach (var c in dict.Keys)
                {
                    dict[c].Clear();
                    RaiseSignalHistoryUpdated(c, p);
                }
            }
        }

        /// <summary>
        /// Returns the live list, including the reordering done when the loop starts.
        /// </summary>
        public List<IParent> GetParents()
        {
            return mParents;
        }

        /// <summary>
        /// Returns the live per-channel history. An unknown parent gets a fresh empty dictionary
        /// that is not stored.
        /// </summary>
        public Dictionary<Channel, List<SignalNoisePair>> GetSignalHistory(IParent parent)
        {
            if (mMeasureHistory.ContainsKey(parent))
                return mMeasureHistory[parent];

            return new Dictionary<Channel, List<SignalNoisePair>>();
        }

        /// <summary>
        /// Averages the non-null entries of each channel and rounds with Math.Round's default
        /// to-even rule; for example, signals 30 and 33 average 31.5 and give 32. A channel whose
        /// entries are all null, or whose list is empty after a reset, yields zeros.
        /// </summary>
        public Dictionary<Channel, SignalNoisePair> GetAverageSignals(IParent parent)
        {
            var results = new Dictionary<Channel, SignalNoisePair>();

            var dict = GetSignalHistory(parent);

            foreach (var c in dict.Keys)
            {
                var history = dict[c];

                double sumNoise = 0, sumSignal = 0, count = 0;
                foreach (var val in history)
                {
                    if (val != null)
                    {
                        sumNoise += val.Noise;
                        sumSignal += val.Signal;
                        count++;
                    }
                }

                results.Add(c, new SignalNoisePair()
                {
                    Noise = (SignalStrength)Math.Round(count > 0 ? sumNoise / count : 0),
                    Signal = (SignalStrength)Math.Round(count > 0 ? sumSignal / count : 0),
                }
                );
            }

            return results;
        }

        /// <summary>
        /// Read by CheckAbortConditions. While it is true, the loop waits between steps until it is
        /// cleared or an abort is requested.
        /// </summary>
        public bool Paused { get; set; }

        /// <summary>
        /// Setting true is ignored unless the target is reachable, and an unreachable target forces
        /// false. MeasureSignal reads the value on each call, so a change applies from the next
        /// measurement.
        /// </summary>
        public bool Reverse
        {
            get { return mReverse; }
            set
            {
                if (mTarget.Reachable)
                    mReverse = value;
                else
                    mReverse = false;
            }
        }

        /// <summary>
        /// Parameterless delegate handed to the progress receiver's Invoke for store updates.
        /// </summary>
        public delegate void MethodInvoker();

        public delegate void ParentStateChangedHandler(IParent parent, ParentState state);
        public event ParentStateChangedHandler OnParentStateChanged;
        /// <summary>
        /// Raised synchronously on whichever thread changes the state: the constructing thread for
        /// the initial Idle, and otherwise the thread running Start.
        /// </summary>
        private void RaiseParentStateChanged(IParent parent, ParentState newState)
        {
            if (OnParentStateChanged != null) OnParentStateChanged(parent, newState);
        }

        public delegate void SignalHistoryUpdatedHandler(Channel channel, IParent parent);
        public event SignalHistoryUpdatedHandler OnSignalHistoryUpdated;
        private void RaiseSignalHistoryUpdated(Channel channel, IParent parent)
        {
            // Raised synchronously after each history append, and once per channel on reset, on
            // the calling thread.
            if (OnSignalHistoryUpdated != null) OnSignalHistoryUpdated(channel, parent);
        }
    }
}
