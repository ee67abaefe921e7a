/*
 * Pushes component settings to a device through a CommunicationManager and detaches a participant
 * from its parent chain. SetComponentData first resets alarm groups, and SRD4000 indication flags,
 * when a Norm code is set, then sends either with a reply evaluator plus IOM config frames (field
 * protocol minor version 1 or higher) or as a plain send. UnassignParticipantInParent clears the
 * participant's parent and pushes its data with retries. It then sends AnalyzerMove for each
 * former ancestor below the central parent, waiting each time for an end frame aimed at that
 * ancestor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using System.Threading;
using QuaraTro.Utilities;

namespace TELVENIA.Device.Connection
{
    public class CommunicationHelper
    {
        /// <summary>
        /// Set a component's data, using the method specified by comm-variant 0/1. Also alarm groups and certain SRD4000 parameters will be reset.
        /// </summary>
        public static void SetComponentData(CommunicationManager communicationManager, Component component)
        {
            // Starts at None so that a device without a Norm parameter, which raises
            // KeyNotFoundException below, skips the resets.
            Norm.NormCode normCode = Norm.NormCode.None;
            try { normCode = component.Device.Parameters.GetParameter<Norm>().CodeValue; }
            catch (KeyNotFoundException) { Console.WriteLine("Norm parameter does not exist."); }
            if (normCode != Norm.NormCode.None)
            {
                component.AlarmGroups       = AGroups.All;
                component.AlarmGroupsCentral= AGroups.All;
                if (component is SRD4000) //Desired default parameters for SRD4000
                {
                    SRD4000 c = (SRD4000)component;
                    c.AlarmIndicationEnabled        = SRD4000.DefaultAlarmIndicationEnabled;
                    c.LocalAlarmIndicationEnabled   = SRD4000.DefaultLocalAlarmIndicationEnabled;
                }
            }
            
            // The evaluator is built from component.Id, and IOModules get their extra config
            // frames only on this path.
            if (communicationManager.DiscoveryInformation.FieldProtocolVersionMinor >= 1)
            {
                communicationManager.SendAndReceiveEval(new Connection.Commands.SetComponentData(component), FrameEvaluators.MakeSetComponentDataSuccessEvaluator(component.Id), 250, 5000);
                if (component is IOModule)
                    SetIOMConfigData(communicationManager, (IOModule)component);
            }
            else
            {
                // Older protocol versions get no reply check and no IOM config frames.
                communicationManager.Send(new Connection.Commands.SetComponentData(component), 5000);
            }
        }

        public static void SetIOMConfigData(CommunicationManager communicationManager, IOModule iom)
        {
            // The general module-info frame goes out before the per-stack config frames.
            IOMConfigData ioMGeneralConfigData = new IOMConfigData(true, iom.Id, iom.AllModuleInfos);
            communicationManager.Send(ioMGeneralConfigData);
            if (iom.AllModuleConfigs != null)
            {
                foreach (IOMData confData in iom.AllModuleConfigs) {
                    // Each config is changed in place before it is sent, so a module without a
                    // parent goes out with FieldDisabled set.
                    confData.Ctrl.FieldDisabled = iom.Parent == null;
                    IOMConfigData ioMConfigData = new IOMConfigData(true, iom.Id, confData.StackIndex, confData);
                    communicationManager.Send(ioMConfigData);
                }
            }
        } 

        /// <summary>
        /// <para> removes a participant from its current parent, letting it go to the center without moving other participants 
        /// between central and the reduced parent</para>
        /// <para> returns true if successfull, false upon failure, which include the loss of participant from its former 
        /// parent at the end of the method</para>
        /// </summary>
        public static bool UnassignParticipantInParent(CommunicationManager commManager, Component participant)
        {
            // A null participant counts as success and nothing is sent.
            if (participant == null)
            {
                return true;
            }
            IParent tmpParent = participant.Parent;
            List<IParent> newTree = new List<IParent>();
            // Collects ancestors from nearest to farthest, e.g. participant under A under B under
            // central gives [A, B, central].
            while (tmpParent != null)
            {
                newTree.Add(tmpParent);
                tmpParent = tmpParent.Parent;
            }
            // If the chain does not end at the device's central parent, including when there is no
            // parent, it returns true without sending anything.
            if (newTree.LastOrDefault() != participant.Device.CentralParent)
            {
                return true;
            }
            // Drops central and reverses, so the example gives [B, A]: moves run from the ancestor
            // nearest central down to the former direct parent.
            IParent[] reversedNewTreeWithoutCentral = newTree.Take(newTree.Count - 1).Reverse().ToArray();
            // Kept so the parent can be restored if an ancestor move fails.
            IParent newParent = participant.Parent;
            // Cleared before sending so the data goes out parentless, which also makes
            // SetIOMConfigData mark every IOModule config FieldDisabled.
            participant.Parent = null;
            // If this fails, it returns false with Parent still null.
            if (!Small.RetryThrower(3, () => CommunicationHelper.SetComponentData(commManager, participant)))
            {
                return false;
            }
            Thread.Sleep(2000);
            if (!Small.RetryThrower(3, () => commManager.Send(new AnalyzerSetComponentData(participant))))
            {
                return false;
            }
            foreach (IParent rep in reversedNewTreeWithoutCentral)
            {
                bool result = false;
                Small.RetryThrowerFunc moveRepAct = null;
                {
                    RetryHandlerNever rh = new RetryHandlerNever();
                    // Created before the move is sent, so HfDataPackage replies that arrive during
                    // the send are already queued.
                    ReceiveQueueHandler queueHandler = new ReceiveQueueHandler(commManager, new List<Type>() 
                    { typeof(HfDataPackage) });
                    int tries = 0;
                    bool abort = false;
                    // Allows up to three rounds, each one a send followed by waiting for replies.
                    while (!result && (++tries) <= 3)
                    {
                        int sendTries = 3;
                        if (moveRepAct == null)
                        {
                            // Built once per ancestor and reused on later rounds, each time
                            // capturing the same rep.
                            moveRepAct = () => commManager.Send(new AnalyzerMove(rep.Id, participant.Id), 5000, rh);
                        }
                        if (!Small.RetryThrower(sendTries, moveRepAct))
                        {
                            return false;
                        }
                        abort = false;
                        while (!result && !abort)
                        {
                            // No frame within 30 seconds ends this round, and the next round sends
                            // the move again.
                            if (!queueHandler.ReceivedEvent.WaitOne(30000))
                            {
                                abort = true;
                                break;
                            }
                            List<Frame> frames = queueHandler.DequeueAll();
                            // Every dequeued frame is cast to HfDataPackage, the only type the
                            // handler was set to collect.
                            foreach (HfDataPackage hpk in frames)
                            {
                                HfDataPackage.CommandType cmdType = hpk.FieldCommandType;
                                switch (cmdType)
                                {
                                    case HfDataPackage.CommandType.HfCompLoopEnd:
                                    case HfDataPackage.CommandType.HfAnalyserEnd:
                                        // Only an end frame targeting this ancestor counts. The
                                        // break leaves just the switch, so the remaining frames
                                        // are still scanned.
                                        if (hpk.FieldTarget == rep.Id)
                                        {
                                            result = true;
                                            break;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    // After three unanswered rounds the old parent is restored. Ancestors already
                    // moved in earlier iterations are not moved back.
                    if (!result)
                    {
                        participant.Parent = newParent;
                        return false;
                    }
                }
            }
            // Reached when every ancestor move got its end frame.
            return true;
        }
    }
}
