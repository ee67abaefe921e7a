/*
 * Wraps a device Component for display and binding in the GUI. Most properties forward to the
 * wrapped component, while the icon, type name, fore colour and display parent are derived from
 * it. The constructor subscribes to the component's PropertyChanged and to
 * Program.OnIsHomeChanged, and the finalizer detaches both handlers. Selected change notifications
 * are relayed as this object's own, with the derived properties added, and every notification goes
 * through the invoker so it is raised on the invoker's thread when needed.
 */
namespace TELVENIA.GUI
{
  using QuaraTro.Utilities.Shared;
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using TELVENIA.Device;
  using Component = TELVENIA.Device.Component;

  internal class DisplayComponent : INotifyPropertyChanged
  {
    // attributes

    private static readonly Color sDisabledColor = SystemColors.GrayText;
    /// <summary>
    /// Enabled components get Color.Empty from ForeColor rather than a concrete colour.
    /// </summary>
    private static readonly Color sDefaultColor  = Color.Empty;

    /// <summary>
    /// Used only by RaisePropertyChanged to move notifications onto the invoker's thread.
    /// </summary>
    private readonly IInvokeHandler mInvoker;

    private readonly Component mOriginalComponent;
    /// <summary>
    /// The other display wrappers, used to find this wrapper's DisplayParent and to notify children
    /// when this component is renamed; DisplayParent returns null when this is null.
    /// </summary>
    private readonly IEnumerable<DisplayComponent> mOtherComponents;

    // constructor

    public DisplayComponent( IInvokeHandler a_invoker, Component a_original_component, IEnumerable<DisplayComponent> a_other_components )
    {
      mInvoker           = a_invoker;

      mOriginalComponent = a_original_component;
      mOtherComponents   = a_other_components;

      mOriginalComponent.PropertyChanged += mOriginalComponent_PropertyChanged;
      Program.OnIsHomeChanged            += Program_OnIsHomeChanged;
    }

    // destructor

    ~DisplayComponent()
    {
      mOriginalComponent.PropertyChanged -= mOriginalComponent_PropertyChanged;
      Program.OnIsHomeChanged            -= Program_OnIsHomeChanged;
    }

    // properties

    public Component OriginalComponent { get { return mOriginalComponent; } }

    public Component.NumericallySortableDisplayId SortableDisplayId { get { return mOriginalComponent.SortableDisplayId; } }

    public uint PhysicalId { get { return mOriginalComponent.PhysicalId; } }

    public Icon    Icon       { get { return GetIcon     (this.OriginalComponent); } }
    /// <summary>
    /// Each read creates a new 16x16 Icon from Icon and converts it to a new Bitmap.
    /// </summary>
    public Bitmap  SmallIcon  { get { return new Icon    (  this.Icon,  16, 16 ).ToBitmap( ); } }

    /// <summary>
    /// TypeName and ShortTypeName return the same text.
    /// </summary>
    public string  TypeName      { get { return this.ShortTypeName; } }
    public string  ShortTypeName { get { return GetTypeName( this.OriginalComponent ); } }

    public Component.AlarmIndicationStatusEnum AlarmIndicationStatus { get { return mOriginalComponent.AlarmIndicationStatus; } }

    public string Name
    {
      get { return mOriginalComponent.Name; }

      set { mOriginalComponent.Name = value; }
    }

    public string FullName { get { return mOriginalComponent.FullName; } }

    public string Comment
    {
      get { return mOriginalComponent.Comment; }

      set { mOriginalComponent.Comment = value; }
    }

    public Zone Zone
    {
      get { return mOriginalComponent.Zone; }

      set { mOriginalComponent.Zone = value; }
    }

    public uint MainEnergyPercent   { get { return mOriginalComponent.MainEnergyPercent;   } }
    public uint BackupEnergyPercent { get { return mOriginalComponent.BackupEnergyPercent; } }
    public uint EnergyPercent       { get { return mOriginalComponent.EnergyPercent;       } }

    public Device.Types.SignalNoisePair CurrentSignalNoisePair   { get { return mOriginalComponent.CurrentSignalNoisePair; } }
    public Device.Types.SignalNoisePair ReferenceSignalNoisePair { get { return mOriginalComponent.ReferenceSignalNoisePair; } }

    public IParent Parent
    {
      get { return mOriginalComponent.Parent; }

      set { mOriginalComponent.Parent = value; }
    }

    public Device.Types.PrioInfo PrioInfo { get { return mOriginalComponent.PrioInfo; } }

    public string StatusString { get { return mOriginalComponent.StatusString; } }

    public bool ShowBattery { get { return mOriginalComponent.ShowBattery; } }

    public string SoftwareVersion { get { return mOriginalComponent.SoftwareVersion; } }

    public bool Enabled { get { return mOriginalComponent.Enabled; } }

    public Color ForeColor
    {
      get
      {
        // Disabled components are drawn in the system grey text colour.
        if( this.mOriginalComponent.Enabled == false )
          return sDisabledColor;
        else
          return sDefaultColor;
      }
    }

    public DisplayComponent DisplayParent
    {
      get
      {
        if( this.mOtherComponents == null )
          return null;

        // Linear search that compares each wrapper's original component by reference with this
        // component's Parent; it returns null when no wrapper matches.
        return this.mOtherComponents.FirstOrDefault( oc => oc.OriginalComponent == this.Parent );
      }
    }

    /// <summary>
    /// Maps the type code to an icon resource. The three I/O module codes share one icon, and so do
    /// the three SRD codes. HFM depends on Program.IsHome, and any unknown code falls back to
    /// QMark.
    /// </summary>
    public static Icon GetIcon( Component a_component )
    {
      switch( a_component.TypeCode )
      {
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.Central:               return TELVENIA.GUI.Properties.Resources.CentralIcon;
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.HFM:                   return Program.IsHome ? TELVENIA.GUI.Properties.Resources.PointIconHFM_Hausalarm : TELVENIA.GUI.Properties.Resources.PointIconHFM;
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.IOModule:
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.IModule:
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.OModule:               return TELVENIA.GUI.Properties.Resources.PointIconIOModule;
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.MCP:                   return TELVENIA.GUI.Properties.Resources.PointIconMCP;
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.Repeater:              return TELVENIA.GUI.Properties.Resources.PointIconRepeater;
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.RepeaterLight:         return TELVENIA.GUI.Properties.Resources.PointIconRepeaterLight;
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.Sounder:               return TELVENIA.GUI.Properties.Resources.PointIconSounder;
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_O:
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_T:
        case QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.SRD_OT:                return TELVENIA.GUI.Properties.Resources.PointIconSRD4000;
        default:                                                                      return TELVENIA.GUI.Properties.Resources.QMark;
      }
    }

    /// <summary>
    /// For a Central in home mode the name is a fixed localized string. Otherwise the
    /// central-specific type code is used, so a Central-coded component that is not a
    /// CentralComponent would throw InvalidCastException at the cast. All other components use
    /// their plain type code. Unlike GetIcon, this method reads Program.DeviceIsHome.
    /// </summary>
    public static string GetTypeName( Component a_component )
    {
      if( a_component.TypeCode == QuaraTro.SystemDefs.TELVENIA.TypeCodes.Components.Central )
      {
        if( Program.DeviceIsHome == true )
          return Strings.ComponentShortNameCentralHausalarm;
        else
          return QuaraTro.SystemDefs.TELVENIA.TypeCodes.GetLocalizedShortName( ( ( TELVENIA.Device.Components.CentralComponent ) a_component ).GetTypeCodeCentral( ) );
      }
      else
        return QuaraTro.SystemDefs.TELVENIA.TypeCodes.GetLocalizedShortName( a_component.TypeCode );
    }

    private void mOriginalComponent_PropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      // The cases that end in break fall through to re-raise the same property name below. Type
      // name changes first raise Icon and SmallIcon, Enabled first raises ForeColor, and Name may
      // first notify children. Names not listed are dropped by the return in the default case.
      switch( e.PropertyName )
      {
        case "TypeName":
        case "ShortTypeName":
          this.RaisePropertyChanged( "Icon" );
          this.RaisePropertyChanged( "SmallIcon" );
          break;

        case "Enabled":
          this.RaisePropertyChanged( "ForeColor" );
          break;

        case "Name":
          if( this.mOriginalComponent is IParent )
          {
            // The matching children are copied into a list before any notification is raised. Each
            // child whose Parent is this component by reference then raises Parent, so views show
            // the new parent name. For example, renaming a central with two child wrappers raises
            // Parent twice and then Name once.
            List<DisplayComponent> components = this.mOtherComponents.Where( oc => oc.Parent == this.mOriginalComponent ).ToList( );

            foreach( DisplayComponent component in components )
              component.RaisePropertyChanged( "Parent" );
          }
          break;

        case "SortableDisplayId":
        case "PhysicalId":
        case "AlarmIndicationStatus":
        case "FullName":
        case "Comment":
        case "Zone":
        case "MainEnergyPercent":
        case "BackupEnergyPercent":
        case "EnergyPercent":
        case "CurrentSignalNoisePair":
        case "ReferenceSignalNoisePair":
        case "Parent":
        case "PrioInfo":
        case "StatusString":
        case "SoftwareVersion":
          break;

        default:
          return;
      }

      this.RaisePropertyChanged( e.PropertyName );
    }

    /// <summary>
    /// The home flag can change the HFM icon and the central's type name, so all four derived
    /// display properties are re-announced.
    /// </summary>
    private void Program_OnIsHomeChanged( )
    {
      this.RaisePropertyChanged( "Icon" );
      this.RaisePropertyChanged( "SmallIcon" );
      this.RaisePropertyChanged( "TypeName" );
      this.RaisePropertyChanged( "ShortTypeName" );
    }

    public override string ToString( )
    {
      return this.FullName;
    }

    public override int GetHashCode( )
    {
      // The hash code is the wrapped component's Id converted to int.
      return ( int ) this.OriginalComponent.Id;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged( string a_property_name )
    {
      // When called from another thread, the call re-enters itself through Invoke, and on the
      // invoker's thread it then takes the else branch. The null check skips raising when there
      // are no subscribers.
      if( this.mInvoker.InvokeRequired == true )
        this.mInvoker.Invoke( new Action( ( ) => this.RaisePropertyChanged( a_property_name ) ) );
      else
      {
        if( this.PropertyChanged != null )
          this.PropertyChanged( this, new PropertyChangedEventArgs( a_property_name ) );
      }
    }
  }
}
