using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
   /// <summary>
   /// Grid that commits drop-down choices as soon as they are picked, lets DropdownCellValidating
   /// handlers veto them, and starts editing when a cell is entered.
   /// </summary>
   public sealed class DataGridView : System.Windows.Forms.DataGridView
   {
      public class DropdownCellValidatingEventArgs : CancelEventArgs
      {
         public DropdownCellValidatingEventArgs(DataGridViewCell cell)
         {
            Cell = cell;
         }

         public DataGridViewCell Cell { get; private set; }
      }

      public delegate void DropdownCellValidatingEventHandler(object sender, DropdownCellValidatingEventArgs e);
      public event DropdownCellValidatingEventHandler DropdownCellValidating;

      private bool _inDirtyChanged;

      public DataGridView()
      {
         DoubleBuffered = true;
         ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;

         CellEnter += DataGridViewCellEnter;
         CurrentCellDirtyStateChanged += DataGridView_CurrentCellDirtyStateChanged;
         CellMouseUp += DataGridView_CellMouseUp;
         EditingControlShowing += DataGridView_EditingControlShowing;
      }

      private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
      {
         var comboBox = e.Control as ComboBox;
         if (comboBox == null)
            return;
         // The editing control is reused from cell to cell, so it is subscribed once.
         comboBox.SelectionChangeCommitted -= ComboBox_SelectionChangeCommitted;
         comboBox.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;
         comboBox.DropDownClosed -= ComboBox_DropDownClosed;
         comboBox.DropDownClosed += ComboBox_DropDownClosed;
      }

      private void ComboBox_DropDownClosed(object sender, EventArgs e)
      {
         // Under Mono a list closed without a pick leaves the edit the same way, so Mono's commit
         // does not parse the text when another cell is selected. A pick has left it already.
         if (Type.GetType("Mono.Runtime") != null && IsCurrentCellInEditMode)
            CancelEdit();
      }

      private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
      {
         // Mono's combo box editing control never tells the grid that a pick made the cell dirty,
         // and its combo box cell cannot parse the shown text back into the item: there the pick
         // is validated as below and the picked item's value is written to the cell itself. The
         // edit is then left without Mono's commit, which would parse the text when the cell is
         // left, fail and keep the cell in edit mode.
         var cell = CurrentCell as DataGridViewComboBoxCell;
         var item = ((ComboBox)sender).SelectedItem;
         if (Type.GetType("Mono.Runtime") == null || cell == null || item == null)
            return;

         var args = new DropdownCellValidatingEventArgs(cell);
         if (DropdownCellValidating != null)
            DropdownCellValidating(this, args);

         if (!args.Cancel)
            cell.Value = string.IsNullOrEmpty(cell.ValueMember) ? item : TypeDescriptor.GetProperties(item)[cell.ValueMember].GetValue(item);
         CancelEdit();
      }

      private void DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
      {
          // CommitEdit and CancelEdit change the dirty state themselves, which would call back
          // into this handler. The flag blocks that re-entry and is cleared in finally even if a
          // handler throws.
          if (_inDirtyChanged)
             return;

         try
         {
            _inDirtyChanged = true;

            var column = Columns[CurrentCell.ColumnIndex];

            if (column is DataGridViewComboBoxColumn)
            {
               bool cancel = false;

               if (DropdownCellValidating != null)
               {
                  var args = new DropdownCellValidatingEventArgs(CurrentCell);

                  DropdownCellValidating(this, args);

                  cancel = args.Cancel;
               }

               // A cancelled choice reverts the cell to its value from before the edit.
               if(!cancel)
                  CommitEdit(DataGridViewDataErrorContexts.Commit);
               else
                  CancelEdit();
            }
         }
         finally
         {
            _inDirtyChanged = false;
         }
      }

      private void DataGridViewCellEnter(object sender, DataGridViewCellEventArgs e)
      {
         // Editing is skipped during multi-cell selection so that entering a cell does not break
         // the selection.
         if (SelectedCells.Count > 1)
            return;

         if (Columns[e.ColumnIndex].ReadOnly)
            return;

         // Opens the editor at once, so a drop-down shows its list on entry and a text cell has
         // its contents selected for overtyping.
         BeginEdit(false);

         if(EditingControl is DataGridViewComboBoxEditingControl)
         {
            var editingControl = (DataGridViewComboBoxEditingControl)EditingControl;
            editingControl.DroppedDown = true;
         }

         if(EditingControl is DataGridViewTextBoxEditingControl)
         {
            var editingControl = (DataGridViewTextBoxEditingControl)EditingControl;
            editingControl.SelectAll();
         }
      }

      private void DataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
      {
         // Index -1 is a header row or column. Ending the edit makes a checkbox click commit at
         // once instead of when the cell loses focus.
         if (e.ColumnIndex != -1 && e.RowIndex != -1 && Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewCheckBoxCell)
            EndEdit();
      }
   }
}
