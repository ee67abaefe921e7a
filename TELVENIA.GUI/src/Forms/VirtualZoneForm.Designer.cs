namespace TELVENIA.GUI.Forms
{
	partial class VirtualZoneForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VirtualZoneForm));
			this.abortBtn = new System.Windows.Forms.Button();
			this.okBtn = new System.Windows.Forms.Button();
			this.applyBtn = new System.Windows.Forms.Button();
			this.resetBtn = new System.Windows.Forms.Button();
			this.dataGridView = new QuaraTro.Controls.DataGridView();
			this.IdCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ActiveCol = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.NameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PhysicalZoneCol = new System.Windows.Forms.DataGridViewComboBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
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
			// applyBtn
			// 
			resources.ApplyResources(this.applyBtn, "applyBtn");
			this.applyBtn.Name = "applyBtn";
			this.applyBtn.UseVisualStyleBackColor = true;
			this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
			// 
			// resetBtn
			// 
			resources.ApplyResources(this.resetBtn, "resetBtn");
			this.resetBtn.Name = "resetBtn";
			this.resetBtn.UseVisualStyleBackColor = true;
			this.resetBtn.Click += new System.EventHandler(this.resetBtn_Click);
			// 
			// dataGridView
			// 
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.IdCol,
				this.ActiveCol,
				this.NameCol,
				this.PhysicalZoneCol});
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.Name = "dataGridView";
			// 
			// IdCol
			// 
			this.IdCol.DataPropertyName = "ShortName";
			resources.ApplyResources(this.IdCol, "IdCol");
			this.IdCol.Name = "IdCol";
			this.IdCol.ReadOnly = true;
			// 
			// ActiveCol
			// 
			this.ActiveCol.DataPropertyName = "Active";
			resources.ApplyResources(this.ActiveCol, "ActiveCol");
			this.ActiveCol.Name = "ActiveCol";
			// 
			// NameCol
			// 
			this.NameCol.DataPropertyName = "Name";
			resources.ApplyResources(this.NameCol, "NameCol");
			this.NameCol.Name = "NameCol";
			// 
			// PhysicalZoneCol
			// 
			this.PhysicalZoneCol.DataPropertyName = "Parent";
			resources.ApplyResources(this.PhysicalZoneCol, "PhysicalZoneCol");
			this.PhysicalZoneCol.Name = "PhysicalZoneCol";
			// 
			// VirtualZoneForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.resetBtn);
			this.Controls.Add(this.applyBtn);
			this.Controls.Add(this.abortBtn);
			this.Controls.Add(this.okBtn);
			this.Name = "VirtualZoneForm";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Button abortBtn;
		private System.Windows.Forms.Button okBtn;
		private System.Windows.Forms.Button applyBtn;
		private System.Windows.Forms.Button resetBtn;
		private QuaraTro.Controls.DataGridView dataGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn IdCol;
		private System.Windows.Forms.DataGridViewCheckBoxColumn ActiveCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn NameCol;
		private System.Windows.Forms.DataGridViewComboBoxColumn PhysicalZoneCol;
	}
}
