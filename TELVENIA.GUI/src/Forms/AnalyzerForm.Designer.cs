namespace TELVENIA.GUI.Forms
{
    partial class AnalyzerForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalyzerForm));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.optionsGroupBox = new System.Windows.Forms.GroupBox();
            this.setUnassignedCheck = new System.Windows.Forms.CheckBox();
            this.enabledParentsCheck = new System.Windows.Forms.CheckBox();
            this.decommissionedCheck = new System.Windows.Forms.CheckBox();
            this.controlsGroupBox = new System.Windows.Forms.GroupBox();
            this.transmitPwrCustomEdit = new QuaraTro.Controls.NumericUpDown();
            this.transmitPwrCustomBtn = new System.Windows.Forms.Button();
            this.transmitPwrLbl = new System.Windows.Forms.Label();
            this.transmitPwrMaxBtn = new System.Windows.Forms.Button();
            this.transmitPwr10Btn = new System.Windows.Forms.Button();
            this.pauseCb = new System.Windows.Forms.CheckBox();
            this.resetHistoryBtn = new System.Windows.Forms.Button();
            this.startStopButton = new System.Windows.Forms.Button();
            this.targetGroupBox = new System.Windows.Forms.GroupBox();
            this.targetPictureBox = new System.Windows.Forms.PictureBox();
            this.targetNameLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.optionsGroupBox.SuspendLayout();
            this.controlsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transmitPwrCustomEdit)).BeginInit();
            this.targetGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.targetPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.Controls.Add(this.flowLayoutPanel);
            // 
            // splitContainer.Panel2
            // 
            resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            this.splitContainer.Panel2.Controls.Add(this.optionsGroupBox);
            this.splitContainer.Panel2.Controls.Add(this.controlsGroupBox);
            this.splitContainer.Panel2.Controls.Add(this.targetGroupBox);
            // 
            // flowLayoutPanel
            // 
            resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // optionsGroupBox
            // 
            resources.ApplyResources(this.optionsGroupBox, "optionsGroupBox");
            this.optionsGroupBox.Controls.Add(this.setUnassignedCheck);
            this.optionsGroupBox.Controls.Add(this.enabledParentsCheck);
            this.optionsGroupBox.Controls.Add(this.decommissionedCheck);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.TabStop = false;
            // 
            // setUnassignedCheck
            // 
            resources.ApplyResources(this.setUnassignedCheck, "setUnassignedCheck");
            this.setUnassignedCheck.Name = "setUnassignedCheck";
            this.setUnassignedCheck.UseVisualStyleBackColor = true;
            this.setUnassignedCheck.CheckedChanged += new System.EventHandler(this.setUnassignedCheck_CheckedChanged);
            // 
            // enabledParentsCheck
            // 
            resources.ApplyResources(this.enabledParentsCheck, "enabledParentsCheck");
            this.enabledParentsCheck.Name = "enabledParentsCheck";
            this.enabledParentsCheck.UseVisualStyleBackColor = true;
            this.enabledParentsCheck.CheckStateChanged += new System.EventHandler(this.enabledParentsCheck_CheckStateChanged);
            // 
            // decommissionedCheck
            // 
            resources.ApplyResources(this.decommissionedCheck, "decommissionedCheck");
            this.decommissionedCheck.Checked = true;
            this.decommissionedCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.decommissionedCheck.Name = "decommissionedCheck";
            this.decommissionedCheck.UseVisualStyleBackColor = true;
            // 
            // controlsGroupBox
            // 
            resources.ApplyResources(this.controlsGroupBox, "controlsGroupBox");
            this.controlsGroupBox.Controls.Add(this.transmitPwrCustomEdit);
            this.controlsGroupBox.Controls.Add(this.transmitPwrCustomBtn);
            this.controlsGroupBox.Controls.Add(this.transmitPwrLbl);
            this.controlsGroupBox.Controls.Add(this.transmitPwrMaxBtn);
            this.controlsGroupBox.Controls.Add(this.transmitPwr10Btn);
            this.controlsGroupBox.Controls.Add(this.pauseCb);
            this.controlsGroupBox.Controls.Add(this.resetHistoryBtn);
            this.controlsGroupBox.Controls.Add(this.startStopButton);
            this.controlsGroupBox.Name = "controlsGroupBox";
            this.controlsGroupBox.TabStop = false;
            // 
            // transmitPwrCustomEdit
            // 
            resources.ApplyResources(this.transmitPwrCustomEdit, "transmitPwrCustomEdit");
            this.transmitPwrCustomEdit.BackColor = System.Drawing.Color.Tomato;
            this.transmitPwrCustomEdit.Maximum = new decimal(new int[] {
            63,
            0,
            0,
            0});
            this.transmitPwrCustomEdit.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.transmitPwrCustomEdit.Name = "transmitPwrCustomEdit";
            this.transmitPwrCustomEdit.Value = new decimal(new int[] {
            63,
            0,
            0,
            0});
            // 
            // transmitPwrCustomBtn
            // 
            resources.ApplyResources(this.transmitPwrCustomBtn, "transmitPwrCustomBtn");
            this.transmitPwrCustomBtn.BackColor = System.Drawing.Color.Tomato;
            this.transmitPwrCustomBtn.Name = "transmitPwrCustomBtn";
            this.transmitPwrCustomBtn.UseVisualStyleBackColor = false;
            this.transmitPwrCustomBtn.Click += new System.EventHandler(this.transmitPwrCustomBtn_Click);
            // 
            // transmitPwrLbl
            // 
            resources.ApplyResources(this.transmitPwrLbl, "transmitPwrLbl");
            this.transmitPwrLbl.BackColor = System.Drawing.Color.Tomato;
            this.transmitPwrLbl.Name = "transmitPwrLbl";
            // 
            // transmitPwrMaxBtn
            // 
            resources.ApplyResources(this.transmitPwrMaxBtn, "transmitPwrMaxBtn");
            this.transmitPwrMaxBtn.BackColor = System.Drawing.Color.Tomato;
            this.transmitPwrMaxBtn.Name = "transmitPwrMaxBtn";
            this.transmitPwrMaxBtn.UseVisualStyleBackColor = false;
            this.transmitPwrMaxBtn.Click += new System.EventHandler(this.transmitPwrMaxBtn_Click);
            // 
            // transmitPwr10Btn
            // 
            resources.ApplyResources(this.transmitPwr10Btn, "transmitPwr10Btn");
            this.transmitPwr10Btn.BackColor = System.Drawing.Color.Tomato;
            this.transmitPwr10Btn.Name = "transmitPwr10Btn";
            this.transmitPwr10Btn.UseVisualStyleBackColor = false;
            this.transmitPwr10Btn.Click += new System.EventHandler(this.transmitPwr10Btn_Click);
            // 
            // pauseCb
            // 
            resources.ApplyResources(this.pauseCb, "pauseCb");
            this.pauseCb.Name = "pauseCb";
            this.pauseCb.UseVisualStyleBackColor = false;
            this.pauseCb.CheckedChanged += new System.EventHandler(this.pauseCb_CheckedChanged);
            // 
            // resetHistoryBtn
            // 
            resources.ApplyResources(this.resetHistoryBtn, "resetHistoryBtn");
            this.resetHistoryBtn.Name = "resetHistoryBtn";
            this.resetHistoryBtn.UseVisualStyleBackColor = false;
            this.resetHistoryBtn.Click += new System.EventHandler(this.resetHistoryBtn_Click);
            // 
            // startStopButton
            // 
            resources.ApplyResources(this.startStopButton, "startStopButton");
            this.startStopButton.Name = "startStopButton";
            this.startStopButton.UseVisualStyleBackColor = true;
            this.startStopButton.Click += new System.EventHandler(this.StartStopButtonClick);
            // 
            // targetGroupBox
            // 
            resources.ApplyResources(this.targetGroupBox, "targetGroupBox");
            this.targetGroupBox.Controls.Add(this.targetPictureBox);
            this.targetGroupBox.Controls.Add(this.targetNameLabel);
            this.targetGroupBox.Name = "targetGroupBox";
            this.targetGroupBox.TabStop = false;
            // 
            // targetPictureBox
            // 
            resources.ApplyResources(this.targetPictureBox, "targetPictureBox");
            this.targetPictureBox.Name = "targetPictureBox";
            this.targetPictureBox.TabStop = false;
            // 
            // targetNameLabel
            // 
            resources.ApplyResources(this.targetNameLabel, "targetNameLabel");
            this.targetNameLabel.Name = "targetNameLabel";
            // 
            // AnalyzerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "AnalyzerForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AnalyzerForm_FormClosing);
            this.Load += new System.EventHandler(this.AnalyzerFormLoad);
            this.Shown += new System.EventHandler(this.AnalyzerForm_Shown);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.optionsGroupBox.ResumeLayout(false);
            this.optionsGroupBox.PerformLayout();
            this.controlsGroupBox.ResumeLayout(false);
            this.controlsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transmitPwrCustomEdit)).EndInit();
            this.targetGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.targetPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.PictureBox targetPictureBox;
        private System.Windows.Forms.Label targetNameLabel;
        private System.Windows.Forms.GroupBox targetGroupBox;
        private System.Windows.Forms.GroupBox controlsGroupBox;
        private System.Windows.Forms.Button startStopButton;
        private System.Windows.Forms.Button resetHistoryBtn;
        private System.Windows.Forms.CheckBox decommissionedCheck;
        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.CheckBox enabledParentsCheck;
        private System.Windows.Forms.CheckBox setUnassignedCheck;
        private System.Windows.Forms.CheckBox pauseCb;
        private System.Windows.Forms.Label transmitPwrLbl;
        private System.Windows.Forms.Button transmitPwrMaxBtn;
        private System.Windows.Forms.Button transmitPwr10Btn;
        private System.Windows.Forms.Button transmitPwrCustomBtn;
        private QuaraTro.Controls.NumericUpDown transmitPwrCustomEdit;
    }
}
