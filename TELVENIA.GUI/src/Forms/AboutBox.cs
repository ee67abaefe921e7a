using System.Drawing;
using System.Windows.Forms;
using QuaraTro.OEM;
using QuaraTro.Product;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// The Info box: the product's logo, name and version, and the OEM that sells it.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            IProduct product = Global.Get();
            IOEM oem = product.OEM;

            Text = product.FullName;
            Icon = product.Icon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 300);

            var logo = new PictureBox { Image = product.MainLogo, SizeMode = PictureBoxSizeMode.Zoom, Location = new Point(12, 12), Size = new Size(356, 80) };
            var productLabel = new Label
            {
                Name = "productLabel",
                Text = string.Format(Strings.AboutFmt, product.FullName, GetType().Assembly.GetName().Version),
                Location = new Point(12, 100),
                Size = new Size(356, 40),
            };
            var oemLabel = new Label
            {
                Name = "oemLabel",
                Text = string.Join("\n", new[] { oem.FullName, oem.Address, oem.Phone, oem.Fax, oem.SupportEmail }),
                Location = new Point(12, 148),
                Size = new Size(356, 100),
            };
            var okButton = new Button { Text = Strings.OK, DialogResult = DialogResult.OK, Location = new Point(293, 265), Size = new Size(75, 23) };

            Controls.AddRange(new Control[] { logo, productLabel, oemLabel, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
        }
    }
}
