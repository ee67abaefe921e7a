namespace TELVENIA.GUI.Controls
{
    partial class AnalyzerParentControl
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalyzerParentControl));
            this.enabledCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.childrenCountLbl = new System.Windows.Forms.Label();
            this.nameLbl = new System.Windows.Forms.Label();
            this.stateIcon = new System.Windows.Forms.PictureBox();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.statusLabel = new System.Windows.Forms.Label();
            this.progressLabel = new System.Windows.Forms.Label();
            this.chooseButton = new System.Windows.Forms.Button();
            this.parentPictureBox = new System.Windows.Forms.PictureBox();
            this.signalPictureBox = new System.Windows.Forms.PictureBox();
            this.debugSignalToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chooseDisabledToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mouseMoveCapturePanel = new System.Windows.Forms.Panel();
            this.chooseDisabledTooltipTimer = new System.Windows.Forms.Timer(this.components);
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stateIcon)).BeginInit();
            this.statusPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.parentPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.signalPictureBox)).BeginInit();
            this.mouseMoveCapturePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // enabledCheckBox
            // 
            resources.ApplyResources(this.enabledCheckBox, "enabledCheckBox");
            this.enabledCheckBox.Name = "enabledCheckBox";
            this.enabledCheckBox.UseVisualStyleBackColor = true;
            this.enabledCheckBox.CheckedChanged += new System.EventHandler(this.enabledCheckBox_CheckedChanged);
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.childrenCountLbl);
            this.groupBox.Controls.Add(this.nameLbl);
            this.groupBox.Controls.Add(this.stateIcon);
            this.groupBox.Controls.Add(this.statusPanel);
            this.groupBox.Controls.Add(this.chooseButton);
            this.groupBox.Controls.Add(this.parentPictureBox);
            this.groupBox.Controls.Add(this.signalPictureBox);
            this.groupBox.Controls.Add(this.enabledCheckBox);
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // childrenCountLbl
            // 
            resources.ApplyResources(this.childrenCountLbl, "childrenCountLbl");
            this.childrenCountLbl.Name = "childrenCountLbl";
            // 
            // nameLbl
            // 
            resources.ApplyResources(this.nameLbl, "nameLbl");
            this.nameLbl.Name = "nameLbl";
            // 
            // stateIcon
            // 
            resources.ApplyResources(this.stateIcon, "stateIcon");
            this.stateIcon.Name = "stateIcon";
            this.stateIcon.TabStop = false;
            // 
            // statusPanel
            // 
            resources.ApplyResources(this.statusPanel, "statusPanel");
            this.statusPanel.Controls.Add(this.statusLabel);
            this.statusPanel.Controls.Add(this.progressLabel);
            this.statusPanel.Name = "statusPanel";
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.DoubleClick += new System.EventHandler(this.statusLabel_DoubleClick);
            // 
            // progressLabel
            // 
            resources.ApplyResources(this.progressLabel, "progressLabel");
            this.progressLabel.Name = "progressLabel";
            // 
            // chooseButton
            // 
            resources.ApplyResources(this.chooseButton, "chooseButton");
            this.chooseButton.Name = "chooseButton";
            this.chooseButton.UseVisualStyleBackColor = true;
            this.chooseButton.Click += new System.EventHandler(this.ChooseButtonClick);
            // 
            // parentPictureBox
            // 
            resources.ApplyResources(this.parentPictureBox, "parentPictureBox");
            this.parentPictureBox.Name = "parentPictureBox";
            this.parentPictureBox.TabStop = false;
            // 
            // signalPictureBox
            // 
            resources.ApplyResources(this.signalPictureBox, "signalPictureBox");
            this.signalPictureBox.Name = "signalPictureBox";
            this.signalPictureBox.TabStop = false;
            this.signalPictureBox.MouseEnter += new System.EventHandler(this.signalPictureBox_MouseEnter);
            this.signalPictureBox.MouseLeave += new System.EventHandler(this.signalPictureBox_MouseLeave);
            // 
            // debugSignalToolTip
            // 
            this.debugSignalToolTip.AutomaticDelay = 1;
            this.debugSignalToolTip.AutoPopDelay = 1;
            this.debugSignalToolTip.InitialDelay = 1;
            this.debugSignalToolTip.ReshowDelay = 0;
            this.debugSignalToolTip.UseAnimation = false;
            this.debugSignalToolTip.UseFading = false;
            // 
            // mouseMoveCapturePanel
            // 
            this.mouseMoveCapturePanel.Controls.Add(this.groupBox);
            resources.ApplyResources(this.mouseMoveCapturePanel, "mouseMoveCapturePanel");
            this.mouseMoveCapturePanel.Name = "mouseMoveCapturePanel";
            this.mouseMoveCapturePanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mouseMoveCapturePanel_MouseMove);
            // 
            // chooseDisabledTooltipTimer
            // 
            this.chooseDisabledTooltipTimer.Interval = 500;
            this.chooseDisabledTooltipTimer.Tick += new System.EventHandler(this.chooseDisabledTooltipTimer_Tick);
            // 
            // AnalyzerParentControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mouseMoveCapturePanel);
            this.Name = "AnalyzerParentControl";
            this.Load += new System.EventHandler(this.AnalyzerParentControl_Load);
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stateIcon)).EndInit();
            this.statusPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.parentPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.signalPictureBox)).EndInit();
            this.mouseMoveCapturePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox enabledCheckBox;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.PictureBox signalPictureBox;
        private System.Windows.Forms.PictureBox parentPictureBox;
        private System.Windows.Forms.ToolTip debugSignalToolTip;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Button chooseButton;
        private System.Windows.Forms.Panel statusPanel;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.PictureBox stateIcon;
        private System.Windows.Forms.Label childrenCountLbl;
        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.ToolTip chooseDisabledToolTip;
        private System.Windows.Forms.Panel mouseMoveCapturePanel;
        private System.Windows.Forms.Timer chooseDisabledTooltipTimer;
    }
}
