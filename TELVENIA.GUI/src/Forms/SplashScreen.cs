using System.Drawing;
using System.Windows.Forms;
using QuaraTro.Product;

namespace TELVENIA.GUI.Forms {
    /// <summary>
    /// The window shown while the main window starts: the product's logo and name. MainForm
    /// closes it as soon as it or the connection setup loads.
    /// </summary>
    public class SplashScreen : Form {
        public SplashScreen() {
            IProduct product = Global.Get();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            ClientSize = new Size(400, 200);
            Text = product.FullName;
            Controls.Add(new PictureBox { Image = product.MainLogo, Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom });
            Controls.Add(new Label { Text = product.FullName, Dock = DockStyle.Bottom, Height = 40, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
