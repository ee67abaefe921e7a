namespace TELVENIA.GUI.Forms
{
	partial class SimulateComponentStatusDialog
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulateComponentStatusDialog));
			this.lComponent = new System.Windows.Forms.Label();
			this.tlpStatusButtons = new System.Windows.Forms.TableLayoutPanel();
			this.pOptions = new System.Windows.Forms.Panel();
			this.bResetAll = new System.Windows.Forms.Button();
			this.pStatusButtons = new System.Windows.Forms.Panel();
			this.nudComponentID = new QuaraTro.Controls.NumericUpDown();
			this.clbComponents = new System.Windows.Forms.CheckedListBox();
			this.cbCustomComponent = new System.Windows.Forms.CheckBox();
			this.pOptions.SuspendLayout();
			this.pStatusButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudComponentID)).BeginInit();
			this.SuspendLayout();
			// 
			// lComponent
			// 
			this.lComponent.AutoSize = true;
			this.lComponent.Location = new System.Drawing.Point(12, 9);
			this.lComponent.Name = "lComponent";
			this.lComponent.Size = new System.Drawing.Size(59, 13);
			this.lComponent.TabIndex = 0;
			this.lComponent.Text = "Teilnehmer";
			// 
			// tlpStatusButtons
			// 
			this.tlpStatusButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tlpStatusButtons.ColumnCount = 6;
			this.tlpStatusButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpStatusButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tlpStatusButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tlpStatusButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpStatusButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
			this.tlpStatusButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 91F));
			this.tlpStatusButtons.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
			this.tlpStatusButtons.Location = new System.Drawing.Point(15, 6);
			this.tlpStatusButtons.Name = "tlpStatusButtons";
			this.tlpStatusButtons.RowCount = 16;
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.308828F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 5.901807F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 6.27067F));
			this.tlpStatusButtons.Size = new System.Drawing.Size(567, 553);
			this.tlpStatusButtons.TabIndex = 1;
			// 
			// pOptions
			// 
			this.pOptions.Controls.Add(this.cbCustomComponent);
			this.pOptions.Controls.Add(this.clbComponents);
			this.pOptions.Controls.Add(this.bResetAll);
			this.pOptions.Controls.Add(this.lComponent);
			this.pOptions.Controls.Add(this.nudComponentID);
			this.pOptions.Dock = System.Windows.Forms.DockStyle.Left;
			this.pOptions.Location = new System.Drawing.Point(0, 0);
			this.pOptions.Name = "pOptions";
			this.pOptions.Size = new System.Drawing.Size(200, 571);
			this.pOptions.TabIndex = 0;
			// 
			// bResetAll
			// 
			this.bResetAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bResetAll.Location = new System.Drawing.Point(94, 536);
			this.bResetAll.Name = "bResetAll";
			this.bResetAll.Size = new System.Drawing.Size(100, 23);
			this.bResetAll.TabIndex = 4;
			this.bResetAll.Text = "Alle Rücksetzen";
			this.bResetAll.UseVisualStyleBackColor = true;
			this.bResetAll.Click += new System.EventHandler(this.bResetAll_Click);
			// 
			// pStatusButtons
			// 
			this.pStatusButtons.Controls.Add(this.tlpStatusButtons);
			this.pStatusButtons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pStatusButtons.Location = new System.Drawing.Point(200, 0);
			this.pStatusButtons.Name = "pStatusButtons";
			this.pStatusButtons.Size = new System.Drawing.Size(594, 571);
			this.pStatusButtons.TabIndex = 2;
			// 
			// nudComponentID
			// 
			this.nudComponentID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.nudComponentID.Location = new System.Drawing.Point(135, 7);
			this.nudComponentID.Maximum = new decimal(new int[] {
			138,
			0,
			0,
			0});
			this.nudComponentID.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.nudComponentID.Name = "nudComponentID";
			this.nudComponentID.Size = new System.Drawing.Size(59, 20);
			this.nudComponentID.TabIndex = 1;
			this.nudComponentID.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// clbComponents
			// 
			this.clbComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.clbComponents.FormattingEnabled = true;
			this.clbComponents.Location = new System.Drawing.Point(12, 33);
			this.clbComponents.Name = "clbComponents";
			this.clbComponents.Size = new System.Drawing.Size(182, 499);
			this.clbComponents.TabIndex = 5;
			// 
			// cbCustomComponent
			// 
			this.cbCustomComponent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbCustomComponent.AutoSize = true;
			this.cbCustomComponent.Location = new System.Drawing.Point(118, 10);
			this.cbCustomComponent.Name = "cbCustomComponent";
			this.cbCustomComponent.Size = new System.Drawing.Size(15, 14);
			this.cbCustomComponent.TabIndex = 6;
			this.cbCustomComponent.UseVisualStyleBackColor = true;
			// 
			// SimulateComponentStatusDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(794, 571);
			this.Controls.Add(this.pStatusButtons);
			this.Controls.Add(this.pOptions);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "SimulateComponentStatusDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Simulation Zustand Teilnehmer";
			this.Load += new System.EventHandler(this.SimulateComponentStatusDialog_Load);
			this.pOptions.ResumeLayout(false);
			this.pOptions.PerformLayout();
			this.pStatusButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudComponentID)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Label lComponent;
		private System.Windows.Forms.TableLayoutPanel tlpStatusButtons;
		private System.Windows.Forms.Panel pOptions;
		private System.Windows.Forms.Panel pStatusButtons;
		private System.Windows.Forms.Button bResetAll;
		private QuaraTro.Controls.NumericUpDown nudComponentID;
		private System.Windows.Forms.CheckedListBox clbComponents;
		private System.Windows.Forms.CheckBox cbCustomComponent;
	}
}
