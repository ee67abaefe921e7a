using System.ComponentModel;

using QuaraTro.Utilities;

namespace QuaraTro.Controls
{
    /// <summary>
    /// Lists work items with their number, name, state and enabled flag, updated as they change.
    /// </summary>
    public class WorkItemView : DataListView
    {
        /// <summary>
        /// The work items shown (null for none).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new BindingList<WorkItem> Items
        {
            get { return DataSource as BindingList<WorkItem>; }
            set { DataSource = value; }
        }
    }
}
