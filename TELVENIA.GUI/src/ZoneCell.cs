/*
 * Combo box cell that, when painted in a row whose bound DisplayComponent has no Zone, hides its
 * drop-down and becomes read-only.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TELVENIA.GUI
{
    public class ZoneCell : DataGridViewComboBoxCell
    {
        private bool hasZone()
        {
            // Rows bound to another item type, or to no item, give null here and count as having
            // no zone.
            DisplayComponent dispComp = (this.OwningRow.DataBoundItem as DisplayComponent);
            if (dispComp == null) return false;
            return dispComp.Zone != null;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Index -1 marks a shared row, so shared rows are painted without these changes.
            if (this.OwningRow.Index != -1 && !hasZone())
            {
                this.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                this.ReadOnly = true;               
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
