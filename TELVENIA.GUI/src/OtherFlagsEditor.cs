/*
 * Two drop-down property-grid editors let the user toggle individual bits of a flags value through
 * a checked list. Each EditValue builds a CheckListEditorControl, adds one FlagItem per selectable
 * flag with its check state taken from the incoming value, and shows it through the editor
 * service. After the drop-down closes, each listed bit is set or cleared from its check box and
 * the combined value is returned. The two editors differ only in the enum they edit, the flags
 * they offer and the integer width used for the bit arithmetic.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TELVENIA.Device;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Parameter.System;
using QuaraTro.Controls;
using QuaraTro.Properties;

namespace TELVENIA.GUI
{
    using EditorAttribute = System.ComponentModel.EditorAttribute;
#region Flag Editors
    [Serializable]
    internal class OtherFlagsEditor : UITypeEditor
    {
        /// <summary>
        /// A drop-down style makes the grid show an arrow button that opens the checked list below
        /// the property row.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // Only the OtherFlags enum is accepted; any other value type, including null, throws
            // rather than being edited.
            if (!(value is OtherFlags.ValueFlags))
                throw new InvalidCastException();

            OtherFlags.ValueFlags flags = (OtherFlags.ValueFlags)value;

            IWindowsFormsEditorService svc = 
                provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            // Without an editor service (for example outside a property grid) no list is shown and
            // the value is returned unchanged.
            if (svc != null)
            {
                var pinfo = (PropertyCustomCollection.PropertySpecDescriptor)context.PropertyDescriptor;
                CheckListEditorControl checls = new CheckListEditorControl(){BorderStyle = BorderStyle.FixedSingle};

                // Only these six flags appear in the list; bits of the value that are not listed
                // are never touched by the update loop below, so they keep their incoming state.
                OtherFlags.ValueFlags[] flags1 =
                {
                    OtherFlags.ValueFlags.ParticipantDisabled,
                    OtherFlags.ValueFlags.ServiceLEDBlink,
                    OtherFlags.ValueFlags.FBFEnable,
                    OtherFlags.ValueFlags.DisplayShortTexts,
                    OtherFlags.ValueFlags.DisplayOnDuringAlarm,
                    OtherFlags.ValueFlags.OptimizedTimingPeriod
                };

                foreach (var flgs in flags1)
                {
                    var flg = new FlagItem(flgs);
                    // Items.Add returns the item's position, stored so the check state can be read
                    // back after closing; the item starts checked when the flag shares any bit
                    // with the current value, e.g. a value containing ServiceLEDBlink checks that
                    // row.
                    flg.Index = checls.CheckedListBox.Items.Add(flg, (byte)(flags & flgs) > 0);
                }
                // DropDownControl blocks until the user closes the drop-down, so the loop below
                // sees the final check states.
                svc.DropDownControl(checls);
                foreach (var flg in checls.CheckedListBox.Items.OfType<FlagItem>())
                {
                    // Checked items OR their bit in and unchecked items AND it out; the byte cast
                    // keeps the arithmetic within eight bits.
                    if (checls.CheckedListBox.GetItemChecked(flg.Index))
                        flags = (OtherFlags.ValueFlags)(byte)(flags | flg.Flag);
                    else
                        flags = (OtherFlags.ValueFlags)(byte)(flags & ~flg.Flag);
                }
                value = flags;
            }
            return value;
        }

        /// <summary>
        /// Pairs one flag with its list position; ToString supplies the text shown in the list.
        /// </summary>
        private class FlagItem
        {
            public FlagItem(OtherFlags.ValueFlags flag)
            {
                Flag = flag;
            }
            public OtherFlags.ValueFlags Flag { get; private set; }
            public int Index { get; set; }
            public override string ToString()
            {
                return Flag.ToString();
            }
        }
    }

     [Serializable]
     internal class ParticipantAlarmIndicationEditor : UITypeEditor
     {
         public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
         {
             return UITypeEditorEditStyle.DropDown;
         }
         public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
         {
             if (!(value is ParticipantAlarmIndication.ValueFlags))
                 throw new InvalidCastException();

             ParticipantAlarmIndication.ValueFlags flags = (ParticipantAlarmIndication.ValueFlags)value;

             IWindowsFormsEditorService svc =
                 provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

             // Same flow as OtherFlagsEditor, but over the alarm indication flags and with 16-bit
             // arithmetic.
             if (svc != null)
             {
                 var pinfo = (PropertyCustomCollection.PropertySpecDescriptor)context.PropertyDescriptor;
                 CheckListEditorControl checls = new CheckListEditorControl() { BorderStyle = BorderStyle.FixedSingle };

                 ParticipantAlarmIndication.ValueFlags[] flags1 =
                 {
                     ParticipantAlarmIndication.ValueFlags.LED_SRD_O_BUZZER_ON,
                     ParticipantAlarmIndication.ValueFlags.LED_SRD_O_BUZZER_OFF,
                     ParticipantAlarmIndication.ValueFlags.LED_SRD_T_BUZZER_ON,
                     ParticipantAlarmIndication.ValueFlags.LED_SRD_T_BUZZER_OFF,
                     ParticipantAlarmIndication.ValueFlags.LED_SRD_OT_BUZZER_ON,
                     ParticipantAlarmIndication.ValueFlags.LED_SRD_OT_BUZZER_OFF,
                     ParticipantAlarmIndication.ValueFlags.LED_HFM,
                     ParticipantAlarmIndication.ValueFlags.LED_MCP,
                     ParticipantAlarmIndication.ValueFlags.Pulse_Sounder,
                     ParticipantAlarmIndication.ValueFlags.Pulse_Flasher,
                     ParticipantAlarmIndication.ValueFlags.Pulse_FlasherSounder
                       
                 };

                 foreach (var flgs in flags1)
                 {
                     var flg = new FlagItem(flgs);
                     // The ushort cast lets flags above the low byte be tested; a byte cast here
                     // would drop them.
                     flg.Index = checls.CheckedListBox.Items.Add(flg, (ushort)(flags & flgs) > 0);
                 }
                 svc.DropDownControl(checls);
                 foreach (var flg in checls.CheckedListBox.Items.OfType<FlagItem>())
                 {
                     if (checls.CheckedListBox.GetItemChecked(flg.Index))
                         flags = (ParticipantAlarmIndication.ValueFlags)(ushort)(flags | flg.Flag);
                     else
                         flags = (ParticipantAlarmIndication.ValueFlags)(ushort)(flags & ~flg.Flag);
                 }
                 value = flags;
             }
             return value;
         }

         /// <summary>
         /// Same role as the FlagItem in OtherFlagsEditor, typed for the alarm indication enum.
         /// </summary>
         private class FlagItem
         {
             public FlagItem(ParticipantAlarmIndication.ValueFlags flag)
             {
                 Flag = flag;
             }
             public ParticipantAlarmIndication.ValueFlags Flag { get; private set; }
             public int Index { get; set; }
             public override string ToString()
             {
                 return Flag.ToString();
             }
         }
     }
#endregion
}
