using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// A "please wait" dialog with a running bar, closed by the code that opened it (Finished).
    /// </summary>
    public class PassiveWaitForm : WaitForm
    {
        public PassiveWaitForm(string message, string caption)
        {
            Text = caption;
            Status = message;
            ProgressBar.Style = ProgressBarStyle.Marquee;
        }

        public void SetMessage(string message)
        {
            Status = message;
        }
    }
}
