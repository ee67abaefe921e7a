namespace TELVENIA.GUI.Forms {
  partial class SRDConfigForm {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SRDConfigForm));
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      this.abortBtn = new System.Windows.Forms.Button();
      this.srdConfigGv = new QuaraTro.Controls.DataGridView();
      this.resetBtn = new System.Windows.Forms.Button();
      this.applyBtn = new System.Windows.Forms.Button();
      this.okBtn = new System.Windows.Forms.Button();
      this.allBtn = new System.Windows.Forms.Button();
      this.allCms = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.oToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.tToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.oTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.buzzersOnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.buzzersOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.buzzersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.localAlarmOnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.localAlarmOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
      this.backupAlarmOnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.backupAlarmOffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sounderSymbolColumn1 = new SounderSymbolColumn();
      this.selectionBtn = new System.Windows.Forms.Button();
      this.idCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.nameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.zoneCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.sounderCol = new SounderSymbolColumn();
      this.buzzerCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.buzzerBackupColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.buzzerLocalColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.opticalCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.thermicCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.srdConfigGv)).BeginInit();
      this.allCms.SuspendLayout();
      this.SuspendLayout();
      // 
      // abortBtn
      // 
      resources.ApplyResources(this.abortBtn, "abortBtn");
      this.abortBtn.Name = "abortBtn";
      this.abortBtn.UseVisualStyleBackColor = true;
      this.abortBtn.Click += new System.EventHandler(this.abortBtn_Click);
      // 
      // srdConfigGv
      // 
      this.srdConfigGv.AllowUserToAddRows = false;
      this.srdConfigGv.AllowUserToDeleteRows = false;
      resources.ApplyResources(this.srdConfigGv, "srdConfigGv");
      this.srdConfigGv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.idCol,
            this.nameCol,
            this.zoneCol,
            this.sounderCol,
            this.buzzerCol,
            this.buzzerBackupColumn,
            this.buzzerLocalColumn,
            this.opticalCol,
            this.thermicCol});
      this.srdConfigGv.Name = "srdConfigGv";
      this.srdConfigGv.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.srdConfigGv_CellPainting);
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
      // okBtn
      // 
      resources.ApplyResources(this.okBtn, "okBtn");
      this.okBtn.Name = "okBtn";
      this.okBtn.UseVisualStyleBackColor = true;
      this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
      // 
      // allBtn
      // 
      resources.ApplyResources(this.allBtn, "allBtn");
      this.allBtn.Name = "allBtn";
      this.allBtn.UseVisualStyleBackColor = true;
      this.allBtn.Click += new System.EventHandler(this.allBtn_Click);
      // 
      // allCms
      // 
      this.allCms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.oToolStripMenuItem,
            this.tToolStripMenuItem,
            this.oTToolStripMenuItem,
            this.toolStripMenuItem1,
            this.buzzersOnToolStripMenuItem,
            this.buzzersOffToolStripMenuItem,
            this.buzzersToolStripMenuItem});
      this.allCms.Name = "allCms";
      resources.ApplyResources(this.allCms, "allCms");
      // 
      // oToolStripMenuItem
      // 
      this.oToolStripMenuItem.Name = "oToolStripMenuItem";
      resources.ApplyResources(this.oToolStripMenuItem, "oToolStripMenuItem");
      this.oToolStripMenuItem.Click += new System.EventHandler(this.oToolStripMenuItem_Click);
      // 
      // tToolStripMenuItem
      // 
      this.tToolStripMenuItem.Name = "tToolStripMenuItem";
      resources.ApplyResources(this.tToolStripMenuItem, "tToolStripMenuItem");
      this.tToolStripMenuItem.Click += new System.EventHandler(this.tToolStripMenuItem_Click);
      // 
      // oTToolStripMenuItem
      // 
      this.oTToolStripMenuItem.Name = "oTToolStripMenuItem";
      resources.ApplyResources(this.oTToolStripMenuItem, "oTToolStripMenuItem");
      this.oTToolStripMenuItem.Click += new System.EventHandler(this.oTToolStripMenuItem_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
      // 
      // buzzersOnToolStripMenuItem
      // 
      this.buzzersOnToolStripMenuItem.Name = "buzzersOnToolStripMenuItem";
      resources.ApplyResources(this.buzzersOnToolStripMenuItem, "buzzersOnToolStripMenuItem");
      this.buzzersOnToolStripMenuItem.Click += new System.EventHandler(this.buzzersOnToolStripMenuItem_Click);
      // 
      // buzzersOffToolStripMenuItem
      // 
      this.buzzersOffToolStripMenuItem.Name = "buzzersOffToolStripMenuItem";
      resources.ApplyResources(this.buzzersOffToolStripMenuItem, "buzzersOffToolStripMenuItem");
      this.buzzersOffToolStripMenuItem.Click += new System.EventHandler(this.buzzersOffToolStripMenuItem_Click);
      // 
      // buzzersToolStripMenuItem
      // 
      this.buzzersToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.localAlarmOnToolStripMenuItem,
            this.localAlarmOffToolStripMenuItem,
            this.toolStripMenuItem2,
            this.backupAlarmOnToolStripMenuItem,
            this.backupAlarmOffToolStripMenuItem});
      this.buzzersToolStripMenuItem.Name = "buzzersToolStripMenuItem";
      resources.ApplyResources(this.buzzersToolStripMenuItem, "buzzersToolStripMenuItem");
      // 
      // localAlarmOnToolStripMenuItem
      // 
      this.localAlarmOnToolStripMenuItem.Name = "localAlarmOnToolStripMenuItem";
      resources.ApplyResources(this.localAlarmOnToolStripMenuItem, "localAlarmOnToolStripMenuItem");
      this.localAlarmOnToolStripMenuItem.Click += new System.EventHandler(this.buzzerToolStripMenuItem_Click);
      // 
      // localAlarmOffToolStripMenuItem
      // 
      this.localAlarmOffToolStripMenuItem.Name = "localAlarmOffToolStripMenuItem";
      resources.ApplyResources(this.localAlarmOffToolStripMenuItem, "localAlarmOffToolStripMenuItem");
      this.localAlarmOffToolStripMenuItem.Click += new System.EventHandler(this.buzzerToolStripMenuItem_Click);
      // 
      // toolStripMenuItem2
      // 
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
      // 
      // backupAlarmOnToolStripMenuItem
      // 
      this.backupAlarmOnToolStripMenuItem.Name = "backupAlarmOnToolStripMenuItem";
      resources.ApplyResources(this.backupAlarmOnToolStripMenuItem, "backupAlarmOnToolStripMenuItem");
      this.backupAlarmOnToolStripMenuItem.Click += new System.EventHandler(this.buzzerToolStripMenuItem_Click);
      // 
      // backupAlarmOffToolStripMenuItem
      // 
      this.backupAlarmOffToolStripMenuItem.Name = "backupAlarmOffToolStripMenuItem";
      resources.ApplyResources(this.backupAlarmOffToolStripMenuItem, "backupAlarmOffToolStripMenuItem");
      this.backupAlarmOffToolStripMenuItem.Click += new System.EventHandler(this.buzzerToolStripMenuItem_Click);
      // 
      // sounderSymbolColumn1
      // 
      this.sounderSymbolColumn1.DataPropertyName = "Sounder";
      dataGridViewCellStyle1.NullValue = null;
      this.sounderSymbolColumn1.DefaultCellStyle = dataGridViewCellStyle1;
      resources.ApplyResources(this.sounderSymbolColumn1, "sounderSymbolColumn1");
      this.sounderSymbolColumn1.Name = "sounderSymbolColumn1";
      this.sounderSymbolColumn1.ReadOnly = true;
      this.sounderSymbolColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.sounderSymbolColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      // 
      // selectionBtn
      // 
      resources.ApplyResources(this.selectionBtn, "selectionBtn");
      this.selectionBtn.Name = "selectionBtn";
      this.selectionBtn.UseVisualStyleBackColor = true;
      this.selectionBtn.Click += new System.EventHandler(this.selectionBtn_Click);
      // 
      // idCol
      // 
      this.idCol.DataPropertyName = "Id";
      this.idCol.Frozen = true;
      resources.ApplyResources(this.idCol, "idCol");
      this.idCol.Name = "idCol";
      this.idCol.ReadOnly = true;
      // 
      // nameCol
      // 
      this.nameCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.nameCol.DataPropertyName = "Name";
      resources.ApplyResources(this.nameCol, "nameCol");
      this.nameCol.Name = "nameCol";
      this.nameCol.ReadOnly = true;
      // 
      // zoneCol
      // 
      this.zoneCol.DataPropertyName = "Zone";
      resources.ApplyResources(this.zoneCol, "zoneCol");
      this.zoneCol.Name = "zoneCol";
      this.zoneCol.ReadOnly = true;
      // 
      // sounderCol
      // 
      this.sounderCol.DataPropertyName = "Sounder";
      dataGridViewCellStyle2.NullValue = null;
      this.sounderCol.DefaultCellStyle = dataGridViewCellStyle2;
      resources.ApplyResources(this.sounderCol, "sounderCol");
      this.sounderCol.Name = "sounderCol";
      this.sounderCol.ReadOnly = true;
      this.sounderCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.sounderCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      // 
      // buzzerCol
      // 
      this.buzzerCol.DataPropertyName = "Buzzer";
      resources.ApplyResources(this.buzzerCol, "buzzerCol");
      this.buzzerCol.Name = "buzzerCol";
      // 
      // buzzerBackupColumn
      // 
      this.buzzerBackupColumn.DataPropertyName = "BuzzerBackup";
      resources.ApplyResources(this.buzzerBackupColumn, "buzzerBackupColumn");
      this.buzzerBackupColumn.Name = "buzzerBackupColumn";
      // 
      // buzzerLocalColumn
      // 
      this.buzzerLocalColumn.DataPropertyName = "BuzzerLocal";
      resources.ApplyResources(this.buzzerLocalColumn, "buzzerLocalColumn");
      this.buzzerLocalColumn.Name = "buzzerLocalColumn";
      // 
      // opticalCol
      // 
      this.opticalCol.DataPropertyName = "Optical";
      resources.ApplyResources(this.opticalCol, "opticalCol");
      this.opticalCol.Name = "opticalCol";
      // 
      // thermicCol
      // 
      this.thermicCol.DataPropertyName = "Thermic";
      resources.ApplyResources(this.thermicCol, "thermicCol");
      this.thermicCol.Name = "thermicCol";
      // 
      // SRDConfigForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.selectionBtn);
      this.Controls.Add(this.allBtn);
      this.Controls.Add(this.okBtn);
      this.Controls.Add(this.applyBtn);
      this.Controls.Add(this.resetBtn);
      this.Controls.Add(this.srdConfigGv);
      this.Controls.Add(this.abortBtn);
      this.Name = "SRDConfigForm";
      this.Load += new System.EventHandler(this.SRDConfigForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.srdConfigGv)).EndInit();
      this.allCms.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Button abortBtn;
    private QuaraTro.Controls.DataGridView srdConfigGv;
    private System.Windows.Forms.Button resetBtn;
    private System.Windows.Forms.Button applyBtn;
    private System.Windows.Forms.Button okBtn;
    private System.Windows.Forms.Button allBtn;
    private System.Windows.Forms.ContextMenuStrip allCms;
    private System.Windows.Forms.ToolStripMenuItem buzzersOnToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem buzzersOffToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem oToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem tToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem oTToolStripMenuItem;
    private SounderSymbolColumn sounderSymbolColumn1;
    private System.Windows.Forms.Button selectionBtn;
    private System.Windows.Forms.ToolStripMenuItem buzzersToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem localAlarmOnToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem localAlarmOffToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
    private System.Windows.Forms.ToolStripMenuItem backupAlarmOnToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem backupAlarmOffToolStripMenuItem;
    private System.Windows.Forms.DataGridViewTextBoxColumn idCol;
    private System.Windows.Forms.DataGridViewTextBoxColumn nameCol;
    private System.Windows.Forms.DataGridViewTextBoxColumn zoneCol;
    private SounderSymbolColumn sounderCol;
    private System.Windows.Forms.DataGridViewCheckBoxColumn buzzerCol;
    private System.Windows.Forms.DataGridViewCheckBoxColumn buzzerBackupColumn;
    private System.Windows.Forms.DataGridViewCheckBoxColumn buzzerLocalColumn;
    private System.Windows.Forms.DataGridViewCheckBoxColumn opticalCol;
    private System.Windows.Forms.DataGridViewCheckBoxColumn thermicCol;
  }
}
