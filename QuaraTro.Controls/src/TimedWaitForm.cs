using System.Diagnostics;
using System.Windows.Forms;

using QuaraTro.Utilities;

namespace QuaraTro.Controls
{
    /// <summary>
    /// Waits a fixed time, showing the time left, and then closes; the user may close it earlier.
    /// </summary>
    public class TimedWaitForm : WaitForm
    {
        private readonly int mMilliseconds;
        private Stopwatch mStopwatch;

        public TimedWaitForm(int milliseconds)
        {
            mMilliseconds = milliseconds;
            Text = "Please wait";
            ProgressBar.Maximum = milliseconds;
            Shown += (sender, e) =>
            {
                mStopwatch = Stopwatch.StartNew();
                Reset();
                Tick();
            };
        }

        public void Start(IWin32Window owner)
        {
            ShowDialog(owner);
        }

        protected override void Tick()
        {
            long elapsed = mStopwatch.ElapsedMilliseconds;
            if (elapsed >= mMilliseconds)
            {
                Finished();
                return;
            }

            ProgressBar.Value = (int)elapsed;
            Status = Small.FormatTime((uint)((mMilliseconds - elapsed + 999) / 1000));
        }
    }
}
