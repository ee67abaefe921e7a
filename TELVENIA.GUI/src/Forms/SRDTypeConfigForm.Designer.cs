namespace TELVENIA.GUI.Forms
{
  partial class SRDTypeConfigForm
  {
    private System.ComponentModel.IContainer components = null;
    private QuaraTro.Controls.DataGridView srdConfigGrid;
    private System.Windows.Forms.Button resetBtn;
    private System.Windows.Forms.Button applyBtn;
    private System.Windows.Forms.Button abortBtn;
    private System.Windows.Forms.Button okBtn;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
    private System.Windows.Forms.Button allButton;
    private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
    private System.Windows.Forms.Button toggleButton;
    private System.Windows.Forms.DataGridViewTextBoxColumn IdCol;
    private System.Windows.Forms.DataGridViewTextBoxColumn NameCol;
    private System.Windows.Forms.DataGridViewTextBoxColumn ZoneCol;
    private System.Windows.Forms.DataGridViewImageColumn Sounder;
    private System.Windows.Forms.DataGridViewCheckBoxColumn Optic;
    private System.Windows.Forms.DataGridViewCheckBoxColumn Thermal;
    private System.Windows.Forms.ContextMenuStrip allContextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem allOToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem allTToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem allOTToolStripMenuItem;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SRDTypeConfigForm));
      this.srdConfigGrid = new QuaraTro.Controls.DataGridView();
      this.IdCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.NameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ZoneCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Sounder = new System.Windows.Forms.DataGridViewImageColumn();
      this.Optic = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.Thermal = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.resetBtn = new System.Windows.Forms.Button();
      this.applyBtn = new System.Windows.Forms.Button();
      this.abortBtn = new System.Windows.Forms.Button();
      this.okBtn = new System.Windows.Forms.Button();
      this.allButton = new System.Windows.Forms.Button();
      this.toggleButton = new System.Windows.Forms.Button();
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
      this.allContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.allOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.allTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.allOTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.srdConfigGrid)).BeginInit();
      this.allContextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // srdConfigGrid
      // 
      this.srdConfigGrid.AllowUserToAddRows = false;
      this.srdConfigGrid.AllowUserToDeleteRows = false;
      resources.ApplyResources(this.srdConfigGrid, "srdConfigGrid");
      this.srdConfigGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IdCol,
            this.NameCol,
            this.ZoneCol,
            this.Sounder,
            this.Optic,
            this.Thermal});
      this.srdConfigGrid.Name = "srdConfigGrid";
      // 
      // IdCol
      // 
      this.IdCol.DataPropertyName = "Id";
      resources.ApplyResources(this.IdCol, "IdCol");
      this.IdCol.Name = "IdCol";
      this.IdCol.ReadOnly = true;
      // 
      // NameCol
      // 
      this.NameCol.DataPropertyName = "Name";
      resources.ApplyResources(this.NameCol, "NameCol");
      this.NameCol.Name = "NameCol";
      // 
      // ZoneCol
      // 
      this.ZoneCol.DataPropertyName = "Zone";
      resources.ApplyResources(this.ZoneCol, "ZoneCol");
      this.ZoneCol.Name = "ZoneCol";
      // 
      // Sounder
      // 
      this.Sounder.DataPropertyName = "Sounder";
      resources.ApplyResources(this.Sounder, "Sounder");
      this.Sounder.Name = "Sounder";
      this.Sounder.ReadOnly = true;
      // 
      // Optic
      // 
      this.Optic.DataPropertyName = "Optical";
      resources.ApplyResources(this.Optic, "Optic");
      this.Optic.Name = "Optic";
      // 
      // Thermal
      // 
      this.Thermal.DataPropertyName = "Thermal";
      resources.ApplyResources(this.Thermal, "Thermal");
      this.Thermal.Name = "Thermal";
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
      this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
      // 
      // abortBtn
      // 
      resources.ApplyResources(this.abortBtn, "abortBtn");
      this.abortBtn.Name = "abortBtn";
      this.abortBtn.UseVisualStyleBackColor = true;
      this.abortBtn.Click += new System.EventHandler(this.abortBtn_Click);
      // 
      // okBtn
      // 
      resources.ApplyResources(this.okBtn, "okBtn");
      this.okBtn.Name = "okBtn";
      this.okBtn.UseVisualStyleBackColor = true;
      this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
      // 
      // allButton
      // 
      resources.ApplyResources(this.allButton, "allButton");
      this.allButton.Name = "allButton";
      this.allButton.UseVisualStyleBackColor = true;
      this.allButton.Click += new System.EventHandler(this.allButton_Click);
      // 
      // toggleButton
      // 
      resources.ApplyResources(this.toggleButton, "toggleButton");
      this.toggleButton.Name = "toggleButton";
      this.toggleButton.UseVisualStyleBackColor = true;
      this.toggleButton.Click += new System.EventHandler(this.toggleButton_Click);
      // 
      // dataGridViewTextBoxColumn1
      // 
      this.dataGridViewTextBoxColumn1.DataPropertyName = "Id";
      resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.ReadOnly = true;
      // 
      // dataGridViewTextBoxColumn2
      // 
      this.dataGridViewTextBoxColumn2.DataPropertyName = "Name";
      this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
      resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
      // 
      // dataGridViewTextBoxColumn3
      // 
      this.dataGridViewTextBoxColumn3.DataPropertyName = "Type";
      this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
      this.dataGridViewTextBoxColumn3.ReadOnly = true;
      resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
      // 
      // dataGridViewTextBoxColumn4
      // 
      this.dataGridViewTextBoxColumn4.DataPropertyName = "Zone";
      this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
      resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
      // 
      // dataGridViewImageColumn1
      // 
      this.dataGridViewImageColumn1.DataPropertyName = "Sounder";
      this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
      this.dataGridViewImageColumn1.ReadOnly = true;
      // 
      // allContextMenuStrip
      // 
      this.allContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allOToolStripMenuItem,
            this.allTToolStripMenuItem,
            this.allOTToolStripMenuItem});
      this.allContextMenuStrip.Name = "allContextMenuStrip";
      resources.ApplyResources(this.allContextMenuStrip, "allContextMenuStrip");
      // 
      // allOToolStripMenuItem
      // 
      this.allOToolStripMenuItem.Name = "allOToolStripMenuItem";
      resources.ApplyResources(this.allOToolStripMenuItem, "allOToolStripMenuItem");
      this.allOToolStripMenuItem.Click += new System.EventHandler(this.allOToolStripMenuItem_Click);
      // 
      // allTToolStripMenuItem
      // 
      this.allTToolStripMenuItem.Name = "allTToolStripMenuItem";
      resources.ApplyResources(this.allTToolStripMenuItem, "allTToolStripMenuItem");
      this.allTToolStripMenuItem.Click += new System.EventHandler(this.allTToolStripMenuItem_Click);
      // 
      // allOTToolStripMenuItem
      // 
      this.allOTToolStripMenuItem.Name = "allOTToolStripMenuItem";
      resources.ApplyResources(this.allOTToolStripMenuItem, "allOTToolStripMenuItem");
      this.allOTToolStripMenuItem.Click += new System.EventHandler(this.allOTToolStripMenuItem_Click);
      // 
      // SRDTypeConfigForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.toggleButton);
      this.Controls.Add(this.allButton);
      this.Controls.Add(this.resetBtn);
      this.Controls.Add(this.applyBtn);
      this.Controls.Add(this.abortBtn);
      this.Controls.Add(this.okBtn);
      this.Controls.Add(this.srdConfigGrid);
      this.Name = "SRDTypeConfigForm";
      this.Load += new System.EventHandler(this.SRDConfigFormLoad);
      ((System.ComponentModel.ISupportInitialize)(this.srdConfigGrid)).EndInit();
      this.allContextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
