namespace TELVENIA.GUI.Forms
{
    partial class SimulateNetworkAlarmDialog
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulateNetworkAlarmDialog));
            this.nudPanelNumber = new QuaraTro.Controls.NumericUpDown();
            this.nudParticipantID = new QuaraTro.Controls.NumericUpDown();
            this.tbDisplayText = new System.Windows.Forms.TextBox();
            this.bSetAlarm = new System.Windows.Forms.Button();
            this.bResetAlarm = new System.Windows.Forms.Button();
            this.lPanelNumber = new System.Windows.Forms.Label();
            this.lZone = new System.Windows.Forms.Label();
            this.lParticipantID = new System.Windows.Forms.Label();
            this.lDisplayText = new System.Windows.Forms.Label();
            this.tlpOptions = new System.Windows.Forms.TableLayoutPanel();
            this.pOptions = new System.Windows.Forms.Panel();
            this.nudZone = new QuaraTro.Controls.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.nudPanelNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudParticipantID)).BeginInit();
            this.tlpOptions.SuspendLayout();
            this.pOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudZone)).BeginInit();
            this.SuspendLayout();
            // 
            // nudPanelNumber
            // 
            this.nudPanelNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.nudPanelNumber.Location = new System.Drawing.Point(117, 5);
            this.nudPanelNumber.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.nudPanelNumber.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudPanelNumber.Name = "nudPanelNumber";
            this.nudPanelNumber.Size = new System.Drawing.Size(108, 20);
            this.nudPanelNumber.TabIndex = 1;
            this.nudPanelNumber.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // nudParticipantID
            // 
            this.nudParticipantID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.nudParticipantID.Location = new System.Drawing.Point(117, 65);
            this.nudParticipantID.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudParticipantID.Name = "nudParticipantID";
            this.nudParticipantID.Size = new System.Drawing.Size(108, 20);
            this.nudParticipantID.TabIndex = 5;
            this.nudParticipantID.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // tbDisplayText
            // 
            this.tbDisplayText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbDisplayText.Location = new System.Drawing.Point(117, 95);
            this.tbDisplayText.MaxLength = 15;
            this.tbDisplayText.Name = "tbDisplayText";
            this.tbDisplayText.Size = new System.Drawing.Size(108, 20);
            this.tbDisplayText.TabIndex = 7;
            // 
            // bSetAlarm
            // 
            this.bSetAlarm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bSetAlarm.Location = new System.Drawing.Point(117, 123);
            this.bSetAlarm.Name = "bSetAlarm";
            this.bSetAlarm.Size = new System.Drawing.Size(108, 24);
            this.bSetAlarm.TabIndex = 8;
            this.bSetAlarm.Text = "Setzen";
            this.bSetAlarm.UseVisualStyleBackColor = true;
            this.bSetAlarm.Click += new System.EventHandler(this.bSetAlarm_Click);
            // 
            // bResetAlarm
            // 
            this.bResetAlarm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bResetAlarm.Location = new System.Drawing.Point(117, 153);
            this.bResetAlarm.Name = "bResetAlarm";
            this.bResetAlarm.Size = new System.Drawing.Size(108, 29);
            this.bResetAlarm.TabIndex = 9;
            this.bResetAlarm.Text = "Rücksetzen";
            this.bResetAlarm.UseVisualStyleBackColor = true;
            this.bResetAlarm.Click += new System.EventHandler(this.bResetAlarm_Click);
            // 
            // lPanelNumber
            // 
            this.lPanelNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lPanelNumber.Location = new System.Drawing.Point(3, 0);
            this.lPanelNumber.Name = "lPanelNumber";
            this.lPanelNumber.Size = new System.Drawing.Size(108, 30);
            this.lPanelNumber.TabIndex = 0;
            this.lPanelNumber.Text = "Zentralen-Nummer";
            this.lPanelNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lZone
            // 
            this.lZone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lZone.Location = new System.Drawing.Point(3, 30);
            this.lZone.Name = "lZone";
            this.lZone.Size = new System.Drawing.Size(108, 30);
            this.lZone.TabIndex = 2;
            this.lZone.Text = "Meldebereich";
            this.lZone.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lParticipantID
            // 
            this.lParticipantID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lParticipantID.Location = new System.Drawing.Point(3, 60);
            this.lParticipantID.Name = "lParticipantID";
            this.lParticipantID.Size = new System.Drawing.Size(108, 30);
            this.lParticipantID.TabIndex = 4;
            this.lParticipantID.Text = "Teilnehmer-ID";
            this.lParticipantID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lDisplayText
            // 
            this.lDisplayText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lDisplayText.Location = new System.Drawing.Point(3, 90);
            this.lDisplayText.Name = "lDisplayText";
            this.lDisplayText.Size = new System.Drawing.Size(108, 30);
            this.lDisplayText.TabIndex = 6;
            this.lDisplayText.Text = "Display-Text";
            this.lDisplayText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tlpOptions
            // 
            this.tlpOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpOptions.ColumnCount = 2;
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpOptions.Controls.Add(this.nudZone, 1, 1);
            this.tlpOptions.Controls.Add(this.nudPanelNumber, 1, 0);
            this.tlpOptions.Controls.Add(this.lDisplayText, 0, 3);
            this.tlpOptions.Controls.Add(this.lParticipantID, 0, 2);
            this.tlpOptions.Controls.Add(this.nudParticipantID, 1, 2);
            this.tlpOptions.Controls.Add(this.lZone, 0, 1);
            this.tlpOptions.Controls.Add(this.tbDisplayText, 1, 3);
            this.tlpOptions.Controls.Add(this.lPanelNumber, 0, 0);
            this.tlpOptions.Controls.Add(this.bSetAlarm, 1, 5);
            this.tlpOptions.Controls.Add(this.bResetAlarm, 1, 6);
            this.tlpOptions.Location = new System.Drawing.Point(3, 3);
            this.tlpOptions.Name = "tlpOptions";
            this.tlpOptions.RowCount = 7;
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 16.66667F));
            this.tlpOptions.Size = new System.Drawing.Size(228, 185);
            this.tlpOptions.TabIndex = 10;
            // 
            // pOptions
            // 
            this.pOptions.Controls.Add(this.tlpOptions);
            this.pOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pOptions.Location = new System.Drawing.Point(0, 0);
            this.pOptions.Name = "pOptions";
            this.pOptions.Size = new System.Drawing.Size(234, 191);
            this.pOptions.TabIndex = 11;
            // 
            // nudZone
            // 
            this.nudZone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.nudZone.Location = new System.Drawing.Point(117, 35);
            this.nudZone.Maximum = new decimal(new int[] { 4, 0, 0, 0 });
            this.nudZone.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudZone.Name = "nudZone";
            this.nudZone.Size = new System.Drawing.Size(108, 20);
            this.nudZone.TabIndex = 3;
            this.nudZone.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // SimulateNetworkAlarmDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(234, 191);
            this.Controls.Add(this.pOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimulateNetworkAlarmDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Simulation Netzwerk-Alarm";
            this.Load += new System.EventHandler(this.SimulateNetworkAlarmDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudPanelNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudParticipantID)).EndInit();
            this.tlpOptions.ResumeLayout(false);
            this.tlpOptions.PerformLayout();
            this.pOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudZone)).EndInit();
            this.ResumeLayout(false);
        }

        private QuaraTro.Controls.NumericUpDown nudPanelNumber;
        private QuaraTro.Controls.NumericUpDown nudParticipantID;
        private System.Windows.Forms.TextBox tbDisplayText;
        private System.Windows.Forms.Button bSetAlarm;
        private System.Windows.Forms.Button bResetAlarm;
        private System.Windows.Forms.Label lPanelNumber;
        private System.Windows.Forms.Label lZone;
        private System.Windows.Forms.Label lParticipantID;
        private System.Windows.Forms.Label lDisplayText;
        private System.Windows.Forms.TableLayoutPanel tlpOptions;
        private System.Windows.Forms.Panel pOptions;
        private QuaraTro.Controls.NumericUpDown nudZone;
    }
}
