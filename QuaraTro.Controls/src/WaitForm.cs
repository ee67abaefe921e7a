using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// Modal wait dialog with a status line and a progress bar. Its timer calls Tick() while it
    /// runs; Reset() starts a wait, Finished() ends it and closes the dialog.
    /// </summary>
    public class WaitForm : Form
    {
        private readonly Label mStatusLabel;
        private readonly ProgressBar mProgressBar;
        private readonly Timer mTimer;

        public WaitForm()
        {
            mStatusLabel = new Label { Location = new Point(12, 12), Size = new Size(336, 32), AutoEllipsis = true };
            mProgressBar = new ProgressBar { Location = new Point(12, 50), Size = new Size(336, 23) };
            mTimer = new Timer { Interval = 100 };
            mTimer.Tick += (sender, e) => Tick();
            Controls.Add(mStatusLabel);
            Controls.Add(mProgressBar);

            ClientSize = new Size(360, 85);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected Label StatusLabel
        {
            get { return mStatusLabel; }
        }

        protected ProgressBar ProgressBar
        {
            get { return mProgressBar; }
        }

        protected Timer Timer
        {
            get { return mTimer; }
        }

        /// <summary>
        /// The text of the status line.
        /// </summary>
        public string Status
        {
            get { return mStatusLabel.Text; }
            set { mStatusLabel.Text = value; }
        }

        /// <summary>
        /// True once Finished has ended the wait, until the next Reset.
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Starts a (new) wait: the bar goes back to its minimum and the timer runs.
        /// </summary>
        public void Reset()
        {
            IsFinished = false;
            mProgressBar.Value = mProgressBar.Minimum;
            mTimer.Enabled = true;
        }

        /// <summary>
        /// Ends the wait and closes the dialog.
        /// </summary>
        public void Finished()
        {
            Finished(true);
        }

        /// <summary>
        /// Ends the wait: the timer stops, and the dialog closes when close is true. An open dialog
        /// stays for a message to the user, or for a Reset that waits again.
        /// </summary>
        public void Finished(bool close)
        {
            IsFinished = true;
            mTimer.Enabled = false;
            if (close)
                Close();
        }

        /// <summary>
        /// Called by the timer every 100 ms while the wait runs.
        /// </summary>
        protected virtual void Tick()
        {
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            mTimer.Enabled = false;
            base.OnFormClosed(e);
        }
    }
}
