/*
 * Edits the device's operation journal in a grid: loading copies every entry of
 * Program.DataManager.Device.OperationJournal into rows, and OK writes the rows back only when
 * mHasChanges is set, while Cancel just closes. Rows the user types get a number and the current
 * time from NumberTypedRow, which both CellEndEdit and UserAddedRow call, and mLastEntryNumber
 * holds the highest number so far. A right-click on a numbered row makes it the only selected row
 * and opens the context menu. The delete, timestamp and component actions then act on the row that
 * GetSelectedRow returns. Every edit path sets mHasChanges, and loading or saving clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.Controls;
using TELVENIA.Device;
using TELVENIA.Device.Components;

namespace TELVENIA.GUI.Forms
{
	public partial class OperationJournalForm : Form
	{
		#region Fields

		/// <summary>
		/// Highest entry number seen on load or handed out since then; the next typed row gets this
		/// plus one. For example, entries numbered 3, 7, 5 leave it at 7, so the next row becomes
		/// 8.
		/// </summary>
		private uint mLastEntryNumber = 0;
		/// <summary>
		/// The OK button reads this to decide whether to save.
		/// </summary>
		private bool mHasChanges;

		#endregion


		#region Constructors & Destructors

		public OperationJournalForm()
		{
			InitializeComponent();
		}

		#endregion


		#region Methods

		private void LoadOperationJournal()
		{
			// Auto-sizing of all columns and rows is switched off while the rows are filled, so
			// sizing is not redone for each cell as it is set; each mode is restored from these
			// backups afterwards.
			Dictionary<DataGridViewColumn, DataGridViewAutoSizeColumnMode> columnsAutoSizeModeBackup = new Dictionary<DataGridViewColumn, DataGridViewAutoSizeColumnMode>();

			foreach (DataGridViewColumn column in dgvJournal.Columns)
			{
				columnsAutoSizeModeBackup[column] = column.AutoSizeMode;
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			}

			DataGridViewAutoSizeRowsMode rowsAutoSizeModeBackup = dgvJournal.AutoSizeRowsMode;
			dgvJournal.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

			dgvJournal.Rows.Clear();
			if (Program.DataManager.Device.OperationJournal.Count > 0)
			{
				// All rows are added in one call and then filled by index in journal order.
				dgvJournal.Rows.Add(Program.DataManager.Device.OperationJournal.Count);

				int row = 0;
				mLastEntryNumber = 0;

				foreach (OperationJournalEntry entry in Program.DataManager.Device.OperationJournal)
				{
					DataGridViewRow r = dgvJournal.Rows[row];
					r.Cells[colNr.Index].Value = entry.Number;
					r.Cells[colDate.Index].Value = entry.Timestamp;
					r.Cells[colComponent.Index].Value = entry.Component;
					r.Cells[colComment.Index].Value = entry.Comment;
					r.Cells[colAuthor.Index].Value = entry.Author;

					// Keeps the maximum rather than the last number, so the journal's order does
					// not matter.
					if (entry.Number > mLastEntryNumber)
					{
						mLastEntryNumber = entry.Number;
					}

					row++;
				}
			}

			foreach (DataGridViewColumn column in dgvJournal.Columns)
			{
				column.AutoSizeMode = columnsAutoSizeModeBackup[column];
			}

			dgvJournal.AutoSizeRowsMode = rowsAutoSizeModeBackup;
			mHasChanges = false;
		}

		private void SaveOperationJournal()
		{
			// The journal is rebuilt from the grid, so rows deleted in the grid drop out of it.
			Program.DataManager.Device.OperationJournal.Clear();

			foreach (DataGridViewRow row in dgvJournal.Rows)
			{
				// Rows without a number are skipped; this covers the blank new-record row and rows
				// never typed into.
				if (row.Cells[colNr.Index].Value != null)
				{
					DateTime timestamp;

					// If the date cell does not hold a DateTime, the cast throws. The current time
					// is then used and also written back to the cell.
					try
					{
						timestamp = (DateTime)row.Cells[colDate.Index].Value;
					}
					catch
					{
						timestamp = DateTime.Now;
						row.Cells[colDate.Index].Value = timestamp;
					}

					// Text cells are trimmed, and a null cell becomes an empty string.
					Program.DataManager.Device.OperationJournal.Add(new OperationJournalEntry()
					{
						Number = (uint)row.Cells[colNr.Index].Value,
						Timestamp = timestamp,
						Component = ((string)row.Cells[colComponent.Index].Value ?? string.Empty).Trim(),
						Comment = ((string)row.Cells[colComment.Index].Value ?? string.Empty).Trim(),
						Author = ((string)row.Cells[colAuthor.Index].Value ?? string.Empty).Trim(),
					});
				}
			}

			Program.DataManager.SetDirty();
			mHasChanges = false;
		}

		private DataGridViewRow GetSelectedRow()
		{
			// Returns null unless exactly one row is selected and that row has a number, so the
			// menu actions never act on an unnumbered row.
			if (dgvJournal.SelectedRows.Count != 1) { return null; }

			DataGridViewRow row = dgvJournal.SelectedRows[0];
			if (row.Cells[colNr.Index].Value == null) { return null; }

			return row;
		}

		#endregion


		#region Events

		#region GUI

		private void bCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void bOK_Click(object sender, EventArgs e)
		{
			if (mHasChanges)
			{
				SaveOperationJournal();
			}
			Close();
		}

		/// <summary>
		/// When the user starts typing in the blank new-record row, .NET appends a fresh blank row
		/// and passes that one in e.Row, before the typed text is in the row above; that row is
		/// numbered when its cell edit ends. Mono raises this also when the new-record row is
		/// entered, and after committing the row above, even one left untouched: the row above is
		/// numbered only if something was typed into it, and only once.
		/// </summary>
		private void dgvJournal_UserAddedRow(object sender, DataGridViewRowEventArgs e)
		{
			// e.Row is the freshly appended blank row, so the row typed into sits just above it;
			// the range check covers the first row, where prevIndex is -1.
			int prevIndex = e.Row.Index - 1;

			if (prevIndex >= 0 && prevIndex < dgvJournal.Rows.Count)
			{
				NumberTypedRow(dgvJournal.Rows[prevIndex]);
			}

			mHasChanges = true;
		}

		/// <summary>
		/// A row typed into that has no number yet receives the next number and the current time.
		/// </summary>
		private void NumberTypedRow(DataGridViewRow row)
		{
			// A numbered row returns at once, so a row is numbered only once. A row whose every
			// cell converts to null or empty text is left unnumbered.
			if (row.Cells[colNr.Index].Value != null) { return; }
			if (row.Cells.Cast<DataGridViewCell>().All(c => string.IsNullOrEmpty(Convert.ToString(c.Value)))) { return; }

			mLastEntryNumber++;
			row.Cells[colNr.Index].Value = mLastEntryNumber;
			row.Cells[colDate.Index].Value = DateTime.Now;
		}

		private void OperationJournalForm_Load(object sender, EventArgs e)
		{
			LoadOperationJournal();
		}

		#endregion


		#region Context menus

		private void dgvJournal_MouseDown(object sender, MouseEventArgs e)
		{
			// Only a right-click on a cell or row header of a numbered row opens the menu.
			if (e.Button != MouseButtons.Right) { return; }

			System.Windows.Forms.DataGridView.HitTestInfo hti = dgvJournal.HitTest(e.X, e.Y);
			if (hti.RowIndex < 0) { return; }

			DataGridViewRow row = dgvJournal.Rows[hti.RowIndex];
			if (hti.Type != DataGridViewHitTestType.RowHeader && hti.Type != DataGridViewHitTestType.Cell) { return; }
			if (row.Cells[colNr.Index].Value == null) { return; }

			// The clicked row becomes the only selection so that GetSelectedRow finds it.
			dgvJournal.ClearSelection();
			row.Selected = true;

			cmsJournal.Show(dgvJournal, e.X, e.Y);
		}

		private void deleteEntryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DataGridViewRow row = GetSelectedRow();
			if (row == null) { return; }

			uint number = (uint)row.Cells[colNr.Index].Value;
			DateTime timestamp = (DateTime)row.Cells[colDate.Index].Value;
			string component = (string)row.Cells[colComponent.Index].Value;
			string author = (string)row.Cells[colAuthor.Index].Value;

			// Deletion asks for confirmation and only removes the grid row; the journal itself
			// changes when OK saves.
			DialogResult dr = MessageBox.Show(this, string.Format(Strings.OperationJournal_ConfirmDeletionFormat, number, timestamp.ToShortDateString(), timestamp.ToShortTimeString(), component, author), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dr == DialogResult.Yes)
			{
				dgvJournal.Rows.Remove(row);
				mHasChanges = true;
			}
		}

		private void editTimestampToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DataGridViewRow row = GetSelectedRow();
			if (row == null) { return; }

			uint number = (uint)row.Cells[colNr.Index].Value;
			DateTime timestamp = (DateTime)row.Cells[colDate.Index].Value;

			// The dialog starts at the row's current timestamp, and its value is written back only
			// when the dialog returns OK.
			TimeSelectionDialog dlg = new TimeSelectionDialog(string.Format(Strings.OperationJournal_TimestampSelectionFormat, number), timestamp);
			DialogResult dr = dlg.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				row.Cells[colDate.Index].Value = dlg.Value;
				mHasChanges = true;
			}
		}

		private void addComponentToolStripMenuItem_Click(object sender, EventArgs e)
		{
			DataGridViewRow row = GetSelectedRow();
			if (row == null) { return; }

			string comp = (string)row.Cells[colComponent.Index].Value;

			// Every device component is listed unchecked in a dropdown placed at the context
			// menu's top-left corner on screen.
			CheckListEditorControl clec = new CheckListEditorControl();
			DropDownForm dropdown = new DropDownForm(clec);
			foreach (Component component in Program.DataManager.Device.Components)
			{
				clec.CheckedListBox.Items.Add(component, false);
			}
			// Only the OK handler sets this, so closing the dropdown any other way leaves the cell
			// unchanged.
			bool okClicked = false;
			clec.OnOKClicked +=
				delegate(object s)
				{
					okClicked = true;
					dropdown.Close();
				};
			clec.OKButtonVisible = true;

			Point p = addComponentToolStripMenuItem.Owner.PointToScreen(new Point(0, 0));
			dropdown.DoDropDown(this, p);

			if (!okClicked) { return; }

			List<Component> sel = clec.CheckedListBox.CheckedItems.OfType<Component>().ToList();
			if (sel.Count <= 0) { return; }

			// New labels are appended to the existing text. For example, an existing "A" plus two
			// checked components gives "A, X, Y". Central components show their physical id and
			// others their zone's short name.
			List<string> components = new List<string>();
			if (!string.IsNullOrEmpty(comp))
			{
				components.Add(comp);
			}
			foreach (Component component in sel)
			{
				if (component is CentralComponent)
				{
					components.Add(string.Format("{0}/{1} ({2})", component.DisplayId, component.PhysicalId, DisplayComponent.GetTypeName(component)));
				}
				else
				{
					components.Add(string.Format("{0}/{1} ({2})", component.DisplayId, component.Zone.ShortName, DisplayComponent.GetTypeName(component)));
				}
			}

			row.Cells[colComponent.Index].Value = string.Join(", ", components);
			mHasChanges = true;
		}

		#endregion


		#region Data

		private void dgvJournal_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Each finished cell edit tries to number its row and marks a change, even if the
			// value stayed the same.
			NumberTypedRow(dgvJournal.Rows[e.RowIndex]);
			mHasChanges = true;
		}

		#endregion

		#endregion
	}
}
