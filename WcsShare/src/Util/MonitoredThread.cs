using System;
using System.Threading;
using log4net;
using WcsStrings;

namespace WcsShare.Util
{
	/// <summary>
	/// This class encapsulates a thread and provides a way to stop it again.
	/// </summary>
	public sealed class MonitoredThread
	{
		/// <summary>
		/// Wraps a thread that runs the action, then sleeps, in a loop until Stop is called.
		/// </summary>
		private readonly Thread mConsumerThread;
		private readonly ILog mLogger;
		private readonly string mName;
		private readonly Action mAction;
		private readonly int mSleepTime;
		private bool mAbort;

		public MonitoredThread(string name, Action action, int sleepTime = 100)
		{
			mLogger = LogManager.GetLogger(GetType());
			mAction = action;
			mConsumerThread = new Thread(DoWork);
			mName = name;
			mSleepTime = sleepTime;
			mAbort = false;
		}

		/// <summary>
		/// Starts the action on the thread.
		/// </summary>
		public void Start()
		{
			// A Thread object can be started only once, so calling Start again, even after Stop,
			// throws ThreadStateException.
			mConsumerThread.Start();
			mLogger.DebugFormat(Strings.MonitoredThreadStart, mName, mConsumerThread.ManagedThreadId);
		}

		/// <summary>
		/// Requests the thread to be stopped again. This method will block until the action has finished.
		/// </summary>
		public void Stop()
		{
			// A Stop call made while another Stop is still joining returns at once without
			// waiting.
			if (mAbort)
			{
				return;
			}

			mAbort = true;

			// Blocks until DoWork next checks mAbort. That can take the rest of one action run
			// plus up to mSleepTime ms.
			mConsumerThread.Join();

			mAbort = false;

			mLogger.DebugFormat(Strings.MonitoredThreadStop, mName, mConsumerThread.ManagedThreadId);
		}

		/// <summary>
		/// Runs the action and then sleeps for a while in this loop.
		/// </summary>
		private void DoWork()
		{
			while (!mAbort)
			{
				mAction();

				// The sleep comes after the action, so the first run happens as soon as the thread
				// starts. The value is in milliseconds.
				Thread.Sleep(mSleepTime);
			}
		}
	}
}
