/*
 * The main window's constructor shows a splash screen, builds the controls and starts an empty,
 * clean data set. It then remembers a file named on the command line, sets 57600 baud as the
 * default for serial and FTDI links, and builds the connection setup dialog from the feature list
 * and admin state. It also adds a hidden debug menu entry and a global Ctrl+Shift+F12 hotkey, both
 * opening the debug form, and reveals admin-only menu items. The splash is disposed by whichever
 * Load event fires first, the form's or the setup dialog's. Fields hold connection objects, grid
 * columns, selection and zone-icon drawing resources.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using TELVENIA.GUI.Properties;
using QuaraTro.Connection.Data;
using QuaraTro.Connection.Stream;
using QuaraTro.Connection;
using QuaraTro.Controls;
using QuaraTro.Properties;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.GUI.Forms;
using TELVENIA.GUI.States.Manager;
using QuaraTro.Product;



namespace TELVENIA.GUI.Forms {
  public partial class MainForm : Form, IInvokeHandler {

    #region Variables

    List<string> _helpFilenames = new List<string>();

    /// <summary>
    /// The filename of the file specified as the common start argument.
    /// </summary>
    string commandLineFilename;

    /// <summary>
    /// Starts null; the constructor does not create a device.
    /// </summary>
    TELVENIA.Device.Base _device = null;

    /// <summary>
    /// Set once in the constructor from the global product; its Icon is given to the connection
    /// setup dialog.
    /// </summary>
    readonly IProduct _product;
    SplashScreen _splash = null;

    // Connection stuff
    readonly SetupForm _connSetup;
    /// <summary>
    /// The connection objects in this group start null; the constructor creates none of them, only
    /// the setup dialog in _connSetup.
    /// </summary>
    ConnectionData _connData = null;
    QuaraTro.Connection.Stream.Connection _connStream = null;
    CommunicationThread _commThread = null;
    CommunicationManager _commManager = null;

    StateManagerCentral _stateManager = null;

    #region DataGridView stuff

    DataGridViewComboBoxColumn _parentCol = null;
    DataGridViewTextBoxColumn _physIdCol = null;
    ToolStripMenuItem _contextResetToolStripMenuItem = null;
    DataGridViewTextBoxColumn _softwareVersionCol = null;

    #endregion

    #region Component variables

    List<Component> _selectedComponents = null;
    CentralComponent _selectedCentral = null;

    #endregion

    #region Hack/Music/Help/Error Notes

    DebugDiskLogger _debugDiskLogger = null;

    MaintenanceDiskLogger _maintenanceDiskLogger = null;

    GlobalHotKey _debugHotkey = null;

    bool _showDemoNagDialogOnClose = false;

    bool _hasOperationJournal = false;

    #endregion

    Keys _printShortcutKeys;

    DisplayComponentList _displayComponents = null;
    bool processing_commManager_LogAckCodeReceived = false;

    bool _tryExitDone = false;
    bool _restartAfterActivation = false;

    /// <summary>
    /// Starts as Disconnected, so the first recorded state is taken against a disconnected
    /// baseline.
    /// </summary>
    OperationalStatusValue _lastState = OperationalStatusValue.Disconnected;

    /// <summary>
    /// Created with the form; the constructor subscribes to its OnUnavailableControlClick event.
    /// </summary>
    ControlAvailabilityManager _availability = new ControlAvailabilityManager();

    int mAnalyzerOpenedCount = 0;
    bool mAnalyzerSwitchedToReady = false;

    PassiveWaitForm mConnectWaitForm = null;

    DataGridViewColumn _rightClickedColumn = null;

    int ContextConfigIOMMenuItemClick_openCount = 0;

    Printer _printer;

    OperationJournalForm mOperationJournalForm = null;

    /// <summary>
    /// The pens and font in this group are created once and held for the form's lifetime instead of
    /// being made on each draw.
    /// </summary>
    readonly Pen _zoneIconPenAlarm = new Pen(AlarmColor);
    readonly Pen _zoneIconPenFault = new Pen(FaultColor);
    readonly Pen _zoneIconPenShutdown = new Pen(ShutdownColor);
    readonly Pen _zoneIconPenOther = new Pen(Color.Black);
    readonly Pen _zoneIconPenLines = new Pen(Color.DarkGray);
    readonly Font _zoneIconFont = new Font(new FontFamily("Verdana"), 7);
    /// <summary>
    /// Six 16x16 cells on a 48x32 icon, three columns (x 0, 16, 32) and two rows (y 0, 16), listed
    /// in the order (0,0), (16,0), (0,16), (16,16), (32,0), (32,16).
    /// </summary>
    readonly Rectangle[] _zoneIconAreas = new Rectangle[] { new Rectangle(0, 0, 16, 16), new Rectangle(16, 0, 16, 16), new Rectangle(0, 16, 16, 16), new Rectangle(16, 16, 16, 16), new Rectangle(32, 0, 16, 16), new Rectangle(32, 16, 16, 16) };
    /// <summary>
    /// One text origin per cell in _zoneIconAreas, same order: the first four sit 3 px right and 2
    /// px down from their cell corner, e.g. (19,2) for the cell at (16,0); the last two sit only 1
    /// px right, at x 33 for cells starting at x 32.
    /// </summary>
    readonly PointF[] _zoneIconTextPositions = new PointF[] { new PointF(3, 2), new PointF(19, 2), new PointF(3, 18), new PointF(19, 18), new PointF(33, 2), new PointF(33, 18) };
    /// <summary>
    /// Read as consecutive point pairs this gives six segments: doubled verticals at x 15/16 and x
    /// 31/32 spanning the full 32 px height, and a doubled horizontal at y 15/16 spanning the full
    /// 48 px width, tracing the borders between the cells of _zoneIconAreas.
    /// </summary>
    readonly Point[] _zoneIconLines = new Point[] { new Point(15, 0), new Point(15, 32), new Point(16, 0), new Point(16, 32), new Point(0, 15), new Point(48, 15), new Point(0, 16), new Point(48, 16), new Point(31, 0), new Point(31, 32), new Point(32, 0), new Point(32, 32) };



    #endregion

    List<string> _mruList = new List<string>();

    #region Controls

    System.ComponentModel.IContainer components;
    ToolStripContainer toolStripContainer;
    MenuStrip mainMenuStrip;
    StatusStrip statusStrip;
    ToolStrip mainToolStrip;
    SplitContainer treeSplitContainer;
    QuaraTro.Controls.DataTreeView componentTreeView;
    QuaraTro.Controls.DataGridView componentDataGridView;
    ToolStripMenuItem configurationToolStripMenuItem;
    ToolStripMenuItem registerParticipantToolStripMenuItem;
    ToolStripSeparator toolStripSeparator6;
    ToolStripMenuItem systemTimeToolStripMenuItem;
    ToolStripSeparator toolStripSeparator7;
    ToolStripMenuItem alarmGroupsToolStripMenuItem;
    ToolStripSeparator toolStripSeparator8;
    ToolStripMenuItem generalResetToolStripMenuItem;
    ToolStripSeparator toolStripSeparator9;
    ToolStripMenuItem parametersToolStripMenuItem;
    ToolStripMenuItem radioNetworkToolStripMenuItem;
    ToolStripMenuItem fullStartingOperationToolStripMenuItem;
    ToolStripMenuItem stopMonitoringToolStripMenuItem;
    ToolStripMenuItem serviceToolStripMenuItem;
    ToolStripMenuItem maintenancePeriodToolStripMenuItem;
    ToolStripMenuItem systemStabilityToolStripMenuItem;
    ToolStripMenuItem eventLogToolStripMenuItem;
    ToolStripMenuItem connectionToolStripMenuItem;
    ToolStripMenuItem connectToolStripMenuItem;
    ToolStripMenuItem disconnectToolStripMenuItem;
    ToolStripSeparator toolStripSeparator11;
    ToolStripMenuItem setupToolStripMenuItem;
    ToolStripMenuItem helpToolStripMenuItem;
    ToolStripMenuItem onlineUpdateToolStripMenuItem;
    ToolStripMenuItem quickSupportToolStripMenuItem;
    ToolStripMenuItem sendReportToolStripMenuItem;
    ToolStripSeparator toolStripSeparator12;
    ToolStripMenuItem infoToolStripMenuItem;
    ToolStripMenuItem productActivationToolStripMenuItem;
    ContextMenuStrip componentContextMenuStrip;
    ToolStripMenuItem contextCapacityEnergySourceToolStripMenuItem;
    ToolStripMenuItem contextSignalStrengthToolStripMenuItem;
    ToolStripMenuItem contextAnalyzerToolStripMenuItem;
    ToolStripSeparator toolStripSeparatorContextResetBattery;
    ToolStripMenuItem contextCallToolStripMenuItem;
    ToolStripStatusLabel toolStripStatus;
    PictureBox mainLogoProduct;
    ToolStripButton newToolStripButton;
    ToolStripSeparator toolStripSeparator1;
    ToolStripButton printToolStripButton;
    ToolStripSeparator toolStripSeparator15;
    HighlightedToolStripButton buildRNToolStripButton;
    ToolStripButton registerParticipantToolStripButton;
    ToolStripButton connectToolStripButton;
    ToolStripSeparator toolStripSeparator16;
    ToolStripButton helpToolStripButton;
    ToolStripButton exitToolStripButton;
    ToolStripSeparator toolStripSeparator17;
    ToolStripButton sysStatToolStripButton;
    ToolStripSeparator toolStripSeparator18;
    ToolStripButton maintenanceModeEnabledToolStripButton;
    ToolStripMenuItem detectorSoundersToolStripMenuItem;
    ToolStripButton zoneStatusToolStripButton;
    BatterySymbolColumn batterySymbolColumn1;
    BatterySymbolColumn batterySymbolColumn2;
    SignalSymbolColumn signalSymbolColumn1;
    SignalSymbolColumn signalSymbolColumn2;
    ToolStripMenuItem fileToolStripMenuItem;
    ToolStripMenuItem newToolStripMenuItem;
    ToolStripMenuItem openToolStripMenuItem;
    ToolStripSeparator toolStripSeparator2;
    ToolStripMenuItem saveToolStripMenuItem;
    ToolStripMenuItem saveAsToolStripMenuItem;
    ToolStripSeparator toolStripSeparator3;
    ToolStripMenuItem printToolStripMenuItem;
    ToolStripSeparator toolStripSeparator4;
    ToolStripMenuItem projectDataToolStripMenuItem;
    ToolStripSeparator toolStripSeparator5;
    ToolStripMenuItem exitToolStripMenuItem;
    ToolStripSeparator toolStripSeparator23;
    ToolStripMenuItem helpToolStripMenuItem1;
    ToolStripSeparator toolStripSeparatorContextCall;
    ToolStripMenuItem contextValuesFSC0ToolStripMenuItem;
    ToolStripSeparator toolStripSeparatorContextRemove;
    ToolStripMenuItem contextRemoveToolStripMenuItem;
    BatterySymbolColumn batterySymbolColumn3;
    BatterySymbolColumn batterySymbolColumn4;
    SignalSymbolColumn signalSymbolColumn3;
    SignalSymbolColumn signalSymbolColumn4;
    BatterySymbolColumn batterySymbolColumn5;
    BatterySymbolColumn batterySymbolColumn6;
    SignalSymbolColumn signalSymbolColumn5;
    SignalSymbolColumn signalSymbolColumn6;
    ToolStripSeparator toolStripSeparator27;
    ToolStripMenuItem channelGroupScanToolStripMenuItem;
    ContextMenuStrip centralContextMenuStrip;
    ToolStripMenuItem contextCentralResetToolStripMenuItem;
    ToolStripMenuItem signalStrengthTableToolStripMenuItem;
    ToolStripMenuItem startExistingToolStripMenuItem;
    ToolStripMenuItem startRepeatersBuildComponentsToolStripMenuItem;
    ToolStripSeparator toolStripSeparator29;
    ToolStripMenuItem repeaterStartingOperationToolStripMenuItem;
    ToolStripSeparator toolStripSeparatorContextAnalyzer;
    ToolStripMenuItem contextResetBatteryToolStripMenuItem;
    ToolStripSeparator toolStripSeparator30;
    ToolStripMenuItem stopRadioTrafficToolStripMenuItem;
    ToolStripMenuItem resumeRadioTrafficToolStripMenuItem;
    ToolStripDropDownButton saveToolStripDropDownButton;
    ToolStripMenuItem saveLocalDropdownToolStripMenuItem;
    ToolStripMenuItem saveDeviceDropdownToolStripMenuItem;
    ToolStripMenuItem saveLocalToolStripMenuItem;
    ToolStripMenuItem saveDeviceToolStripMenuItem;
    ToolStripButton openToolStripButton;
    ToolStripMenuItem toTheDeviceToolStripMenuItem;
    ToolStripSeparator toolStripSeparator24;
    ToolStripButton resetCentralToolStripButton;
    ToolStripMenuItem toTheDeviceDropdownToolStripMenuItem;
    ToolStripMenuItem sRDConfigurationToolStripMenuItem;
    PictureBox mainLogoOEM;
    ContextMenuStrip columnHeaderMenuStrip;
    ToolStripMenuItem fixToolStripMenuItem;
    ToolStripMenuItem lastOpenedToolStripMenuItem;
    ToolStripMenuItem programToolStripMenuItem;
    ToolStripMenuItem automaticallyOpenLastUsedFileToolStripMenuItem;
    ToolStripSeparator toolStripSeparator19;
    ToolStripMenuItem contextChangeStateToolStripMenuItem;
    ToolStripMenuItem contextConfigIOMMenuItem;
    ToolStripMenuItem serviceMaintenanceModeEnabledToolStripMenuItem;
    ToolStripMenuItem serviceBroadcastCheckToolStripMenuItem;
    ToolStripSeparator toolStripSeparator20;
    ToolStripMenuItem getCapacityEnergySourceToolStripMenuItem;
    ToolStripMenuItem getSignalStrengthToolStripMenuItem;
    ToolStripMenuItem maintenanceJournalToolStripMenuItem;
    ToolStripMenuItem optischToolStripMenuItem;
    ToolStripMenuItem acusticToolStripMenuItem;
    ToolStripMenuItem overviewToolStripMenuItem;
    ToolStripMenuItem completeToolStripMenuItem;
    ToolStripMenuItem topologyToolStripMenuItem;
    ToolStripMenuItem configurationPrintToolStripMenuItem;
    ToolStripMenuItem projectDataPrintToolStripMenuItem;
    ToolStripMenuItem startMonitoringToolStripMenuItem;
    ToolStripMenuItem getRepeaterSNToolStripMenuItem;
    ToolStripMenuItem contextBuzzerConfigurationToolStripMenuItem;
    ToolStripMenuItem enableToolStripMenuItem;
    ToolStripMenuItem disableToolStripMenuItem;
    ToolStripMenuItem getValuesTLNToolStripMenuItem;
    ContextMenuStrip toolstripInfoPopup;
    ToolStripMenuItem contextRepeaterSignalMeasurementToolStripMenuItem;
    ToolStripMenuItem contextParticipantEnabledToolStripMenuItem;
    ToolStripSeparator toolStripSeparatorContextEnabled;
    ToolStripMenuItem getSRDValuesToolStripMenuItem;
    ToolStripMenuItem getFirmwareVersionsToolStripMenuItem;
    ToolStripMenuItem exportTopologyAsImageToolStripMenuItem;
    ToolStripMenuItem testAlarmToolStripMenuItem;
    DataGridViewTextBoxColumn NumCol;
    DataGridViewTextBoxColumn NameCol;
    DataGridViewTextBoxColumn TypeCol;
    DataGridViewImageColumn IconCol;
    BatterySymbolColumn MainEnergyCol;
    BatterySymbolColumn BackupEnergyCol;
    SignalSymbolColumn CurSignalCol;
    SignalSymbolColumn RefSignalCol;
    SounderSymbolColumn SounderCol;
    ZoneColumn ZoneCol;
    DataGridViewTextBoxColumn StatusCol;
    DataGridViewTextBoxColumn CommentCol;
    ToolStripMenuItem abschaltungToolStripMenuItem;
    ToolStripMenuItem einToolStripMenuItem;
    ToolStripMenuItem ausToolStripMenuItem;
    ToolStripMenuItem listOfParticipantsWithStatusToolStripMenuItem;
    ToolStripMenuItem resetBatteriesToolStripMenuItem;
    ToolStripMenuItem sounderBCAcousticToolStripMenuItem;
    ToolStripMenuItem restartToolStripMenuItem;
    ToolStripMenuItem contextValuesToolStripMenuItem;
    ToolStripMenuItem operationJournalToolStripMenuItem;
    ToolStripMenuItem inputModuleScanToolStripMenuItem;
    ToolStripMenuItem exportAscsvToolStripMenuItem;
    ToolStripMenuItem contextReplaceToolStripMenuItem;
    ToolStripMenuItem signalHistoryToolStripMenuItem;
    ToolStripStatusLabel toolStripComponentCount;
    ToolStripMenuItem contextSendParticipantDataToolStripMenuItem;
    ToolStripStatusLabel toolStripIOMStackInfo;
    ToolStripStatusLabel toolStripSpring;
    ToolStripSeparator tsmiSeparatorHelpTools;
    ToolStripMenuItem uSBDriverSetupToolStripMenuItem;
    ToolStripMenuItem tsmiAdminService;
    ToolStripMenuItem tsmiFormatSDCard;

    #endregion


    #region Init

    /// <summary>
    /// Order matters: the splash is shown first so it is visible while InitializeComponent builds
    /// the controls, and every later step that touches a menu item (shortcut copy, debug entry,
    /// admin items, auto-open checkbox) depends on those controls already existing. The splash is
    /// owned by this form and is not closed here; SplashScreenCloser disposes it on the first Load
    /// event of either this form or the connection setup dialog.
    /// </summary>
    public MainForm() {
      _splash = new SplashScreen();
      _splash.Owner = this;
      _splash.Show();

      InitializeComponent();
      // Resets the shared data manager to a new data set, marks the device as not home, then
      // clears the dirty flag so the form starts with no pending changes whatever New left behind.
      Program.DataManager.New();
      Program.UpdateDeviceIsHome(false);
      Program.DataManager.SetDirty(false);
      LoadMRU();

      // Store the filename specified as a command line argument (if specified) for later use.
      string[] commandLine = Environment.GetCommandLineArgs();
      // GetCommandLineArgs puts the executable path at index 0, so Length > 1 means at least one
      // real argument; the last one wins, e.g. "app.exe -x project.dat" gives "project.dat". With
      // no arguments the field holds string.Empty rather than null.
      commandLineFilename = commandLine.Length > 1 ? commandLine.Last() : string.Empty;

      // Connection
      _product = QuaraTro.Product.Global.Get();
      // These static defaults are set before SetupForm is created below.
      QuaraTro.Connection.Data.Serial.DefaultBaudRate = 57600;
      QuaraTro.Connection.Data.FTDI.DefaultBaudRate = 57600;
      // fancy comes from the feature list, remote is fixed to true, and nonTechnical is the
      // inverse of the admin flag; the three go to SetupForm in that order.
      bool fancy = Program.GetFeatures().Contains("connection.fancy");
      bool remote = true;
      bool nonTechnical = !Program.IsAdmin;
      _connSetup = new SetupForm(remote, nonTechnical, fancy) { Icon = _product.Icon };
      // Both Load events are wired to the same closer; its null check makes the second call a
      // no-op.
      _connSetup.Load += SplashScreenCloser;
      Load += SplashScreenCloser;

      // Set text properties for main form
      Program.DataManager.PropertyChanged += DataManagerPropertyChanged;
      // The data manager keeps this form as its owner; the PropertyChanged subscription above it
      // routes data-set changes to DataManagerPropertyChanged.
      Program.DataManager.Owner = this;

      // Stores the shortcut of completeToolStripMenuItem as it stands right after
      // InitializeComponent.
      _printShortcutKeys = completeToolStripMenuItem.ShortcutKeys;

      // Intialize debug form hack
      ToolStripMenuItem openDebugForm = new ToolStripMenuItem("");
      // The entry has empty text and is set invisible, so it is reached through its shortcut
      // rather than by clicking.
      openDebugForm.Click += (s, e) => OpenDebugForm();
      openDebugForm.ShortcutKeys = Keys.F11 | Keys.Shift | Keys.Control;
      openDebugForm.ShortcutKeyDisplayString = "Ctrl + Shift + F12";
      openDebugForm.Visible = false;
      // debugWindowOpen_VisibleChanged hides its sender again whenever the sender is a Control
      // that became visible.
      openDebugForm.VisibleChanged += debugWindowOpen_VisibleChanged;
      helpToolStripMenuItem.DropDownItems.Add(openDebugForm);


      // The radio-traffic stop and resume items and their separator are shown only with the
      // extended admin flag; nothing here hides them otherwise.
      if (Program.IsAdminExt) {
        toolStripSeparator30.Visible = true;
        stopRadioTrafficToolStripMenuItem.Visible = true;
        resumeRadioTrafficToolStripMenuItem.Visible = true;
      }

      // A registration failure is swallowed, but KeyPressed is still subscribed below, so the form
      // keeps working and the debug form remains reachable through the hidden menu entry.
      _debugHotkey = new GlobalHotKey();
      try {
        _debugHotkey.RegisterHotKey(GlobalHotKey.Modifiers.Control | GlobalHotKey.Modifiers.Shift, Keys.F12);
      } catch {
        // hotkey already registered, nothing to do about it
      }
      _debugHotkey.KeyPressed += debugHotkey_KeyPressed;

      // Second extended-admin block: reveals the admin service menu and battery reset; the
      // detector sounders item after it is hidden for every user.
      if (Program.IsAdminExt) {
        tsmiAdminService.Visible = true;
        resetBatteriesToolStripMenuItem.Visible = true;
      }
      detectorSoundersToolStripMenuItem.Visible = false;


      // The printer works on the same data manager the form edits, so it sees the current data.
      _printer = new Printer(Program.DataManager);

      // Mirrors the persisted auto-open setting in the checkbox.
      automaticallyOpenLastUsedFileToolStripMenuItem.Checked = Settings.Default.AutoOpenLastUsedFile;

      // The && short-circuits, so a null Demo entry counts as no demo and the nag stays off.
      _showDemoNagDialogOnClose = Program.ActivationInfo.Demo != null && Program.ActivationInfo.Demo.Active;

      _availability.OnUnavailableControlClick += _availability_OnUnavailableControlClick;
    }

    #endregion



    /// <summary>
    /// Returns at once when the sender is not a Control. Otherwise it hides the sender each time it
    /// becomes visible; setting Visible to false raises the event again, but the second pass finds
    /// it invisible and stops.
    /// </summary>
    private void debugWindowOpen_VisibleChanged(object sender, EventArgs e) {
      Control self = sender as Control;
      if (self == null) {
        return;
      }

      if (self.Visible) {
        self.Visible = false;
      }
    }

    /// <summary>
    /// Shared by two Load events. The first call disposes the splash and nulls the field, so the
    /// later call finds null and does nothing; without the null check the second call would dispose
    /// an object already disposed.
    /// </summary>
    void SplashScreenCloser(object sender, EventArgs e) {
      if (_splash != null) {
        // Disposed rather than closed: under Mono a Close while the connection chooser's modal
        // loop runs leaves the splash on the screen.
        _splash.Dispose();
        _splash = null;
      }
    }

    /// <summary>
    /// Ctrl+Shift+F12 pressed anywhere reaches this handler once registration succeeded, and it
    /// opens the same debug form as the hidden menu entry.
    /// </summary>
    void debugHotkey_KeyPressed(object sender, GlobalHotKey.EventArgs e) {
      OpenDebugForm();
    }

  }
}
