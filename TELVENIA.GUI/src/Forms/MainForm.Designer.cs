using System;
using System.Windows.Forms;
using QuaraTro.Controls;
namespace TELVENIA.GUI.Forms
{
	partial class MainForm
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripIOMStackInfo = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripSpring = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripComponentCount = new System.Windows.Forms.ToolStripStatusLabel();
			this.treeSplitContainer = new System.Windows.Forms.SplitContainer();
			this.mainLogoOEM = new System.Windows.Forms.PictureBox();
			this.mainLogoProduct = new System.Windows.Forms.PictureBox();
			this.componentTreeView = new QuaraTro.Controls.DataTreeView();
			this.componentDataGridView = new QuaraTro.Controls.DataGridView();
			this.NumCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.NameCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.TypeCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.IconCol = new System.Windows.Forms.DataGridViewImageColumn();
			this.MainEnergyCol = new BatterySymbolColumn();
			this.BackupEnergyCol = new BatterySymbolColumn();
			this.CurSignalCol = new SignalSymbolColumn();
			this.RefSignalCol = new SignalSymbolColumn();
			this.SounderCol = new SounderSymbolColumn();
			this.ZoneCol = new ZoneColumn();
			this.StatusCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.CommentCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lastOpenedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveLocalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toTheDeviceDropdownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.overviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.topologyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.projectDataPrintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.configurationPrintToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.completeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportTopologyAsImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.listOfParticipantsWithStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.projectDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.operationJournalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.registerParticipantToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.systemTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.alarmGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.detectorSoundersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sRDConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.generalResetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.programToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.automaticallyOpenLastUsedFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
			this.parametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.radioNetworkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fullStartingOperationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.repeaterStartingOperationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator27 = new System.Windows.Forms.ToolStripSeparator();
			this.startExistingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startRepeatersBuildComponentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator29 = new System.Windows.Forms.ToolStripSeparator();
			this.stopMonitoringToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startMonitoringToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator30 = new System.Windows.Forms.ToolStripSeparator();
			this.stopRadioTrafficToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.resumeRadioTrafficToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serviceMaintenanceModeEnabledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serviceBroadcastCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator20 = new System.Windows.Forms.ToolStripSeparator();
			this.getCapacityEnergySourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.getSignalStrengthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.getSRDValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.getFirmwareVersionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.maintenancePeriodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.maintenanceJournalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.systemStabilityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.eventLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.channelGroupScanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.signalStrengthTableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.signalHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAdminService = new System.Windows.Forms.ToolStripMenuItem();
			this.getValuesTLNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.resetBatteriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.getRepeaterSNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sounderBCAcousticToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiFormatSDCard = new System.Windows.Forms.ToolStripMenuItem();
			this.connectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.onlineUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.quickSupportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sendReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSeparatorHelpTools = new System.Windows.Forms.ToolStripSeparator();
			this.uSBDriverSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.infoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.productActivationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator23 = new System.Windows.Forms.ToolStripSeparator();
			this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.mainToolStrip = new System.Windows.Forms.ToolStrip();
			this.newToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.saveToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.saveLocalDropdownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveDeviceDropdownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toTheDeviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
			this.buildRNToolStripButton = new HighlightedToolStripButton();
			this.registerParticipantToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.connectToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
			this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.exitToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
			this.sysStatToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
			this.maintenanceModeEnabledToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.zoneStatusToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator24 = new System.Windows.Forms.ToolStripSeparator();
			this.resetCentralToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.componentContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextCapacityEnergySourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextSignalStrengthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextValuesFSC0ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparatorContextAnalyzer = new System.Windows.Forms.ToolStripSeparator();
			this.contextAnalyzerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextRepeaterSignalMeasurementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextSendParticipantDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparatorContextCall = new System.Windows.Forms.ToolStripSeparator();
			this.contextCallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optischToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.acusticToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.testAlarmToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.abschaltungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.einToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ausToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextConfigIOMMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.inputModuleScanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparatorContextEnabled = new System.Windows.Forms.ToolStripSeparator();
			this.contextBuzzerConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.enableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextParticipantEnabledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparatorContextResetBattery = new System.Windows.Forms.ToolStripSeparator();
			this.contextResetBatteryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.restartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparatorContextRemove = new System.Windows.Forms.ToolStripSeparator();
			this.contextChangeStateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextRemoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextReplaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.centralContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextCentralResetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.columnHeaderMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.fixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportAscsvToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolstripInfoPopup = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.batterySymbolColumn1 = new BatterySymbolColumn();
			this.batterySymbolColumn2 = new BatterySymbolColumn();
			this.signalSymbolColumn1 = new SignalSymbolColumn();
			this.signalSymbolColumn2 = new SignalSymbolColumn();
			this.batterySymbolColumn3 = new BatterySymbolColumn();
			this.batterySymbolColumn4 = new BatterySymbolColumn();
			this.signalSymbolColumn3 = new SignalSymbolColumn();
			this.signalSymbolColumn4 = new SignalSymbolColumn();
			this.batterySymbolColumn5 = new BatterySymbolColumn();
			this.batterySymbolColumn6 = new BatterySymbolColumn();
			this.signalSymbolColumn5 = new SignalSymbolColumn();
			this.signalSymbolColumn6 = new SignalSymbolColumn();
			this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
			this.toolStripContainer.ContentPanel.SuspendLayout();
			this.toolStripContainer.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer.SuspendLayout();
			this.statusStrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeSplitContainer)).BeginInit();
			this.treeSplitContainer.Panel1.SuspendLayout();
			this.treeSplitContainer.Panel2.SuspendLayout();
			this.treeSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainLogoOEM)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mainLogoProduct)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.componentDataGridView)).BeginInit();
			this.mainMenuStrip.SuspendLayout();
			this.mainToolStrip.SuspendLayout();
			this.componentContextMenuStrip.SuspendLayout();
			this.centralContextMenuStrip.SuspendLayout();
			this.columnHeaderMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer
			// 
			// 
			// toolStripContainer.BottomToolStripPanel
			// 
			this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.statusStrip);
			// 
			// toolStripContainer.ContentPanel
			// 
			this.toolStripContainer.ContentPanel.Controls.Add(this.treeSplitContainer);
			resources.ApplyResources(this.toolStripContainer.ContentPanel, "toolStripContainer.ContentPanel");
			resources.ApplyResources(this.toolStripContainer, "toolStripContainer");
			this.toolStripContainer.Name = "toolStripContainer";
			// 
			// toolStripContainer.TopToolStripPanel
			// 
			this.toolStripContainer.TopToolStripPanel.Controls.Add(this.mainMenuStrip);
			this.toolStripContainer.TopToolStripPanel.Controls.Add(this.mainToolStrip);
			// 
			// statusStrip
			// 
			resources.ApplyResources(this.statusStrip, "statusStrip");
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.toolStripStatus, 
				this.toolStripIOMStackInfo, 
				this.toolStripSpring, 
				this.toolStripComponentCount
			});
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.ShowItemToolTips = true;
			// 
			// toolStripStatus
			// 
			this.toolStripStatus.Name = "toolStripStatus";
			resources.ApplyResources(this.toolStripStatus, "toolStripStatus");
			// 
			// toolStripIOMStackInfo
			// 
			this.toolStripIOMStackInfo.Name = "toolStripIOMStackInfo";
			this.toolStripIOMStackInfo.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
			resources.ApplyResources(this.toolStripIOMStackInfo, "toolStripIOMStackInfo");
			// 
			// toolStripSpring
			// 
			this.toolStripSpring.Name = "toolStripSpring";
			resources.ApplyResources(this.toolStripSpring, "toolStripSpring");
			this.toolStripSpring.Spring = true;
			// 
			// toolStripComponentCount
			// 
			this.toolStripComponentCount.BackColor = System.Drawing.Color.Tomato;
			this.toolStripComponentCount.Name = "toolStripComponentCount";
			this.toolStripComponentCount.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
			resources.ApplyResources(this.toolStripComponentCount, "toolStripComponentCount");
			// 
			// treeSplitContainer
			// 
			resources.ApplyResources(this.treeSplitContainer, "treeSplitContainer");
			this.treeSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.treeSplitContainer.Name = "treeSplitContainer";
			// 
			// treeSplitContainer.Panel1
			// 
			this.treeSplitContainer.Panel1.Controls.Add(this.mainLogoOEM);
			this.treeSplitContainer.Panel1.Controls.Add(this.mainLogoProduct);
			this.treeSplitContainer.Panel1.Controls.Add(this.componentTreeView);
			// 
			// treeSplitContainer.Panel2
			// 
			this.treeSplitContainer.Panel2.Controls.Add(this.componentDataGridView);
			// 
			// mainLogoOEM
			// 
			resources.ApplyResources(this.mainLogoOEM, "mainLogoOEM");
			this.mainLogoOEM.BackColor = System.Drawing.Color.White;
			this.mainLogoOEM.Name = "mainLogoOEM";
			this.mainLogoOEM.TabStop = false;
			// 
			// mainLogoProduct
			// 
			resources.ApplyResources(this.mainLogoProduct, "mainLogoProduct");
			this.mainLogoProduct.BackColor = System.Drawing.Color.White;
			this.mainLogoProduct.Name = "mainLogoProduct";
			this.mainLogoProduct.TabStop = false;
			// 
			// componentTreeView
			// 
			resources.ApplyResources(this.componentTreeView, "componentTreeView");
			this.componentTreeView.BackColorMember = null;
			this.componentTreeView.DisplayMember = "FullName";
			this.componentTreeView.ForeColorMember = "ForeColor";
			this.componentTreeView.IconMember = "Icon";
			this.componentTreeView.Name = "componentTreeView";
			this.componentTreeView.ParentMember = "DisplayParent";
			this.componentTreeView.ToolTipMember = null;
			this.componentTreeView.ValueMember = "Id";
			// 
			// componentDataGridView
			// 
			this.componentDataGridView.AllowUserToAddRows = false;
			this.componentDataGridView.AllowUserToDeleteRows = false;
			this.componentDataGridView.AllowUserToOrderColumns = true;
			this.componentDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]
			{
				this.NumCol, 
				this.NameCol, 
				this.TypeCol, 
				this.IconCol, 
				this.MainEnergyCol, 
				this.BackupEnergyCol, 
				this.CurSignalCol, 
				this.RefSignalCol, 
				this.SounderCol, 
				this.ZoneCol, 
				this.StatusCol, 
				this.CommentCol
			});
			resources.ApplyResources(this.componentDataGridView, "componentDataGridView");
			this.componentDataGridView.Name = "componentDataGridView";
			this.componentDataGridView.StandardTab = true;
			this.componentDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.componentDataGridView_CellPainting);
			this.componentDataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.componentDataGridView_ColumnHeaderMouseClick);
			this.componentDataGridView.Sorted += new System.EventHandler(this.componentDataGridView_Sorted);
			this.componentDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ComponentDataGridViewMouseDown);
			// 
			// NumCol
			// 
			this.NumCol.DataPropertyName = "SortableDisplayId";
			this.NumCol.Frozen = true;
			resources.ApplyResources(this.NumCol, "NumCol");
			this.NumCol.Name = "NumCol";
			this.NumCol.ReadOnly = true;
			// 
			// NameCol
			// 
			this.NameCol.DataPropertyName = "Name";
			resources.ApplyResources(this.NameCol, "NameCol");
			this.NameCol.Name = "NameCol";
			// 
			// TypeCol
			// 
			this.TypeCol.DataPropertyName = "TypeName";
			resources.ApplyResources(this.TypeCol, "TypeCol");
			this.TypeCol.Name = "TypeCol";
			this.TypeCol.ReadOnly = true;
			// 
			// IconCol
			// 
			this.IconCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.IconCol.DataPropertyName = "SmallIcon";
			resources.ApplyResources(this.IconCol, "IconCol");
			this.IconCol.Name = "IconCol";
			this.IconCol.ReadOnly = true;
			this.IconCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// MainEnergyCol
			// 
			this.MainEnergyCol.DataPropertyName = "MainEnergyPercent";
			resources.ApplyResources(this.MainEnergyCol, "MainEnergyCol");
			this.MainEnergyCol.Name = "MainEnergyCol";
			this.MainEnergyCol.ReadOnly = true;
			this.MainEnergyCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.MainEnergyCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// BackupEnergyCol
			// 
			this.BackupEnergyCol.DataPropertyName = "BackupEnergyPercent";
			resources.ApplyResources(this.BackupEnergyCol, "BackupEnergyCol");
			this.BackupEnergyCol.Name = "BackupEnergyCol";
			this.BackupEnergyCol.ReadOnly = true;
			this.BackupEnergyCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.BackupEnergyCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// CurSignalCol
			// 
			this.CurSignalCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.CurSignalCol.DataPropertyName = "CurrentSignalNoisePair";
			resources.ApplyResources(this.CurSignalCol, "CurSignalCol");
			this.CurSignalCol.Name = "CurSignalCol";
			this.CurSignalCol.ReadOnly = true;
			this.CurSignalCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.CurSignalCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// RefSignalCol
			// 
			this.RefSignalCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.RefSignalCol.DataPropertyName = "ReferenceSignalNoisePair";
			resources.ApplyResources(this.RefSignalCol, "RefSignalCol");
			this.RefSignalCol.Name = "RefSignalCol";
			this.RefSignalCol.ReadOnly = true;
			this.RefSignalCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.RefSignalCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// SounderCol
			// 
			this.SounderCol.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.SounderCol.DataPropertyName = "AlarmIndicationStatus";
			dataGridViewCellStyle1.NullValue = null;
			this.SounderCol.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.SounderCol, "SounderCol");
			this.SounderCol.Name = "SounderCol";
			this.SounderCol.ReadOnly = true;
			this.SounderCol.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.SounderCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// ZoneCol
			// 
			this.ZoneCol.DataPropertyName = "Zone";
			resources.ApplyResources(this.ZoneCol, "ZoneCol");
			this.ZoneCol.Name = "ZoneCol";
			this.ZoneCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// StatusCol
			// 
			this.StatusCol.DataPropertyName = "StatusString";
			resources.ApplyResources(this.StatusCol, "StatusCol");
			this.StatusCol.Name = "StatusCol";
			this.StatusCol.ReadOnly = true;
			// 
			// CommentCol
			// 
			this.CommentCol.DataPropertyName = "Comment";
			resources.ApplyResources(this.CommentCol, "CommentCol");
			this.CommentCol.Name = "CommentCol";
			// 
			// mainMenuStrip
			// 
			this.mainMenuStrip.AllowItemReorder = true;
			resources.ApplyResources(this.mainMenuStrip, "mainMenuStrip");
			this.mainMenuStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
			this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.fileToolStripMenuItem, 
				this.configurationToolStripMenuItem, 
				this.radioNetworkToolStripMenuItem, 
				this.serviceToolStripMenuItem, 
				this.connectionToolStripMenuItem, 
				this.helpToolStripMenuItem
			});
			this.mainMenuStrip.Name = "mainMenuStrip";
			this.mainMenuStrip.MenuActivate += new System.EventHandler(this.mainMenuStrip_MenuActivate);
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.newToolStripMenuItem,
				this.openToolStripMenuItem,
				this.lastOpenedToolStripMenuItem,
				this.toolStripSeparator2,
				this.saveToolStripMenuItem,
				this.saveAsToolStripMenuItem,
				this.toolStripSeparator3,
				this.printToolStripMenuItem,
				this.toolStripSeparator4,
				this.projectDataToolStripMenuItem,
				this.operationJournalToolStripMenuItem,
				this.toolStripSeparator5,
				this.exitToolStripMenuItem
			});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			this.fileToolStripMenuItem.DropDownOpened += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpened);
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
			this.newToolStripMenuItem.Click += new System.EventHandler(this.NewToolStripMenuItemClick);
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// lastOpenedToolStripMenuItem
			// 
			this.lastOpenedToolStripMenuItem.Name = "lastOpenedToolStripMenuItem";
			resources.ApplyResources(this.lastOpenedToolStripMenuItem, "lastOpenedToolStripMenuItem");
			this.lastOpenedToolStripMenuItem.DropDownOpening += new System.EventHandler(this.lastOpenedToolStripMenuItem_DropDownOpening);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.saveLocalToolStripMenuItem,
				this.saveDeviceToolStripMenuItem,
				this.toTheDeviceDropdownToolStripMenuItem
			});
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
			// 
			// saveLocalToolStripMenuItem
			// 
			this.saveLocalToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.saveLocalToolStripMenuItem.Name = "saveLocalToolStripMenuItem";
			resources.ApplyResources(this.saveLocalToolStripMenuItem, "saveLocalToolStripMenuItem");
			this.saveLocalToolStripMenuItem.Click += new System.EventHandler(this.saveLocalToolStripMenuItem_Click);
			// 
			// saveDeviceToolStripMenuItem
			// 
			this.saveDeviceToolStripMenuItem.Name = "saveDeviceToolStripMenuItem";
			resources.ApplyResources(this.saveDeviceToolStripMenuItem, "saveDeviceToolStripMenuItem");
			this.saveDeviceToolStripMenuItem.Click += new System.EventHandler(this.saveDeviceToolStripMenuItem_Click);
			// 
			// toTheDeviceDropdownToolStripMenuItem
			// 
			this.toTheDeviceDropdownToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.toTheDeviceDropdownToolStripMenuItem.Name = "toTheDeviceDropdownToolStripMenuItem";
			resources.ApplyResources(this.toTheDeviceDropdownToolStripMenuItem, "toTheDeviceDropdownToolStripMenuItem");
			this.toTheDeviceDropdownToolStripMenuItem.Click += new System.EventHandler(this.toTheDeviceToolStripMenuItem_Click);
			// 
			// saveAsToolStripMenuItem
			// 
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			resources.ApplyResources(this.saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
			this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.SaveAsToolStripMenuItemClick);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// printToolStripMenuItem
			// 
			this.printToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.overviewToolStripMenuItem,
				this.topologyToolStripMenuItem,
				this.projectDataPrintToolStripMenuItem,
				this.configurationPrintToolStripMenuItem,
				this.completeToolStripMenuItem,
				this.exportTopologyAsImageToolStripMenuItem,
				this.listOfParticipantsWithStatusToolStripMenuItem
			});
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
			// 
			// overviewToolStripMenuItem
			// 
			this.overviewToolStripMenuItem.Name = "overviewToolStripMenuItem";
			resources.ApplyResources(this.overviewToolStripMenuItem, "overviewToolStripMenuItem");
			this.overviewToolStripMenuItem.Click += new System.EventHandler(this.overviewToolStripMenuItem_Click);
			// 
			// topologyToolStripMenuItem
			// 
			this.topologyToolStripMenuItem.Name = "topologyToolStripMenuItem";
			resources.ApplyResources(this.topologyToolStripMenuItem, "topologyToolStripMenuItem");
			this.topologyToolStripMenuItem.Click += new System.EventHandler(this.topologyToolStripMenuItem_Click);
			// 
			// projectDataPrintToolStripMenuItem
			// 
			this.projectDataPrintToolStripMenuItem.Name = "projectDataPrintToolStripMenuItem";
			resources.ApplyResources(this.projectDataPrintToolStripMenuItem, "projectDataPrintToolStripMenuItem");
			this.projectDataPrintToolStripMenuItem.Click += new System.EventHandler(this.projectDataToolStripMenuItem1_Click);
			// 
			// configurationPrintToolStripMenuItem
			// 
			this.configurationPrintToolStripMenuItem.Name = "configurationPrintToolStripMenuItem";
			resources.ApplyResources(this.configurationPrintToolStripMenuItem, "configurationPrintToolStripMenuItem");
			this.configurationPrintToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem1_Click);
			// 
			// completeToolStripMenuItem
			// 
			this.completeToolStripMenuItem.Name = "completeToolStripMenuItem";
			resources.ApplyResources(this.completeToolStripMenuItem, "completeToolStripMenuItem");
			this.completeToolStripMenuItem.Click += new System.EventHandler(this.completeToolStripMenuItem_Click);
			// 
			// exportTopologyAsImageToolStripMenuItem
			// 
			this.exportTopologyAsImageToolStripMenuItem.Name = "exportTopologyAsImageToolStripMenuItem";
			resources.ApplyResources(this.exportTopologyAsImageToolStripMenuItem, "exportTopologyAsImageToolStripMenuItem");
			this.exportTopologyAsImageToolStripMenuItem.Click += new System.EventHandler(this.exportTopologyAsImageToolStripMenuItem_Click);
			// 
			// listOfParticipantsWithStatusToolStripMenuItem
			// 
			this.listOfParticipantsWithStatusToolStripMenuItem.Name = "listOfParticipantsWithStatusToolStripMenuItem";
			resources.ApplyResources(this.listOfParticipantsWithStatusToolStripMenuItem, "listOfParticipantsWithStatusToolStripMenuItem");
			this.listOfParticipantsWithStatusToolStripMenuItem.Click += new System.EventHandler(this.listOfParticipantsWithStatusToolStripMenuItem_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// projectDataToolStripMenuItem
			// 
			this.projectDataToolStripMenuItem.Name = "projectDataToolStripMenuItem";
			resources.ApplyResources(this.projectDataToolStripMenuItem, "projectDataToolStripMenuItem");
			this.projectDataToolStripMenuItem.Click += new System.EventHandler(this.ProjectDataToolStripMenuItemClick);
			// 
			// operationJournalToolStripMenuItem
			// 
			resources.ApplyResources(this.operationJournalToolStripMenuItem, "operationJournalToolStripMenuItem");
			this.operationJournalToolStripMenuItem.Name = "operationJournalToolStripMenuItem";
			this.operationJournalToolStripMenuItem.Click += new System.EventHandler(this.operationJournalToolStripMenuItem_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
			// 
			// configurationToolStripMenuItem
			// 
			this.configurationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.registerParticipantToolStripMenuItem,
				this.toolStripSeparator6,
				this.systemTimeToolStripMenuItem,
				this.toolStripSeparator7,
				this.alarmGroupsToolStripMenuItem,
				this.detectorSoundersToolStripMenuItem,
				this.sRDConfigurationToolStripMenuItem,
				this.toolStripSeparator8,
				this.generalResetToolStripMenuItem,
				this.toolStripSeparator9,
				this.programToolStripMenuItem,
				this.toolStripSeparator19,
				this.parametersToolStripMenuItem
			});
			this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
			resources.ApplyResources(this.configurationToolStripMenuItem, "configurationToolStripMenuItem");
			this.configurationToolStripMenuItem.DropDownOpened += new System.EventHandler(this.configurationToolStripMenuItem_DropDownOpened);
			// 
			// registerParticipantToolStripMenuItem
			// 
			this.registerParticipantToolStripMenuItem.Name = "registerParticipantToolStripMenuItem";
			resources.ApplyResources(this.registerParticipantToolStripMenuItem, "registerParticipantToolStripMenuItem");
			this.registerParticipantToolStripMenuItem.Click += new System.EventHandler(this.RegisterPointToolStripMenuItemClick);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			// 
			// systemTimeToolStripMenuItem
			// 
			this.systemTimeToolStripMenuItem.Name = "systemTimeToolStripMenuItem";
			resources.ApplyResources(this.systemTimeToolStripMenuItem, "systemTimeToolStripMenuItem");
			this.systemTimeToolStripMenuItem.Click += new System.EventHandler(this.SystemTimeToolStripMenuItemClick);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
			// 
			// alarmGroupsToolStripMenuItem
			// 
			this.alarmGroupsToolStripMenuItem.Name = "alarmGroupsToolStripMenuItem";
			resources.ApplyResources(this.alarmGroupsToolStripMenuItem, "alarmGroupsToolStripMenuItem");
			this.alarmGroupsToolStripMenuItem.Click += new System.EventHandler(this.AlarmGroupsToolStripMenuItemClick);
			// 
			// detectorSoundersToolStripMenuItem
			// 
			this.detectorSoundersToolStripMenuItem.Name = "detectorSoundersToolStripMenuItem";
			resources.ApplyResources(this.detectorSoundersToolStripMenuItem, "detectorSoundersToolStripMenuItem");
			this.detectorSoundersToolStripMenuItem.Click += new System.EventHandler(this.SigDevToolStripMenuItemClick);
			// 
			// sRDConfigurationToolStripMenuItem
			// 
			this.sRDConfigurationToolStripMenuItem.Name = "sRDConfigurationToolStripMenuItem";
			resources.ApplyResources(this.sRDConfigurationToolStripMenuItem, "sRDConfigurationToolStripMenuItem");
			this.sRDConfigurationToolStripMenuItem.Click += new System.EventHandler(this.sRDConfigurationToolStripMenuItem_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
			// 
			// generalResetToolStripMenuItem
			// 
			this.generalResetToolStripMenuItem.Name = "generalResetToolStripMenuItem";
			resources.ApplyResources(this.generalResetToolStripMenuItem, "generalResetToolStripMenuItem");
			this.generalResetToolStripMenuItem.Click += new System.EventHandler(this.GeneralResetToolStripMenuItemClick);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
			// 
			// programToolStripMenuItem
			// 
			this.programToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.programToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.automaticallyOpenLastUsedFileToolStripMenuItem
			});
			this.programToolStripMenuItem.Name = "programToolStripMenuItem";
			resources.ApplyResources(this.programToolStripMenuItem, "programToolStripMenuItem");
			// 
			// automaticallyOpenLastUsedFileToolStripMenuItem
			// 
			this.automaticallyOpenLastUsedFileToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.automaticallyOpenLastUsedFileToolStripMenuItem.CheckOnClick = true;
			this.automaticallyOpenLastUsedFileToolStripMenuItem.Name = "automaticallyOpenLastUsedFileToolStripMenuItem";
			resources.ApplyResources(this.automaticallyOpenLastUsedFileToolStripMenuItem, "automaticallyOpenLastUsedFileToolStripMenuItem");
			this.automaticallyOpenLastUsedFileToolStripMenuItem.Click += new System.EventHandler(this.automaticallyOpenLastUsedFileToolStripMenuItem_Click);
			// 
			// toolStripSeparator19
			// 
			this.toolStripSeparator19.Name = "toolStripSeparator19";
			resources.ApplyResources(this.toolStripSeparator19, "toolStripSeparator19");
			// 
			// parametersToolStripMenuItem
			// 
			this.parametersToolStripMenuItem.Name = "parametersToolStripMenuItem";
			resources.ApplyResources(this.parametersToolStripMenuItem, "parametersToolStripMenuItem");
			this.parametersToolStripMenuItem.Click += new System.EventHandler(this.ParametersToolStripMenuItemClick);
			// 
			// radioNetworkToolStripMenuItem
			// 
			this.radioNetworkToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.fullStartingOperationToolStripMenuItem,
				this.repeaterStartingOperationToolStripMenuItem,
				this.toolStripSeparator27,
				this.startExistingToolStripMenuItem,
				this.startRepeatersBuildComponentsToolStripMenuItem,
				this.toolStripSeparator29,
				this.stopMonitoringToolStripMenuItem,
				this.startMonitoringToolStripMenuItem,
				this.toolStripSeparator30,
				this.stopRadioTrafficToolStripMenuItem,
				this.resumeRadioTrafficToolStripMenuItem
			});
			this.radioNetworkToolStripMenuItem.Name = "radioNetworkToolStripMenuItem";
			resources.ApplyResources(this.radioNetworkToolStripMenuItem, "radioNetworkToolStripMenuItem");
			this.radioNetworkToolStripMenuItem.DropDownOpened += new System.EventHandler(this.radioNetworkToolStripMenuItem_DropDownOpened);
			// 
			// fullStartingOperationToolStripMenuItem
			// 
			this.fullStartingOperationToolStripMenuItem.Name = "fullStartingOperationToolStripMenuItem";
			resources.ApplyResources(this.fullStartingOperationToolStripMenuItem, "fullStartingOperationToolStripMenuItem");
			this.fullStartingOperationToolStripMenuItem.Click += new System.EventHandler(this.fullStartingOperationToolStripMenuItem_Click);
			// 
			// repeaterStartingOperationToolStripMenuItem
			// 
			this.repeaterStartingOperationToolStripMenuItem.Name = "repeaterStartingOperationToolStripMenuItem";
			resources.ApplyResources(this.repeaterStartingOperationToolStripMenuItem, "repeaterStartingOperationToolStripMenuItem");
			this.repeaterStartingOperationToolStripMenuItem.Click += new System.EventHandler(this.repeaterStartingOperationToolStripMenuItem_Click);
			// 
			// toolStripSeparator27
			// 
			this.toolStripSeparator27.Name = "toolStripSeparator27";
			resources.ApplyResources(this.toolStripSeparator27, "toolStripSeparator27");
			// 
			// startExistingToolStripMenuItem
			// 
			this.startExistingToolStripMenuItem.Name = "startExistingToolStripMenuItem";
			resources.ApplyResources(this.startExistingToolStripMenuItem, "startExistingToolStripMenuItem");
			this.startExistingToolStripMenuItem.Click += new System.EventHandler(this.startExistingToolStripMenuItem_Click);
			// 
			// startRepeatersBuildComponentsToolStripMenuItem
			// 
			this.startRepeatersBuildComponentsToolStripMenuItem.Name = "startRepeatersBuildComponentsToolStripMenuItem";
			resources.ApplyResources(this.startRepeatersBuildComponentsToolStripMenuItem, "startRepeatersBuildComponentsToolStripMenuItem");
			this.startRepeatersBuildComponentsToolStripMenuItem.Click += new System.EventHandler(this.startRepeatersBuildComponentsToolStripMenuItem_Click);
			// 
			// toolStripSeparator29
			// 
			this.toolStripSeparator29.Name = "toolStripSeparator29";
			resources.ApplyResources(this.toolStripSeparator29, "toolStripSeparator29");
			// 
			// stopMonitoringToolStripMenuItem
			// 
			this.stopMonitoringToolStripMenuItem.Name = "stopMonitoringToolStripMenuItem";
			resources.ApplyResources(this.stopMonitoringToolStripMenuItem, "stopMonitoringToolStripMenuItem");
			this.stopMonitoringToolStripMenuItem.Click += new System.EventHandler(this.stopMonitoringToolStripMenuItem_Click);
			// 
			// startMonitoringToolStripMenuItem
			// 
			this.startMonitoringToolStripMenuItem.Name = "startMonitoringToolStripMenuItem";
			resources.ApplyResources(this.startMonitoringToolStripMenuItem, "startMonitoringToolStripMenuItem");
			this.startMonitoringToolStripMenuItem.Click += new System.EventHandler(this.startMonitoringToolStripMenuItem_Click);
			// 
			// toolStripSeparator30
			// 
			this.toolStripSeparator30.Name = "toolStripSeparator30";
			resources.ApplyResources(this.toolStripSeparator30, "toolStripSeparator30");
			// 
			// stopRadioTrafficToolStripMenuItem
			// 
			this.stopRadioTrafficToolStripMenuItem.Name = "stopRadioTrafficToolStripMenuItem";
			resources.ApplyResources(this.stopRadioTrafficToolStripMenuItem, "stopRadioTrafficToolStripMenuItem");
			this.stopRadioTrafficToolStripMenuItem.Click += new System.EventHandler(this.stopRadioTrafficToolStripMenuItem_Click);
			// 
			// resumeRadioTrafficToolStripMenuItem
			// 
			this.resumeRadioTrafficToolStripMenuItem.Name = "resumeRadioTrafficToolStripMenuItem";
			resources.ApplyResources(this.resumeRadioTrafficToolStripMenuItem, "resumeRadioTrafficToolStripMenuItem");
			this.resumeRadioTrafficToolStripMenuItem.Click += new System.EventHandler(this.resumeRadioTrafficToolStripMenuItem_Click);
			// 
			// serviceToolStripMenuItem
			// 
			this.serviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.serviceMaintenanceModeEnabledToolStripMenuItem,
				this.serviceBroadcastCheckToolStripMenuItem,
				this.toolStripSeparator20,
				this.getCapacityEnergySourceToolStripMenuItem,
				this.getSignalStrengthToolStripMenuItem,
				this.getSRDValuesToolStripMenuItem,
				this.getFirmwareVersionsToolStripMenuItem,
				this.maintenancePeriodToolStripMenuItem,
				this.maintenanceJournalToolStripMenuItem,
				this.systemStabilityToolStripMenuItem,
				this.eventLogToolStripMenuItem,
				this.channelGroupScanToolStripMenuItem,
				this.signalStrengthTableToolStripMenuItem,
				this.signalHistoryToolStripMenuItem,
				this.tsmiAdminService
			});
			this.serviceToolStripMenuItem.Name = "serviceToolStripMenuItem";
			resources.ApplyResources(this.serviceToolStripMenuItem, "serviceToolStripMenuItem");
			this.serviceToolStripMenuItem.DropDownOpened += new System.EventHandler(this.serviceToolStripMenuItem_DropDownOpened);
			// 
			// serviceMaintenanceModeEnabledToolStripMenuItem
			// 
			this.serviceMaintenanceModeEnabledToolStripMenuItem.Name = "serviceMaintenanceModeEnabledToolStripMenuItem";
			resources.ApplyResources(this.serviceMaintenanceModeEnabledToolStripMenuItem, "serviceMaintenanceModeEnabledToolStripMenuItem");
			this.serviceMaintenanceModeEnabledToolStripMenuItem.Click += new System.EventHandler(this.ServiceMaintenanceModeEnabledToolStripMenuItem_Click);
			// 
			// serviceBroadcastCheckToolStripMenuItem
			// 
			this.serviceBroadcastCheckToolStripMenuItem.Name = "serviceBroadcastCheckToolStripMenuItem";
			resources.ApplyResources(this.serviceBroadcastCheckToolStripMenuItem, "serviceBroadcastCheckToolStripMenuItem");
			this.serviceBroadcastCheckToolStripMenuItem.Click += new System.EventHandler(this.serviceBroadcastCheckToolStripMenuItem_Click);
			// 
			// toolStripSeparator20
			// 
			this.toolStripSeparator20.Name = "toolStripSeparator20";
			resources.ApplyResources(this.toolStripSeparator20, "toolStripSeparator20");
			// 
			// getCapacityEnergySourceToolStripMenuItem
			// 
			this.getCapacityEnergySourceToolStripMenuItem.Name = "getCapacityEnergySourceToolStripMenuItem";
			resources.ApplyResources(this.getCapacityEnergySourceToolStripMenuItem, "getCapacityEnergySourceToolStripMenuItem");
			this.getCapacityEnergySourceToolStripMenuItem.Click += new System.EventHandler(this.getCapacityEnergySourceToolStripMenuItem_Click);
			// 
			// getSignalStrengthToolStripMenuItem
			// 
			this.getSignalStrengthToolStripMenuItem.Name = "getSignalStrengthToolStripMenuItem";
			resources.ApplyResources(this.getSignalStrengthToolStripMenuItem, "getSignalStrengthToolStripMenuItem");
			this.getSignalStrengthToolStripMenuItem.Click += new System.EventHandler(this.getSignalStrengthToolStripMenuItem_Click);
			// 
			// getSRDValuesToolStripMenuItem
			// 
			this.getSRDValuesToolStripMenuItem.Name = "getSRDValuesToolStripMenuItem";
			resources.ApplyResources(this.getSRDValuesToolStripMenuItem, "getSRDValuesToolStripMenuItem");
			this.getSRDValuesToolStripMenuItem.Click += new System.EventHandler(this.getSRDValuesToolStripMenuItem_Click);
			// 
			// getFirmwareVersionsToolStripMenuItem
			// 
			this.getFirmwareVersionsToolStripMenuItem.Name = "getFirmwareVersionsToolStripMenuItem";
			resources.ApplyResources(this.getFirmwareVersionsToolStripMenuItem, "getFirmwareVersionsToolStripMenuItem");
			this.getFirmwareVersionsToolStripMenuItem.Click += new System.EventHandler(this.getFirmwareVersionsToolStripMenuItem_Click);
			// 
			// maintenancePeriodToolStripMenuItem
			// 
			this.maintenancePeriodToolStripMenuItem.Name = "maintenancePeriodToolStripMenuItem";
			resources.ApplyResources(this.maintenancePeriodToolStripMenuItem, "maintenancePeriodToolStripMenuItem");
			this.maintenancePeriodToolStripMenuItem.Click += new System.EventHandler(this.MaintenanceIntervalToolStripMenuItemClick);
			// 
			// maintenanceJournalToolStripMenuItem
			// 
			this.maintenanceJournalToolStripMenuItem.Name = "maintenanceJournalToolStripMenuItem";
			resources.ApplyResources(this.maintenanceJournalToolStripMenuItem, "maintenanceJournalToolStripMenuItem");
			this.maintenanceJournalToolStripMenuItem.Click += new System.EventHandler(this.maintenanceJournalToolStripMenuItem_Click);
			// 
			// systemStabilityToolStripMenuItem
			// 
			this.systemStabilityToolStripMenuItem.Name = "systemStabilityToolStripMenuItem";
			resources.ApplyResources(this.systemStabilityToolStripMenuItem, "systemStabilityToolStripMenuItem");
			this.systemStabilityToolStripMenuItem.Click += new System.EventHandler(this.SystemStabilityToolStripMenuItemClick);
			// 
			// eventLogToolStripMenuItem
			// 
			this.eventLogToolStripMenuItem.Name = "eventLogToolStripMenuItem";
			resources.ApplyResources(this.eventLogToolStripMenuItem, "eventLogToolStripMenuItem");
			this.eventLogToolStripMenuItem.Click += new System.EventHandler(this.EventLogToolStripMenuItemClick);
			// 
			// channelGroupScanToolStripMenuItem
			// 
			this.channelGroupScanToolStripMenuItem.Name = "channelGroupScanToolStripMenuItem";
			resources.ApplyResources(this.channelGroupScanToolStripMenuItem, "channelGroupScanToolStripMenuItem");
			this.channelGroupScanToolStripMenuItem.Click += new System.EventHandler(this.channelGroupScanToolStripMenuItem_Click);
			// 
			// signalStrengthTableToolStripMenuItem
			// 
			this.signalStrengthTableToolStripMenuItem.Name = "signalStrengthTableToolStripMenuItem";
			resources.ApplyResources(this.signalStrengthTableToolStripMenuItem, "signalStrengthTableToolStripMenuItem");
			this.signalStrengthTableToolStripMenuItem.Click += new System.EventHandler(this.signalStrengthTableToolStripMenuItem_Click);
			// 
			// signalHistoryToolStripMenuItem
			// 
			this.signalHistoryToolStripMenuItem.Name = "signalHistoryToolStripMenuItem";
			resources.ApplyResources(this.signalHistoryToolStripMenuItem, "signalHistoryToolStripMenuItem");
			this.signalHistoryToolStripMenuItem.Click += new System.EventHandler(this.signalHistoryToolStripMenuItem_Click);
			// 
			// tsmiAdminService
			// 
			this.tsmiAdminService.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.getValuesTLNToolStripMenuItem,
				this.resetBatteriesToolStripMenuItem,
				this.getRepeaterSNToolStripMenuItem,
				this.sounderBCAcousticToolStripMenuItem,
				this.tsmiFormatSDCard
			});
			this.tsmiAdminService.Name = "tsmiAdminService";
			resources.ApplyResources(this.tsmiAdminService, "tsmiAdminService");
			// 
			// getValuesTLNToolStripMenuItem
			// 
			this.getValuesTLNToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.getValuesTLNToolStripMenuItem.Name = "getValuesTLNToolStripMenuItem";
			resources.ApplyResources(this.getValuesTLNToolStripMenuItem, "getValuesTLNToolStripMenuItem");
			this.getValuesTLNToolStripMenuItem.Click += new System.EventHandler(this.getValuesTLNToolStripMenuItem_Click);
			// 
			// resetBatteriesToolStripMenuItem
			// 
			this.resetBatteriesToolStripMenuItem.Name = "resetBatteriesToolStripMenuItem";
			resources.ApplyResources(this.resetBatteriesToolStripMenuItem, "resetBatteriesToolStripMenuItem");
			this.resetBatteriesToolStripMenuItem.Click += new System.EventHandler(this.resetBatteriesToolStripMenuItem_Click);
			// 
			// getRepeaterSNToolStripMenuItem
			// 
			this.getRepeaterSNToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.getRepeaterSNToolStripMenuItem.Name = "getRepeaterSNToolStripMenuItem";
			resources.ApplyResources(this.getRepeaterSNToolStripMenuItem, "getRepeaterSNToolStripMenuItem");
			this.getRepeaterSNToolStripMenuItem.Click += new System.EventHandler(this.getRepeaterSNToolStripMenuItem_Click);
			// 
			// sounderBCAcousticToolStripMenuItem
			// 
			this.sounderBCAcousticToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.sounderBCAcousticToolStripMenuItem.Name = "sounderBCAcousticToolStripMenuItem";
			resources.ApplyResources(this.sounderBCAcousticToolStripMenuItem, "sounderBCAcousticToolStripMenuItem");
			this.sounderBCAcousticToolStripMenuItem.Click += new System.EventHandler(this.sounderBCAcousticToolStripMenuItem_Click);
			// 
			// tsmiFormatSDCard
			// 
			this.tsmiFormatSDCard.Name = "tsmiFormatSDCard";
			resources.ApplyResources(this.tsmiFormatSDCard, "tsmiFormatSDCard");
			this.tsmiFormatSDCard.Click += new System.EventHandler(this.formatSDCardToolStripMenuItem_Click);
			// 
			// connectionToolStripMenuItem
			// 
			this.connectionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.connectToolStripMenuItem,
				this.disconnectToolStripMenuItem,
				this.toolStripSeparator11,
				this.setupToolStripMenuItem
			});
			this.connectionToolStripMenuItem.Name = "connectionToolStripMenuItem";
			resources.ApplyResources(this.connectionToolStripMenuItem, "connectionToolStripMenuItem");
			// 
			// connectToolStripMenuItem
			// 
			this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
			resources.ApplyResources(this.connectToolStripMenuItem, "connectToolStripMenuItem");
			this.connectToolStripMenuItem.Click += new System.EventHandler(this.ConnectToolStripMenuItemClick);
			// 
			// disconnectToolStripMenuItem
			// 
			resources.ApplyResources(this.disconnectToolStripMenuItem, "disconnectToolStripMenuItem");
			this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
			this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.DisconnectToolStripMenuItemClick);
			// 
			// toolStripSeparator11
			// 
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
			// 
			// setupToolStripMenuItem
			// 
			this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
			resources.ApplyResources(this.setupToolStripMenuItem, "setupToolStripMenuItem");
			this.setupToolStripMenuItem.Click += new System.EventHandler(this.SetupToolStripMenuItemClick);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.onlineUpdateToolStripMenuItem,
				this.quickSupportToolStripMenuItem,
				this.sendReportToolStripMenuItem,
				this.tsmiSeparatorHelpTools,
				this.uSBDriverSetupToolStripMenuItem,
				this.toolStripSeparator12,
				this.infoToolStripMenuItem,
				this.productActivationToolStripMenuItem,
				this.toolStripSeparator23,
				this.helpToolStripMenuItem1
			});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
			this.helpToolStripMenuItem.DropDownOpened += new System.EventHandler(this.helpToolStripMenuItem_DropDownOpened);
			// 
			// onlineUpdateToolStripMenuItem
			// 
			this.onlineUpdateToolStripMenuItem.Name = "onlineUpdateToolStripMenuItem";
			resources.ApplyResources(this.onlineUpdateToolStripMenuItem, "onlineUpdateToolStripMenuItem");
			this.onlineUpdateToolStripMenuItem.Click += new System.EventHandler(this.onlineUpdateToolStripMenuItem_Click);
			// 
			// quickSupportToolStripMenuItem
			// 
			this.quickSupportToolStripMenuItem.Name = "quickSupportToolStripMenuItem";
			resources.ApplyResources(this.quickSupportToolStripMenuItem, "quickSupportToolStripMenuItem");
			this.quickSupportToolStripMenuItem.Click += new System.EventHandler(this.quickSupportToolStripMenuItem_Click);
			// 
			// sendReportToolStripMenuItem
			// 
			this.sendReportToolStripMenuItem.Name = "sendReportToolStripMenuItem";
			resources.ApplyResources(this.sendReportToolStripMenuItem, "sendReportToolStripMenuItem");
			this.sendReportToolStripMenuItem.Click += new System.EventHandler(this.SendReportToolStripMenuItemClick);
			// 
			// tsmiSeparatorHelpTools
			// 
			this.tsmiSeparatorHelpTools.Name = "tsmiSeparatorHelpTools";
			resources.ApplyResources(this.tsmiSeparatorHelpTools, "tsmiSeparatorHelpTools");
			// 
			// uSBDriverSetupToolStripMenuItem
			// 
			this.uSBDriverSetupToolStripMenuItem.Name = "uSBDriverSetupToolStripMenuItem";
			resources.ApplyResources(this.uSBDriverSetupToolStripMenuItem, "uSBDriverSetupToolStripMenuItem");
			this.uSBDriverSetupToolStripMenuItem.Click += new System.EventHandler(this.uSBDriverSetupToolStripMenuItem_Click);
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
			// 
			// infoToolStripMenuItem
			// 
			this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
			resources.ApplyResources(this.infoToolStripMenuItem, "infoToolStripMenuItem");
			this.infoToolStripMenuItem.Click += new System.EventHandler(this.InfoToolStripMenuItemClick);
			// 
			// productActivationToolStripMenuItem
			// 
			this.productActivationToolStripMenuItem.Name = "productActivationToolStripMenuItem";
			resources.ApplyResources(this.productActivationToolStripMenuItem, "productActivationToolStripMenuItem");
			this.productActivationToolStripMenuItem.Click += new System.EventHandler(this.ProductActivationToolStripMenuItemClick);
			// 
			// toolStripSeparator23
			// 
			this.toolStripSeparator23.Name = "toolStripSeparator23";
			resources.ApplyResources(this.toolStripSeparator23, "toolStripSeparator23");
			// 
			// helpToolStripMenuItem1
			// 
			this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
			resources.ApplyResources(this.helpToolStripMenuItem1, "helpToolStripMenuItem1");
			this.helpToolStripMenuItem1.Click += new System.EventHandler(this.HelpToolStripMenuItemClick);
			// 
			// mainToolStrip
			// 
			this.mainToolStrip.AllowItemReorder = true;
			resources.ApplyResources(this.mainToolStrip, "mainToolStrip");
			this.mainToolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
			this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.newToolStripButton,
				this.openToolStripButton,
				this.saveToolStripDropDownButton,
				this.toolStripSeparator1,
				this.printToolStripButton,
				this.toolStripSeparator15,
				this.buildRNToolStripButton,
				this.registerParticipantToolStripButton,
				this.connectToolStripButton,
				this.toolStripSeparator16,
				this.helpToolStripButton,
				this.exitToolStripButton,
				this.toolStripSeparator17,
				this.sysStatToolStripButton,
				this.toolStripSeparator18,
				this.maintenanceModeEnabledToolStripButton,
				this.zoneStatusToolStripButton,
				this.toolStripSeparator24,
				this.resetCentralToolStripButton
			});
			this.mainToolStrip.Name = "mainToolStrip";
			this.mainToolStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.mainToolStrip_ItemClicked);
			// 
			// newToolStripButton
			// 
			this.newToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.New;
			resources.ApplyResources(this.newToolStripButton, "newToolStripButton");
			this.newToolStripButton.Name = "newToolStripButton";
			this.newToolStripButton.Click += new System.EventHandler(this.NewToolStripMenuItemClick);
			// 
			// openToolStripButton
			// 
			this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.openToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.FileOpen;
			resources.ApplyResources(this.openToolStripButton, "openToolStripButton");
			this.openToolStripButton.Name = "openToolStripButton";
			this.openToolStripButton.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// saveToolStripDropDownButton
			// 
			this.saveToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveToolStripDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.saveLocalDropdownToolStripMenuItem,
				this.saveDeviceDropdownToolStripMenuItem,
				this.toTheDeviceToolStripMenuItem
			});
			this.saveToolStripDropDownButton.Image = global::TELVENIA.GUI.Properties.Resources.DiskBlue;
			resources.ApplyResources(this.saveToolStripDropDownButton, "saveToolStripDropDownButton");
			this.saveToolStripDropDownButton.Name = "saveToolStripDropDownButton";
			// 
			// saveLocalDropdownToolStripMenuItem
			// 
			this.saveLocalDropdownToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.saveLocalDropdownToolStripMenuItem.Name = "saveLocalDropdownToolStripMenuItem";
			resources.ApplyResources(this.saveLocalDropdownToolStripMenuItem, "saveLocalDropdownToolStripMenuItem");
			this.saveLocalDropdownToolStripMenuItem.Click += new System.EventHandler(this.saveLocalToolStripMenuItem_Click);
			// 
			// saveDeviceDropdownToolStripMenuItem
			// 
			resources.ApplyResources(this.saveDeviceDropdownToolStripMenuItem, "saveDeviceDropdownToolStripMenuItem");
			this.saveDeviceDropdownToolStripMenuItem.Name = "saveDeviceDropdownToolStripMenuItem";
			this.saveDeviceDropdownToolStripMenuItem.Click += new System.EventHandler(this.saveDeviceToolStripMenuItem_Click);
			// 
			// toTheDeviceToolStripMenuItem
			// 
			this.toTheDeviceToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			resources.ApplyResources(this.toTheDeviceToolStripMenuItem, "toTheDeviceToolStripMenuItem");
			this.toTheDeviceToolStripMenuItem.Name = "toTheDeviceToolStripMenuItem";
			this.toTheDeviceToolStripMenuItem.Click += new System.EventHandler(this.toTheDeviceToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// printToolStripButton
			// 
			this.printToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.printToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.Print;
			resources.ApplyResources(this.printToolStripButton, "printToolStripButton");
			this.printToolStripButton.Name = "printToolStripButton";
			this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
			// 
			// toolStripSeparator15
			// 
			this.toolStripSeparator15.Name = "toolStripSeparator15";
			resources.ApplyResources(this.toolStripSeparator15, "toolStripSeparator15");
			// 
			// buildRNToolStripButton
			// 
			this.buildRNToolStripButton.BaseColor = System.Drawing.Color.Transparent;
			this.buildRNToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buildRNToolStripButton.HighlightColor = System.Drawing.SystemColors.Highlight;
			this.buildRNToolStripButton.HighlightEnabled = false;
			this.buildRNToolStripButton.HighlightInterval = 100;
			this.buildRNToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.RadioNetwork;
			resources.ApplyResources(this.buildRNToolStripButton, "buildRNToolStripButton");
			this.buildRNToolStripButton.Name = "buildRNToolStripButton";
			this.buildRNToolStripButton.Click += new System.EventHandler(this.fullStartingOperationToolStripMenuItem_Click);
			// 
			// registerParticipantToolStripButton
			// 
			this.registerParticipantToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.registerParticipantToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.Register;
			this.registerParticipantToolStripButton.Name = "registerParticipantToolStripButton";
			resources.ApplyResources(this.registerParticipantToolStripButton, "registerParticipantToolStripButton");
			this.registerParticipantToolStripButton.Click += new System.EventHandler(this.RegisterPointToolStripMenuItemClick);
			// 
			// connectToolStripButton
			// 
			this.connectToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.connectToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.Connect;
			resources.ApplyResources(this.connectToolStripButton, "connectToolStripButton");
			this.connectToolStripButton.Name = "connectToolStripButton";
			this.connectToolStripButton.Click += new System.EventHandler(this.ConnectToolStripButtonClick);
			// 
			// toolStripSeparator16
			// 
			this.toolStripSeparator16.Name = "toolStripSeparator16";
			resources.ApplyResources(this.toolStripSeparator16, "toolStripSeparator16");
			// 
			// helpToolStripButton
			// 
			this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.helpToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.Help;
			resources.ApplyResources(this.helpToolStripButton, "helpToolStripButton");
			this.helpToolStripButton.Name = "helpToolStripButton";
			this.helpToolStripButton.Click += new System.EventHandler(this.HelpToolStripMenuItemClick);
			// 
			// exitToolStripButton
			// 
			this.exitToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.exitToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.Exit;
			resources.ApplyResources(this.exitToolStripButton, "exitToolStripButton");
			this.exitToolStripButton.Name = "exitToolStripButton";
			this.exitToolStripButton.Click += new System.EventHandler(this.ExitToolStripMenuItemClick);
			// 
			// toolStripSeparator17
			// 
			this.toolStripSeparator17.Name = "toolStripSeparator17";
			resources.ApplyResources(this.toolStripSeparator17, "toolStripSeparator17");
			// 
			// sysStatToolStripButton
			// 
			this.sysStatToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.sysStatToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.LedYellow;
			resources.ApplyResources(this.sysStatToolStripButton, "sysStatToolStripButton");
			this.sysStatToolStripButton.Name = "sysStatToolStripButton";
			this.sysStatToolStripButton.Click += new System.EventHandler(this.sysStatToolStripButton_Click);
			// 
			// toolStripSeparator18
			// 
			this.toolStripSeparator18.Name = "toolStripSeparator18";
			resources.ApplyResources(this.toolStripSeparator18, "toolStripSeparator18");
			// 
			// maintenanceModeEnabledToolStripButton
			// 
			this.maintenanceModeEnabledToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.maintenanceModeEnabledToolStripButton, "maintenanceModeEnabledToolStripButton");
			this.maintenanceModeEnabledToolStripButton.Name = "maintenanceModeEnabledToolStripButton";
			this.maintenanceModeEnabledToolStripButton.Click += new System.EventHandler(this.ServiceMaintenanceModeEnabledToolStripMenuItem_Click);
			// 
			// zoneStatusToolStripButton
			// 
			this.zoneStatusToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.zoneStatusToolStripButton, "zoneStatusToolStripButton");
			this.zoneStatusToolStripButton.Name = "zoneStatusToolStripButton";
			this.zoneStatusToolStripButton.Click += new System.EventHandler(this.zoneStatusToolStripButton_Click);
			// 
			// toolStripSeparator24
			// 
			this.toolStripSeparator24.Name = "toolStripSeparator24";
			resources.ApplyResources(this.toolStripSeparator24, "toolStripSeparator24");
			// 
			// resetCentralToolStripButton
			// 
			this.resetCentralToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.resetCentralToolStripButton.Image = global::TELVENIA.GUI.Properties.Resources.IconResetCentral;
			resources.ApplyResources(this.resetCentralToolStripButton, "resetCentralToolStripButton");
			this.resetCentralToolStripButton.Name = "resetCentralToolStripButton";
			this.resetCentralToolStripButton.Click += new System.EventHandler(this.contextCentralResetToolStripMenuItem_Click);
			// 
			// componentContextMenuStrip
			// 
			this.componentContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.contextCapacityEnergySourceToolStripMenuItem,
				this.contextSignalStrengthToolStripMenuItem,
				this.contextValuesToolStripMenuItem,
				this.contextValuesFSC0ToolStripMenuItem,
				this.toolStripSeparatorContextAnalyzer,
				this.contextAnalyzerToolStripMenuItem,
				this.contextRepeaterSignalMeasurementToolStripMenuItem,
				this.contextSendParticipantDataToolStripMenuItem,
				this.toolStripSeparatorContextCall,
				this.contextCallToolStripMenuItem,
				this.contextConfigIOMMenuItem,
				this.inputModuleScanToolStripMenuItem,
				this.toolStripSeparatorContextEnabled,
				this.contextBuzzerConfigurationToolStripMenuItem,
				this.contextParticipantEnabledToolStripMenuItem,
				this.toolStripSeparatorContextResetBattery,
				this.contextResetBatteryToolStripMenuItem,
				this.restartToolStripMenuItem,
				this.toolStripSeparatorContextRemove,
				this.contextChangeStateToolStripMenuItem,
				this.contextRemoveToolStripMenuItem,
				this.contextReplaceToolStripMenuItem
			});
			this.componentContextMenuStrip.Name = "pointContextMenuStrip";
			resources.ApplyResources(this.componentContextMenuStrip, "componentContextMenuStrip");
			// 
			// contextCapacityEnergySourceToolStripMenuItem
			// 
			resources.ApplyResources(this.contextCapacityEnergySourceToolStripMenuItem, "contextCapacityEnergySourceToolStripMenuItem");
			this.contextCapacityEnergySourceToolStripMenuItem.Name = "contextCapacityEnergySourceToolStripMenuItem";
			this.contextCapacityEnergySourceToolStripMenuItem.Click += new System.EventHandler(this.contextCapacityEnergySourceToolStripMenuItem_Click);
			// 
			// contextSignalStrengthToolStripMenuItem
			// 
			resources.ApplyResources(this.contextSignalStrengthToolStripMenuItem, "contextSignalStrengthToolStripMenuItem");
			this.contextSignalStrengthToolStripMenuItem.Name = "contextSignalStrengthToolStripMenuItem";
			this.contextSignalStrengthToolStripMenuItem.Click += new System.EventHandler(this.contextSignalStrengthToolStripMenuItem1_Click);
			// 
			// contextValuesToolStripMenuItem
			// 
			resources.ApplyResources(this.contextValuesToolStripMenuItem, "contextValuesToolStripMenuItem");
			this.contextValuesToolStripMenuItem.Name = "contextValuesToolStripMenuItem";
			this.contextValuesToolStripMenuItem.Click += new System.EventHandler(this.contextStatusToolStripMenuItem_Click);
			// 
			// contextValuesFSC0ToolStripMenuItem
			// 
			resources.ApplyResources(this.contextValuesFSC0ToolStripMenuItem, "contextValuesFSC0ToolStripMenuItem");
			this.contextValuesFSC0ToolStripMenuItem.Name = "contextValuesFSC0ToolStripMenuItem";
			this.contextValuesFSC0ToolStripMenuItem.Click += new System.EventHandler(this.contextStatusToolStripMenuItem_Click);
			// 
			// toolStripSeparatorContextAnalyzer
			// 
			this.toolStripSeparatorContextAnalyzer.Name = "toolStripSeparatorContextAnalyzer";
			resources.ApplyResources(this.toolStripSeparatorContextAnalyzer, "toolStripSeparatorContextAnalyzer");
			// 
			// contextAnalyzerToolStripMenuItem
			// 
			resources.ApplyResources(this.contextAnalyzerToolStripMenuItem, "contextAnalyzerToolStripMenuItem");
			this.contextAnalyzerToolStripMenuItem.Name = "contextAnalyzerToolStripMenuItem";
			this.contextAnalyzerToolStripMenuItem.Click += new System.EventHandler(this.ContextAnalyzerToolStripMenuItemClick);
			// 
			// contextRepeaterSignalMeasurementToolStripMenuItem
			// 
			resources.ApplyResources(this.contextRepeaterSignalMeasurementToolStripMenuItem, "contextRepeaterSignalMeasurementToolStripMenuItem");
			this.contextRepeaterSignalMeasurementToolStripMenuItem.Name = "contextRepeaterSignalMeasurementToolStripMenuItem";
			this.contextRepeaterSignalMeasurementToolStripMenuItem.Click += new System.EventHandler(this.contextRepeaterSignalMeasurementToolStripMenuItem_Click);
			// 
			// contextSendParticipantDataToolStripMenuItem
			// 
			this.contextSendParticipantDataToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			resources.ApplyResources(this.contextSendParticipantDataToolStripMenuItem, "contextSendParticipantDataToolStripMenuItem");
			this.contextSendParticipantDataToolStripMenuItem.Name = "contextSendParticipantDataToolStripMenuItem";
			this.contextSendParticipantDataToolStripMenuItem.Click += new System.EventHandler(this.contextSendParticipantDataToolStripMenuItem_Click);
			// 
			// toolStripSeparatorContextCall
			// 
			resources.ApplyResources(this.toolStripSeparatorContextCall, "toolStripSeparatorContextCall");
			this.toolStripSeparatorContextCall.Name = "toolStripSeparatorContextCall";
			// 
			// contextCallToolStripMenuItem
			// 
			this.contextCallToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.optischToolStripMenuItem,
				this.acusticToolStripMenuItem,
				this.testAlarmToolStripMenuItem,
				this.abschaltungToolStripMenuItem
			});
			resources.ApplyResources(this.contextCallToolStripMenuItem, "contextCallToolStripMenuItem");
			this.contextCallToolStripMenuItem.Name = "contextCallToolStripMenuItem";
			// 
			// optischToolStripMenuItem
			// 
			this.optischToolStripMenuItem.Name = "optischToolStripMenuItem";
			resources.ApplyResources(this.optischToolStripMenuItem, "optischToolStripMenuItem");
			this.optischToolStripMenuItem.Click += new System.EventHandler(this.optischToolStripMenuItem_Click);
			// 
			// acusticToolStripMenuItem
			// 
			this.acusticToolStripMenuItem.Name = "acusticToolStripMenuItem";
			resources.ApplyResources(this.acusticToolStripMenuItem, "acusticToolStripMenuItem");
			this.acusticToolStripMenuItem.Click += new System.EventHandler(this.accusticToolStripMenuItem_Click);
			// 
			// testAlarmToolStripMenuItem
			// 
			this.testAlarmToolStripMenuItem.Name = "testAlarmToolStripMenuItem";
			resources.ApplyResources(this.testAlarmToolStripMenuItem, "testAlarmToolStripMenuItem");
			this.testAlarmToolStripMenuItem.Click += new System.EventHandler(this.testAlarmToolStripMenuItem_Click);
			// 
			// abschaltungToolStripMenuItem
			// 
			this.abschaltungToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.abschaltungToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.einToolStripMenuItem,
				this.ausToolStripMenuItem
			});
			this.abschaltungToolStripMenuItem.Name = "abschaltungToolStripMenuItem";
			resources.ApplyResources(this.abschaltungToolStripMenuItem, "abschaltungToolStripMenuItem");
			// 
			// einToolStripMenuItem
			// 
			this.einToolStripMenuItem.Name = "einToolStripMenuItem";
			resources.ApplyResources(this.einToolStripMenuItem, "einToolStripMenuItem");
			this.einToolStripMenuItem.Click += new System.EventHandler(this.einToolStripMenuItem_Click);
			// 
			// ausToolStripMenuItem
			// 
			this.ausToolStripMenuItem.Name = "ausToolStripMenuItem";
			resources.ApplyResources(this.ausToolStripMenuItem, "ausToolStripMenuItem");
			this.ausToolStripMenuItem.Click += new System.EventHandler(this.ausToolStripMenuItem_Click);
			// 
			// contextConfigIOMMenuItem
			// 
			resources.ApplyResources(this.contextConfigIOMMenuItem, "contextConfigIOMMenuItem");
			this.contextConfigIOMMenuItem.Name = "contextConfigIOMMenuItem";
			this.contextConfigIOMMenuItem.Click += new System.EventHandler(this.ContextConfigIOMMenuItemClick);
			// 
			// inputModuleScanToolStripMenuItem
			// 
			resources.ApplyResources(this.inputModuleScanToolStripMenuItem, "inputModuleScanToolStripMenuItem");
			this.inputModuleScanToolStripMenuItem.Name = "inputModuleScanToolStripMenuItem";
			this.inputModuleScanToolStripMenuItem.Click += new System.EventHandler(this.inputModuleScanToolStripMenuItem_Click);
			// 
			// toolStripSeparatorContextEnabled
			// 
			this.toolStripSeparatorContextEnabled.Name = "toolStripSeparatorContextEnabled";
			resources.ApplyResources(this.toolStripSeparatorContextEnabled, "toolStripSeparatorContextEnabled");
			// 
			// contextBuzzerConfigurationToolStripMenuItem
			// 
			this.contextBuzzerConfigurationToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.contextBuzzerConfigurationToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.enableToolStripMenuItem,
				this.disableToolStripMenuItem
			});
			resources.ApplyResources(this.contextBuzzerConfigurationToolStripMenuItem, "contextBuzzerConfigurationToolStripMenuItem");
			this.contextBuzzerConfigurationToolStripMenuItem.Name = "contextBuzzerConfigurationToolStripMenuItem";
			// 
			// enableToolStripMenuItem
			// 
			this.enableToolStripMenuItem.Name = "enableToolStripMenuItem";
			resources.ApplyResources(this.enableToolStripMenuItem, "enableToolStripMenuItem");
			this.enableToolStripMenuItem.Click += new System.EventHandler(this.enableToolStripMenuItem_Click);
			// 
			// disableToolStripMenuItem
			// 
			this.disableToolStripMenuItem.Name = "disableToolStripMenuItem";
			resources.ApplyResources(this.disableToolStripMenuItem, "disableToolStripMenuItem");
			this.disableToolStripMenuItem.Click += new System.EventHandler(this.disableToolStripMenuItem_Click);
			// 
			// contextParticipantEnabledToolStripMenuItem
			// 
			this.contextParticipantEnabledToolStripMenuItem.Checked = true;
			this.contextParticipantEnabledToolStripMenuItem.CheckOnClick = true;
			this.contextParticipantEnabledToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.contextParticipantEnabledToolStripMenuItem, "contextParticipantEnabledToolStripMenuItem");
			this.contextParticipantEnabledToolStripMenuItem.Name = "contextParticipantEnabledToolStripMenuItem";
			this.contextParticipantEnabledToolStripMenuItem.Click += new System.EventHandler(this.contextParticipantEnabledToolStripMenuItem_Click);
			// 
			// toolStripSeparatorContextResetBattery
			// 
			this.toolStripSeparatorContextResetBattery.Name = "toolStripSeparatorContextResetBattery";
			resources.ApplyResources(this.toolStripSeparatorContextResetBattery, "toolStripSeparatorContextResetBattery");
			// 
			// contextResetBatteryToolStripMenuItem
			// 
			resources.ApplyResources(this.contextResetBatteryToolStripMenuItem, "contextResetBatteryToolStripMenuItem");
			this.contextResetBatteryToolStripMenuItem.Name = "contextResetBatteryToolStripMenuItem";
			this.contextResetBatteryToolStripMenuItem.Click += new System.EventHandler(this.contextResetBatteryToolStripMenuItem_Click);
			// 
			// restartToolStripMenuItem
			// 
			resources.ApplyResources(this.restartToolStripMenuItem, "restartToolStripMenuItem");
			this.restartToolStripMenuItem.Name = "restartToolStripMenuItem";
			this.restartToolStripMenuItem.Click += new System.EventHandler(this.restartToolStripMenuItem_Click);
			// 
			// toolStripSeparatorContextRemove
			// 
			this.toolStripSeparatorContextRemove.Name = "toolStripSeparatorContextRemove";
			resources.ApplyResources(this.toolStripSeparatorContextRemove, "toolStripSeparatorContextRemove");
			// 
			// contextChangeStateToolStripMenuItem
			// 
			this.contextChangeStateToolStripMenuItem.BackColor = System.Drawing.Color.Tomato;
			this.contextChangeStateToolStripMenuItem.Name = "contextChangeStateToolStripMenuItem";
			resources.ApplyResources(this.contextChangeStateToolStripMenuItem, "contextChangeStateToolStripMenuItem");
			this.contextChangeStateToolStripMenuItem.Click += new System.EventHandler(this.ContextChangeStateToolStripMenuItemClick);
			// 
			// contextRemoveToolStripMenuItem
			// 
			resources.ApplyResources(this.contextRemoveToolStripMenuItem, "contextRemoveToolStripMenuItem");
			this.contextRemoveToolStripMenuItem.Name = "contextRemoveToolStripMenuItem";
			this.contextRemoveToolStripMenuItem.Click += new System.EventHandler(this.ContextRemoveToolStripMenuItemClick);
			// 
			// contextReplaceToolStripMenuItem
			// 
			resources.ApplyResources(this.contextReplaceToolStripMenuItem, "contextReplaceToolStripMenuItem");
			this.contextReplaceToolStripMenuItem.Name = "contextReplaceToolStripMenuItem";
			this.contextReplaceToolStripMenuItem.Click += new System.EventHandler(this.contextReplaceToolStripMenuItem_Click);
			// 
			// centralContextMenuStrip
			// 
			this.centralContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.contextCentralResetToolStripMenuItem
			});
			this.centralContextMenuStrip.Name = "centralContextMenuStrip";
			resources.ApplyResources(this.centralContextMenuStrip, "centralContextMenuStrip");
			// 
			// contextCentralResetToolStripMenuItem
			// 
			resources.ApplyResources(this.contextCentralResetToolStripMenuItem, "contextCentralResetToolStripMenuItem");
			this.contextCentralResetToolStripMenuItem.Name = "contextCentralResetToolStripMenuItem";
			this.contextCentralResetToolStripMenuItem.Click += new System.EventHandler(this.contextCentralResetToolStripMenuItem_Click);
			// 
			// columnHeaderMenuStrip
			// 
			this.columnHeaderMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.fixToolStripMenuItem,
				this.exportAscsvToolStripMenuItem
			});
			this.columnHeaderMenuStrip.Name = "centralContextMenuStrip";
			resources.ApplyResources(this.columnHeaderMenuStrip, "columnHeaderMenuStrip");
			// 
			// fixToolStripMenuItem
			// 
			this.fixToolStripMenuItem.Name = "fixToolStripMenuItem";
			resources.ApplyResources(this.fixToolStripMenuItem, "fixToolStripMenuItem");
			this.fixToolStripMenuItem.Click += new System.EventHandler(this.fixToolStripMenuItem_Click);
			// 
			// exportAscsvToolStripMenuItem
			// 
			this.exportAscsvToolStripMenuItem.Name = "exportAscsvToolStripMenuItem";
			resources.ApplyResources(this.exportAscsvToolStripMenuItem, "exportAscsvToolStripMenuItem");
			this.exportAscsvToolStripMenuItem.Click += new System.EventHandler(this.exportAscsvToolStripMenuItem_Click);
			// 
			// toolstripInfoPopup
			// 
			this.toolstripInfoPopup.Name = "linestatusPopup";
			resources.ApplyResources(this.toolstripInfoPopup, "toolstripInfoPopup");
			// 
			// batterySymbolColumn1
			// 
			this.batterySymbolColumn1.DataPropertyName = "MainEnergyPercent";
			this.batterySymbolColumn1.Name = "batterySymbolColumn1";
			this.batterySymbolColumn1.ReadOnly = true;
			this.batterySymbolColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.batterySymbolColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// batterySymbolColumn2
			// 
			this.batterySymbolColumn2.DataPropertyName = "BackupEnergyPercent";
			this.batterySymbolColumn2.Name = "batterySymbolColumn2";
			this.batterySymbolColumn2.ReadOnly = true;
			this.batterySymbolColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.batterySymbolColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// signalSymbolColumn1
			// 
			this.signalSymbolColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.signalSymbolColumn1.DataPropertyName = "CurrentSignalClass";
			this.signalSymbolColumn1.Name = "signalSymbolColumn1";
			this.signalSymbolColumn1.ReadOnly = true;
			this.signalSymbolColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.signalSymbolColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// signalSymbolColumn2
			// 
			this.signalSymbolColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
			this.signalSymbolColumn2.DataPropertyName = "ReferenceSignalClass";
			this.signalSymbolColumn2.Name = "signalSymbolColumn2";
			this.signalSymbolColumn2.ReadOnly = true;
			this.signalSymbolColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.signalSymbolColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// batterySymbolColumn3
			// 
			this.batterySymbolColumn3.DataPropertyName = "MainEnergyPercent";
			this.batterySymbolColumn3.Name = "batterySymbolColumn3";
			this.batterySymbolColumn3.ReadOnly = true;
			this.batterySymbolColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.batterySymbolColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// batterySymbolColumn4
			// 
			this.batterySymbolColumn4.DataPropertyName = "BackupEnergyPercent";
			this.batterySymbolColumn4.Name = "batterySymbolColumn4";
			this.batterySymbolColumn4.ReadOnly = true;
			this.batterySymbolColumn4.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.batterySymbolColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// signalSymbolColumn3
			// 
			this.signalSymbolColumn3.DataPropertyName = "CurrentSignalStrength";
			this.signalSymbolColumn3.Name = "signalSymbolColumn3";
			this.signalSymbolColumn3.ReadOnly = true;
			this.signalSymbolColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.signalSymbolColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// signalSymbolColumn4
			// 
			this.signalSymbolColumn4.DataPropertyName = "ReferenceSignalStrength";
			this.signalSymbolColumn4.Name = "signalSymbolColumn4";
			this.signalSymbolColumn4.ReadOnly = true;
			this.signalSymbolColumn4.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.signalSymbolColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// batterySymbolColumn5
			// 
			this.batterySymbolColumn5.DataPropertyName = "MainEnergyPercent";
			this.batterySymbolColumn5.Name = "batterySymbolColumn5";
			this.batterySymbolColumn5.ReadOnly = true;
			this.batterySymbolColumn5.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.batterySymbolColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// batterySymbolColumn6
			// 
			this.batterySymbolColumn6.DataPropertyName = "BackupEnergyPercent";
			this.batterySymbolColumn6.Name = "batterySymbolColumn6";
			this.batterySymbolColumn6.ReadOnly = true;
			this.batterySymbolColumn6.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.batterySymbolColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// signalSymbolColumn5
			// 
			this.signalSymbolColumn5.DataPropertyName = "CurrentSignalStrength";
			this.signalSymbolColumn5.Name = "signalSymbolColumn5";
			this.signalSymbolColumn5.ReadOnly = true;
			this.signalSymbolColumn5.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.signalSymbolColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// signalSymbolColumn6
			// 
			this.signalSymbolColumn6.DataPropertyName = "ReferenceSignalStrength";
			this.signalSymbolColumn6.Name = "signalSymbolColumn6";
			this.signalSymbolColumn6.ReadOnly = true;
			this.signalSymbolColumn6.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.signalSymbolColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer);
			this.MainMenuStrip = this.mainMenuStrip;
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormFormClosing);
			this.Load += new System.EventHandler(this.MainFormLoad);
			this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
			this.toolStripContainer.BottomToolStripPanel.PerformLayout();
			this.toolStripContainer.ContentPanel.ResumeLayout(false);
			this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer.TopToolStripPanel.PerformLayout();
			this.toolStripContainer.ResumeLayout(false);
			this.toolStripContainer.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.treeSplitContainer.Panel1.ResumeLayout(false);
			this.treeSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeSplitContainer)).EndInit();
			this.treeSplitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mainLogoOEM)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mainLogoProduct)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.componentDataGridView)).EndInit();
			this.mainMenuStrip.ResumeLayout(false);
			this.mainMenuStrip.PerformLayout();
			this.mainToolStrip.ResumeLayout(false);
			this.mainToolStrip.PerformLayout();
			this.componentContextMenuStrip.ResumeLayout(false);
			this.centralContextMenuStrip.ResumeLayout(false);
			this.columnHeaderMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
