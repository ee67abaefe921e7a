using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using QuaraTro.Utilities.Shared;

namespace QuaraTro.Controls
{
    /// <summary>
    /// Runs a piece of work on a worker thread and is its progress receiver: a status line, a
    /// progress bar and a log of the messages. On success it closes by itself; after a failure
    /// (ProgressFinished(false) or an exception) it stays open with the log until the user closes
    /// it. While the work runs, closing only asks the work to abort.
    /// </summary>
    public class ProgressForm : Form, IProgressReceiver
    {
        public delegate void StartHandler(IProgressReceiver pr);

        private readonly StartHandler mStart;
        private readonly ControlProgressReceiver mReceiver;
        private readonly ListBox mLog;
        private readonly Button mButton;
        /// <summary>
        /// These fields are written on one thread and read on another (the worker and the UI),
        /// hence volatile.
        /// </summary>
        private volatile bool mRunning;
        private volatile bool mAbort;
        private bool mSuccess;

        public ProgressForm(StartHandler start)
        {
            mStart = start;
            var statusLabel = new Label { Location = new Point(12, 12), Size = new Size(396, 20), AutoEllipsis = true };
            var progressBar = new ProgressBar { Location = new Point(12, 36), Size = new Size(396, 23) };
            mLog = new ListBox { Location = new Point(12, 66), Size = new Size(396, 108), HorizontalScrollbar = true, IntegralHeight = false };
            mButton = new Button { Location = new Point(333, 182), Size = new Size(75, 23), Text = "Abort", Enabled = false };
            mButton.Click += (sender, e) => Close();
            Controls.AddRange(new Control[] { statusLabel, progressBar, mLog, mButton });
            mReceiver = new ControlProgressReceiver(statusLabel, progressBar, true);

            Text = "Please wait";
            ClientSize = new Size(420, 215);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// True when the work ended without an exception and its last ProgressFinished reported
        /// success.
        /// </summary>
        public bool Success
        {
            get { return mSuccess; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Success starts true. Only an exception or ProgressFinished(false) clears it, and a
            // later ProgressFinished(true) sets it again.
            mSuccess = true;
            mRunning = true;
            var worker = new Thread(() =>
            {
                try
                {
                    mStart(this);
                }
                catch (Exception ex)
                {
                    mSuccess = false;
                    Log(ex.Message);
                }
                // WorkEnded is queued to the UI thread after any Log calls the worker already
                // posted, so the log is complete before the button changes.
                BeginInvoke(new MethodInvoker(WorkEnded));
            }) { IsBackground = true, Name = "ProgressForm" };
            worker.Start();
        }

        private void WorkEnded()
        {
            mRunning = false;
            if (mSuccess)
            {
                // mRunning is already false, so OnFormClosing lets the form close.
                DialogResult = DialogResult.OK;
                return;
            }
            mButton.Text = "Close";
            mButton.Enabled = true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (mRunning)
            {
                // While the work runs, closing only raises AbortOperation; the work has to poll it
                // to stop. The button stays disabled after that.
                e.Cancel = true;
                mAbort = true;
                mButton.Enabled = false;
            }
            base.OnFormClosing(e);
        }

        private void Log(string message)
        {
            // This may be called from the worker thread, so the UI update is posted. TopIndex
            // scrolls to the new entry.
            BeginInvoke(new MethodInvoker(() => mLog.TopIndex = mLog.Items.Add(message)));
        }

        #region IProgressReceiver

        public void ProgressInit(int min, int max)
        {
            mReceiver.ProgressInit(min, max);
        }

        public void ProgressFinished(bool success)
        {
            mSuccess = success;
            mReceiver.ProgressFinished(success);
        }

        public void ProgressFinished(bool success, Exception ex)
        {
            if (ex != null)
                Log(ex.Message);
            ProgressFinished(success);
        }

        public void ProgressChanged(int value)
        {
            mReceiver.ProgressChanged(value);
        }

        public void ProgressMessageLogged(string message)
        {
            mReceiver.ProgressMessageLogged(message);
            Log(message);
        }

        public int CurrentProgress
        {
            get { return mReceiver.CurrentProgress; }
        }

        public bool CanAbort
        {
            // The button is only enabled while the work runs; the change is posted to the UI
            // thread.
            set { BeginInvoke(new MethodInvoker(() => mButton.Enabled = value && mRunning)); }
        }

        public bool AbortOperation
        {
            get { return mAbort; }
        }

        public void ShowError(string message)
        {
            mReceiver.ShowError(message);
            Log(message);
        }

        #endregion
    }
}
