/*
 * An empty form with no controls, shown centred on its parent. Its client area is 0x26b by 0x167
 * (619 by 359) pixels, and it only disposes its component container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELVENIA.GUI.Forms {
    public class RadioNetwork : Form {

        public RadioNetwork() {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing) {
            if (disposing
                && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            base.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0x26b, 0x167);
            this.Name = "RadioNetwork";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "RadioNetwork";
            base.ResumeLayout(false);
        }

        private IContainer components = null;
    }
}
