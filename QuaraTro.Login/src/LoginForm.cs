/*
 * A fixed-size modal dialog that collects a user name and password. The caller may preset Username
 * and Password, shows the form with ShowDialog, and on DialogResult.OK reads both properties back
 * from the text boxes. The buttons' DialogResult values close the form, so no click handlers are
 * needed.
 */
using System;
using System.Windows.Forms;

namespace QuaraTro.Login
{
    /// <summary>
    /// Asks for a user name and a password; OK returns DialogResult.OK, Cancel DialogResult.Cancel.
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// TabIndex 0 to 3 makes Tab move from the user name to the password, then OK, then Cancel.
        /// </summary>
        private readonly TextBox usernameBox = new TextBox { Left = 100, Top = 12, Width = 200, TabIndex = 0 };
        private readonly TextBox passwordBox = new TextBox { Left = 100, Top = 42, Width = 200, TabIndex = 1, UseSystemPasswordChar = true };

        public LoginForm()
        {
            var okButton = new Button { Text = "OK", Left = 144, Top = 76, TabIndex = 2, DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", Left = 225, Top = 76, TabIndex = 3, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] {
                new Label { Text = "User name:", Left = 12, Top = 15, AutoSize = true },
                new Label { Text = "Password:", Left = 12, Top = 45, AutoSize = true },
                usernameBox, passwordBox, okButton, cancelButton });
            // Enter triggers OK and Escape triggers Cancel, and each closes the dialog with its
            // button's result.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(315, 111);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Runs once the form is visible; when a user name is already filled in, the caret
            // starts in the password box instead.
            Shown += (s, e) => (usernameBox.TextLength == 0 ? usernameBox : passwordBox).Focus();
        }

        /// <summary>
        /// The user name shown and entered.
        /// </summary>
        public string Username
        {
            get { return usernameBox.Text; }
            set { usernameBox.Text = value; }
        }

        /// <summary>
        /// The password shown (masked) and entered.
        /// </summary>
        public string Password
        {
            get { return passwordBox.Text; }
            set { passwordBox.Text = value; }
        }
    }
}
