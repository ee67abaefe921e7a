/*
 * Builds the project-data and about dialogs directly on a fresh project for the QuaraTro central,
 * with the product set through Global and Program.DataManager pointing at the same manager the
 * tests inspect. The project-data test sets a value through the property grid's descriptors, then
 * saves the project and reopens it with a second Manager to show the edit reaches disk. The about
 * test only reads label texts.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Project.Customer;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The dialogs MainForm opens for the project: built as their menu items build them, on a new
    /// project with no central connected.
    /// </summary>
    public class GuiNewFormsTests : IDisposable
    {
        private readonly IProduct mProduct = new AssTELVENIA();
        private readonly Manager mManager;
        /// <summary>
        /// A unique temporary directory per test, deleted with its files in Dispose.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "newforms-" + Guid.NewGuid().ToString("N"));

        public GuiNewFormsTests()
        {
            Global.Set(mProduct);
            mManager = new Manager(TypeCodes.Central.QuaraTro, mProduct.FullName, mProduct.FileExtension);
            // The new project must be created before any dialog is built on it.
            Assert.True(mManager.New(true));
            Program.DataManager = mManager;
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void ProjectDataEditedIsKeptInTheSavedProject()
        {
            // The flag is cleared first, so the dirty assertion below can only come from the edit.
            mManager.SetDirty(false);
            using (var form = new ProjectDataForm(mManager.Device))
            {
                var grid = form.Controls.OfType<PropertyGrid>().Single();
                // What the grid does when a value is typed in.
                TypeDescriptor.GetProperties(grid.SelectedObject)[typeof(CustomerName).FullName].SetValue(grid.SelectedObject, "ACME");
            }
            Assert.True(mManager.IsDirty);

            string path = Path.Combine(mDir, "p." + mProduct.FileExtension);
            Assert.True(mManager.SaveAs(path, Base.SyncDataFlags.None));
            var reopened = new Manager(TypeCodes.Central.QuaraTro, mProduct.FullName, mProduct.FileExtension);
            Assert.True(reopened.Open(path));
            // The value is read back by the parameter's type from the separately opened file.
            Assert.Equal("ACME", reopened.Device.Project.GetParameter<CustomerName>().Value);
        }

        [Fact]
        public void InfoShowsProductAndVersion()
        {
            using (var box = new AboutBox())
            {
                string text = box.Controls.Find("productLabel", false).Single().Text;
                Assert.Contains(mProduct.FullName, text);
                Assert.Contains(typeof(AboutBox).Assembly.GetName().Version.ToString(), text);
                Assert.Contains(mProduct.OEM.SupportEmail, box.Controls.Find("oemLabel", false).Single().Text);
            }
        }
    }
}
