/*
 * Provides a drop-down editor for FeatureBitsFSC values in a property grid. It shows a checked
 * list with one bracketed group header and one check box per editable flag, then waits for the
 * drop-down to close. After that it rebuilds the value from the checked flags and merges it with
 * two flags kept from the old value. FlagItem pairs each flag with its list index and supplies its
 * display name. The ItemCheck handler keeps the header from being toggled.
 */
using QuaraTro.Controls;

namespace TELVENIA.GUI {
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    using TELVENIA.Device.Types;
    using static TELVENIA.Device.Types.ComponentData;

    #endregion

    [Serializable]
    class FeatureBitsFSCEditor : UITypeEditor {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.DropDown;
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
            // Any other type, including null, is rejected with InvalidCastException.
            if (!(value is FeatureBitsFSC)) {
                throw new InvalidCastException();
            }

            var bits = (FeatureBitsFSC) value;

            var editorSvc = provider.GetService(typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without an editor service, no list is shown and the original value is returned
            // unchanged.
            if (editorSvc != null) {
                // The cast assumes the grid uses the QuaraTro custom property descriptors; any
                // other descriptor throws here.
                var propertyDescriptor = (QuaraTro.Properties.PropertyCustomCollection.PropertySpecDescriptor) context.PropertyDescriptor;

                var listbox = new CheckListEditorControl { BorderStyle = BorderStyle.FixedSingle };
                listbox.CheckedListBox.ItemCheck += CheckedListBox_ItemCheck;

                // Add all flags to the list with the correct value
                var allGroups = new[] {
                    new {
                        Name = Strings.FeatureBitsFSCGroupAll,
                        Flags = new[] {
                            FeatureBitsFSC.HbCheckReadyMode, FeatureBitsFSC.MaintenanceOverFSC1, FeatureBitsFSC.BS_Standard, FeatureBitsFSC.HbToFSC1,
                            FeatureBitsFSC.Shutdown, FeatureBitsFSC.HfPowerSave, FeatureBitsFSC.HfPower10dBm, FeatureBitsFSC.HfFilter,
                        }
                    }
                };

                foreach (var group in allGroups) {
                    string groupName = String.Format("[ {0} ]", group.Name);
                    // The header is added as Indeterminate. CheckedListBox_ItemCheck relies on
                    // that state to tell headers apart from flags.
                    listbox.CheckedListBox.Items.Add(groupName, CheckState.Indeterminate);

                    foreach (var flag in group.Flags) {
                        var item = new FlagItem(flag);
                        // Items.Add returns the new index, which is stored so the checked state
                        // can be read back after the drop-down closes. A flag starts checked when
                        // it is set in the current value.
                        item.Index = listbox.CheckedListBox.Items.Add(item, ((bits & flag) > 0));
                    }
                }

                // DropDownControl blocks until the user closes the drop-down.
                editorSvc.DropDownControl(listbox);

                // Update value with the selected flags
                bits = 0;
                // OfType skips the header strings. Because bits starts at zero, any flag left
                // unchecked is cleared.
                foreach (FlagItem item in listbox.CheckedListBox.Items.OfType<FlagItem>()) {
                    if (listbox.CheckedListBox.GetItemChecked(item.Index)) {
                        bits = bits | item.Flag;
                    }
                }

                // Since parts of the value can only be changed via other means,
                // preserve the bits above the byte from value and merge with edited part
                value = (((FeatureBitsFSC) value) & (FeatureBitsFSC.PsuIsNormallyClosed | FeatureBitsFSC.RadioAvailableOutputActive)) | bits;
            }

            // The merged value keeps only PsuIsNormallyClosed and RadioAvailableOutputActive from
            // the old value. For example, an old value with PsuIsNormallyClosed and HbToFSC1 set,
            // where the user checks only HfFilter, becomes PsuIsNormallyClosed | HfFilter.
            return value;
        }

        /// <summary>
        /// Flag items are added with a bool state, so only headers are Indeterminate. Putting their
        /// current state back into NewValue makes clicks on a header have no effect.
        /// </summary>
        private void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e) {
            // Ignore changes to groups
            if (e.CurrentValue == CheckState.Indeterminate) {
                e.NewValue = e.CurrentValue;
            }
        }

        private class FlagItem {
            public FlagItem(FeatureBitsFSC flag) {
                Flag = flag;
            }

            public FeatureBitsFSC Flag { get; private set; }
            public int Index { get; set; }

            public override string ToString() {
                // The display text comes from GetFeatureBitFSCNames, imported statically from
                // ComponentData.
                return GetFeatureBitFSCNames(Flag);
            }
        }
    }
}
