/*
 * Asks whether to import event logs from the device, from the server or both, and gives server
 * events an optional lower date limit. Every check box or date change runs UpdateSettings. It
 * copies the choices into the three read-only properties and enables the date inputs only when
 * they apply. The caller reads those properties after the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI.Forms {
	public class EventLogImportQueryDialog : System.Windows.Forms.Form {
		TELVENIA.Device.Base mDevice;
		TELVENIA.Device.Connection.CommunicationManager mCommMan;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label questionLbl;
		private System.Windows.Forms.CheckBox deviceEventsCb;
		private System.Windows.Forms.CheckBox serverEventsCb;
		private System.Windows.Forms.DateTimePicker serverEventsNewerDtp;
		private System.Windows.Forms.CheckBox serverEventsNewerCb;
		private System.Windows.Forms.Button importBtn;
		private System.Windows.Forms.Button noImportBtn;


		public EventLogImportQueryDialog(TELVENIA.Device.Base device, DateTime initialTime) {
			InitializeComponent();
			Icon = QuaraTro.Product.Global.Get().Icon;

			mDevice = device;
			mCommMan = device.CommunicationManager;

			// A start date before the picker's MinDate becomes 31 days before now, or MinDate if
			// that is later; one past MaxDate becomes MaxDate.
			if (initialTime < serverEventsNewerDtp.MinDate) {
				DateTime newDate = DateTime.Now.Subtract(TimeSpan.FromDays(31.0));
				serverEventsNewerDtp.Value = newDate > serverEventsNewerDtp.MinDate ? newDate : serverEventsNewerDtp.MinDate;
			} else if (initialTime > serverEventsNewerDtp.MaxDate) {
				serverEventsNewerDtp.Value = serverEventsNewerDtp.MaxDate;
			} else {
				serverEventsNewerDtp.Value = initialTime;
			}

			// Shows the current culture's short date and short time together.
			serverEventsNewerDtp.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + ", " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
			serverEventsNewerDtp.Format = DateTimePickerFormat.Custom;

			// Fills the properties from the designer defaults, with all three boxes checked, even
			// if no change event has fired.
			UpdateSettings();
		}

		public bool ImportFromDevice { get; private set; }
		public bool ImportFromServer { get; private set; }
		public DateTime ImportFromServerMinDate { get; private set; }

		private void UpdateSettings() {
			ImportFromDevice = deviceEventsCb.Checked;
			ImportFromServer = serverEventsCb.Checked;
			// DateTime.MinValue when the date limit is unchecked; the date is still taken when
			// server import is off.
			ImportFromServerMinDate = serverEventsNewerCb.Checked ? serverEventsNewerDtp.Value : DateTime.MinValue;

			serverEventsNewerCb.Enabled = serverEventsCb.Checked;
			// The date picker needs both the server box and the date-limit box checked.
			serverEventsNewerDtp.Enabled = serverEventsNewerCb.Enabled && serverEventsNewerCb.Checked;
		}

		private void noImportBtn_Click(object sender, System.EventArgs e) {
			// Setting DialogResult on a modal form closes it with that result.
			DialogResult = DialogResult.Cancel;
		}

		private void importBtn_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.OK;
		}

		private void cb_CheckedChanged(object sender, System.EventArgs e) {
			UpdateSettings();
		}



		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TELVENIA.GUI.Forms.EventLogImportQueryDialog));
			this.questionLbl = new System.Windows.Forms.Label();
			this.deviceEventsCb = new System.Windows.Forms.CheckBox();
			this.serverEventsCb = new System.Windows.Forms.CheckBox();
			this.serverEventsNewerDtp = new System.Windows.Forms.DateTimePicker();
			this.serverEventsNewerCb = new System.Windows.Forms.CheckBox();
			this.importBtn = new System.Windows.Forms.Button();
			this.noImportBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// questionLbl
			// 
			resources.ApplyResources(this.questionLbl, "questionLbl");
			this.questionLbl.Name = "questionLbl";
			// 
			// deviceEventsCb
			// 
			resources.ApplyResources(this.deviceEventsCb, "deviceEventsCb");
			this.deviceEventsCb.Checked = true;
			this.deviceEventsCb.CheckState = System.Windows.Forms.CheckState.Checked;
			this.deviceEventsCb.Name = "deviceEventsCb";
			this.deviceEventsCb.UseVisualStyleBackColor = true;
			this.deviceEventsCb.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
			// 
			// serverEventsCb
			// 
			resources.ApplyResources(this.serverEventsCb, "serverEventsCb");
			this.serverEventsCb.Checked = true;
			this.serverEventsCb.CheckState = System.Windows.Forms.CheckState.Checked;
			this.serverEventsCb.Name = "serverEventsCb";
			this.serverEventsCb.UseVisualStyleBackColor = true;
			this.serverEventsCb.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
			// 
			// serverEventsNewerDtp
			// 
			resources.ApplyResources(this.serverEventsNewerDtp, "serverEventsNewerDtp");
			this.serverEventsNewerDtp.Name = "serverEventsNewerDtp";
			this.serverEventsNewerDtp.ValueChanged += new System.EventHandler(this.cb_CheckedChanged);
			// 
			// serverEventsNewerCb
			// 
			resources.ApplyResources(this.serverEventsNewerCb, "serverEventsNewerCb");
			this.serverEventsNewerCb.Checked = true;
			this.serverEventsNewerCb.CheckState = System.Windows.Forms.CheckState.Checked;
			this.serverEventsNewerCb.Name = "serverEventsNewerCb";
			this.serverEventsNewerCb.UseVisualStyleBackColor = true;
			this.serverEventsNewerCb.CheckedChanged += new System.EventHandler(this.cb_CheckedChanged);
			// 
			// importBtn
			// 
			resources.ApplyResources(this.importBtn, "importBtn");
			this.importBtn.Name = "importBtn";
			this.importBtn.UseVisualStyleBackColor = true;
			this.importBtn.Click += new System.EventHandler(this.importBtn_Click);
			// 
			// noImportBtn
			// 
			resources.ApplyResources(this.noImportBtn, "noImportBtn");
			this.noImportBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.noImportBtn.Name = "noImportBtn";
			this.noImportBtn.UseVisualStyleBackColor = true;
			this.noImportBtn.Click += new System.EventHandler(this.noImportBtn_Click);
			// 
			// EventLogImportQueryDialog
			// 
			this.AcceptButton = this.importBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.noImportBtn;
			this.Controls.Add(this.noImportBtn);
			this.Controls.Add(this.importBtn);
			this.Controls.Add(this.serverEventsNewerCb);
			this.Controls.Add(this.serverEventsNewerDtp);
			this.Controls.Add(this.serverEventsCb);
			this.Controls.Add(this.deviceEventsCb);
			this.Controls.Add(this.questionLbl);
			this.Name = "EventLogImportQueryDialog";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
