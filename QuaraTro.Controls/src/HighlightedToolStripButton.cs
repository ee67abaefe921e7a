using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QuaraTro.Utilities;

namespace QuaraTro.Controls
{
    /// <summary>
    /// A tool strip button that, while HighlightEnabled is set, pulses its background between
    /// BaseColor and HighlightColor to draw the user's attention.
    /// </summary>
    public class HighlightedToolStripButton : ToolStripButton
    {
        private const int StepsPerPulse = 20;

        /// <summary>
        /// The Windows Forms timer ticks on the UI thread, so BackColor is set from that thread.
        /// </summary>
        private readonly Timer mTimer = new Timer();
        private int mStep;

        public HighlightedToolStripButton()
        {
            BaseColor = Color.Transparent;
            HighlightColor = SystemColors.Highlight;
            mTimer.Interval = 100;
            mTimer.Tick += (sender, e) =>
            {
                mStep = (mStep + 1) % StepsPerPulse;
                // The amount rises from 0 to 1 and back over StepsPerPulse ticks. Example: step 5
                // of 20 gives (1 - cos(π/2)) / 2 = 0.5, and step 10 gives 1. At 100 ms a pulse
                // lasts 2 s.
                double amount = (1 - Math.Cos(2 * Math.PI * mStep / StepsPerPulse)) / 2;
                BackColor = Small.Blend(BaseColor, HighlightColor, amount);
            };
        }

        public Color BaseColor { get; set; }

        public Color HighlightColor { get; set; }

        /// <summary>
        /// Milliseconds between two colour steps.
        /// </summary>
        [DefaultValue(100)]
        public int HighlightInterval
        {
            get { return mTimer.Interval; }
            // The timer rejects values below 1.
            set { mTimer.Interval = value; }
        }

        [DefaultValue(false)]
        public bool HighlightEnabled
        {
            get { return mTimer.Enabled; }
            set
            {
                // Switching on or off restarts at step 0 and restores BaseColor, so switching off
                // never leaves the button half highlighted.
                mTimer.Enabled = value;
                mStep = 0;
                BackColor = BaseColor;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
