/*
 * A DataGridView column whose cells show event log direction icons: it starts with an
 * EventLogDirectionCell template and rejects any other template.
 */
using System;
using System.Windows.Forms;

namespace TELVENIA.GUI
{
    public class EventLogDirectionColumn : DataGridViewColumn
    {
        public EventLogDirectionColumn() : base(new EventLogDirectionCell()) { }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell is an event log direction cell.
                if (value == null ||
                    !(value is EventLogDirectionCell))
                {
                    // Null is rejected here as well, so the template can never be cleared.
                    throw new ArgumentException("Event log direction column may only contain event log direction cells!");
                }
                base.CellTemplate = value;
            }
        }
    }
}
