/*
 * Edits a device's virtual zones on cloned copies bound to a grid, so changes reach the device
 * only when applied. The combo column lists the device's physical zones and stores the zone object
 * itself as the cell value, matching each clone's Parent. OK applies and then closes. Abort closes
 * without applying. Reset reclones from the device.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Device;

namespace TELVENIA.GUI.Forms
{
	public partial class VirtualZoneForm : Form
	{
		public VirtualZoneForm(Base device)
		{
			InitializeComponent();
			Icon = QuaraTro.Product.Global.Get().Icon;

			_device = device;
			PhysicalZoneCol.DataSource = _device.PhysicalZones;
			PhysicalZoneCol.DisplayMember = "FullName";
			PhysicalZoneCol.ValueMember = "Self";

			dataGridView.AutoGenerateColumns = false;

			Reset();
			dataGridView.AutoResizeColumns();
		}

		private void Apply()
		{
			foreach (var vz in _vzCopy)
			{
				// Each clone is matched back to its device zone by Id.
				var vzdev = _device.VirtualZones.FirstOrDefault(i => i.Id == vz.Id);

				// if zone is disabled we move the components to its physical zone
				if (vzdev.Active && !vz.Active)
					foreach (var c in _device.Components.Where(
						c => c.Zone == vzdev))
						c.Zone = vz.Parent;

				// Components were already moved to the edited Parent, before that Parent is copied
				// here. A zone switched off and reparented in one edit therefore sends its
				// components to the new parent.
				vzdev.Name = vz.Name;
				vzdev.Parent = vz.Parent;
				vzdev.Active = vz.Active;
			}
		}

		private void Reset()
		{
			// Rebinding to a fresh list of clones discards any unapplied grid edits.
			_vzCopy = _device.VirtualZones.Select(vz => vz.Clone()).ToList();
			dataGridView.DataSource = _vzCopy;
		}


		#region Event handler

		private void abortBtn_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void applyBtn_Click(object sender, System.EventArgs e)
		{
			Apply();
		}

		private void resetBtn_Click(object sender, System.EventArgs e)
		{
			Reset();
		}

		private void okBtn_Click(object sender, System.EventArgs e)
		{
			Apply();
			Close();
		}

		#endregion

		#region Instances

		List<TELVENIA.Device.VirtualZone> _vzCopy;

		TELVENIA.Device.Base _device;

		#endregion
	}
}
