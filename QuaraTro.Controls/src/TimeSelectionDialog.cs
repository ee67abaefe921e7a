using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// Lets the user pick a date and time; Value holds the choice after OK.
    /// </summary>
    public class TimeSelectionDialog : Form
    {
        private readonly DateTimePicker mPicker;

        public TimeSelectionDialog(string title, DateTime value)
        {
            Text = title;
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            mPicker = new DateTimePicker
            {
                Location = new Point(12, 12),
                Width = 236,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = format.ShortDatePattern + " " + format.LongTimePattern,
                Value = value,
            };
            var okButton = new Button { Text = "OK", Location = new Point(92, 46), DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", Location = new Point(173, 46), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { mPicker, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;

            ClientSize = new Size(260, 81);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public DateTime Value
        {
            get { return mPicker.Value; }
        }
    }
}
