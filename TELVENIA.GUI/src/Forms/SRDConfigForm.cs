/*
 * Lets the user edit each SRD4000 detector of the current device: its sensor type (optical,
 * thermal or both) and its buzzer or alarm-indication flags. Reset copies every such component
 * into an SRDConfigComponent wrapper held in a list that the grid shows through a BindingListView.
 * The context-menu commands change wrappers for either all rows or only the selected ones. Apply
 * compares the wrappers with the components, checks the connection and monitoring state, and then
 * writes the wrappers back. Edits stay in the wrappers until Apply runs, and Reset throws them
 * away.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Equin.ApplicationFramework;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Components;
using TELVENIA.Device.Parameter.Signalling;
using TELVENIA.Device.Parameter.System;
using TELVENIA.GUI.States.Manager;
using QuaraTro.OEM;
using Component = TELVENIA.Device.Component;
#endregion

namespace TELVENIA.GUI.Forms {
  public partial class SRDConfigForm : Form {

    /// <summary>
    /// Holds the menu items that the feature checks in Load mark as unavailable, and raises the
    /// event that shows the unavailable message.
    /// </summary>
    private ControlAvailabilityManager mAvailability = new ControlAvailabilityManager();

    private StateManagerCentral mStateManager;
    private Manager mDataManager;
    /// <summary>
    /// Backing list for mView. Reset clears and refills this same instance instead of replacing it,
    /// so the view and the grid's DataSource stay valid.
    /// </summary>
    private List<SRDConfigComponent> mComponents;
    private BindingListView<SRDConfigComponent> mView;
    /// <summary>
    /// Set by whichever button opened the shared context menu, and read by GetAffectedComponents
    /// when a menu item fires.
    /// </summary>
    private bool mAllConfigSelectionOnly;

    #region Initialization

    /// <summary>
    /// Sets column and menu visibility once from the program mode. Load and Reset later adjust
    /// read-only and visibility state further.
    /// </summary>
    public SRDConfigForm(StateManagerCentral stateManager, Manager dataManager) {
      InitializeComponent();
      Icon = Global.Get().Icon;
      
      mStateManager = stateManager;
      mDataManager = dataManager;

      mComponents = new List<SRDConfigComponent>();
      mView = new BindingListView<SRDConfigComponent>(mComponents);

      // Extended admin mode swaps the single buzzer column for separate local and backup columns,
      // and swaps the on/off menu items for the buzzers submenu.
      if (Program.IsAdminExt) {
        buzzerLocalColumn.Visible = true;
        buzzerBackupColumn.Visible = true;
        buzzerCol.Visible = false;
        buzzersToolStripMenuItem.Visible = true;
        buzzersOnToolStripMenuItem.Visible = false;
        buzzersOffToolStripMenuItem.Visible = false;
      }

      // In home mode, admins see the buzzer columns read-only and non-admins do not see the buzzer
      // column at all.
      if (Program.IsHome) {
        if (Program.IsAdmin) {
          buzzerCol.ReadOnly = true;
          if (Program.IsAdminExt) {
            buzzerLocalColumn.ReadOnly = true;
            buzzerBackupColumn.ReadOnly = true;
          }
        } else
          buzzerCol.Visible = false;        
      }
    }

    #endregion

    #region Utils

    /// <summary>
    /// Rebuilds all wrappers from the device's current SRD4000 components. It runs at load, after a
    /// successful Apply and on the reset button.
    /// </summary>
    private void Reset() {      
      mComponents.Clear();
      List<SRD4000> srds = mDataManager.Device.Components.OfType<SRD4000>().ToList();

      // The global LocalAlarmBuzzer parameter, if present, replaces the class default as the value
      // that detectors are compared against.
      bool lalarm = SRD4000.DefaultLocalAlarmIndicationEnabled;
      LocalAlarmBuzzer gparam;
      if (mDataManager.Device.Parameters.TryGetParameter<LocalAlarmBuzzer>(out gparam)) {
        lalarm = gparam.CastedValue;
      }

      bool hasDeviatingSrds = false;
      foreach (SRD4000 srd in srds) {
        mComponents.Add(new SRDConfigComponent(srd));
        hasDeviatingSrds |= (srd.LocalAlarmIndicationEnabled != lalarm);
      }

      // Outside extended admin mode, the local column appears read-only only when some detector
      // differs from the global value. For example, with the parameter true and one detector
      // false, the column is shown.
      if (!Program.IsAdminExt) {
        if (hasDeviatingSrds) {
          buzzerLocalColumn.ReadOnly = true;
          buzzerLocalColumn.Visible = true;
        } else {
          buzzerLocalColumn.Visible = false;
        }
      }
      
      // The list was changed directly rather than through the view, so the view must be refreshed
      // for the grid to see the new rows.
      mView.Refresh();
      srdConfigGv.AutoResizeColumns();
    }

    /// <summary>
    /// Returns false only when the user must act: not connected, or declined to stop monitoring.
    /// Returns true otherwise, including when nothing changed. A first pass only detects changes,
    /// and a second pass writes them.
    /// </summary>
    private bool Apply() {
      // Check if anything changed
      bool hasAlarmToggle = false;
      bool hasTypeChange = false;
      foreach (SRDConfigComponent comp in mComponents) {
        if (Program.IsAdminExt) {
          // Wrapper flags are compared with status equal to Enabled. A difference in either the
          // local or the backup flag counts as a toggle.
          if (comp.BuzzerLocal != (comp.Component.LocalAlarmIndicationStatus == Component.AlarmIndicationStatusEnum.Enabled) ||
              comp.BuzzerBackup != (comp.Component.AlarmIndicationStatus == Component.AlarmIndicationStatusEnum.Enabled))
            hasAlarmToggle = true;
        } else {
          if (comp.Buzzer != (comp.Component.AlarmIndicationStatus == Component.AlarmIndicationStatusEnum.Enabled))
            hasAlarmToggle = true;
        }

        // For example, an SRD_O component whose wrapper still has Optical true and Thermic false
        // has no type change. Turning Thermic on makes it a change.
        switch (comp.Component.TypeCode) {
          case TypeCodes.Components.SRD_O: if (comp.Optical == false || comp.Thermic == true) hasTypeChange = true; break;
          case TypeCodes.Components.SRD_T: if (comp.Optical == true || comp.Thermic == false) hasTypeChange = true; break;
          case TypeCodes.Components.SRD_OT: if (comp.Optical == false || comp.Thermic == false) hasTypeChange = true; break;
        }

        // go out, nothing will change anyway
        if (hasAlarmToggle && hasTypeChange)
          break;
      }

      // With nothing changed, returning true still lets OK close the form and Apply reload the
      // grid.
      if (!hasAlarmToggle && !hasTypeChange)
        return true;

      // Check if we are connected        
      if (!Program.IsAdmin && !mStateManager.IsConnected) {
        // Admins may apply without a connection; everyone else must be connected.
        MessageBox.Show(Strings.ErrorOnlyApplyWhenConnected, Global.Get().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }

      // Check if we need to stop monitoring
      if ((hasAlarmToggle || hasTypeChange) && mStateManager.IsRunning) {
        // If monitoring is running, it must be stopped before anything is written. Returning false
        // here leaves every component untouched.
        if (!Utilities.StopMonitoring(this, Strings.ConfirmNeedsToStopMonitoring, Text, mStateManager, mDataManager.Device))
          return false;
      }

      // Change everything   
      foreach (SRDConfigComponent entry in mComponents) {
        // Writes every wrapper, changed or not. A wrapper with neither sensor flag set gets a
        // warning and is skipped, so neither its type nor its buzzer settings are written.
        Component comp = entry.Component;
        // The property setters never leave both flags false. Both are false only when the wrapper
        // was built from a type code outside the three SRD codes.
        if (entry.Optical && entry.Thermic)
          comp.TypeCode = TypeCodes.Components.SRD_OT;
        else if (entry.Optical)
          comp.TypeCode = TypeCodes.Components.SRD_O;
        else if (entry.Thermic)
          comp.TypeCode = TypeCodes.Components.SRD_T;
        else {
          MessageBox.Show(this, string.Format(Strings.SRDTypeConfigFormSkipped, comp.FullName), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          continue;
        }

        // When a component does not allow toggling, the wrapper is set back to the component's
        // current value instead, so the reload after Apply shows what was actually kept.
        if (Program.IsAdminExt) {
          if (comp.IsAlarmIndicator) {
            IAlarmIndicator ai = comp as IAlarmIndicator;
            if (ai != null && ai.AlarmIndicationToggleEnabled) {
              ai.AlarmIndicationEnabled = entry.BuzzerBackup;
            } else {
              entry.BuzzerBackup = ai.AlarmIndicationEnabled;
            }
          }
          if (comp.IsLocalAlarmIndicator) {
            ILocalAlarmIndicator lai = comp as ILocalAlarmIndicator;
            if (lai != null && lai.LocalAlarmIndicationToggleEnabled) {
              lai.LocalAlarmIndicationEnabled = entry.BuzzerLocal;
            } else {
              entry.BuzzerLocal = lai.LocalAlarmIndicationEnabled;
            }
          }
        } else if (comp.IsAlarmIndicator) {
          IAlarmIndicator ai = comp as IAlarmIndicator;
          if (ai != null && ai.AlarmIndicationToggleEnabled) {
            ai.AlarmIndicationEnabled = entry.Buzzer;
          } else {
            entry.Buzzer = ai.AlarmIndicationEnabled;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// In selection mode, collects each distinct wrapper whose row owns a selected cell, so three
    /// selected cells in one row yield one entry. Otherwise returns the whole list.
    /// </summary>
    private IEnumerable<SRDConfigComponent> GetAffectedComponents() {
      // if it is a selection only, return the selected rows components only       
      if (mAllConfigSelectionOnly) {
        var outList = new List<SRDConfigComponent>();
        foreach (DataGridViewCell cell in srdConfigGv.SelectedCells) {
          // Grid rows are bound to BindingListView's ObjectView items, so the wrapper must be
          // unwrapped through Object.
          ObjectView<SRDConfigComponent> c = cell.OwningRow.DataBoundItem as ObjectView<SRDConfigComponent>;
          if (c != null) {
            SRDConfigComponent elem = c.Object;
            if (!outList.Contains(elem)) {
              outList.Add(elem);
            }
          }
        }

        return outList;
      }

      return mComponents;
    }

    #endregion

    #region Events

    private void allBtn_Click(object sender, EventArgs e) {
      mAllConfigSelectionOnly = false;
      // Both buttons open the same menu at the same spot, just right of allBtn; only the selection
      // flag differs.
      allCms.Show(PointToScreen(new Point(allBtn.Left + allBtn.Width, allBtn.Top)));
    }

    private void selectionBtn_Click(object sender, EventArgs e) {
      mAllConfigSelectionOnly = true;
      allCms.Show(PointToScreen(new Point(allBtn.Left + allBtn.Width, allBtn.Top)));
    }

    /// <summary>
    /// Locks editing for offline non-admins, applies the norm restriction, binds the grid, applies
    /// feature availability, and only then loads data through Reset.
    /// </summary>
    private void SRDConfigForm_Load(object sender, EventArgs e) {
      if (!Program.IsAdmin && !mStateManager.IsConnected) {
        srdConfigGv.ReadOnly = true;
        allBtn.Enabled = false;
        selectionBtn.Enabled = false;
        okBtn.Enabled = false;
        applyBtn.Enabled = false;
        resetBtn.Enabled = false;
      }
      Norm norm = mDataManager.Device.Parameters.GetParameter<Norm>();
      // Any norm other than None blocks the single buzzer column and its on/off menu items, and
      // tells the user which norm is set.
      if (norm.CodeValue != Norm.NormCode.None)
      {
        buzzerCol.ReadOnly = true;
        buzzersOffToolStripMenuItem.Enabled = false;
        buzzersOnToolStripMenuItem.Enabled = false;
        string msg = string.Format(Strings.ErrorNoDetectorBuzzersNorm, norm.CodeName);
        MessageBox.Show(this, msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      
      // Bind the data
      srdConfigGv.AutoGenerateColumns = false;
      srdConfigGv.DataSource = mView;

      // Check feature availability
      if (!Program.GetFeatures().Contains("config.srd"))
      {
        mAvailability.SetControlUnavailable(oToolStripMenuItem);
        mAvailability.SetControlUnavailable(tToolStripMenuItem);
        mAvailability.SetControlUnavailable(oTToolStripMenuItem);
      }
      if (!Program.GetFeatures().Contains("config.srd.buzzers"))
      {
        mAvailability.SetControlUnavailable(buzzersOnToolStripMenuItem);
        mAvailability.SetControlUnavailable(buzzersOffToolStripMenuItem);
      }         
      
      mAvailability.OnUnavailableControlClick += new ControlAvailabilityManager.UnavailableControlClickHandler(mAvailability_OnUnavailableControlClick);
              
      // Outside the light edition, unavailable items are hidden. In the light edition, their
      // visibility is left as it is.
      if (Program.ActivationInfo.Edition != Program.ActivationInfo.Product.LightEdition)
      {
        oToolStripMenuItem.Visible = mAvailability.IsControlAvailable(oToolStripMenuItem);
        tToolStripMenuItem.Visible = mAvailability.IsControlAvailable(tToolStripMenuItem);
        oTToolStripMenuItem.Visible = mAvailability.IsControlAvailable(oTToolStripMenuItem);
        buzzersOnToolStripMenuItem.Visible = mAvailability.IsControlAvailable(buzzersOnToolStripMenuItem);
        buzzersOffToolStripMenuItem.Visible = mAvailability.IsControlAvailable(buzzersOffToolStripMenuItem);
      }
      
      // Just for a better design, determine the visibility of the separator
      // based on its neighbours. This way, the separator is invisible only if
      // ALL neighbours are invisible.
      toolStripMenuItem1.Visible = buzzersOnToolStripMenuItem.Visible | buzzersOffToolStripMenuItem.Visible | buzzersToolStripMenuItem.Visible;

      Reset();
    }

    private void mAvailability_OnUnavailableControlClick(object a_sender, object a_original_sender, EventArgs a_evArgs) 
    {
      Utilities.ShowControlUnavailableMessage(this);
    }
        
    private void okBtn_Click(object sender, EventArgs e) {
      // The form closes only when Apply succeeds, so a refused apply keeps the user's edits on
      // screen.
      if (Apply()) {
        Close();
      }
    }

    private void applyBtn_Click(object sender, EventArgs e) {
      // Reloading after a successful apply shows the values actually written, including reverted
      // toggles and skipped detectors.
      if (Apply()) {
        Reset();
      }
    }

    private void resetBtn_Click(object sender, EventArgs e) {
      Reset();
    }

    private void abortBtn_Click(object sender, EventArgs e) {
      Close();
    }

    private void buzzersOnToolStripMenuItem_Click(object sender, EventArgs e) {
      var affectedComponents = GetAffectedComponents();
      foreach (var a in affectedComponents) {
        a.Buzzer = true;
      }
    }

    private void buzzersOffToolStripMenuItem_Click(object sender, EventArgs e) {
      var affectedComponents = GetAffectedComponents();
      foreach (var a in affectedComponents) {
        a.Buzzer = false;
      }
    }

    /// <summary>
    /// Shared by the four submenu items; the sender decides both the flag and the value. For
    /// example, backupAlarmOff gives local false and on false, so BuzzerBackup is set to false.
    /// </summary>
    private void buzzerToolStripMenuItem_Click(object sender, EventArgs e) {
      bool local = (sender == localAlarmOnToolStripMenuItem || sender == localAlarmOffToolStripMenuItem);
      bool on = (sender == localAlarmOnToolStripMenuItem || sender == backupAlarmOnToolStripMenuItem);
      var affectedComponents = GetAffectedComponents();
      foreach (SRDConfigComponent a in affectedComponents) {
        if (local)
          a.BuzzerLocal = on;
        else
          a.BuzzerBackup = on;
      }
    }

    /// <summary>
    /// The setters keep at least one sensor flag on, so this order never passes through a state
    /// with both flags off.
    /// </summary>
    private void oToolStripMenuItem_Click(object sender, EventArgs e) {
      var affectedComponents = GetAffectedComponents();
      foreach (var a in affectedComponents) {
        a.Optical = true;
        a.Thermic = false;
      }
    }

    private void tToolStripMenuItem_Click(object sender, EventArgs e) {
      var affectedComponents = GetAffectedComponents();
      foreach (var a in affectedComponents) {
        // Clearing Optical already turns Thermic on through the setter, so the next assignment
        // changes nothing.
        a.Optical = false;
        a.Thermic = true;
      }
    }

    private void oTToolStripMenuItem_Click(object sender, EventArgs e) {
      var affectedComponents = GetAffectedComponents();
      foreach (var a in affectedComponents) {
        a.Optical = true;
        a.Thermic = true;
      }
    }

    /// <summary>
    /// Draws read-only checkbox cells as disabled glyphs, centred in the cell and nudged one pixel
    /// left, and sets Handled so the default painting is skipped. Header cells, whose index is -1,
    /// are left alone.
    /// </summary>
    private void srdConfigGv_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
      if (e.RowIndex < 0 || e.ColumnIndex < 0)
        return;

      if (srdConfigGv.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) {
        DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)srdConfigGv.Rows[e.RowIndex].Cells[e.ColumnIndex];
        if (cell.ReadOnly) {
          // The cast needs the cell value to be a bool; the bound properties are bool.
          bool value = (bool)cell.Value;
          System.Windows.Forms.VisualStyles.CheckBoxState state = value ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled;
          Size glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, state);
          // For example, with a cell 60 pixels wide and a 13-pixel glyph, x is Left + (60 - 13) /
          // 2 - 1 = Left + 22.
          Point location = new Point(e.CellBounds.Left + (e.CellBounds.Width - glyphSize.Width) / 2 - 1, e.CellBounds.Top + (e.CellBounds.Height - glyphSize.Height) / 2);

          e.PaintBackground(e.ClipBounds, true);
          CheckBoxRenderer.DrawCheckBox(e.Graphics, location, state);
          e.Handled = true;
        }
      }
    }

    #endregion

    #region Innerclasses

    /// <summary>
    /// Editable copy of one component's settings. It raises PropertyChanged so that the grid
    /// redraws when menu commands change values outside the grid.
    /// </summary>
    class SRDConfigComponent : INotifyPropertyChanged {
      bool mOptical;
      bool mThermic;
      bool mBuzzer;
      bool mBuzzerLocal;
      bool mBuzzerBackup;

      /// <summary>
      /// Buzzer and BuzzerBackup both start from AlarmIndicationStatus, tested as a bit flag
      /// against Enabled. An unrecognised type code leaves both sensor flags false.
      /// </summary>
      public SRDConfigComponent(Component comp) {
        Component = comp;
        switch (comp.TypeCode) {
          case TypeCodes.Components.SRD_O: Optical = true; Thermic = false; break;
          case TypeCodes.Components.SRD_T: Optical = false; Thermic = true; break;
          case TypeCodes.Components.SRD_OT: Optical = true; Thermic = true; break;
        }
        Buzzer = (comp.AlarmIndicationStatus & Component.AlarmIndicationStatusEnum.Enabled) > 0;
        BuzzerLocal = (comp.LocalAlarmIndicationStatus & Component.AlarmIndicationStatusEnum.Enabled) > 0;
        BuzzerBackup = (comp.AlarmIndicationStatus & Component.AlarmIndicationStatusEnum.Enabled) > 0;        
      }

      public Component Component { get; private set; }

      #region Public Properties

      public bool Optical {
        get { return mOptical; }
        // Clearing Optical forces Thermic on, so at least one flag stays set after any assignment.
        // The nested setter does not recurse further because it is setting Thermic to true, and
        // Thermic's notification is raised before Optical's.
        set {
          if (mOptical == value) {
            return;
          }

          mOptical = value;
          if (!mOptical) {
            Thermic = true;
          }

          RaisePropertyChanged("Optical");
        }
      }
      public bool Thermic {
        get { return mThermic; }
        // Mirrors Optical: clearing Thermic forces Optical on.
        set {
          if (mThermic == value) {
            return;
          }

          mThermic = value;
          if (!mThermic) {
            Optical = true;
          }

          RaisePropertyChanged("Thermic");
        }
      }
      public bool Buzzer {
        get { return mBuzzer; }
        set {
          if (mBuzzer == value) {
            return;
          }

          mBuzzer = value;
          RaisePropertyChanged("Buzzer");
        }
      }
      public bool BuzzerLocal {
        get { return mBuzzerLocal; }
        set {
          if (mBuzzerLocal == value) {
            return;
          }

          mBuzzerLocal = value;
          RaisePropertyChanged("BuzzerLocal");
        }
      }

      public bool BuzzerBackup {
        get { return mBuzzerBackup; }
        set {
          if (mBuzzerBackup == value) {
            return;
          }

          mBuzzerBackup = value;
          RaisePropertyChanged("BuzzerBackup");
        }
      }

      public string Id {
        get { return Component.DisplayId; }
      }
      public string Name {
        get { return Component.Name; }
      }
      public string Zone {
        get { return Component.Zone.ShortName; }
      }
      /// <summary>
      /// Derived rather than stored. It returns Unsupported for components that are not alarm
      /// indicators, and otherwise reports BuzzerBackup in extended admin mode or Buzzer in any
      /// other mode.
      /// </summary>
      public Component.AlarmIndicationStatusEnum Sounder {
        get {
          if (!Component.IsAlarmIndicator) {
            return Component.AlarmIndicationStatusEnum.Unsupported;
          }
          if (Program.IsAdminExt) {
            if (BuzzerBackup) {
              return Component.AlarmIndicationStatusEnum.Enabled;
            }
          } else { 
            if (Buzzer)
              return Component.AlarmIndicationStatusEnum.Enabled;
          }

          return Component.AlarmIndicationStatusEnum.Disabled;
        }
      }
      #endregion

      #region INotifyPropertyChanged
      event PropertyChangedEventHandler mPropertyChanged;

      /// <summary>
      /// Event handler for INotifyPropertyChanged
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged {
        // The explicit accessors forward to the private field, which RaisePropertyChanged invokes.
        add { mPropertyChanged += value; }
        remove { mPropertyChanged -= value; }
      }

      /// <summary>
      /// Triggers the PropertyChanged event
      /// </summary>
      /// <param name="info">the name of property</param>
      public void RaisePropertyChanged(string info) {
        // With no subscribers yet, for example before the grid binds, no notification is sent.
        if (mPropertyChanged != null) {
          mPropertyChanged(this, new PropertyChangedEventArgs(info));
        }
      }
      #endregion
    }

    #endregion
  }
}
