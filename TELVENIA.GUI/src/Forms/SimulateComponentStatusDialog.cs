/*
 * Lets a user simulate setting or clearing component status flags on devices by sending simulated
 * frames through a CommunicationManager. On load it builds a grid with one row per flag bit, each
 * with a label and a set and a reset button, and records each button's flag in mButtonStatusMap. A
 * button click looks up that flag, collects target IDs from the custom ID field and the checked
 * component list, and runs the sends inside a modal ProgressForm. The reset-all button clears
 * every flag on a fixed range of IDs. Without a communication manager the controls are disabled
 * and the send paths return early.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using TELVENIA.Device;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;
using QuaraTro.Controls;

namespace TELVENIA.GUI.Forms
{
	/// <summary>
	/// Test dialog to simulate flags being set in component status
	/// </summary>
	public partial class SimulateComponentStatusDialog : Form
	{
		#region Members

		/// <summary>
		/// Stays null when the default constructor is used; each send path checks it before
		/// sending.
		/// </summary>
		CommunicationManager mCommManager;
		/// <summary>
		/// Keyed by the button instance, so the set and the reset button of one flag both map to
		/// the same flag value and the click handlers find it through their sender.
		/// </summary>
		Dictionary<object, ComponentStatus.ComponentStatusFlags> mButtonStatusMap;

		#endregion

		#region Private methods

		/// <summary>
		/// Set or reset status flag for LogId via
		/// simulated response frame
		/// </summary>
		bool DoSetStatusFlag(LogId a_target_id, ComponentStatus.ComponentStatusFlags a_flag, bool a_set)
		{
			if (mCommManager == null) return false;

			RetryHandlerLimited rh = new RetryHandlerLimited(3, 1500);

			// The frame takes two statuses: setting a flag X sends (X, 0), resetting it sends (0,
			// X), the same layout the reset-all path uses with every bit in the second status.
			SimulateSB0Frame request = SimulateSB0Frame.CreateSetComponentStatus(
				a_target_id,
				new ComponentStatus(a_set ? (ComponentStatus.ComponentStatusFlags)a_flag : (ComponentStatus.ComponentStatusFlags)0),
				new ComponentStatus(a_set ? (ComponentStatus.ComponentStatusFlags)0 : a_flag));
			// Any exception from Send becomes false, so the caller's loop goes on with the next
			// target.
			try
			{
				mCommManager.Send(request, rh);
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// get a list of target ids to do the simulation on
		/// </summary>
		List<LogId> GetTargetIDs()
		{
			List<LogId> result = new List<LogId>();

			// The custom ID is added first and duplicates are not removed, so an ID that is also
			// checked in the list is sent twice.
			if (cbCustomComponent.Checked)
				result.Add((LogId)(uint)nudComponentID.Value);

			// Only Component objects are added to this list in the load handler, so the cast holds
			// for every checked entry.
			List<Component> components = clbComponents.CheckedItems.Cast<Component>().ToList();

			foreach (Component component in components)
				result.Add((LogId)component.Id);

			return result;
		}

		/// <summary>
		/// set or reset component status flag for a given target ID
		/// </summary>
		void SetStatusFlag(ComponentStatus.ComponentStatusFlags a_flag, bool a_set)
		{
			List<LogId> target_ids = GetTargetIDs();

			// The target list is read from the controls before the handler is created, and the
			// handler only uses this captured copy.
			ProgressForm.StartHandler threadFunc = delegate(QuaraTro.Utilities.Shared.IProgressReceiver pr)
			{
				pr.ProgressInit(0, target_ids.Count);

				bool success = true;

				foreach (LogId target_id in target_ids)
				{
					pr.ProgressMessageLogged(string.Format("Setze {1} für {0}...", target_id, ComponentStatus.GetStatusFlagsNames(a_flag)));

					bool result = DoSetStatusFlag(target_id, a_flag, a_set);
					if (!result)
					{
						success = false;
						// A failure does not stop the loop; it only makes the final
						// ProgressFinished report failure.
						pr.ShowError(string.Format("Das Setzen des Zustandes {1} für {0} ist fehlgeschlagen.", target_id, ComponentStatus.GetStatusFlagsNames(a_flag)));
					}
					else
					{
						// The pause follows successful sends only; a failed target moves straight
						// on.
						System.Threading.Thread.Sleep(500);
					}

					// Progress advances once per target whatever the outcome, so it ends at
					// target_ids.Count, or at 0 if no targets were chosen.
					pr.ProgressChanged(pr.CurrentProgress + 1);
				}

				pr.ProgressFinished(success);
			};

			// bring up status window
			ProgressForm f = new ProgressForm(threadFunc) { Icon = this.Icon };
			f.ShowDialog(this);
		}

		/// <summary>
		/// reset all component status flags for all possible target ids
		/// </summary>
		void DoResetAllStatusFlags()
		{
			if (mCommManager == null) return;

			ProgressForm.StartHandler threadFunc = delegate(QuaraTro.Utilities.Shared.IProgressReceiver pr)
			{
				RetryHandlerLimited rh = new RetryHandlerLimited(3, 1500);

				// build a list of target ids
				List<LogId> target_ids = new List<LogId>();

				// Builds 136 targets, 126 from the first range and 10 from the second; 127 and 128
				// are left out.
				for (uint id = 1; id <= 126; id++)
				{
					target_ids.Add(new LogId(id));
				}
				for (uint id = 129; id <= 138; id++)
				{
					target_ids.Add(new LogId(id));
				}

				pr.ProgressInit(0, target_ids.Count);

				int count = 0;
				foreach (LogId target_id in target_ids)
				{
					count++;

					pr.ProgressMessageLogged(string.Format("Rücksetzen aller Zustände für {0}, {1} von {2}", target_id, count, target_ids.Count));
					pr.ProgressChanged(count);

					// The first status is empty and the second has all 32 bits set, which clears
					// every flag in the reset layout used by DoSetStatusFlag.
					SimulateSB0Frame request = SimulateSB0Frame.CreateSetComponentStatus(
						target_id,
						new ComponentStatus((ComponentStatus.ComponentStatusFlags)0),
						new ComponentStatus((ComponentStatus.ComponentStatusFlags)uint.MaxValue));
					// Send errors are ignored here, so ProgressFinished always reports success.
					try
					{
						mCommManager.Send(request, rh);
					}
					catch
					{
					}

					System.Threading.Thread.Sleep(250);
				}

				pr.ProgressFinished(true);
			};

			// bring up status window
			ProgressForm f = new ProgressForm(threadFunc) { Icon = this.Icon };
			f.ShowDialog(this);
		}

		/// <summary>
		/// Resets everything
		/// </summary>
		void ResetAllStatusFlags()
		{
			DoResetAllStatusFlags();
		}

		#endregion

		#region Constructor / Destructor

		/// <summary>
		/// Constructor (default)
		/// </summary>
		public SimulateComponentStatusDialog()
		{
			InitializeComponent();

			mCommManager = null;
		}

		/// <summary>
		/// Constructor (with prepared comm manager)
		/// </summary>
		public SimulateComponentStatusDialog(CommunicationManager a_comm_manager) : this()
		{
			mCommManager = a_comm_manager;
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Form load handler
		/// </summary>
		private void SimulateComponentStatusDialog_Load(object sender, EventArgs e)
		{
			// The grid below is still built, but the user cannot reach it.
			if (mCommManager == null)
			{
				pOptions.Enabled = false;
				tlpStatusButtons.Enabled = false;
			}

			mButtonStatusMap = new Dictionary<object, ComponentStatus.ComponentStatusFlags>();

			byte index = 0;
			// The single set bit is shifted left until it overflows to 0 after bit 31, giving 32
			// flags. The first 16 go into columns 0 to 2 and the next 16 into columns 3 to 5. For
			// example, 0x00020000 is index 17, giving row 1 and columns 3 to 5, which exactly
			// fills the fixed 16-row, 6-column table.
			for (uint flag = 0x00000001; flag != 0; flag <<= 1)
			{
				ComponentStatus.ComponentStatusFlags typeflag = (ComponentStatus.ComponentStatusFlags)flag;
				int row = index % 16;
				int colbase = (index / 16) * 3;
				index++;
				
				Label flagname = new Label() { Text = ComponentStatus.GetStatusFlagsNames(typeflag), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleRight, Margin = new Padding(1) };
				
				Button setbutton = new Button() { Text = Strings.StatusFlagSet, Dock = DockStyle.Fill, Margin = new Padding(1) };
				mButtonStatusMap[setbutton] = typeflag;
				setbutton.Click += new EventHandler(setButton_Click);

				Button resetbutton = new Button() { Text = Strings.StatusFlagReset, Dock = DockStyle.Fill, Margin = new Padding(1) };
				mButtonStatusMap[resetbutton] = typeflag;
				resetbutton.Click += new EventHandler(resetButton_Click);

				tlpStatusButtons.Controls.Add(flagname, colbase, row);
				tlpStatusButtons.Controls.Add(setbutton, colbase + 1, row);
				tlpStatusButtons.Controls.Add(resetbutton, colbase + 2, row);
			}
			
			// resize the status flags table layout
			int ptable_height = pStatusButtons.Height - 2 * tlpStatusButtons.Top;
			int rowheight = ptable_height / tlpStatusButtons.RowCount;

			tlpStatusButtons.Height = rowheight * tlpStatusButtons.RowCount;

			foreach (RowStyle s in tlpStatusButtons.RowStyles)
			{
				s.SizeType = SizeType.Absolute;
				s.Height = rowheight;
			}

			tlpStatusButtons.Width = pStatusButtons.Width - 2 * tlpStatusButtons.Left;

			// fill component list
			foreach (Component component in Program.DataManager.Device.Components.Participants)
			{
				clbComponents.Items.Add(component);
			}
		}

		/// <summary>
		/// event handler for set button
		/// </summary>
		void setButton_Click(object sender, EventArgs e)
		{
			// Guards against a sender that was never registered in the map.
			if (!mButtonStatusMap.ContainsKey(sender)) return;

			ComponentStatus.ComponentStatusFlags flag = mButtonStatusMap[sender];

			SetStatusFlag(flag, true);
		}

		/// <summary>
		/// event handler for reset button
		/// </summary>
		void resetButton_Click(object sender, EventArgs e)
		{
			if (!mButtonStatusMap.ContainsKey(sender)) return;

			ComponentStatus.ComponentStatusFlags flag = mButtonStatusMap[sender];

			SetStatusFlag(flag, false);
		}

		/// <summary>
		/// "reset all" button clicked event handler
		/// </summary>
		private void bResetAll_Click(object sender, EventArgs e)
		{
			ResetAllStatusFlags();
		}

		#endregion
	}
}
