/*
 * Pushes one component's data to the central component and then along the chain of its parents,
 * reporting progress and failures through an IProgressReceiver. SyncComponent first builds the
 * parent path and requires that it starts at the device's central parent. It then runs the steps
 * in a fixed order: open the component's wake-up window, write into the panel, move the data hop
 * by hop along the path, and close the window. It stops with ProgressFinished(false) at the first
 * failing step among the first three. Every step shares one SyncComponentData and calls
 * CheckAbortConditions, whose exceptions end in the catch of SyncComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Device
{
  public static class AnalyzerAssignment
  {
    /// <summary>
    /// Bundles the state that all steps share, so each helper takes a single argument.
    /// </summary>
    private class SyncComponentData
    {
      public Component Component;
      public Base Device;
      public CommunicationManager Comm;
      public IProgressReceiver PR;
      /// <summary>
      /// Ordered from the central parent at index 0 down to the component's direct parent as the
      /// last element.
      /// </summary>
      public List<IParent> Path;
    }
    
    public static void SyncComponent(Component a_component, IProgressReceiver a_pr)
    {
      try
      {
        List<IParent> path = new List<IParent>(); // element at index 0 is closest to the root
        // Walks upward starting at the direct parent, so before reversing, index 0 is the direct
        // parent and the last entry is the topmost ancestor.
        for (IParent parent = a_component.Parent; parent != null; parent = parent.Parent)
          path.Add(parent);
        path.Reverse(); // afterwards, element at index 0 is closest to the gateway (or most central component)

        // A component without parents, or whose topmost ancestor is not the device's
        // CentralParent, fails before anything is sent.
        if (path.Count == 0 || path.First() != a_component.Device.CentralParent)
        {
          a_pr.ProgressFinished(false);
          return;
        }
        
        SyncComponentData data = new SyncComponentData()
        {
          Component = a_component
          , Device = a_component.Device
          , Comm = a_component.Device.CommunicationManager
          , PR = a_pr
          , Path = path
        };

        // One progress step each for wake-up, panel write and reset, plus one per hop; for
        // example, a path of central parent, repeater and direct parent gives 3 + 3 = 6.
        int progressMax = 3 + path.Count;
        a_pr.ProgressInit(0, progressMax);

        // First, set the component to wake-up mode (wait window open).
        if (!AnalyzerWakeup(data))
        {
          a_pr.ProgressFinished(false);
          return;
        }

        // send the data into the panel
        if (!WriteIntoPanel(data))
        {
          a_pr.ProgressFinished(false);
          return;
        }

        // then, drive (each step along the path to me)
        if (!WriteIntoPath(data))
        {
          a_pr.ProgressFinished(false);
          return;
        }

        // set the wake-up window to "closed" in the component.
        ResetWakeup(data);

        // clear the needsdata-flag
        data.Device.SetComponentNeedsData((TELVENIA.Device.Types.LogId)a_component.Id, false);

        // clear the "failed in analyzer" errors
        a_component.ComponentStatus.Clear();

        // Reached only after wake-up, panel write and every hop have succeeded, and after the
        // needs-data flag and component status have been cleared.
        a_pr.ProgressFinished(true);
      }
      catch (Exception x)
      {
        // User cancel, lost connection and any other exception end here and are passed on with the
        // exception.
        a_pr.ProgressFinished(false, x);
      }
    }

    /// <summary>
    /// Inside the retry lambdas this is called outside their try blocks, so its exceptions are not
    /// swallowed by the catch-all there.
    /// </summary>
    private static void CheckAbortConditions(SyncComponentData a_data)
    {
      if (a_data.PR.AbortOperation)
        throw new Analyzer.UserCanceledException(Strings.ErrorUserCanceled);

      if ((a_data.Device.State & Connection.Commands.OperationalStatusValue.Connected) == 0)
        throw new OperationCanceledException(Strings.ErrorStreamClosed);
    }


    /// <summary>
    /// First tries a direct sensor wake-up addressed to the component. If every attempt fails, it
    /// sends an analyzer wake-up through the parent on each configured channel, ending with the
    /// analyzer channel. It returns true at the first acknowledged call and advances progress by
    /// one.
    /// </summary>
    private static bool AnalyzerWakeup(SyncComponentData a_data)
    {
      CheckAbortConditions(a_data);

      var rhn = new RetryHandlerNever();
      a_data.PR.ProgressMessageLogged(string.Format(Strings.AnalyzerAssignment_WakeupFormat, a_data.Component.FullName));

      // try sensor wake-up; if that fails loop over all channels and try the analyzer wake-up
      var shortCmd = new Connection.Commands.SensorCall((TELVENIA.Device.Types.LogId)a_data.Component.Id, SensorCall.Action.Wakeup, 0x11);
      if (QuaraTro.Utilities.Small.Retry(3, 1500, () =>
      {
        CheckAbortConditions(a_data);
        try
        {
          var ack = a_data.Comm.SendAndReceive<SensorCallAck>(shortCmd, 30000, rhn);
          // An acknowledgement with a false status counts as a failed attempt, just like an
          // exception or a timeout.
          return ack.FieldStatus;
        }
        catch { return false; }
      }))
      {
        a_data.PR.ProgressChanged(a_data.PR.CurrentProgress + 1);
        return true;
      }

      var channelGroup = a_data.Device.Parameters.GetParameter<Parameter.RadioNetwork.ChannelGroup>();
      var channelList = channelGroup.Channels;
      // Appended last, so the analyzer channel is only tried after all regular channels.
      channelList.Add(channelGroup.AnalyzerChannel);

      var channelNr = 0;
      foreach (var channel in channelList)
      {
        CheckAbortConditions(a_data);
        ++channelNr;
        a_data.PR.ProgressMessageLogged(string.Format(Strings.AnalyzerAssignment_WakeupWithCountFormat, a_data.Component.FullName, channelNr, channelList.Count));

        // Addressed to the parent's id with the component as the target; the OpenWindow flag
        // distinguishes this from the closing call in ResetWakeup.
        var longCmd = Connection.Commands.AnalyzerCall.SetWakeup((TELVENIA.Device.Types.LogId)a_data.Component.Parent.Id, (TELVENIA.Device.Types.LogId)a_data.Component.Id, 0x11, AnalyzerCall.Flags.AckRequested | AnalyzerCall.Flags.OpenWindow, channel);

        if (QuaraTro.Utilities.Small.Retry(2, () =>
        {
          CheckAbortConditions(a_data);
          try
          {
            var ack = a_data.Comm.SendAndReceive<SensorCallAck>(longCmd, 30000, rhn); // use rhn here for quicker failing (one try only)
            return ack.FieldStatus;
          }
          catch { return false; }
        }))
        {
          a_data.PR.ProgressChanged(a_data.PR.CurrentProgress + 1);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Writes the component's data twice: first through CommunicationHelper.SetComponentData, then
    /// as an AnalyzerSetComponentData command after a one-second pause. Each write has its own
    /// retries, and progress advances only after both succeed.
    /// </summary>
    private static bool WriteIntoPanel(SyncComponentData a_data)
    {
      CheckAbortConditions(a_data);

      a_data.PR.ProgressMessageLogged(string.Format(Strings.AnalyzerAssignment_SendDataFormat, a_data.Component.FullName, a_data.Device.CentralComponent.FullName));
      var rhn = new RetryHandlerNever();

      if (!QuaraTro.Utilities.Small.Retry(3, 1500, () =>
      {
        CheckAbortConditions(a_data);
        try
        {
          CommunicationHelper.SetComponentData(a_data.Comm, a_data.Component);
          return true;
        }
        catch { return false; }
      }))
      {
        return false;
      }

      System.Threading.Thread.Sleep(1000);

      if (!QuaraTro.Utilities.Small.Retry(3, 1500, () =>
        {
          CheckAbortConditions(a_data);
          try
          {
            a_data.Comm.Send(new AnalyzerSetComponentData(a_data.Component), 30000, rhn);
            return true;
          }
          catch { return false; }
        }))
        return false;

      a_data.PR.ProgressChanged(a_data.PR.CurrentProgress + 1);
      return true;
    }

    /// <summary>
    /// Sends one AnalyzerMove per path element, from the central parent toward the component, and
    /// waits for HfDataPackage replies. For an intermediate parent, an HfCompLoopEnd means success.
    /// For the direct parent, only an HfAnalyserEnd targeted at that parent decides, and its status
    /// is the result. A hop that fails after its retries aborts the walk.
    /// </summary>
    private static bool WriteIntoPath(SyncComponentData a_data)
    {
      CheckAbortConditions(a_data);
      var rhn = new RetryHandlerNever();

      foreach (var parent in a_data.Path)
      {
        a_data.PR.ProgressMessageLogged(string.Format(Strings.AnalyzerAssignment_SendDataFormat, a_data.Component.FullName, parent.FullName));

        if (!QuaraTro.Utilities.Small.Retry(
          3
          , () =>
          {
            // A new handler per attempt, created before the move is sent and listening only for
            // HfDataPackage frames.
            var rqh = new ReceiveQueueHandler(a_data.Comm, new List<Type>() { typeof(HfDataPackage) });
            try
            {
              var move = new AnalyzerMove((TELVENIA.Device.Types.LogId)parent.Id, (TELVENIA.Device.Types.LogId)a_data.Component.Id);
              a_data.Comm.Send(move, 5000, rhn);
              while (true)
              {
                // Each wait is 30 s; the timeout exception is caught below and turns the attempt
                // into false.
                if (!rqh.ReceivedEvent.WaitOne(30000)) throw new System.TimeoutException();

                // Frames that match neither case are skipped, and the loop keeps waiting; an
                // HfCompLoopEnd from the direct parent is ignored too.
                foreach (var rcvframe in rqh.DequeueAll().Cast<HfDataPackage>()) // there should be exact one
                {
                  switch (rcvframe.FieldCommandType)
                  {
                    case HfDataPackage.CommandType.HfCompLoopEnd:
                      if (parent != a_data.Component.Parent) // loop end from an intermediate component
                        return true;
                      break;
                    case HfDataPackage.CommandType.HfAnalyserEnd:
                      if (parent == a_data.Component.Parent && rcvframe.FieldTarget == (TELVENIA.Device.Types.LogId)parent.Id) // analyzer end for this component
                        return rcvframe.FieldStatus;
                      break;
                    default:
                      // Inside the foreach this moves on to the next frame, with the same effect
                      // as break.
                      continue;
                  }
                }
              }
            }
            catch (System.Exception) { return false; }
          }))
        {
          return false;
        }
        // Pause after each successful hop before the next parent is addressed.
        System.Threading.Thread.Sleep(2000);

        a_data.PR.ProgressChanged(a_data.PR.CurrentProgress + 1);
      }

      System.Threading.Thread.Sleep(3000); // avoid that the next component gets assigned while the user still sees the last status of the current component
      return true;
    }

    /// <summary>
    /// Closes the wake-up window with the same AnalyzerCall.SetWakeup but without OpenWindow, and
    /// only on the analyzer channel. SyncComponent does not check the result, so a failed reset
    /// still lets the sync finish successfully.
    /// </summary>
    private static bool ResetWakeup(SyncComponentData a_data)
    {
      CheckAbortConditions(a_data);
      var rhn = new RetryHandlerNever();
      a_data.PR.ProgressMessageLogged(string.Format(Strings.AnalyzerAssignment_ResetWakeupFormat, a_data.Component.FullName));

      var longCmd = AnalyzerCall.SetWakeup((TELVENIA.Device.Types.LogId)a_data.Component.Parent.Id, (TELVENIA.Device.Types.LogId)a_data.Component.Id, 0x20, AnalyzerCall.Flags.AckRequested, a_data.Device.Parameters.GetParameter<Parameter.RadioNetwork.ChannelGroup>().AnalyzerChannel);
      if (!QuaraTro.Utilities.Small.Retry(3, 1500, () =>
      {
        try
        {
          var ack = a_data.Comm.SendAndReceive<SensorCallAck>(longCmd, 30000, rhn); // use rhn here for quicker failing (one try only)
          return ack.FieldStatus;
        }
        catch { return false; }
      })){
        return false;
      }

      a_data.PR.ProgressChanged(a_data.PR.CurrentProgress + 1);
      return true;
    }

  }
}
