/*
 * Shows a drop-down checklist for editing a FeatureBits value in a property grid. EditValue fills
 * the list with one bracketed header per group, followed by one checkbox per flag. A flag's box is
 * ticked when the current value has any of that flag's bits. The list is shown through the Windows
 * Forms editor service, and afterwards the checked FlagItems are OR-ed into a new value, while the
 * incoming value's bits under mask 0x88 are kept. The ItemCheck handler freezes the header rows.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TELVENIA.Device.Types;
using System.Collections.Generic;
using QuaraTro.Controls;


namespace TELVENIA.GUI
{
	[Serializable]
    class FeatureBitsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the grid show an arrow button that calls EditValue when clicked.
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any other type, null included, raises InvalidCastException before the provider is
            // used.
            if (!(value is ComponentData.FeatureBits))
            {
                throw new InvalidCastException();
            }

            ComponentData.FeatureBits nRefreshValue = (ComponentData.FeatureBits)value;

            IWindowsFormsEditorService service1 = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without the editor service no list is shown and the value is returned unchanged.
            if (service1 != null)
            {
                var PropertyDesc = (QuaraTro.Properties.PropertyCustomCollection.PropertySpecDescriptor)context.PropertyDescriptor;
                var control1 = new CheckListEditorControl()
                {
                    BorderStyle = BorderStyle.FixedSingle
                };
                control1.CheckedListBox.ItemCheck += CheckedListBox_ItemCheck;

                Dictionary<string, ComponentData.FeatureBits[]> groups;
                groups = new Dictionary<string, ComponentData.FeatureBits[]>() 
				{
					{Strings.FeatureBitsGroupAll, new ComponentData.FeatureBits[] { ComponentData.FeatureBits.AlarmBackupBuzzer, ComponentData.FeatureBits.AlarmBackupLed, ComponentData.FeatureBits.AlarmBlink, ComponentData.FeatureBits.HbToFSC1, ComponentData.FeatureBits.LocalAlarmBuzzer, ComponentData.FeatureBits.HfPowerSave, ComponentData.FeatureBits.HfPower10dBm, ComponentData.FeatureBits.HfFilter }},
				};

                foreach (var kvp in groups)
                {
                    string header = string.Format("[ {0} ]", kvp.Key);
                    // Headers start Indeterminate, the one state the ItemCheck handler locks, so
                    // they act as labels that cannot be toggled.
                    control1.CheckedListBox.Items.Add(header, CheckState.Indeterminate);
                    foreach (var flag in kvp.Value)
                    {
                        FlagItem item = new FlagItem(flag);
                        // Items.Add returns the row position, which is stored so the result loop
                        // can read this row's check state.
                        item.Index = control1.CheckedListBox.Items.Add(item, ((nRefreshValue & flag) > 0));
                    }
                }
                service1.DropDownControl(control1);
                // Cleared so that only the flags checked when the drop-down closes end up set.
                nRefreshValue = 0;
                foreach (var item in control1.CheckedListBox.Items.OfType<FlagItem>())
                {
                    if (control1.CheckedListBox.GetItemChecked(item.Index))
                        nRefreshValue |= item.Flag;
                }

                var v = (value as ComponentData.FeatureBits? ?? 0);
                // Example: incoming 0x89 with checked flags OR-ing to 0x02 gives (0x89 & 0x88) |
                // 0x02 = 0x8A.
                value = (v & (ComponentData.FeatureBits)0x88) | nRefreshValue;
            }
            return value;
        }

        private void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (e.CurrentValue == CheckState.Indeterminate)
            {
                // Reassigning the current state cancels the toggle. Flag rows are only ever
                // checked or unchecked, so they toggle normally.
                e.NewValue = e.CurrentValue;
            }
        }

        /// <summary>
        /// Pairs one flag with its list row position, and ToString supplies the row's visible text.
        /// </summary>
        class FlagItem
        {
            public FlagItem(ComponentData.FeatureBits flag)
            {
                this.Flag = flag;
            }
            public ComponentData.FeatureBits Flag { get; private set; }
            public int Index { get; set; }

            public override string ToString()
            {
                return ComponentData.GetFeatureBitNames(this.Flag);
            }
        }
    }
}
