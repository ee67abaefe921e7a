/*
 * Buffers text messages in memory and appends them to a file from a background thread, so callers
 * of Log don't wait on disk I/O. Log adds each message to a locked shared queue. The thread wakes
 * periodically, opens the file in append mode, and writes out a snapshot of the queue. Dispose
 * signals the thread and waits for its final flush.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace QuaraTro.Utilities
{
    public class DiskLogger : IDisposable
    {
        /// <summary>
        /// Shared between Log callers and the worker thread; every enqueue, copy and clear happens
        /// under a lock on this instance.
        /// </summary>
        private Queue<string> mLogQueue;

        private Thread mLogThread;

        private AutoResetEvent mLogThreadExitEvent;

        private string mLogFilename;

        private bool mLogEnabled;

        private bool mAddTimestamp;

        public DiskLogger()
        {
            mLogFilename = string.Empty;
            mLogEnabled = false;
            mAddTimestamp = false;

            mLogQueue = new Queue<string>();
            mLogThreadExitEvent = new AutoResetEvent(false);

            mLogThread = new Thread(LogThread);
            mLogThread.Name = "Disk Logger";
            // Background, so a logger that is never disposed does not keep the process alive.
            mLogThread.IsBackground = true;
            mLogThread.Start();
        }

        ~DiskLogger()
        {
            Dispose();
        }

        public string LogFilename
        {
            get
            {
                return mLogFilename;
            }
            set
            {
                string filename = value ?? string.Empty;
                if (filename.Equals(mLogFilename))
                    return;

                mLogFilename = filename;
            }
        }

        public bool LogEnabled
        {
            get
            {
                return mLogEnabled;
            }
            set
            {
                if (value == mLogEnabled)
                    return;

                mLogEnabled = value;
            }
        }

        public bool AddTimestamp
        {
            get
            {
                return mAddTimestamp;
            }
            set
            {
                if (value == mAddTimestamp)
                    return;

                mAddTimestamp = value;
            }
        }

        public void Log(string a_message)
        {
            // Messages logged while disabled are discarded, not kept for later.
            if (!mLogEnabled)
                return;

            lock (mLogQueue)
            {
                // The timestamp records when Log was called, which can be up to a wake interval
                // before the line is written.
                if (mAddTimestamp)
                    mLogQueue.Enqueue(string.Format("{0} {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), a_message));
                else
                    mLogQueue.Enqueue(a_message);
            }
        }

        #region IDispose Members

        public void Dispose()
        {
            // Clearing the thread reference makes later calls, including the one from the
            // finalizer, return without signalling again.
            if (mLogThread != null)
            {
                mLogThreadExitEvent.Set();
                mLogThread.Join();
                mLogThread = null;
            }
        }

        #endregion IDispose Members

        private void LogThread()
        {
            Queue<string> queue;
            // Wakes about every 100 ms and stops after one last pass once the exit event is set.
            bool exiting = false;
            while (!exiting)
            {
                exiting = mLogThreadExitEvent.WaitOne(100);
                // With no filename set, messages keep accumulating in the queue until one is
                // given.
                if (!string.IsNullOrEmpty(mLogFilename) && (mLogQueue.Count > 0))
                {
                    try
                    {
                        // The file is opened before the queue is copied, so if opening throws, the
                        // messages stay queued and are retried on the next pass.
                        using (StreamWriter streamWriter = new StreamWriter(mLogFilename, true, Encoding.UTF8))
                        {
                            queue = null;
                            // The lock is held only for the copy and clear, so Log callers are not
                            // blocked while the file is written.
                            lock (mLogQueue)
                            {
                                queue = new Queue<string>(mLogQueue);
                                mLogQueue.Clear();
                            }

                            foreach (string message in queue)
                            {
                                streamWriter.WriteLine(message);
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                }
            }
        }
    }
}
