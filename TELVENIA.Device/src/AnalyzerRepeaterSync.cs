/*
 * Writes the data of every participant of the device into one repeater, one participant at a time.
 * For each participant, WriteComponent sends an AnalyzerMove addressed to the repeater and waits
 * up to 20 s for both an AnalyzerMoveAck and a matching HfDataPackage. Each participant is retried
 * through Small.Retry, and the first participant that still fails ends the sync with failure. An
 * unreachable repeater fails at once, and progress runs in three steps per participant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

namespace TELVENIA.Device
{
  public static class AnalyzerRepeaterSync
  {
    private class SyncRepeaterData
    {
      public Repeater Repeater;
      public Base Device;
      public List<Component> Participants;
      public CommunicationManager Comm;
      public IProgressReceiver PR;
    }

    /// <summary>
    /// The steps per participant are: move sent, first reply received, and finished (the next
    /// participant's base value).
    /// </summary>
    private static readonly int PROGRESS_STEPS_PER_PARTICIPANT = 3;

    public static void SyncRepeater(Repeater a_repeater, IProgressReceiver a_pr)
    {
      try
      {
        if (!a_repeater.Reachable)
        {
          a_pr.ProgressFinished(false);
          return;
        }

        var data = new SyncRepeaterData()
        {
          Repeater = a_repeater
          , Device = a_repeater.Device
          , Participants = a_repeater.Device.Components.Participants.ToList()
          , Comm = a_repeater.Device.CommunicationManager
          , PR = a_pr
        };

        // For example, 4 participants give a maximum of 12; with no participants the maximum is 0,
        // and the sync reports success without sending anything.
        int progressMax = PROGRESS_STEPS_PER_PARTICIPANT * data.Participants.Count;
        a_pr.ProgressInit(0, progressMax);


        int participantNumber = 0;
        foreach (var participant in data.Participants)
        {
          bool success = QuaraTro.Utilities.Small.Retry(
            3
            , 2000
            , () =>
            {
              // Resets progress to this participant's base on every attempt, so a retry restarts
              // there; the third participant (number 2) starts at 6.
              a_pr.ProgressChanged(PROGRESS_STEPS_PER_PARTICIPANT * participantNumber);
              return WriteComponent(data, participant);
            });
          if (!success)
          {
            a_pr.ProgressFinished(false);
            return;
          }

          System.Threading.Thread.Sleep(3000); // avoid that a following radio command disturbs the wake-up window

          ++participantNumber;
        }
        a_pr.ProgressChanged(progressMax); // set progress to 100%

        a_pr.ProgressFinished(true);
      }
      catch (Exception x)
      {
        a_pr.ProgressFinished(false, x);
      }
    }

    /// <summary>
    /// In WriteComponent this runs before the try block, so these exceptions are not turned into a
    /// false return there and end in SyncRepeater's catch.
    /// </summary>
    private static void CheckAbortConditions(SyncRepeaterData a_data)
    {
      if (a_data.PR.AbortOperation)
        throw new Analyzer.UserCanceledException(Strings.ErrorUserCanceled);

      if ((a_data.Device.State & Connection.Commands.OperationalStatusValue.Connected) == 0)
        throw new OperationCanceledException(Strings.ErrorStreamClosed);
    }
    
    private static bool WriteComponent(SyncRepeaterData a_data, Component a_participant)
    {
      CheckAbortConditions(a_data);

      a_data.PR.ProgressMessageLogged(string.Format(Strings.AnalyzerRepeaterSync_SendDataFormat, a_participant.FullName, a_data.Repeater.FullName));
      int progressOffset = a_data.PR.CurrentProgress;

      var rhn = new RetryHandlerNever();
      var rqh = new ReceiveQueueHandler(a_data.Comm, new List<Type>() { typeof(AnalyzerMoveAck), typeof(HfDataPackage) });
      // If the repeater is the participant's direct parent, the completion frame is an
      // HfAnalyserEnd from the participant; otherwise it is an HfCompLoopEnd targeted at the
      // repeater.
      var waitForHfDataPackage = (a_data.Repeater == a_participant.Parent);
      try
      {
        AnalyzerMove cmd = new AnalyzerMove((TELVENIA.Device.Types.LogId)a_data.Repeater.Id, (TELVENIA.Device.Types.LogId)a_participant.Id);
        a_data.Comm.Send(cmd, 5000, rhn);
        a_data.PR.ProgressChanged(progressOffset + 1);

        // wait for at most 20s
        var waitTimeMax = TimeSpan.FromSeconds(20);
        // A fixed deadline keeps the total wait at 20 s, however often frames wake the loop.
        var timeMax = DateTime.Now.Add(waitTimeMax);
        var receivedAnalyzerMoveAck = false;
        var receivedHfDataPackage = false;
        while ((!receivedAnalyzerMoveAck) || (!receivedHfDataPackage))
        {
          // Set on the iteration after the first reply arrives; if both replies arrive in one
          // batch, the loop ends without this step.
          if (receivedAnalyzerMoveAck || receivedHfDataPackage)
            a_data.PR.ProgressChanged(progressOffset + 2); // step 1 is reached if we received any or both of the awaited response frames

          var remainingWaitTime = timeMax - DateTime.Now; // the remaining time to wait
          if (remainingWaitTime <= TimeSpan.Zero)
            throw new TimeoutException();

          // On timeout WaitOne returns false, the loop repeats, and the remaining time is then
          // zero or less, so a TimeoutException is thrown.
          if (rqh.ReceivedEvent.WaitOne(remainingWaitTime))
          {
            // process all received frames
            foreach (var rcvframe in rqh.DequeueAll())
            {
              // Each expected frame type is counted once; repeated acknowledgements or packages
              // are ignored.
              if ((!receivedAnalyzerMoveAck) && rcvframe is AnalyzerMoveAck)
              {
                receivedAnalyzerMoveAck = true;
              }
              else if ((!receivedHfDataPackage) && rcvframe is HfDataPackage)
              {
                var pkg = (HfDataPackage)rcvframe;
                switch (pkg.FieldCommandType)
                {
                  case HfDataPackage.CommandType.HfCompLoopEnd:
                    if (!waitForHfDataPackage && pkg.FieldTarget == (TELVENIA.Device.Types.LogId)a_data.Repeater.Id)
                      receivedHfDataPackage = true;
                    break;
                  case HfDataPackage.CommandType.HfAnalyserEnd:
                    if (waitForHfDataPackage && pkg.FieldTarget == (TELVENIA.Device.Types.LogId)a_data.Repeater.Id && pkg.FieldSource == (TELVENIA.Device.Types.LogId)a_participant.Id)
                      receivedHfDataPackage = true;
                    break;
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {
        // Any failure, including the timeout, becomes false so the caller's Retry can try this
        // participant again.
        return false;
      }
      return true;
    }
  }
}
