/*
 * Shows the device's V3 event-log store in a virtual-mode grid and lets the user add a binary log
 * file, export the entries as text or CSV, or clear the store. mEntries holds the list last taken
 * from the store. LoadEntries replaces it and resets the grid's row count, and the grid then pulls
 * each cell through GridCellValueNeeded, so the grid itself stores no values. Import and reset
 * change the store, mark the project data dirty through Program.DataManager and then call
 * LoadEntries. Export writes the lines GetLines builds from the same list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Product;
using TELVENIA.Device;
using TELVENIA.Device.EventLogV3;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// Shows the event log of a project: date, time, direction, decoded text and raw packet of
    /// each entry. The log can be saved as text or CSV, a central's event log file can be added
    /// to it, and it can be reset.
    /// </summary>
    public class EventLogForm : Form
    {
        private readonly Base mDevice;
        private readonly DataGridView mGrid;
        /// <summary>
        /// Starts as an empty list so the grid callback and GetLines have a list before the first
        /// LoadEntries. Each load replaces this reference with the store's list.
        /// </summary>
        private List<EventLogEntryBase> mEntries = new List<EventLogEntryBase>();

        public EventLogForm(Base device)
        {
            mDevice = device;

            Text = Strings.EventLog;
            Icon = Global.Get().Icon;
            ClientSize = new Size(900, 500);

            // With VirtualMode the grid keeps only a row count and asks GridCellValueNeeded for
            // each value it shows, so a long log is not copied into cells.
            mGrid = new DataGridView
            {
                Name = "eventGrid",
                Dock = DockStyle.Fill,
                VirtualMode = true,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            };
            // The order of these columns fixes the ColumnIndex cases in GridCellValueNeeded (0
            // date, 1 time, 2 direction, 3 text, 4 packet) and matches the CSV header in GetLines,
            // so a moved or added column must be changed in all three places.
            mGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Strings.ExcelHeaderDate, Width = 80 });
            mGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Strings.ExcelHeaderTime, Width = 70 });
            mGrid.Columns.Add(new EventLogDirectionColumn { HeaderText = Strings.ExcelHeaderDirection, Width = 30 });
            mGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Strings.ExcelHeaderText, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            mGrid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = Strings.ExcelHeaderPacket, Width = 200 });
            mGrid.CellValueNeeded += GridCellValueNeeded;

            var tools = new ToolStrip();
            tools.Items.Add(Strings.EventLogOpenBinaryTitle, null, delegate { OpenBinary(); });
            tools.Items.Add(Strings.EventLogSaveTXTTitle, null, delegate { Export(Strings.EventLogSaveTXTTitle, Strings.SaveTXTFilter, false); });
            tools.Items.Add(Strings.EventLogSaveCSVTitle, null, delegate { Export(Strings.EventLogSaveCSVTitle, Strings.SaveCSVFilter, true); });
            tools.Items.Add(Strings.EventLogReset, null, delegate { ResetLog(); });

            Controls.Add(mGrid);
            Controls.Add(tools);

            // Entries keep arriving while connected; they show when the window is next activated.
            Activated += delegate { LoadEntries(); };
            // Fills the grid once at construction, because Activated only fires later.
            LoadEntries();
        }

        /// <summary>
        /// The entries shown, in the order of the project's log.
        /// </summary>
        public IList<EventLogEntryBase> Entries
        {
            get { return mEntries; }
        }

        public void LoadEntries()
        {
            mEntries = mDevice.EventLogStoreV3.List;
            // Setting the count to zero first removes every row, so all rows are rebuilt and their
            // cells requested again, even when the new count equals the old one.
            mGrid.RowCount = 0;
            mGrid.RowCount = mEntries.Count;
        }

        /// <summary>
        /// Reading entry.Text may throw. Any exception becomes the device library's damaged-frame
        /// string, so one bad entry neither breaks the grid's drawing nor aborts an export.
        /// </summary>
        private static string GetText(EventLogEntryBase entry)
        {
            // A frame that cannot be decoded is still listed with its raw data.
            try
            {
                return entry.Text;
            }
            catch (Exception)
            {
                return TELVENIA.Device.Strings.FrameDamaged;
            }
        }

        private void GridCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // A row index past the current list leaves the cell empty instead of indexing out of
            // range.
            if (e.RowIndex >= mEntries.Count)
                return;
            EventLogEntryBase entry = mEntries[e.RowIndex];
            switch (e.ColumnIndex)
            {
                case 0: e.Value = entry.Time.ToShortDateString(); break;
                case 1: e.Value = entry.Time.ToLongTimeString(); break;
                case 2: e.Value = entry.Direction; break;
                case 3: e.Value = GetText(entry); break;
                // The grid shows RawText in the packet column, while the CSV export writes CSVData
                // for the same column.
                case 4: e.Value = entry.RawText; break;
            }
        }

        private void OpenBinary()
        {
            var ofd = new OpenFileDialog { Title = Strings.EventLogOpenBinaryTitle, Filter = Strings.EventLogSaveBinaryFilter };
            if (ofd.ShowDialog(this) != DialogResult.OK)
                return;
            // The whole chosen file is read into memory and handed to ImportBinary. Cancelling the
            // dialog changes nothing.
            ImportBinary(File.ReadAllBytes(ofd.FileName));
        }

        /// <summary>
        /// Adds the records of a central's event log file to the project's log.
        /// </summary>
        public void ImportBinary(byte[] data)
        {
            var errorBytes = new List<int>();
            var errorPackets = new List<int>();
            mDevice.EventLogStoreV3.ImportBinary(mDevice, data, errorBytes, errorPackets, false);
            // Sorting by date and then renumbering merges imported and existing records into one
            // date order with fresh numbers before the grid reloads.
            mDevice.EventLogStoreV3.SortByDate();
            mDevice.EventLogStoreV3.Renumber();
            Program.DataManager.SetDirty();
            LoadEntries();
        }

        private void Export(string title, string filter, bool csv)
        {
            var sfd = new SaveFileDialog
            {
                Title = title,
                Filter = filter,
                FileName = string.Format(Strings.EventLogFileNameFormat, DateTime.Now.ToString("yyyyMMdd")),
            };
            if (sfd.ShowDialog(this) != DialogResult.OK)
                return;
            try
            {
                // GetLines is enumerated while the file is written. A failure here shows a message
                // box with the exception text, and the form stays open.
                File.WriteAllLines(sfd.FileName, GetLines(csv));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Strings.ErrorSavingFile + Environment.NewLine + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The log as lines of text (tab separated) or CSV (semicolon separated, with a header).
        /// </summary>
        public IEnumerable<string> GetLines(bool csv)
        {
            // CSV output starts with one header line in the grid's column order. Text output has
            // no header.
            if (csv)
            {
                yield return string.Join(";", Strings.ExcelHeaderDate, Strings.ExcelHeaderTime, Strings.ExcelHeaderDirection,
                    Strings.ExcelHeaderText, Strings.ExcelHeaderPacket);
            }
            foreach (EventLogEntryBase entry in mEntries)
            {
                if (csv)
                    yield return string.Join(";", entry.Time.ToShortDateString(), entry.Time.ToLongTimeString(), entry.Direction,
                        "\"" + GetText(entry).Replace("\"", "\"\"") + "\"", entry.CSVData);
                else
                    yield return string.Join("\t", entry.Time, entry.Direction, GetText(entry));
            }
        }

        private void ResetLog()
        {
            // Only an answer of Yes clears the log. Closing or answering No leaves the store
            // untouched.
            if (MessageBox.Show(this, Strings.EventLogConfirmReset, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            mDevice.EventLogStoreV3.Clear();
            Program.DataManager.SetDirty();
            LoadEntries();
        }
    }
}
