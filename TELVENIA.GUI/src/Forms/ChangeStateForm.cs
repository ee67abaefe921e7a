/*
 * A dialog that changes the state of one component. On load it fills a label with info text from
 * ChangeStateAction, lists the device's parents as senders and lists the selectable states. Change
 * runs ChangeStateAction.ChangeState inside a modal progress form, then closes on success or shows
 * a red retry prompt on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;

#pragma warning disable 1591

namespace TELVENIA.GUI.Forms
{
	internal sealed partial class ChangeStateForm : Form
	{
		private readonly Component mCurrentComponent;
		private readonly Manager mCurrentManager;
		private readonly ChangeStateAction mChangeStateAction;


		public ChangeStateForm(Component target, Manager dataManager)
		{
			// Uses the same check that callers can run beforehand: null, parent components and IO
			// modules are rejected. dataManager is not checked here.
			if(!IsValidForComponent(target))
				throw new ArgumentException("invalid component", "target");
			
			mCurrentComponent = target;
			mCurrentManager = dataManager;

			mChangeStateAction = new ChangeStateAction();

			InitializeComponent();
		}

		public static bool IsValidForComponent(Component target)
		{
			return 
				target != null &&
				!target.IsParent &&
				!(target is IOModule);
		}


		private void ButtonAbort_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ChangeStateForm_Load(object sender, EventArgs e)
		{
			LabelInfo.Text = mChangeStateAction.GetInfoText(
				(Device.Types.LogId)mCurrentComponent.Id, mCurrentComponent.Name);

			ComboBoxFrom.DataSource = GetValidParents(mCurrentComponent, mCurrentManager.Device);
			ComboBoxNewState.DataSource = ChangeStateAction.GetValidStates();
		}

		private void ButtonChange_Click(object eventSender, EventArgs e)
		{
			// The selected value's string form must match a ComponentState name, or Enum.Parse
			// throws.
			ChangeStateAction.ComponentState newState = (ChangeStateAction.ComponentState) Enum.Parse(
				typeof(ChangeStateAction.ComponentState), ComboBoxNewState.SelectedValue.ToString());
			IParent sender = (IParent)ComboBoxFrom.SelectedValue;
			bool assumeDecomissioned = CheckBoxAssume.Checked;

			// The delegate uses the values read from the controls above, not the controls
			// themselves.
			QuaraTro.Controls.ProgressForm f = new QuaraTro.Controls.ProgressForm(
				delegate(QuaraTro.Utilities.Shared.IProgressReceiver pr)
				{
					mChangeStateAction.ChangeState(pr, mCurrentManager.Device, mCurrentComponent,
						sender, newState, assumeDecomissioned);
				});
			f.Icon = Icon;
			f.ShowDialog(Owner);

			if(f.Success)
			{
				Close();
			}
			else
			{
				LabelInfo.Text = string.Format( "{0} failed. Retry?",
					mChangeStateAction.GetInfoText((Device.Types.LogId)mCurrentComponent.Id, mCurrentComponent.Name));
				LabelInfo.ForeColor = System.Drawing.Color.DarkRed;
			}
		}

		/// <summary>
		/// Lists all device parents except NullParent, with the target's real parent moved to the
		/// front so it is the default sender. For example, parents [A, B, C] with target parent B
		/// give [B, A, C].
		/// </summary>
		private List<IParent> GetValidParents(Component target, Device.Base device)
		{
			List<IParent> parentsLstRet = new List<IParent>();
			parentsLstRet.AddRange(device.AllParents.Cast<IParent>().Where(a => !(a is NullParent)));

			if(target.Parent == null || target.Parent is NullParent)
				return parentsLstRet;

			parentsLstRet.Remove(target.Parent);
			parentsLstRet.Insert(0, target.Parent);

			return parentsLstRet;
		}
	}
}

#pragma warning restore 1591
