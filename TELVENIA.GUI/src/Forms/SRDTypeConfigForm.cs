/*
 * Lets the user switch each SRD component of the device among the smoke, heat and combined
 * detector type codes through a grid. Reset rebuilds a private list from the manager's Ordinary
 * components filtered by IsSRD, wrapping each in an SRDTypeConfigComponent whose Optical and
 * Thermal flags come from its current type code, and the grid is bound to a BindingListView over
 * that list. Edits change only the wrappers until Apply writes type codes back to the components
 * and rebuilds the list. Ok applies and then closes, and the abort button closes without writing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Equin.ApplicationFramework;
using TELVENIA.Device;
using TELVENIA.GUI.Properties;
using TELVENIA.Data;
using QuaraTro.SystemDefs.TELVENIA;
using Component = TELVENIA.Device.Component;
using CompTypeCodes = QuaraTro.SystemDefs.TELVENIA.TypeCodes;
using BuzzerStatusEnum = TELVENIA.Device.Component.AlarmIndicationStatusEnum;
using QuaraTro.Controls;
using QuaraTro.Product;
using QuaraTro.SystemDefs;

namespace TELVENIA.GUI.Forms
{
  public partial class SRDTypeConfigForm : Form
  {
    private Manager _dataManager;
    /// <summary>
    /// Backing list of _view; Reset clears and refills this same instance, so the view never needs
    /// to be recreated.
    /// </summary>
    private List<SRDTypeConfigComponent> _components;
    /// <summary>
    /// Reset calls Refresh on this view after refilling the list so the grid picks up the new rows.
    /// </summary>
    private BindingListView<SRDTypeConfigComponent> _view;

    /// <summary>
    /// Creates a new form
    /// </summary>
    public SRDTypeConfigForm(Manager dataManager)
    {
      this.InitializeComponent();
      this.Icon = Global.Get().Icon;

      this._dataManager = dataManager;
      this._components = new List<SRDTypeConfigComponent>();
      this._view = new BindingListView<SRDTypeConfigComponent>(this._components);

    }

    /// <summary>
    /// SRD列表。
    /// </summary>
    class SRDTypeConfigComponent : INotifyPropertyChanged
    {
      /// <summary>
      /// SRD列表元素。
      /// </summary>
      /// <param name="comp">SRD指针</param>
      public SRDTypeConfigComponent(Component comp)
      {
        this.Component = comp;
        // A type code outside these three cases leaves both flags false; Apply then warns and
        // leaves that component's type unchanged.
        switch (comp.TypeCode)
        {
          case (CompTypeCodes.Components)etComps.SmokeDetector:
            this.Optical = true;
            this.Thermal = false;
            break;
          case (CompTypeCodes.Components)etComps.HeatDetector:
            this.Optical = false;
            this.Thermal = true;
            break;
          case (CompTypeCodes.Components)etComps.CombinedDet:
            this.Optical = true;
            this.Thermal = true;
            break;
        }
      }

      public Component Component { get; private set; }

      private bool _optical;
      public bool Optical
      {
        get
        {
          return this._optical;
        }
        set
        {
          // Returning early on an unchanged value is what stops the two setters from calling each
          // other endlessly.
          if (this._optical == value) return;
          this._optical = value;
          // Clearing Optical forces Thermal on, so once a flag is set at least one stays true.
          // Example: Optical true, Thermal false, set Optical false: Thermal becomes true, and its
          // setter does not touch Optical because Thermal is not false.
          if (!this._optical) this.Thermal = true;
          this.RaisePropertyChanged("Optical");
        }
      }

      private bool _thermal;
      public bool Thermal
      {
        get
        {
          return this._thermal;
        }
        set
        {
          if (this._thermal == value) return;
          this._thermal = value;
          // Mirror of the Optical rule: clearing Thermal forces Optical on.
          if (!this._thermal) this.Optical = true;
          this.RaisePropertyChanged("Thermal");
        }
      }

      #region Bindings

      public String Id
      {
        get
        {
          return this.Component.DisplayId;
        }
      }

      public String Name
      {
        get
        {
          return this.Component.Name;
        }
      }

      public String Zone
      {
        get
        {
          return this.Component.Zone.ShortName;
        }
      }

      public Bitmap Sounder
      {
        get
        {
          // Only the ON status shows the BuzzerOn image; any other status shows BuzzerOff.
          if (this.Component.AlarmIndicationStatus == BuzzerStatusEnum.ON)
            return Resources.BuzzerOn;
          else
            return Resources.BuzzerOff;
        }
      }

      #endregion Bindings

      #region INotifyPropertyChanged Members

      public event PropertyChangedEventHandler PropertyChanged;

      public void RaisePropertyChanged(String info)
      {
        if (this.PropertyChanged != null)
          this.PropertyChanged(this, new PropertyChangedEventArgs(info));
      }

      #endregion INotifyPropertyChanged Members
    }

    private void SRDConfigFormLoad(object sender, EventArgs e)
    {
      // Turned off before binding so the grid shows only the designer columns, which pick
      // properties by DataPropertyName, such as the Optic column bound to Optical.
      this.srdConfigGrid.AutoGenerateColumns = false;
      this.srdConfigGrid.DataSource = this._view;
      // The constructor leaves the list empty; this first Reset fills it.
      this.Reset();
    }

    private void okBtn_Click(object sender, EventArgs e)
    {
      this.Ok();
    }

    private void abortBtn_Click(object sender, EventArgs e)
    {
      this.Abort();
    }

    private void applyBtn_Click(object sender, EventArgs e)
    {
      this.Apply();
    }

    private void resetBtn_Click(object sender, EventArgs e)
    {
      this.Reset();
    }

    private void Ok()
    {
      // Apply ends with Reset, so nothing is left pending when the form closes.
      this.Apply();
      this.Abort();
    }

    private void Abort()
    {
      this.Close();
    }

    private void Apply()
    {
      Component comp;
      foreach (SRDTypeConfigComponent k in this._components)
      {
        comp = k.Component;
        // Maps the flag pair to a type: both set gives CombinedDet, Optical only gives
        // SmokeDetector, and Thermal only gives HeatDetector.
        if (k.Optical && k.Thermal)
        {
          comp.TypeCode = (CompTypeCodes.Components)etComps.CombinedDet;
        }
        else if (k.Optical)
        {
          comp.TypeCode = (CompTypeCodes.Components)etComps.SmokeDetector;
        }
        else if (k.Thermal)
        {
          comp.TypeCode = (CompTypeCodes.Components)etComps.HeatDetector;
        }
        else
        {
          MessageBox.Show(this, String.Format(Strings.SRDTypeConfigFormSkipped, comp.FullName), Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
      // Re-reads the components from the manager, so the grid shows the type codes as they are now
      // stored.
      this.Reset();
    }

    private void Reset()
    {
      this._components.Clear();
      IEnumerable<Component> all = this._dataManager.Device.Components.Ordinary;
      IEnumerable<Component> srds = all.Where(c => CompTypeCodes.IsSRD(c.TypeCode));
      foreach (Component c in srds)
      {
        this._components.Add(new SRDTypeConfigComponent(c));
      }
      this._view.Refresh();
      this.srdConfigGrid.AutoResizeColumns();
    }

    private void allButton_Click(object sender, EventArgs e)
    {
      // Opens the bulk menu at the button's top-left corner.
      this.allContextMenuStrip.Show((Control)sender, 0, 0);
    }

    private void toggleButton_Click(object sender, EventArgs e)
    {
      // Only check box cells, from the Optic and Thermal columns, are flipped; any other selected
      // cells are skipped.
      DataGridViewSelectedCellCollection cells = this.srdConfigGrid.SelectedCells;
      DataGridViewCheckBoxCell checkCell;
      foreach (Object o in cells)
      {
        if (o is DataGridViewCheckBoxCell)
        {
          checkCell = o as DataGridViewCheckBoxCell;
          checkCell.Value = !((Boolean)checkCell.Value);
        }
      }
    }

    private void allOToolStripMenuItem_Click(object sender, EventArgs e)
    {
      foreach (SRDTypeConfigComponent c in this._components)
      {
        // Optical is set first, so clearing Thermal next never leaves both flags false.
        c.Optical = true;
        c.Thermal = false;
      }
    }

    private void allTToolStripMenuItem_Click(object sender, EventArgs e)
    {
      foreach (SRDTypeConfigComponent c in this._components)
      {
        // Clearing Optical first already forces Thermal on, so the following assignment changes
        // nothing; the pair never passes through both false.
        c.Optical = false;
        c.Thermal = true;
      }
    }

    private void allOTToolStripMenuItem_Click(object sender, EventArgs e)
    {
      foreach (SRDTypeConfigComponent c in this._components)
      {
        // Setting both to true cannot trigger either forcing rule, since those act only when a
        // flag is cleared.
        c.Optical = true;
        c.Thermal = true;
      }
    }
  }
}
