/*
 * Drives state changes of radio network components through the device's communication manager and
 * reports each step to an IProgressReceiver. ShutdownCompleteNetwork broadcasts a state call and
 * then sends a broadcast analyzer call from each reachable repeater (deepest first) and from the
 * central component. It can then send a RepeaterDecommissioning call to each of them, which needs
 * acknowledgements from two different destinations. ResumeCompleteNetwork goes the other way: the
 * central component first, then repeaters shallowest first, then two rounds of analyzer calls.
 * ChangeState sends one analyzer call to a single target, trying channel after channel until one
 * is acknowledged. Each method ends with ProgressFinished(true) on success or
 * ProgressFinished(false) on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraTro.Utilities.Shared;

using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.RadioNetwork;
using AnalyzerCall = TELVENIA.Device.Connection.Commands.AnalyzerCall;
using AnalyzerCallAck = TELVENIA.Device.Connection.Commands.AnalyzerCallAck;

namespace TELVENIA.Device
{
    /// <summary>
    /// Holds no fields, because every method gets the device and the progress receiver as
    /// arguments. One instance can therefore serve any number of calls.
    /// </summary>
    public sealed class ChangeStateAction
    {
        /// <summary>
        /// An enumeration that is meant to be disjunctive with
        /// <see cref="TELVENIA.Device.ComponentState"/>.
        /// </summary>
        public enum ComponentState : byte
        {
            /// <summary>
            /// This component is listening but did not communicate with a
            /// network.
            /// </summary>
            Decommissioned = 0x01,

            /// <summary>
            /// This component knows its network but is not active within it.
            /// </summary>
            Ready = 0x02,

            /// <summary>
            /// This is a temporary state the component is in when one of the
            /// operations StartOperation, StartTestOperation or
            /// PerformStateTestStation is in progress.
            /// </summary>
            StartingOperation = 0x08,

            /// <summary>
            /// This component is active within a network.
            /// </summary>
            Running = 0x10,
        }

        /// <summary>
        /// Each send is tried up to four times by the loops below. After the fourth failure the
        /// method shows an error, finishes progress with false and returns, and any participants
        /// after that one are not contacted.
        /// </summary>
        public void ShutdownCompleteNetwork( IProgressReceiver pr, Base device, Types.Channel channel, bool includeParents=true)
        {
            // This one communication manager carries every send and every receive queue in the
            // method.
            var cm = device.CommunicationManager;


            // This handler is passed to every Send in this method. The local loops count their own
            // attempts on top of whatever it does.
            RetryHandlerLimited repeatStateCallLimited = new RetryHandlerLimited(2, 2500);
            RetryHandlerNever noRetryCall = new RetryHandlerNever();

            // The order of this list sets the order in which both later loops handle the
            // participants.
            List<IParent> participants = new List<IParent>();

            // MaxCascades ist die Maximale Kaskadentiefe des Netzwerks
            uint maxCascades = device.Parameters.GetParameter<Parameter.StartingOperation.MaxCascades>().CastedValue;

            // The uint counter stops at 1 and tests level - 1, so repeaters of levels
            // maxCascades-1 down to 0 are added deepest first. For maxCascades 3 that is levels 2,
            // 1, 0. If maxCascades is 0, no repeater is added and only the central component is
            // handled.
            for (uint level = maxCascades; level > 0; level--)
            {
                foreach (var rep in device.Components.Repeaters)
                {
                    // Unreachable repeaters and repeaters at or above maxCascades never become
                    // participants.
                    if (rep.Reachable && rep.Level == level - 1) participants.Add(rep);
                }
            }

            // The central component is added last, so it is handled only after every repeater.
            participants.Add(device.CentralComponent);
            // Example: two repeaters give 3 participants, so numSteps is 2 + 7 = 9 with
            // includeParents and 2 + 3 = 5 without. The loops below advance pos by 2, then 3, then
            // 3 more when includeParents is set.
            int numSteps = 2 + ((includeParents) ? (2 * participants.Count + 1) : participants.Count);
            int pos = 0;
     
            pr.ProgressInit(0, numSteps);

            // The Running status is sent only when the device state lacks the Running bit, before
            // any component call goes out.
            if ((ushort) (device.State & OperationalStatusValue.Running) == 0)
            {
                cm.Send(new OperationalStatus(OperationalStatusValue.Running), 30000);
            }

            // call all participants to running operational state (twice)
            pr.ProgressMessageLogged(Strings.ChangeStateCallAllParticipants);

            int stratpos = 0;
            int numRetries = 0;
            // The broadcast must succeed twice. numRetries is shared by both rounds, so more than
            // three failures in total abort the method. After a failure, continue repeats the same
            // round without advancing stratpos or progress.
            while (stratpos < 2)
            {
                // Builds a broadcast SetComponentState call with state 1.
                SensorCall sc1 = SensorCall.SetComponentState(Types.LogId.Broadcast, 1);
                try
                {
                    cm.Send(sc1, 15000, repeatStateCallLimited);
                }
                catch
                {
                    numRetries++;
                    if (numRetries > 3)
                    {
                        pr.ShowError(Strings.ChangeStateTimeoutCallAllParticipants);
                        pr.ProgressFinished(false);
                        return;
                    }
                    continue;
                }
                // Waits 15 s after each successful broadcast before the next round or the next
                // step.
                System.Threading.Thread.Sleep(15000);

 
                pr.ProgressChanged(++pos);

                ++stratpos;
 
            }


            // Each participant sends a broadcast analyzer call with state info 1 on the given
            // channel. Success only needs the SensorCallAck to arrive, and its content is not
            // checked.
            foreach (IParent p in participants)
            {
                pr.ProgressMessageLogged(string.Format(Strings.ChangeStateCallParticipantFromFormat,
                                                           p.FullName));




                AnalyzerCall ac1 = new AnalyzerCall(p.Id,
                                                   Types.LogId.Broadcast,
                                                   AnalyzerCall.Flags.DestinationTypeBroadcast |
                                                   AnalyzerCall.Flags.DestinationSourceGpi |
                                                   AnalyzerCall.Flags.AnalyseRfData,
                                                   channel,
                                                   1,
                                                   AnalyzerCall.CallType.SourceSensor | AnalyzerCall.CallType.RdfSensor
                    );

                // The counter restarts for each participant, so each one gets up to four attempts
                // of its own.
                numRetries = 0;
                //// send an analyzer call and expect an Ack. If the Ack has been received, finish.
                while (true)
                {
                    try
                    {
                        // Any exception from SendAndReceive, such as a timeout, counts as a failed
                        // attempt.
                        cm.SendAndReceive<SensorCallAck>(ac1, 15000, repeatStateCallLimited);

                        break;
                    }
                    catch
                    {
                        
                        numRetries++;
                        if (numRetries > 3)
                        {
                            pr.ShowError(string.Format(Strings.ChangeStateTimeoutCallFromFormat,
                                                       p.FullName));
                            pr.ProgressFinished(false);
                            return;
                        }
                    }
                }

                pr.ProgressChanged(++pos);

            }
            
            // Participants are decommissioned in the same deepest-first order, with the central
            // component last.
            if (includeParents)
            {
                // call all parent cascades to decommissioned state
                foreach (IParent p in participants)
                {
                    pr.ProgressMessageLogged(string.Format(Strings.ChangeStateCallParentFormat,
                                                           p.FullName));

                    numRetries = 0;
                    while (true)
                    {
                        try
                        {
                            // init sensorcall 
                            SensorCall sc1 = SensorCall.RepeaterDecommissioning(p.Id, true);

                            // The receive queue is created before the call is sent, and a new one
                            // is made on every attempt. It takes only HfDataPackage frames.
                            ReceiveQueueHandler r1 = new ReceiveQueueHandler(cm,
                                                                             new List<Type> {typeof (HfDataPackage)});
                            cm.Send(sc1, 15000, repeatStateCallLimited);
                            // ack1 and ack2 hold the DestinationIds of the first two distinct
                            // acknowledgements, and -1 means none yet. Example: acks from
                            // destinations 5, 5, 9 set ack1 = 5, ignore the second 5 and set ack2
                            // = 9. If 15 s pass with no frame, a TimeoutException is thrown, which
                            // the catch counts as a failed attempt.
                            int ack1 = -1;
                            int ack2 = -1;
                            while (ack1 < 0 || ack2 < 0)
                            {
                                if (!r1.ReceivedEvent.WaitOne(15000))
                                {
                                    throw new TimeoutException();
                                }

                                List<Frame> recFrames = r1.DequeueAll();
                                foreach (Frame frame in recFrames)
                                {
                                    // The cast relies on the queue holding only HfDataPackage
                                    // frames, as its type list asks.
                                    var tmp = (HfDataPackage) frame;
                                    // Only positive transceiver acknowledgements for this
                                    // participant count. Frames for other targets and negative
                                    // acks are dropped.
                                    if (tmp.FieldCommandType == HfDataPackage.CommandType.HfTransceiverAck &&
                                        tmp.FieldTarget == p.Id && tmp.FieldStatus)
                                    {
                                        int destId = tmp.DestinationId;

                                        if (ack1 < 0)
                                        {
                                            ack1 = destId;
                                        }
                                        else if (ack1 != destId)
                                        {
                                            ack2 = destId;
                                            // This break only leaves the foreach. The while
                                            // condition then ends the wait because both ids are
                                            // set.
                                            break;
                                        }
                                    }
                                }
                            }

                            break;
                        }
                        catch
                        {
                            // When the decommission call fails, the outer loop sends it again with
                            // true until four attempts are used up.
                            numRetries++;
                            if (numRetries > 3)
                            {
                                pr.ShowError(string.Format(Strings.ChangeStateTimeoutCallParentFormat,
                                                           p.FullName));
                                pr.ProgressFinished(false);
                                return;
                            }
                            // For a repeater, not the central component, each failed attempt is
                            // followed by a RepeaterDecommissioning call with false. That call has
                            // its own counter of up to four attempts, and running out of them
                            // aborts the method.
                            if (p != device.CentralComponent)
                            {
                                // init sensorcall 
                                SensorCall sc1 = SensorCall.RepeaterDecommissioning(p.Id, false);

                                int resetNumRetries = 0;
                                while (true)
                                {
                                    try
                                    {
                                        ReceiveQueueHandler r1 = new ReceiveQueueHandler(cm,
                                                                                         new List<Type>
                                                                                             {typeof (HfDataPackage)});
                                        cm.Send(sc1, 15000, repeatStateCallLimited);
                                        int ack1 = -1;
                                        int ack2 = -1;
                                        while (ack1 < 0 || ack2 < 0)
                                        {
                                            if (!r1.ReceivedEvent.WaitOne(15000))
                                            {
                                                throw new TimeoutException();
                                            }

                                            List<Frame> recFrames = r1.DequeueAll();
                                            foreach (Frame frame in recFrames)
                                            {
                                                var tmp = (HfDataPackage) frame;
                                                // Unlike the true call, this wait does not check
                                                // FieldStatus, so negative acknowledgements from two
                                                // destinations also end it.
                                                if (tmp.FieldCommandType ==
                                                    HfDataPackage.CommandType.HfTransceiverAck &&
                                                    tmp.FieldTarget == p.Id)
                                                {
                                                    int destId = tmp.DestinationId;

                                                    if (ack1 < 0)
                                                    {
                                                        ack1 = destId;
                                                    }
                                                    else if (ack1 != destId)
                                                    {
                                                        ack2 = destId;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        break;
                                    }
                                    catch
                                    {
                                        resetNumRetries++;
                                        if (resetNumRetries > 3)
                                        {
                                            pr.ShowError(string.Format(Strings.ChangeStateTimeoutCallParentFormat,
                                                                       p.FullName));
                                            pr.ProgressFinished(false);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // One progress step per participant, reached only after the two distinct
                    // acknowledgements for that participant have arrived.
                    pr.ProgressChanged(++pos);
                }

                // The Ready status is sent only after all participants are done, and only on the
                // includeParents path.
                device.CommunicationManager.Send(new OperationalStatus(OperationalStatusValue.Ready), 30000);

            }

            // Without includeParents, the method ends here after the analyzer calls and sends no
            // final status.
            pr.ProgressFinished(true);
            
        }

        /// <summary>
        /// The step count is 1 + 2·(R + P), where P = R + 1. Example: R = 2 gives P = 3 and 11
        /// steps. These are made up of 1 for the central component, 2 for each repeater (first ack
        /// and completion) and 2·3 for the two analyzer rounds. Failures abort with ShowError and
        /// ProgressFinished(false).
        /// </summary>
        public void ResumeCompleteNetwork(IProgressReceiver pr, Base device, Types.Channel channel)
        {
            var cm = device.CommunicationManager;


            RetryHandlerLimited repeatStateCallLimited = new RetryHandlerLimited(2, 2500);
            RetryHandlerNever noRetryCall = new RetryHandlerNever();

            // call all repeaters

            List<IParent> repeaters = new List<IParent>();

            // Repeaters at or above this level are left out of the resume.
            uint maxCascades =
                device.Parameters.GetParameter<Parameter.StartingOperation.MaxCascades>().
                    CastedValue;

            // Collects repeaters shallowest first, from level 0 up to level maxCascades-1.
            for (int level = 0; level < maxCascades; level++)
            {
                foreach (var rep in device.Components.Repeaters)
                {
                    if (rep.Reachable && rep.Level == level) repeaters.Add(rep);
                }
            }


            // Participants are the central component followed by the repeaters in shallowest-first
            // order. This is the order used by the two analyzer rounds at the end.
            List<IParent> participants = new List<IParent>();
            participants.Add(device.CentralComponent);
            participants.AddRange(repeaters);
            
            
            int numSteps = 1+2 * (repeaters.Count + participants.Count);
            int pos = 0;

            pr.ProgressInit(0, numSteps);

            // As in shutdown, the Running status is sent first only when the device state lacks
            // the Running bit.
            if ((ushort)(device.State & OperationalStatusValue.Running) == 0)
            {
                cm.Send(new OperationalStatus(OperationalStatusValue.Running), 30000);
            }


            var central = device.CentralComponent;
            pr.ProgressMessageLogged(Strings.ChangeStateCallCentral);
            // The central component comes first, with a RepeaterDecommissioning call passing
            // false.
            SensorCall sc1 = SensorCall.RepeaterDecommissioning(central.Id, false);

            // Up to four attempts. Each attempt needs positive acknowledgements from two distinct
            // destinations within 15 s of each other.
            int numRetries = 0;
            while (true)
            {
                try
                {
                    ReceiveQueueHandler r1 = new ReceiveQueueHandler(cm, new List<Type> { typeof(HfDataPackage) });
                    cm.Send(sc1, 15000, repeatStateCallLimited);
                    int ack1 = -1;
                    int ack2 = -1;
                    while (ack1 < 0 || ack2 < 0)
                    {
                        if (!r1.ReceivedEvent.WaitOne(15000))
                        {
                            throw new TimeoutException();
                        }

                        List<Frame> recFrames = r1.DequeueAll();
                        foreach (Frame frame in recFrames)
                        {
                            var tmp = (HfDataPackage)frame;
                            if (tmp.FieldCommandType == HfDataPackage.CommandType.HfTransceiverAck && tmp.FieldTarget == central.Id && tmp.FieldStatus)
                            {
                                int destId = tmp.DestinationId;

                                if (ack1 < 0)
                                {
                                    ack1 = destId;
                                }
                                else if (ack1 != destId)
                                {
                                    ack2 = destId;
                                    break;
                                }
                            }
                        }
                    }

                    break;
                }
                catch
                {
                    numRetries++;
                    if (numRetries > 3)
                    {
                        pr.ShowError(string.Format(Strings.ChangeStateTimeoutCallParentFormat,
                                                   central.FullName));
                        pr.ProgressFinished(false);
                        return;
                    }
                }
            }

            // Waits 5 s after the central component before any repeater is called.
            System.Threading.Thread.Sleep(5000);
            pr.ProgressChanged(++pos);

            // Starting at 0, there is no pause before the first level-0 repeater. There is a 5 s
            // pause at each level change: levels 0, 0, 1 pause once, before the third repeater.
            int previousRepLevel = 0;
            // call all parent cascades 
            foreach (IParent rep in repeaters)
            {
                if (previousRepLevel != rep.Level)
                    System.Threading.Thread.Sleep(5000);

                previousRepLevel = rep.Level;

                
                pr.ProgressMessageLogged(string.Format(Strings.ChangeStateCallParentFormat,
                                                       rep.FullName));

                // Each repeater gets a RepeaterDecommissioning call with false.
                SensorCall sc2 = SensorCall.RepeaterDecommissioning(rep.Id, false);

                numRetries = 0;
                // shouldWait survives retries for this repeater. The first positive ack ever
                // received for it causes a 2 s sleep, a progress step and one resend of the same
                // call. Only the replies to later sends are collected as ack1 and ack2.
                bool shouldWait = true;
                while (true)
                {
                    try
                    {
                        ReceiveQueueHandler r1 = new ReceiveQueueHandler(cm,
                                                                         new List<Type> {typeof (HfDataPackage)});
                        cm.Send(sc2, 15000, repeatStateCallLimited);
                        int ack1 = -1;
                        int ack2 = -1;
                        bool resend = false;
                        while (ack1 < 0 || ack2 < 0)
                        {
                            if (!r1.ReceivedEvent.WaitOne(15000))
                            {
                                throw new TimeoutException();
                            }

                            List<Frame> recFrames = r1.DequeueAll();
                            foreach (Frame frame in recFrames)
                            {
                                var tmp = (HfDataPackage) frame;
                                if (tmp.FieldCommandType == HfDataPackage.CommandType.HfTransceiverAck &&
                                    tmp.FieldTarget == rep.Id && tmp.FieldStatus)
                                {
                                    // The acknowledgement that triggers the resend is not recorded
                                    // as ack1.
                                    if (shouldWait)
                                    {
                                        shouldWait = false;
                                        System.Threading.Thread.Sleep(2000);
                                        pr.ProgressChanged(++pos);
                                        resend = true;
                                        break;
                                        
                                    }

                                
                                    int destId = tmp.DestinationId;

                                    if (ack1 < 0)
                                    {
                                        ack1 = destId;
                                    }
                                    else if (ack1 != destId)
                                    {
                                        ack2 = destId;
                                        break;
                                    }

                                }
                            }

                            if (resend) break;
                        }

                        // A resend starts the outer loop again with a new queue and a new send,
                        // and it does not use up one of the four attempts.
                        if (resend) continue;

                        break;
                    }
                    catch
                    {
                        numRetries++;
                        if (numRetries > 3)
                        {
                            pr.ShowError(string.Format(Strings.ChangeStateTimeoutCallParentFormatResume,
                                                       rep.FullName));
                            pr.ProgressFinished(false);
                            return;
                        }
                    }
                }

                // This is the second progress step for the repeater. The first one happens at the
                // resend.
                pr.ProgressChanged(++pos);
            }

            // A 5 s pause comes before the analyzer rounds, but only when at least one repeater
            // was called.
            if (repeaters.Count > 0) System.Threading.Thread.Sleep(5000);

            // Every participant sends a broadcast analyzer call twice, this time with state info
            // 2. Each call has its own four attempts.
            for (int i = 0; i < 2; i++)
            {

                foreach (IParent p in participants)
                {
                    pr.ProgressMessageLogged(string.Format(Strings.ChangeStateCallParticipantFromFormat,
                                                           p.FullName));

                    AnalyzerCall ac1 = new AnalyzerCall(p.Id,
                                                        Types.LogId.Broadcast,
                                                        AnalyzerCall.Flags.DestinationTypeBroadcast |
                                                        AnalyzerCall.Flags.DestinationSourceGpi |
                                                        AnalyzerCall.Flags.AnalyseRfData,
                                                        channel,
                                                        2,
                                                        AnalyzerCall.CallType.SourceSensor |
                                                        AnalyzerCall.CallType.RdfSensor
                        );

                    numRetries = 0;
                    //// send an analyzer call and expect an Ack. If the Ack has been received, finish.
                    while (true)
                    {
                        try
                        {
                            cm.SendAndReceive<SensorCallAck>(ac1, 15000, repeatStateCallLimited);

                            break;
                        }
                        catch
                        {
                            numRetries++;
                            if (numRetries > 3)
                            {
                                pr.ShowError(string.Format(Strings.ChangeStateTimeoutCallFromFormat,
                                                           p.FullName));
                                pr.ProgressFinished(false);
                                return;
                            }
                        }
                    }

                    pr.ProgressChanged(++pos);
                }
            }

            // The Running status is sent once the rounds are done, even if the device already had
            // it set at the start.
            device.CommunicationManager.Send(new OperationalStatus(OperationalStatusValue.Running), 30000);
            pr.ProgressFinished(true);
        }
        /// <summary>
        /// The call goes from sender to target, with newState cast to its byte value as state info.
        /// It is tried on each channel in GetChannels order, two attempts per channel, and the
        /// first ack with FieldStatus true ends it with success. A null ack, a negative ack or an
        /// exception just moves to the next attempt. Failure is reported only through
        /// ProgressFinished(false), with no ShowError.
        /// </summary>
        public void ChangeState(IProgressReceiver pr, Base device,
                                Component target, IParent sender,
                                ComponentState newState,
                                bool assumeDecommissioned
            )
        {
            var cm = device.CommunicationManager;

            // assumeDecommissioned decides whether the register channel is tried first or last.
            List<Types.Channel> channels =
                GetChannels(device.Parameters.GetParameter<ChannelGroup>(), assumeDecommissioned);


            byte stateInfo = (byte) newState;
            // There are two steps per channel. Progress advances before each attempt, so it
            // reaches channels.Count*2 only when every attempt fails.
            pr.ProgressInit(0, channels.Count*2);
            pr.ProgressChanged(0);

            

            foreach (Types.Channel channel in channels)
            {
                AnalyzerCall analyzerCall = new AnalyzerCall(sender.Id,
                                                             target.Id,
                                                             AnalyzerCall.Flags.DestinationTypeStation |
                                                             AnalyzerCall.Flags.DestinationSourceGpi |
                                                             AnalyzerCall.Flags.AnalyseRfData,
                                                             channel,
                                                             stateInfo,
                                                             AnalyzerCall.CallType.SourceSensor |
                                                             AnalyzerCall.CallType.RdfSensor);


                for (int i = 0; i < 2; i++)
                {
                    try
                    {
                        pr.ProgressChanged(pr.CurrentProgress + 1);
                        // The second attempt on a channel adds " 1 Retry" to the logged line.
                        pr.ProgressMessageLogged(GetInfoText(target.Id, target.Name) + " via " + sender.FullName + " to " + newState + " (Channel: " + channel + ")" + (i == 0 ? "" : (" " + i + " Retry")));
                        SensorCallAck ack = cm.SendAndReceive<SensorCallAck>(analyzerCall, 15000, new RetryHandlerNever());
                        if (ack != null)
                        {
                            if (ack.FieldStatus)
                            {
                                pr.ProgressFinished(true);
                                return;
                            }
                        }

                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }

            pr.ProgressFinished(false);
        }

        /// <summary>
        /// Example: with channels A, B and register channel R, true gives R, A, B and false gives
        /// A, B, R. No duplicates are removed.
        /// </summary>
        private List<Types.Channel> GetChannels(ChannelGroup currentChannelGroup, bool assumeDecomissioned)
        {
            List<Types.Channel> res = new List<Types.Channel>();
            if (assumeDecomissioned)
            {
                res.Add(currentChannelGroup.RegisterChannel);
                res.AddRange(currentChannelGroup.Channels);
            }
            else
            {
                res.AddRange(currentChannelGroup.Channels);
                res.Add(currentChannelGroup.RegisterChannel);
            }
            return res;
        }



        /// <summary>
        /// Formats the component id and name into the text that starts each ChangeState log line.
        /// </summary>
        public String GetInfoText(Types.LogId currentComponentId, string currentComponentName)
        {
            
            
            return String.Format("Changing state for ID {0} ('{1}')",
                                 currentComponentId.ToString(),
                                 currentComponentName);
        }

        /// <summary>
        /// Enum.GetValues orders the values numerically: Decommissioned, Ready, StartingOperation,
        /// Running.
        /// </summary>
        public static List<ComponentState> GetValidStates()
        {
            return Enum.GetValues(typeof(ComponentState)).Cast<ComponentState>().ToList();
        }
    }
}
