using System.Drawing;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
    /// <summary>
    /// A borderless popup that shows one control below a point, modal until it is closed, loses
    /// the focus or Escape is pressed.
    /// </summary>
    public class DropDownForm : Form
    {
        public DropDownForm(Control content)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            ClientSize = content.Size;
            content.Dock = DockStyle.Fill;
            Controls.Add(content);
        }

        /// <summary>
        /// Shows the popup with its top left corner at the screen location and returns when it has
        /// closed.
        /// </summary>
        public void DoDropDown(Control owner, Point location)
        {
            Location = location;
            ShowDialog(owner);
        }

        protected override void OnDeactivate(System.EventArgs e)
        {
            base.OnDeactivate(e);
            Close();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
                Close();
        }
    }
}
