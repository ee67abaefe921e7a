namespace TELVENIA.GUI.Forms
{
    partial class DebugForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebugForm));
            this.templateComboBox = new System.Windows.Forms.ComboBox();
            this.templatesLabel = new System.Windows.Forms.Label();
            this.dataLabel = new System.Windows.Forms.Label();
            this.sendButton = new System.Windows.Forms.Button();
            this.hexDumpCheckBox = new System.Windows.Forms.CheckBox();
            this.timeStampCheckBox = new System.Windows.Forms.CheckBox();
            this.millisecCheckBox = new System.Windows.Forms.CheckBox();
            this.opStatusLabel = new System.Windows.Forms.Label();
            this.opStateForceCheckBox = new System.Windows.Forms.CheckBox();
            this.openStreamButton = new System.Windows.Forms.Button();
            this.closeStreamButton = new System.Windows.Forms.Button();
            this.retryUpDown = new System.Windows.Forms.NumericUpDown();
            this.retriesLabel = new System.Windows.Forms.Label();
            this.timeoutLabel = new System.Windows.Forms.Label();
            this.timeoutUpDown = new System.Windows.Forms.NumericUpDown();
            this.autoScrollCheckBox = new System.Windows.Forms.CheckBox();
            this.logAcksCheckBox = new System.Windows.Forms.CheckBox();
            this.clearButton = new System.Windows.Forms.Button();
            this.logCheckBox = new System.Windows.Forms.CheckBox();
            this.logFileTextBox = new System.Windows.Forms.TextBox();
            this.browseBtn = new System.Windows.Forms.Button();
            this.conCheck = new System.Windows.Forms.CheckBox();
            this.rdyCheck = new System.Windows.Forms.CheckBox();
            this.regCheck = new System.Windows.Forms.CheckBox();
            this.sopCheck = new System.Windows.Forms.CheckBox();
            this.runCheck = new System.Windows.Forms.CheckBox();
            this.sdnCheck = new System.Windows.Forms.CheckBox();
            this.mntCheck = new System.Windows.Forms.CheckBox();
            this.setBtn = new System.Windows.Forms.Button();
            this.zeroXPrefixCheckBox = new System.Windows.Forms.CheckBox();
            this.wordWrapCheckBox = new System.Windows.Forms.CheckBox();
            this.tmpLoadBtn = new System.Windows.Forms.Button();
            this.tmpSaveBtn = new System.Windows.Forms.Button();
            this.tmpClearBtn = new System.Windows.Forms.Button();
            this.logExceptionsCheckBox = new System.Windows.Forms.CheckBox();
            this.logStackCheckBox = new System.Windows.Forms.CheckBox();
            this.waitLabel = new System.Windows.Forms.Label();
            this.preSendWaitUpDown = new System.Windows.Forms.NumericUpDown();
            this.protocolFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.limitLineCountCheckBox = new System.Windows.Forms.CheckBox();
            this.logBlocksCheckBox = new System.Windows.Forms.CheckBox();
            this.logPanel = new System.Windows.Forms.Panel();
            this.opStatusFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.dcmCheck = new System.Windows.Forms.CheckBox();
            this.forceDisconnectBtn = new System.Windows.Forms.Button();
            this.debugControlsPanel = new System.Windows.Forms.Panel();
            this.bSendViaWCS = new System.Windows.Forms.Button();
            this.sendHexCheckbox = new System.Windows.Forms.CheckBox();
            this.dataTextBox = new QuaraTro.Controls.HintTextBox();
            this.debugLogPanel = new System.Windows.Forms.Panel();
            this.bFill = new System.Windows.Forms.Button();
            this.logBox = new QuaraTro.Controls.SuperRichTextBox();
            this.dumpLogTimer = new System.Windows.Forms.Timer(this.components);
            this.countdownBar = new QuaraTro.Controls.CountdownBar();
            ((System.ComponentModel.ISupportInitialize)(this.retryUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.preSendWaitUpDown)).BeginInit();
            this.protocolFlowPanel.SuspendLayout();
            this.logPanel.SuspendLayout();
            this.opStatusFlowPanel.SuspendLayout();
            this.debugControlsPanel.SuspendLayout();
            this.debugLogPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // templateComboBox
            // 
            resources.ApplyResources(this.templateComboBox, "templateComboBox");
            this.templateComboBox.FormattingEnabled = true;
            this.templateComboBox.Name = "templateComboBox";
            this.templateComboBox.SelectedIndexChanged += new System.EventHandler(this.TemplateComboBoxSelectedIndexChanged);
            // 
            // templatesLabel
            // 
            resources.ApplyResources(this.templatesLabel, "templatesLabel");
            this.templatesLabel.Name = "templatesLabel";
            // 
            // dataLabel
            // 
            resources.ApplyResources(this.dataLabel, "dataLabel");
            this.dataLabel.Name = "dataLabel";
            // 
            // sendButton
            // 
            resources.ApplyResources(this.sendButton, "sendButton");
            this.sendButton.Name = "sendButton";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.SendButtonClick);
            // 
            // hexDumpCheckBox
            // 
            resources.ApplyResources(this.hexDumpCheckBox, "hexDumpCheckBox");
            this.hexDumpCheckBox.BackColor = System.Drawing.Color.Tomato;
            this.hexDumpCheckBox.Name = "hexDumpCheckBox";
            this.hexDumpCheckBox.UseVisualStyleBackColor = false;
            // 
            // timeStampCheckBox
            // 
            resources.ApplyResources(this.timeStampCheckBox, "timeStampCheckBox");
            this.timeStampCheckBox.Checked = true;
            this.timeStampCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.timeStampCheckBox.Name = "timeStampCheckBox";
            this.timeStampCheckBox.UseVisualStyleBackColor = true;
            // 
            // millisecCheckBox
            // 
            resources.ApplyResources(this.millisecCheckBox, "millisecCheckBox");
            this.millisecCheckBox.Name = "millisecCheckBox";
            this.millisecCheckBox.UseVisualStyleBackColor = true;
            // 
            // opStatusLabel
            // 
            resources.ApplyResources(this.opStatusLabel, "opStatusLabel");
            this.opStatusLabel.Name = "opStatusLabel";
            // 
            // opStateForceCheckBox
            // 
            resources.ApplyResources(this.opStateForceCheckBox, "opStateForceCheckBox");
            this.opStateForceCheckBox.Checked = true;
            this.opStateForceCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.opStateForceCheckBox.Name = "opStateForceCheckBox";
            this.opStateForceCheckBox.UseVisualStyleBackColor = true;
            // 
            // openStreamButton
            // 
            resources.ApplyResources(this.openStreamButton, "openStreamButton");
            this.openStreamButton.Name = "openStreamButton";
            this.openStreamButton.UseVisualStyleBackColor = true;
            this.openStreamButton.Click += new System.EventHandler(this.OpenStreamButtonClick);
            // 
            // closeStreamButton
            // 
            resources.ApplyResources(this.closeStreamButton, "closeStreamButton");
            this.closeStreamButton.Name = "closeStreamButton";
            this.closeStreamButton.UseVisualStyleBackColor = true;
            this.closeStreamButton.Click += new System.EventHandler(this.CloseStreamButtonClick);
            // 
            // retryUpDown
            // 
            resources.ApplyResources(this.retryUpDown, "retryUpDown");
            this.retryUpDown.Name = "retryUpDown";
            this.retryUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // retriesLabel
            // 
            resources.ApplyResources(this.retriesLabel, "retriesLabel");
            this.retriesLabel.Name = "retriesLabel";
            // 
            // timeoutLabel
            // 
            resources.ApplyResources(this.timeoutLabel, "timeoutLabel");
            this.timeoutLabel.Name = "timeoutLabel";
            // 
            // timeoutUpDown
            // 
            resources.ApplyResources(this.timeoutUpDown, "timeoutUpDown");
            this.timeoutUpDown.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this.timeoutUpDown.Name = "timeoutUpDown";
            this.timeoutUpDown.Value = new decimal(new int[] {
            15000,
            0,
            0,
            0});
            // 
            // autoScrollCheckBox
            // 
            resources.ApplyResources(this.autoScrollCheckBox, "autoScrollCheckBox");
            this.autoScrollCheckBox.Checked = true;
            this.autoScrollCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoScrollCheckBox.Name = "autoScrollCheckBox";
            this.autoScrollCheckBox.UseVisualStyleBackColor = true;
            // 
            // logAcksCheckBox
            // 
            resources.ApplyResources(this.logAcksCheckBox, "logAcksCheckBox");
            this.logAcksCheckBox.BackColor = System.Drawing.Color.Tomato;
            this.logAcksCheckBox.Name = "logAcksCheckBox";
            this.logAcksCheckBox.UseVisualStyleBackColor = false;
            // 
            // clearButton
            // 
            resources.ApplyResources(this.clearButton, "clearButton");
            this.clearButton.Name = "clearButton";
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new System.EventHandler(this.ClearButtonClick);
            // 
            // logCheckBox
            // 
            resources.ApplyResources(this.logCheckBox, "logCheckBox");
            this.logCheckBox.Name = "logCheckBox";
            this.logCheckBox.UseVisualStyleBackColor = true;
            this.logCheckBox.CheckedChanged += new System.EventHandler(this.LogCheckBoxCheckedChanged);
            // 
            // logFileTextBox
            // 
            resources.ApplyResources(this.logFileTextBox, "logFileTextBox");
            this.logFileTextBox.Name = "logFileTextBox";
            // 
            // browseBtn
            // 
            resources.ApplyResources(this.browseBtn, "browseBtn");
            this.browseBtn.Name = "browseBtn";
            this.browseBtn.UseVisualStyleBackColor = true;
            this.browseBtn.Click += new System.EventHandler(this.BrowseBtnClick);
            // 
            // conCheck
            // 
            resources.ApplyResources(this.conCheck, "conCheck");
            this.conCheck.Name = "conCheck";
            this.conCheck.UseVisualStyleBackColor = true;
            // 
            // rdyCheck
            // 
            resources.ApplyResources(this.rdyCheck, "rdyCheck");
            this.rdyCheck.Name = "rdyCheck";
            this.rdyCheck.UseVisualStyleBackColor = true;
            // 
            // regCheck
            // 
            resources.ApplyResources(this.regCheck, "regCheck");
            this.regCheck.Name = "regCheck";
            this.regCheck.UseVisualStyleBackColor = true;
            // 
            // sopCheck
            // 
            resources.ApplyResources(this.sopCheck, "sopCheck");
            this.sopCheck.Name = "sopCheck";
            this.sopCheck.UseVisualStyleBackColor = true;
            // 
            // runCheck
            // 
            resources.ApplyResources(this.runCheck, "runCheck");
            this.runCheck.Name = "runCheck";
            this.runCheck.UseVisualStyleBackColor = true;
            // 
            // sdnCheck
            // 
            resources.ApplyResources(this.sdnCheck, "sdnCheck");
            this.sdnCheck.Name = "sdnCheck";
            this.sdnCheck.UseVisualStyleBackColor = true;
            // 
            // mntCheck
            // 
            resources.ApplyResources(this.mntCheck, "mntCheck");
            this.mntCheck.Name = "mntCheck";
            this.mntCheck.UseVisualStyleBackColor = true;
            // 
            // setBtn
            // 
            resources.ApplyResources(this.setBtn, "setBtn");
            this.setBtn.Name = "setBtn";
            this.setBtn.UseVisualStyleBackColor = true;
            this.setBtn.Click += new System.EventHandler(this.SetBtnClick);
            // 
            // zeroXPrefixCheckBox
            // 
            resources.ApplyResources(this.zeroXPrefixCheckBox, "zeroXPrefixCheckBox");
            this.zeroXPrefixCheckBox.BackColor = System.Drawing.Color.Tomato;
            this.zeroXPrefixCheckBox.Name = "zeroXPrefixCheckBox";
            this.zeroXPrefixCheckBox.UseVisualStyleBackColor = false;
            // 
            // wordWrapCheckBox
            // 
            resources.ApplyResources(this.wordWrapCheckBox, "wordWrapCheckBox");
            this.wordWrapCheckBox.Name = "wordWrapCheckBox";
            this.wordWrapCheckBox.UseVisualStyleBackColor = true;
            this.wordWrapCheckBox.CheckedChanged += new System.EventHandler(this.WordWrapCheckBoxCheckedChanged);
            // 
            // tmpLoadBtn
            // 
            resources.ApplyResources(this.tmpLoadBtn, "tmpLoadBtn");
            this.tmpLoadBtn.Name = "tmpLoadBtn";
            this.tmpLoadBtn.UseVisualStyleBackColor = true;
            this.tmpLoadBtn.Click += new System.EventHandler(this.TmpLoadBtnClick);
            // 
            // tmpSaveBtn
            // 
            resources.ApplyResources(this.tmpSaveBtn, "tmpSaveBtn");
            this.tmpSaveBtn.Name = "tmpSaveBtn";
            this.tmpSaveBtn.UseVisualStyleBackColor = true;
            this.tmpSaveBtn.Click += new System.EventHandler(this.TmpSaveBtnClick);
            // 
            // tmpClearBtn
            // 
            resources.ApplyResources(this.tmpClearBtn, "tmpClearBtn");
            this.tmpClearBtn.Name = "tmpClearBtn";
            this.tmpClearBtn.UseVisualStyleBackColor = true;
            this.tmpClearBtn.Click += new System.EventHandler(this.TmpClearBtnClick);
            // 
            // logExceptionsCheckBox
            // 
            resources.ApplyResources(this.logExceptionsCheckBox, "logExceptionsCheckBox");
            this.logExceptionsCheckBox.BackColor = System.Drawing.Color.Tomato;
            this.logExceptionsCheckBox.Name = "logExceptionsCheckBox";
            this.logExceptionsCheckBox.UseVisualStyleBackColor = false;
            // 
            // logStackCheckBox
            // 
            resources.ApplyResources(this.logStackCheckBox, "logStackCheckBox");
            this.logStackCheckBox.BackColor = System.Drawing.Color.Tomato;
            this.logStackCheckBox.Name = "logStackCheckBox";
            this.logStackCheckBox.UseVisualStyleBackColor = false;
            // 
            // waitLabel
            // 
            resources.ApplyResources(this.waitLabel, "waitLabel");
            this.waitLabel.Name = "waitLabel";
            // 
            // preSendWaitUpDown
            // 
            resources.ApplyResources(this.preSendWaitUpDown, "preSendWaitUpDown");
            this.preSendWaitUpDown.Maximum = new decimal(new int[] {
            20000,
            0,
            0,
            0});
            this.preSendWaitUpDown.Name = "preSendWaitUpDown";
            this.preSendWaitUpDown.ValueChanged += new System.EventHandler(this.preSendWaitUpDown_ValueChanged);
            // 
            // protocolFlowPanel
            // 
            resources.ApplyResources(this.protocolFlowPanel, "protocolFlowPanel");
            this.protocolFlowPanel.Controls.Add(this.hexDumpCheckBox);
            this.protocolFlowPanel.Controls.Add(this.zeroXPrefixCheckBox);
            this.protocolFlowPanel.Controls.Add(this.timeStampCheckBox);
            this.protocolFlowPanel.Controls.Add(this.millisecCheckBox);
            this.protocolFlowPanel.Controls.Add(this.autoScrollCheckBox);
            this.protocolFlowPanel.Controls.Add(this.limitLineCountCheckBox);
            this.protocolFlowPanel.Controls.Add(this.logAcksCheckBox);
            this.protocolFlowPanel.Controls.Add(this.logBlocksCheckBox);
            this.protocolFlowPanel.Controls.Add(this.logExceptionsCheckBox);
            this.protocolFlowPanel.Controls.Add(this.logStackCheckBox);
            this.protocolFlowPanel.Controls.Add(this.wordWrapCheckBox);
            this.protocolFlowPanel.Name = "protocolFlowPanel";
            // 
            // limitLineCountCheckBox
            // 
            resources.ApplyResources(this.limitLineCountCheckBox, "limitLineCountCheckBox");
            this.limitLineCountCheckBox.Name = "limitLineCountCheckBox";
            this.limitLineCountCheckBox.UseVisualStyleBackColor = true;
            // 
            // logBlocksCheckBox
            // 
            resources.ApplyResources(this.logBlocksCheckBox, "logBlocksCheckBox");
            this.logBlocksCheckBox.BackColor = System.Drawing.Color.Tomato;
            this.logBlocksCheckBox.Name = "logBlocksCheckBox";
            this.logBlocksCheckBox.UseVisualStyleBackColor = false;
            // 
            // logPanel
            // 
            resources.ApplyResources(this.logPanel, "logPanel");
            this.logPanel.BackColor = System.Drawing.Color.Tomato;
            this.logPanel.Controls.Add(this.logCheckBox);
            this.logPanel.Controls.Add(this.logFileTextBox);
            this.logPanel.Controls.Add(this.browseBtn);
            this.logPanel.Name = "logPanel";
            // 
            // opStatusFlowPanel
            // 
            resources.ApplyResources(this.opStatusFlowPanel, "opStatusFlowPanel");
            this.opStatusFlowPanel.Controls.Add(this.opStateForceCheckBox);
            this.opStatusFlowPanel.Controls.Add(this.conCheck);
            this.opStatusFlowPanel.Controls.Add(this.rdyCheck);
            this.opStatusFlowPanel.Controls.Add(this.regCheck);
            this.opStatusFlowPanel.Controls.Add(this.sopCheck);
            this.opStatusFlowPanel.Controls.Add(this.runCheck);
            this.opStatusFlowPanel.Controls.Add(this.sdnCheck);
            this.opStatusFlowPanel.Controls.Add(this.mntCheck);
            this.opStatusFlowPanel.Controls.Add(this.dcmCheck);
            this.opStatusFlowPanel.Controls.Add(this.setBtn);
            this.opStatusFlowPanel.Controls.Add(this.forceDisconnectBtn);
            this.opStatusFlowPanel.Name = "opStatusFlowPanel";
            // 
            // dcmCheck
            // 
            resources.ApplyResources(this.dcmCheck, "dcmCheck");
            this.dcmCheck.Name = "dcmCheck";
            this.dcmCheck.UseVisualStyleBackColor = true;
            // 
            // forceDisconnectBtn
            // 
            resources.ApplyResources(this.forceDisconnectBtn, "forceDisconnectBtn");
            this.forceDisconnectBtn.Name = "forceDisconnectBtn";
            this.forceDisconnectBtn.UseVisualStyleBackColor = true;
            this.forceDisconnectBtn.Click += new System.EventHandler(this.forceDisconnectBtn_Click);
            // 
            // debugControlsPanel
            // 
            this.debugControlsPanel.BackColor = System.Drawing.Color.Tomato;
            this.debugControlsPanel.Controls.Add(this.bSendViaWCS);
            this.debugControlsPanel.Controls.Add(this.sendHexCheckbox);
            this.debugControlsPanel.Controls.Add(this.openStreamButton);
            this.debugControlsPanel.Controls.Add(this.opStatusFlowPanel);
            this.debugControlsPanel.Controls.Add(this.closeStreamButton);
            this.debugControlsPanel.Controls.Add(this.retriesLabel);
            this.debugControlsPanel.Controls.Add(this.retryUpDown);
            this.debugControlsPanel.Controls.Add(this.opStatusLabel);
            this.debugControlsPanel.Controls.Add(this.preSendWaitUpDown);
            this.debugControlsPanel.Controls.Add(this.tmpLoadBtn);
            this.debugControlsPanel.Controls.Add(this.tmpSaveBtn);
            this.debugControlsPanel.Controls.Add(this.tmpClearBtn);
            this.debugControlsPanel.Controls.Add(this.waitLabel);
            this.debugControlsPanel.Controls.Add(this.dataLabel);
            this.debugControlsPanel.Controls.Add(this.sendButton);
            this.debugControlsPanel.Controls.Add(this.timeoutLabel);
            this.debugControlsPanel.Controls.Add(this.timeoutUpDown);
            this.debugControlsPanel.Controls.Add(this.dataTextBox);
            this.debugControlsPanel.Controls.Add(this.templateComboBox);
            this.debugControlsPanel.Controls.Add(this.templatesLabel);
            resources.ApplyResources(this.debugControlsPanel, "debugControlsPanel");
            this.debugControlsPanel.Name = "debugControlsPanel";
            // 
            // bSendViaWCS
            // 
            resources.ApplyResources(this.bSendViaWCS, "bSendViaWCS");
            this.bSendViaWCS.Name = "bSendViaWCS";
            this.bSendViaWCS.UseVisualStyleBackColor = true;
            this.bSendViaWCS.Click += new System.EventHandler(this.bSendViaWCS_Click);
            // 
            // sendHexCheckbox
            // 
            resources.ApplyResources(this.sendHexCheckbox, "sendHexCheckbox");
            this.sendHexCheckbox.Name = "sendHexCheckbox";
            this.sendHexCheckbox.UseVisualStyleBackColor = true;
            // 
            // dataTextBox
            // 
            resources.ApplyResources(this.dataTextBox, "dataTextBox");
            this.dataTextBox.Name = "dataTextBox";
            this.dataTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataTextBoxKeyDown);
            // 
            // debugLogPanel
            // 
            this.debugLogPanel.Controls.Add(this.bFill);
            this.debugLogPanel.Controls.Add(this.logBox);
            this.debugLogPanel.Controls.Add(this.logPanel);
            this.debugLogPanel.Controls.Add(this.clearButton);
            this.debugLogPanel.Controls.Add(this.protocolFlowPanel);
            resources.ApplyResources(this.debugLogPanel, "debugLogPanel");
            this.debugLogPanel.Name = "debugLogPanel";
            // 
            // bFill
            // 
            resources.ApplyResources(this.bFill, "bFill");
            this.bFill.BackColor = System.Drawing.Color.Tomato;
            this.bFill.Name = "bFill";
            this.bFill.UseVisualStyleBackColor = false;
            this.bFill.Click += new System.EventHandler(this.bFill_Click);
            // 
            // logBox
            // 
            resources.ApplyResources(this.logBox, "logBox");
            this.logBox.BackColor = System.Drawing.Color.Black;
            this.logBox.DetectUrls = false;
            this.logBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(187)))), ((int)(((byte)(187)))), ((int)(((byte)(187)))));
            this.logBox.HideSelection = false;
            this.logBox.Name = "logBox";
            this.logBox.ScrollPos = new System.Drawing.Point(0, 0);
            this.logBox.VScroll += new System.EventHandler(this.LogBoxVScroll);
            // 
            // dumpLogTimer
            // 
            this.dumpLogTimer.Enabled = true;
            this.dumpLogTimer.Interval = 10;
            this.dumpLogTimer.Tick += new System.EventHandler(this.dumpLogTimer_Tick);
            // 
            // countdownBar
            // 
            resources.ApplyResources(this.countdownBar, "countdownBar");
            this.countdownBar.Limit = ((long)(150000));
            this.countdownBar.Name = "countdownBar";
            this.countdownBar.TabStop = false;
            // 
            // DebugForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.debugLogPanel);
            this.Controls.Add(this.debugControlsPanel);
            this.Controls.Add(this.countdownBar);
            this.KeyPreview = true;
            this.Name = "DebugForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DebugFormFormClosing);
            this.Load += new System.EventHandler(this.DebugFormLoad);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DebugForm_KeyPress);
            ((System.ComponentModel.ISupportInitialize)(this.retryUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeoutUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.preSendWaitUpDown)).EndInit();
            this.protocolFlowPanel.ResumeLayout(false);
            this.protocolFlowPanel.PerformLayout();
            this.logPanel.ResumeLayout(false);
            this.logPanel.PerformLayout();
            this.opStatusFlowPanel.ResumeLayout(false);
            this.opStatusFlowPanel.PerformLayout();
            this.debugControlsPanel.ResumeLayout(false);
            this.debugControlsPanel.PerformLayout();
            this.debugLogPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox templateComboBox;
        private System.Windows.Forms.Label templatesLabel;
        private QuaraTro.Controls.HintTextBox dataTextBox;
        private System.Windows.Forms.Label dataLabel;
        private System.Windows.Forms.Button sendButton;
        private QuaraTro.Controls.SuperRichTextBox logBox;
        private System.Windows.Forms.CheckBox hexDumpCheckBox;
        private System.Windows.Forms.CheckBox timeStampCheckBox;
        private System.Windows.Forms.CheckBox millisecCheckBox;
        private System.Windows.Forms.Label opStatusLabel;
        private System.Windows.Forms.CheckBox opStateForceCheckBox;
        private System.Windows.Forms.Button openStreamButton;
        private System.Windows.Forms.Button closeStreamButton;
        private System.Windows.Forms.NumericUpDown retryUpDown;
        private System.Windows.Forms.Label retriesLabel;
        private System.Windows.Forms.Label timeoutLabel;
        private System.Windows.Forms.NumericUpDown timeoutUpDown;
        private System.Windows.Forms.CheckBox autoScrollCheckBox;
        private System.Windows.Forms.CheckBox logAcksCheckBox;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.CheckBox logCheckBox;
        private System.Windows.Forms.TextBox logFileTextBox;
        private System.Windows.Forms.Button browseBtn;
        private System.Windows.Forms.CheckBox conCheck;
        private System.Windows.Forms.CheckBox rdyCheck;
        private System.Windows.Forms.CheckBox regCheck;
        private System.Windows.Forms.CheckBox sopCheck;
        private System.Windows.Forms.CheckBox runCheck;
        private System.Windows.Forms.CheckBox sdnCheck;
        private System.Windows.Forms.CheckBox mntCheck;
        private System.Windows.Forms.Button setBtn;
        private System.Windows.Forms.CheckBox zeroXPrefixCheckBox;
        private System.Windows.Forms.CheckBox wordWrapCheckBox;
        private System.Windows.Forms.Button tmpLoadBtn;
        private System.Windows.Forms.Button tmpSaveBtn;
        private System.Windows.Forms.Button tmpClearBtn;
        private System.Windows.Forms.CheckBox logExceptionsCheckBox;
        private System.Windows.Forms.CheckBox logStackCheckBox;
        private QuaraTro.Controls.CountdownBar countdownBar;
        private System.Windows.Forms.Label waitLabel;
        private System.Windows.Forms.NumericUpDown preSendWaitUpDown;
        private System.Windows.Forms.FlowLayoutPanel protocolFlowPanel;
        private System.Windows.Forms.Panel logPanel;
        private System.Windows.Forms.FlowLayoutPanel opStatusFlowPanel;
        private System.Windows.Forms.Panel debugControlsPanel;
        private System.Windows.Forms.Panel debugLogPanel;
        private System.Windows.Forms.CheckBox sendHexCheckbox;
        private System.Windows.Forms.CheckBox logBlocksCheckBox;
        private System.Windows.Forms.CheckBox limitLineCountCheckBox;
        private System.Windows.Forms.CheckBox dcmCheck;
        private System.Windows.Forms.Button bFill;
        private System.Windows.Forms.Timer dumpLogTimer;
        private System.Windows.Forms.Button forceDisconnectBtn;
        private System.Windows.Forms.Button bSendViaWCS;
    }
}
