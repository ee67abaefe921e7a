namespace TELVENIA.GUI.Forms
{
    partial class ParameterForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterForm));
            this.parameterGrid = new System.Windows.Forms.PropertyGrid();
            this.resetBtn = new System.Windows.Forms.Button();
            this.applyBtn = new System.Windows.Forms.Button();
            this.abortBtn = new System.Windows.Forms.Button();
            this.okBtn = new System.Windows.Forms.Button();
            this.resetContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.initialSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertyTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.notEditableLabel = new System.Windows.Forms.Label();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.resetContextMenuStrip.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // parameterGrid
            // 
            resources.ApplyResources(this.parameterGrid, "parameterGrid");
            this.parameterGrid.LineColor = System.Drawing.SystemColors.Control;
            this.parameterGrid.Name = "parameterGrid";
            this.parameterGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.ParameterGridSelectedGridItemChanged);
            this.parameterGrid.Resize += new System.EventHandler(this.parameterGrid_Resize);
            // 
            // resetBtn
            // 
            resources.ApplyResources(this.resetBtn, "resetBtn");
            this.resetBtn.Name = "resetBtn";
            this.resetBtn.UseVisualStyleBackColor = true;
            this.resetBtn.Click += new System.EventHandler(this.resetBtn_Click);
            // 
            // applyBtn
            // 
            resources.ApplyResources(this.applyBtn, "applyBtn");
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new System.EventHandler(this.ApplyBtnClick);
            // 
            // abortBtn
            // 
            resources.ApplyResources(this.abortBtn, "abortBtn");
            this.abortBtn.Name = "abortBtn";
            this.abortBtn.UseVisualStyleBackColor = true;
            this.abortBtn.Click += new System.EventHandler(this.AbortBtnClick);
            // 
            // okBtn
            // 
            resources.ApplyResources(this.okBtn, "okBtn");
            this.okBtn.Name = "okBtn";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.OkBtnClick);
            // 
            // resetContextMenuStrip
            // 
            this.resetContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.initialSettingsToolStripMenuItem,
            this.defaultSettingsToolStripMenuItem});
            this.resetContextMenuStrip.Name = "resetContextMenuStrip";
            resources.ApplyResources(this.resetContextMenuStrip, "resetContextMenuStrip");
            // 
            // initialSettingsToolStripMenuItem
            // 
            this.initialSettingsToolStripMenuItem.Name = "initialSettingsToolStripMenuItem";
            resources.ApplyResources(this.initialSettingsToolStripMenuItem, "initialSettingsToolStripMenuItem");
            this.initialSettingsToolStripMenuItem.Click += new System.EventHandler(this.InitialSettingsToolStripMenuItemClick);
            // 
            // defaultSettingsToolStripMenuItem
            // 
            this.defaultSettingsToolStripMenuItem.Name = "defaultSettingsToolStripMenuItem";
            resources.ApplyResources(this.defaultSettingsToolStripMenuItem, "defaultSettingsToolStripMenuItem");
            this.defaultSettingsToolStripMenuItem.Click += new System.EventHandler(this.DefaultSettingsToolStripMenuItemClick);
            // 
            // propertyTip
            // 
            this.propertyTip.IsBalloon = true;
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.notEditableLabel);
            this.buttonsPanel.Controls.Add(this.resetBtn);
            this.buttonsPanel.Controls.Add(this.applyBtn);
            this.buttonsPanel.Controls.Add(this.abortBtn);
            this.buttonsPanel.Controls.Add(this.okBtn);
            resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
            this.buttonsPanel.Name = "buttonsPanel";
            // 
            // notEditableLabel
            // 
            resources.ApplyResources(this.notEditableLabel, "notEditableLabel");
            this.notEditableLabel.ForeColor = System.Drawing.Color.Red;
            this.notEditableLabel.Name = "notEditableLabel";
            // 
            // dataGridViewComboBoxColumn1
            // 
            this.dataGridViewComboBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewComboBoxColumn1.DataPropertyName = "Value";
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            this.dataGridViewComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewComboBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ParameterForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.parameterGrid);
            this.Controls.Add(this.buttonsPanel);
            this.Name = "ParameterForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ParameterFormFormClosing);
            this.Load += new System.EventHandler(this.ParameterForm_Load);
            this.resetContextMenuStrip.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PropertyGrid parameterGrid;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button abortBtn;
        private System.Windows.Forms.Button applyBtn;
        private System.Windows.Forms.Button resetBtn;
        private System.Windows.Forms.ContextMenuStrip resetContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem initialSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem defaultSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolTip propertyTip;
        private System.Windows.Forms.Panel buttonsPanel;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private System.Windows.Forms.Label notEditableLabel;
    }
}
