using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuaraTro.Product;
using TELVENIA.Device;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// Edits the project data of a device (customer, object and installer) in a property grid.
    /// Each change goes straight into the project and marks it unsaved.
    /// </summary>
    public class ProjectDataForm : Form
    {
        private readonly Base mDevice;

        public ProjectDataForm(Base device)
        {
            mDevice = device;

            Text = string.Format(Strings.PrintHeaderProjectData, DisplayComponent.GetTypeName(device.CentralComponent), device.CentralComponent.PhysicalId);
            Icon = Global.Get().Icon;
            ClientSize = new Size(420, 460);
            ShowInTaskbar = false;

            Controls.Add(new PropertyGrid
            {
                Name = "projectGrid",
                Dock = DockStyle.Fill,
                ToolbarVisible = false,
                PropertySort = PropertySort.Categorized,
                SelectedObject = device.Project,
            });

            mDevice.Project.PropertyChanged += ProjectPropertyChanged;
            FormClosed += delegate { mDevice.Project.PropertyChanged -= ProjectPropertyChanged; };
        }

        private void ProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Program.DataManager.SetDirty();
        }
    }
}
