namespace TELVENIA.GUI.Forms
{
	partial class SystemTimeForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemTimeForm));
			this.datePicker = new System.Windows.Forms.MonthCalendar();
			this.timePicker = new System.Windows.Forms.DateTimePicker();
			this.btnSet = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.systemTimeButton = new System.Windows.Forms.Button();
			this.getButton = new System.Windows.Forms.Button();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// datePicker
			// 
			resources.ApplyResources(this.datePicker, "datePicker");
			this.tableLayoutPanel.SetColumnSpan(this.datePicker, 2);
			this.datePicker.MaxSelectionCount = 1;
			this.datePicker.Name = "datePicker";
			// 
			// timePicker
			// 
			resources.ApplyResources(this.timePicker, "timePicker");
			this.tableLayoutPanel.SetColumnSpan(this.timePicker, 2);
			this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.timePicker.Name = "timePicker";
			this.timePicker.ShowUpDown = true;
			// 
			// btnSet
			// 
			resources.ApplyResources(this.btnSet, "btnSet");
			this.btnSet.Name = "btnSet";
			this.toolTip.SetToolTip(this.btnSet, resources.GetString("btnSet.ToolTip"));
			this.btnSet.UseVisualStyleBackColor = true;
			this.btnSet.Click += new System.EventHandler(this.BtnSetClick);
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.Name = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.BtnCloseClick);
			// 
			// systemTimeButton
			// 
			resources.ApplyResources(this.systemTimeButton, "systemTimeButton");
			this.systemTimeButton.Name = "systemTimeButton";
			this.toolTip.SetToolTip(this.systemTimeButton, resources.GetString("systemTimeButton.ToolTip"));
			this.systemTimeButton.UseVisualStyleBackColor = true;
			this.systemTimeButton.Click += new System.EventHandler(this.systemTimeButton_Click);
			// 
			// getButton
			// 
			resources.ApplyResources(this.getButton, "getButton");
			this.getButton.Name = "getButton";
			this.toolTip.SetToolTip(this.getButton, resources.GetString("getButton.ToolTip"));
			this.getButton.UseVisualStyleBackColor = true;
			this.getButton.Click += new System.EventHandler(this.getButton_Click);
			// 
			// tableLayoutPanel
			// 
			resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
			this.tableLayoutPanel.Controls.Add(this.datePicker, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.btnClose, 1, 3);
			this.tableLayoutPanel.Controls.Add(this.systemTimeButton, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.timePicker, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.getButton, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.btnSet, 0, 2);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			// 
			// SystemTimeForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel);
			this.MaximizeBox = false;
			this.Name = "SystemTimeForm";
			this.Load += new System.EventHandler(this.SystemTimeFormLoad);
			this.tableLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.MonthCalendar datePicker;
		private System.Windows.Forms.DateTimePicker timePicker;
		private System.Windows.Forms.Button btnSet;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Button systemTimeButton;
		private System.Windows.Forms.Button getButton;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
