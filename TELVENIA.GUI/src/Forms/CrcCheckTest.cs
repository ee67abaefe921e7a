/*
 * Compares a checksum computed on the PC over the device's participant records with the checksum
 * each reachable repeater reports for the same id range. Check CRC starts a background thread that
 * computes the PC value with ComputeCRC. The thread then asks each repeater in turn, with up to
 * three attempts. Every result is printed, green when it equals the PC value and red when it
 * differs. PrintLine marshals output to the UI thread, and mAbort, set in Dispose, stops the
 * thread at its next check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI.Forms
{
	public class CrcCheckTest : Form {
		CommunicationManager	_commManager;
		TELVENIA.Device.Base			_device;
		/// <summary>
		/// Set only in Dispose; the worker thread reads it between steps and returns.
		/// </summary>
		bool					mAbort;

		private CrcCheckTest() : base() {
			InitializeComponent();
		}

		public CrcCheckTest(CommunicationManager _cManager, TELVENIA.Device.Base Device) : this() {
			this._commManager = _cManager;
			this._device = Device;
			lbProgress.Text = "";
		}
		#region Helper
		/// <summary>
		/// Sums the CCITT checksums of the participants that exist between von and bis. For each id
		/// in that range with no participant, it adds the checksum of a fixed 26-byte record
		/// carrying that id. The 32-bit sum is folded to 16 bits by adding its high and low words
		/// twice: 0x0001FFFF gives 0xFFFF + 0x0001 = 0x10000, then 0x0000 + 0x0001 = 0x0001.
		/// </summary>
		ushort ComputeCRC(LogId von, LogId bis) {
			List<LogId> participants = new List<LogId>();
			for (int i = (byte)von; i <= (byte)bis; i++) {
				participants.Add((LogId)i);
			}
			uint crc = 0;
			foreach (var item in _device.Components.Participants.Where(a => a.Id >= (byte)von && a.Id <= (byte)bis)) {
				participants.Remove((LogId)item.Id);
				byte[] data = (byte[])(ComponentData)item;
				crc += ComputeCcittV41Build(data);
			}
			foreach (var pId in participants) {
				byte[] data = new byte[] { 0x00, 0x00, 0x00, 0x00, (byte)pId, 0x00, 0x00, 0x00
					, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xFF, 0x00, 0x00, 0x00
					, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
				crc += ComputeCcittV41Build(data);
			}
			ushort lowWord = (ushort)(crc & 0xFFFF);
			ushort topWord = (ushort)(crc >> 16);
			crc = (uint)(lowWord + topWord);
			lowWord = (ushort)(crc & 0xFFFF);
			topWord = (ushort)(crc >> 16);
			ushort result = (ushort)(lowWord + topWord);
			return result;
		}

		/// <summary>
		/// Starts from 0 and covers every byte but the last two, so a 26-byte record contributes 24
		/// bytes.
		/// </summary>
		ushort ComputeCcittV41Build(byte[] pubData) {
			byte v = 0;
			ushort iCrc = 0;
			for (; v < pubData.Length - 2; v++) {
				iCrc = ComputeCcittByte(iCrc, pubData[v]);
			}
			return iCrc;
		}
		/// <summary>
		/// One byte step of the table-free CCITT update: swap the CRC's bytes, XOR in the data
		/// byte, then fold in shifted copies of the low bits.
		/// </summary>
		ushort ComputeCcittByte(ushort uiCrc, byte ubData) {
			ushort t = (ushort)(uiCrc >> 8 | uiCrc << 8);
			t ^= ubData;
			t ^= (ushort)((t & 0xFF) >>4);
			t ^= (ushort)(t << 8 << 4);
			t ^= (ushort)((t & 0xFF) << 4 << 1);
			return t;
		}
		#endregion

		#region GUI
		#region Helper
		/// <summary>
		/// Empty text, non-numbers, negative values and values above 65535 throw and give def; 256
		/// to 65535 keep only the low byte, so "300" gives 44.
		/// </summary>
		byte ParseByte(string s, byte def) {
			try {
				ushort v = Convert.ToUInt16(s);
				return (byte)v;
			} catch {
				return def;
			}
		}
		/// <summary>
		/// From the worker thread it re-posts itself with BeginInvoke and returns at once. On the
		/// UI thread, an empty selection at the end makes the appended line take the given color.
		/// </summary>
		void PrintLine(string text, Color color, string context) {
			if (this.InvokeRequired) {
				this.BeginInvoke((MethodInvoker)delegate { PrintLine(text, color, context); });
				return;
			}
			rtbCRCs.SelectionStart = rtbCRCs.TextLength;
			rtbCRCs.SelectionLength = 0;
			rtbCRCs.SelectionColor = color;

			rtbCRCs.AppendText(String.Format("{0} {1}\n", text, context));
		}
		void PrintCrc(ushort crc, Color color, string context) {
			PrintLine(crc.ToString("X4"), color, context);
		}
		#endregion

		private void BtGiveEmHell_Click(object sender, EventArgs e) {
			// Read here on the UI thread, since the worker thread may not touch the text boxes
			// directly.
			string vonText = tbVon.Text;
			string bisText = tbBis.Text;
			Thread t = new Thread(delegate() {
				BtGiveEmHell.Invoke((MethodInvoker)delegate { BtGiveEmHell.Enabled = false; });
				var repeaters = _device.Components.Repeaters.Where(r=> r.Reachable).ToList();
				int repCount = repeaters.Count;
				ushort[] crcs = new ushort[repCount + 1];
				byte von = ParseByte(vonText, 1);
				byte bis = ParseByte(bisText, 100);
				// Keeps the range at least one id long: von 50 and bis 10 become 50 to 50.
				if (bis < von)
					bis = von;
				// Step 1 is the PC value and each repeater adds one, so two reachable repeaters
				// show 1 / 3, then 2 / 3 and 3 / 3.
				lbProgress.Invoke((MethodInvoker)delegate { lbProgress.Text = String.Format("1 / {0}", repCount + 1); });
				crcs[0] = ComputeCRC((LogId)von, (LogId)bis);
				PrintCrc(crcs[0], System.Drawing.Color.Black, "PC");
				int i = 1;
				foreach (var rep in repeaters) {
					if(mAbort) return;
					#region Try to get result node CRC MAX_RETRY for each node
					int retryCounter = 0;
					// Each attempt waits 2 s and sends the request. A failed send or no matching
					// reply counts a retry, and a reply leaves the loop.
					while (retryCounter < 3) {
						Thread.Sleep(2000);
						if (mAbort) return;
						lbProgress.Invoke((MethodInvoker)delegate { lbProgress.Text = String.Format("{0} / {1}", i + 1, repCount + 1); });
						SensorCall cmd = SensorCall.GetBsdCrc((LogId)rep.Id, (LogId)von, (LogId)bis);
						ReceiveQueueHandler rq = new ReceiveQueueHandler(_commManager, new List<Type>() { typeof(HfDataPackage) });
						try {
							_commManager.Send(cmd);
						} catch {
							if (mAbort) return;
							retryCounter++;
							continue;
						}
						bool hasReceived = false;
						// Waits up to 10 s for each batch of frames and keeps waiting while
						// batches arrive without the CRC answer.
						while (rq.ReceivedEvent.WaitOne(10000)) {
							List<Frame> receivedPackages = rq.DequeueAll();
							foreach (HfDataPackage item in receivedPackages) {
								if (item.FieldCommandType == HfDataPackage.CommandType.HfBsdComponentsCRC) {
									// Payload byte 7 is the high byte and byte 6 the low byte, so
									// 0x12 and 0x34 give 0x1234.
									crcs[i] = (ushort)(item.Payload[7] << 8);
									crcs[i] += item.Payload[6];
									bool ok = crcs[i] == crcs[0];
									PrintCrc(crcs[i], ok ? Color.Green : Color.Red, rep.FullName);
									hasReceived = true;
									break;
								}
							}
							if (hasReceived)
								break;
						}
						if (!hasReceived) {
							if (mAbort) return;
							retryCounter++;
							continue;
						}
						// received answer
						i++;
						break;
					}
					#endregion
					#region Print ???? if unable to get result from node
					// After three failed attempts the repeater's line shows ???? in place of a
					// value.
					if (retryCounter >= 3) {
						PrintLine("????", Color.Black, rep.FullName);
					}
					#endregion
				}
				PrintLine("Done", Color.Black, String.Empty);
				BtGiveEmHell.Invoke((MethodInvoker)delegate { BtGiveEmHell.Enabled = true; });
			});
			t.Name = "crc check test";
			t.IsBackground = true;
			t.Start();
		}
 
		#endregion

		#region Designer

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			mAbort = true;
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.BtGiveEmHell = new System.Windows.Forms.Button();
			this.rtbCRCs = new System.Windows.Forms.RichTextBox();
			this.lbProgress = new System.Windows.Forms.Label();
			this.tbVon = new System.Windows.Forms.TextBox();
			this.tbBis = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// BtGiveEmHell
			// 
			this.BtGiveEmHell.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.BtGiveEmHell.Location = new System.Drawing.Point(193, 83);
			this.BtGiveEmHell.Name = "BtGiveEmHell";
			this.BtGiveEmHell.Size = new System.Drawing.Size(79, 23);
			this.BtGiveEmHell.TabIndex = 3;
			this.BtGiveEmHell.Text = "Check CRC";
			this.BtGiveEmHell.UseVisualStyleBackColor = true;
			this.BtGiveEmHell.Click += new System.EventHandler(this.BtGiveEmHell_Click);
			// 
			// rtbCRCs
			// 
			this.rtbCRCs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.rtbCRCs.Location = new System.Drawing.Point(12, 12);
			this.rtbCRCs.Name = "rtbCRCs";
			this.rtbCRCs.Size = new System.Drawing.Size(175, 238);
			this.rtbCRCs.TabIndex = 0;
			this.rtbCRCs.Text = "";
			// 
			// lbProgress
			// 
			this.lbProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbProgress.AutoSize = true;
			this.lbProgress.Location = new System.Drawing.Point(193, 15);
			this.lbProgress.Name = "lbProgress";
			this.lbProgress.Size = new System.Drawing.Size(48, 13);
			this.lbProgress.TabIndex = 1;
			this.lbProgress.Text = "Progress";
			// 
			// tbVon
			// 
			this.tbVon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.tbVon.Location = new System.Drawing.Point(193, 31);
			this.tbVon.Name = "tbVon";
			this.tbVon.Size = new System.Drawing.Size(79, 20);
			this.tbVon.TabIndex = 1;
			this.tbVon.Text = "1";
			// 
			// tbBis
			// 
			this.tbBis.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.tbBis.Location = new System.Drawing.Point(193, 57);
			this.tbBis.Name = "tbBis";
			this.tbBis.Size = new System.Drawing.Size(79, 20);
			this.tbBis.TabIndex = 2;
			this.tbBis.Text = "100";
			// 
			// CrcCheckTest
			// 
			this.AcceptButton = this.BtGiveEmHell;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Tomato;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Controls.Add(this.tbBis);
			this.Controls.Add(this.tbVon);
			this.Controls.Add(this.lbProgress);
			this.Controls.Add(this.rtbCRCs);
			this.Controls.Add(this.BtGiveEmHell);
			this.Name = "CrcCheckTest";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CrcCheckTest";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		private System.ComponentModel.IContainer components;
		private Button BtGiveEmHell;
		private RichTextBox rtbCRCs;
		private Label lbProgress;
		private TextBox tbVon;
		private TextBox tbBis;

		#endregion
	}
}
