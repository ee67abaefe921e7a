using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// Asks for a number such as a PIN; OK is enabled only for an input of digits whose count lies
    /// between minValue and maxValue.
    /// </summary>
    public class NumberInputForm : Form
    {
        private readonly TextBox mInput;

        /// <param name="title">The caption.</param>
        /// <param name="message">The question above the input.</param>
        /// <param name="hideinput">Shows the digits as password characters.</param>
        /// <param name="minValue">The fewest digits accepted.</param>
        /// <param name="maxValue">The most digits accepted.</param>
        public NumberInputForm(string title, string message, bool hideinput, uint minValue, uint maxValue)
        {
            Text = title;
            var messageLabel = new Label { Text = message, Location = new Point(12, 12), Size = new Size(296, 40) };
            mInput = new TextBox { Location = new Point(12, 56), Width = 296, UseSystemPasswordChar = hideinput, MaxLength = (int)maxValue };
            var okButton = new Button { Text = "OK", Location = new Point(152, 88), DialogResult = DialogResult.OK, Enabled = false };
            var cancelButton = new Button { Text = "Cancel", Location = new Point(233, 88), DialogResult = DialogResult.Cancel };
            mInput.TextChanged += (sender, e) =>
            {
                uint number;
                okButton.Enabled = mInput.TextLength >= minValue && mInput.TextLength <= maxValue
                    && mInput.Text.All(char.IsDigit) && uint.TryParse(mInput.Text, out number);
            };
            Controls.AddRange(new Control[] { messageLabel, mInput, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;

            ClientSize = new Size(320, 123);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Shows the dialog; true with the number entered when the user confirmed it with OK.
        /// </summary>
        public bool GetNumber(IWin32Window owner, out uint number)
        {
            number = 0;
            return ShowDialog(owner) == DialogResult.OK && uint.TryParse(mInput.Text, out number);
        }
    }
}
