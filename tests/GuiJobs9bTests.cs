using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device.Components;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Forms;
using Xunit;
using static Tests.GuiMainTests;
using Component = TELVENIA.Device.Component;
using Program = TELVENIA.GUI.Program;
using Strings = TELVENIA.GUI.Strings;

namespace Tests
{
    /// <summary>
    /// The jobs of the Configuration menu that edit the project's alarm groups, detectors and
    /// parameters, against the central stand-in: each from the main window of a Full demo,
    /// connected, with a detector the central holds.
    /// </summary>
    public class GuiJobs9bTests : GuiCentralTests
    {
        /// <summary>
        /// Connects and adds an optical smoke detector below the central; the save while
        /// connected gives it to the central.
        /// </summary>
        Component ConnectWithDetector(MainForm form)
        {
            Connect(form);
            var device = Program.DataManager.Device;
            var detector = AddComponent(device, "Hall", TypeCodes.Components.SRD_O, 1, device.CentralParent);
            detector.CurrentSignalNoisePair = detector.ReferenceSignalNoisePair = new SignalNoisePair(-60, -105);
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            return detector;
        }

        /// <summary>The detector's record as the central keeps it.</summary>
        ComponentData CentralRecord(uint id)
        {
            return State().Eeprom.Skip((int)id * 32).Take(32).ToArray();
        }

        [Fact]
        public void AlarmGroupsUntickedReachTheCentral()
        {
            StartCentral(Pin4711);
            var form = Start();
            var detector = ConnectWithDetector(form);
            Assert.Equal(ushort.MaxValue, (ushort)CentralRecord(detector.Id).AlarmGroupsCentral);

            // The detector reports to alarm group 2 only.
            WithDialogs(Item(form, "alarmGroupsToolStripMenuItem").PerformClick, f =>
            {
                if (!(f is AlarmGroupForm))
                    return false;
                var central = (DataGridView)f.Controls.OfType<TabControl>().Single().TabPages[1].Controls[0];
                for (int col = 1; col < central.ColumnCount; col++)
                    central.Rows[0].Cells[col].Value = col == 2;
                f.Controls.OfType<Button>().Single(b => b.Text == Strings.OK).PerformClick();
                return true;
            });

            Assert.Equal((ushort)0x0002, (ushort)detector.AlarmGroupsCentral);
            Assert.Equal((ushort)0x0002, (ushort)CentralRecord(detector.Id).AlarmGroupsCentral);
            Assert.False(Program.DataManager.IsDirty);
            Disconnect(form);
        }

        [Fact]
        public void SrdConfigurationChangesTheSelectedDetectorsTypeOnTheCentral()
        {
            StartCentral(Pin4711);
            var form = Start();
            var hall = ConnectWithDetector(form);
            var device = Program.DataManager.Device;
            var attic = AddComponent(device, "Attic", TypeCodes.Components.SRD_O, 2, device.CentralParent);
            attic.CurrentSignalNoisePair = attic.ReferenceSignalNoisePair = hall.ReferenceSignalNoisePair;

            object[] names = null, thermic = null;
            // Under the EN54 norm the buzzers are locked, which the dialog says as it opens. The
            // grid is sorted by name, so Attic comes first; it alone is selected and made optical
            // and thermal.
            var said = WithDialogs(Item(form, "sRDConfigurationToolStripMenuItem").PerformClick, Answer("OK"), f =>
            {
                if (!(f is SRDConfigForm))
                    return false;
                var grid = (DataGridView)f.Controls.Find("srdConfigGv", true).Single();
                grid.Sort(grid.Columns["nameCol"], System.ComponentModel.ListSortDirection.Ascending);
                names = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["nameCol"].Value).ToArray();
                grid.ClearSelection();
                grid.Rows[0].Cells["nameCol"].Selected = true;
                ((Button)f.Controls.Find("selectionBtn", true).Single()).PerformClick();
                Field<ContextMenuStrip>(f, "allCms").Items["oTToolStripMenuItem"].PerformClick();
                thermic = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["thermicCol"].Value).ToArray();
                ((Button)f.Controls.Find("okBtn", true).Single()).PerformClick();
                return true;
            });
            Assert.Equal(new object[] { "Attic", "Hall" }, names);
            Assert.Equal(new object[] { true, false }, thermic);
            Assert.Equal(string.Format(Strings.ErrorNoDetectorBuzzersNorm, device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.Norm>().CodeName), said[0]);
            Assert.Equal(TypeCodes.Components.SRD_OT, attic.TypeCode);
            Assert.Equal(TypeCodes.Components.SRD_O, hall.TypeCode);

            // Saving while connected gives the detectors to the central.
            WithDialogs(Item(form, "saveToolStripMenuItem").PerformClick, Answer("OK"));

            Assert.Equal(TypeCodes.Components.SRD_OT, CentralRecord(attic.Id).TypeCode.Code);
            Assert.Equal(TypeCodes.Components.SRD_O, CentralRecord(hall.Id).TypeCode.Code);
            Disconnect(form);
        }

        [Fact]
        public void DetectorSoundersUntickedAreSwitchedOffInTheProject()
        {
            StartCentral(Pin4711);
            var form = Start();
            var detector = (SRD4000)ConnectWithDetector(form);
            detector.AlarmIndicationEnabled = true;

            // The menu item is always hidden, so its handler is called as the item calls it.
            var item = Item(form, "detectorSoundersToolStripMenuItem");
            Assert.False(item.Available);
            object[] listed = null;
            WithDialogs(() => typeof(MainForm).GetMethod("SigDevToolStripMenuItemClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { item, EventArgs.Empty }), f =>
            {
                if (!(f is SensorBuzzerConfigForm))
                    return false;
                listed = ((CheckedListBox)f.Controls.Find("sensorList", true).Single()).CheckedItems.Cast<object>().ToArray();
                ((Button)f.Controls.Find("noneBtn", true).Single()).PerformClick();
                ((Button)f.Controls.Find("okBtn", true).Single()).PerformClick();
                return true;
            });

            Assert.Equal(new object[] { detector }, listed);
            Assert.False(detector.AlarmIndicationEnabled);
            Disconnect(form);
        }
    }
}
