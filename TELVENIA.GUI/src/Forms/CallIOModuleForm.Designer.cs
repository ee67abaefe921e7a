namespace TELVENIA.GUI.Forms
{
   using System.Windows.Forms;
   using TELVENIA.GUI.Controls;
using System.Resources;
using System.ComponentModel;

   partial class CallIOModuleForm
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
		 System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallIOModuleForm));
		 this.scanButton = new System.Windows.Forms.Button();
		 this.moduleIconPictureBox = new System.Windows.Forms.PictureBox();
		 this.moduleNameLabel = new System.Windows.Forms.Label();
		 this.moduleFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
		 this.resetButton = new System.Windows.Forms.Button();
		 this.module1rc = new TELVENIA.GUI.Controls.IOMRelayControl();
		 this.module2rc = new TELVENIA.GUI.Controls.IOMRelayControl();
		 this.module3rc = new TELVENIA.GUI.Controls.IOMRelayControl();
		 this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
		 this.batterySymbolColumn1 = new BatterySymbolColumn();
		 this.dataGridViewComboBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
		 ((System.ComponentModel.ISupportInitialize)(this.moduleIconPictureBox)).BeginInit();
		 this.moduleFlowPanel.SuspendLayout();
		 this.SuspendLayout();
		 // 
		 // scanButton
		 // 
		 resources.ApplyResources(this.scanButton, "scanButton");
		 this.scanButton.Name = "scanButton";
		 this.scanButton.UseVisualStyleBackColor = true;
		 this.scanButton.Click += new System.EventHandler(this.ButtonScanClick);
		 // 
		 // moduleIconPictureBox
		 // 
		 resources.ApplyResources(this.moduleIconPictureBox, "moduleIconPictureBox");
		 this.moduleIconPictureBox.Name = "moduleIconPictureBox";
		 this.moduleIconPictureBox.TabStop = false;
		 // 
		 // moduleNameLabel
		 // 
		 resources.ApplyResources(this.moduleNameLabel, "moduleNameLabel");
		 this.moduleNameLabel.Name = "moduleNameLabel";
		 // 
		 // moduleFlowPanel
		 // 
		 resources.ApplyResources(this.moduleFlowPanel, "moduleFlowPanel");
		 this.moduleFlowPanel.Controls.Add(this.module1rc);
		 this.moduleFlowPanel.Controls.Add(this.module2rc);
		 this.moduleFlowPanel.Controls.Add(this.module3rc);
		 this.moduleFlowPanel.Name = "moduleFlowPanel";
		 // 
		 // resetButton
		 // 
		 resources.ApplyResources(this.resetButton, "resetButton");
		 this.resetButton.Name = "resetButton";
		 this.resetButton.UseVisualStyleBackColor = true;
		 this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
		 // 
		 // module1rc
		 // 
		 this.module1rc.Controls1Enabled = true;
		 this.module1rc.Controls2Enabled = true;
		 this.module1rc.LED1On = false;
		 this.module1rc.LED2On = false;
		 resources.ApplyResources(this.module1rc, "module1rc");
		 this.module1rc.Name = "module1rc";
		 // 
		 // module2rc
		 // 
		 this.module2rc.Controls1Enabled = true;
		 this.module2rc.Controls2Enabled = true;
		 this.module2rc.LED1On = false;
		 this.module2rc.LED2On = false;
		 resources.ApplyResources(this.module2rc, "module2rc");
		 this.module2rc.Name = "module2rc";
		 // 
		 // module3rc
		 // 
		 this.module3rc.Controls1Enabled = true;
		 this.module3rc.Controls2Enabled = true;
		 this.module3rc.LED1On = false;
		 this.module3rc.LED2On = false;
		 resources.ApplyResources(this.module3rc, "module3rc");
		 this.module3rc.Name = "module3rc";
		 // 
		 // dataGridViewComboBoxColumn1
		 // 
		 this.dataGridViewComboBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
		 resources.ApplyResources(this.dataGridViewComboBoxColumn1, "dataGridViewComboBoxColumn1");
		 this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
		 this.dataGridViewComboBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
		 this.dataGridViewComboBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
		 // 
		 // batterySymbolColumn1
		 // 
		 this.batterySymbolColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
		 resources.ApplyResources(this.batterySymbolColumn1, "batterySymbolColumn1");
		 this.batterySymbolColumn1.Name = "batterySymbolColumn1";
		 this.batterySymbolColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
		 this.batterySymbolColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
		 // 
		 // dataGridViewComboBoxColumn2
		 // 
		 this.dataGridViewComboBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
		 resources.ApplyResources(this.dataGridViewComboBoxColumn2, "dataGridViewComboBoxColumn2");
		 this.dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
		 this.dataGridViewComboBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
		 this.dataGridViewComboBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
		 // 
		 // $this
		 // 
		 resources.ApplyResources(this, "$this");
		 this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		 this.Controls.Add(this.resetButton);
		 this.Controls.Add(this.moduleFlowPanel);
		 this.Controls.Add(this.moduleNameLabel);
		 this.Controls.Add(this.moduleIconPictureBox);
		 this.Controls.Add(this.scanButton);
		 this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		 this.MaximizeBox = false;
		 this.MinimizeBox = false;
		 this.Name = "CallIOModuleForm";
		 this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CallIOModuleForm_FormClosing);
		 this.Load += new System.EventHandler(this.ConfigureIOModuleForm_Load);
		 ((System.ComponentModel.ISupportInitialize)(this.moduleIconPictureBox)).EndInit();
		 this.moduleFlowPanel.ResumeLayout(false);
		 this.ResumeLayout(false);
		 this.PerformLayout();

	  }

	  #endregion

	  private System.Windows.Forms.Button scanButton;
	  private System.Windows.Forms.PictureBox moduleIconPictureBox;
	  private System.Windows.Forms.Label moduleNameLabel;
	  private System.Windows.Forms.FlowLayoutPanel moduleFlowPanel;
	  private System.Windows.Forms.Button resetButton;
	  private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
	  private BatterySymbolColumn batterySymbolColumn1;
	  private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn2;
	  private IOMRelayControl module1rc;
	  private IOMRelayControl module2rc;
	  private IOMRelayControl module3rc;
   }
}
