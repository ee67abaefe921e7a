using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// Runs a function on a worker thread behind a modal wait dialog that closes when the function
    /// returns or the time limit has passed. An exception from the function is shown in the dialog,
    /// which then stays open until the user closes it.
    /// </summary>
    public class FunctionWaitForm : WaitForm
    {
        public delegate void FunctionDelegate();

        private readonly int mTimeout;
        private readonly FunctionDelegate mFunction;
        private Stopwatch mStopwatch;
        private bool mSuccess;

        /// <param name="timeout">Time limit in milliseconds; 0 waits as long as the function runs.</param>
        /// <param name="text">The message shown while waiting.</param>
        /// <param name="function">The work.</param>
        public FunctionWaitForm(int timeout, string text, FunctionDelegate function)
        {
            mTimeout = timeout;
            mFunction = function;
            Text = text;
            Status = text;
            if (timeout > 0)
                ProgressBar.Maximum = timeout;
            else
                ProgressBar.Style = ProgressBarStyle.Marquee;
            Shown += (sender, e) => Run();
        }

        /// <summary>
        /// Shows the dialog while the function runs; true when it returned in time without an
        /// exception.
        /// </summary>
        public bool Start(IWin32Window owner)
        {
            ShowDialog(owner);
            return mSuccess;
        }

        private void Run()
        {
            mSuccess = false;
            mStopwatch = Stopwatch.StartNew();
            Reset();
            SynchronizationContext context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            var worker = new Thread(() =>
            {
                Exception error = null;
                try
                {
                    mFunction();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                context.Post(state => FunctionEnded(error), null);
            }) { IsBackground = true, Name = "FunctionWaitForm" };
            worker.Start();
        }

        private void FunctionEnded(Exception error)
        {
            // After a timeout or a close by the user the result no longer counts.
            if (IsFinished || IsDisposed)
                return;

            if (error == null)
            {
                mSuccess = true;
                Finished();
                return;
            }

            Finished(false);
            ProgressBar.Style = ProgressBarStyle.Continuous;
            ProgressBar.Value = ProgressBar.Minimum;
            Status = error.Message;
        }

        protected override void Tick()
        {
            if (mTimeout <= 0)
                return;

            long elapsed = mStopwatch.ElapsedMilliseconds;
            if (elapsed >= mTimeout)
            {
                Finished();
                return;
            }
            ProgressBar.Value = (int)elapsed;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (!IsFinished)
                Finished(false);
            base.OnFormClosed(e);
        }
    }
}
