/*
 * Builds a new device by creating its signal and event log stores, its zone, alarm group and
 * component lists, and copies of the default parameters and project. Change handlers are attached
 * so that changes inside these parts can be reported through this object's PropertyChanged. The
 * central component that is passed in becomes the first component and is bound to this device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using QuaraTro;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;
using QuaraTro.SystemDefs.TELVENIA;

using TELVENIA.Device.Components;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Types;
using TELVENIA.Device.EventLogV3;


namespace TELVENIA.Device {
partial class Base:INotifyPropertyChanged
    {
    protected Base(CentralComponent cc)
    {
      SignalStore = new SignalStore();
      SignalStore.PropertyChanged += new PropertyChangedEventHandler(SignalStorePropertyChanged);

      EventLogStoreV3       = new EventLogStoreV3();
      EventLogLastImportedId = 255;

      PhysicalZones = new SerializableBindingList<PhysicalZone>();
      PhysicalZones.ListChanged += new ListChangedEventHandler(PhysicalZonesListChanged);

      InitSounderLineStatus();


      VirtualZones = new SerializableBindingList<VirtualZone>();
      VirtualZones.ListChanged += new ListChangedEventHandler(VirtualZonesListChanged);

      AllZones = new SerializableBindingList<Zone>();
      ActiveZones = new SerializableBindingList<Zone>();

      AllParents = new SerializableBindingList<Component>();

      AlarmGroups = new SerializableBindingList<AlarmGroup>();
      AlarmGroups.ListChanged += new ListChangedEventHandler(AlarmGroupsListChanged);

      // Cloning keeps the shared defaults untouched, and each parameter is then pointed back at
      // the cloned set rather than at the defaults.
      Parameters = DefaultParameters.Clone();
      foreach (DeviceParameter par in Parameters.Parameters)
        {
        par.AllParameters = Parameters;
        }
      Parameters.PropertyChanged += new PropertyChangedEventHandler(ParametersPropertyChanged);

      Project = DefaultProject.Clone();


      NullParent = new NullParent();
      NullParent.Device = this;

      CentralComponent = cc;
      CentralComponent.Device = this;

      // Parameters must already be set here, because the component and repeater limits of the list
      // are read from them.
      var components = new ComponentList(this,
                                         new List<Component>(256),
                                         (uint)Parameters.GetParameter<Parameter.System.MaxComponents>().Value,
                                         (uint)Parameters.GetParameter<Parameter.System.MaxRepeaters>().Value);
      // The central component is added before the ListChanged handler is attached, so adding it
      // does not call ComponentsListChanged.
      components.Add(CentralComponent);
      Components = components;
      Components.ListChanged += new ListChangedEventHandler(ComponentsListChanged);

      UpdateAllParents();

      DeviceNeedsStartingOperation = true;
      ClearComponentsNeedData();

      FileDate = DateTime.Now;
      ServerSynchronisationDate = DateTime.MinValue;
      GeneralResetInProgress = false;
      OperationJournal = new List<OperationJournalEntry>();
    }

    void SignalStorePropertyChanged(object sender,PropertyChangedEventArgs e)
    {
      // Any change in the signal store, whatever property it names, is reported as a change of
      // SignalStore as a whole.
      RaisePropertyChanged("SignalStore");
    }
    }
}
