using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.EventLogV3;
using TELVENIA.Device.Parameter.Maintenance;
using TELVENIA.Device.Project.Customer;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using TELVENIA.GUI.States.Manager;
using Xunit;
using Component = TELVENIA.Device.Component;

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
        private readonly StateManagerCentral mStateManager;
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "newforms-" + Guid.NewGuid().ToString("N"));

        public GuiNewFormsTests()
        {
            Global.Set(mProduct);
            mManager = new Manager(TypeCodes.Central.QuaraTro, mProduct.FullName, mProduct.FileExtension);
            Assert.True(mManager.New(true));
            Program.DataManager = mManager;
            mStateManager = new StateManagerCentral(new CommunicationManager(new CommunicationThread(), 1000, new RetryHandlerNever()), null, null);
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            mStateManager.Dispose();
            Directory.Delete(mDir, true);
        }

        private Component AddDetector(uint id)
        {
            var data = new ComponentData
            {
                Config = (ushort)0,
                AlarmGroups = AGroups.All,
                AlarmGroupsCentral = AGroups.All,
                TypeCode = new TELVENIA.Device.Types.TypeCode(TypeCodes.Components.SRD_T, 0),
                PhysicalId = 5000 + id,
                Zone = (byte)0,
                Priority = (ushort)0,
            };
            Component c = Component.Create(mManager.Device, data, id, "D" + id, "", "", mManager.Device.CentralParent);
            mManager.Device.Components.Add(c);
            return c;
        }

        [Fact]
        public void ProjectDataEditedIsKeptInTheSavedProject()
        {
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

        [Fact]
        public void AlarmGroupsTickedAreKeptInTheComponents()
        {
            Component d1 = AddDetector(1);
            Component d2 = AddDetector(2);
            mManager.SetDirty(false);
            using (var form = new AlarmGroupForm(mManager, mStateManager))
            {
                var tabs = form.Controls.OfType<TabControl>().Single();
                var groups = (DataGridView)tabs.TabPages[0].Controls[0];
                var central = (DataGridView)tabs.TabPages[1].Controls[0];
                // Row 0 is d1: it keeps only groups A1 and A3 (columns 1 and 3); d2 reports to A2 only.
                for (int col = 1; col < groups.ColumnCount; col++)
                {
                    groups.Rows[0].Cells[col].Value = col == 1 || col == 3;
                    central.Rows[1].Cells[col].Value = col == 2;
                }
                Assert.True(form.Apply());
            }
            Assert.Equal((ushort)0x0005, (ushort)d1.AlarmGroups);
            Assert.Equal(ushort.MaxValue, (ushort)d1.AlarmGroupsCentral);
            Assert.Equal(ushort.MaxValue, (ushort)d2.AlarmGroups);
            Assert.Equal((ushort)0x0002, (ushort)d2.AlarmGroupsCentral);
            Assert.True(mManager.IsDirty);
        }

        [Fact]
        public void MaintenanceIntervalStartsANewCycleToday()
        {
            var previous = mManager.Device.Parameters.GetParameter<Previous>();
            var next = mManager.Device.Parameters.GetParameter<Next>();
            TimeSpan cycle = next.CastedValue.Date - previous.CastedValue.Date;
            mManager.SetDirty(false);
            using (var form = new MaintenanceIntervalForm(mManager.Device, mStateManager))
            {
                form.ResetInterval();
                Assert.True(form.Apply());
            }
            Assert.Equal(DateTime.Today, previous.CastedValue.Date);
            Assert.Equal(DateTime.Today + cycle, next.CastedValue.Date);
            Assert.True(mManager.IsDirty);
        }

        [Fact]
        public void EventLogShowsAndExportsTheProjectsEntries()
        {
            Base device = mManager.Device;
            device.EventLogStoreV3.Add(new EventLogEntryText("started"), false);
            device.EventLogStoreV3.Add(new EventLogEntryFrame(device, DateTime.Now, new DeleteComponent(5).OriginalData, EventLogEntryBase.DirectionEnum.Sent), false);
            using (var form = new EventLogForm(device))
            {
                var grid = (DataGridView)form.Controls.Find("eventGrid", false).Single();
                Assert.Equal(2, grid.RowCount);
                Assert.Equal("started", grid.Rows[0].Cells[3].Value);
                Assert.Equal(new DeleteComponent(5).Decode(device), grid.Rows[1].Cells[3].Value);

                string[] csv = form.GetLines(true).ToArray();
                Assert.Equal(3, csv.Length);
                Assert.EndsWith(";" + device.EventLogStoreV3.List[1].CSVData, csv[2]);
            }
        }
    }
}
