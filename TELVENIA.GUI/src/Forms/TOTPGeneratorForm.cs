/*
 * Holds a date-time picker, three code labels and their copy buttons. On load, and when "Now" is
 * clicked, the time is reset to the current local time before GenerateCodes is called. Each copy
 * button puts its label's text on the clipboard.
 */
using System;
using System.Windows.Forms;

namespace TELVENIA.GUI.Forms
{
    public partial class TOTPGeneratorForm : Form
    {
        public TOTPGeneratorForm()
        {
            InitializeComponent();
        }

        private void ResetTime()
        {
            dtpTOTPTime.Value = DateTime.Now;
        }

        private void GenerateCodes()
        {
        }

        private void TOTPGeneratorForm_Load(object sender, EventArgs e)
        {
            dtpTOTPTime.Format = DateTimePickerFormat.Long;
            dtpTOTPTime.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            // Custom takes effect only after CustomFormat is set, which shows seconds in 24-hour
            // form.
            dtpTOTPTime.Format = DateTimePickerFormat.Custom;
            ResetTime();
            GenerateCodes();
        }

        private void btnNow_Click(object sender, EventArgs e)
        {
            ResetTime();
            GenerateCodes();
        }

        /// <summary>
        /// Regenerates for the time currently in the picker, without resetting it.
        /// </summary>
        private void btnGenerate_Click(object sender, EventArgs e)
        {
            GenerateCodes();
        }

        private void btnQuaraTroCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(lblQuaraTroCode.Text);
        }

        private void btnObdabexCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(lblObdabexCode.Text);
        }

        private void btnTempActivationCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(lblTempActivationCode.Text);
        }
    }
}
