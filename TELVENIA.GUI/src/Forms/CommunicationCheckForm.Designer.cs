namespace TELVENIA.GUI.Forms
{
    partial class CommunicationCheckForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _commManager.FrameReceived -= _commManager_FrameReceived;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicationCheckForm));
            this.targetSelector = new System.Windows.Forms.ComboBox();
            this.startBtn = new System.Windows.Forms.Button();
            this.testProgress = new System.Windows.Forms.ProgressBar();
            this.secondTimer = new System.Windows.Forms.Timer(this.components);
            this.checkConfigurationTimeoutUd = new System.Windows.Forms.DomainUpDown();
            this.communicationCheckRadioButton = new System.Windows.Forms.RadioButton();
            this.testAlarmRadioButton = new System.Windows.Forms.RadioButton();
            this.checkConfigurationRadioButton = new System.Windows.Forms.RadioButton();
            this.participantsLb = new QuaraTro.Controls.ColoredListBox();
            this.SuspendLayout();
            // 
            // targetSelector
            // 
            resources.ApplyResources(this.targetSelector, "targetSelector");
            this.targetSelector.FormattingEnabled = true;
            this.targetSelector.Name = "targetSelector";
            this.targetSelector.SelectedIndexChanged += new System.EventHandler(this.targetSelector_SelectedIndexChanged);
            // 
            // startBtn
            // 
            resources.ApplyResources(this.startBtn, "startBtn");
            this.startBtn.Name = "startBtn";
            this.startBtn.UseVisualStyleBackColor = true;
            this.startBtn.Click += new System.EventHandler(this.startBtn_Click);
            // 
            // testProgress
            // 
            resources.ApplyResources(this.testProgress, "testProgress");
            this.testProgress.Name = "testProgress";
            // 
            // secondTimer
            // 
            this.secondTimer.Interval = 1000;
            this.secondTimer.Tick += new System.EventHandler(this.secondTimer_Tick);
            // 
            // checkConfigurationTimeoutUd
            // 
            resources.ApplyResources(this.checkConfigurationTimeoutUd, "checkConfigurationTimeoutUd");
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items1"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items2"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items3"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items4"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items5"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items6"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items7"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items8"));
            this.checkConfigurationTimeoutUd.Items.Add(resources.GetString("checkConfigurationTimeoutUd.Items9"));
            this.checkConfigurationTimeoutUd.Name = "checkConfigurationTimeoutUd";
            // 
            // communicationCheckRadioButton
            // 
            resources.ApplyResources(this.communicationCheckRadioButton, "communicationCheckRadioButton");
            this.communicationCheckRadioButton.Checked = true;
            this.communicationCheckRadioButton.Name = "communicationCheckRadioButton";
            this.communicationCheckRadioButton.TabStop = true;
            this.communicationCheckRadioButton.UseVisualStyleBackColor = true;
            // 
            // testAlarmRadioButton
            // 
            resources.ApplyResources(this.testAlarmRadioButton, "testAlarmRadioButton");
            this.testAlarmRadioButton.Name = "testAlarmRadioButton";
            this.testAlarmRadioButton.UseVisualStyleBackColor = true;
            this.testAlarmRadioButton.CheckedChanged += new System.EventHandler(this.testAlarmRadioButton_CheckedChanged);
            // 
            // checkConfigurationRadioButton
            // 
            resources.ApplyResources(this.checkConfigurationRadioButton, "checkConfigurationRadioButton");
            this.checkConfigurationRadioButton.Name = "checkConfigurationRadioButton";
            this.checkConfigurationRadioButton.UseVisualStyleBackColor = true;
            this.checkConfigurationRadioButton.CheckedChanged += new System.EventHandler(this.checkConfigurationRadioButton_CheckedChanged);
            // 
            // participantsLb
            // 
            resources.ApplyResources(this.participantsLb, "participantsLb");
            this.participantsLb.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.participantsLb.FormattingEnabled = true;
            this.participantsLb.MultiColumn = true;
            this.participantsLb.Name = "participantsLb";
            this.participantsLb.KeyUp += new System.Windows.Forms.KeyEventHandler(this.participantsLb_KeyUp);
            // 
            // CommunicationCheckForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.participantsLb);
            this.Controls.Add(this.checkConfigurationRadioButton);
            this.Controls.Add(this.testAlarmRadioButton);
            this.Controls.Add(this.communicationCheckRadioButton);
            this.Controls.Add(this.checkConfigurationTimeoutUd);
            this.Controls.Add(this.testProgress);
            this.Controls.Add(this.startBtn);
            this.Controls.Add(this.targetSelector);
            this.Name = "CommunicationCheckForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommunicationCheckForm_FormClosing);
            this.Load += new System.EventHandler(this.broadcastCheckForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox targetSelector;
        private System.Windows.Forms.Button startBtn;
        private System.Windows.Forms.ProgressBar testProgress;
        private System.Windows.Forms.Timer secondTimer;
        private System.Windows.Forms.DomainUpDown checkConfigurationTimeoutUd;
        private System.Windows.Forms.RadioButton communicationCheckRadioButton;
        private System.Windows.Forms.RadioButton testAlarmRadioButton;
        private System.Windows.Forms.RadioButton checkConfigurationRadioButton;
        private QuaraTro.Controls.ColoredListBox participantsLb;
    }
}
