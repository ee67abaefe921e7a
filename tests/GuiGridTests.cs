/*
 * Exercises the main window's component grid through a fresh MainWindow per test, which Dispose
 * releases afterwards. Controls are looked up by their names, and each test works on the project
 * the window already holds, with components named Kitchen, Cellar and Hall. RightClickHeader
 * stands in for a mouse click on a column header, so the header menu is prepared for that column
 * before its items are checked or clicked. The zone status test reads the tool bar popup after its
 * button is pressed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The component grid of the main window: its column header menu, editing a component's name
    /// and comment in place, and the zone status popup of the tool bar.
    /// </summary>
    public class GuiGridTests : IDisposable
    {
        readonly MainWindow _window = new MainWindow();
        readonly DataGridView _grid;

        public GuiGridTests()
        {
            _grid = _window.Find<DataGridView>("componentDataGridView");
        }

        public void Dispose()
        {
            _window.Dispose();
        }

        /// <summary>A right click on the column's header, as the grid reports it.</summary>
        void RightClickHeader(string column)
        {
            // The mouse position is placed 5 pixels inside the header's rectangle, and row index
            // -1 marks the click as a header click rather than a cell click.
            var header = _grid.GetColumnDisplayRectangle(_grid.Columns[column].Index, false);
            var args = new DataGridViewCellMouseEventArgs(_grid.Columns[column].Index, -1, 5, 5,
                new MouseEventArgs(MouseButtons.Right, 1, header.X + 5, header.Y + 5, 0));
            // OnColumnHeaderMouseClick is protected, so it is reached by reflection to raise the
            // grid's ColumnHeaderMouseClick as a real click would; DoEvents then runs the queued
            // window messages.
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_grid, new object[] { args });
            Application.DoEvents();
        }

        DataGridViewRow Row(string name)
        {
            // Single throws when no row or more than one row carries the name, so a missing or
            // duplicated name fails the test here.
            return _grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["NameCol"].Value == name);
        }

        [Fact]
        public void FixColumnFreezesAndFreesTheRightClickedColumn()
        {
            var fix = _window.Find<ToolStripMenuItem>("fixToolStripMenuItem");

            RightClickHeader("NameCol");
            Assert.False(fix.Checked);
            fix.PerformClick();
            Assert.True(_grid.Columns["NameCol"].Frozen);

            // After the first click the column is frozen, so its header menu now shows the item
            // checked, and a second click frees it.
            RightClickHeader("NameCol");
            Assert.True(fix.Checked);
            fix.PerformClick();
            Assert.False(_grid.Columns["NameCol"].Frozen);
        }

        [Fact]
        public void ExportAsCsvWritesNumberAndNameOfEveryRow()
        {
            var export = _window.Find<ToolStripMenuItem>("exportAscsvToolStripMenuItem");
            // The assertions expect Export to be offered from the number column's header only.
            RightClickHeader("CommentCol");
            Assert.False(export.Available);
            RightClickHeader("NumCol");
            Assert.True(export.Available);
            string path = Path.Combine(_window.Dir, "list.csv");

            MainWindow.Answer(export.PerformClick, MainWindow.FileName(path));

            // The lines are sorted ordinally, so the grid's row order does not matter; "0;" is a
            // row numbered 0 with an empty name.
            Assert.Equal(new[] { "0;", "1;Kitchen", "2;Cellar", "R1;Hall" }, File.ReadAllLines(path).OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void NameAndCommentAreEditedInTheGrid()
        {
            var kitchen = Program.DataManager.Device.Components.Single(c => c.Name == "Kitchen");
            // Clearing the flag first lets the last assertion show that the grid edits set it.
            Program.DataManager.SetDirty(false);

            // Each pass looks up Kitchen's row by its current name, so the comment edit finds the
            // row already renamed to Pantry.
            foreach (var edit in new[] { Tuple.Create("NameCol", "Pantry"), Tuple.Create("CommentCol", "above the door") })
            {
                // Entering the cell opens its editor, as a click on it does.
                _grid.CurrentCell = Row(kitchen.Name).Cells[edit.Item1];
                Assert.True(_grid.IsCurrentCellInEditMode);
                _grid.EditingControl.Text = edit.Item2;
                // EndEdit commits the editor's text to the component and returns false if the grid
                // rejects the value.
                Assert.True(_grid.EndEdit());
            }

            Assert.Equal("Pantry", kitchen.Name);
            Assert.Equal("above the door", kitchen.Comment);
            Assert.True(Program.DataManager.IsDirty);
        }

        [Fact]
        public void ZoneStatusPopupListsTheZonesAndSounderLines()
        {
            var device = Program.DataManager.Device;
            device.PhysicalZones[1].LineStatus = LineStatus.LineStatusFlags.Fault;

            _window.Find<ToolStripButton>("zoneStatusToolStripButton").PerformClick();

            var popup = _window.Find<ToolStripDropDown>("toolstripInfoPopup");
            Assert.True(popup.Visible);
            var lines = popup.Items.Cast<ToolStripItem>().Select(i => i.Text).ToList();
            // There is one line per physical zone, then one per sounder line, so the first sounder
            // line sits at index PhysicalZones.Count.
            Assert.Equal(device.PhysicalZones.Count + device.SounderLineStatus.Count, lines.Count);
            Assert.Equal(device.PhysicalZones[1].FullName + ": " + LineStatus.GetLineStatusFlagNames(LineStatus.LineStatusFlags.Fault), lines[1]);
            Assert.StartsWith(TELVENIA.GUI.Strings.SounderLine1 + ": ", lines[device.PhysicalZones.Count]);
            popup.Close();
        }
    }
}
