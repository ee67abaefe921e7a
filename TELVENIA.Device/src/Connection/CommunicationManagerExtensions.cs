/*
 * Adds blocking helpers to CommunicationManager that send frames and wait on a ReceiveQueueHandler
 * for matching replies. The state-change waits watch OperationalStatus frames until a wanted
 * status appears, and throw on timeout or when the device stops running. The repeater helpers send
 * one radio command per reachable repeater in level order. Each command counts as delivered only
 * once acknowledgements have come back through two different repeaters. A static cache shared by
 * every manager lets the cyclic-measurement setting skip resending the same state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

using QuaraTro.Utilities;

namespace TELVENIA.Device.Connection
{
	public static class CommunicationManagerExtensions
	{
		/// <summary>
		/// Default wait in milliseconds (70 s) for the WaitForStateChange overloads without a
		/// timeout.
		/// </summary>
		private const int Timeout = 70000;

		/// <summary>
		/// Cache of the last fully successful SetRepeaterCyclicSignalMeasurement call; it is
		/// static, so it is shared across all managers.
		/// </summary>
		private static bool sDidSetRepeaterCyclicSignalMeasurement;
		private static bool sRepeaterCyclicSignalMeasurementEnabled;
		private static Base sRepeaterCyclicSignalMeasurementDevice;

		public static void WaitForStateChange(this CommunicationManager cm, OperationalStatusValue state)
		{
			WaitForStateChange(cm, state, CommunicationManagerExtensions.Timeout);
		}

		public static void WaitForStateChange(this CommunicationManager cm, OperationalStatusValue state, int timeout)
		{
			// The frame sent is an OperationalStatus carrying the wanted status with
			// GetCleanStatus applied, and the wait is for the device to report that status back.
			WaitForStateChange(cm, new OperationalStatus(state.GetCleanStatus()), state, timeout);
		}

		public static void WaitForStateChange(this CommunicationManager cm, Frame frame, OperationalStatusValue state)
		{
			WaitForStateChange(cm, frame, state, CommunicationManagerExtensions.Timeout);
		}

		public static void WaitForStateChange(this CommunicationManager cm, Frame frame, OperationalStatusValue state, int timeout)
		{
			// The handler is created before sending so that a reply arriving immediately is still
			// queued.
			var handler = new ReceiveQueueHandler(cm, new List<Type> {typeof(OperationalStatus)});
			cm.Send(frame);

			var time = Stopwatch.StartNew();

			var cleanStatus = state.GetCleanStatus();

			for (;;)
			{
				// The remaining time shrinks with each pass, so the whole wait stays within
				// timeout rather than restarting per frame; it is clamped at zero.
				int rest = Math.Max(0, timeout - (int)time.ElapsedMilliseconds);
				if (!handler.ReceivedEvent.WaitOne(rest))
				{
					string timeoutMessage = string.Format(Strings.ErrorStateChangeTimeout, state.GetStatusText());
					throw new TimeoutException(timeoutMessage);
				}

				var frames = handler.DequeueAll();
				// The handler only queues OperationalStatus frames, so the cast holds.
				foreach (var opStatusFrame in frames.Cast<OperationalStatus>())
				{
					if (opStatusFrame.FieldStatus.GetCleanStatus() == cleanStatus)
						return;

					// A status without the Running bit that isn't the wanted one means the device
					// has left operation.
					if ((opStatusFrame.FieldStatus & OperationalStatusValue.Running) == 0)
						throw new CommunicationException(Strings.ErrorDisconnected);
				}
			}
		}

		/// <summary>
		/// Returns when a status frame reports a counter of zero, and throws as soon as any status
		/// lacks Connected or Running.
		/// </summary>
		public static void WaitForRunningMode(this CommunicationManager cm)
		{
			const int timeout = 1328904;
			var handler = new ReceiveQueueHandler(cm, new List<Type> {typeof(OperationalStatus)});
			var time = Stopwatch.StartNew();
			for (;;)
			{
				var rest = timeout - (int)time.ElapsedMilliseconds;

				// WaitOne is bounded by the poll interval and the remaining time, so the deadline
				// and stream checks below are reached even when no status frame arrives.
				if (handler.ReceivedEvent.WaitOne(Math.Max(0, Math.Min(rest, 30 * 1000))))
				{
					var frames = handler.DequeueAll();
					foreach (var frame in frames)
					{
						var opStatusFrame = (OperationalStatus)frame;
						if ((opStatusFrame.FieldStatus & OperationalStatusValue.Connected) == 0 || (opStatusFrame.FieldStatus & OperationalStatusValue.Running) == 0)
							throw new CommunicationException(Strings.ErrorFailedToSwitchToRunningMode);
						if (opStatusFrame.FieldCounter == 0)
							return;
					}
				}
				// The deadline is checked after frames are handled, so a zero-counter frame
				// arriving at the end still wins; a null stream means the connection is gone.
				if (rest < 0 || cm.Thread.Stream == null)
				{
					string timeoutMessage = string.Format(Strings.ErrorStateChangeTimeout, OperationalStatusValue.Connected.GetStatusText());
					throw new TimeoutException(timeoutMessage);
				}
				// The loop pauses 30 s after every pass, including passes that handled frames.
				Thread.Sleep(30 * 1000);
			}
		}

		public static void SetRepeaterCyclicSignalMeasurement(this CommunicationManager cm, Base device, bool enabled)
		{

			// Skips the radio traffic when the last fully successful call already set the same
			// state for the same device.
			if (sDidSetRepeaterCyclicSignalMeasurement && enabled == sRepeaterCyclicSignalMeasurementEnabled
				&& ReferenceEquals(device, sRepeaterCyclicSignalMeasurementDevice))
			{
				return;
			}

			// Parents are handled from lowest level upwards.
			var repeaters = device.Components.Parents
				.Where(p => p.Reachable)
				.OrderBy(p => p.Level)
				.ToList();
			var success = true;
			foreach (var p in repeaters)
			{
				var cmd = SensorCall.SetRepeaterCyclicMeasurement((LogId)p.Id, enabled);
				var rqh = new ReceiveQueueHandler(cm, new List<Type>() { typeof(HfDataPackage) });
				var rhn = new RetryHandlerNever(); // Just make sure an ACK is sent (if received). Retry handled manually.
				// Retry is evaluated before && success, so every repeater is still attempted after
				// an earlier failure.
				success &= Small.Retry(3, () =>
				{
					rqh.Clear();
					try
					{
						cm.Send(cmd, 3000, rhn);
					}
					catch (Exception)
					{
						return false;
					}

					// Either of the two first ACKs
					var firstRepeaterId = -1;
					// A success needs two acknowledgements from this sensor with different
					// destination ids; repeats from the same destination don't count, and the loop
					// ends once 15 s pass with no frame.
					while (rqh.ReceivedEvent.WaitOne(15000)) // Max 2xTIT (12000ms)
					{
						var frames = rqh.DequeueAll();
						
						foreach (var frame in frames.Cast<HfDataPackage>())
						{
							// Success if first ACK has arrived, should be repeater.
							if (   frame.FieldCommandType == HfDataPackage.CommandType.HfTransceiverAck
								&& frame.FieldSource == (LogId)p.Id
								&& frame.FieldStatus)
							{
									var repeaterId = frame.DestinationId;
									if (firstRepeaterId < 0) // First?
									{
										firstRepeaterId = repeaterId;
									}
									else if (firstRepeaterId != repeaterId) // Second?
									{
										return true; // Yes - success
									}
							}
						}
					}
					Thread.Sleep(2 * 1000); // Between 2 retries
					return false; // Failed
				}) && success;

				Thread.Sleep(2 * 1000); // Failsafe between repeaters
			}
			// The cache is filled only when every repeater succeeded; a failure clears it so that
			// the next call sends again.
			if (success)
			{
				sDidSetRepeaterCyclicSignalMeasurement = true;
				sRepeaterCyclicSignalMeasurementEnabled = enabled;
				sRepeaterCyclicSignalMeasurementDevice = device;
			}
			else
			{
				sDidSetRepeaterCyclicSignalMeasurement = false;
			}
		}

		/// <summary>
		/// Returns the reachable repeaters whose sensitivity couldn't be confirmed; an empty list
		/// means every one succeeded. Unlike the cyclic measurement setting, there is no cache, and
		/// a single handler is reused and cleared for each repeater.
		/// </summary>
		public static List<Repeater> SetRepeaterHeartbeatSensitivity(this CommunicationManager cm, Base device, byte sensitivity)
		{
			var failedRepeaters = new List<Repeater>();

			var rqh = new ReceiveQueueHandler(cm, new List<Type>() { typeof(HfDataPackage) });
			var rhn = new RetryHandlerNever(); // Just make sure an ACK is sent (if received). Retry handled manually.

			// Set the sensitivities from one and one repeater in level order
			var repeaters = device.Components.Repeaters
				.Where(p => p.Reachable)
				.OrderBy(p => p.Level)
				.ToList();
			foreach (var r in repeaters)
			{
				var cmd = SensorCall.SetHeartbeatSensitivity((LogId)r.Id, sensitivity, true, true);
				rqh.Clear();

				var success = Small.Retry(3, () =>
				{
					rqh.Clear();
					try
					{
						cm.Send(cmd, 3000, rhn);
					}
					catch (Exception)
					{
						return false;
					}

					// Either of the two first ACKs
					int? firstRepeaterId = default(int?);
					// The same two-distinct-destinations rule as the cyclic measurement setting,
					// with a nullable id in place of -1 as the not-yet-seen mark.
					while (rqh.ReceivedEvent.WaitOne(15000)) // Max 2xTIT (12000ms)
					{
						var frames = rqh.DequeueAll();
						foreach (var frame in frames.Cast<HfDataPackage>())
						{
							// Success if first ACK has arrived, should be repeater.
							if (   frame.FieldCommandType == HfDataPackage.CommandType.HfTransceiverAck
								&& frame.FieldSource == (LogId)r.Id
								&& frame.FieldStatus)
							{
								var repeaterId = frame.DestinationId;
								if (!firstRepeaterId.HasValue) // First?
								{
									firstRepeaterId = repeaterId;
								}
								else if (firstRepeaterId != repeaterId) // Second?
								{
									return true; // Yes - success
								}
							}
						}
					}
					Thread.Sleep(2 * 1000); // Between 2 retries
					return false; // Failed
				});

				if (!success)
				{
					failedRepeaters.Add(r);
				}

				Thread.Sleep(2 * 1000); // Failsafe between repeaters
			}

			return failedRepeaters;
		}
	}
}
