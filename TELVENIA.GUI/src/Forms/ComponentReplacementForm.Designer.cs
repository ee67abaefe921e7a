namespace TELVENIA.GUI.Forms
{
	partial class ComponentReplacementForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComponentReplacementForm));
			this.pbProgress = new System.Windows.Forms.ProgressBar();
			this.lProgressMessage = new System.Windows.Forms.Label();
			this.bAbort = new System.Windows.Forms.Button();
			this.bStart = new System.Windows.Forms.Button();
			this.iComponentIcon = new System.Windows.Forms.PictureBox();
			this.lComponentName = new System.Windows.Forms.Label();
			this.lComponentInfo = new System.Windows.Forms.Label();
			this.lSerialNumber = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.iComponentIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// pbProgress
			// 
			resources.ApplyResources(this.pbProgress, "pbProgress");
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// lProgressMessage
			// 
			resources.ApplyResources(this.lProgressMessage, "lProgressMessage");
			this.lProgressMessage.Name = "lProgressMessage";
			// 
			// bAbort
			// 
			resources.ApplyResources(this.bAbort, "bAbort");
			this.bAbort.Name = "bAbort";
			this.bAbort.UseVisualStyleBackColor = true;
			this.bAbort.Click += new System.EventHandler(this.bAbort_Click);
			// 
			// bStart
			// 
			resources.ApplyResources(this.bStart, "bStart");
			this.bStart.Name = "bStart";
			this.bStart.UseVisualStyleBackColor = true;
			this.bStart.Click += new System.EventHandler(this.bStart_Click);
			// 
			// iComponentIcon
			// 
			resources.ApplyResources(this.iComponentIcon, "iComponentIcon");
			this.iComponentIcon.Name = "iComponentIcon";
			this.iComponentIcon.TabStop = false;
			// 
			// lComponentName
			// 
			resources.ApplyResources(this.lComponentName, "lComponentName");
			this.lComponentName.Name = "lComponentName";
			// 
			// lComponentInfo
			// 
			resources.ApplyResources(this.lComponentInfo, "lComponentInfo");
			this.lComponentInfo.Name = "lComponentInfo";
			// 
			// lSerialNumber
			// 
			resources.ApplyResources(this.lSerialNumber, "lSerialNumber");
			this.lSerialNumber.Name = "lSerialNumber";
			// 
			// ComponentReplacementForm
			// 
			this.AcceptButton = this.bStart;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.bAbort;
			this.Controls.Add(this.lSerialNumber);
			this.Controls.Add(this.lComponentInfo);
			this.Controls.Add(this.lComponentName);
			this.Controls.Add(this.iComponentIcon);
			this.Controls.Add(this.bStart);
			this.Controls.Add(this.bAbort);
			this.Controls.Add(this.lProgressMessage);
			this.Controls.Add(this.pbProgress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ComponentReplacementForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ComponentReplacementForm_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ComponentReplacementForm_FormClosed);
			this.Load += new System.EventHandler(this.ComponentReplacementForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.iComponentIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ProgressBar pbProgress;
		private System.Windows.Forms.Label lProgressMessage;
		private System.Windows.Forms.Button bAbort;
		private System.Windows.Forms.Button bStart;
		private System.Windows.Forms.PictureBox iComponentIcon;
		private System.Windows.Forms.Label lComponentName;
		private System.Windows.Forms.Label lComponentInfo;
		private System.Windows.Forms.Label lSerialNumber;
	}
}
