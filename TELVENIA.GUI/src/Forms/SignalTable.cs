/*
 * Shows a signal store item's measurements as a grid drawn by SignalTableControl, with a legend of
 * key icons, a store picker, a channel picker and a sort picker. The store selector is bound to
 * the device's SignalStore item list, and choosing an item pushes it into the control and rebuilds
 * the channel list. The table sits inside signalTablePanel as an oversized child that the vertical
 * scrollbar moves by setting its Top. Panel resizes are coalesced through resizeDrawTableTimer
 * into UpdateTableSize. Hover events from the control build a tooltip from the selected item's
 * data, and admin users also get CSV and image export and window sizing commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TELVENIA.Device;
using TELVENIA.Device.Parameter.RadioNetwork;
using TELVENIA.Device.Types;
using TELVENIA.GUI.Controls;
using Component = TELVENIA.Device.Component;

namespace TELVENIA.GUI.Forms
{
	public partial class SignalTable : Form
	{
		private Random _random = new Random();
		/// <summary>
		/// Gives access to the device whose SignalStore, parameters and components this form reads
		/// and changes.
		/// </summary>
		private Data.Manager _dataManager;
		/// <summary>
		/// Thresholds read once at construction and passed to GetSignalClassName, so the tooltip's
		/// class names follow the device's RequiredSignalNoiseDifference parameters as they were
		/// when the form opened.
		/// </summary>
		private int _dbcLow;
		private int _dbcMid;
	    /// <summary>
	    /// Tooltip for the hovered cell, kept apart from keyToolTip, which carries the static
	    /// hints.
	    /// </summary>
	    private ToolTip mSignalToolTip;

		/// <summary>
		/// Wires the control to the device and store list, then paints every legend icon with the
		/// same DrawCell and GetZoneBrush calls the grid uses, so the key matches the table
		/// exactly.
		/// </summary>
		public SignalTable(TELVENIA.Data.Manager dataManager)
		{
			InitializeComponent();
		    Icon = QuaraTro.Product.Global.Get().Icon;

			this.DoubleBuffered = true;

			_dataManager = dataManager;
			signalTableControl.MouseLeave += new EventHandler(signalTableControl_MouseLeave);
			signalTableControl.HoveredComponentChanged += new SignalTableControl.HoveredComponentChangedHandler(signalTableControl_HoveredComponentChanged);
			signalTableControl.HoveredParentChanged += new SignalTableControl.HoveredParentChangedHandler(signalTableControl_HoveredParentChanged);
			signalTableControl.Device = _dataManager.Device;
			// Load later sets the combo to index 0, and its change handler sets SortMode again, so
			// the combo index and the SortModeType values must stay in the same order.
			signalTableControl.SortMode = (SignalTableControl.SortModeType)sortModeComboBox.SelectedIndex;

			signalStoreSelector.DisplayMember = "FullName";
			signalStoreSelector.ValueMember = "Self";
			// ValueMember "Self" makes each entry's value the SignalStoreItem itself, which the
			// handlers cast SelectedItem back to.
			signalStoreSelector.DataSource = dataManager.Device.SignalStore.ItemList;
			dataManager.Device.SignalStore.ItemList.ListChanged += new ListChangedEventHandler(ItemList_ListChanged);

			_dbcLow = _dataManager.Device.Parameters.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue;
			_dbcMid = _dataManager.Device.Parameters.GetParameter<RequiredSignalNoiseDifferenceMid>().CastedValue;

			if (Program.IsAdmin)
			{
				channelSelectionPanel.Visible = true;
			}

			// Wheel input is handled here rather than by the panel, since the control, not the
			// panel, gets focus on MouseEnter.
			signalTableControl.MouseWheel += new MouseEventHandler(signalTableControl_MouseWheel);

			mSignalToolTip = new ToolTip(components);
			mSignalToolTip.ShowAlways = true;
			mSignalToolTip.ToolTipIcon = ToolTipIcon.Info;

			// One inset rectangle, sized from keyIconGoodSignal, serves every legend icon, which
			// relies on all key icons having that size; the one-pixel inset leaves a border of the
			// form's back colour.
			Rectangle keyIconRect = new Rectangle(1, 1, keyIconGoodSignal.Width - 2, keyIconGoodSignal.Height - 2);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconGoodSignal), keyIconRect, SignalNoisePair.SignalClass.High, true, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconMedSignal), keyIconRect, SignalNoisePair.SignalClass.Mid, true, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconLowSignal), keyIconRect, SignalNoisePair.SignalClass.Low, true, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconNoSignal), keyIconRect, SignalNoisePair.SignalClass.None, true, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);

			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconGoodSignalUnassigned), keyIconRect, SignalNoisePair.SignalClass.High, false, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconMedSignalUnassigned), keyIconRect, SignalNoisePair.SignalClass.Mid, false, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconLowSignalUnassigned), keyIconRect, SignalNoisePair.SignalClass.Low, false, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconNoSignalUnassigned), keyIconRect, SignalNoisePair.SignalClass.None, false, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.None, true);

			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconNoValue), keyIconRect, SignalNoisePair.SignalClass.None, false, SignalTableControl.SignalTableValidMarkerType.NoValue, SignalTableControl.SignalTableParentMarkerType.None, true);

			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconSameParticipant), keyIconRect, SignalNoisePair.SignalClass.None, true, SignalTableControl.SignalTableValidMarkerType.InvalidCell, SignalTableControl.SignalTableParentMarkerType.None, true);

			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconAssignedParent), keyIconRect, SignalNoisePair.SignalClass.None, false, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.Parent, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconAssignedParentCurrent), keyIconRect, SignalNoisePair.SignalClass.None, false, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.ParentCurrent, true);
			signalTableControl.DrawCell(GenerateKeyIconGraphic(keyIconAssignedParentInitial), keyIconRect, SignalNoisePair.SignalClass.None, false, SignalTableControl.SignalTableValidMarkerType.None, SignalTableControl.SignalTableParentMarkerType.ParentInitial, true);

			// Zone 0 is the no-zone key and 1 to 4 the numbered zones.
			DrawZoneKey(keyIconNoZone, 0);
			DrawZoneKey(keyIconZone1, 1);
			DrawZoneKey(keyIconZone2, 2);
			DrawZoneKey(keyIconZone3, 3);
			DrawZoneKey(keyIconZone4, 4);
		}

		/// <summary>
		/// Scrollbar units are pixels, because its Value is the negated Top of the table control.
		/// With the usual delta of 120 per notch and three scroll lines, one notch moves 120 *
		/// (3/120) * 2 = 6 pixels; wheeling toward the user gives a negative delta and so a larger
		/// Value. Results past either end are clamped to the bound.
		/// </summary>
		void signalTableControl_MouseWheel(object sender, MouseEventArgs e)
		{
			if (!signalTableScrollbar.Visible)
				return;

			float scrollTicks = e.Delta * (SystemInformation.MouseWheelScrollLines / 120f) * 2f;

			int newValue = signalTableScrollbar.Value - (int)Math.Round(scrollTicks);

			if (newValue < signalTableScrollbar.Minimum)
			{
				signalTableScrollbar.Value = signalTableScrollbar.Minimum;
				return;
			}

			if (newValue > signalTableScrollbar.Maximum)
			{
				signalTableScrollbar.Value = signalTableScrollbar.Maximum;
				return;
			}

			signalTableScrollbar.Value = newValue;
		}

		/// <summary>
		/// Admin users get the context menu on the grid, and only extended admins see the image
		/// export in it.
		/// </summary>
		private void SignalTable_Load(object sender, EventArgs e)
		{
		    mSignalToolTip.ToolTipTitle = Strings.SignalTableToolTipTitle;
			sortModeComboBox.SelectedIndex = 0;

			if (Program.IsAdmin)
			{
				signalTableControl.ContextMenuStrip = tableContextMenuStrip;
				if (Program.IsAdminExt)
				{
					exportImageToolStripMenuItem.Visible = true;
				}
			}

			UpdateTableSize();
		}

		/// <summary>
		/// When the store gains an item, that item is selected in both the combo and the control;
		/// an IndexOutOfRangeException from a stale index is swallowed so the event cannot break
		/// the form.
		/// </summary>
		void ItemList_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				try
				{
					signalStoreSelector.SelectedIndex = e.NewIndex;
					signalTableControl.SelectedSignalStoreItem = _dataManager.Device.SignalStore.ItemList[e.NewIndex];
				}
				catch (IndexOutOfRangeException) { }
			}
		}

		/// <summary>
		/// Pushes the chosen item into the control and rebuilds the channel list with a combined
		/// entry first, numbered entries from 1 after it, and the combined entry selected.
		/// </summary>
		private void signalStoreSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			SignalStoreItem item = (SignalStoreItem)signalStoreSelector.SelectedItem;
			signalTableControl.SelectedSignalStoreItem = item;

			channelSelection.Items.Clear();

			// Index 0 can never be removed through this button; the button is enabled only for
			// later entries.
			removeButton.Enabled = signalStoreSelector.SelectedIndex > 0;

			if (item == null)
				return;

			ChannelItem allChannelsItem = new ChannelItem(-1, null);
			channelSelection.Items.Add(allChannelsItem);
			int i = 1;
			foreach (Channel ch in item.Channels)
			{
				channelSelection.Items.Add(new ChannelItem(i++, ch));
			}
			channelSelection.SelectedItem = allChannelsItem;

			// Calls the resize handler with signalTablePanel as sender so its guard passes and a
			// deferred UpdateTableSize is scheduled for the new item's size.
			signalTablePanel_Resize(signalTablePanel, null);
		}

		private void channelSelection_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The combined entry carries a null Channel, which is what the control receives when
			// all channels are shown.
			signalTableControl.SelectedChannel = ((ChannelItem)channelSelection.SelectedItem).Channel;
		}

		private void signalTableControl_MouseLeave(object sender, EventArgs e)
		{
			mSignalToolTip.RemoveAll();
		}

		void signalTableControl_HoveredParentChanged(SignalTableControl control, IParent parent)
		{
			UpdateToolTip();
		}

		void signalTableControl_HoveredComponentChanged(SignalTableControl control, Component component)
		{
			UpdateToolTip();
		}

		/// <summary>
		/// Rebuilds the hover tooltip from the hovered component and parent of the selected store
		/// item. Extended admins see each channel as signal - noise = SNR in dBc with its class,
		/// plus the worst channel; other users see only the worst channel's class name. Extended
		/// admins then get the hovered parent's noise per channel appended. Empty text hides the
		/// tooltip, and any exception while building it also just hides it.
		/// </summary>
		private void UpdateToolTip()
		{
			try
			{
				Component component = signalTableControl.HoveredComponent;
				IParent parent = signalTableControl.HoveredParent;
				string tooltip = string.Empty;
				var storeItem = signalTableControl.SelectedSignalStoreItem;

				if (component != null && parent != null)
				{
					var signalData = storeItem.GetComponentData(component, parent);

					if (signalData != null && signalData.Count > 0)
					{
						tooltip += string.Format("{0} <-> {1}", component.FullName, parent.FullName);

						KeyValuePair<Channel, SignalNoisePair> debugWorstChannel;

						if (Program.IsAdminExt)
						{
							// SNR is cast to sbyte so the printed dBc value is a signed byte.
							foreach (var data in signalData)
								tooltip += string.Format("\n• {0}: {1} - {2} = {3} dBc ({4})", data.Key, data.Value.Signal, data.Value.Noise, (sbyte)data.Value.SNR, data.Value.GetSignalClassName(_dbcLow, _dbcMid));

							debugWorstChannel = SignalStoreItem.GetWorstChannel(signalData);
							tooltip += string.Format("\n• Worst: {0}: {1} - {2} = {3} dBc ({4})", debugWorstChannel.Key, debugWorstChannel.Value.Signal, debugWorstChannel.Value.Noise, (sbyte)debugWorstChannel.Value.SNR, debugWorstChannel.Value.GetSignalClassName(_dbcLow, _dbcMid));
						}
						else
						{
							debugWorstChannel = SignalStoreItem.GetWorstChannel(signalData);
							tooltip += string.Format("\n{0}", debugWorstChannel.Value.GetSignalClassName(_dbcLow, _dbcMid));
						}
					}
				}
				{ // view scope
					if (Program.IsAdminExt)
					{
						var noise = storeItem.GetNoise(parent);
						if (noise != null)
						{
							if (!string.IsNullOrEmpty(tooltip))
								tooltip += "\n";

							tooltip += string.Format("Noise of {0}:", parent.FullName);

							foreach (var noiseInfo in noise)
								tooltip += string.Format("\n• {0}: {1}", noiseInfo.Key, noiseInfo.Value);
						}
					}

					// Text is shown 10 pixels right of and below the cursor, in control
					// coordinates.
					if (string.IsNullOrEmpty(tooltip))
					{
						mSignalToolTip.RemoveAll();
					}
					else
					{
						Point pos = signalTableControl.PointToClient(Control.MousePosition);
						mSignalToolTip.Show(tooltip, signalTableControl, pos.X + 10, pos.Y + 10);
					}
				} // view scope
			}
			catch (Exception)
			{
				mSignalToolTip.RemoveAll();
			}
		}

		/// <summary>
		/// Creates a bitmap the size of the box, fills it with the form's back colour, installs it
		/// as the box image and returns its Graphics, so whatever the caller draws into it shows up
		/// in the icon.
		/// </summary>
		private Graphics GenerateKeyIconGraphic(PictureBox keyIconPictureBox)
		{
			SolidBrush solidBrush = new SolidBrush(this.BackColor);
			Rectangle rect = new Rectangle(0, 0, keyIconPictureBox.Width, keyIconPictureBox.Height);

			Bitmap bitmap = new Bitmap(keyIconPictureBox.Width, keyIconPictureBox.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.FillRectangle(solidBrush, rect);
			keyIconPictureBox.Image = bitmap;

			return graphics;
		}

		/// <summary>
		/// Fills the whole icon with the brush the grid uses for that zone, with no inset border.
		/// </summary>
		private void DrawZoneKey(PictureBox keyIconPictureBox, int zoneId)
		{
			Rectangle rect = new Rectangle(0, 0, keyIconPictureBox.Width, keyIconPictureBox.Height);

			Bitmap bitmap = new Bitmap(keyIconPictureBox.Width, keyIconPictureBox.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.FillRectangle(signalTableControl.GetZoneBrush(zoneId), rect);

			keyIconPictureBox.Image = bitmap;
		}

		/// <summary>
		/// Fits the table to the panel width; if the result is taller than the panel, the width is
		/// reduced by the scrollbar and recomputed. Example: panel 400 high, table 600 high gives
		/// Maximum 200; with LargeChange 1 the Value can reach all of 0 to 200, so Top can reach
		/// -200 and the table's bottom meets the panel's bottom.
		/// </summary>
		private void UpdateTableSize()
		{
			int usersPanelWidth = signalTablePanel.Width;
			int usersPanelHeight = signalTablePanel.Height;

			Size optimal = signalTableControl.CalculateOptimalSize(usersPanelWidth);

			if (optimal.Height > usersPanelHeight)
			{
				// show scrollbar
				usersPanelWidth -= signalTableScrollbar.Width;
				optimal = signalTableControl.CalculateOptimalSize(usersPanelWidth);

				signalTableScrollbar.Maximum = optimal.Height - signalTablePanel.Height;
				signalTableScrollbar.Show();

				// After a shrink of the content the old offset may lie beyond the new Maximum, so
				// it snaps back to the top; otherwise the current scroll position is kept.
				if (signalTableControl.Top < -signalTableScrollbar.Maximum)
					signalTableScrollbar.Value = signalTableScrollbar.Minimum;
				else
					signalTableScrollbar.Value = -signalTableControl.Top;
			}
			else
			{
				// hide scrollbar
				signalTableControl.Top = 0;
				signalTableScrollbar.Hide();
			}

			// SetSize runs in both branches, so the control always has the size computed for the
			// final width.
			signalTableControl.SetSize(optimal);
		}

		private void button1_Click(object sender, EventArgs e)
		{
			_dataManager.Device.SignalStore.Clear();
			SignalStoreItem item = _dataManager.Device.SignalStore.AddItem("bla", _dataManager.Device);

			var channels = item.Channels;

			try
			{
				signalTableControl.BatchUpdate = true;

				foreach (IParent parent in _dataManager.Device.Components.Parents)
				{
					foreach (var ch in channels)
						item.SetNoise(parent, ch, new SignalStrength((sbyte)_random.Next(-110, -90)));

					foreach (var comp in _dataManager.Device.Components.Participants)
						foreach (var ch in channels)
							if (comp != parent)
							{
								int sm = Math.Min(_random.Next(-90, 0), -47);
								item.SetSignal(parent, comp, ch, new SignalStrength((sbyte)sm));
							}
				}
			}
			finally
			{
				signalTableControl.BatchUpdate = false;
			}
		}

		/// <summary>
		/// Only removes from the SignalStore; the selector follows through its binding to the item
		/// list.
		/// </summary>
		private void removeButton_Click(object sender, EventArgs e)
		{
			if (signalStoreSelector.SelectedItem != null)
			{
				_dataManager.Device.SignalStore.Remove((SignalStoreItem)signalStoreSelector.SelectedItem);
			}
		}

		/// <summary>
		/// Sets both the combo and the control, so the table updates even when the combo's
		/// selection handler does not fire for the same item.
		/// </summary>
		public void SetSelectedSignalStoreItem(SignalStoreItem item)
		{
			signalStoreSelector.SelectedItem = item;
			signalTableControl.SelectedSignalStoreItem = item;
		}

		private void exportToCSVToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SignalStoreItem storeItem = signalTableControl.SelectedSignalStoreItem;

			// Only the first five channels of the ChannelGroup parameter are exported.
			List<Channel> exportingChannels = Program.DataManager.Device.Parameters.GetParameter<ChannelGroup>().AllChannels.Take(5).ToList();

			SaveFileDialog saveFileDialog = new SaveFileDialog() { Filter = "Signal Table CSV (*.sigtbl.csv)|*.sigtbl.csv" };
			saveFileDialog.ShowDialog(this);

			// A cancelled dialog leaves FileName empty, which skips the export.
			if (saveFileDialog.FileName != "")
			{
				try
				{
					// Writes semicolon-separated blocks, one per component: a header row of the
					// component's DisplayId followed by every parent's DisplayId, then one row per
					// exported channel with an empty first cell, the channel, and the SNR to each
					// parent. A parent without data for that channel gets an empty cell, so
					// columns stay aligned with the header.
					using (TextWriter sw = new StreamWriter(saveFileDialog.FileName))
					{
						// first row = names of parents
						string parentRow = ";";
						foreach (IParent participant in storeItem.Parents) { parentRow += participant.DisplayId + ";"; }

						foreach (Component component in storeItem.Components)
						{
							// write the name of the component
							sw.Write(component.DisplayId);
							sw.Write(";");

							// write the names of the parents
							sw.WriteLine(parentRow);

							// write the channel and the signal levels parent to parent
							foreach (Channel channel in exportingChannels)
							{
								sw.Write(";");
								sw.Write(channel.ToString());
								sw.Write(";");

								foreach (IParent participant in storeItem.Parents)
								{
									Dictionary<Channel, SignalNoisePair> snr = storeItem.GetComponentData(component, participant);

									if (snr != null && snr.ContainsKey(channel))
									{
										// The SNR goes through sbyte and then int so it is written
										// as a signed whole number.
										sbyte snrSb = (sbyte)snr[channel].SNR;
										sw.Write((int)snrSb);
									}
									sw.Write(";");
								}
								sw.WriteLine();
							}
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Focusing the table on entry lets it receive the wheel input handled in
		/// signalTableControl_MouseWheel.
		/// </summary>
		private void signalTableControl_MouseEnter(object sender, EventArgs e)
		{
			signalTableControl.Focus();
		}

		/// <summary>
		/// Marking current parents and showing the current and initial parent keys go together, so
		/// the legend only explains markers that are drawn.
		/// </summary>
		private void currentAssignmentsCheck_CheckedChanged(object sender, EventArgs e)
		{
			var checkbox = sender as CheckBox;

			if (checkbox == null)
				return;

			signalTableControl.MarkCurrentParents = checkbox.Checked;
			keyIconAssignedParentCurrent.Visible = checkbox.Checked;
			keyIconAssignedParentInitial.Visible = checkbox.Checked;
		}

		private void makeCurrentToolStripMenuItem_Click(object sender, EventArgs e)
		{
			_dataManager.Device.SignalStore.RefreshCurrent(signalTableControl.SelectedSignalStoreItem);
		}

		private void sortModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			signalTableControl.SortMode = (SignalTableControl.SortModeType)sortModeComboBox.SelectedIndex;
		}

		/// <summary>
		/// Set on KeyDown and cleared on KeyUp, so auto-repeat while a key is held does nothing
		/// beyond the first press.
		/// </summary>
		private bool keyDown;

		/// <summary>
		/// KeyPreview is on, so this sees keys before the focused control.
		/// </summary>
		private void SignalTable_KeyDown(object sender, KeyEventArgs e)
		{
			if (keyDown)
				return;
			keyDown = true;

			// Alt plus an arrow changes the client area by one pixel, for fine sizing of the
			// window.
			if (e.Alt)
			{
				// resizing the window
				switch (e.KeyCode)
				{
					case Keys.Left:
						ClientSize = new Size(ClientSize.Width - 1, ClientSize.Height);
						break;
					case Keys.Right:
						ClientSize = new Size(ClientSize.Width + 1, ClientSize.Height);
						break;
					case Keys.Up:
						ClientSize = new Size(ClientSize.Width, ClientSize.Height - 1);
						break;
					case Keys.Down:
						ClientSize = new Size(ClientSize.Width, ClientSize.Height + 1);
						break;
				}
			}
			else
			{
				// Up and Down step through the stored items unless a ComboBox has focus, since a
				// combo uses those keys itself; the tooltip is rebuilt because the cell under the
				// cursor now shows another item.
				if (!(ActiveControl is ComboBox))
				{
					int direction = 0;
					switch (e.KeyCode)
					{
						case Keys.Up:
							direction = -1;
							break;
						case Keys.Down:
							direction = 1;
							break;
					}
					if (direction != 0)
					{
						int newIndex = signalStoreSelector.SelectedIndex + direction;
						if (newIndex >= 0 && newIndex < signalStoreSelector.Items.Count)
						{
							signalStoreSelector.SelectedIndex = newIndex;

							UpdateToolTip();
						}
					}
				}
			}
		}

		private void SignalTable_KeyUp(object sender, KeyEventArgs e)
		{
			keyDown = false;
		}

		/// <summary>
		/// Resizes only start the timer; the first tick stops it and lays out once, so a burst of
		/// resize events leads to a single UpdateTableSize.
		/// </summary>
		private void signalTablePanel_Resize(object sender, EventArgs e)
		{
			if (sender != signalTablePanel)
				return;

			if (!resizeDrawTableTimer.Enabled)
				resizeDrawTableTimer.Start();
		}

		private void resizeDrawTableTimer_Tick(object sender, EventArgs e)
		{
			resizeDrawTableTimer.Stop();

			UpdateTableSize();
		}

		/// <summary>
		/// A scrollbar Value of v moves the table up by v pixels inside the panel.
		/// </summary>
		private void signalTableScrollbar_ValueChanged(object sender, EventArgs e)
		{
			signalTableControl.Top = -signalTableScrollbar.Value;
		}

		/// <summary>
		/// Width Int32.MaxValue asks for the layout with nothing wrapped. The two deltas are the
		/// space the form uses around the panel, added back so the panel gets exactly the desired
		/// size; a narrow result keeps the minimum width instead.
		/// </summary>
		private void oneRowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int clientSizeDelta = ClientSize.Width - signalTablePanel.Width;
			int clientSizeHeightDelta = ClientSize.Height - signalTablePanel.Height;

			Size desiredSize = signalTableControl.CalculateOptimalSize(Int32.MaxValue);

			if (desiredSize.Width < (this.MinimumSize.Width - clientSizeDelta))
			{
				ClientSize = new Size(this.MinimumSize.Width, desiredSize.Height + clientSizeHeightDelta);
				return;
			}

			ClientSize = new Size(desiredSize.Width + clientSizeDelta, desiredSize.Height + clientSizeHeightDelta);
		}

		/// <summary>
		/// Searches for the narrowest width whose layout is one step taller than the single-row
		/// layout. Starting at half the one-row width plus 200, the first loop shrinks the width
		/// until the height changes; the second keeps shrinking while that new height holds and
		/// remembers the last size that still had it. Example: one row 1000 wide and 100 high
		/// starts at 700; if the height becomes 200 at 599 and 300 at 480, the window is sized for
		/// width 481.
		/// </summary>
		private void twoRowsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int clientSizeDelta = ClientSize.Width - signalTablePanel.Width;
			int clientSizeHeightDelta = ClientSize.Height - signalTablePanel.Height;

			Size desiredSize = signalTableControl.CalculateOptimalSize(Int32.MaxValue);

			if (desiredSize.Width < (this.MinimumSize.Width - clientSizeDelta))
			{
				ClientSize = new Size(this.MinimumSize.Width, desiredSize.Height + clientSizeHeightDelta);
				return;
			}

			int currentHeight = desiredSize.Height;

			int targetWidth = desiredSize.Width / 2 + 200;
			while (desiredSize.Height == currentHeight)
			{
				targetWidth--;
				desiredSize = signalTableControl.CalculateOptimalSize(targetWidth);
			}

			int lowestHeight = desiredSize.Height;
			Size twoRowsSize = desiredSize;

			while (desiredSize.Height == lowestHeight)
			{
				twoRowsSize = desiredSize;
				targetWidth--;
				desiredSize = signalTableControl.CalculateOptimalSize(targetWidth);
			}

			ClientSize = new Size(twoRowsSize.Width + clientSizeDelta, twoRowsSize.Height + clientSizeHeightDelta);
		}

		/// <summary>
		/// The default name is built from the central component's PhysicalId and the item's
		/// creation time in local time, formatted yyMMdd_hhmm with a 12-hour hour.
		/// </summary>
		private void exportImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
		    SignalStoreItem storeItem = signalTableControl.SelectedSignalStoreItem;

			var exportDialog = new SaveFileDialog
			{
				Filter = Strings.SaveImageFilter,
				DefaultExt = Strings.SaveImageDefaultExt,
				FileName = string.Format(Strings.SignalTableExportDefaultFilenameFormat, Program.DataManager.Device.CentralComponent.PhysicalId, storeItem.Created.ToLocalTime().ToString("yyMMdd_hhmm")) + Strings.SaveImageDefaultExt
			};

			DialogResult result = exportDialog.ShowDialog(this);

			// Only an OK result with a name saves the control's current Image; a failed save shows
			// the file name in an error box.
			if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(exportDialog.FileName))
			{
				try
				{
					signalTableControl.Image.Save(exportDialog.FileName);
				}
				catch (Exception)
				{
					MessageBox.Show(this, string.Format(Strings.MainFormErrorSavingFailedFormat, exportDialog.FileName), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Entry in the channel combo: index -1 with a null channel is the combined entry, and
		/// other entries show the channel cast to byte.
		/// </summary>
		private class ChannelItem
		{
			private int _index;
			private Channel _channel;

			public ChannelItem(int index, Channel channel)
			{
				_index = index;
				_channel = channel;
			}

			public int Index
			{
				get { return _index; }
			}

			public Channel Channel
			{
				get { return _channel; }
			}

			public override string ToString()
			{
				if (_index == -1)
					return Strings.ChannelItemCombined;
				else
					return string.Format(Strings.ChannelItemFormat, (byte)_channel);
			}
		}
	}
}
