/*
 * Holds one entry of the advanced check list: an optional Data object, a display label, a tooltip,
 * and the checkbox, checked and forced flags. It raises PropertyChanged when any of these changes.
 * Every setter compares the new value with the stored one and returns before raising the event
 * when nothing changed, which stops the editor control's two-way checkbox binding from looping.
 * The constructors write the fields directly and raise no events.
 */
using System.ComponentModel;

namespace QuaraTro.Controls
{
    // Contains the data that can be used for editing/viewing lists of selectable strings
    public class AdvancedCheckListEditorItem : INotifyPropertyChanged
    {
        /// <summary>
        /// With these defaults, an item made by the parameterless constructor is an unchecked,
        /// unforced checkbox with no label or data.
        /// </summary>
        private bool mIsCheckbox = true;
        private bool mIsChecked = false;
        private bool mIsForced = false;
        private object mData = null;
        private string mLabel = null;
        private string mTooltip = null;

        public bool IsCheckbox
        {
            get { return mIsCheckbox; }
            set
            {
                if (mIsCheckbox == value) return;
                mIsCheckbox = value;
                RaisePropertyChanged("IsCheckbox");
            }
        }

        public bool IsChecked
        {
            get { return mIsChecked; }
            set
            {
                if (mIsChecked == value) return;
                mIsChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public bool IsForced
        {
            get { return mIsForced; }
            set
            {
                if (mIsForced == value) return;
                mIsForced = value;
                RaisePropertyChanged("IsForced");
            }
        }

        public object Data
        {
            get { return mData; }
            set
            {
                // For object this is a reference comparison, so an equal but distinct boxed value
                // still counts as a change.
                if (mData == value) return;
                mData = value;
                RaisePropertyChanged("Data");
            }
        }

        public string Label
        {
            // Falls back to Data.ToString() and then to an empty string, so Label never returns
            // null, and setting it to null brings the fallback back. Changing Data alone raises
            // only the Data event, not Label.
            get
            {
                if (mLabel != null) return mLabel;
                if (Data != null) return Data.ToString();
                return string.Empty;
            }
            set
            {
                if (mLabel == value) return;
                mLabel = value;
                RaisePropertyChanged("Label");
            }
        }

        public string Tooltip
        {
            get { return mTooltip; }
            set
            {
                if (mTooltip == value) return;
                mTooltip = value;
                RaisePropertyChanged("Tooltip");
            }
        }

        public AdvancedCheckListEditorItem()
        {
        }

        public AdvancedCheckListEditorItem(object a_data, bool a_is_checkbox, bool a_is_checked)
        {
            mIsCheckbox = a_is_checkbox;
            mIsChecked = a_is_checked;
            mData = a_data;
            mLabel = null;
        }

        public AdvancedCheckListEditorItem(object a_data, bool a_is_checkbox, bool a_is_checked, string a_label)
        {
            mIsCheckbox = a_is_checkbox;
            mIsChecked = a_is_checked;
            mData = a_data;
            mLabel = a_label;
        }

        public AdvancedCheckListEditorItem(object a_data, bool a_is_checkbox, bool a_is_checked, bool a_is_forced, string a_label)
        {
            mIsCheckbox = a_is_checkbox;
            // A forced item always starts checked, whatever a_is_checked says. The other
            // constructors leave IsForced false.
            mIsChecked = a_is_checked || a_is_forced;
            mIsForced = a_is_forced;
            mData = a_data;
            mLabel = a_label;
        }

        // Used for checkbox item instantiation
        public AdvancedCheckListEditorItem(bool a_is_checkbox, bool a_is_checked, string a_label)
        {
            mIsCheckbox = a_is_checkbox;
            mIsChecked = a_is_checked;
            mData = null;
            mLabel = a_label;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed. It is callable from derived classes.
        /// </summary>
        protected void RaisePropertyChanged(string a_property_name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_property_name));
        }
    }
}
