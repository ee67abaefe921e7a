namespace TELVENIA.GUI.Forms
{
	partial class OperationJournalForm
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperationJournalForm));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.pControls = new System.Windows.Forms.Panel();
			this.bCancel = new System.Windows.Forms.Button();
			this.bOK = new System.Windows.Forms.Button();
			this.cmsJournal = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.deleteEntryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editTimestampToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addComponentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dgvJournal = new QuaraTro.Controls.DataGridView();
			this.colNr = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colComponent = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colComment = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colAuthor = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.pControls.SuspendLayout();
			this.cmsJournal.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgvJournal)).BeginInit();
			this.SuspendLayout();
			// 
			// pControls
			// 
			this.pControls.Controls.Add(this.bCancel);
			this.pControls.Controls.Add(this.bOK);
			resources.ApplyResources(this.pControls, "pControls");
			this.pControls.Name = "pControls";
			// 
			// bCancel
			// 
			resources.ApplyResources(this.bCancel, "bCancel");
			this.bCancel.Name = "bCancel";
			this.bCancel.UseVisualStyleBackColor = true;
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// bOK
			// 
			resources.ApplyResources(this.bOK, "bOK");
			this.bOK.Name = "bOK";
			this.bOK.UseVisualStyleBackColor = true;
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// cmsJournal
			// 
			this.cmsJournal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteEntryToolStripMenuItem,
            this.editTimestampToolStripMenuItem,
            this.addComponentToolStripMenuItem});
			this.cmsJournal.Name = "cmsJournal";
			resources.ApplyResources(this.cmsJournal, "cmsJournal");
			// 
			// deleteEntryToolStripMenuItem
			// 
			this.deleteEntryToolStripMenuItem.Name = "deleteEntryToolStripMenuItem";
			resources.ApplyResources(this.deleteEntryToolStripMenuItem, "deleteEntryToolStripMenuItem");
			this.deleteEntryToolStripMenuItem.Click += new System.EventHandler(this.deleteEntryToolStripMenuItem_Click);
			// 
			// editTimestampToolStripMenuItem
			// 
			this.editTimestampToolStripMenuItem.Name = "editTimestampToolStripMenuItem";
			resources.ApplyResources(this.editTimestampToolStripMenuItem, "editTimestampToolStripMenuItem");
			this.editTimestampToolStripMenuItem.Click += new System.EventHandler(this.editTimestampToolStripMenuItem_Click);
			// 
			// addComponentToolStripMenuItem
			// 
			this.addComponentToolStripMenuItem.Name = "addComponentToolStripMenuItem";
			resources.ApplyResources(this.addComponentToolStripMenuItem, "addComponentToolStripMenuItem");
			this.addComponentToolStripMenuItem.Click += new System.EventHandler(this.addComponentToolStripMenuItem_Click);
			// 
			// dgvJournal
			// 
			this.dgvJournal.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
			this.dgvJournal.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvJournal.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colNr,
            this.colDate,
            this.colComponent,
            this.colComment,
            this.colAuthor});
			resources.ApplyResources(this.dgvJournal, "dgvJournal");
			this.dgvJournal.Name = "dgvJournal";
			this.dgvJournal.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvJournal_CellEndEdit);
			this.dgvJournal.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dgvJournal_UserAddedRow);
			this.dgvJournal.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgvJournal_MouseDown);
			// 
			// colNr
			// 
			dataGridViewCellStyle4.Format = "N0";
			dataGridViewCellStyle4.NullValue = null;
			this.colNr.DefaultCellStyle = dataGridViewCellStyle4;
			this.colNr.Frozen = true;
			resources.ApplyResources(this.colNr, "colNr");
			this.colNr.MaxInputLength = 10;
			this.colNr.Name = "colNr";
			this.colNr.ReadOnly = true;
			this.colNr.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colDate
			// 
			dataGridViewCellStyle1.Format = "g";
			dataGridViewCellStyle1.NullValue = null;
			this.colDate.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.colDate, "colDate");
			this.colDate.MaxInputLength = 50;
			this.colDate.Name = "colDate";
			this.colDate.ReadOnly = true;
			this.colDate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colComponent
			// 
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.colComponent.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(this.colComponent, "colComponent");
			this.colComponent.Name = "colComponent";
			// 
			// colComment
			// 
			this.colComment.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.colComment.DefaultCellStyle = dataGridViewCellStyle3;
			resources.ApplyResources(this.colComment, "colComment");
			this.colComment.Name = "colComment";
			this.colComment.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colAuthor
			// 
			resources.ApplyResources(this.colAuthor, "colAuthor");
			this.colAuthor.MaxInputLength = 100;
			this.colAuthor.Name = "colAuthor";
			this.colAuthor.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// OperationJournalForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgvJournal);
			this.Controls.Add(this.pControls);
			this.Name = "OperationJournalForm";
			this.Load += new System.EventHandler(this.OperationJournalForm_Load);
			this.pControls.ResumeLayout(false);
			this.cmsJournal.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgvJournal)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private QuaraTro.Controls.DataGridView dgvJournal;
		private System.Windows.Forms.Panel pControls;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.ContextMenuStrip cmsJournal;
		private System.Windows.Forms.ToolStripMenuItem deleteEntryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editTimestampToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addComponentToolStripMenuItem;
		private System.Windows.Forms.DataGridViewTextBoxColumn colNr;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDate;
		private System.Windows.Forms.DataGridViewTextBoxColumn colComponent;
		private System.Windows.Forms.DataGridViewTextBoxColumn colComment;
		private System.Windows.Forms.DataGridViewTextBoxColumn colAuthor;

	}
}
