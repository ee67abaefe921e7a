namespace TELVENIA.GUI.Forms
{
	partial class SignalTable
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalTable));
			this.channelSelection = new System.Windows.Forms.ComboBox();
			this.signalStoreSelector = new System.Windows.Forms.ComboBox();
			this.keyIconGoodSignal = new System.Windows.Forms.PictureBox();
			this.keyIconMedSignal = new System.Windows.Forms.PictureBox();
			this.keyIconLowSignal = new System.Windows.Forms.PictureBox();
			this.keyIconLowSignalUnassigned = new System.Windows.Forms.PictureBox();
			this.keyIconMedSignalUnassigned = new System.Windows.Forms.PictureBox();
			this.keyIconGoodSignalUnassigned = new System.Windows.Forms.PictureBox();
			this.keyIconSameParticipant = new System.Windows.Forms.PictureBox();
			this.keyIconNoSignalUnassigned = new System.Windows.Forms.PictureBox();
			this.keyIconNoSignal = new System.Windows.Forms.PictureBox();
			this.keyIconAssignedParentInitial = new System.Windows.Forms.PictureBox();
			this.keyIconAssignedParentCurrent = new System.Windows.Forms.PictureBox();
			this.keyIconAssignedParent = new System.Windows.Forms.PictureBox();
			this.keyIconNoValue = new System.Windows.Forms.PictureBox();
			this.keyIconNoZone = new System.Windows.Forms.PictureBox();
			this.keyIconZone1 = new System.Windows.Forms.PictureBox();
			this.keyIconZone2 = new System.Windows.Forms.PictureBox();
			this.keyIconZone3 = new System.Windows.Forms.PictureBox();
			this.keyIconZone4 = new System.Windows.Forms.PictureBox();
			this.removeButton = new System.Windows.Forms.Button();
			this.tableContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.exportToCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.makeCurrentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.adjustWindowSizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.oneRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.twoRowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectionPanel = new System.Windows.Forms.Panel();
			this.tableSelectionPanel = new System.Windows.Forms.Panel();
			this.sortModeComboBox = new System.Windows.Forms.ComboBox();
			this.channelSelectionPanel = new System.Windows.Forms.Panel();
			this.keyLabel = new System.Windows.Forms.Label();
			this.signalTablePanel = new System.Windows.Forms.Panel();
			this.signalTableScrollbar = new System.Windows.Forms.VScrollBar();
			this.signalTableControl = new TELVENIA.GUI.Controls.SignalTableControl();
			this.currentAssignmentsCheck = new System.Windows.Forms.CheckBox();
			this.keyToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.resizeDrawTableTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.keyIconGoodSignal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconMedSignal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconLowSignal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconLowSignalUnassigned)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconMedSignalUnassigned)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconGoodSignalUnassigned)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconSameParticipant)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoSignalUnassigned)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoSignal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconAssignedParentInitial)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconAssignedParentCurrent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconAssignedParent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoValue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoZone)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone4)).BeginInit();
			this.tableContextMenuStrip.SuspendLayout();
			this.selectionPanel.SuspendLayout();
			this.tableSelectionPanel.SuspendLayout();
			this.channelSelectionPanel.SuspendLayout();
			this.signalTablePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.signalTableControl)).BeginInit();
			this.SuspendLayout();
			// 
			// channelSelection
			// 
			resources.ApplyResources(this.channelSelection, "channelSelection");
			this.channelSelection.FormattingEnabled = true;
			this.channelSelection.Name = "channelSelection";
			this.keyToolTip.SetToolTip(this.channelSelection, resources.GetString("channelSelection.ToolTip"));
			this.channelSelection.SelectedIndexChanged += new System.EventHandler(this.channelSelection_SelectedIndexChanged);
			// 
			// signalStoreSelector
			// 
			resources.ApplyResources(this.signalStoreSelector, "signalStoreSelector");
			this.signalStoreSelector.FormattingEnabled = true;
			this.signalStoreSelector.Name = "signalStoreSelector";
			this.keyToolTip.SetToolTip(this.signalStoreSelector, resources.GetString("signalStoreSelector.ToolTip"));
			this.signalStoreSelector.SelectedIndexChanged += new System.EventHandler(this.signalStoreSelector_SelectedIndexChanged);
			// 
			// keyIconGoodSignal
			// 
			resources.ApplyResources(this.keyIconGoodSignal, "keyIconGoodSignal");
			this.keyIconGoodSignal.Name = "keyIconGoodSignal";
			this.keyIconGoodSignal.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconGoodSignal, resources.GetString("keyIconGoodSignal.ToolTip"));
			// 
			// keyIconMedSignal
			// 
			resources.ApplyResources(this.keyIconMedSignal, "keyIconMedSignal");
			this.keyIconMedSignal.Name = "keyIconMedSignal";
			this.keyIconMedSignal.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconMedSignal, resources.GetString("keyIconMedSignal.ToolTip"));
			// 
			// keyIconLowSignal
			// 
			resources.ApplyResources(this.keyIconLowSignal, "keyIconLowSignal");
			this.keyIconLowSignal.Name = "keyIconLowSignal";
			this.keyIconLowSignal.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconLowSignal, resources.GetString("keyIconLowSignal.ToolTip"));
			// 
			// keyIconLowSignalUnassigned
			// 
			resources.ApplyResources(this.keyIconLowSignalUnassigned, "keyIconLowSignalUnassigned");
			this.keyIconLowSignalUnassigned.Name = "keyIconLowSignalUnassigned";
			this.keyIconLowSignalUnassigned.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconLowSignalUnassigned, resources.GetString("keyIconLowSignalUnassigned.ToolTip"));
			// 
			// keyIconMedSignalUnassigned
			// 
			resources.ApplyResources(this.keyIconMedSignalUnassigned, "keyIconMedSignalUnassigned");
			this.keyIconMedSignalUnassigned.Name = "keyIconMedSignalUnassigned";
			this.keyIconMedSignalUnassigned.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconMedSignalUnassigned, resources.GetString("keyIconMedSignalUnassigned.ToolTip"));
			// 
			// keyIconGoodSignalUnassigned
			// 
			resources.ApplyResources(this.keyIconGoodSignalUnassigned, "keyIconGoodSignalUnassigned");
			this.keyIconGoodSignalUnassigned.Name = "keyIconGoodSignalUnassigned";
			this.keyIconGoodSignalUnassigned.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconGoodSignalUnassigned, resources.GetString("keyIconGoodSignalUnassigned.ToolTip"));
			// 
			// keyIconSameParticipant
			// 
			resources.ApplyResources(this.keyIconSameParticipant, "keyIconSameParticipant");
			this.keyIconSameParticipant.Name = "keyIconSameParticipant";
			this.keyIconSameParticipant.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconSameParticipant, resources.GetString("keyIconSameParticipant.ToolTip"));
			// 
			// keyIconNoSignalUnassigned
			// 
			resources.ApplyResources(this.keyIconNoSignalUnassigned, "keyIconNoSignalUnassigned");
			this.keyIconNoSignalUnassigned.Name = "keyIconNoSignalUnassigned";
			this.keyIconNoSignalUnassigned.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconNoSignalUnassigned, resources.GetString("keyIconNoSignalUnassigned.ToolTip"));
			// 
			// keyIconNoSignal
			// 
			resources.ApplyResources(this.keyIconNoSignal, "keyIconNoSignal");
			this.keyIconNoSignal.Name = "keyIconNoSignal";
			this.keyIconNoSignal.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconNoSignal, resources.GetString("keyIconNoSignal.ToolTip"));
			// 
			// keyIconAssignedParentInitial
			// 
			resources.ApplyResources(this.keyIconAssignedParentInitial, "keyIconAssignedParentInitial");
			this.keyIconAssignedParentInitial.Name = "keyIconAssignedParentInitial";
			this.keyIconAssignedParentInitial.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconAssignedParentInitial, resources.GetString("keyIconAssignedParentInitial.ToolTip"));
			// 
			// keyIconAssignedParentCurrent
			// 
			resources.ApplyResources(this.keyIconAssignedParentCurrent, "keyIconAssignedParentCurrent");
			this.keyIconAssignedParentCurrent.Name = "keyIconAssignedParentCurrent";
			this.keyIconAssignedParentCurrent.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconAssignedParentCurrent, resources.GetString("keyIconAssignedParentCurrent.ToolTip"));
			// 
			// keyIconAssignedParent
			// 
			resources.ApplyResources(this.keyIconAssignedParent, "keyIconAssignedParent");
			this.keyIconAssignedParent.Name = "keyIconAssignedParent";
			this.keyIconAssignedParent.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconAssignedParent, resources.GetString("keyIconAssignedParent.ToolTip"));
			// 
			// keyIconNoValue
			// 
			resources.ApplyResources(this.keyIconNoValue, "keyIconNoValue");
			this.keyIconNoValue.Name = "keyIconNoValue";
			this.keyIconNoValue.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconNoValue, resources.GetString("keyIconNoValue.ToolTip"));
			// 
			// keyIconNoZone
			// 
			resources.ApplyResources(this.keyIconNoZone, "keyIconNoZone");
			this.keyIconNoZone.Name = "keyIconNoZone";
			this.keyIconNoZone.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconNoZone, resources.GetString("keyIconNoZone.ToolTip"));
			// 
			// keyIconZone1
			// 
			resources.ApplyResources(this.keyIconZone1, "keyIconZone1");
			this.keyIconZone1.Name = "keyIconZone1";
			this.keyIconZone1.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconZone1, resources.GetString("keyIconZone1.ToolTip"));
			// 
			// keyIconZone2
			// 
			resources.ApplyResources(this.keyIconZone2, "keyIconZone2");
			this.keyIconZone2.Name = "keyIconZone2";
			this.keyIconZone2.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconZone2, resources.GetString("keyIconZone2.ToolTip"));
			// 
			// keyIconZone3
			// 
			resources.ApplyResources(this.keyIconZone3, "keyIconZone3");
			this.keyIconZone3.Name = "keyIconZone3";
			this.keyIconZone3.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconZone3, resources.GetString("keyIconZone3.ToolTip"));
			// 
			// keyIconZone4
			// 
			resources.ApplyResources(this.keyIconZone4, "keyIconZone4");
			this.keyIconZone4.Name = "keyIconZone4";
			this.keyIconZone4.TabStop = false;
			this.keyToolTip.SetToolTip(this.keyIconZone4, resources.GetString("keyIconZone4.ToolTip"));
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.keyToolTip.SetToolTip(this.removeButton, resources.GetString("removeButton.ToolTip"));
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// tableContextMenuStrip
			// 
			resources.ApplyResources(this.tableContextMenuStrip, "tableContextMenuStrip");
			this.tableContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.exportToCSVToolStripMenuItem,
			this.exportImageToolStripMenuItem,
			this.makeCurrentToolStripMenuItem,
			this.adjustWindowSizeToolStripMenuItem});
			this.tableContextMenuStrip.Name = "tableContextMenuStrip";
			this.keyToolTip.SetToolTip(this.tableContextMenuStrip, resources.GetString("tableContextMenuStrip.ToolTip"));
			// 
			// exportToCSVToolStripMenuItem
			// 
			resources.ApplyResources(this.exportToCSVToolStripMenuItem, "exportToCSVToolStripMenuItem");
			this.exportToCSVToolStripMenuItem.Name = "exportToCSVToolStripMenuItem";
			this.exportToCSVToolStripMenuItem.Click += new System.EventHandler(this.exportToCSVToolStripMenuItem_Click);
			// 
			// exportImageToolStripMenuItem
			// 
			resources.ApplyResources(this.exportImageToolStripMenuItem, "exportImageToolStripMenuItem");
			this.exportImageToolStripMenuItem.Name = "exportImageToolStripMenuItem";
			this.exportImageToolStripMenuItem.Click += new System.EventHandler(this.exportImageToolStripMenuItem_Click);
			// 
			// makeCurrentToolStripMenuItem
			// 
			resources.ApplyResources(this.makeCurrentToolStripMenuItem, "makeCurrentToolStripMenuItem");
			this.makeCurrentToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.makeCurrentToolStripMenuItem.Name = "makeCurrentToolStripMenuItem";
			this.makeCurrentToolStripMenuItem.Click += new System.EventHandler(this.makeCurrentToolStripMenuItem_Click);
			// 
			// adjustWindowSizeToolStripMenuItem
			// 
			resources.ApplyResources(this.adjustWindowSizeToolStripMenuItem, "adjustWindowSizeToolStripMenuItem");
			this.adjustWindowSizeToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.adjustWindowSizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.oneRowToolStripMenuItem,
			this.twoRowsToolStripMenuItem});
			this.adjustWindowSizeToolStripMenuItem.Name = "adjustWindowSizeToolStripMenuItem";
			// 
			// oneRowToolStripMenuItem
			// 
			resources.ApplyResources(this.oneRowToolStripMenuItem, "oneRowToolStripMenuItem");
			this.oneRowToolStripMenuItem.Name = "oneRowToolStripMenuItem";
			this.oneRowToolStripMenuItem.Click += new System.EventHandler(this.oneRowToolStripMenuItem_Click);
			// 
			// twoRowsToolStripMenuItem
			// 
			resources.ApplyResources(this.twoRowsToolStripMenuItem, "twoRowsToolStripMenuItem");
			this.twoRowsToolStripMenuItem.Name = "twoRowsToolStripMenuItem";
			this.twoRowsToolStripMenuItem.Click += new System.EventHandler(this.twoRowsToolStripMenuItem_Click);
			// 
			// selectionPanel
			// 
			resources.ApplyResources(this.selectionPanel, "selectionPanel");
			this.selectionPanel.Controls.Add(this.tableSelectionPanel);
			this.selectionPanel.Controls.Add(this.channelSelectionPanel);
			this.selectionPanel.Name = "selectionPanel";
			this.keyToolTip.SetToolTip(this.selectionPanel, resources.GetString("selectionPanel.ToolTip"));
			// 
			// tableSelectionPanel
			// 
			resources.ApplyResources(this.tableSelectionPanel, "tableSelectionPanel");
			this.tableSelectionPanel.Controls.Add(this.removeButton);
			this.tableSelectionPanel.Controls.Add(this.signalStoreSelector);
			this.tableSelectionPanel.Controls.Add(this.sortModeComboBox);
			this.tableSelectionPanel.Name = "tableSelectionPanel";
			this.keyToolTip.SetToolTip(this.tableSelectionPanel, resources.GetString("tableSelectionPanel.ToolTip"));
			// 
			// sortModeComboBox
			// 
			resources.ApplyResources(this.sortModeComboBox, "sortModeComboBox");
			this.sortModeComboBox.FormattingEnabled = true;
			this.sortModeComboBox.Items.AddRange(new object[] {
			resources.GetString("sortModeComboBox.Items"),
			resources.GetString("sortModeComboBox.Items1"),
			resources.GetString("sortModeComboBox.Items2")});
			this.sortModeComboBox.Name = "sortModeComboBox";
			this.keyToolTip.SetToolTip(this.sortModeComboBox, resources.GetString("sortModeComboBox.ToolTip"));
			this.sortModeComboBox.SelectedIndexChanged += new System.EventHandler(this.sortModeComboBox_SelectedIndexChanged);
			// 
			// channelSelectionPanel
			// 
			resources.ApplyResources(this.channelSelectionPanel, "channelSelectionPanel");
			this.channelSelectionPanel.Controls.Add(this.channelSelection);
			this.channelSelectionPanel.Name = "channelSelectionPanel";
			this.keyToolTip.SetToolTip(this.channelSelectionPanel, resources.GetString("channelSelectionPanel.ToolTip"));
			// 
			// keyLabel
			// 
			resources.ApplyResources(this.keyLabel, "keyLabel");
			this.keyLabel.Name = "keyLabel";
			this.keyToolTip.SetToolTip(this.keyLabel, resources.GetString("keyLabel.ToolTip"));
			// 
			// signalTablePanel
			// 
			resources.ApplyResources(this.signalTablePanel, "signalTablePanel");
			this.signalTablePanel.Controls.Add(this.signalTableScrollbar);
			this.signalTablePanel.Controls.Add(this.signalTableControl);
			this.signalTablePanel.Name = "signalTablePanel";
			this.signalTablePanel.TabStop = true;
			this.keyToolTip.SetToolTip(this.signalTablePanel, resources.GetString("signalTablePanel.ToolTip"));
			this.signalTablePanel.Resize += new System.EventHandler(this.signalTablePanel_Resize);
			// 
			// signalTableScrollbar
			// 
			resources.ApplyResources(this.signalTableScrollbar, "signalTableScrollbar");
			this.signalTableScrollbar.LargeChange = 1;
			this.signalTableScrollbar.Maximum = 0;
			this.signalTableScrollbar.Name = "signalTableScrollbar";
			this.keyToolTip.SetToolTip(this.signalTableScrollbar, resources.GetString("signalTableScrollbar.ToolTip"));
			this.signalTableScrollbar.ValueChanged += new System.EventHandler(this.signalTableScrollbar_ValueChanged);
			// 
			// signalTableControl
			// 
			resources.ApplyResources(this.signalTableControl, "signalTableControl");
			this.signalTableControl.BatchUpdate = false;
			this.signalTableControl.ComponentWidth = 16;
			this.signalTableControl.Device = null;
			this.signalTableControl.HoveredComponent = null;
			this.signalTableControl.HoveredParent = null;
			this.signalTableControl.MarkCurrentParents = false;
			this.signalTableControl.Name = "signalTableControl";
			this.signalTableControl.ParentHeight = 20;
			this.signalTableControl.SelectedChannel = null;
			this.signalTableControl.SelectedSignalStoreItem = null;
			this.signalTableControl.SortMode = TELVENIA.GUI.Controls.SignalTableControl.SortModeType.Id;
			this.signalTableControl.TabStop = false;
			this.keyToolTip.SetToolTip(this.signalTableControl, resources.GetString("signalTableControl.ToolTip"));
			this.signalTableControl.MouseEnter += new System.EventHandler(this.signalTableControl_MouseEnter);
			// 
			// currentAssignmentsCheck
			// 
			resources.ApplyResources(this.currentAssignmentsCheck, "currentAssignmentsCheck");
			this.currentAssignmentsCheck.Name = "currentAssignmentsCheck";
			this.keyToolTip.SetToolTip(this.currentAssignmentsCheck, resources.GetString("currentAssignmentsCheck.ToolTip"));
			this.currentAssignmentsCheck.UseVisualStyleBackColor = true;
			this.currentAssignmentsCheck.CheckedChanged += new System.EventHandler(this.currentAssignmentsCheck_CheckedChanged);
			// 
			// keyToolTip
			// 
			this.keyToolTip.AutoPopDelay = 30000;
			this.keyToolTip.InitialDelay = 1;
			this.keyToolTip.ReshowDelay = 1;
			// 
			// resizeDrawTableTimer
			// 
			this.resizeDrawTableTimer.Interval = 2;
			this.resizeDrawTableTimer.Tick += new System.EventHandler(this.resizeDrawTableTimer_Tick);
			// 
			// SignalTable
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.currentAssignmentsCheck);
			this.Controls.Add(this.keyIconZone4);
			this.Controls.Add(this.keyIconZone3);
			this.Controls.Add(this.keyIconZone2);
			this.Controls.Add(this.keyIconZone1);
			this.Controls.Add(this.keyIconNoZone);
			this.Controls.Add(this.signalTablePanel);
			this.Controls.Add(this.keyLabel);
			this.Controls.Add(this.keyIconNoValue);
			this.Controls.Add(this.keyIconAssignedParentInitial);
			this.Controls.Add(this.keyIconAssignedParentCurrent);
			this.Controls.Add(this.keyIconAssignedParent);
			this.Controls.Add(this.keyIconSameParticipant);
			this.Controls.Add(this.keyIconNoSignalUnassigned);
			this.Controls.Add(this.keyIconNoSignal);
			this.Controls.Add(this.keyIconLowSignalUnassigned);
			this.Controls.Add(this.keyIconMedSignalUnassigned);
			this.Controls.Add(this.keyIconGoodSignalUnassigned);
			this.Controls.Add(this.keyIconLowSignal);
			this.Controls.Add(this.keyIconMedSignal);
			this.Controls.Add(this.keyIconGoodSignal);
			this.Controls.Add(this.selectionPanel);
			this.KeyPreview = true;
			this.Name = "SignalTable";
			this.keyToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Load += new System.EventHandler(this.SignalTable_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SignalTable_KeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SignalTable_KeyUp);
			((System.ComponentModel.ISupportInitialize)(this.keyIconGoodSignal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconMedSignal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconLowSignal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconLowSignalUnassigned)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconMedSignalUnassigned)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconGoodSignalUnassigned)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconSameParticipant)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoSignalUnassigned)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoSignal)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconAssignedParentInitial)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconAssignedParentCurrent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconAssignedParent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoValue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconNoZone)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.keyIconZone4)).EndInit();
			this.tableContextMenuStrip.ResumeLayout(false);
			this.selectionPanel.ResumeLayout(false);
			this.tableSelectionPanel.ResumeLayout(false);
			this.channelSelectionPanel.ResumeLayout(false);
			this.signalTablePanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.signalTableControl)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ComboBox channelSelection;
		private System.Windows.Forms.ComboBox signalStoreSelector;
		private TELVENIA.GUI.Controls.SignalTableControl signalTableControl;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.ContextMenuStrip tableContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem exportToCSVToolStripMenuItem;
		private System.Windows.Forms.Panel selectionPanel;
		private System.Windows.Forms.Panel channelSelectionPanel;
		private System.Windows.Forms.PictureBox keyIconGoodSignal;
		private System.Windows.Forms.PictureBox keyIconMedSignal;
		private System.Windows.Forms.PictureBox keyIconLowSignal;
		private System.Windows.Forms.PictureBox keyIconLowSignalUnassigned;
		private System.Windows.Forms.PictureBox keyIconMedSignalUnassigned;
		private System.Windows.Forms.PictureBox keyIconGoodSignalUnassigned;
		private System.Windows.Forms.PictureBox keyIconSameParticipant;
		private System.Windows.Forms.PictureBox keyIconNoSignalUnassigned;
		private System.Windows.Forms.PictureBox keyIconNoSignal;
		private System.Windows.Forms.PictureBox keyIconAssignedParentInitial;
		private System.Windows.Forms.PictureBox keyIconAssignedParentCurrent;
		private System.Windows.Forms.PictureBox keyIconAssignedParent;
		private System.Windows.Forms.PictureBox keyIconNoValue;
		private System.Windows.Forms.Label keyLabel;
		private System.Windows.Forms.ToolTip keyToolTip;
		private System.Windows.Forms.Panel signalTablePanel;
		private System.Windows.Forms.PictureBox keyIconNoZone;
		private System.Windows.Forms.PictureBox keyIconZone1;
		private System.Windows.Forms.PictureBox keyIconZone2;
		private System.Windows.Forms.PictureBox keyIconZone3;
		private System.Windows.Forms.PictureBox keyIconZone4;
		private System.Windows.Forms.CheckBox currentAssignmentsCheck;
		private System.Windows.Forms.ToolStripMenuItem makeCurrentToolStripMenuItem;
		private System.Windows.Forms.Panel tableSelectionPanel;
		private System.Windows.Forms.ComboBox sortModeComboBox;
		private System.Windows.Forms.Timer resizeDrawTableTimer;
		private System.Windows.Forms.VScrollBar signalTableScrollbar;
		private System.Windows.Forms.ToolStripMenuItem adjustWindowSizeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem oneRowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem twoRowsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportImageToolStripMenuItem;
	}
}
