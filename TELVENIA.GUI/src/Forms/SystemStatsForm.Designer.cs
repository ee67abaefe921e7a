namespace TELVENIA.GUI.Forms
{
	partial class SystemStatsForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemStatsForm));
			this.lowerSplitContainer = new System.Windows.Forms.SplitContainer();
			this.statsTable = new System.Windows.Forms.TableLayoutPanel();
			this.resetBtn = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.lowerSplitContainer)).BeginInit();
			this.lowerSplitContainer.Panel1.SuspendLayout();
			this.lowerSplitContainer.Panel2.SuspendLayout();
			this.lowerSplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// lowerSplitContainer
			// 
			resources.ApplyResources(this.lowerSplitContainer, "lowerSplitContainer");
			this.lowerSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.lowerSplitContainer.Name = "lowerSplitContainer";
			// 
			// lowerSplitContainer.Panel1
			// 
			this.lowerSplitContainer.Panel1.Controls.Add(this.statsTable);
			// 
			// lowerSplitContainer.Panel2
			// 
			this.lowerSplitContainer.Panel2.Controls.Add(this.resetBtn);
			// 
			// statsTable
			// 
			resources.ApplyResources(this.statsTable, "statsTable");
			this.statsTable.Name = "statsTable";
			// 
			// resetBtn
			// 
			resources.ApplyResources(this.resetBtn, "resetBtn");
			this.resetBtn.Name = "resetBtn";
			this.resetBtn.UseVisualStyleBackColor = true;
			this.resetBtn.Click += new System.EventHandler(this.resetBtn_Click);
			// 
			// SystemStatsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lowerSplitContainer);
			this.Name = "SystemStatsForm";
			this.lowerSplitContainer.Panel1.ResumeLayout(false);
			this.lowerSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.lowerSplitContainer)).EndInit();
			this.lowerSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.SplitContainer lowerSplitContainer;
		private System.Windows.Forms.Button resetBtn;
		private System.Windows.Forms.TableLayoutPanel statsTable;
	}
}
