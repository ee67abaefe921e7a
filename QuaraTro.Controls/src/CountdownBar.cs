using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// A bar that empties over Limit milliseconds from its creation or its last Reset.
    /// </summary>
    public class CountdownBar : ProgressBar
    {
        private readonly Stopwatch mStopwatch = Stopwatch.StartNew();
        private readonly Timer mTimer = new Timer { Interval = 100, Enabled = true };
        private long mLimit = 1000;

        public CountdownBar()
        {
            Maximum = 1000;
            mTimer.Tick += (sender, e) => Value = (int)(Remaining * 1000 / mLimit);
        }

        /// <summary>
        /// The time to count down, in milliseconds.
        /// </summary>
        [DefaultValue(1000L)]
        public long Limit
        {
            get { return mLimit; }
            set { mLimit = value > 0 ? value : 1; }
        }

        /// <summary>
        /// The milliseconds left, 0 once the time is up.
        /// </summary>
        [Browsable(false)]
        public long Remaining
        {
            get { return System.Math.Max(0, mLimit - mStopwatch.ElapsedMilliseconds); }
        }

        /// <summary>
        /// Starts counting down from Limit again.
        /// </summary>
        public void Reset()
        {
            mStopwatch.Restart();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
