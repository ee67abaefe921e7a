/*
 * Turns the events and stream of a CommunicationThread into blocking send, receive and
 * request/response calls for frames. Every public overload fills in the default timeout or retry
 * handler and forwards to one of the core methods: Receive, ReceiveSpecific, the four-argument
 * Send, SendAndReceive or SendAndReceiveEval. Send writes a frame under a lock on the thread's
 * stream and then waits on the thread's shared ack event, reading the ack code the thread stored.
 * The receive paths attach a short-lived handler to the thread's FrameReceived event, wait on its
 * signal and detach it in a finally block. Events raised by the thread are re-raised as this
 * class's public and logging events.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Device.Connection
{
	/// <summary>
	/// Simple Communication library
	/// </summary>
	public sealed class CommunicationManager
	{
		#region Delegates

		public delegate void TextHandler(string text);

		public delegate void FrameHandler(Frame frame);

		/// <summary>
		/// Receives a raw block and its checksum byte. The same signature serves both received and
		/// sent blocks.
		/// </summary>
		public delegate void BlockHandler(byte[] block, byte sum);

		public delegate void BlockExceptionHandler(Exception ex);

		public delegate void ExceptionHandler(Exception exception);

		public delegate void AckCodeHandler(AckCode code);

		public delegate void BlockAckCodeHandler(BlockTransfer.AckCode code);

		/// <summary>
		/// Carries the thread's description of bytes it could not parse, along with those bytes.
		/// </summary>
		public delegate void CorruptDataHandler(CommunicationThread.CorruptDataInfo info, byte[] data);

		#endregion Delegates

		/// <summary>
		/// Timeout used by every overload that takes no timeout argument. It is also the wait
		/// applied to each ack and each response.
		/// </summary>
		private readonly int _defaultMillisecondTimeout;

		/// <summary>
		/// Wires all the thread's events to private forwarders, so this manager must be built
		/// before the thread starts raising events that callers want to see.
		/// </summary>
		public CommunicationManager(CommunicationThread commThread, int defaultMillisecondTimeout,
									IRetryHandler defaultRetryHandler)
		{
			Thread = commThread;
			_defaultMillisecondTimeout = defaultMillisecondTimeout;
			DefaultRetryHandler = defaultRetryHandler;
			// Zero means Send does not sleep before writing.
			PreSendTimeoutMilliseconds = 0;

			Thread.LogText += Thread_LogText;
			Thread.FrameReceived += Thread_FrameReceived;
			Thread.BlockReceived += Thread_BlockReceived;
			Thread.BlockSent += Thread_BlockSent;
			Thread.BlockException += Thread_BlockException;

			Thread.AckCodeReceived += Thread_AckCodeReceived;
			Thread.AckCodeSent += Thread_AckCodeSent;
			Thread.BlockAckCodeReceived += Thread_BlockAckCodeReceived;
			Thread.BlockAckCodeSent += Thread_BlockAckCodeSent;

			Thread.CorruptDataReceived += Thread_CorruptDataReceived;
			Thread.Disconnected += Thread_Disconnected;
			Thread.ExceptionCaught += Thread_ExceptionCaught;
		}

		/// <summary>
		/// Removes the handlers in the reverse order of the constructor.
		/// </summary>
		~CommunicationManager()
		{
			//unsubscribe from all events to avoid memory leaks
			Thread.ExceptionCaught -= Thread_ExceptionCaught;
			Thread.Disconnected -= Thread_Disconnected;
			Thread.CorruptDataReceived -= Thread_CorruptDataReceived;
			Thread.BlockAckCodeSent -= Thread_BlockAckCodeSent;
			Thread.BlockAckCodeReceived -= Thread_BlockAckCodeReceived;
			Thread.AckCodeSent -= Thread_AckCodeSent;
			Thread.AckCodeReceived -= Thread_AckCodeReceived;
			Thread.BlockException -= Thread_BlockException;
			Thread.BlockSent -= Thread_BlockSent;
			Thread.BlockReceived -= Thread_BlockReceived;
			Thread.FrameReceived -= Thread_FrameReceived;
			Thread.LogText -= Thread_LogText;
		}

		/// <summary>
		/// Used by every overload that takes no retry handler. Its retry count is reset at the
		/// start of each core call.
		/// </summary>
		public IRetryHandler DefaultRetryHandler { get; private set; }

		#region Add Event Handler

		/// <summary>
		/// Each event starts with an empty delegate, so raising it never meets a null and needs no
		/// check.
		/// </summary>
		public event FrameHandler FrameReceived = delegate { };
		public event BlockHandler BlockReceived = delegate { };
		public event BlockHandler BlockSent = delegate { };
		public event BlockExceptionHandler BlockException = delegate { };
		public event ExceptionHandler Disconnected = delegate { };

		public event TextHandler LogText = delegate { };
		public event FrameHandler LogFrameReceived = delegate { };
		public event BlockHandler LogBlockReceived = delegate { };
		public event FrameHandler LogFrameSent = delegate { };
		public event BlockHandler LogBlockSent = delegate { };
		public event AckCodeHandler LogAckCodeReceived = delegate { };
		public event AckCodeHandler LogAckCodeSent = delegate { };
		public event BlockAckCodeHandler LogBlockAckCodeReceived = delegate { };
		public event BlockAckCodeHandler LogBlockAckCodeSent = delegate { };
		public event CorruptDataHandler LogCorruptDataReceived = delegate { };
		public event ExceptionHandler LogExceptionCaught = delegate { };

		/// <summary>
		/// Raised with each received frame before it is logged or forwarded, and with each sent
		/// frame after it is written. Subscribers can therefore prepare decoding state for the
		/// frame first.
		/// </summary>
		public event FrameHandler InitDecoderContextNeeded = delegate { };

		#endregion Add Event Handler

		#region private event method

		private void Thread_LogText(string text)
		{
			LogText(text);
		}

		/// <summary>
		/// Each stage has its own try/catch, so an exception from one subscriber is swallowed and
		/// does not stop the later stages. The order is decoder context, then log, then the public
		/// event.
		/// </summary>
		private void Thread_FrameReceived(Frame frame)
		{

			try
			{
				InitDecoderContextNeeded(frame);
			}
			catch (Exception)
			{
			}

			try
			{
				LogFrameReceived(frame);
			}
			catch (Exception)
			{
			}

			try
			{
				FrameReceived(frame);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Unlike frames, block events are not guarded, so an exception from a subscriber goes back
		/// to the thread that raised it.
		/// </summary>
		private void Thread_BlockReceived(byte[] block, byte sum)
		{
			LogBlockReceived(block, sum);
			BlockReceived(block, sum);
		}

		private void Thread_BlockSent(byte[] block, byte sum)
		{
			LogBlockSent(block, sum);
			BlockSent(block, sum);
		}

		private void Thread_BlockException(Exception ex)
		{
			LogExceptionCaught(ex);
			BlockException(ex);
		}

		private void Thread_Disconnected(Exception ex)
		{
			Disconnected(ex);
		}

		/// <summary>
		/// Ack codes are only logged here. Send reads them directly from the thread instead.
		/// </summary>
		private void Thread_AckCodeReceived(AckCode code)
		{
			LogAckCodeReceived(code);
		}

		private void Thread_AckCodeSent(AckCode code)
		{
			LogAckCodeSent(code);
		}

		private void Thread_BlockAckCodeReceived(BlockTransfer.AckCode code)
		{
			LogBlockAckCodeReceived(code);
		}

		private void Thread_BlockAckCodeSent(BlockTransfer.AckCode code)
		{
			LogBlockAckCodeSent(code);
		}

		private void Thread_CorruptDataReceived(CommunicationThread.CorruptDataInfo info, byte[] data)
		{
			LogCorruptDataReceived(info, data);
		}

		private void Thread_ExceptionCaught(Exception exception)
		{
			LogExceptionCaught(exception);
		}

		#endregion private event method

		#region Externally callable methods

		/// <summary>
		/// Lets outside code write into the same log stream that carries the thread's own messages.
		/// </summary>
		public void DoLogText(string text)
		{
			LogText(text);
		}

		public void DoLogException(Exception exception)
		{
			LogExceptionCaught(exception);
		}

		public CommunicationThread Thread { get; private set; }
		public int PreSendTimeoutMilliseconds { get; set; }
		public Discovery DiscoveryInformation { get; set; }
		

		public Frame Receive()
		{
			return Receive(_defaultMillisecondTimeout, DefaultRetryHandler);
		}

		/// <summary>
		/// Maps the response type to its command code. The cast with as returns null if the matched
		/// frame is not a T.
		/// </summary>
		public T Receive<T>() where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return ReceiveSpecific(responseCommandCode, _defaultMillisecondTimeout, DefaultRetryHandler) as T;
		}

		public Frame Receive(IRetryHandler retryHandler)
		{
			return Receive(_defaultMillisecondTimeout, retryHandler);
		}

		public T Receive<T>(IRetryHandler retryHandler) where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return ReceiveSpecific(responseCommandCode, _defaultMillisecondTimeout, retryHandler) as T;
		}

		public Frame Receive(int millisecondTimeout)
		{
			return Receive(millisecondTimeout, DefaultRetryHandler);
		}

		public T Receive<T>(int millisecondTimeout) where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return ReceiveSpecific(responseCommandCode, millisecondTimeout, DefaultRetryHandler) as T;
		}

		public Frame ReceiveSpecific(byte responseCommandCode)
		{
			return ReceiveSpecific(responseCommandCode, _defaultMillisecondTimeout, DefaultRetryHandler);
		}

		public Frame ReceiveSpecific(byte responseCommandCode, IRetryHandler retryHandler)
		{
			return ReceiveSpecific(responseCommandCode, _defaultMillisecondTimeout, retryHandler);
		}

		public Frame ReceiveSpecific(byte responseCommandCode, int millisecondTimeout)
		{
			return ReceiveSpecific(responseCommandCode, millisecondTimeout, DefaultRetryHandler);
		}

		public void Send(Frame frame, int millisecondTimeout)
		{
			Send(frame, millisecondTimeout, DefaultRetryHandler);
		}

		public void Send(Frame frame, IRetryHandler retryHandler)
		{
			Send(frame, _defaultMillisecondTimeout, retryHandler);
		}

		public void Send(Frame frame)
		{
			Send(frame, _defaultMillisecondTimeout, DefaultRetryHandler);
		}

		public void Send(Frame frame, int millisecondTimeout, IRetryHandler retryHandler)
		{
			Send(frame, millisecondTimeout, retryHandler, true);
		}

		/// <summary>
		/// With no response type given, the response is matched on the request's own command code.
		/// </summary>
		public Frame SendAndReceive(Frame frame, int millisecondTimeout, IRetryHandler retryHandler)
		{
			return SendAndReceive(frame, frame.CommandCode, millisecondTimeout, retryHandler);
		}

		public T SendAndReceive<T>(Frame frame, int millisecondTimeout, IRetryHandler retryHandler) where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return SendAndReceive(frame, responseCommandCode, millisecondTimeout, retryHandler) as T;
		}

		public Frame SendAndReceive(Frame frame, int millisecondTimeout)
		{
			return SendAndReceive(frame, frame.CommandCode, millisecondTimeout, DefaultRetryHandler);
		}

		public T SendAndReceive<T>(Frame frame, int millisecondTimeout) where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return SendAndReceive(frame, responseCommandCode, millisecondTimeout, DefaultRetryHandler) as T;
		}

		public Frame SendAndReceive(Frame frame, IRetryHandler retryHandler)
		{
			return SendAndReceive(frame, frame.CommandCode, _defaultMillisecondTimeout, retryHandler);
		}

		/// <summary>
		/// Same as the other typed overloads, with an explicit handler and the default timeout.
		/// </summary>
		public T SendAndReceive<T>(Frame frame, IRetryHandler retryHandle) where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return SendAndReceive(frame, responseCommandCode, _defaultMillisecondTimeout, retryHandle) as T;
		}

		public Frame SendAndReceive(Frame frame)
		{
			return SendAndReceive(frame, frame.CommandCode, _defaultMillisecondTimeout, DefaultRetryHandler);
		}

		public T SendAndReceive<T>(Frame frame) where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return SendAndReceive(frame, responseCommandCode, _defaultMillisecondTimeout, DefaultRetryHandler) as T;
		}

		public Frame SendAndReceive(Frame frame, byte responseCommandCode, int millisecondTimeout)
		{
			return SendAndReceive(frame, responseCommandCode, millisecondTimeout, DefaultRetryHandler);
		}
		#endregion Externally callable methods

		#region Internal send, receive, and mix'n'match methods

		/// <summary>
		/// Accepts the next frame of any kind. On each timeout the handler is asked whether to keep
		/// waiting. For example, a handler that allows two retries means up to three waits of
		/// millisecondTimeout before the TimeoutException.
		/// </summary>
		public Frame Receive(int millisecondTimeout, IRetryHandler retryHandler)
		{
			retryHandler.ResetRetry();

			var receiver = new ReceiveHandler();
			try
			{
				// Subscribes directly to the thread, not to this class's FrameReceived. The
				// finally block always detaches the handler, even on timeout.
				Thread.FrameReceived += receiver.FrameReceived;
				while (!receiver.ReceivedEvent.WaitOne(millisecondTimeout))
				{
					if (!retryHandler.CheckReceiveRetry("Timeout waiting for frame"))
					{
						throw new TimeoutException();
					}
				}
				return receiver.Frame;
			}
			finally
			{
				Thread.FrameReceived -= receiver.FrameReceived;
			}
		}

		public T Receive<T>(int millisecondTimeout, IRetryHandler handler) where T : Frame
		{
			byte responseCommandCode = Frame.GetCommandCode(typeof(T));
			return ReceiveSpecific(responseCommandCode, millisecondTimeout, handler) as T;
		}

		/// <summary>
		/// Same wait-and-retry loop as Receive. The only difference is the FilteredReceiveHandler,
		/// which is built with the expected command code.
		/// </summary>
		public Frame ReceiveSpecific(byte responseCommandCode, int millisecondTimeout, IRetryHandler retryHandler)
		{
			retryHandler.ResetRetry();

			var receiver = new FilteredReceiveHandler(responseCommandCode);
			try
			{
				Thread.FrameReceived += receiver.FrameReceived;

				while (!receiver.ReceivedEvent.WaitOne(millisecondTimeout))
				{
					if (!retryHandler.CheckReceiveRetry("Timeout waiting for frame"))
					{
						throw new TimeoutException();
					}
				}
				return receiver.Frame;
			}
			finally
			{
				Thread.FrameReceived -= receiver.FrameReceived;
			}
		}

		/// <summary>
		/// When resetRetry is false, the handler's retry count carries over from the caller, so
		/// send and receive retries share one budget.
		/// </summary>
		public void Send(Frame frame, int millisecondTimeout, IRetryHandler retryHandler, bool resetRetry)
		{
			// Checked early so a closed stream fails before the size check, the pre-send sleep or
			// the wait for normal mode.
			if (Thread.Stream == null)
			{
				throw new CommunicationException(Strings.ErrorStreamClosed);
			}

			//dunno the root of this, but this is a hack to effectively prevent data corruption on the data being sent,
			//by throwing an exception.
			if (frame.Payload != null && frame.Payload.Length > Frame.MaxPayload)
			{
				var error = string.Format(Strings.FramePayloadOutOfRangeException, Frame.MaxPayload);
				throw new ArgumentOutOfRangeException(error);
			}

			//before sending any command to F1, need to wait for a few millis, to not to increase comm failure probability.
			if (PreSendTimeoutMilliseconds > 0)
				System.Threading.Thread.Sleep(PreSendTimeoutMilliseconds);

			//Reset any retries
			if (resetRetry)
				retryHandler.ResetRetry();

			// Polls once per second with no time limit until the thread leaves any mode other than
			// Normal, for example a block transfer.
			while (Thread.Mode != CommunicationThread.TransferMode.Normal)
			{
				System.Threading.Thread.Sleep(1000);
			}

			while (true)
			{
				// Some sort of a slight lock... don't want this set to null after we check.
				// When this flag is set to null, the Thread.Write will fail and throw an exception.
				// If that thread suffers a context switch after we check the stream is null, we could
				// run into a situation where we're waiting for events that never happen.
				//
				// Another way to approach this would be to recognize when the stream is in a null state,
				// and back off and retry.

				if (Thread.Stream == null)
				{
					throw new CommunicationException(Strings.ErrorStreamClosed);
				}

				// The stream object itself is the lock. The lockTaken pattern makes the finally
				// block release the lock only if Enter actually acquired it.
				var streamMutex = Thread.Stream;
				bool lockTaken = false;
				try
				{
					Monitor.Enter(streamMutex, ref lockTaken);

					// Cleared before the write, so an ack left from an earlier exchange cannot be
					// taken as the reply to this frame.
					Thread.AckCodeEvent.Reset();

					byte[] originalData = frame.OriginalData;
					try
					{
						Thread.Stream.Write(originalData);
					}
					catch (Exception ex)
					{
						// The underlying error is logged and then replaced by a
						// CommunicationException, so callers see a single exception type for a
						// failed write.
						LogExceptionCaught(ex);
						throw new CommunicationException(Strings.ErrorStreamClosed);
					}
					frame.OriginalData = originalData;

				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(streamMutex);
				}

				// Raised outside the lock, so subscribers do not hold up other writers.
				InitDecoderContextNeeded(frame);
				LogFrameSent(frame);

				// waiting for ack code.
				int retries = 0;
				bool acknowledged;
				while (true)
				{
					DateTime eventWaitStart = DateTime.Now;
					// Each pass of the outer loop reaches this point after a fresh write, so a
					// retry resends the frame and waits for a new ack.
					acknowledged = Thread.AckCodeEvent.WaitOne(millisecondTimeout);
					if (acknowledged)
						break;

					var eventWaitTime = DateTime.Now - eventWaitStart;
					// A wait that returns false before nearly the whole timeout has passed counts
					// as an early wake-up and is repeated, at most five extra times. For example,
					// with a timeout of 1000 and a false return after 300 ms, retries becomes 1
					// and the wait starts again.
					if ((eventWaitTime < TimeSpan.FromMilliseconds(millisecondTimeout - 0.1)) && retries++ < 5)
					{ // workaround for lost event due to system event queue overflow
						continue;
					}
					break;
				}

				if (!acknowledged)
				{
					// When the handler allows a retry, continue restarts the outer loop, which
					// writes the frame again.
					if (retryHandler.CheckTransmitRetry(frame, Strings.FrameAckTimeout))
					{
						continue;
					}
					throw new TimeoutException(Strings.FrameAckTimeout);
				}

				var code = Thread.AckCode;

				switch (code)
				{
					// Both Ok and XON count as success.
					case AckCode.Ok:
					case AckCode.XON:
						return;
					case AckCode.XOFF:
						// XOFF tell us to wait until XON, which tell us to resend
						bool resend = false;
						while (!resend)
						{
							// While paused, each wait lasts twice the normal timeout. If it times
							// out, Retry ends this loop and resends through the outer loop, Cancel
							// throws and Ignore returns as success.
							if (!Thread.AckCodeEvent.WaitOne(millisecondTimeout*2))
							{
								switch (retryHandler.CheckTransmitRetryIgnore(frame, AckCodeException.GetAckCodeName(AckCode.XOFF)))
								{
									case RetryResult.Retry:
										resend = true;
										continue;
									case RetryResult.Cancel:
										throw new AckCodeException(AckCode.XOFF);
									case RetryResult.Ignore:
										return;
								}
							}

							// Only XON ends the pause successfully, and Busy or Disconnected
							// throw. Any other code keeps the loop waiting.
							code = Thread.AckCode;
							switch (code)
							{
								case AckCode.XON:
									return;
								case AckCode.Busy:
								case AckCode.Disconnected:
									throw new AckCodeException(code);
								default:
									break;
							}
						}
						break;
					case AckCode.Busy:
					case AckCode.Disconnected:
						throw new AckCodeException(code);
					default:
						// For any other code the handler decides. A retry breaks out of the switch
						// and the outer loop resends the frame.
						if (!retryHandler.CheckTransmitRetry(frame, AckCodeException.GetAckCodeName(code)))
						{
							throw new AckCodeException(code);
						}
						break;
				}
			}
		}

		/// <summary>
		/// The receiver is attached before the first Send, so a response that arrives while Send is
		/// still waiting for its ack is not missed.
		/// </summary>
		public Frame SendAndReceive(Frame frame, byte responseCommandCode, int millisecondTimeout,
									IRetryHandler retryHandler)
		{
			retryHandler.ResetRetry();

			var receiver = new FilteredReceiveHandler(responseCommandCode);
			try
			{
				Thread.FrameReceived += receiver.FrameReceived;

				while (true)
				{
					// Passes false so the reset done above holds for the whole exchange. Each
					// receive timeout then triggers a full resend, ack wait included.
					Send(frame, millisecondTimeout, retryHandler, false);
					if (!receiver.ReceivedEvent.WaitOne(millisecondTimeout))
					{
						if (!retryHandler.CheckReceiveRetry(Strings.ErrorFrameRxTimeout))
						{
							throw new TimeoutException(Strings.ErrorFrameRxTimeout);
						}
					}
					else
					{
						break;
					}
				}

				return receiver.Frame;
			}
			finally
			{
				Thread.FrameReceived -= receiver.FrameReceived;
			}
		}

		public Frame SendAndReceiveEval(Frame frame, FrameEvaluatorDelegate evaluator)
		{
			return SendAndReceiveEval(frame, evaluator, 0, _defaultMillisecondTimeout, DefaultRetryHandler);
		}

		public Frame SendAndReceiveEval(Frame frame, FrameEvaluatorDelegate evaluator, int retryDelay)
		{
			return SendAndReceiveEval(frame, evaluator, retryDelay, _defaultMillisecondTimeout, DefaultRetryHandler);
		}

		public Frame SendAndReceiveEval(Frame frame, FrameEvaluatorDelegate evaluator, int retryDelay,
										IRetryHandler retryHandler)
		{
			return SendAndReceiveEval(frame, evaluator, retryDelay, _defaultMillisecondTimeout, retryHandler);
		}

		public Frame SendAndReceiveEval(Frame frame, FrameEvaluatorDelegate evaluator, int retryDelay,
										int millisecondTimeout)
		{
			return SendAndReceiveEval(frame, evaluator, retryDelay, millisecondTimeout, DefaultRetryHandler);
		}

		/// <summary>
		/// Each received frame is checked with the evaluator. Any result other than Error returns
		/// the frame, while Error counts as a retry and sends the frame again after retryDelay.
		/// Timeouts sleep the same delay before resending.
		/// </summary>
		public Frame SendAndReceiveEval(Frame frame, FrameEvaluatorDelegate evaluator, int retryDelay,
										int millisecondTimeout, IRetryHandler retryHandler)
		{
			retryHandler.ResetRetry();

			// Built with this manager and the evaluator. Unlike the other receive paths, no
			// handler is attached or detached here.
			var receiver = new EvalReceiveQueueHandler(this, evaluator);
			while (true)
			{
				Send(frame, millisecondTimeout, retryHandler, false);
				if (!receiver.ReceivedEvent.WaitOne(millisecondTimeout))
				{
					if (!retryHandler.CheckReceiveRetry(Strings.ErrorFrameRxTimeout))
					{
						throw new TimeoutException(Strings.ErrorFrameRxTimeout);
					}
					if (retryDelay > 0)
						System.Threading.Thread.Sleep(retryDelay);
					continue;
				}

				// Everything queued so far is drained, but only the first frame is evaluated and
				// returned. The rest are dropped.
				var f = receiver.DequeueAll().First();

				if (evaluator(this, f) != FrameEvaluatorResult.Error)
					return f;

				if (!retryHandler.CheckReceiveRetry(Strings.ErrorFrameFailed))
					throw new TimeoutException(Strings.ErrorFrameFailed);

				//Delay between retries & continue retry loop
				if (retryDelay > 0)
					System.Threading.Thread.Sleep(retryDelay);
			}
		}

		/// <summary>
		/// Writes a single zero byte with no stream lock, no mode check and no ack wait.
		/// </summary>
		public void SendNull()
		{
			try
			{
				Thread.Stream.Write(new byte[] { 0 });
			}
			catch (Exception ex)
			{
				LogExceptionCaught(ex);
				throw new CommunicationException(Strings.ErrorStreamClosed);
			}
		}
		public void BlockTransferStop()
		{
			Thread.BlockTransferStop();
		}

		 /// <summary>
		 /// Sets the thread's block source before the request is sent, then waits up to a fixed
		 /// 15000 ms per attempt, whatever the default timeout is. The result is the device's
		 /// file-system error from the BlockTransfer response.
		 /// </summary>
		 public Types.FileSystemError.ErrorEnum BlockTransferStartWrite(CommunicationThread.BlockSource blockSource, string fileName, uint length, bool overwrite, IRetryHandler retryHandler)
		{
			Thread.BlockWriteSource = blockSource;
			var resp = SendAndReceive<BlockTransfer>(BlockTransfer.Write(fileName, length, overwrite), 15000, retryHandler);
            return resp.ResponseError.Error;
		}
		
		/// <summary>
		/// The file size comes back through the ref parameter from the response's length field. The
		/// return value is the response's file-system error.
		/// </summary>
		public Types.FileSystemError.ErrorEnum BlockTransferStartRead(string fileName, ref uint fileSize, IRetryHandler retryHandler)
		{
			var resp = SendAndReceive<BlockTransfer>(BlockTransfer.Read(fileName), 15000, retryHandler);
			fileSize = resp.ResponseLength;
			return resp.ResponseError.Error;
			
		}
		#endregion Internal send, receive, and mix'n'match methods
	}
}
