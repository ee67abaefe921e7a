using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using QuaraTro.Controls;
using QuaraTro.Properties;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI
{
	/// <summary>
	/// UITypeEditor that shows a drop-down check list for selecting assistant feature flags.
	/// </summary>
	[Serializable]
	internal class AssistantFeaturesEditor : UITypeEditor
	{
		/// <summary>
		/// UITypeEditorEditStyle.Modal is an enum that indicates that a modal dialog box is shown when you click the ellipsis,
		/// Dropdown is an enum that indicates that a drop-down control is displayed when you click the arrow button on the property grid
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// The method is invoked by PropertyGrid to allow custom modification of the property
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Only a HashSet of flags is accepted; null or any other type throws instead of
			// showing the list.
			HashSet<AssistantFeatureFlag> currentValue = value as HashSet<AssistantFeatureFlag>;
			if (currentValue == null)
				throw new InvalidCastException();

			IWindowsFormsEditorService wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (wfes != null)
			{
				PropertyCustomCollection.PropertySpecDescriptor assistantPropertySpecDescriptor = (PropertyCustomCollection.PropertySpecDescriptor)context.PropertyDescriptor;

				var editorControl = new AdvancedCheckListEditorControl { BorderStyle = BorderStyle.FixedSingle };

				var items = new List<AdvancedCheckListEditorItem>();

				// Every value from 0 to 127 is offered as a checkbox, whether or not the enum
				// names it; each is pre-checked when already in the current set.
				for (int i = 0; i < 128; i++)
				{
					AssistantFeatureFlag flag = (AssistantFeatureFlag) i;
					string text = flag.ToDisplayString();
					bool check = currentValue.Contains(flag);

					var item = new AdvancedCheckListEditorItem(flag, true, check, text);

					items.Add(item);
				}

				editorControl.SetItems(items);

				bool doApplyValue = false;

				editorControl.OnEditConfirmed += (object o) =>
				{
					doApplyValue = true;
					wfes.CloseDropDown();
				};

				// DropDownControl blocks until the drop-down closes, so doApplyValue is read only
				// after the user has finished; any close other than the confirm event leaves it
				// false.
				wfes.DropDownControl(editorControl);

				if (doApplyValue)
				{
					// A new set is built rather than mutating currentValue, so an unconfirmed edit
					// never touches the original and the grid sees a changed reference on confirm.
					var result = new HashSet<AssistantFeatureFlag>();

					foreach (AdvancedCheckListEditorItem item in editorControl.GetCheckedItems())
					{
						result.Add ((AssistantFeatureFlag)item.Data);
					}

					value = result;
				}
			}

			// Without an editor service the input is returned unchanged.
			return value;
		}
	}
}
