/*
 * A dialog that asks for a numeric PIN and shows the serial number it belongs to in red. Each edit
 * of the text box is parsed, and OK is enabled only when the text is long enough and parses as a
 * uint. A valid value is stored in PIN. Clicking OK or pressing Return closes the dialog with
 * DialogResult.OK, after which the caller reads PIN.
 */
using System.Windows.Forms;
using TELVENIA.Device;

namespace TELVENIA.GUI.Forms
{
    public partial class PINEntry : Form
    {
        private readonly uint _serialNumber;

        public PINEntry(uint serialNumber)
        {
            InitializeComponent();
            Icon = QuaraTro.Product.Global.Get().Icon;
            _serialNumber = serialNumber;
            PIN = 0;
            // A uint has at most 10 digits, but a 10-digit text can still overflow, for example
            // "4294967296". TryParse then fails and OK stays disabled.
            pinBox.MaxLength = 10;
        }

        private void PINEntryLoad(object sender, System.EventArgs e)
        {
            serialNumberLabel.Text = string.Format("{0}", _serialNumber);
        }

        public uint PIN { get; private set; }

        private void OkButtonClick(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void PINBoxTextChanged(object sender, System.EventArgs e)
        {
            uint pin;

            // Both checks must pass. A short but valid number, such as "12" when the minimum is 4,
            // keeps OK disabled.
            if (pinBox.Text.Length >= Device.Parameter.System.PIN.MinimumLength &&
                uint.TryParse(pinBox.Text, out pin))
            {
                // PIN is only overwritten on valid input, so it keeps the last valid value while
                // the text is invalid.
                PIN = pin;
                okButton.Enabled = true;
            }
            else
                okButton.Enabled = false;

        }

        private void PINBoxKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode != System.Windows.Forms.Keys.Return)
                return;
            // Return follows the same validity rule as the OK button, so invalid text cannot be
            // confirmed from the keyboard.
            if (!okButton.Enabled)
                return;

            DialogResult = DialogResult.OK;
        }

        private void generateButton_Click(object sender, System.EventArgs e)
        {

        }

        private void pinBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits, backspace (character 8) and '.' reach the text box. Text that contains
            // a '.' fails the uint parse, so OK stays disabled.
            if (!char.IsDigit(e.KeyChar) && (e.KeyChar != (char)8) && (e.KeyChar != '.'))
                e.Handled = true;

        }
    }
}
