/*
 * Shows a device's system statistics in a two-column grid of labels and lets the user reset them.
 * The constructor stores the communication manager before building the UI, then queries the
 * statistics once. The reset button sends a reset command and queries again. The table is rebuilt
 * from each fresh SystemStats reply rather than updated in place.
 */
using System;
using System.Windows.Forms;
using QuaraTro.Utilities;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter.System;
using TELVENIA.GUI.States.Manager;
using Timer = System.Windows.Forms.Timer;

namespace TELVENIA.GUI.Forms
{
	public partial class SystemStatsForm : Form
	{
		public SystemStatsForm(CommunicationManager commManager)
		{
			_commManager = commManager;

			InitializeComponent();
			Icon = QuaraTro.Product.Global.Get().Icon;

			updateValues();
		}

		private void resetBtn_Click(object sender, EventArgs e)
		{
			try
			{
				Reset reset = new Reset(Reset.ResetFlags.SystemStats);
				_commManager.Send(reset);

				// For a central reporting a software version below 1.6.6, the DataTimeStamp
				// parameter is also written to both current and factory settings after the reset.
				if (_commManager.DiscoveryInformation.CentralSoftwareVersion < new Version(1, 6, 6))
				{
					DataTimeStamp dts = Program.DataManager.Device.Parameters.GetParameter<DataTimeStamp>();
					_commManager.Send(new ParameterWrite(dts, ParameterWrite.ParameterWriteFlags.CurrentSettings | ParameterWrite.ParameterWriteFlags.FactorySettings));
				}
			}
			catch (Exception) { }

			// Any exception from the sends above is swallowed, so the table is refreshed even if a
			// send threw.
			updateValues();
		}

		void updateValues()
		{
			var stats = _commManager.SendAndReceive<SystemStats>(new SystemStats(), 1000);

			// Old labels are removed first so that repeated refreshes do not stack extra rows.
			statsTable.Controls.Clear();

			// Example: a CycleCount of 8 gives 1181.25. That is truncated to 1181 seconds, a
			// TimeSpan of 19 minutes 41 seconds.
			double cycle = stats.CycleCount * 147.65625;
			TimeSpan t = new TimeSpan(0, 0, (int)cycle);

			statsTable.Controls.Add(new Label() { Text = Strings.SystemStatsLabelCycle }, 0, 0);
			statsTable.Controls.Add(new Label() { Text = string.Format(Strings.SystemStatsCycleFormat, t) }, 1, 0);

			statsTable.Controls.Add(new Label() { Text = Strings.SystemStatsLabelError }, 0, 1);
			statsTable.Controls.Add(new Label() { Text = stats.ErrorCount.ToString() }, 1, 1);

			statsTable.Controls.Add(new Label() { Text = Strings.SystemStatsLabelPacket }, 0, 2);
			statsTable.Controls.Add(new Label() { Text = stats.PacketCount.ToString() }, 1, 2);

			statsTable.Controls.Add(new Label() { Text = Strings.SystemStatsLabelComponent }, 0, 3);
			statsTable.Controls.Add(new Label() { Text = stats.ComponentCount.ToString() }, 1, 3);

			decimal faultRate;
			// Errors are taken as a percentage of packets. With no packets the rate is set to 0 to
			// avoid dividing by zero, so stability shows 100%.
			if (stats.PacketCount > 0)
				faultRate = (decimal)stats.ErrorCount / (decimal)stats.PacketCount * 100.0m;
			else
				faultRate = 0.0m;

			statsTable.Controls.Add(new Label() { Text = Strings.SystemStatsLabelStability }, 0, 4);
			// Example: 3 errors in 1000 packets gives a fault rate of 0.3, displayed as 99.70000%.
			statsTable.Controls.Add(new Label() { Text = string.Format("{0:0.00000}%", 100.0m - faultRate) }, 1, 4);
		}

		private CommunicationManager _commManager;
	}
}
