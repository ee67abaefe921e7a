using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using Xunit;
using static Tests.GuiMainTests;
using Component = TELVENIA.Device.Component;
using Program = TELVENIA.GUI.Program;

namespace Tests
{
    /// <summary>
    /// The component jobs that the context menu hides or the grid offers, against the
    /// central stand-in: the central holds a project with the repeater R1 under the central, the
    /// repeater R2 under R1 and the detector Kitchen under R1.
    /// </summary>
    public class GuiComponentGridTests : GuiCentralTests
    {
        readonly List<Frame> _sent = new List<Frame>();
        MainForm _form;
        Component _r1, _r2, _detector;

        /// <summary>
        /// Connects to a central with PIN 4711 (as an admin where asked, who may change parents),
        /// adds the components and saves the project, which writes them to the central. The frames
        /// the program sends from then on are kept.
        /// </summary>
        void Installed(bool admin = false)
        {
            StartCentral(Pin4711);
            Program.IsAdmin = admin;
            try
            {
                _form = Start();
            }
            finally
            {
                Program.IsAdmin = false;
            }
            WithDialogs(Item(_form, "connectToolStripMenuItem").PerformClick, Pin("4711"), Answer("Cancel"), Events(false));
            var device = Program.DataManager.Device;
            _r1 = AddComponent(device, "R1", TypeCodes.Components.Repeater, 129, device.CentralParent);
            _r2 = AddComponent(device, "R2", TypeCodes.Components.Repeater, 130, (IParent)_r1);
            _detector = AddComponent(device, "Kitchen", TypeCodes.Components.SRD_O, 1, (IParent)_r1);
            var channel = device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().AnalyzerChannel;
            foreach (var parent in new[] { device.CentralParent, (IParent)_r1, (IParent)_r2 })
                device.SignalStore.Current.SetNoise(parent, channel, new SignalStrength(-100));
            WithDialogs(Item(_form, "saveToolStripMenuItem").PerformClick, FileName(Path.Combine(_dir, "site.telvenia")), Answer("OK"));
            device.CommunicationManager.LogFrameSent += f => { lock (_sent) _sent.Add(f); };
        }

        DataGridView Grid
        {
            get { return (DataGridView)_form.Controls.Find("componentDataGridView", true).Single(); }
        }

        DataGridViewRow Row(Component component)
        {
            return Grid.Rows.Cast<DataGridViewRow>().Single(r => ((DisplayComponent)r.DataBoundItem).OriginalComponent == component);
        }

        /// <summary>
        /// Picks the entry shown as the text in the component's drop-down cell of the column, as a
        /// user does: the cell is entered, which opens its list, and the entry chosen.
        /// </summary>
        void Choose(Component component, string column, string text)
        {
            Grid.CurrentCell = Row(component).Cells[column];
            Application.DoEvents();
            var combo = (ComboBox)Grid.EditingControl;
            combo.SelectedIndex = combo.Items.Cast<object>().Select(combo.GetItemText).ToList().IndexOf(text);
            // As the list does when the entry is clicked.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        [Fact]
        public void ChangeStateCallsTheComponentFromTheChosenParent()
        {
            Installed();
            // A right click selects the row; the item stays hidden, so its handler is called as
            // the item would call it.
            var grid = Grid;
            var cell = grid.GetCellDisplayRectangle(0, Row(_detector).Index, false);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid,
                new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 2, cell.Y + 2, 0) });
            Application.DoEvents();
            var menu = Field<ContextMenuStrip>(_form, "componentContextMenuStrip");
            var item = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "contextChangeStateToolStripMenuItem");
            Assert.False(item.Available);
            menu.Close();

            var handler = typeof(MainForm).GetMethod("ContextChangeStateToolStripMenuItemClick", BindingFlags.NonPublic | BindingFlags.Instance);
            WithDialogs(() => handler.Invoke(_form, new object[] { item, EventArgs.Empty }), f =>
            {
                if (!(f is ChangeStateForm))
                    return false;
                ((ComboBox)f.Controls["ComboBoxNewState"]).SelectedItem = ChangeStateAction.ComponentState.Running;
                f.BeginInvoke((Action)((Button)f.Controls["ButtonChange"]).PerformClick);
                return true;
            });

            // The current parent is offered first; the first channel of the group answered.
            var call = Sent<AnalyzerCall>().Single();
            var channel = Program.DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.RadioNetwork.ChannelGroup>().Channels[0];
            Assert.Equal(new byte[] { 1, 129, (byte)ChangeStateAction.ComponentState.Running, (byte)channel },
                new[] { call.Payload[0], call.Payload[1], call.Payload[4], call.Payload[6] });
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is ChangeStateForm);
            Disconnect(_form);
        }

        [Fact]
        public void AZoneChosenInTheGridIsWrittenToTheCentralButRefusedWhenDisconnected()
        {
            Installed();
            var zones = Program.DataManager.Device.ActiveZones;
            var zone = _detector.Zone;
            var next = Row(_r1).Cells["NameCol"];

            // A list opened and closed without a pick keeps the zone, and the grid moves on.
            Grid.CurrentCell = Row(_detector).Cells["ZoneCol"];
            Application.DoEvents();
            ((ComboBox)Grid.EditingControl).DroppedDown = false;
            Grid.CurrentCell = next;
            Application.DoEvents();
            Assert.Same(next, Grid.CurrentCell);
            Assert.Same(zone, _detector.Zone);

            // The pick is taken: the grid moves on to the next cell selected.
            Choose(_detector, "ZoneCol", zones[3].FullName);
            Grid.CurrentCell = next;
            Application.DoEvents();
            Assert.Same(next, Grid.CurrentCell);
            WithDialogs(Item(_form, "saveToolStripMenuItem").PerformClick, Answer("OK"));
            Disconnect(_form);
            var said = WithDialogs(() => Choose(_detector, "ZoneCol", zones[1].FullName), Answer("OK"));

            Assert.Equal(TELVENIA.GUI.Strings.ErrorOnlyApplyWhenConnected, said.Single());
            Assert.Same(zones[3], _detector.Zone);
            Assert.Equal(zones[3].Id, State().Eeprom[32 * 1 + 14]);
        }

        [Fact]
        public void AnAdminMovesAComponentToAnotherParentButNotBelowItself()
        {
            Installed(true);

            Choose(_detector, "ParentCol", _r2.ToString());
            // R2 hangs below R1: R1 under R2 would make a cycle, so the choice is refused.
            Choose(_r1, "ParentCol", _r2.ToString());
            WithDialogs(Item(_form, "saveToolStripMenuItem").PerformClick, Answer("OK"));

            Assert.Same(_r2, _detector.Parent);
            Assert.Same(Program.DataManager.Device.CentralParent, _r1.Parent);
            var eeprom = State().Eeprom;
            Assert.Equal(new byte[] { 129, 130, 0 }, eeprom.Skip(32 * 1 + 17).Take(3).ToArray());
            Assert.Equal(new byte[] { 129, 0 }, eeprom.Skip(32 * 129 + 17).Take(2).ToArray());
            Disconnect(_form);
        }

        List<T> Sent<T>() where T : Frame
        {
            lock (_sent)
                return _sent.OfType<T>().ToList();
        }
    }
}
