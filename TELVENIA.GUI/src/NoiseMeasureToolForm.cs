/*
 * Runs a noise measurement and shows its values in the grid. On Load the form creates a
 * NoiseMeasureTool for the device, subscribes to its two events and binds the grid to the tool's
 * measurement data. Start runs the tool on a background thread, and the form serves as the tool's
 * progress receiver and invoke handler. Stop only raises the abort flag that AbortOperation
 * exposes. Callbacks that arrive off the UI thread post themselves back with BeginInvoke before
 * they touch any control. Closing during a run is deferred until ProgressFinished.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using TELVENIA.Device;

namespace TELVENIA.GUI {
	public partial class NoiseMeasureToolForm : Form, QuaraTro.Utilities.Shared.IProgressReceiver, QuaraTro.Utilities.Shared.IInvokeHandler {

		#region Static Fields

		/// <summary>
		/// Background colour of the cell that got the latest value; only one cell carries it at a
		/// time.
		/// </summary>
		private static readonly Color sMarkedCellColor = Color.FromArgb(210, 225, 255);

		#endregion

		#region Private Fields

		private NoiseMeasureTool mTool;

		private Thread mBackgroundThread;

		/// <summary>
		/// Set by Stop or by closing during a run, cleared on each start, and read from outside
		/// through AbortOperation.
		/// </summary>
		private bool mAbort;

		/// <summary>
		/// True only after a close was cancelled mid-run, so that ProgressFinished closes the form
		/// once the run ends.
		/// </summary>
		private bool mCloseWhenFinished;

		private bool mRunning;

		/// <summary>
		/// Latest value from ProgressChanged, shown in brackets at the front of the status message.
		/// </summary>
		private int mCurrentProgress;

		private DataGridViewCell mMostRecentValueCell;

		#endregion

		#region Constructors

		public NoiseMeasureToolForm() {

			InitializeComponent();

		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The setter also switches the button caption, so it has to run on the UI thread.
		/// </summary>
		public bool Running {
			get {
				return mRunning;
			}
			private set {
				mRunning = value;
				this.startStopBtn.Text = mRunning ? "Stopp" : "Start";
			}
		}

		#endregion

		#region Public Methods

		public void ProgressInit(int min, int max) {
			// Nichts tun
		}

		/// <summary>
		/// Marshals to the UI thread, ends the run and then completes a deferred close.
		/// </summary>
		public void ProgressFinished(bool success) {
			if (this.InvokeRequired) {
				this.BeginInvoke(((MethodInvoker)delegate {
					ProgressFinished(success);
				}));
				return;
			}
			this.Running = false;
			if (mCloseWhenFinished) {
				Close();
			}
		}

		/// <summary>
		/// After the error box it calls the plain overload, so Running is cleared and a deferred
		/// close still happens.
		/// </summary>
		public void ProgressFinished(bool success, Exception ex) {
			if (this.InvokeRequired) {
				this.BeginInvoke(((MethodInvoker)delegate {
					ProgressFinished(success, ex);
				}));
				return;
			}
			MessageBox.Show(this,
				String.Format("Vorgang abgebrochen wegen Exception:\n\n{0}\n{1}", ex.GetType(), ex.Message), this.Text,
				MessageBoxButtons.OK, MessageBoxIcon.Error);
			ProgressFinished(success);
		}

		public void ProgressChanged(int value) {
			mCurrentProgress = value;
		}

		public void ProgressMessageLogged(string message) {
		}

		public void ShowError(string message) {
			if (this.InvokeRequired) {
				this.BeginInvoke(((MethodInvoker)delegate {
					ShowError(message);
				}));
				return;
			}
			MessageBox.Show(this,
				String.Format("Fehler:\n\n{0}", message), this.Text,
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public int CurrentProgress {
			get {
				return mCurrentProgress;
			}
		}

		public bool AbortOperation {
			get { return mAbort; }
		}

		public bool CanAbort {
			get;
			set;
		}

		#endregion

		#region IInvokeHandler

		object QuaraTro.Utilities.Shared.IInvokeHandler.Invoke(Delegate method) {
			return this.Invoke(method);
		}

		IAsyncResult QuaraTro.Utilities.Shared.IInvokeHandler.BeginInvoke(Delegate method) {
			return this.BeginInvoke(method);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The timer is enabled from construction with a 1000 ms interval, so this runs every
		/// second whether or not a run is active. While running, the label cycles "." to ".." to
		/// "..." and back to "."; otherwise it is cleared.
		/// </summary>
		private void statusTickTimer_Tick(object sender, EventArgs e) {
			if (this.InvokeRequired) {
				this.BeginInvoke(((MethodInvoker)delegate {
					statusTickTimer_Tick(sender, e);
				}));
				return;
			}
			if (this.Running) {
				switch (statusTickLbl.Text) {
					case "...": statusTickLbl.Text = "."; break;
					case ".": statusTickLbl.Text = ".."; break;
					case "..": statusTickLbl.Text = "..."; break;
					default: statusTickLbl.Text = "."; break;
				}
			}
			else {
				statusTickLbl.Text = String.Empty;
			}
		}

		private void NoiseMeasureToolForm_Load(object sender, EventArgs e) {
			mTool = new NoiseMeasureTool(Program.DataManager.Device, this);
			mTool.CurrentlyMeasuringChanged += new NoiseMeasureTool.CurrentlyMeasuringChangedHandler(mTool_CurrentlyMeasuringChanged);
			mTool.NoiseMeasurement += new NoiseMeasureTool.NoiseMeasurementHandler(mTool_NoiseMeasurement);
			this.measurementsView.AutoGenerateColumns = false;
			this.measurementsView.DataSource = mTool.GetMeasurementData();
		}

		/// <summary>
		/// The grid is refreshed first so it shows the newly stored value. Then the old highlight
		/// is reset, and every bound row with the same Parent and Fsc gets the column for index 1
		/// to 10 marked. Any other index leaves valueCol at 0, so the row is skipped.
		/// </summary>
		private void mTool_NoiseMeasurement(IParent parent, byte fsc, byte index, sbyte value) {
			if (this.InvokeRequired) {
				this.BeginInvoke(((MethodInvoker)delegate {
					mTool_NoiseMeasurement(parent, fsc, index, value);
				}));
				return;
			}
			measurementsView.Refresh();
			if (mMostRecentValueCell != null) {
				mMostRecentValueCell.Style.BackColor = measurementsView.DefaultCellStyle.BackColor;
			}
			foreach (DataGridViewRow row in measurementsView.Rows) {
				var measData = (NoiseMeasureTool.NoiseMeasurementData)row.DataBoundItem;
				if (measData == null || measData.Parent != parent || measData.Fsc != fsc) {
					continue;
				}
				var valueCol = 0;
				switch (index) {
					case 1: valueCol = value1Col.Index; break;
					case 2: valueCol = value2Col.Index; break;
					case 3: valueCol = value3Col.Index; break;
					case 4: valueCol = value4Col.Index; break;
					case 5: valueCol = value5Col.Index; break;
					case 6: valueCol = value6Col.Index; break;
					case 7: valueCol = value7Col.Index; break;
					case 8: valueCol = value8Col.Index; break;
					case 9: valueCol = value9Col.Index; break;
					case 10: valueCol = value10Col.Index; break;
				}
				if (valueCol <= 0) {
					continue;
				}
				mMostRecentValueCell = row.Cells[valueCol];
				mMostRecentValueCell.Style.BackColor = sMarkedCellColor;
			}
		}

		private void mTool_CurrentlyMeasuringChanged(IParent parent, byte fsc) {
			if (this.InvokeRequired) {
				this.BeginInvoke(((MethodInvoker)delegate {
					mTool_CurrentlyMeasuringChanged(parent, fsc);
				}));
				return;
			}
			// A null parent means nothing is being measured, so the status text is cleared.
			if (parent == null) {
				statusMessageLbl.Text = String.Empty;
			}
			else {
				statusMessageLbl.Text = String.Format("[{0}] Messe Rauschen von {1} auf FSC{2}", mCurrentProgress, parent.FullName, fsc);
			}
		}

		private void NoiseMeasureToolForm_FormClosing(object sender, FormClosingEventArgs e) {
			// The close is cancelled and the abort is requested. ProgressFinished closes the form
			// when the worker reports back.
			if (Running) {
				mAbort = true;
				mCloseWhenFinished = true;
				e.Cancel = true;
			}
		}

		private void startStopBtn_Click(object sender, EventArgs e) {
			if (!Running) {
				// A worker thread that is still running is aborted before a new one replaces it.
				if (mBackgroundThread != null && mBackgroundThread.ThreadState == System.Threading.ThreadState.Running) {
					mBackgroundThread.Abort();
				}
				// The value is limited to 1 to 10 by the control, so the byte cast keeps it. The
				// data is cleared so the new run starts with an empty grid.
				mTool.SetMeasureDuration((byte)this.durationUd.Value);
				mTool.ClearMeasurementData();
				mAbort = false;
				mCloseWhenFinished = false;
				Running = true;
				mBackgroundThread = new Thread(() => {
					mTool.Start();
				}) {
					Name = "noise measurement thread",
					IsBackground = true
				};
				mBackgroundThread.Start();
			}
			else {
				// This only requests the abort. Running stays true until ProgressFinished arrives.
				mAbort = true;
				mCloseWhenFinished = false;
			}
		}

		private void durationUd_ValueChanged(object sender, EventArgs e) {
			// The new duration reaches the tool at once, even during a run.
			mTool.SetMeasureDuration((byte)this.durationUd.Value);
		}

		#endregion
	}
}
