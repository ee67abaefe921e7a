namespace TELVENIA.GUI.Forms {
	partial class ProjectReconstructionForm {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectReconstructionForm));
			this.statusLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.componentsLabel = new System.Windows.Forms.Label();
			this.propertiesLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.confirmButton = new System.Windows.Forms.Button();
			this.parameterGridView = new System.Windows.Forms.DataGridView();
			this.paramCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.valueCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.statusPanel = new System.Windows.Forms.Panel();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.componentsDataTreeView = new QuaraTro.Controls.DataTreeView();
			this.interactivePanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.parameterGridView)).BeginInit();
			this.statusPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.interactivePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusLabel
			// 
			resources.ApplyResources(this.statusLabel, "statusLabel");
			this.statusLabel.Name = "statusLabel";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			// 
			// componentsLabel
			// 
			resources.ApplyResources(this.componentsLabel, "componentsLabel");
			this.componentsLabel.Name = "componentsLabel";
			// 
			// propertiesLabel
			// 
			resources.ApplyResources(this.propertiesLabel, "propertiesLabel");
			this.propertiesLabel.Name = "propertiesLabel";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// confirmButton
			// 
			resources.ApplyResources(this.confirmButton, "confirmButton");
			this.confirmButton.Name = "confirmButton";
			this.confirmButton.UseVisualStyleBackColor = true;
			this.confirmButton.Click += new System.EventHandler(this.confirmButton_Click);
			// 
			// parameterGridView
			// 
			this.parameterGridView.AllowUserToAddRows = false;
			this.parameterGridView.AllowUserToDeleteRows = false;
			this.parameterGridView.AllowUserToOrderColumns = true;
			resources.ApplyResources(this.parameterGridView, "parameterGridView");
			this.parameterGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.parameterGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.paramCol,
				this.valueCol});
			this.parameterGridView.Name = "parameterGridView";
			// 
			// paramCol
			// 
			this.paramCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.paramCol.DataPropertyName = "Name";
			resources.ApplyResources(this.paramCol, "paramCol");
			this.paramCol.Name = "paramCol";
			this.paramCol.ReadOnly = true;
			// 
			// valueCol
			// 
			this.valueCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.valueCol.DataPropertyName = "Value";
			resources.ApplyResources(this.valueCol, "valueCol");
			this.valueCol.Name = "valueCol";
			this.valueCol.ReadOnly = true;
			// 
			// statusPanel
			// 
			resources.ApplyResources(this.statusPanel, "statusPanel");
			this.statusPanel.Controls.Add(this.statusLabel);
			this.statusPanel.Controls.Add(this.progressBar);
			this.statusPanel.Name = "statusPanel";
			// 
			// splitContainer
			// 
			resources.ApplyResources(this.splitContainer, "splitContainer");
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.componentsDataTreeView);
			this.splitContainer.Panel1.Controls.Add(this.componentsLabel);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.propertiesLabel);
			this.splitContainer.Panel2.Controls.Add(this.parameterGridView);
			// 
			// componentsDataTreeView
			// 
			resources.ApplyResources(this.componentsDataTreeView, "componentsDataTreeView");
			this.componentsDataTreeView.BackColorMember = null;
			this.componentsDataTreeView.DisplayMember = "FullName";
			this.componentsDataTreeView.ForeColorMember = null;
			this.componentsDataTreeView.IconMember = "Icon";
			((System.Windows.Forms.Control)this.componentsDataTreeView).Name = "componentsDataTreeView";
			this.componentsDataTreeView.ParentMember = "DisplayParent";
			this.componentsDataTreeView.ToolTipMember = null;
			this.componentsDataTreeView.ValueMember = "Id";
			// 
			// interactivePanel
			// 
			resources.ApplyResources(this.interactivePanel, "interactivePanel");
			this.interactivePanel.Controls.Add(this.cancelButton);
			this.interactivePanel.Controls.Add(this.splitContainer);
			this.interactivePanel.Controls.Add(this.confirmButton);
			this.interactivePanel.Name = "interactivePanel";
			// 
			// ProjectReconstructionForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.interactivePanel);
			this.Controls.Add(this.statusPanel);
			this.Name = "ProjectReconstructionForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProjectReconstructionForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.parameterGridView)).EndInit();
			this.statusPanel.ResumeLayout(false);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel1.PerformLayout();
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.interactivePanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		private QuaraTro.Controls.DataTreeView componentsDataTreeView;
		private System.Windows.Forms.Label componentsLabel;
		private System.Windows.Forms.Label propertiesLabel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button confirmButton;
		private System.Windows.Forms.DataGridView parameterGridView;
		private System.Windows.Forms.Panel statusPanel;
		private System.Windows.Forms.DataGridViewTextBoxColumn paramCol;
		private System.Windows.Forms.DataGridViewTextBoxColumn valueCol;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.Panel interactivePanel;
	}
}
