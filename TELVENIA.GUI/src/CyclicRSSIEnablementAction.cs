/*
 * Switches cyclic RSSI measurement on or off on the device's repeaters, then waits for HF
 * acknowledgement frames to confirm the change. Each operation builds a ReceiveQueueHandler that
 * only queues HfDataPackage frames and clears it. It sends the command with up to three tries,
 * then polls the handler's event until a deadline, recording acks per sender in AckMetadata.
 * Enabling first broadcasts, then sends an addressed command to each parent still lacking two
 * acks. Progress goes to an IProgressReceiver, either a ProgressForm dialog or a
 * SimpleProgressReceiver that turns updates into text for a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using System.Windows.Forms;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using QuaraTro.Controls;
using QuaraTro.Product;

namespace TELVENIA.GUI
{
    public class CyclicRSSIEnablementAction
    {
        /// <summary>
        /// Ack state for one sender: the first ack's DestinationId is remembered, and a later ack
        /// counts as the second only when its DestinationId differs, so a repeated copy of the
        /// first ack never completes the pair.
        /// </summary>
        private class AckMetadata
        {
            /// <summary>
            /// -1 means no ack recorded yet; the ack loops test for a negative value to decide
            /// whether an incoming ack is the first or a candidate second.
            /// </summary>
            public int FirstAckSource;
            public bool FirstAckReceived;
            public bool SecondAckReceived;

            public AckMetadata()
            {
                FirstAckSource = -1;
                FirstAckReceived = false;
                SecondAckReceived = false;
            }

            public bool HasBothAcks()
            {
                return FirstAckReceived && SecondAckReceived;
            }
        }


        /// <summary>
        /// Progress scale: step 1 is the broadcast send, and each parent adds one step per ack
        /// recorded, so the maximum is 1 + 2 × parents.
        /// </summary>
        public static bool EnableCyclicRSSIMeasurements(IProgressReceiver a_pr)
        {
            var device = Program.DataManager.Device;
            var comm = device.CommunicationManager;
            var receiveHandler = new ReceiveQueueHandler(comm, new List<Type>() { typeof(HfDataPackage) });
            var broadcastAckTimeout = TimeSpan.FromSeconds(60);
            var singleAckTimeout = TimeSpan.FromSeconds(30);
            var parents = device.Components.AssignedParents.ToList();
            // For example, 3 assigned parents give 1 + 3 × 2 = 7, and progress reaching 7 means
            // every parent has both acks.
            var maxCommStepCount = 1 + parents.Count * 2;
            
            a_pr.ProgressInit(0, maxCommStepCount);
            a_pr.ProgressMessageLogged(Strings.CyclicRSSIEnablement_Enable);
            // Clearing before sending drops frames queued earlier, so acks left over from a
            // previous command are not counted for this one.
            receiveHandler.Clear();

            var broadcastCmd = SensorCall.SetRepeaterCyclicMeasurement(true);
            // If all three send attempts fail, no ack phase runs and the operation ends as a total
            // failure.
            if (!Small.RetryThrower(3, () => comm.Send(broadcastCmd)))
            {
                a_pr.ShowError(Strings.CyclicRSSIEnablement_EnableFailAll);
                a_pr.ProgressFinished(false);
                return false;
            }

            a_pr.ProgressChanged(1);
            // Only parents in this dictionary are tracked; acks from any other sender are ignored,
            // and a parent with no entry can never block success.
            var receivedAcks = new Dictionary<uint, AckMetadata>();
            foreach (var parent in parents)
                receivedAcks[parent.Id] = new AckMetadata();

            { // Broadcast ACKs
                // The deadline is measured from this start time, and timeLeft is recomputed on
                // each pass, so frequent wake-ups from unrelated frames do not extend the
                // 60-second window.
                var sw = DateTime.Now;
                while(true)
                {
                    var timeLeft = broadcastAckTimeout - (DateTime.Now - sw);
                    if (timeLeft.TotalMilliseconds <= 0)
                        break;

                    // When the wait times out, the loop goes back to the top, where the
                    // non-positive timeLeft ends it.
                    if (receiveHandler.ReceivedEvent.WaitOne(timeLeft))
                    {
                        var frames = receiveHandler.DequeueAll();
                        foreach (HfDataPackage frame in frames)
                        {
                            // Only successful HfTransceiverAck frames for the PeriodicRSSI action
                            // are considered; negative or unrelated frames are skipped.
                            if (frame.FieldCommandType != HfDataPackage.CommandType.HfTransceiverAck || frame.FieldAction != SensorCall.Action.PeriodicRSSI || !frame.FieldStatus)
                                continue;

                            // The source is narrowed to a byte and widened to uint so it can be
                            // matched against the parent Id keys.
                            uint senderLogId = (byte)frame.FieldSource;
                            if (!receivedAcks.ContainsKey(senderLogId))
                                continue;

                            var ackData = receivedAcks[senderLogId];
                            if (ackData.FirstAckSource < 0)
                            {
                                ackData.FirstAckSource = frame.DestinationId;
                                ackData.FirstAckReceived = true;
                            }
                            else
                            {
                                if (ackData.FirstAckSource != frame.DestinationId)
                                    ackData.SecondAckReceived = true;
                            }
                        }

                        EnableCyclicRSSIMeasurements_UpdateProgress(a_pr, receivedAcks);
                        // Progress equals the maximum only when every parent has both acks, so
                        // this ends the broadcast wait early.
                        if (a_pr.CurrentProgress == maxCommStepCount)
                            break;
                    }
                }

                { // Individual fallback
                    // Any parent missing one or both acks after the broadcast window is retried
                    // with a command addressed to it alone.
                    var parentsThatNeedFallback = parents.Where(p => !receivedAcks[p.Id].HasBothAcks()).ToList();
                    foreach (var parent in parentsThatNeedFallback)
                    {
                        a_pr.ProgressMessageLogged(string.Format(Strings.CyclicRSSIEnablement_EnableFormat, parent.DisplayId));
                        // Clearing here keeps late broadcast-phase frames from being counted
                        // toward this parent's fresh ack pair.
                        receiveHandler.Clear();

                        var singleCmd = SensorCall.SetRepeaterCyclicMeasurement((LogId)parent.Id, true);
                        // A failed send skips this parent without resetting its state, so the
                        // final check reports it unless the broadcast already gave it both acks.
                        if (!Small.RetryThrower(3, () => comm.Send(singleCmd)))
                            continue;

                        // The parent's flags are reset so that it needs a new pair of acks.
                        // Because progress is recounted from all flags, the displayed value can
                        // drop here.
                        var ackData = receivedAcks[parent.Id];
                        ackData.FirstAckSource = -1;
                        ackData.FirstAckReceived = false;
                        ackData.SecondAckReceived = false;

                        sw = DateTime.Now;
                        while (true)
                        {
                            var timeLeft = singleAckTimeout - (DateTime.Now - sw);
                            if (timeLeft.TotalMilliseconds <= 0)
                                break;

                            if (receiveHandler.ReceivedEvent.WaitOne(singleAckTimeout))
                            {
                                var frames = receiveHandler.DequeueAll();
                                foreach (HfDataPackage frame in frames)
                                {
                                    // Unlike the broadcast phase, the sender is matched directly
                                    // against this parent's LogId, so acks from other repeaters
                                    // are ignored.
                                    if (frame.FieldCommandType != HfDataPackage.CommandType.HfTransceiverAck || frame.FieldAction != SensorCall.Action.PeriodicRSSI
                                        || frame.FieldSource != (LogId)parent.Id || !frame.FieldStatus)
                                        continue;

                                    if (ackData.FirstAckSource < 0)
                                    {
                                        ackData.FirstAckSource = frame.DestinationId;
                                        ackData.FirstAckReceived = true;
                                    }
                                    else
                                    {
                                        if (ackData.FirstAckSource != frame.DestinationId)
                                            ackData.SecondAckReceived = true;
                                    }
                                }

                                EnableCyclicRSSIMeasurements_UpdateProgress(a_pr, receivedAcks);
                                // Once both acks arrive, the wait for this parent ends; otherwise
                                // it continues until its own deadline.
                                if (ackData.HasBothAcks())
                                    break;
                            }
                        }
                    }
                }

                { // Finish
                    // Success requires both acks from every tracked parent, whether they came from
                    // the broadcast or the fallback. With no assigned parents, All returns true.
                    var success = receivedAcks.Values.All(am => am.HasBothAcks());
                    if (!success)
                    {
                        var unsuccessfulRequests = receivedAcks.Where(ra => !ra.Value.HasBothAcks());
                        // The error lists every parent still missing an ack, formatted through its
                        // LogId.
                        var missingDevicesStr = string.Join(", ", unsuccessfulRequests.Select(ma => ((LogId)ma.Key).ToString()));
                        a_pr.ShowError(string.Format(Strings.CyclicRSSIEnablement_EnableFailFormat, missingDevicesStr));
                    }
                    a_pr.ProgressFinished(success);
                    return success;
                }
            }
        }

        /// <summary>
        /// Runs the operation inside a modal ProgressForm. The result is captured by the lambda and
        /// stays false unless the lambda assigns it before the dialog returns.
        /// </summary>
        public static bool EnableCyclicRSSIMeasurements(IWin32Window a_owner)
        {
            var result = false;
            var pf = new ProgressForm(pr => result = EnableCyclicRSSIMeasurements(pr))
            {
                Icon = Global.Get().Icon
            };
            pf.ShowDialog(a_owner);

            return result;
        }

        public delegate void SimpleProgressChangeHandler(string a_message);
        /// <summary>
        /// A receiver for callers without a window. Every progress call is reduced to one text line
        /// passed to the handler, aborting is never requested, and invocations run on the calling
        /// thread.
        /// </summary>
        private class SimpleProgressReceiver : IProgressReceiver, IInvokeHandler
        {
            private SimpleProgressChangeHandler mProgressChangeHandler;
            private int mMin;
            private int mMax;
            private int mValue;
            private string mMessage;

            private void RaiseChange()
            {
                // For example, message "X", value 3 and max 7 produce "X (3/7)". The minimum is
                // stored but never shown.
                mProgressChangeHandler($"{mMessage} ({mValue}/{mMax})");
            }

            public SimpleProgressReceiver(SimpleProgressChangeHandler a_progressChangeHandler)
            {
                // A null handler is rejected here, so RaiseChange can call it without a check.
                if (a_progressChangeHandler == null)
                    throw new ArgumentNullException("a_progressChangeHandler");

                mProgressChangeHandler = a_progressChangeHandler;
            }

            public void ProgressInit(int min, int max)
            {
                mMin = min;
                mMax = max;
                // Starting at the minimum means the first message shows, for example, "(0/7)".
                mValue = min;
                RaiseChange();
            }

            /// <summary>
            /// The success flag is ignored; the last message and value are simply reported again.
            /// </summary>
            public void ProgressFinished(bool success)
            {
                RaiseChange();
            }

            public void ProgressFinished(bool success, Exception ex)
            {
                RaiseChange();
            }

            public void ProgressChanged(int value)
            {
                mValue = value;
                RaiseChange();
            }

            public void ProgressMessageLogged(string message)
            {
                mMessage = message;
                RaiseChange();
            }

            public void ShowError(string message)
            {
                // An error replaces the current message, so later progress updates keep showing
                // the error text until another message is logged.
                mMessage = message;
                RaiseChange();
            }

            public int CurrentProgress
            {
                get { return mValue; }
            }

            public bool AbortOperation
            {
                // Always false, so the operation never sees a cancel request through this
                // receiver.
                get { return false; }
            }

            public bool CanAbort
            {
                // The setter discards the value, since this receiver has nothing to enable.
                set { }
            }

            public bool InvokeRequired
            {
                get { return false; }
            }

            public object Invoke(Delegate method)
            {
                // The delegate runs synchronously on the current thread with no arguments.
                return method.DynamicInvoke(new object[0]);
            }

            public object Invoke(Delegate method, params object[] args)
            {
                return method.DynamicInvoke(args);
            }

            public IAsyncResult BeginInvoke(Delegate method)
            {
                // The call is wrapped in a MethodInvoker and started through the delegate's
                // asynchronous BeginInvoke, without a callback or state object.
                MethodInvoker invoker = () => method.DynamicInvoke(new object[0]);
                return invoker.BeginInvoke(null, null);
            }

            public IAsyncResult BeginInvoke(Delegate method, params object[] args)
            {
                MethodInvoker invoker = () => method.DynamicInvoke(args);
                return invoker.BeginInvoke(null, null);
            }
        }

        /// <summary>
        /// Entry point for callers without a window; the handler receives each progress line as
        /// text.
        /// </summary>
        public static bool EnableCyclicRSSIMeasurements(SimpleProgressChangeHandler a_progressChangeHandler)
        {
            var pr = new SimpleProgressReceiver(a_progressChangeHandler);
            return EnableCyclicRSSIMeasurements(pr);
        }

        /// <summary>
        /// Uses a fixed three-step scale: 1 once the broadcast is sent, 2 after one ack and 3 after
        /// both. Only acks from a central source are tracked, with a 15-second window.
        /// </summary>
        public static bool DisableCyclicRSSIMeasurements(IProgressReceiver a_pr)
        {
            var device = Program.DataManager.Device;
            var comm = device.CommunicationManager;
            var receiveHandler = new ReceiveQueueHandler(comm, new List<Type>() { typeof(HfDataPackage) });
            var ackTimeout = TimeSpan.FromSeconds(15);

            a_pr.ProgressInit(0, 3);
            a_pr.ProgressMessageLogged(Strings.CyclicRSSIEnablement_Disable);
            receiveHandler.Clear();
            
            { // Broadcast
                var cmd = SensorCall.SetRepeaterCyclicMeasurement(false);
                if (!Small.RetryThrower(3, () => comm.Send(cmd)))
                {
                    a_pr.ShowError(Strings.CyclicRSSIEnablement_DisableFail);
                    a_pr.ProgressFinished(false);
                    return false;
                }

                a_pr.ProgressChanged(1);
            } // Broadcast

            // A single tracker is used instead of one per parent, because only frames from central
            // sources are counted.
            var receivedAck = new AckMetadata();

            { // ACKs
                var sw = DateTime.Now;
                while (true)
                {
                    var timeLeft = ackTimeout - (DateTime.Now - sw);
                    if (timeLeft.TotalMilliseconds <= 0)
                        break;

                    if (receiveHandler.ReceivedEvent.WaitOne(timeLeft))
                    {
                        var frames = receiveHandler.DequeueAll();
                        foreach (HfDataPackage frame in frames)
                        {
                            // Frames from non-central sources are skipped even if they are
                            // successful PeriodicRSSI acks.
                            if (frame.FieldCommandType != HfDataPackage.CommandType.HfTransceiverAck || frame.FieldAction != SensorCall.Action.PeriodicRSSI
                                || !frame.FieldSource.IsCentral || !frame.FieldStatus)
                                continue;
                            
                            if (receivedAck.FirstAckSource < 0)
                            {
                                receivedAck.FirstAckSource = frame.DestinationId;
                                receivedAck.FirstAckReceived = true;
                            }
                            else
                            {
                                if (receivedAck.FirstAckSource != frame.DestinationId)
                                    receivedAck.SecondAckReceived = true;
                            }
                        }

                        if (receivedAck.HasBothAcks())
                        {
                            a_pr.ProgressChanged(3);
                            break;
                        }

                        // Step 2 is reported as soon as one ack has been seen, even if the pair is
                        // never completed.
                        if (receivedAck.FirstAckReceived || receivedAck.SecondAckReceived)
                            a_pr.ProgressChanged(2);
                    }
                }
            } // ACKs

            { // Finish
                // Fails unless two acks with different DestinationId values arrived within the
                // window.
                var success = receivedAck.HasBothAcks();
                if (!success)
                    a_pr.ShowError(Strings.CyclicRSSIEnablement_DisableFail);
                a_pr.ProgressFinished(success);
                return success;
            } // Finish
        }

        /// <summary>
        /// Dialog wrapper matching the enable variant; result stays false unless the operation's
        /// lambda assigns it.
        /// </summary>
        public static bool DisableCyclicRSSIMeasurements(IWin32Window a_owner)
        {
            var result = false;
            var pf = new ProgressForm(pr => result = DisableCyclicRSSIMeasurements(pr))
            {
                Icon = Global.Get().Icon
            };
            pf.ShowDialog(a_owner);

            return result;
        }

        /// <summary>
        /// Text-callback wrapper matching the enable variant.
        /// </summary>
        public static bool DisableCyclicRSSIMeasurements(SimpleProgressChangeHandler a_progressChangeHandler)
        {
            var pr = new SimpleProgressReceiver(a_progressChangeHandler);
            return DisableCyclicRSSIMeasurements(pr);
        }

        /// <summary>
        /// Recounts progress from scratch as 1 plus one step per set ack flag across all parents.
        /// For example, one parent with both acks and one with only the first gives 1 + 2 + 1 = 4.
        /// ProgressChanged is only called when this value differs from the current one.
        /// </summary>
        private static void EnableCyclicRSSIMeasurements_UpdateProgress(IProgressReceiver a_pr, Dictionary<uint, AckMetadata> a_received_acks)
        {
            int progress = 1;
            foreach (var ackMetadata in a_received_acks.Values)
            {
                if (ackMetadata.FirstAckReceived)
                    ++progress;
                if (ackMetadata.SecondAckReceived)
                    ++progress;
            }

            if (progress != a_pr.CurrentProgress)
                a_pr.ProgressChanged(progress);
        }
    }
}
