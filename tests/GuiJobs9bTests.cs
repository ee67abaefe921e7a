using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.SystemDefs.TELVENIA;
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
    }
}
