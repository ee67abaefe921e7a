using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// A TextBox that shows a grey hint while it is empty and has no focus.
    /// </summary>
    public class HintTextBox : TextBox
    {
        private readonly Label mHintLabel;

        public HintTextBox()
        {
            // The hint is a child label placed over the text area. Clicking it moves the focus to
            // the box, because the label would otherwise take the click.
            mHintLabel = new Label { ForeColor = SystemColors.GrayText, BackColor = Color.Transparent, AutoSize = true, Location = new Point(1, 1), Cursor = Cursors.IBeam };
            mHintLabel.Click += (sender, e) => Focus();
            Controls.Add(mHintLabel);
        }

        [Localizable(true)]
        [DefaultValue("")]
        public string Hint
        {
            get { return mHintLabel.Text; }
            set { mHintLabel.Text = value; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateHint();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            UpdateHint();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            UpdateHint();
        }

        private void UpdateHint()
        {
            // These three overrides are the only places that update the hint. Setting Hint alone
            // does not change whether it is visible.
            mHintLabel.Visible = TextLength == 0 && !Focused;
        }
    }
}
