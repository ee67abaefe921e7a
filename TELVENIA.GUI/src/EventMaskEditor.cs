/*
 * Edits status-flag masks in a property grid through a drop-down checklist. It accepts either a
 * SignalFilterValue, whose flags, forced flags and forbidden flags are all read, or a bare
 * ComponentStatusFlags value. The flags are shown in named groups, each group heading followed by
 * one checkbox per flag. Flags the filter forces on or forbids are shown locked in that state with
 * a tooltip. The edited value is rebuilt only when the checklist reports a confirmed edit, and it
 * keeps the type it came in with.
 */
using System;
using System.Collections.Generic;
using TELVENIA.GUI.Forms;

namespace TELVENIA.GUI
{
    [Serializable()]
    class EventMaskEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// Returning DropDown makes the property grid show a drop-down arrow, and EditValue then
        /// hosts its control in that drop-down area.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            bool isSignalFilter = value is Device.Parameter.SignalFilterValue;
            bool isFlags = value is Device.Types.ComponentStatus.ComponentStatusFlags;

            // A value of any other type is not edited but causes an InvalidCastException.
            if (!isSignalFilter && !isFlags)
                throw new InvalidCastException();

            Device.Types.ComponentStatus.ComponentStatusFlags data = Device.Types.ComponentStatus.ComponentStatusFlags.None;
            Device.Types.ComponentStatus.ComponentStatusFlags forcedFlags = Device.Types.ComponentStatus.ComponentStatusFlags.None;
            Device.Types.ComponentStatus.ComponentStatusFlags forbiddenFlags = Device.Types.ComponentStatus.ComponentStatusFlags.None;

            if (isSignalFilter)
            {
                Device.Parameter.SignalFilterValue value2 = (Device.Parameter.SignalFilterValue)value;
                data = value2.Filter;
                forcedFlags = value2.ForcedFlags;
                forbiddenFlags = value2.ForbiddenFlags;
            }
            else
            {
                // A bare flags value has no forced or forbidden masks, so both stay None and no
                // item is locked.
                data = (Device.Types.ComponentStatus.ComponentStatusFlags)value;
            }

            System.Windows.Forms.Design.IWindowsFormsEditorService _wfes = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;
            // Without an editor service no drop-down can be shown, and the incoming value is
            // returned unchanged.
            if (_wfes != null)
            {
                var pd = (QuaraTro.Properties.PropertyCustomCollection.PropertySpecDescriptor)context.PropertyDescriptor;

                QuaraTro.Controls.AdvancedCheckListEditorControl cl = new QuaraTro.Controls.AdvancedCheckListEditorControl() { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };

                Dictionary<string, Device.Types.ComponentStatus.ComponentStatusFlags[]> flagGroups = new Dictionary<string, Device.Types.ComponentStatus.ComponentStatusFlags[]>();
                flagGroups[Strings.ComponentStatusGroupAlarms] = new Device.Types.ComponentStatus.ComponentStatusFlags[] { Device.Types.ComponentStatus.ComponentStatusFlags.AllAlarms };
                flagGroups[Strings.ComponentStatusGroupBatteryFaults] = new Device.Types.ComponentStatus.ComponentStatusFlags[] {Device.Types.ComponentStatus.ComponentStatusFlags.FaultBatteryLowAny
                    , Device.Types.ComponentStatus.ComponentStatusFlags.WarningBatteryBS, Device.Types.ComponentStatus.ComponentStatusFlags.FaultMissingBatteryAny, Device.Types.ComponentStatus.ComponentStatusFlags.FaultEnergySourceAny };
                flagGroups[Strings.ComponentStatusGroupSmokeDetectorFaults] = new Device.Types.ComponentStatus.ComponentStatusFlags[] { Device.Types.ComponentStatus.ComponentStatusFlags.AllSmokeDetectorFaults};
                flagGroups[Strings.ComponentStatusGroupOthers] = new Device.Types.ComponentStatus.ComponentStatusFlags[] { Device.Types.ComponentStatus.ComponentStatusFlags.FaultRadioConnectionAny
                    , Device.Types.ComponentStatus.ComponentStatusFlags.FaultSabotage, Device.Types.ComponentStatus.ComponentStatusFlags.FaultIOM, Device.Types.ComponentStatus.ComponentStatusFlags.Shutdown};

                List<QuaraTro.Controls.AdvancedCheckListEditorItem> items = new List<QuaraTro.Controls.AdvancedCheckListEditorItem>();
                foreach (var flagGroup in flagGroups)
                {
                    // The group name becomes an unchecked item of its own, placed in the list just
                    // before that group's flags.
                    items.Add(new QuaraTro.Controls.AdvancedCheckListEditorItem(false, false, flagGroup.Key));
                    foreach (var f in flagGroup.Value)
                    {
                        string flagString = Device.Types.ComponentStatus.GetStatusFlagsNames(f, false, true, null);
                        // The test succeeds when any bit of f is set in data, so an entry that
                        // spans several bits shows as checked when even one of them is present.
                        bool flagIsChecked = ((data & f) != 0);
                        QuaraTro.Controls.AdvancedCheckListEditorItem cli = new QuaraTro.Controls.AdvancedCheckListEditorItem(f, true, flagIsChecked, flagString);
                        // Forced-on is checked first, so a flag that appears in both the forced
                        // and the forbidden mask is shown as forced on.
                        if ((f & forcedFlags) > 0)
                        {
                            cli.IsChecked = true;
                            cli.IsForced = true;
                            cli.Tooltip = Strings.EventEditorFlagForcedOn;
                        }
                        else if ((f & forbiddenFlags) > 0)
                        {
                            cli.IsChecked = false;
                            cli.IsForced = true;
                            cli.Tooltip = Strings.EventEditorFlagForcedOff;
                        }
                        items.Add(cli);
                    }
                }

                cl.SetItems(items);

                bool doApplyValue = false;
                // The flag is set only from the confirm event; if the drop-down closes any other
                // way, doApplyValue stays false and the original value is returned.
                cl.OnEditConfirmed += delegate(object o)
                {
                    doApplyValue = true;
                    _wfes.CloseDropDown();
                };

                // DropDownControl blocks until the drop-down closes, so the checked state is read
                // only after the user has finished.
                _wfes.DropDownControl(cl);

                if (doApplyValue)
                {
                    // The mask is rebuilt only from checked items, so any bit in the old value
                    // that no listed flag covers is not carried into the result.
                    data = Device.Types.ComponentStatus.ComponentStatusFlags.None;
                    var checkedItems = cl.GetCheckedItems();
                    foreach (var i in checkedItems)
                    {
                        // Only items whose Data is a flags value add bits to the mask.
                        if (i.Data is Device.Types.ComponentStatus.ComponentStatusFlags)
                            data |= (Device.Types.ComponentStatus.ComponentStatusFlags)i.Data;
                    }

                    // A SignalFilterValue input yields a new SignalFilterValue built from the
                    // combined flags, while a bare flags input yields the flags.
                    if (isSignalFilter)
                        value = new Device.Parameter.SignalFilterValue(data);
                    else
                        value = data;
                }
            }

            return value;
        }
    }
}
