/*
 * Wraps a CheckedListBox, exposed as a public field that callers fill directly. The All and None
 * buttons set the check state of every entry, and the OK button only raises OnOKClicked.
 */
using System;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    public partial class CheckListEditorControl : UserControl
    {
        public delegate void OKClickHandler(object sender);

        public event OKClickHandler OnOKClicked;

        public CheckListEditorControl()
        {
            InitializeComponent();
        }

        private void allButton_Click(object sender, EventArgs e)
        {
            // Loops by index over whatever Items holds at click time; an empty list does nothing.
            for (int i = 0; i < CheckedListBox.Items.Count; i++)
            {
                CheckedListBox.SetItemChecked(i, true);
            }
        }

        private void noneButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < CheckedListBox.Items.Count; i++)
            {
                CheckedListBox.SetItemChecked(i, false);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            RaiseOKClicked();
        }

        /// <summary>
        /// Public, so callers can raise the same event as an OK click without a click.
        /// </summary>
        public void RaiseOKClicked()
        {
            if (OnOKClicked != null)
                OnOKClicked(this);
        }

        public bool OKButtonVisible
        {
            // The getter follows WinForms Visible, which reads false while the control is not
            // shown, even after it was set to true.
            get { return okButton.Visible; }
            set { okButton.Visible = value;  }
        }
    }
}
