/*
 * Shows the history of signal and noise readings between parent components and target components
 * of the current device, as a signal table and as a line chart. Readings are loaded into
 * mRSSIData, either by importing from a server (btnImport_Click, which then calls
 * bGenerateFromEventLog_Click) or by scanning the local event log. Both paths end in
 * UpdateSignalTable and UpdateHistoryChart. The table shows one value per parent/component pair,
 * chosen by time or by percentile. Clicking a cell selects that pair for the chart, which plots
 * SNR over the display date range. Two suppress flags stop table and chart rebuilds while date
 * pickers are being reconfigured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using QuaraTro;
using QuaraTro.Controls;
using QuaraTro.Login;
using QuaraTro.Product;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.EventLogV3;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Parameter.Wcs;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Controls;

using Component = TELVENIA.Device.Component;
using TreeNode = TELVENIA.Device.TreeNode;

namespace TELVENIA.GUI.Forms
{
	/// <summary>
	/// Two shared pieces of state tie this form together. mRSSIData is read by the table, the chart
	/// and the tree builder. mSignalTableMetadata is written by GenerateSignalTable and read by the
	/// tooltip.
	/// </summary>
	public class WCSSignalHistoryForm : Form
	{
		/// <summary>
		/// Full-scale SNR of the chart's Y axis. Every SNR is divided by this to get a 0..1
		/// coordinate, so an SNR of 40 plots at 0.5, and anything above 80 plots above the top
		/// edge.
		/// </summary>
		readonly float cHistoryChartMaxSNR = 80;

		/// <summary>
		/// Background band colours used by UpdateHistoryBackgroundSections: below the low
		/// threshold, between low and mid, and above mid.
		/// </summary>
		readonly Color cHistoryChartSignalLowColor = Color.FromArgb(224, 126, 126);
		readonly Color cHistoryChartSignalMidColor = Color.FromArgb(237, 222, 126);
		readonly Color cHistoryChartSignalHighColor = Color.FromArgb(139, 192, 126);

		private Base mDevice;
		/// <summary>
		/// Data source of the signal table. Its Parents and Components lists are built in the
		/// constructor and grow with placeholder entries when readings reference unknown ids.
		/// </summary>
		private SignalStoreItem mSignalTableData;
		/// <summary>
		/// While true, GenerateSignalTable returns at once. It starts true and stays true until the
		/// first UpdateSignalTable, so radio button, percentile and date changes before any data
		/// load do nothing.
		/// </summary>
		private bool mSuppressTableUpdate;
		/// <summary>
		/// While true, UpdateHistoryValues returns at once. It is set from the constructor until
		/// the first UpdateHistoryChart.
		/// </summary>
		private bool mSuppressHistoryUpdate;
		/// <summary>
		/// SNR thresholds read once from device parameters in the constructor. They drive the class
		/// names, the Y labels and the background bands.
		/// </summary>
		private int mSignalThresholdLow;
		private int mSignalThresholdMid;
		/// <summary>
		/// Pair selected for the chart by clicking a table cell. Both stay null until the first
		/// click, and UpdateHistoryValues then draws an empty chart.
		/// </summary>
		private Component mHistoryTarget;
		private IParent mHistoryMaster;
		/// <summary>
		/// Chooses how UpdateHistoryValues transforms points before plotting. The constructor sets
		/// it to Default.
		/// </summary>
		private SignalChartDisplayMode mChartDisplayMode;
		/// <summary>
		/// Every reading loaded by the last import or event log scan, unfiltered. It is cleared at
		/// the start of each load.
		/// </summary>
		private List<SignalHistoryValue> mRSSIData;
		/// <summary>
		/// Maps parent id to component id to the reading shown in that cell. It is rebuilt by each
		/// GenerateSignalTable so UpdateToolTip can show the underlying timestamp and raw values.
		/// </summary>
		private Dictionary<uint, Dictionary<uint, SignalHistoryValue>> mSignalTableMetadata;
		

		public WCSSignalHistoryForm()
		{
			mSuppressTableUpdate = true;
			mSuppressHistoryUpdate = true;
			mChartDisplayMode = SignalChartDisplayMode.Default;

			// InitializeComponent must run first, because every control referenced below is
			// created there.
			InitializeComponent();

			mRSSIData = new List<SignalHistoryValue>();

			mDevice = Program.DataManager.Device;
			mSignalThresholdLow = mDevice.Parameters.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue;
			mSignalThresholdMid = mDevice.Parameters.GetParameter<RequiredSignalNoiseDifferenceMid>().CastedValue;

			// The channel, component and parent lists are taken as new lists via ToList.
			// Placeholders added later therefore go into these lists rather than into the device's
			// own collections.
			mSignalTableData = new SignalStoreItem("Moving Average RSSI", mDevice.Parameters.GetParameter<ChannelGroup>().Channels, mDevice.Components.Ordinary.ToList(), mDevice.Components.Parents.ToList());
			foreach(Component cmp in mDevice.Components)
			{
				// Component might be orphan -> Parent = null
				mSignalTableData.SetParent(cmp, cmp.Parent);
			}

			// The table shows channel 0. GenerateSignalTable writes all noise and signal values to
			// channel 0 as well.
			stcSignalTable.SelectedChannel = 0;
			stcSignalTable.SelectedSignalStoreItem = mSignalTableData;
			stcSignalTable.Device = mDevice;
			stcSignalTable.SortMode = SignalTableControl.SortModeType.Id;

			// These four handlers are attached here; the other control events are wired in
			// InitializeComponent.
			stcSignalTable.MouseWheel += stcSignalTable_MouseWheel;
			stcSignalTable.MouseLeave += stcSignalTable_MouseLeave;
			stcSignalTable.HoveredComponentChanged += stcSignalTable_HoveredComponentChanged;
			stcSignalTable.HoveredParentChanged += stcSignalTable_HoveredParentChanged;

			mSignalTableMetadata = new Dictionary<uint, Dictionary<uint, SignalHistoryValue>>();

			// adjust formatting according to culture. Otherwise the default date format is used (which is not symmetric)
			string shortTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			dtpImportFrom.CustomFormat      = shortTimeFormat;
			dtpImportTo.CustomFormat        = shortTimeFormat;
			dtpDisplayFrom.CustomFormat     = shortTimeFormat;
			dtpDisplayTo.CustomFormat       = shortTimeFormat;
			dtpSignalTableMaxDate.CustomFormat = string.Format("{0}, {1}", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);

			// default to "Custom" which allows to show the CustomFormat
			dtpImportFrom.Format    = DateTimePickerFormat.Custom;
			dtpImportTo.Format      = DateTimePickerFormat.Custom;
			dtpDisplayFrom.Format   = DateTimePickerFormat.Custom;
			dtpDisplayTo.Format     = DateTimePickerFormat.Custom;
			dtpSignalTableMaxDate.Format = DateTimePickerFormat.Custom;

			// The default import range runs from 31 days before today to today. The signal table's
			// latest selectable moment is midnight after today, which is also its initial value.
			dtpImportFrom.Value     = DateTime.Now.Date - TimeSpan.FromDays(31);
			dtpImportTo.Value       = DateTime.Now.Date;
			dtpDisplayFrom.Value    = dtpImportFrom.Value;
			dtpDisplayTo.Value      = dtpImportTo.Value;
			dtpSignalTableMaxDate.MaxDate = EndOfDay(dtpImportTo.Value);
			dtpSignalTableMaxDate.Value = dtpSignalTableMaxDate.MaxDate;

			// The Y labels and background bands depend only on the thresholds, so they are set
			// once here. The X labels are rebuilt whenever the display range or chart width
			// changes.
			UpdateHistoryYAxisLabels();
			UpdateHistoryXAxisLabels();
			UpdateHistoryBackgroundSections();
			lcSignalHistory.RefreshChart();

		}


#region update ui

		/// <summary>
		/// The table's reference date is reset to the end of the import range, and the date range
		/// limits are reapplied under the suppress flag. The flag is then cleared and exactly one
		/// table rebuild runs.
		/// </summary>
		private void UpdateSignalTable()
		{
			mSuppressTableUpdate = true;
			DateTime maxTime = EndOfDay(dtpImportTo.Value);
			dtpSignalTableMaxDate.SetDateRangeAndValue(dtpImportFrom.Value, maxTime, maxTime);
			mSuppressTableUpdate = false;
			GenerateSignalTable();
		}


		/// <summary>
		/// The display pickers are reset to span the whole import range. While the flag is raised,
		/// any ValueChanged raised by the pickers does not rebuild the chart; one
		/// UpdateHistoryValues follows instead.
		/// </summary>
		private void UpdateHistoryChart()
		{
			lblHistoryValueDetails.Visible = false;
			mSuppressHistoryUpdate = true;
			dtpDisplayFrom.SetDateRangeAndValue(dtpImportFrom.Value, dtpImportTo.Value, dtpImportFrom.Value);
			dtpDisplayTo.SetDateRangeAndValue(dtpImportFrom.Value, dtpImportTo.Value, dtpImportTo.Value);
			mSuppressHistoryUpdate = false;
			UpdateHistoryValues();
		}


		/// <summary>
		/// Refills the table from mRSSIData in two steps. First, placeholder entries are added for
		/// ids not in the table. Then, for each parent/component pair, one reading is picked,
		/// remembered for the tooltip, and written as a noise-normalized signal.
		/// </summary>
		private void GenerateSignalTable()
		{
			if(mSuppressTableUpdate)
			{
				return;
			}

			// BatchUpdate brackets the mass update of signals; it is reset after the loops below.
			stcSignalTable.BatchUpdate = true;

			mSignalTableData.ClearAllSignals();
			mSignalTableMetadata.Clear();

			// Except yields distinct ids that are not yet in the table. Placeholders added on an
			// earlier call are already present, so repeated rebuilds do not add them again.
			IEnumerable<LogId> unknown_master = mRSSIData.Select(rssi => rssi.Master).Except(mSignalTableData.Parents.Select(p => (LogId)p.Id));
			IEnumerable<LogId> unknown_target = mRSSIData.Select(rssi => rssi.Target).Except(mSignalTableData.Components.Select(c => (LogId)c.Id));

			foreach (LogId m in unknown_master)
			{
				// Master id 0 is never given a placeholder parent, so readings with master 0 get
				// no table row.
				if (m != (LogId)0)
				{
					Repeater r = new Repeater();
					r.Id = (byte)m;
					r.Name = Strings.WCSSignalHistory_DeletedComponentName;
					mSignalTableData.Parents.Add(r);
				}
			}

			// Unknown targets are added as SRD4000 placeholders carrying the deleted-component
			// name, so their readings still appear in the table.
			foreach (LogId t in unknown_target)
			{
				SRD4000 th = new SRD4000();
				th.Id = (byte)t;
				th.Name = Strings.WCSSignalHistory_DeletedComponentName;
				mSignalTableData.Components.Add(th);
			}

			// The size is recalculated after placeholders are added, because new rows or columns
			// change the table's optimal size.
			UpdateTableSize();

			DateTime maxTime = dtpSignalTableMaxDate.Value;
			foreach(IParent parent in mSignalTableData.Parents)
			{
				foreach(Component component in mSignalTableData.Components)
				{
					SignalHistoryValue rssi_value = null;

					// Time mode picks the newest reading for the pair whose timestamp is at or
					// before the reference date. If there is none, the cell stays empty.
					if (rbSignalTableTime.Checked)
					{
						IEnumerable<SignalHistoryValue> frames = mRSSIData.Where(rssi => (rssi.Master == (LogId)parent.Id) && (rssi.Target == (LogId)component.Id)
							&& (rssi.Timestamp <= maxTime));
						rssi_value = frames.OrderByDescending(rssi => rssi.Timestamp).FirstOrDefault();
					}
					else if (rbSignalTablePercentile.Checked)
					{
						// Percentile mode sorts all the pair's readings, regardless of date, by
						// signal minus noise, then picks one by rank.
						List<SignalHistoryValue> frames = mRSSIData.Where(rssi => (rssi.Master == (LogId)parent.Id) && (rssi.Target == (LogId)component.Id)).OrderBy(rssi => (int)rssi.Signal - (int)rssi.Noise).ToList();
						if (frames.Count > 0)
						{
							double percentile = (double)nudSignalTablePercentile.Value / 100.0;
							// For example, 10 readings at 50% give (9.5 * 0.5) = 4.75, truncated
							// to index 4. At 100% the index is 9, the last entry, and at 0% it is
							// 0. Any percentage from 0 to 100 therefore stays in range.
							int idx = (int)((frames.Count - 0.5) * percentile);
							rssi_value = frames[idx];
						}
					}

					// store rssi_value for later use (tooltip..)
					if (rssi_value != null)
					{
						if (!mSignalTableMetadata.ContainsKey(parent.Id))
						{
							mSignalTableMetadata[parent.Id] = new Dictionary<uint, SignalHistoryValue>();
						}
						mSignalTableMetadata[parent.Id][component.Id] = rssi_value;
					}

					if (rssi_value != null)
					{
						// The signal is shifted so its distance to the parent's average noise
						// equals the reading's own SNR. For example, signal -70 with noise -100
						// and average noise -95 gives -70 + (-95 - -100) = -65, which is still 30
						// above -95.
						SignalStrength master_noise = mSignalTableData.GetAverageNoise(parent);
						if(master_noise == null)
						{
							// No communication between master and any target. Just use the first noise-value we found
							master_noise = rssi_value.Noise;
							mSignalTableData.SetNoise(parent, 0, master_noise);
						}

						int new_signal = (int)rssi_value.Signal + ((int)master_noise - (int)rssi_value.Noise);
						mSignalTableData.SetSignal(parent, component, 0, (SignalStrength)new_signal);
					}
				}
			}

			stcSignalTable.BatchUpdate = false;

		}


		/// <summary>
		/// Fits the table to the panel width. If the result is taller than the panel, the width is
		/// reduced by the scrollbar width, the size is recalculated, and the scrollbar range is set
		/// to the overflow. For example, a table 900 high in a 600-high panel gives Maximum 300.
		/// </summary>
		private void UpdateTableSize()
		{
			int width = pnlSignalTable.Width;
			int height = pnlSignalTable.Height;

			Size size = stcSignalTable.CalculateOptimalSize(width);

			// Widht-reduction might increase the height, but NEVER the other way round (If height is increased, the scrollbar has been measured...)
			if (size.Height > height)
			{
				// reduce the width by the size of the scrollbar and adjust the table size accordingly
				width -= vsbSignalTable.Width;
				size = stcSignalTable.CalculateOptimalSize(width);

				vsbSignalTable.Maximum = size.Height - pnlSignalTable.Height;
				vsbSignalTable.Show();

				// The current scroll offset (the negated Top) is kept unless it lies beyond the
				// new maximum, in which case scrolling returns to the minimum.
				if (stcSignalTable.Top < -vsbSignalTable.Maximum)
				{
					vsbSignalTable.Value = vsbSignalTable.Minimum;
				}
				else
				{
					vsbSignalTable.Value = -stcSignalTable.Top;
				}
			}
			else
			{
				// When everything fits, the table is moved back to the top so no part of it stays
				// scrolled out of view.
				stcSignalTable.Top = 0;
				vsbSignalTable.Hide();
			}

			// set the actual size of the table control
			stcSignalTable.SetSize(size);
		}


		/// <summary>
		/// Builds the tooltip from the metadata stored by the last GenerateSignalTable. The raw
		/// signal and noise are shown, not the normalized value drawn in the cell. Admin extended
		/// mode adds the numbers and SNR; other users see the timestamp and signal class only. Any
		/// exception clears the tooltip instead of propagating.
		/// </summary>
		private void UpdateToolTip()
		{
			try
			{
				Component component = stcSignalTable.HoveredComponent;
				IParent parent = stcSignalTable.HoveredParent;
				string toolTip = string.Empty;

				SignalHistoryValue rssi_value = null;
				if ((parent != null) && mSignalTableMetadata.ContainsKey(parent.Id))
				{
					Dictionary<uint, SignalHistoryValue> children = mSignalTableMetadata[parent.Id];
					if ((component != null) && children.ContainsKey(component.Id))
					{
						rssi_value = children[component.Id];
					}
				}

				if (rssi_value != null)
				{
					toolTip += string.Format("{0} <-> {1}", component.FullName, parent.FullName);
					SignalNoisePair pair = new SignalNoisePair(rssi_value.Signal, rssi_value.Noise);
					if (Program.IsAdminExt)
					{
						toolTip += string.Format("\n{0}: {1} - {2} = {3} dBc ({4})",
							rssi_value.Timestamp.ToString("g"), pair.Signal, pair.Noise, (sbyte)pair.SNR, pair.GetSignalClassName(mSignalThresholdLow, mSignalThresholdMid));
					}
					else
					{
						toolTip += string.Format("\n{0}: {1}", 
							rssi_value.Timestamp.ToString("g"), pair.GetSignalClassName(mSignalThresholdLow, mSignalThresholdMid));
					}
				}

				if (string.IsNullOrEmpty(toolTip))
				{
					ttSignalCellInfo.RemoveAll();
				}
				else
				{
					// get the mouse position and free a little space 
					Point location = stcSignalTable.PointToClient(MousePosition);

					// The tooltip is offset 10 pixels right and down from the cursor, in table
					// client coordinates.
					ttSignalCellInfo.Show(toolTip, stcSignalTable, location.X + 10, location.Y + 10);
				}
			}
			catch (System.Exception)
			{
				ttSignalCellInfo.RemoveAll();
			}
		}


		/// <summary>
		/// Both arguments are dereferenced for the label, so callers must pass non-null components;
		/// stcSignalTable_Click checks this.
		/// </summary>
		private void SetHistoryComponents(Component target, IParent master)
		{
			mHistoryTarget = target;
			mHistoryMaster = master;

			lblHistoryComponents.Text = string.Format(Strings.WCSSignalHistory_ComponentsLabelFormat, mHistoryMaster.DisplayId, mHistoryTarget.DisplayId);
			lblHistoryComponents.Visible = true;

			UpdateHistoryValues();
		}


		/// <summary>
		/// Plots SNR over time for the selected pair. The window runs from the display start to
		/// midnight after the display end day. The nearest reading before and the nearest after the
		/// window are added, so the line reaches the chart edges; their X values fall below 0 or
		/// above 1.
		/// </summary>
		private void UpdateHistoryValues()
		{
			if (mSuppressHistoryUpdate)
			{
				return;
			}

			if ((mHistoryTarget != null) && (mHistoryMaster != null))
			{
				List<LineChart.ValueItem> values = new List<LineChart.ValueItem>();
				DateTime minTime = dtpDisplayFrom.Value;
				DateTime maxTime = EndOfDay(dtpDisplayTo.Value);
				// check for invalid time ranges
				if (minTime <= maxTime)
				{
					// get the range incl. boundary values
					IEnumerable<SignalHistoryValue> data = mRSSIData
						.Where(rssi => (rssi.Master == (LogId)mHistoryMaster.Id) && (rssi.Target == (LogId)mHistoryTarget.Id)).OrderBy(rssi => rssi.Timestamp);
					List<SignalHistoryValue> mainDataSet = data.Where(rssi => (rssi.Timestamp >= minTime) && (rssi.Timestamp <= maxTime)).ToList();
					// A single in-window reading is plotted on its own. Once a boundary reading
					// has been added, at least two points are required, so a lone boundary reading
					// with no data inside the window draws nothing.
					int minimumValueNumber = 1;
					
					SignalHistoryValue precedingValue = data.LastOrDefault(rssi => rssi.Timestamp < minTime);
					SignalHistoryValue successorValue = data.FirstOrDefault(rssi => rssi.Timestamp > maxTime);
					if (precedingValue != null)
					{
						mainDataSet.Insert(0, precedingValue);
						minimumValueNumber = 2;
					}

					if (successorValue != null)
					{
						mainDataSet.Add(successorValue);
						minimumValueNumber = 2;
					}

					if (mainDataSet.Count() >= minimumValueNumber)
					{
						TimeSpan timeRange = (maxTime - minTime);
						double msRange = timeRange.TotalMilliseconds;
						// make sure we don't divide by zero (dtpMin == dtpMax)
						if(msRange == 0) msRange = 1;

						switch(mChartDisplayMode)
						{
							// The average is taken over the whole set, including boundary
							// readings. Each point is rebuilt with its noise replaced by that
							// average, cast to SignalStrength. The code then falls through to
							// default for plotting.
							case SignalChartDisplayMode.AverageNoise:
								double avgNoise = mainDataSet.Average(ri => (int)ri.Noise);
								List<SignalHistoryValue> values1 = mainDataSet.ToList();
								mainDataSet.Clear();
								foreach(SignalHistoryValue shv in values1)
								{
									mainDataSet.Add(new SignalHistoryValue(shv) { Noise = (SignalStrength)avgNoise });
								}
								goto default;

							// This is the same as the noise case, but with the signal replaced by
							// its average across the set.
							case SignalChartDisplayMode.AverageSignal:
								double avgSignal = mainDataSet.Average(ri => (int)ri.Signal);
								List<SignalHistoryValue> values2 = mainDataSet.ToList();
								mainDataSet.Clear();
								foreach(SignalHistoryValue shv in values2)
								{
									mainDataSet.Add(new SignalHistoryValue(shv) { Signal = (SignalStrength)avgSignal });
								}
								goto default;

							case SignalChartDisplayMode.Default:
							default:
								foreach (SignalHistoryValue rssi in mainDataSet)
								{
									// For example, in a one-day window (86,400,000 ms), a reading
									// 12 hours in gets X 0.5. Signal -60 with noise -95 gives SNR
									// 35 and Y 35/80 = 0.4375.
									double ms = (rssi.Timestamp - minTime).TotalMilliseconds;
									// A signal of exactly -110 is plotted as SNR 0, and negative
									// SNRs are clamped to 0, so no point falls below the X axis.
									int snr = ((int)rssi.Signal == -110 ? 0 : (int)rssi.Signal - (int)rssi.Noise);
									if (snr < 0)
									{
										snr = 0;
									}

									LineChart.ValueItem value = new LineChart.ValueItem()
									{
										X = ms / msRange,                   // The X-coordinate is the offset in time units relative to the selected time range.
										Y = snr / cHistoryChartMaxSNR,      // Custom mapping: The Y-coordinate is the singal to noise ratio.
										Data = rssi
									};

									values.Add(value);
								}
								break;
						}
					}
					
				}
				
				// An invalid range (start after end) or too few points still reaches this call,
				// with an empty list that clears the chart.
				lcSignalHistory.SetValues(values);
			}
			else
			{
				lcSignalHistory.SetValues(new List<LineChart.ValueItem>());
			}

			lcSignalHistory.RefreshChart();
		}


		/// <summary>
		/// Places about one label per 70 pixels of plot width. For example, a 700-pixel plot over a
		/// 32-day range gives 10 steps of 3.2 days, with labels at P = 0, 0.1, …, 1.0. The step is
		/// at least 1 ms, so the loop always advances.
		/// </summary>
		private void UpdateHistoryXAxisLabels()
		{
			List<LineChart.AxisLabel> labels = new List<LineChart.AxisLabel>();
			DateTime minTime = dtpDisplayFrom.Value;
			DateTime maxTime = EndOfDay(dtpDisplayTo.Value);
			if (minTime <= maxTime)
			{
				int plotWidth = lcSignalHistory.Width - lcSignalHistory.PaddingLeft - lcSignalHistory.PaddingRight;

				TimeSpan timeRange = (maxTime - minTime);
				double msRange = timeRange.TotalMilliseconds;
				if(msRange <= 0) msRange = 1;
				double numLabels = Math.Floor(plotWidth / 70.0);
				if(numLabels <= 0) numLabels = 1;
				TimeSpan step = TimeSpan.FromMilliseconds(Math.Max(Math.Floor(msRange / numLabels), 1 /*millisecond*/));

				for (DateTime t = minTime; t <= maxTime; t += step)
				{
					double ms = (t - minTime).TotalMilliseconds;
					labels.Add(new LineChart.AxisLabel() { P = ms / msRange, Text = t.ToShortDateString() + "\n" + t.ToShortTimeString() });
				}
			}

			lcSignalHistory.SetXAxisLabels(labels);
		}


		private void UpdateHistoryYAxisLabels()
		{
			List<LineChart.AxisLabel> labels = new List<LineChart.AxisLabel>();

			// In Admin Extended-Mode we want fine grained labels consisting of the exact
			// SNR (maps to y coordinates in the control's client system)
			if (Program.IsAdminExt)
			{
				// Labels run from 0 to 70 dB in steps of 10, placed at P = snr / 80; for example,
				// 40 sits at 0.5.
				for (int snr = 0; snr <= 70; snr += 10)
				{
					labels.Add(new LineChart.AxisLabel() { P = snr / cHistoryChartMaxSNR, Text = snr.ToString() });
				}
			}
			else
			{
				// normal users should only see three zones which match different data-transmission-success-rates
				labels.Add(new LineChart.AxisLabel() { P = mSignalThresholdLow / cHistoryChartMaxSNR, Text = SignalNoisePair.GetSignalClassName(SignalNoisePair.SignalClass.Low) });
				labels.Add(new LineChart.AxisLabel() { P = mSignalThresholdMid / cHistoryChartMaxSNR, Text = SignalNoisePair.GetSignalClassName(SignalNoisePair.SignalClass.Mid) });
			}

			lcSignalHistory.SetYAxisLabels(labels);
		}


		/// <summary>
		/// Draws three horizontal bands across the full width: from 0 up to the low threshold, from
		/// low to mid, and from mid to the top (1). With thresholds of 10 and 20, the bands end at
		/// 0.125 and 0.25.
		/// </summary>
		private void UpdateHistoryBackgroundSections()
		{
			float mappedLowerThresholdValue = mSignalThresholdLow / cHistoryChartMaxSNR;
			float mappedUpperThresholdValue = mSignalThresholdMid / cHistoryChartMaxSNR;
			List<LineChart.BackgroundSection> sections = new List<LineChart.BackgroundSection>();
			sections.Add(new LineChart.BackgroundSection() { Left = 0f, Right = 1f, Top = mappedLowerThresholdValue, Bottom = 0f, Color = cHistoryChartSignalLowColor });
			sections.Add(new LineChart.BackgroundSection() { Left = 0f, Right = 1f, Top = mappedUpperThresholdValue, Bottom = mappedLowerThresholdValue, Color = cHistoryChartSignalMidColor });
			sections.Add(new LineChart.BackgroundSection() { Left = 0f, Right = 1f, Top = 1f, Bottom = mappedUpperThresholdValue, Color = cHistoryChartSignalHighColor });

			lcSignalHistory.SetBackgroundSections(sections);
		}

#endregion update ui


#region Event handler

		/// <summary>
		/// Returns midnight at the start of the following day. For example, the 5th at 14:30
		/// becomes the 6th at 00:00, so "&lt;=" comparisons against it also include that midnight
		/// instant.
		/// </summary>
		private DateTime EndOfDay(DateTime a_date)
		{
			return a_date.Date + TimeSpan.FromDays(1);
		}


		/// <summary>
		/// Loops until the user cancels the login, the import succeeds, or the user declines a
		/// retry. A failed login clears the stored login and prompts again. Any other result offers
		/// Retry or Cancel. Exceptions from ImportFromServer are swallowed, leaving the result
		/// Unknown, which takes the error path.
		/// </summary>
		private void btnImport_Click(object sender, EventArgs e)
		{
			// will be updated if we can find some history data (see below)
			bTreeBuilderOnHistory.Enabled = false;

			// An inverted range disables both load buttons instead of importing.
			// dtpImport_ValueChanged enables them again once the range is valid.
			if (dtpImportFrom.Value > dtpImportTo.Value)
			{
				bGenerateFromEventLog.Enabled = false;
				btnImport.Enabled = false;
				return;
			}

			string username = mDevice.Parameters.GetParameter<Username>().CastedValue;
			string serverAddress = mDevice.Parameters.GetParameter<ServerAddress>().CastedValue;

			string lastUsername = username;
			string password = string.Empty;
			DateTime fromDate = dtpImportFrom.Value;
			DateTime toDate = EndOfDay(dtpImportTo.Value);
			// The upper bound for each attempt starts at the end of the import range. After an
			// attempt that imported entries, it becomes the date that attempt reported, and
			// importCount accumulates across attempts.
			DateTime lastImportedDate = toDate;
			int importCount = 0;

			while (true)
			{
				bool gotLogin = LoginStore.GetLogin(this, Strings.ServerLoginTitle, Global.Get().Icon, "WCS", ref username, ref password, true);

				if (!gotLogin)
				{
					// cancelled
					return;
				}

				if (username != lastUsername)
				{
					mDevice.Parameters.GetParameter<Username>().CastedValue = username;
				}

				// The readings are cleared before the import. On success,
				// bGenerateFromEventLog_Click rebuilds them from the event log, which also
				// refreshes the table and chart.
				mRSSIData.Clear();
				TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerSyncResult importResult = TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerSyncResult.Unknown;
				new ProgressForm(delegate(IProgressReceiver pr)
				{																
					pr.ProgressMessageLogged(Strings.WCSSignalHistoryImportMessage);
					DateTime lastImportedDateTime = lastImportedDate;
					int scopeLogEntryCount = 0;
					try
					{
						EventLogStoreV3.ServerImportScope successfulImportScope;
						importResult = mDevice.EventLogStoreV3.ImportFromServer(mDevice, serverAddress, username, password, EventLogStoreV3.ServerImportScope.CyclicRSSI, fromDate, lastImportedDate, out lastImportedDateTime, out scopeLogEntryCount, out successfulImportScope, pr);
					}
					catch
					{
					}
					finally
					{
						pr.ProgressFinished(true);
					}
					
					// only update when new entries were imported  
					if (scopeLogEntryCount > 0)
					{
						importCount += scopeLogEntryCount;
						lastImportedDate = lastImportedDateTime;
					}
				})
				{
					Icon = Global.Get().Icon,
					Text = Strings.WCSSignalHistoryImportCaption
				}.ShowDialog(Owner);

				if (importResult == TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerSyncResult.OK)
				{
					// The password is stored only after a successful import, so a rejected
					// password is never kept.
					LoginStore.SetPasswordForUser("WCS", username, password);
					MessageBox.Show(this, string.Format(Strings.WCSSignalHistoryImportSuccess, importCount),
						this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					bGenerateFromEventLog_Click(sender, e);
					break;
				}
				if (importResult == TELVENIA.Device.EventLogV3.EventLogStoreV3.ServerSyncResult.LoginFailed)
				{
					LoginStore.ClearUserLogin("WCS", username);
					continue;
				}
				else
				{
					DialogResult result = MessageBox.Show(this, string.Format(Strings.WCSSignalHistoryImportError, serverAddress),
						Strings.WCSSignalHistoryImportCaption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error);
					if (result == DialogResult.Retry)
					{
						continue;
					}
					else
					{
						break;
					}
				}
			}
		}


		/// <summary>
		/// The table is sized once the form has its real layout. Image export through the context
		/// menu is offered only in admin extended mode.
		/// </summary>
		private void WCSSignalHistoryForm_Load(object sender, EventArgs e)
		{
			UpdateTableSize();
			if (Program.IsAdminExt)
			{
				stcSignalTable.ContextMenuStrip = cmsImageExport;
				lcSignalHistory.ContextMenuStrip = cmsImageExport;
			}
		}


		/// <summary>
		/// Panel resizes only start this 2 ms timer, so a burst of Resize events leads to a single
		/// UpdateTableSize when the timer ticks.
		/// </summary>
		private void tableResizeTimer_Tick(object sender, EventArgs e)
		{
			tableResizeTimer.Stop();
			UpdateTableSize();
		}


		/// <summary>
		/// The scrollbar value is the number of pixels the table is shifted upward inside its
		/// panel.
		/// </summary>
		private void vsbSignalTable_ValueChanged(object sender, EventArgs e)
		{
			stcSignalTable.Top = -vsbSignalTable.Value;
		}


		private void stcSignalTable_MouseWheel(object sender, MouseEventArgs e)
		{
			if (!vsbSignalTable.Visible)
			{
				return;
			}

			// For example, one notch (Delta 120) with 3 scroll lines gives 3 * 2 = 6 pixels.
			// Scrolling up lowers the value, and the result is clamped to the scrollbar range.
			float lines = (e.Delta * (SystemInformation.MouseWheelScrollLines / 120.0f)) * 2;
			int result = vsbSignalTable.Value - (int)Math.Round(lines);

			if (result < vsbSignalTable.Minimum)
			{
				vsbSignalTable.Value = vsbSignalTable.Minimum;
			}
			else if (result > vsbSignalTable.Maximum)
			{
				vsbSignalTable.Value = vsbSignalTable.Maximum;
			}
			else
			{
				vsbSignalTable.Value = result;
			}

		}


		/// <summary>
		/// Event-Handler for mouse-moves reported by the Signal-Table
		/// </summary>
		private void stcSignalTable_HoveredParentChanged(SignalTableControl control, IParent parent)
		{
			UpdateToolTip();
		}
				

		/// <summary>
		/// Event-Handler for mouse-moves reported by the Signal-Table
		/// </summary>
		private void stcSignalTable_HoveredComponentChanged(SignalTableControl control, Component component)
		{
			UpdateToolTip();
		}


		private void stcSignalTable_MouseLeave(object sender, EventArgs e)
		{
			// remove content
			ttSignalCellInfo.RemoveAll();
		}


		private void panel1_Resize(object sender, EventArgs e)
		{
			// reset the timer
			if (!tableResizeTimer.Enabled)
			{
				tableResizeTimer.Start();
			}
		}


		/// <summary>
		/// The reference date matters only in time mode. Percentile mode ignores it, so no rebuild
		/// is needed there.
		/// </summary>
		private void dtpSignalTableMaxDate_ValueChanged(object sender, EventArgs e)
		{
			if (rbSignalTableTime.Checked)
			{
				GenerateSignalTable();
			}
		}


		private void stcSignalTable_MouseEnter(object sender, EventArgs e)
		{
			// The signal table must have the keyboard focus to allow the user to
			// acually browse the history.
			stcSignalTable.Focus();
		}


		/// <summary>
		/// A click selects a cell only when both a row and a column are under the cursor.
		/// </summary>
		private void stcSignalTable_Click(object sender, EventArgs e)
		{
			Component target = stcSignalTable.HoveredComponent;
			IParent parent = stcSignalTable.HoveredParent;
			
			if ((target == null) || (parent == null))
			{
				return;
			}

			SetHistoryComponents(target, parent);
		}


		/// <summary>
		/// Each picker's change narrows the other picker's limit so "from" cannot pass "to". The
		/// guards avoid setting a MinDate above the other picker's MaxDate, or a MaxDate below its
		/// MinDate, which DateTimePicker rejects.
		/// </summary>
		private void dtpDisplay_ValueChanged(object sender, EventArgs e)
		{
			// update mix- and max- values of the date range controls
			if(sender == dtpDisplayFrom && dtpDisplayFrom.Value < dtpDisplayTo.MaxDate)
			{
				dtpDisplayTo.MinDate = dtpDisplayFrom.Value;
			}
			else if(sender == dtpDisplayTo && dtpDisplayTo.Value > dtpDisplayFrom.MinDate)
			{
				dtpDisplayFrom.MaxDate = dtpDisplayTo.Value;
			}

			UpdateHistoryXAxisLabels();
			UpdateHistoryValues();
		}


		private void lcSignalHistory_MouseMove(object sender, MouseEventArgs e)
		{
			Point screenLocation = this.PointToScreen(e.Location);
			Point clientLocation = lcSignalHistory.PointToClient(e.Location);

			// The nearest plotted point is found by horizontal position only. Points without a
			// SignalHistoryValue in Data hide the details label.
			LineChart.ValueItem? nearestItem = lcSignalHistory.GetNearestValue(e.X);
			if(!nearestItem.HasValue)
			{
				lblHistoryValueDetails.Visible = false;
				return;
			}

			SignalHistoryValue rssi = nearestItem.Value.Data as SignalHistoryValue;
			if (rssi == null)
			{
				lblHistoryValueDetails.Visible = false;
				return;
			}

			SignalNoisePair pair = new SignalNoisePair(rssi.Signal, rssi.Noise);
			string pairDetailsText = string.Format(Strings.WCSSignalHistory_ValueDetailsFormat, pair.GetSignalClassName(mSignalThresholdLow, mSignalThresholdMid), rssi.Timestamp.ToString("g"));
			if (Program.IsAdminExt)
			{
				pairDetailsText = string.Format("{0} - {1} = {2} | {3}", rssi.Signal, rssi.Noise, pair.SNR, pairDetailsText);
			}
			lblHistoryValueDetails.Text = pairDetailsText;
			lblHistoryValueDetails.Visible = true;
		}


        /// <summary>
        /// The number of X labels depends on the plot width, so the labels are rebuilt on every
        /// resize.
        /// </summary>
        private void lcSignalHistory_SizeChanged(object sender, EventArgs e)
		{
			UpdateHistoryXAxisLabels();
		}


		/// <summary>
		/// The import and generate buttons are enabled exactly while the import start is on or
		/// before its end.
		/// </summary>
		private void dtpImport_ValueChanged(object sender, EventArgs e)
		{
			bool disable = dtpImportFrom.Value <= dtpImportTo.Value;
			bGenerateFromEventLog.Enabled = disable;
			btnImport.Enabled = disable;
		}


		/// <summary>
		/// Rebuilds mRSSIData from the device's event log within the import range, inside a wait
		/// form. Event times are treated as local time for comparison. Only HfDataPackage frames
		/// with command type byte 0xd6 and non-null periodic RSSI data become readings. Entries
		/// that throw while being read are skipped.
		/// </summary>
		private void bGenerateFromEventLog_Click(object sender, EventArgs e)
		{
			// Reset the value, will be updated if we can find some history data
			bTreeBuilderOnHistory.Enabled = false;
			mRSSIData.Clear();
			new QuaraTro.Controls.FunctionWaitForm(0, Strings.WCSSignalHistoryImportGenerateFromEventLog, delegate()
			{
				DateTime minTime = dtpImportFrom.Value;
				DateTime maxTime = EndOfDay(dtpImportTo.Value);
				IEnumerable<TELVENIA.Device.EventLogV3.EventLogEntryFrame> events = mDevice.EventLogStoreV3.List.OfType<TELVENIA.Device.EventLogV3.EventLogEntryFrame>();
				IEnumerable<TELVENIA.Device.EventLogV3.EventLogEntryFrame> inTimeRange = events.Where(ev => DateTime.SpecifyKind(((EventLogEntryBase)ev).Time, DateTimeKind.Local) >= minTime && DateTime.SpecifyKind(((EventLogEntryBase)ev).Time, DateTimeKind.Local) <= maxTime);
				List<TELVENIA.Device.EventLogV3.EventLogEntryFrame> hfDataPackages = inTimeRange.Where(ev => ev.Frame is TELVENIA.Device.Connection.Commands.HfDataPackage).ToList();
				foreach (TELVENIA.Device.EventLogV3.EventLogEntryFrame eventFrame in hfDataPackages)
				{
					TELVENIA.Device.Connection.Commands.HfDataPackage hpdFrame = eventFrame.Frame as TELVENIA.Device.Connection.Commands.HfDataPackage;
					if (hpdFrame == null)
					{
						continue;
					}

					try
					{
						if ((byte)hpdFrame.FieldCommandType != 0xd6)
						{
							continue;
						}

						TELVENIA.Device.Connection.Commands.HfDataPackage.PeriodicRSSIData pr = hpdFrame.FieldPeriodicRSSIData;
						if (pr == null)
						{
							continue;
						}

						TELVENIA.Device.SignalHistoryValue val = new TELVENIA.Device.SignalHistoryValue();
						val.Timestamp = DateTime.SpecifyKind(((EventLogEntryBase)eventFrame).Time, DateTimeKind.Local);
						val.Master = pr.FieldMaster;
						val.Target = pr.FieldTarget;
						val.Signal = pr.FieldSignalStrength;
						val.Noise = pr.FieldNoise;
						mRSSIData.Add(val);
					}
					catch
					{
						// ignore, not a periodic rssi data packet
					}
				}

				// Table, chart and button updates are marshalled through Invoke onto the form's
				// thread.
				this.Invoke(new Action(() =>
				{
					UpdateSignalTable();
					UpdateHistoryChart();
					
					// enable Tree-Builder
					if(mRSSIData.Count > 0)
					{
						bTreeBuilderOnHistory.Enabled = true;
					}
				}));
			})
			{
				Icon = Global.Get().Icon,
				Text = Strings.WCSSignalHistoryImportCaption
			}.ShowDialog(this);
		}


		/// <summary>
		/// Both radio buttons raise CheckedChanged on a switch; only the newly checked one
		/// rebuilds, so each switch rebuilds once.
		/// </summary>
		private void rbSignalTable_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			if (rb == null)
			{
				return;
			}

			if (rb.Checked)
			{
				GenerateSignalTable();
			}
		}


		/// <summary>
		/// The percentile affects only percentile mode, so time mode ignores the change.
		/// </summary>
		private void nudSignalTablePercentile_ValueChanged(object sender, EventArgs e)
		{
			if (rbSignalTablePercentile.Checked)
			{
				GenerateSignalTable();
			}
		}


		private void cbHistoryChartDrawStatistics_CheckedChanged(object sender, EventArgs e)
		{
			lcSignalHistory.DrawAverage			= cbHistoryChartDrawStatistics.Checked;
			lcSignalHistory.DrawPercentiles		= cbHistoryChartDrawStatistics.Checked;
			lcSignalHistory.RefreshChart();
		}


		/// <summary>
		/// Builds a tree from the loaded history rather than from the live signal table. The result
		/// is applied on the form's thread, its signals are added to the device's signal store, and
		/// the table is told to mark current parents.
		/// </summary>
		private void bTreeBuilderOnHistory_Click(object sender, EventArgs e)
		{
			new QuaraTro.Controls.FunctionWaitForm(0, "Apply TreeBuilder to signal history", delegate()
				{
				// calculate a tree from the current RSSI values
				    TreeBuilder tb = new TreeBuilder(Program.DataManager.Device, mRSSIData);
				    tb.Scores = new List<TreeBuilder.ScoreInfo>(); // do not build the tree based on current signal table
				    List<TreeNode> t = tb.BuildTree(true, true);
				    
				    this.Invoke(new Action(() =>
		            {
		                tb.Apply(t);
					    mDevice.SignalStore.Add(tb.Signals);
					    
	                    stcSignalTable.MarkCurrentParents = true;
		            }));
		            
				}
				)
			{
				Icon = Global.Get().Icon,
				Text = Strings.WCSSignalHistoryImportCaption,
			}.ShowDialog(this);
		}


		/// <summary>
		/// The context menu's source control decides what is exported. The table saves its current
		/// Image, while the chart renders a fresh image. The suggested file name includes the
		/// central component id and the table's reference date or the chart's display range.
		/// </summary>
		private void tsmiExportImage_Click(object sender, EventArgs e)
		{
			PictureBox pb = (cmsImageExport.SourceControl as PictureBox);
			if(pb == null)
			{
				return;
			}

			string fileName = string.Empty;
			if (pb == stcSignalTable)
			{
				fileName = string.Format(Strings.SignalTableExportDefaultFilenameFormat,
					Program.DataManager.Device.CentralComponent.PhysicalId,
					dtpSignalTableMaxDate.Value.ToString("yyMMdd_hhmm")) + Strings.SaveImageDefaultExt;
			}
			else
			{
				fileName = string.Format(Strings.SignalHistoryExportDefaultFilenameFormat,
					Program.DataManager.Device.CentralComponent.PhysicalId,
					mHistoryMaster.DisplayId,
					mHistoryTarget.DisplayId,
					dtpDisplayFrom.Value.ToString("yyMMdd"),
					dtpDisplayTo.Value.ToString("yyMMdd")) + Strings.SaveImageDefaultExt;
			}


			SaveFileDialog sfd = new SaveFileDialog()
			{
				Filter = Strings.SaveImageFilter,
				DefaultExt = Strings.SaveImageDefaultExt,
				FileName = fileName,
			};

			DialogResult result = sfd.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				if (!string.IsNullOrWhiteSpace(sfd.FileName))
				{
					try
					{

						if (pb == lcSignalHistory)
						{
							lcSignalHistory.GetChartImage().Save(sfd.FileName);
						}
						else
						{
							pb.Image.Save(sfd.FileName);
						}
					}
					catch (Exception)
					{
						MessageBox.Show(this, string.Format(Strings.MainFormErrorSavingFailedFormat, sfd.FileName), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
			}
		}


		/// <summary>
		/// Cancels the menu when there is nothing to export: a source that is not a PictureBox, a
		/// table without components, or a chart with no selected pair. That last check also ensures
		/// the chart's export file name can read mHistoryMaster and mHistoryTarget.
		/// </summary>
		private void cmsImageExport_Opening(object sender, CancelEventArgs e)
		{
			PictureBox pb = (cmsImageExport.SourceControl as PictureBox);
			if(pb == null)
			{
				e.Cancel = true;
				return;
			}

			// Check: There must be an image...
			if (pb == stcSignalTable)
			{
				if (!mSignalTableData.Components.Any())
				{
					e.Cancel = true;
				}
				return;
			}
			else if((mHistoryMaster == null) || (mHistoryTarget == null))
			{
				e.Cancel = true;
			}
		}


#endregion Event handler


		IContainer components = null;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Creates and lays out all child controls from the form's resources and wires most of
		/// their handlers. Defaults set here include time mode checked, a percentile of 50 in steps
		/// of 5, and a 2 ms resize timer.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WCSSignalHistoryForm));
			this.scTableGraph = new System.Windows.Forms.SplitContainer();
			this.pnlSignalTable = new System.Windows.Forms.Panel();
			this.vsbSignalTable = new System.Windows.Forms.VScrollBar();
			this.stcSignalTable = new TELVENIA.GUI.Controls.SignalTableControl();
			this.pnlSignalTableDate = new System.Windows.Forms.Panel();
			this.bTreeBuilderOnHistory = new System.Windows.Forms.Button();
			this.lSignalTablePercentile = new System.Windows.Forms.Label();
			this.nudSignalTablePercentile = new QuaraTro.Controls.NumericUpDown();
			this.rbSignalTablePercentile = new System.Windows.Forms.RadioButton();
			this.rbSignalTableTime = new System.Windows.Forms.RadioButton();
			this.dtpSignalTableMaxDate = new System.Windows.Forms.DateTimePicker();
			this.lcSignalHistory = new TELVENIA.GUI.Controls.LineChart();
			this.pHistoryInfo = new System.Windows.Forms.Panel();
			this.lblHistoryComponents = new System.Windows.Forms.Label();
			this.lblHistoryValueDetails = new System.Windows.Forms.Label();
			this.pHistoryTimeRange = new System.Windows.Forms.Panel();
			this.cbHistoryChartDrawStatistics = new System.Windows.Forms.CheckBox();
			this.lblDisplayFrom = new System.Windows.Forms.Label();
			this.pHistoryFrom = new System.Windows.Forms.Panel();
			this.dtpDisplayFrom = new System.Windows.Forms.DateTimePicker();
			this.lblDisplayTo = new System.Windows.Forms.Label();
			this.pHistoryTo = new System.Windows.Forms.Panel();
			this.dtpDisplayTo = new System.Windows.Forms.DateTimePicker();
			this.lblImportTo = new System.Windows.Forms.Label();
			this.lblImportFrom = new System.Windows.Forms.Label();
			this.btnImport = new System.Windows.Forms.Button();
			this.dtpImportTo = new System.Windows.Forms.DateTimePicker();
			this.dtpImportFrom = new System.Windows.Forms.DateTimePicker();
			this.tableResizeTimer = new System.Windows.Forms.Timer(this.components);
			this.ttSignalCellInfo = new System.Windows.Forms.ToolTip(this.components);
			this.bGenerateFromEventLog = new System.Windows.Forms.Button();
			this.cmsImageExport = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiExportImage = new System.Windows.Forms.ToolStripMenuItem();
			this.cbChartDisplayMode = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.scTableGraph)).BeginInit();
			this.scTableGraph.Panel1.SuspendLayout();
			this.scTableGraph.Panel2.SuspendLayout();
			this.scTableGraph.SuspendLayout();
			this.pnlSignalTable.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.stcSignalTable)).BeginInit();
			this.pnlSignalTableDate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSignalTablePercentile)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lcSignalHistory)).BeginInit();
			this.pHistoryInfo.SuspendLayout();
			this.pHistoryTimeRange.SuspendLayout();
			this.pHistoryFrom.SuspendLayout();
			this.pHistoryTo.SuspendLayout();
			this.cmsImageExport.SuspendLayout();
			this.SuspendLayout();
			// 
			// scTableGraph
			// 
			resources.ApplyResources(this.scTableGraph, "scTableGraph");
			this.scTableGraph.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.scTableGraph.Name = "scTableGraph";
			// 
			// scTableGraph.Panel1
			// 
			this.scTableGraph.Panel1.Controls.Add(this.pnlSignalTable);
			this.scTableGraph.Panel1.Controls.Add(this.pnlSignalTableDate);
			// 
			// scTableGraph.Panel2
			// 
			this.scTableGraph.Panel2.Controls.Add(this.lcSignalHistory);
			this.scTableGraph.Panel2.Controls.Add(this.pHistoryInfo);
			this.scTableGraph.Panel2.Controls.Add(this.pHistoryTimeRange);
			// 
			// pnlSignalTable
			// 
			this.pnlSignalTable.Controls.Add(this.vsbSignalTable);
			this.pnlSignalTable.Controls.Add(this.stcSignalTable);
			resources.ApplyResources(this.pnlSignalTable, "pnlSignalTable");
			this.pnlSignalTable.Name = "pnlSignalTable";
			this.pnlSignalTable.Resize += new System.EventHandler(this.panel1_Resize);
			// 
			// vsbSignalTable
			// 
			resources.ApplyResources(this.vsbSignalTable, "vsbSignalTable");
			this.vsbSignalTable.LargeChange = 1;
			this.vsbSignalTable.Maximum = 0;
			this.vsbSignalTable.Name = "vsbSignalTable";
			this.vsbSignalTable.ValueChanged += new System.EventHandler(this.vsbSignalTable_ValueChanged);
			// 
			// stcSignalTable
			// 
			this.stcSignalTable.BatchUpdate = false;
			this.stcSignalTable.ComponentWidth = 16;
			this.stcSignalTable.Device = null;
			this.stcSignalTable.HoveredComponent = null;
			this.stcSignalTable.HoveredParent = null;
			resources.ApplyResources(this.stcSignalTable, "stcSignalTable");
			this.stcSignalTable.MarkCurrentParents = false;
			this.stcSignalTable.Name = "stcSignalTable";
			this.stcSignalTable.ParentHeight = 20;
			this.stcSignalTable.SelectedChannel = null;
			this.stcSignalTable.SelectedSignalStoreItem = null;
			this.stcSignalTable.SortMode = TELVENIA.GUI.Controls.SignalTableControl.SortModeType.Id;
			this.stcSignalTable.TabStop = false;
			this.stcSignalTable.Click += new System.EventHandler(this.stcSignalTable_Click);
			this.stcSignalTable.MouseEnter += new System.EventHandler(this.stcSignalTable_MouseEnter);
			// 
			// pnlSignalTableDate
			// 
			this.pnlSignalTableDate.Controls.Add(this.bTreeBuilderOnHistory);
			this.pnlSignalTableDate.Controls.Add(this.lSignalTablePercentile);
			this.pnlSignalTableDate.Controls.Add(this.nudSignalTablePercentile);
			this.pnlSignalTableDate.Controls.Add(this.rbSignalTablePercentile);
			this.pnlSignalTableDate.Controls.Add(this.rbSignalTableTime);
			this.pnlSignalTableDate.Controls.Add(this.dtpSignalTableMaxDate);
			resources.ApplyResources(this.pnlSignalTableDate, "pnlSignalTableDate");
			this.pnlSignalTableDate.Name = "pnlSignalTableDate";
			// 
			// bTreeBuilderOnHistory
			// 
			resources.ApplyResources(this.bTreeBuilderOnHistory, "bTreeBuilderOnHistory");
			this.bTreeBuilderOnHistory.Name = "bTreeBuilderOnHistory";
			this.bTreeBuilderOnHistory.UseVisualStyleBackColor = true;
			this.bTreeBuilderOnHistory.Click += new System.EventHandler(this.bTreeBuilderOnHistory_Click);
			// 
			// lSignalTablePercentile
			// 
			resources.ApplyResources(this.lSignalTablePercentile, "lSignalTablePercentile");
			this.lSignalTablePercentile.Name = "lSignalTablePercentile";
			// 
			// nudSignalTablePercentile
			// 
			resources.ApplyResources(this.nudSignalTablePercentile, "nudSignalTablePercentile");
			this.nudSignalTablePercentile.Increment = new decimal(new int[] {
			5,
			0,
			0,
			0});
			this.nudSignalTablePercentile.Name = "nudSignalTablePercentile";
			this.nudSignalTablePercentile.Value = new decimal(new int[] {
			50,
			0,
			0,
			0});
			this.nudSignalTablePercentile.ValueChanged += new System.EventHandler(this.nudSignalTablePercentile_ValueChanged);
			// 
			// rbSignalTablePercentile
			// 
			resources.ApplyResources(this.rbSignalTablePercentile, "rbSignalTablePercentile");
			this.rbSignalTablePercentile.Name = "rbSignalTablePercentile";
			this.rbSignalTablePercentile.UseVisualStyleBackColor = true;
			this.rbSignalTablePercentile.CheckedChanged += new System.EventHandler(this.rbSignalTable_CheckedChanged);
			// 
			// rbSignalTableTime
			// 
			resources.ApplyResources(this.rbSignalTableTime, "rbSignalTableTime");
			this.rbSignalTableTime.Checked = true;
			this.rbSignalTableTime.Name = "rbSignalTableTime";
			this.rbSignalTableTime.TabStop = true;
			this.rbSignalTableTime.UseVisualStyleBackColor = true;
			this.rbSignalTableTime.CheckedChanged += new System.EventHandler(this.rbSignalTable_CheckedChanged);
			// 
			// dtpSignalTableMaxDate
			// 
			resources.ApplyResources(this.dtpSignalTableMaxDate, "dtpSignalTableMaxDate");
			this.dtpSignalTableMaxDate.Name = "dtpSignalTableMaxDate";
			this.dtpSignalTableMaxDate.ValueChanged += new System.EventHandler(this.dtpSignalTableMaxDate_ValueChanged);
			// 
			// lcSignalHistory
			// 
			this.lcSignalHistory.AxisLabelFont = new System.Drawing.Font("Verdana", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this.lcSignalHistory.AxisLabelOffset = 5;
			this.lcSignalHistory.BackgroundColor = System.Drawing.Color.White;
			resources.ApplyResources(this.lcSignalHistory, "lcSignalHistory");
			this.lcSignalHistory.DrawAverage = false;
			this.lcSignalHistory.DrawCrosshair = true;
			this.lcSignalHistory.DrawPercentiles = false;
			this.lcSignalHistory.Name = "lcSignalHistory";
			this.lcSignalHistory.NegativeX = false;
			this.lcSignalHistory.NegativeY = false;
			this.lcSignalHistory.PaddingBottom = 35;
			this.lcSignalHistory.PaddingLeft = 45;
			this.lcSignalHistory.PaddingRight = 35;
			this.lcSignalHistory.PaddingTop = 20;
			this.lcSignalHistory.Percentiles = ((System.Collections.Generic.List<double>)(resources.GetObject("lcSignalHistory.Percentiles")));
			this.lcSignalHistory.PositiveX = true;
			this.lcSignalHistory.PositiveY = true;
			this.lcSignalHistory.SnapCrosshair = true;
			this.lcSignalHistory.TabStop = false;
			this.lcSignalHistory.ValueSize = 4;
			this.lcSignalHistory.SizeChanged += new System.EventHandler(this.lcSignalHistory_SizeChanged);
			this.lcSignalHistory.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lcSignalHistory_MouseMove);
			// 
			// pHistoryInfo
			// 
			this.pHistoryInfo.Controls.Add(this.lblHistoryComponents);
			this.pHistoryInfo.Controls.Add(this.lblHistoryValueDetails);
			resources.ApplyResources(this.pHistoryInfo, "pHistoryInfo");
			this.pHistoryInfo.Name = "pHistoryInfo";
			// 
			// lblHistoryComponents
			// 
			resources.ApplyResources(this.lblHistoryComponents, "lblHistoryComponents");
			this.lblHistoryComponents.Name = "lblHistoryComponents";
			// 
			// lblHistoryValueDetails
			// 
			resources.ApplyResources(this.lblHistoryValueDetails, "lblHistoryValueDetails");
			this.lblHistoryValueDetails.Name = "lblHistoryValueDetails";
			// 
			// pHistoryTimeRange
			// 
			this.pHistoryTimeRange.Controls.Add(this.cbChartDisplayMode);
			this.pHistoryTimeRange.Controls.Add(this.cbHistoryChartDrawStatistics);
			this.pHistoryTimeRange.Controls.Add(this.lblDisplayFrom);
			this.pHistoryTimeRange.Controls.Add(this.pHistoryFrom);
			this.pHistoryTimeRange.Controls.Add(this.lblDisplayTo);
			this.pHistoryTimeRange.Controls.Add(this.pHistoryTo);
			resources.ApplyResources(this.pHistoryTimeRange, "pHistoryTimeRange");
			this.pHistoryTimeRange.Name = "pHistoryTimeRange";
			// 
			// cbHistoryChartDrawStatistics
			// 
			resources.ApplyResources(this.cbHistoryChartDrawStatistics, "cbHistoryChartDrawStatistics");
			this.cbHistoryChartDrawStatistics.Name = "cbHistoryChartDrawStatistics";
			this.cbHistoryChartDrawStatistics.UseVisualStyleBackColor = true;
			this.cbHistoryChartDrawStatistics.CheckedChanged += new System.EventHandler(this.cbHistoryChartDrawStatistics_CheckedChanged);
			// 
			// lblDisplayFrom
			// 
			resources.ApplyResources(this.lblDisplayFrom, "lblDisplayFrom");
			this.lblDisplayFrom.Name = "lblDisplayFrom";
			// 
			// pHistoryFrom
			// 
			this.pHistoryFrom.Controls.Add(this.dtpDisplayFrom);
			resources.ApplyResources(this.pHistoryFrom, "pHistoryFrom");
			this.pHistoryFrom.Name = "pHistoryFrom";
			// 
			// dtpDisplayFrom
			// 
			resources.ApplyResources(this.dtpDisplayFrom, "dtpDisplayFrom");
			this.dtpDisplayFrom.Name = "dtpDisplayFrom";
			this.dtpDisplayFrom.ValueChanged += new System.EventHandler(this.dtpDisplay_ValueChanged);
			// 
			// lblDisplayTo
			// 
			resources.ApplyResources(this.lblDisplayTo, "lblDisplayTo");
			this.lblDisplayTo.Name = "lblDisplayTo";
			// 
			// pHistoryTo
			// 
			this.pHistoryTo.Controls.Add(this.dtpDisplayTo);
			resources.ApplyResources(this.pHistoryTo, "pHistoryTo");
			this.pHistoryTo.Name = "pHistoryTo";
			// 
			// dtpDisplayTo
			// 
			resources.ApplyResources(this.dtpDisplayTo, "dtpDisplayTo");
			this.dtpDisplayTo.Name = "dtpDisplayTo";
			this.dtpDisplayTo.ValueChanged += new System.EventHandler(this.dtpDisplay_ValueChanged);
			// 
			// lblImportTo
			// 
			resources.ApplyResources(this.lblImportTo, "lblImportTo");
			this.lblImportTo.Name = "lblImportTo";
			// 
			// lblImportFrom
			// 
			resources.ApplyResources(this.lblImportFrom, "lblImportFrom");
			this.lblImportFrom.Name = "lblImportFrom";
			// 
			// btnImport
			// 
			resources.ApplyResources(this.btnImport, "btnImport");
			this.btnImport.Name = "btnImport";
			this.btnImport.UseVisualStyleBackColor = true;
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// dtpImportTo
			// 
			resources.ApplyResources(this.dtpImportTo, "dtpImportTo");
			this.dtpImportTo.Name = "dtpImportTo";
			this.dtpImportTo.ValueChanged += new System.EventHandler(this.dtpImport_ValueChanged);
			// 
			// dtpImportFrom
			// 
			resources.ApplyResources(this.dtpImportFrom, "dtpImportFrom");
			this.dtpImportFrom.Name = "dtpImportFrom";
			this.dtpImportFrom.ValueChanged += new System.EventHandler(this.dtpImport_ValueChanged);
			// 
			// tableResizeTimer
			// 
			this.tableResizeTimer.Interval = 2;
			this.tableResizeTimer.Tick += new System.EventHandler(this.tableResizeTimer_Tick);
			// 
			// ttSignalCellInfo
			// 
			this.ttSignalCellInfo.ShowAlways = true;
			this.ttSignalCellInfo.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			// 
			// bGenerateFromEventLog
			// 
			resources.ApplyResources(this.bGenerateFromEventLog, "bGenerateFromEventLog");
			this.bGenerateFromEventLog.Name = "bGenerateFromEventLog";
			this.bGenerateFromEventLog.UseVisualStyleBackColor = true;
			this.bGenerateFromEventLog.Click += new System.EventHandler(this.bGenerateFromEventLog_Click);
			// 
			// cmsImageExport
			// 
			this.cmsImageExport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmiExportImage});
			this.cmsImageExport.Name = "cmsImageExport";
			resources.ApplyResources(this.cmsImageExport, "cmsImageExport");
			this.cmsImageExport.Opening += new System.ComponentModel.CancelEventHandler(this.cmsImageExport_Opening);
			// 
			// tsmiExportImage
			// 
			this.tsmiExportImage.Name = "tsmiExportImage";
			resources.ApplyResources(this.tsmiExportImage, "tsmiExportImage");
			this.tsmiExportImage.Click += new System.EventHandler(this.tsmiExportImage_Click);
			// 
			// cbChartDisplayMode
			// 
			resources.ApplyResources(this.cbChartDisplayMode, "cbChartDisplayMode");
			this.cbChartDisplayMode.FormattingEnabled = true;
			this.cbChartDisplayMode.Name = "cbChartDisplayMode";
			// 
			// WCSSignalHistoryForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblImportFrom);
			this.Controls.Add(this.dtpImportFrom);
			this.Controls.Add(this.lblImportTo);
			this.Controls.Add(this.dtpImportTo);
			this.Controls.Add(this.bGenerateFromEventLog);
			this.Controls.Add(this.btnImport);
			this.Controls.Add(this.scTableGraph);
			this.Name = "WCSSignalHistoryForm";
			this.Load += new System.EventHandler(this.WCSSignalHistoryForm_Load);
			this.scTableGraph.Panel1.ResumeLayout(false);
			this.scTableGraph.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.scTableGraph)).EndInit();
			this.scTableGraph.ResumeLayout(false);
			this.pnlSignalTable.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.stcSignalTable)).EndInit();
			this.pnlSignalTableDate.ResumeLayout(false);
			this.pnlSignalTableDate.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudSignalTablePercentile)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lcSignalHistory)).EndInit();
			this.pHistoryInfo.ResumeLayout(false);
			this.pHistoryTimeRange.ResumeLayout(false);
			this.pHistoryTimeRange.PerformLayout();
			this.pHistoryFrom.ResumeLayout(false);
			this.pHistoryTo.ResumeLayout(false);
			this.cmsImageExport.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.Label lblImportTo;
		private System.Windows.Forms.Label lblImportFrom;
		private System.Windows.Forms.Button btnImport;
		private System.Windows.Forms.DateTimePicker dtpImportTo;
		private System.Windows.Forms.DateTimePicker dtpImportFrom;
		private TELVENIA.GUI.Controls.SignalTableControl stcSignalTable;
		private System.Windows.Forms.SplitContainer scTableGraph;
		private System.Windows.Forms.Label lblDisplayTo;
		private System.Windows.Forms.Label lblDisplayFrom;
		private System.Windows.Forms.DateTimePicker dtpDisplayTo;
		private System.Windows.Forms.DateTimePicker dtpDisplayFrom;
		private System.Windows.Forms.Label lblHistoryComponents;
		private System.Windows.Forms.VScrollBar vsbSignalTable;
		private System.Windows.Forms.Timer tableResizeTimer;
		private System.Windows.Forms.Panel pnlSignalTable;
		private System.Windows.Forms.Panel pnlSignalTableDate;
		private System.Windows.Forms.DateTimePicker dtpSignalTableMaxDate;
		private System.Windows.Forms.ToolTip ttSignalCellInfo;
		private TELVENIA.GUI.Controls.LineChart lcSignalHistory;
		private System.Windows.Forms.Label lblHistoryValueDetails;
		private System.Windows.Forms.Panel pHistoryInfo;
		private System.Windows.Forms.Panel pHistoryTimeRange;
		private System.Windows.Forms.Panel pHistoryFrom;
		private System.Windows.Forms.Panel pHistoryTo;
		private System.Windows.Forms.Button bGenerateFromEventLog;
		private System.Windows.Forms.RadioButton rbSignalTablePercentile;
		private System.Windows.Forms.RadioButton rbSignalTableTime;
		private QuaraTro.Controls.NumericUpDown nudSignalTablePercentile;
		private System.Windows.Forms.Label lSignalTablePercentile;
		private System.Windows.Forms.CheckBox cbHistoryChartDrawStatistics;
		private System.Windows.Forms.Button bTreeBuilderOnHistory;
		private System.Windows.Forms.ContextMenuStrip cmsImageExport;
		private System.Windows.Forms.ToolStripMenuItem tsmiExportImage;
		private System.Windows.Forms.ComboBox cbChartDisplayMode;

		/// <summary>
		/// Read by the switch in UpdateHistoryValues. Both averaging modes modify the points and
		/// then plot them exactly like Default.
		/// </summary>
		enum SignalChartDisplayMode
		{
			Default,
			/// <summary>
			/// Every point's noise is replaced by the mean noise of the plotted set.
			/// </summary>
			AverageNoise,
			/// <summary>
			/// Every point's signal is replaced by the mean signal of the plotted set.
			/// </summary>
			AverageSignal
		}
	}
}
