/*
 * Shows a list of AdvancedCheckListEditorItem objects as a flow of widgets, with a checkbox for
 * each checkbox item and a bold label for each other item, and keeps each widget and its item in
 * step in both directions. SetItems builds the widgets and subscribes handlers, recording them in
 * mItems so that the next SetItems call can unsubscribe them. The All and None buttons change the
 * items, and the items' PropertyChanged events then update the checkboxes. Mouse moves over the
 * panel or its widgets drive a single tooltip. OK only raises OnEditConfirmed, so callers read the
 * result through GetItems or GetCheckedItems.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace QuaraTro.Controls
{
    public partial class AdvancedCheckListEditorControl : UserControl
    {
        private bool mEditingEnabled = true;
        public bool EditingEnabled
        {
            get { return mEditingEnabled; }
            // Returns early when nothing changes. btnOK is not touched, so OK stays usable while
            // editing is off.
            set
            {
                if (value == mEditingEnabled) return;
                mEditingEnabled = value;

                // Set controls according to being enabled or disabled.
                btnAll.Enabled = mEditingEnabled;
                btnNone.Enabled = mEditingEnabled;
                flpCheckList.Enabled = mEditingEnabled;
            }
        }

        /// <summary>
        /// For each item this holds its widget, the PropertyChanged handler subscribed to the item,
        /// and the CheckedChanged handler on the checkbox, which is null for label items. A lambda
        /// can only be unsubscribed with the same delegate instance, so keeping these instances is
        /// what lets SetItems detach them again.
        /// </summary>
        private Dictionary<AdvancedCheckListEditorItem, Tuple<Control, PropertyChangedEventHandler, EventHandler>> mItems =
            new Dictionary<AdvancedCheckListEditorItem, Tuple<Control, PropertyChangedEventHandler, EventHandler>>();

        public AdvancedCheckListEditorControl()
        {
            InitializeComponent();
        }

        // Populates the control with items.
        public void SetItems(IEnumerable<AdvancedCheckListEditorItem> a_items)
        {
            // Remove old items.
            foreach (var itemData in mItems)
            {
                // Only checkbox widgets had a CheckedChanged handler attached; label entries hold
                // null in Item3.
                if (itemData.Value.Item1 is CheckBox)
                {
                    CheckBox checkboxWidget = (CheckBox)itemData.Value.Item1;
                    checkboxWidget.CheckedChanged -= itemData.Value.Item3;
                }

                // Remove property changed event handler.
                itemData.Key.PropertyChanged -= itemData.Value.Item2;
            }
            flpCheckList.Controls.Clear();
            // Layout is suspended after the old widgets are cleared, so the new widgets are laid
            // out once when ResumeLayout runs at the end.
            flpCheckList.SuspendLayout();
            mItems.Clear();

            // Add new items.
            int totalHeightOfItems = 0;
            foreach (AdvancedCheckListEditorItem newItem in a_items)
            {
                Control eventWidget = null;
                PropertyChangedEventHandler propChangedEvent = null;
                EventHandler onChecked = null;

                // The widget kind is chosen only here. The handlers below do not react to
                // IsCheckbox, so a later change to it needs another SetItems call.
                if (newItem.IsCheckbox)
                {
                    CheckBox widgetCheckbox = new CheckBox
                    {
                        AutoSize = true,
                        Margin = new Padding(3, 0, 0, 0)
                    };
                    widgetCheckbox.Text = newItem.Label;
                    widgetCheckbox.Checked = newItem.IsChecked;
                    // A forced item shows a disabled checkbox that the user cannot change.
                    widgetCheckbox.Enabled = !newItem.IsForced;

                    eventWidget = widgetCheckbox;

                    // Keeps the checkbox in step with later item changes. Other property names,
                    // such as Tooltip or Data, are ignored.
                    propChangedEvent = (object o, System.ComponentModel.PropertyChangedEventArgs a) =>
                    {
                        if (a.PropertyName == "Label")
                        {
                            widgetCheckbox.Text = newItem.Label;
                        }
                        else if (a.PropertyName == "IsChecked")
                        {
                            widgetCheckbox.Checked = newItem.IsChecked;
                        }
                        else if (a.PropertyName == "IsForced")
                        {
                            widgetCheckbox.Enabled = !newItem.IsForced;
                        }
                    };
                    // The write-back does not loop. Setting IsChecked fires the handler above,
                    // which sets Checked, which fires this handler with the same value. The item's
                    // setter then returns early on the unchanged value and raises no second event.
                    onChecked = (object o, EventArgs a) =>
                    {
                        newItem.IsChecked = widgetCheckbox.Checked;
                    };
                    widgetCheckbox.CheckedChanged += onChecked;
                }
                else
                {
                    Label widgetLabel = new Label
                    {
                        AutoSize = true,
                    };
                    // Non-checkbox items appear as bold headings and follow only Label changes.
                    widgetLabel.Font = new Font(widgetLabel.Font, FontStyle.Bold);
                    widgetLabel.Text = newItem.Label;

                    eventWidget = widgetLabel;

                    propChangedEvent = (object o, System.ComponentModel.PropertyChangedEventArgs a) =>
                    {
                        if (a.PropertyName == "Label")
                        {
                            widgetLabel.Text = newItem.Label;
                        }
                    };
                }
                
                // Add the item to widgets.
                flpCheckList.Controls.Add(eventWidget);
                // Needed for tooltips on enabled widgets, which take the mouse moves before the
                // panel sees them.
                eventWidget.MouseMove += itemWidget_MouseMove;

                // Listen to events.
                newItem.PropertyChanged += propChangedEvent;

                // Store the tuple with event data.
                mItems[newItem] = new Tuple<Control, PropertyChangedEventHandler, EventHandler>(eventWidget, propChangedEvent, onChecked);

                totalHeightOfItems += eventWidget.Height;
            }

            // Make the control smaller if the items need less height than the flow panel offers.
            totalHeightOfItems += flpCheckList.Padding.Vertical + flpCheckList.Margin.Vertical;
            // Example: three widgets 17 high plus 6 of padding and margin give 57. With a client
            // height of 120 the delta is -63, and the control shrinks by 63. A positive delta
            // leaves the height unchanged, so the control is never grown here. A later SetItems
            // with more items starts from the shrunk height.
            int heightDelta = totalHeightOfItems - flpCheckList.ClientSize.Height;
            if (heightDelta < 0)
            {
                this.Height += heightDelta;
            }

            flpCheckList.ResumeLayout();
        }

        /// <summary>
        /// Sums the item widget heights, the panel's vertical padding and margin, and the button
        /// panel height, then raises the result to at least MinimumSize.Height. Example: two items
        /// of 17 plus 6 plus a 30-high button panel give 70, which is below a minimum of 100, so
        /// 100 is returned. Unlike SetItems, it does not resize the control.
        /// </summary>
        public int GetPreferredHeight()
        {
            int out_height = 0;
            foreach (Control c in flpCheckList.Controls)
            {
                out_height += c.Height;
            }
            out_height += flpCheckList.Padding.Vertical + flpCheckList.Margin.Vertical;
            out_height += pButtons.Height;

            if (out_height < this.MinimumSize.Height)
            {
                // If below minimum height, return that.
                return this.MinimumSize.Height;
            }
            return out_height;
        }

        public IEnumerable<AdvancedCheckListEditorItem> GetItems()
        {
            // Returns a copied list, so a later SetItems does not change what the caller holds.
            return mItems.Keys.ToList();
        }

        public IEnumerable<AdvancedCheckListEditorItem> GetCheckedItems()
        {
            // Label items are left out even if their IsChecked is true.
            return mItems.Keys.Where((i) => i.IsCheckbox && i.IsChecked).ToList();
        }

        // Handler logic for triggering an action when OK is pressed.
        public delegate void EditConfirmedHandler(object sender);
        public event EditConfirmedHandler OnEditConfirmed;

        private void RaiseEditConfirmed()
        {
            // With no subscribers, pressing OK has no effect.
            if (OnEditConfirmed != null)
                OnEditConfirmed(this);
        }

        private void SetAllChecked(bool a_checked)
        {
            foreach (AdvancedCheckListEditorItem item in mItems.Keys)
            {
                // Label items and forced items are skipped. Each changed item raises
                // PropertyChanged, which updates its checkbox through the handler built in
                // SetItems.
                if (item.IsCheckbox && !item.IsForced)
                {
                    item.IsChecked = a_checked;
                }
            }
        }

        // Button event handling
        private void btnAll_Click(object sender, EventArgs e)
        {
            SetAllChecked(true);
        }

        private void btnNone_Click(object sender, EventArgs e)
        {
            SetAllChecked(false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            RaiseEditConfirmed();
        }

        /// <summary>
        /// The widget whose tooltip is shown now, or null. It lets repeated moves within one widget
        /// skip showing the tooltip again.
        /// </summary>
        private Control mCurrentTooltipWidget;

        // Enabled widgets take the mouse moves themselves; pass them on in panel coordinates.
        private void itemWidget_MouseMove(object sender, MouseEventArgs e)
        {
            Control widget = (Control)sender;
            // Example: a move at (5, 3) in a widget at Left 3, Top 40 is passed on as (8, 43).
            flpCheckList_MouseMove(flpCheckList, new MouseEventArgs(e.Button, e.Clicks, e.X + widget.Left, e.Y + widget.Top, e.Delta));
        }

        private void flpCheckList_MouseMove(object sender, MouseEventArgs e)
        {
            // GetChildAtPoint returns null over the gaps between widgets, and that case falls
            // through to hiding the tooltip.
            Control newWidget = flpCheckList.GetChildAtPoint(e.Location);

            if (newWidget != null)
            {
                if (newWidget == mCurrentTooltipWidget)
                {
                    // Nothing to do.
                    return;
                }

                // Find the right item.
                foreach(var item in mItems)
                {
                    if (item.Value.Item1 == newWidget)
                    {
                        if (string.IsNullOrEmpty(item.Key.Tooltip))
                        {
                            // An item without tooltip text hides any tooltip still shown for the
                            // previous widget.
                            break;
                        }

                        mCurrentTooltipWidget = newWidget;
                        // Shown 40 pixels in from the widget's left edge and at its bottom edge.
                        ttItemTooltip.Show(item.Key.Tooltip, newWidget, 40, newWidget.Height);
                        return;
                    }
                }
            }

            // Reached when the pointer is over no widget, over a widget not found in mItems, or
            // over one without tooltip text.
            if (mCurrentTooltipWidget != null)
            {
                ttItemTooltip.Hide(mCurrentTooltipWidget);
                mCurrentTooltipWidget = null;
            }
        }
    }

}
