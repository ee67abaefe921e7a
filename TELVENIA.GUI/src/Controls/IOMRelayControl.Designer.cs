namespace TELVENIA.GUI.Controls
{
	partial class IOMRelayControl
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

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IOMRelayControl));
			this.moduleGroupBox = new System.Windows.Forms.GroupBox();
			this.relay2TypeButton = new System.Windows.Forms.Button();
			this.relay1TypeButton = new System.Windows.Forms.Button();
			this.relay2ConfigureButton = new System.Windows.Forms.Button();
			this.relay1ConfigureButton = new System.Windows.Forms.Button();
			this.relay2led = new System.Windows.Forms.PictureBox();
			this.relay1led = new System.Windows.Forms.PictureBox();
			this.relay2ResetButton = new System.Windows.Forms.Button();
			this.relay2SetButton = new System.Windows.Forms.Button();
			this.relay2Label = new System.Windows.Forms.Label();
			this.relay1ResetButton = new System.Windows.Forms.Button();
			this.relay1SetButton = new System.Windows.Forms.Button();
			this.relay1Label = new System.Windows.Forms.Label();
			this.moduleGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.relay2led)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.relay1led)).BeginInit();
			this.SuspendLayout();
			// 
			// moduleGroupBox
			// 
			this.moduleGroupBox.Controls.Add(this.relay2TypeButton);
			this.moduleGroupBox.Controls.Add(this.relay1TypeButton);
			this.moduleGroupBox.Controls.Add(this.relay2ConfigureButton);
			this.moduleGroupBox.Controls.Add(this.relay1ConfigureButton);
			this.moduleGroupBox.Controls.Add(this.relay2led);
			this.moduleGroupBox.Controls.Add(this.relay1led);
			this.moduleGroupBox.Controls.Add(this.relay2ResetButton);
			this.moduleGroupBox.Controls.Add(this.relay2SetButton);
			this.moduleGroupBox.Controls.Add(this.relay2Label);
			this.moduleGroupBox.Controls.Add(this.relay1ResetButton);
			this.moduleGroupBox.Controls.Add(this.relay1SetButton);
			this.moduleGroupBox.Controls.Add(this.relay1Label);
			resources.ApplyResources(this.moduleGroupBox, "moduleGroupBox");
			this.moduleGroupBox.Name = "moduleGroupBox";
			this.moduleGroupBox.TabStop = false;
			// 
			// relay2TypeButton
			// 
			this.relay2TypeButton.FlatAppearance.BorderSize = 0;
			this.relay2TypeButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
			this.relay2TypeButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.relay2TypeButton, "relay2TypeButton");
			this.relay2TypeButton.Name = "relay2TypeButton";
			this.relay2TypeButton.UseVisualStyleBackColor = true;
			this.relay2TypeButton.Click += new System.EventHandler(this.relay2TypeButton_Click);
			// 
			// relay1TypeButton
			// 
			this.relay1TypeButton.FlatAppearance.BorderSize = 0;
			this.relay1TypeButton.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
			this.relay1TypeButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.relay1TypeButton, "relay1TypeButton");
			this.relay1TypeButton.Name = "relay1TypeButton";
			this.relay1TypeButton.UseVisualStyleBackColor = true;
			this.relay1TypeButton.Click += new System.EventHandler(this.relay1TypeButton_Click);
			// 
			// relay2ConfigureButton
			// 
			resources.ApplyResources(this.relay2ConfigureButton, "relay2ConfigureButton");
			this.relay2ConfigureButton.Name = "relay2ConfigureButton";
			this.relay2ConfigureButton.UseVisualStyleBackColor = true;
			this.relay2ConfigureButton.Click += new System.EventHandler(this.relay2ConfigureButton_Click);
			// 
			// relay1ConfigureButton
			// 
			resources.ApplyResources(this.relay1ConfigureButton, "relay1ConfigureButton");
			this.relay1ConfigureButton.Name = "relay1ConfigureButton";
			this.relay1ConfigureButton.UseVisualStyleBackColor = true;
			this.relay1ConfigureButton.Click += new System.EventHandler(this.relay1ConfigureButton_Click);
			// 
			// relay2led
			// 
			resources.ApplyResources(this.relay2led, "relay2led");
			this.relay2led.Name = "relay2led";
			this.relay2led.TabStop = false;
			// 
			// relay1led
			// 
			resources.ApplyResources(this.relay1led, "relay1led");
			this.relay1led.Name = "relay1led";
			this.relay1led.TabStop = false;
			// 
			// relay2ResetButton
			// 
			resources.ApplyResources(this.relay2ResetButton, "relay2ResetButton");
			this.relay2ResetButton.Name = "relay2ResetButton";
			this.relay2ResetButton.UseVisualStyleBackColor = true;
			this.relay2ResetButton.Click += new System.EventHandler(this.relay2ResetButton_Click);
			// 
			// relay2SetButton
			// 
			resources.ApplyResources(this.relay2SetButton, "relay2SetButton");
			this.relay2SetButton.Name = "relay2SetButton";
			this.relay2SetButton.UseVisualStyleBackColor = true;
			this.relay2SetButton.Click += new System.EventHandler(this.relay2SetButton_Click);
			// 
			// relay2Label
			// 
			resources.ApplyResources(this.relay2Label, "relay2Label");
			this.relay2Label.Name = "relay2Label";
			// 
			// relay1ResetButton
			// 
			resources.ApplyResources(this.relay1ResetButton, "relay1ResetButton");
			this.relay1ResetButton.Name = "relay1ResetButton";
			this.relay1ResetButton.UseVisualStyleBackColor = true;
			this.relay1ResetButton.Click += new System.EventHandler(this.relay1ResetButton_Click);
			// 
			// relay1SetButton
			// 
			resources.ApplyResources(this.relay1SetButton, "relay1SetButton");
			this.relay1SetButton.Name = "relay1SetButton";
			this.relay1SetButton.UseVisualStyleBackColor = true;
			this.relay1SetButton.Click += new System.EventHandler(this.relay1SetButton_Click);
			// 
			// relay1Label
			// 
			resources.ApplyResources(this.relay1Label, "relay1Label");
			this.relay1Label.Name = "relay1Label";
			// 
			// IOMRelayControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.moduleGroupBox);
			this.Name = "IOMRelayControl";
			this.moduleGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.relay2led)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.relay1led)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox moduleGroupBox;
		private System.Windows.Forms.Button relay2ConfigureButton;
		private System.Windows.Forms.Button relay1ConfigureButton;
		private System.Windows.Forms.PictureBox relay2led;
		private System.Windows.Forms.PictureBox relay1led;
		private System.Windows.Forms.Button relay2ResetButton;
		private System.Windows.Forms.Button relay2SetButton;
		private System.Windows.Forms.Label relay2Label;
		private System.Windows.Forms.Button relay1ResetButton;
		private System.Windows.Forms.Button relay1SetButton;
		private System.Windows.Forms.Label relay1Label;
		private System.Windows.Forms.Button relay2TypeButton;
		private System.Windows.Forms.Button relay1TypeButton;
	}
}
