/*
 * Writes log lines to a file on a background thread. Log stamps the time and an RX, TX or ST
 * prefix and queues a text delegate under a lock on the queue. The worker thread takes queued
 * entries in batches, calls each delegate and appends lines in CSV form (ticks;prefix;text) or
 * space-separated form. Entries are dropped while LogFileName is null or LogEnabled is false.
 * Dispose signals the exit event and waits for the thread to finish its last pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuaraTro.Utilities;
using TELVENIA.Device;
using TELVENIA.Data;
using TELVENIA.GUI;
using QuaraTro.Product;

using System.Linq;
using System.Threading;

namespace TELVENIA.GUI
{
    public class BaseDiskLogger: IDisposable
    {
        private class LogEntry
        {
            public DateTime Time { get; set; }
            public String Prefix { get; set; }
            /// <summary>
            /// Called on the log thread when the entry is written, so the text is built then, not
            /// when Log is called.
            /// </summary>
            public GetTextDelegate GetText { get; set; }
            public bool CSV { get; set; }
        }

        private Thread _logThread;
        private Queue<LogEntry> _logQueue = new Queue<LogEntry>();
        private AutoResetEvent _exitThreadEvent = new AutoResetEvent(false);

        public BaseDiskLogger()
        {
            LogFileName = null;
            LogEnabled = false;
            // A foreground thread started here runs until Dispose signals it, so an undisposed
            // logger keeps it alive.
            _logThread = new Thread(logThread) { Name = "Log thread" };
            _logThread.Start();
        }

        ~BaseDiskLogger()
        {
            Dispose();
        }

        public enum LogDirection { None, Receive, Transmit };

        protected void Log(LogDirection direction, String text, bool csv)
        {
            // Wraps the string in a delegate so both overloads share one queueing path.
            Log(direction, () => text, csv);
        }

        public delegate String GetTextDelegate();

        protected void Log(LogDirection direction, GetTextDelegate getText, bool csv)
        {
            if (LogFileName == null || !LogEnabled)
                return;

            // Taken at call time, so each written line carries the time it was queued, not the
            // time it was written.
            DateTime time = DateTime.Now;
            String dirStr;

            // For example, LogDirection.None falls to the default and gets "ST".
            switch (direction)
            {
                case LogDirection.Receive:
                    dirStr = "RX";
                    break;
                case LogDirection.Transmit:
                    dirStr = "TX";
                    break;
                default:
                    dirStr = "ST";
                    break;
            }
            lock (_logQueue)
            {
                _logQueue.Enqueue(new LogEntry { Time = time, Prefix = dirStr, GetText = getText, CSV = csv });
            }
        }

        public virtual String LogFileName { get; set; }

        public virtual bool LogEnabled { get; set; }

        private void logThread()
        {
            LogEntry[] buffer;
            bool exiting = false;
            while (!exiting)
            {
                // The queue is polled every 100 ms, and once more when exit is signalled, so
                // entries still queued then are written.
                exiting = _exitThreadEvent.WaitOne(100);
                if (LogFileName == null || !LogEnabled)
                    continue;
                // An empty queue skips opening the file.
                if (_logQueue.Count == 0)
                    continue;
                try
                {
                    // The file is opened and closed once per batch.
                    using (var writer = File.AppendText(LogFileName))
                    {
                        lock (_logQueue)
                        {
                            // The queue is copied and cleared under the lock, so Log callers wait
                            // only for the copy and not for file I/O.
                            buffer = _logQueue.ToArray();
                            _logQueue.Clear();
                        }
                        foreach (var entry in buffer)
                        {
                            String line;
                            if (entry.CSV)
                                line = String.Format("{0};{1};{2}", entry.Time.Ticks, entry.Prefix,
                                    entry.GetText().Replace(Environment.NewLine, " "));
                            else
                                line = String.Format("{0} {1} {2}", entry.Time, entry.Prefix, entry.GetText());

                            writer.WriteLine(line);

                        }
                    }
                }
                catch (Exception ex)
                {
                    // I/O and access errors pause writing for 60 seconds. Other exceptions,
                    // including those from getText, retry at the next poll. Entries already taken
                    // from the queue in that batch are not retried. The last pass does not pause.
                    if (!exiting && (ex is IOException || ex is UnauthorizedAccessException))
                        Thread.Sleep(60*1000);
                }
            }
        }

        public void Dispose()
        {
            // WaitOne then returns true, and the thread makes one final pass before leaving its
            // loop.
            _exitThreadEvent.Set();
            if (_logThread != null)
            {
                _logThread.Join();
                _logThread = null;
            }
        }
    }
}
