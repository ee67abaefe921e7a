/*
 * Keeps the in-memory model of one installation: its components, zones, alarm groups, device
 * parameters, project data, signal store and event log. It keeps that model in step with a live
 * CommunicationManager and with project files. Incoming frames are turned into model changes that
 * run through BeginInvoke, so a host can marshal them onto its own thread via SetInvokers. List
 * and parameter change handlers record whether the whole device or single components owe a
 * starting operation. SyncData and GeneralReset push the model to the device, and Serialize and
 * Deserialize write and read a gzip-compressed BinaryFormatter image. OnDeserialized then restores
 * the event wiring that is not stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

using QuaraTro.Properties;
using QuaraTro.Utilities;
using QuaraTro.Utilities.Shared;

using TELVENIA.Device.Components;
using TELVENIA.Device.Connection;
using TELVENIA.Device.EventLogV3;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Types;

using Commands = TELVENIA.Device.Connection.Commands;
using ProjectProps = TELVENIA.Device.Project;
using SysDefs = QuaraTro.SystemDefs.TELVENIA;


namespace TELVENIA.Device {
[Serializable]
public abstract partial class Base
    {
    /// <summary>
    /// Cache filled on first use of DefaultParameters; it is not serialized, so a loaded device
    /// rebuilds it lazily.
    /// </summary>
    [NonSerialized]
    PropertyCustomCollection _defaultParameters;
    [NonSerialized]
    PropertyCustomCollection _defaultProject;
    /// <summary>
    /// Read only by Deserialize, which folds a true value into _deviceNeedsStartingOperation and
    /// then resets this field to false.
    /// </summary>
    bool _needsStartingOperation;

    public SerializableBindingList<PhysicalZone> PhysicalZones;
    public SerializableBindingList<LineStatus> SounderLineStatus;
    public SerializableBindingList<VirtualZone> VirtualZones;
    /// <summary>
    /// AllZones and ActiveZones are derived lists that UpdateAllZonesList clears and refills from
    /// PhysicalZones and VirtualZones, so edits made to them directly are lost on the next zone
    /// change.
    /// </summary>
    public SerializableBindingList<Zone> AllZones;
    public SerializableBindingList<Zone> ActiveZones;
    public ComponentList Components;
    public SerializableBindingList<AlarmGroup> AlarmGroups;
    public PropertyCustomCollection Parameters;
    public PropertyCustomCollection Project;
    /// <summary>
    /// Rebuilt by UpdateAllParents on every component list change, with NullParent always at index
    /// 0 followed by the current parents.
    /// </summary>
    public SerializableBindingList<Component> AllParents;
    public SignalStore SignalStore;
    /// <summary>
    /// Filled only by loaded files; OnDeserialized copies its entries into EventLogStoreV3 and then
    /// sets it to null.
    /// </summary>
    public EventLogStore EventLogStoreV2;
    public EventLogStoreV3 EventLogStoreV3;
    public byte EventLogLastImportedId;
    public DateTime FileDate;
    public DateTime ServerSynchronisationDate;
    public List<OperationJournalEntry> OperationJournal;

    /// <summary>
    /// The four invoke delegates come from SetInvokers and are not serialized; while one is null,
    /// the matching Invoke or BeginInvoke runs the delegate directly on the calling thread.
    /// </summary>
    [NonSerialized]
    InvokeDelegate _invokeDelegate;
    [NonSerialized]
    InvokeArgsDelegate _invokeArgsDelegate;
    [NonSerialized]
    BeginInvokeDelegate _beginInvokeDelegate;
    [NonSerialized]
    BeginInvokeArgsDelegate _beginInvokeArgsDelegate;
    [NonSerialized]
    CommunicationManager _commManager;

    /// <summary>
    /// Starts true, so a newly constructed device reports that it needs a starting operation until
    /// ClearNeedsStartingOperation is called.
    /// </summary>
    bool _deviceNeedsStartingOperation = true;
    /// <summary>
    /// LogIds of non-central components whose data still has to be sent; any entry makes
    /// NeedsStartingOperation true even when the device flag is false.
    /// </summary>
    HashSet<LogId> _componentNeedsData = new HashSet<LogId>();

    /// <summary>
    /// Headers that Deserialize compares against the first four bytes. After _compressMagic the
    /// gzip body starts at offset 4. After _newVersionMagic comes _fileFormatVersion as a
    /// little-endian Int32, then the gzip body at offset 8. Serialize always writes the second
    /// form.
    /// </summary>
    static byte[] _compressMagic = new byte[] { 233, 102, 129, 130 };
    static byte[] _newVersionMagic = new byte[] { 108, 201, 179, 118 };
    static byte[] _fileFormatVersion = MiscUtil.Conversion.EndianBitConverter.Little.GetBytes((int)1);

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local first, so an unsubscribe between the null check and the
    /// call cannot leave a null delegate to invoke.
    /// </summary>
    protected void RaisePropertyChanged(string info)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if(handler != null)
        {
        handler(this,new PropertyChangedEventArgs(info));
        }
    }

    /// <summary>
    /// Raised by the communication manager so a frame can take this device as its decoder context
    /// before its fields are read.
    /// </summary>
    void _commManager_InitDecoderContextNeeded(Frame frame)
    {
      frame.InitDecoderContext(this);
    }

    /// <summary>
    /// The log entry is built on the receiving thread, and only the store update is queued through
    /// BeginInvoke. Any exception is dropped, so a failing log entry never interrupts frame
    /// reception.
    /// </summary>
    void _commManager_LogFrameReceived(Frame frame)
    {
      try
        {
        var entry = new EventLogEntryFrame(this,DateTime.Now,frame.OriginalData,EventLogEntryBase.DirectionEnum.Received,frame.DecoderContext);
        BeginInvoke(new MethodInvoker(() => EventLogStoreV3.Add(entry,true)));
        }
      catch(Exception)
        {
        }
    }

    /// <summary>
    /// Same path as received frames but without the try block, so an exception while building the
    /// entry reaches the communication manager's caller.
    /// </summary>
    void _commManager_LogFrameSent(Frame frame)
    {
      var entry = new EventLogEntryFrame(this,DateTime.Now,frame.OriginalData,EventLogEntryBase.DirectionEnum.Sent,frame.DecoderContext);
      BeginInvoke(new MethodInvoker(() => EventLogStoreV3.Add(entry,true)));
    }

    /// <summary>
    /// Dispatches on the frame's runtime type. Each matching branch queues its model update through
    /// BeginInvoke, so components, zones and State are changed on the invoker's thread. Updates
    /// that name a LogId not in Components are ignored. Exceptions inside the queued work go to
    /// LogException, and the outer catch drops errors raised while dispatching.
    /// </summary>
    void CommManagerFrameReceived(Frame frame)
    {
      try
        {
        var scsframe = frame as Commands.SetComponentStatus;
        if(scsframe != null)
          {
          BeginInvoke(new MethodInvoker(() =>
            {
            try
              {
              if(!Components.Contains(scsframe.FieldLogId))
                return;
              ComponentStatus added = scsframe.FieldStatusAdd;
              ComponentStatus removed = scsframe.FieldStatusRemove;
              Component comp = Components[scsframe.FieldLogId];
              // Components that are not repeaters, mains repeaters, IO modules or gateways report
              // energy-source faults as battery flags instead.
              if(comp.TypeCode != SysDefs.TypeCodes.Components.Repeater &&
                 comp.TypeCode != SysDefs.TypeCodes.Components.RepeaterMains &&
                 comp.TypeCode != SysDefs.TypeCodes.Components.IOModule &&
                 comp.TypeCode != SysDefs.TypeCodes.Components.Gateway)
                {
                var energyFaults = ComponentStatus.ComponentStatusFlags.FaultMainEnergySource | ComponentStatus.ComponentStatusFlags.FaultBackupEnergySource;
                // When Has reports the combined energy faults, they are swapped for
                // FaultBatteryLowAny. The two checks below then turn a main or backup fault bit
                // that is still present into WarningBatteryBS.
                if(added.Has(energyFaults))
                  {
                  added.Remove(energyFaults);
                  added.Add(ComponentStatus.ComponentStatusFlags.FaultBatteryLowAny);
                  }
                if(added.Has(ComponentStatus.ComponentStatusFlags.FaultMainEnergySource))
                  {
                  added.Remove(ComponentStatus.ComponentStatusFlags.FaultMainEnergySource);
                  added.Add(ComponentStatus.ComponentStatusFlags.WarningBatteryBS);
                  }
                if(added.Has(ComponentStatus.ComponentStatusFlags.FaultBackupEnergySource))
                  {
                  added.Remove(ComponentStatus.ComponentStatusFlags.FaultBackupEnergySource);
                  added.Add(ComponentStatus.ComponentStatusFlags.WarningBatteryBS);
                  }
                // The removed set keeps its original fault bits and only gains the mapped flags,
                // so clearing works whether the component currently holds the raw or the mapped
                // form.
                if(removed.Has(energyFaults))
                  removed.Add(ComponentStatus.ComponentStatusFlags.FaultBatteryLowAny);
                if(removed.Has(ComponentStatus.ComponentStatusFlags.FaultMainEnergySource))
                  removed.Add(ComponentStatus.ComponentStatusFlags.WarningBatteryBS);
                if(removed.Has(ComponentStatus.ComponentStatusFlags.FaultBackupEnergySource))
                  removed.Add(ComponentStatus.ComponentStatusFlags.WarningBatteryBS);
                }
              // While the device is in Maintenance, an incoming AutomaticAlarmTest flag is never
              // set on the component.
              if(State.HasFlag(Commands.OperationalStatusValue.Maintenance))
                {
                added.Remove(ComponentStatus.ComponentStatusFlags.AutomaticAlarmTest);
                }
              // Only bits allowed by the OpticalSignalFilter parameter, plus Startup, survive in
              // the added set. Alarm-mask bits are stripped from the removed set, so in this file
              // only a ResetCentral frame clears alarms.
              added.Filter(Parameters.GetParameter<Parameter.Signalling.OpticalSignalFilter>().CastedValue | ComponentStatus.ComponentStatusFlags.Startup);
              removed.Remove(ComponentStatus.AlarmMask);
              // Add runs before Remove, so a flag that appears in both sets ends up cleared.
              comp.ComponentStatus.Add(added.Flags);
              comp.ComponentStatus.Remove(removed.Flags);
              }
            catch(Exception ex)
              {
              LogException(ex);
              }
            }));
          }

        var scvframe = frame as Commands.SetComponentValue;
        if(scvframe != null)
          {
          BeginInvoke(new MethodInvoker(() =>
            {
            try
              {
              if(!Components.Contains(scvframe.FieldLogId))
                return;
              Component comp = Components[scvframe.FieldLogId];
              switch(scvframe.FieldValueId)
                {
                case Commands.SetComponentValue.ComponentValueId.SignalStrength:
                  // A signal value is only stored together with the parent's average noise;
                  // without a current store the frame is ignored, and without noise a text is
                  // logged and the value is dropped.
                  if(SignalStore.Current == null)
                    return;
                  SignalStrength noise = SignalStore.Current.GetAverageNoise(comp.Parent);
                  if(noise == null)
                    {
                    _commManager.DoLogText(Strings.ErrorSignalStrengthNoNoise);
                    return;
                    }
                  comp.CurrentSignalNoisePair = new SignalNoisePair() { Noise = noise, Signal = (SignalStrength)scvframe.FieldValueSigned };
                  break;
                case Commands.SetComponentValue.ComponentValueId.Battery1Percent:
                  comp.MainEnergyPercent = scvframe.FieldValue;
                  break;
                case Commands.SetComponentValue.ComponentValueId.Battery2Percent:
                  comp.BackupEnergyPercent = scvframe.FieldValue;
                  break;
                }
              }
            catch(Exception ex)
              {
              LogException(ex);
              }
            }));
          }

        var scv2frame = frame as Commands.SetComponentValueV2;
        if(scv2frame != null)
          {
          BeginInvoke(new MethodInvoker(() =>
            {
            try
              {
              // An empty payload is rejected before any field is read.
              if(frame.Payload.Length == 0)
                return;
              if(!Components.Contains(scv2frame.FieldSourceId))
                return;
              Component comp = Components[scv2frame.FieldSourceId];
              switch(scv2frame.FieldComponentValueType)
                {
                case Commands.SetComponentValueV2.ComponentValueType.SignalStrengthAndAmplifier:
                  if(SignalStore.Current == null)
                    return;
                  // A component that WasRegisteredRecently reports as such keeps its signal pair
                  // unchanged for this frame type.
                  if(comp.WasRegisteredRecently())
                    return;
                  SignalStrength noise = SignalStore.Current.GetAverageNoise(comp.Parent);
                  if(noise == null)
                    {
                    _commManager.DoLogText(Strings.ErrorSignalStrengthNoNoise);
                    return;
                    }
                  comp.CurrentSignalNoisePair = new SignalNoisePair() { Noise = noise, Signal = scv2frame.FieldSignalStrength };
                  break;
                case Commands.SetComponentValueV2.ComponentValueType.BatteryValues:
                  comp.MainEnergyPercent = scv2frame.FieldPrimaryBatteryPercent;
                  comp.BackupEnergyPercent = scv2frame.FieldSecondaryBatteryPercent;
                  // Only a Sounder takes the third voltage, and a reported value equal to 20 is
                  // not written to it.
                  if(scv2frame.FieldTertiaryBatteryVoltage != 20f && comp is Sounder)
                    {
                    ((Sounder)comp).SounderEnergyVoltage = scv2frame.FieldTertiaryBatteryVoltage;
                    }
                  break;
                case Commands.SetComponentValueV2.ComponentValueType.VersionAndFeatures:
                  // A source LogId of zero leaves SoftwareVersion unchanged; any other id gets the
                  // version formatted as text.
                  if(scv2frame.FieldSourceId != (LogId)(byte)0)
                    {
                    comp.SoftwareVersion = string.Format("{0}",scv2frame.FieldVersion);
                    }
                  break;
                }
              }
            catch(Exception ex)
              {
              LogException(ex);
              }
            }));
          }

        var csframe = frame as Commands.CentralStatus;
        if(csframe != null)
          {
          // The whole central status is replaced by the frame's value, not merged.
          BeginInvoke(new MethodInvoker(() => { CentralComponent.CentralStatus = csframe.FieldStatus; }));
          }

        // Clears only the alarm-mask flags on every component that has a status, so faults and
        // warnings stay set.
        if(frame is Commands.ResetCentral)
          {
          BeginInvoke(new MethodInvoker(() =>
            {
            foreach(Component comp in Components.Where(c => c.ComponentStatus != null))
              {
              comp.ComponentStatus.Remove(ComponentStatus.AlarmMask);
              }
            }));
          }

        var lsframe = frame as Commands.LineStatus;
        if(lsframe != null)
          {
          BeginInvoke(new MethodInvoker(() =>
            {
            foreach(KeyValuePair<LineStatus.LineEnum,LineStatus.LineStatusFlags> entry in lsframe.FieldStatus)
              {
              switch(entry.Key)
                {
                case LineStatus.LineEnum.SensorLine1:
                  if(PhysicalZones.Count > 0)
                    PhysicalZones[0].LineStatus = entry.Value;
                  break;
                case LineStatus.LineEnum.SensorLine2:
                  if(PhysicalZones.Count > 1)
                    PhysicalZones[1].LineStatus = entry.Value;
                  break;
                case LineStatus.LineEnum.SensorLine3:
                  if(PhysicalZones.Count > 2)
                    PhysicalZones[2].LineStatus = entry.Value;
                  break;
                case LineStatus.LineEnum.SensorLine4:
                  if(PhysicalZones.Count > 3)
                    PhysicalZones[3].LineStatus = entry.Value;
                  break;
                case LineStatus.LineEnum.SounderLine1:
                  if(SounderLineStatus.Count > 0)
                    SounderLineStatus[0].Status = entry.Value;
                  break;
                case LineStatus.LineEnum.SounderLine2:
                  if(SounderLineStatus.Count > 1)
                    SounderLineStatus[1].Status = entry.Value;
                  break;
                }
              }
            }));
          }

        var osframe = frame as Commands.OperationalStatus;
        if(osframe != null)
          {
          BeginInvoke(new MethodInvoker(() =>
            {
            // State is replaced as a whole; RTCBatteryFailed follows the PanelRTCBatteryFail bit
            // of the new value.
            State = osframe.FieldStatus;
            CentralComponent.RTCBatteryFailed = (State & Commands.OperationalStatusValue.PanelRTCBatteryFail) != 0;
            }));
          }
        }
      catch(Exception)
        {
        }
    }

    /// <summary>
    /// Only adds and deletes change which zones exist, so only they rebuild AllZones and
    /// ActiveZones.
    /// </summary>
    void PhysicalZonesListChanged(object sender,ListChangedEventArgs e)
    {
      switch(e.ListChangedType)
        {
        case ListChangedType.ItemAdded:
        case ListChangedType.ItemDeleted:
          UpdateAllZonesList();
          break;
        }
      RaisePropertyChanged("PhysicalZones");
    }

    void SounderLineStatus_ListChanged(object sender,ListChangedEventArgs e)
    {
      RaisePropertyChanged("SounderLineStatus");
    }

    /// <summary>
    /// ItemChanged also rebuilds the lists here, because a virtual zone's Active value decides
    /// whether it appears in ActiveZones.
    /// </summary>
    void VirtualZonesListChanged(object sender,ListChangedEventArgs e)
    {
      switch(e.ListChangedType)
        {
        case ListChangedType.ItemAdded:
        case ListChangedType.ItemDeleted:
        case ListChangedType.ItemChanged:
          UpdateAllZonesList();
          break;
        }
      RaisePropertyChanged("VirtualZones");
    }

    /// <summary>
    /// List-change events are switched off while the list is refilled, so bound views get one
    /// ResetBindings instead of one event per item. The finally block switches them back on even if
    /// enumerating the parents throws.
    /// </summary>
    void UpdateAllParents()
    {
      try
        {
        AllParents.RaiseListChangedEvents = false;
        AllParents.Clear();
        AllParents.Add(NullParent);
        foreach(Component parent in Components.Parents.Cast<Component>())
          {
          AllParents.Add(parent);
          }
        }
      finally
        {
        AllParents.RaiseListChangedEvents = true;
        AllParents.ResetBindings();
        }
    }

    /// <summary>
    /// Every change rebuilds AllParents. An edit to a structural property marks either the whole
    /// device (for a parent) or just that component as needing data. Status-only properties return
    /// early, so frequent status updates never raise the Components property change.
    /// </summary>
    void ComponentsListChanged(object sender,ListChangedEventArgs e)
    {
      UpdateAllParents();
      if(e.ListChangedType == ListChangedType.ItemChanged)
        {
        string propName = e.PropertyDescriptor == null ? string.Empty : e.PropertyDescriptor.Name;
        switch(propName)
          {
          case "Features":
          case "Zone":
          case "Parent":
          case "PrioInfo":
          case "Enabled":
          case "TypeCode":
            try
              {
              // ElementAt uses the event index; an index no longer in range is ignored rather than
              // thrown.
              Component comp = Components.ElementAt(e.NewIndex);
              if(comp.IsParent)
                DeviceNeedsStartingOperation = true;
              else
                SetComponentNeedsData((LogId)comp.Id,true);
              }
            catch(ArgumentOutOfRangeException)
              {
              }
            break;
          case "AlarmGroups":
          case "AlarmIndicationStatus":
          case "LocalAlarmIndicationStatus":
            try
              {
              Component comp = Components.ElementAt(e.NewIndex);
              if(!comp.IsParent)
                SetComponentNeedsData((LogId)comp.Id,true);
              }
            catch(ArgumentOutOfRangeException)
              {
              }
            break;
          case "CentralStatus":
          case "ComponentStatus":
          case "StatusString":
            return;
          }
        // Moving a parent changes the parent hierarchy, so parent ids are numbered again.
        if(propName == "Parent" && Components[e.NewIndex].IsParent)
          {
          UpdateParentIds();
          }
        }
      else if(e.ListChangedType == ListChangedType.ItemAdded)
        {
        // A new parent renumbers parent ids and requires a device-wide starting operation; a new
        // ordinary component only marks its own LogId. Any exception here is dropped.
        try
          {
          Component comp = Components.ElementAt(e.NewIndex);
          if(comp.IsParent)
            {
            UpdateParentIds();
            DeviceNeedsStartingOperation = true;
            }
          else
            {
            SetComponentNeedsData((LogId)comp.Id,true);
            }
          }
        catch
          {
          }
        }
      else if(e.ListChangedType == ListChangedType.ItemDeleted)
        {
        // A delete event does not carry the removed item, so pending LogIds are checked against
        // the components that remain. They are gathered first because SetComponentNeedsData
        // changes the set being enumerated.
        UpdateParentIds();
        var removedIds = new HashSet<LogId>();
        foreach(LogId id in _componentNeedsData)
          {
          if(!Components.Contains(id))
            removedIds.Add(id);
          }
        foreach(LogId id in removedIds)
          {
          SetComponentNeedsData(id,false);
          }
        }
      RaisePropertyChanged("Components");
    }

    void AlarmGroupsListChanged(object sender,ListChangedEventArgs e)
    {
      RaisePropertyChanged("AlarmGroups");
    }

    /// <summary>
    /// Parameters are keyed by their type's full name, so the changed parameter is identified by
    /// comparing that name with typeof(...).FullName.
    /// </summary>
    void ParametersPropertyChanged(object sender,PropertyChangedEventArgs e)
    {
      if(e.PropertyName == typeof(Parameter.System.MaxComponents).FullName)
        {
        Components.MaxComponents = (uint)Parameters[e.PropertyName].Value;
        }
      else if(e.PropertyName == typeof(Parameter.System.MaxRepeaters).FullName)
        {
        Components.MaxRepeaters = (uint)Parameters[e.PropertyName].Value;
        }
      else if(e.PropertyName == typeof(Parameter.System.SerialNumber).FullName)
        {
        ((Component)CentralParent).PhysicalId = Parameters.GetParameter<Parameter.System.SerialNumber>().CastedValue;
        }
      else if(e.PropertyName == typeof(Parameter.System.Norm).FullName)
        {
        var norm = (Parameter.System.Norm)Parameters[e.PropertyName];
        // A norm with a non-zero code resets every ordinary component to all alarm groups and puts
        // SRD4000 indications back to their defaults; code 0 changes nothing here.
        if(norm.CodeValue != 0)
          {
          foreach(Component comp in Components.Ordinary)
            {
            comp.AlarmGroups = AGroups.All;
            comp.AlarmGroupsCentral = AGroups.All;
            var srd = comp as SRD4000;
            if(srd != null)
              {
              srd.AlarmIndicationEnabled = SRD4000.DefaultAlarmIndicationEnabled;
              srd.LocalAlarmIndicationEnabled = SRD4000.DefaultLocalAlarmIndicationEnabled;
              }
            }
          }
        }
      else if(e.PropertyName == typeof(Parameter.System.HomeEditionFeatures).FullName)
        {
        // Turning home edition on assigns the home alarm groups; HFM and MCP report manually, all
        // others automatically. Turning it off leaves the current groups as they are.
        bool homeEdition = Parameters.GetParameter<Parameter.System.HomeEditionFeatures>().CastedValue;
        foreach(Component comp in Components.Ordinary)
          {
          if(homeEdition)
            {
            comp.AlarmGroups = AGroups.HomeReact;
            if(comp is HFM || comp is MCP)
              comp.AlarmGroupsCentral = AGroups.HomeReportManual;
            else
              comp.AlarmGroupsCentral = AGroups.HomeReportAutomatic;
            }
          var srd = comp as SRD4000;
          if(srd != null && homeEdition)
            {
            srd.AlarmIndicationEnabled = SRD4000.HomeAlarmIndicationEnabled;
            srd.LocalAlarmIndicationEnabled = SRD4000.HomeLocalAlarmIndicationEnabled;
            }
          }
        }

      // Runs for every parameter change after the special cases. A parameter flagged
      // NeedsStartingOperation marks the device only when the list holds more than one component.
      var par = (DeviceParameter)Parameters[e.PropertyName];
      if(par.NeedsStartingOperation && Components.Count > 1)
        {
        DeviceNeedsStartingOperation = true;
        }
      RaisePropertyChanged("Parameters");
    }

    /// <summary>
    /// The setter moves the four event subscriptions from the old manager to the new one. Assigning
    /// the same instance returns early, so handlers are never attached twice.
    /// </summary>
    public CommunicationManager CommunicationManager
    {
      get
        {
        return _commManager;
        }
      set
        {
        if(_commManager == value)
          return;
        if(_commManager != null)
          {
          _commManager.LogFrameSent -= _commManager_LogFrameSent;
          _commManager.LogFrameReceived -= _commManager_LogFrameReceived;
          _commManager.InitDecoderContextNeeded -= _commManager_InitDecoderContextNeeded;
          _commManager.FrameReceived -= CommManagerFrameReceived;
          }
        _commManager = value;
        if(_commManager != null)
          {
          _commManager.FrameReceived += CommManagerFrameReceived;
          _commManager.InitDecoderContextNeeded += _commManager_InitDecoderContextNeeded;
          _commManager.LogFrameReceived += _commManager_LogFrameReceived;
          _commManager.LogFrameSent += _commManager_LogFrameSent;
          }
        }
    }

    /// <summary>
    /// Exposes the central component through the IParent interface, so code that works on parents
    /// can treat it like any other parent.
    /// </summary>
    public IParent CentralParent
    {
      get
        {
        return CentralComponent;
        }
    }

    public CentralComponent CentralComponent { get; private set; }

    public NullParent NullParent { get; private set; }

    /// <summary>
    /// True as soon as one component has a non-zero status flag; components without a
    /// ComponentStatus are ignored.
    /// </summary>
    public bool HasEvents
    {
      get
        {
        return Components.Where(c => c.ComponentStatus != null).Any(c => c.ComponentStatus.Flags != 0);
        }
    }

    public Commands.OperationalStatusValue State { get; private set; }

    /// <summary>
    /// Built once and cached. The list is ordered by ParameterSorter.SortByDependencies before
    /// insertion. Each parameter gets AllParameters pointing at the collection before Initialize,
    /// and at that point only the parameters ahead of it in the sorted order are in the collection.
    /// </summary>
    public virtual PropertyCustomCollection DefaultParameters
    {
      get
        {
        if(_defaultParameters != null)
          return _defaultParameters;

        var pars = new List<DeviceParameter>();
        pars.Add(new Parameter.FactorySettingsVersion());
        pars.Add(new Parameter.Maintenance.Reminder());
        pars.Add(new Parameter.Maintenance.Next());
        pars.Add(new Parameter.Maintenance.Previous());
        pars.Add(new Parameter.RadioNetwork.ChannelMeasureCount());
        pars.Add(new Parameter.RadioNetwork.Key());
        pars.Add(new Parameter.RadioNetwork.ChannelGroup());
        pars.Add(new Parameter.RadioNetwork.SignalStrengthSampleCount());
        pars.Add(new Parameter.RadioNetwork.RequiredSignalNoiseDifferenceLow());
        pars.Add(new Parameter.RadioNetwork.RequiredSignalNoiseDifferenceMid());
        pars.Add(new Parameter.RadioNetwork.AnalyzerDelay());
        pars.Add(new Parameter.RadioNetwork.Sensitivity());
        pars.Add(new Parameter.RadioNetwork.CyclicRSSIMeasurement());
        pars.Add(new Parameter.Signalling.AdditionalDisplay());
        pars.Add(new Parameter.Signalling.AutoReactExtSig());
        pars.Add(new Parameter.Signalling.AutoReactExtSigAfter());
        pars.Add(new Parameter.Signalling.ParticipantAlarmIndication());
        pars.Add(new Parameter.Signalling.ServerModeAcoustic());
        pars.Add(new Parameter.Signalling.AcousticSignalFilter());
        pars.Add(new Parameter.Signalling.OpticalSignalFilter());
        pars.Add(new Parameter.Signalling.IOMResetBlockTime());
        pars.Add(new Parameter.Signalling.LocalAlarmBuzzer());
        pars.Add(new Parameter.StartingOperation.StartingOpMetaParam());
        pars.Add(new Parameter.StartingOperation.AllowUnassignedComponents());
        pars.Add(new Parameter.StartingOperation.AllowUnassignedRepeaters());
        pars.Add(new Parameter.StartingOperation.CrossZoneRepeaters());
        pars.Add(new Parameter.StartingOperation.MaxCascades());
        pars.Add(new Parameter.StartingOperation.MaxComponentsInCascade());
        pars.Add(new Parameter.StartingOperation.TreeBuilderAlgorithm());
        pars.Add(new Parameter.StartingOperation.TreeBuilderStartScore());
        pars.Add(new Parameter.StartingOperation.TreeBuilderCentralBonus());
        pars.Add(new Parameter.StartingOperation.TreeBuilderGoodSignalBonus());
        pars.Add(new Parameter.StartingOperation.TreeBuilderNumChildrenWeight());
        pars.Add(new Parameter.StartingOperation.TreeBuilderNumCascadeWeight());
        pars.Add(new Parameter.System.CentralFeatureBits());
        pars.Add(new Parameter.System.ConfigCRC());
        pars.Add(new Parameter.System.FeatureBits());
        pars.Add(new Parameter.System.MaxChildren());
        pars.Add(new Parameter.System.MaxComponents());
        pars.Add(new Parameter.System.MaxPointsPerZone());
        pars.Add(new Parameter.System.MaxRepeaters());
        pars.Add(new Parameter.System.MaxRepeatersPerZone());
        pars.Add(new Parameter.System.PIN());
        pars.Add(new Parameter.System.SerialNumber());
        pars.Add(new Parameter.System.DataTimeStamp());
        pars.Add(new Parameter.System.BatteryEmptyInfo());
        pars.Add(new Parameter.System.OtherFlags());
        pars.Add(new Parameter.System.AssistantFeatures());
        pars.Add(new Parameter.System.AssistantVersion());
        pars.Add(new Parameter.System.HomeEditionFeatures());
        pars.Add(new Parameter.System.LanguageNormMetaParam());
        pars.Add(new Parameter.System.Language());
        pars.Add(new Parameter.System.Norm());
        pars.Add(new Parameter.System.AssistantOptionsMetaParam());
        pars.Add(new Parameter.Wcs.ServerAddress());
        pars.Add(new Parameter.Wcs.Username());
        pars = ParameterSorter.SortByDependencies(pars);

        var collection = new PropertyCustomCollection();
        foreach(DeviceParameter par in pars)
          {
          collection.AddProperty(par);
          par.AllParameters = collection;
          par.Initialize();
          }
        _defaultParameters = collection;
        return collection;
        }
    }

    public virtual Version DefaultParametersMinVersion
    {
      get
        {
        return new Version(1,2,3);
        }
    }

    /// <summary>
    /// Same lazy cache as DefaultParameters, but without dependency sorting or Initialize calls.
    /// </summary>
    public virtual PropertyCustomCollection DefaultProject
    {
      get
        {
        if(_defaultProject != null)
          return _defaultProject;

        var collection = new PropertyCustomCollection();
        collection.AddProperty(new ProjectProps.Customer.CustomerName());
        collection.AddProperty(new ProjectProps.Customer.CustomerAddress());
        collection.AddProperty(new ProjectProps.Customer.CustomerCity());
        collection.AddProperty(new ProjectProps.Customer.CustomerTelephone());
        collection.AddProperty(new ProjectProps.Customer.CustomerEmail());
        collection.AddProperty(new ProjectProps.Object.ObjectAddress());
        collection.AddProperty(new ProjectProps.Object.ObjectCity());
        collection.AddProperty(new ProjectProps.Object.ObjectContact());
        collection.AddProperty(new ProjectProps.Object.ObjectTelephone());
        collection.AddProperty(new ProjectProps.Object.ObjectEmail());
        collection.AddProperty(new ProjectProps.Installer.InstallerName());
        collection.AddProperty(new ProjectProps.Installer.InstallerCompany());
        collection.AddProperty(new ProjectProps.Installer.InstallerAddress());
        collection.AddProperty(new ProjectProps.Installer.InstallerCity());
        collection.AddProperty(new ProjectProps.Installer.InstallerTelephone());
        collection.AddProperty(new ProjectProps.Installer.InstallerEmail());
        _defaultProject = collection;
        return collection;
        }
    }

    public bool GeneralResetInProgress { get; private set; }

    /// <summary>
    /// Combines the device-wide flag with the per-component set; for example, one pending LogId
    /// makes this true even after the device flag is cleared.
    /// </summary>
    public bool NeedsStartingOperation
    {
      get
        {
        return _deviceNeedsStartingOperation || _componentNeedsData.Count > 0;
        }
    }

    /// <summary>
    /// Raises both names, because NeedsStartingOperation is derived from this value.
    /// </summary>
    public bool DeviceNeedsStartingOperation
    {
      get
        {
        return _deviceNeedsStartingOperation;
        }
      set
        {
        if(_deviceNeedsStartingOperation == value)
          return;
        _deviceNeedsStartingOperation = value;
        RaisePropertyChanged("DeviceNeedsStartingOperation");
        RaisePropertyChanged("NeedsStartingOperation");
        }
    }

    /// <summary>
    /// The getter returns a copy, so callers cannot change the internal set. The setter copies its
    /// input and treats null as an empty set. SequenceEqual compares enumeration order, so an equal
    /// set in a different order still replaces the set and raises events.
    /// </summary>
    public HashSet<LogId> ComponentsNeedData
    {
      get
        {
        return new HashSet<LogId>(_componentNeedsData);
        }
      set
        {
        if(value != null && _componentNeedsData.SequenceEqual(value))
          return;
        if(value == null)
          _componentNeedsData = new HashSet<LogId>();
        else
          _componentNeedsData = new HashSet<LogId>(value);
        RaisePropertyChanged("ComponentsNeedData");
        RaisePropertyChanged("NeedsStartingOperation");
        }
    }

    public bool GetComponentNeedsData(LogId a_logid)
    {
      return _componentNeedsData.Contains(a_logid);
    }

    /// <summary>
    /// Does nothing when the state already matches, so no event is raised. Requests to add a
    /// central LogId are also ignored, so the central component never appears in the set.
    /// </summary>
    public void SetComponentNeedsData(LogId a_logid,bool a_needs_data)
    {
      if(GetComponentNeedsData(a_logid) == a_needs_data)
        return;
      if(a_needs_data)
        {
        if(a_logid.IsCentral)
          return;
        _componentNeedsData.Add(a_logid);
        }
      else
        {
        _componentNeedsData.Remove(a_logid);
        }
      RaisePropertyChanged("ComponentsNeedData");
      RaisePropertyChanged("NeedsStartingOperation");
    }

    public void ClearComponentsNeedData()
    {
      _componentNeedsData.Clear();
      RaisePropertyChanged("ComponentsNeedData");
      RaisePropertyChanged("NeedsStartingOperation");
    }

    /// <summary>
    /// Resets both sources of NeedsStartingOperation at once and raises all three dependent names.
    /// </summary>
    public void ClearNeedsStartingOperation()
    {
      _deviceNeedsStartingOperation = false;
      _componentNeedsData.Clear();
      RaisePropertyChanged("DeviceNeedsStartingOperation");
      RaisePropertyChanged("ComponentsNeedData");
      RaisePropertyChanged("NeedsStartingOperation");
    }

    /// <summary>
    /// Any of the four delegates may be null; each null one falls back to running the delegate
    /// directly on the calling thread.
    /// </summary>
    public void SetInvokers(InvokeDelegate id,InvokeArgsDelegate iad,BeginInvokeDelegate bid,BeginInvokeArgsDelegate biad)
    {
      _invokeDelegate = id;
      _invokeArgsDelegate = iad;
      _beginInvokeDelegate = bid;
      _beginInvokeArgsDelegate = biad;
    }

    /// <summary>
    /// Without an invoker the delegate runs through DynamicInvoke, which wraps its exceptions in
    /// TargetInvocationException.
    /// </summary>
    public object Invoke(Delegate method)
    {
      if(_invokeDelegate != null)
        return _invokeDelegate(method);
      return method.DynamicInvoke(new object[0]);
    }

    public object Invoke(Delegate method,params object[] args)
    {
      if(_invokeArgsDelegate != null)
        return _invokeArgsDelegate(method,args);
      return method.DynamicInvoke(args);
    }

    /// <summary>
    /// The fallback runs the delegate synchronously and returns an already completed AsyncResult.
    /// Without invokers, every queued frame update therefore runs on the communication thread
    /// before the event handler returns.
    /// </summary>
    public IAsyncResult BeginInvoke(Delegate method)
    {
      if(_beginInvokeDelegate != null)
        return _beginInvokeDelegate(method);
      method.DynamicInvoke(new object[0]);
      return new AsyncResult();
    }

    public IAsyncResult BeginInvoke(Delegate method,params object[] args)
    {
      if(_beginInvokeArgsDelegate != null)
        return _beginInvokeArgsDelegate(method,args);
      method.DynamicInvoke(args);
      return new AsyncResult();
    }

    /// <summary>
    /// Physical zones always count as active; virtual zones join ActiveZones only when Active is
    /// set. Both lists keep the physical-then-virtual order.
    /// </summary>
    void UpdateAllZonesList()
    {
      AllZones.Clear();
      foreach(PhysicalZone zone in PhysicalZones)
        AllZones.Add(zone);
      foreach(VirtualZone zone in VirtualZones)
        AllZones.Add(zone);

      ActiveZones.Clear();
      foreach(PhysicalZone zone in PhysicalZones)
        ActiveZones.Add(zone);
      foreach(VirtualZone zone in VirtualZones.Where(vz => vz.Active))
        ActiveZones.Add(zone);
    }

    /// <summary>
    /// Requires CommunicationManager to be set; otherwise logging the exception itself throws.
    /// </summary>
    void LogException(Exception ex)
    {
      CommunicationManager.DoLogException(ex);
    }

    /// <summary>
    /// Creates the two sounder lines only when the list is missing; the change handler is attached
    /// on every call.
    /// </summary>
    void InitSounderLineStatus()
    {
      if(SounderLineStatus == null)
        {
        SounderLineStatus = new SerializableBindingList<LineStatus>();
        SounderLineStatus.Add(new LineStatus(LineStatus.LineEnum.SounderLine1,0));
        SounderLineStatus.Add(new LineStatus(LineStatus.LineEnum.SounderLine2,0));
        }
      SounderLineStatus.ListChanged += new ListChangedEventHandler(SounderLineStatus_ListChanged);
    }

    /// <summary>
    /// Sets State directly without raising a property change.
    /// </summary>
    public void SetDisconnected()
    {
      State = Commands.OperationalStatusValue.Disconnected;
    }

    /// <summary>
    /// Returns the component Ids in list order, with one slot per component.
    /// </summary>
    static uint[] CreateIdList(List<Component> components)
    {
      var ids = new uint[components.Count];
      for(int i = 0; i < components.Count; i++)
        {
        ids[i] = components[i].Id;
        }
      return ids;
    }

    /// <summary>
    /// For each parent, the Ids of its ordinary children form one list that PrioGen turns into
    /// per-component bytes. Reachable repeaters are grouped by Level into five lists, and their
    /// result is offset by 128; for example, a repeater priority of 3 becomes PrioInfo 131. Each
    /// assignment goes through Invoke so that change handlers run on the invoker's thread.
    /// </summary>
    public void GeneratePriorityInfo()
    {
      IEnumerable<IParent> parents = Components.Parents;
      var idLists = new List<uint[]>();
      idLists.AddRange(parents.Select(parent => CreateIdList(Components.Ordinary.Where(c => ReferenceEquals(c.Parent,parent)).ToList())));
      Dictionary<uint,byte> componentPrios = PrioGen.createIDPairs(idLists.ToArray());

      byte resPrio;
      foreach(Component component in Components.Ordinary)
        {
        if(componentPrios.TryGetValue(component.Id,out resPrio))
          {
          Component target = component;
          byte prio = resPrio;
          Invoke(new MethodInvoker(() => { target.PrioInfo = (PrioInfo)(ushort)prio; }));
          }
        }

      // Indexed directly by repeater Level, so only levels 0 to 4 have a list.
      var levelLists = new List<uint>[] { new List<uint>(), new List<uint>(), new List<uint>(), new List<uint>(), new List<uint>() };
      foreach(Component repeater in Components.Repeaters)
        {
        if(repeater.Reachable)
          levelLists[repeater.Level].Add(repeater.Id);
        }
      uint[][] levels = levelLists.Select(l => l.ToArray()).ToArray();
      Dictionary<uint,byte> repeaterPrios = PrioGen.createIDPairs(levels);

      foreach(Component component in Components.Repeaters)
        {
        if(repeaterPrios.TryGetValue(component.Id,out resPrio))
          {
          Component target = component;
          byte prio = resPrio;
          Invoke(new MethodInvoker(() => { target.PrioInfo = (PrioInfo)(ushort)(prio + 128); }));
          }
        }
    }

    /// <summary>
    /// Writes the model to the device in a fixed order: current-setting parameters, forced-default
    /// parameters, then either a full component rewrite or selected extra data and IO module
    /// configs, then the IO module block time, then the CRC. None only reports that nothing was
    /// done. The progress receiver is always finished, with success false if any step throws.
    /// </summary>
    public void SyncData(IProgressReceiver pr,SyncDataFlags flags)
    {
      int   maxProgress = 0;
      bool  success = false;
      if(flags == SyncDataFlags.None)
        {
        pr.ProgressMessageLogged(Strings.SyncDataStatusNothingToDo);
        pr.ProgressFinished(true);
        return;
        }
      try
        {
        // The timestamp is set before the write set is built, so as a dirty parameter it can be
        // among those sent.
        Parameters.GetParameter<Parameter.System.DataTimeStamp>().CastedValue = DateTime.Now;
        }
      catch(KeyNotFoundException)
        {
        Console.WriteLine("Data timestamp parameter does not exist.");
        }
      try
        {
        try
          {
          List<Component> enabled = Components.Where(c => c.Enabled).ToList();
          List<Component> enabledOrdinary = Components.Ordinary.Where(o => o.Enabled).ToList();
          List<Component> srds = enabledOrdinary.Where(c => SysDefs.TypeCodes.IsSRD(c.TypeCode)).ToList();
          List<Component> ioModules = enabledOrdinary.Where(c => c.TypeCode == SysDefs.TypeCodes.Components.IOModule).ToList();

          try
            {
            var otherFlags = Parameters.GetParameter<Parameter.System.OtherFlags>();
            // ParticipantDisabled becomes true if any enabled component has a config marked
            // Shutdown, and false otherwise.
            otherFlags.ParticipantDisabled = enabled.Any(c => c.Config != null && c.Config.Shutdown);
            }
          catch(KeyNotFoundException)
            {
            Console.WriteLine("Special flags parameter does not exist.");
            }

          List<DeviceParameter> allPars = Parameters.Properties.Values.Cast<DeviceParameter>().ToList();
          // Write set: parameters whose policy has WriteToDevice, plus the admin-only policy when
          // ParametersAdminOnly is set. Unless ParametersClean is set, only dirty ones are kept.
          // Unless ParametersStartingOp is set, parameters that need a starting operation are
          // dropped.
          bool adminOnly = (flags & SyncDataFlags.ParametersAdminOnly) != 0;

          SyncPolicyAttribute.SyncPolicyEnum writeFlags = SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice;
          if(adminOnly)
            writeFlags |= SyncPolicyAttribute.SyncPolicyEnum.AdminOnlyWriteToDeviceForceDefaults;
          IEnumerable<DeviceParameter> writeQuery = allPars.Where(dp => (dp.SyncPolicy & writeFlags) != 0);
          if((flags & SyncDataFlags.ParametersClean) == 0)
            writeQuery = writeQuery.Where(dp => dp.IsDirty());
          if((flags & SyncDataFlags.ParametersStartingOp) == 0)
            writeQuery = writeQuery.Where(dp => (dp.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.NeedsStartingOperation) == 0);
          List<DeviceParameter> writePars = writeQuery.ToList();

          // Forced set: parameters with ForceWriteDefaults or PCParameter, plus the admin-only
          // flag when requested. These are sent with the FactorySettings flag and are never
          // filtered by the starting-operation rule.
          SyncPolicyAttribute.SyncPolicyEnum forcedFlags = SyncPolicyAttribute.SyncPolicyEnum.ForceWriteDefaults | SyncPolicyAttribute.SyncPolicyEnum.PCParameter;
          if(adminOnly)
            forcedFlags |= SyncPolicyAttribute.SyncPolicyEnum.AdminOnlyWriteToDeviceForceDefaults;
          IEnumerable<DeviceParameter> forcedQuery = allPars.Where(dp => (dp.SyncPolicy & forcedFlags) != 0);
          if((flags & SyncDataFlags.ParametersClean) == 0)
            forcedQuery = forcedQuery.Where(dp => dp.IsDirty());
          List<DeviceParameter> forcedPars = forcedQuery.ToList();

          // The total is fixed before any step runs. Example: Parameters with 3 write and 2 forced
          // parameters, plus Components with 4 enabled components, gives 3 + 2 + 1 + 4 + 2 = 12.
          // The final 2 stands for the block-time and CRC steps.
          if((flags & SyncDataFlags.Parameters) != 0)
            {
            maxProgress += writePars.Count;
            maxProgress += forcedPars.Count;
            }
          if((flags & SyncDataFlags.Components) != 0)
            {
            maxProgress++;
            maxProgress += enabled.Count;
            }
          else
            {
            if((flags & SyncDataFlags.ComponentExtraData) != 0)
              {
              maxProgress += srds.Count;
              maxProgress += enabledOrdinary.Count;
              maxProgress += enabled.Count;
              }
            if((flags & SyncDataFlags.ComponentIOMConfigs) != 0)
              {
              maxProgress += ioModules.Count;
              }
            }
          maxProgress += 2;
          pr.ProgressInit(0,maxProgress);
          pr.ProgressChanged(0);

          if((flags & SyncDataFlags.Parameters) != 0)
            {
            pr.ProgressMessageLogged(Strings.SyncDataStatusSyncParams);
            // EndWrite is attached to the last entry of each list, so the device sees where a
            // batch ends.
            DeviceParameter last = writePars.LastOrDefault();
            foreach(DeviceParameter par in writePars)
              {
              if(par.CheckMinimumVersion(CommunicationManager.DiscoveryInformation.CentralSoftwareVersion))
                {
                var writeFlag = Commands.ParameterWrite.ParameterWriteFlags.CurrentSettings;
                if(par == last)
                  writeFlag |= Commands.ParameterWrite.ParameterWriteFlags.EndWrite;
                CommunicationManager.Send(new Commands.ParameterWrite(par,writeFlag),5000);
                par.Apply();
                // Waits 250 ms after each write. Parameters skipped by the version check add no
                // progress, which the finally block makes up by setting progress to the maximum.
                System.Threading.Thread.Sleep(250);
                pr.ProgressChanged(pr.CurrentProgress + 1);
                }
              }

            pr.ProgressMessageLogged(Strings.SyncDataStatusSyncForcedDefaultParams);
            last = forcedPars.LastOrDefault();
            foreach(DeviceParameter par in forcedPars)
              {
              if(par.CheckMinimumVersion(CommunicationManager.DiscoveryInformation.CentralSoftwareVersion))
                {
                var writeFlag = Commands.ParameterWrite.ParameterWriteFlags.FactorySettings;
                if(par == last)
                  writeFlag |= Commands.ParameterWrite.ParameterWriteFlags.EndWrite;
                CommunicationManager.Send(new Commands.ParameterWrite(par,writeFlag),5000);
                par.Apply();
                System.Threading.Thread.Sleep(250);
                pr.ProgressChanged(pr.CurrentProgress + 1);
                }
              }
            }

          if((flags & SyncDataFlags.Components) != 0)
            {
            pr.ProgressMessageLogged(Strings.SyncDataStatusSyncResetComponents);
            // A full component sync first clears all components and IO module configs on the
            // device, then sends every enabled component again.
            CommunicationManager.Send(new Commands.Reset(Commands.Reset.ResetFlags.ClearComponents),30000);
            CommunicationManager.Send(Commands.IOMConfigData.ResetAll(),10000);
            pr.ProgressChanged(pr.CurrentProgress + 1);

            // IO modules get consecutive stack ranges; for example, a first module with
            // ModuleCount 2 gets index 0 and the next one index 2.
            byte stackIndex = 0;
            foreach(Component comp in enabled)
              {
              if(comp.ComponentStatus != null)
                comp.ComponentStatus.Clear();
              pr.ProgressMessageLogged(string.Format(Strings.SyncDataStatusSyncSyncComponent,comp.FullName));
              var iom = comp as IOModule;
              if(iom != null)
                {
                iom.StackIndex = stackIndex;
                stackIndex += iom.ModuleCount;
                }
              if(comp.Config == null)
                comp.Config = new ComponentConfig();
              comp.Config.Registered = true;
              CommunicationHelper.SetComponentData(CommunicationManager,comp);
              CommunicationManager.Send(new Commands.SetComponentName(comp));
              if(comp is IParent)
                {
                SignalStrength noise = null;
                // A parent's noise comes first from any child's reference pair and otherwise from
                // the store's average; if neither exists, no noise is written.
                Component child = Components.FirstOrDefault(ch => ReferenceEquals(ch.Parent,comp) && ch.ReferenceSignalNoisePair != null);
                if(child != null)
                  noise = child.ReferenceSignalNoisePair.Noise;
                else
                  noise = SignalStore.Current.GetAverageNoise((IParent)comp);
                if(noise != null)
                  CommunicationManager.Send(Commands.ExtendedComponentData.WriteNoiseLevel((LogId)comp.Id,noise));
                }
              // A signal reference is written only for non-central components that have a parent
              // and a stored reference pair.
              if(!(comp is CentralComponent) && comp.Parent != null && comp.ReferenceSignalNoisePair != null)
                {
                CommunicationManager.Send(Commands.ExtendedComponentData.WriteSignalStrength((LogId)comp.Id,comp.ReferenceSignalNoisePair.Signal));
                }
              // Waits 500 ms after the central component before moving on to the next one.
              if(comp is CentralComponent)
                System.Threading.Thread.Sleep(500);
              pr.ProgressChanged(pr.CurrentProgress + 1);
              }
            }
          else
            {
            if((flags & SyncDataFlags.ComponentExtraData) != 0)
              {
              foreach(Component comp in srds)
                {
                CommunicationManager.Send(new Commands.SetComponentDataSpecific((LogId)comp.Id,comp.TypeCode));
                pr.ProgressChanged(pr.CurrentProgress + 1);
                }
              foreach(Component comp in enabledOrdinary)
                {
                CommunicationManager.Send(new Commands.SetComponentDataSpecific((LogId)comp.Id,comp.AlarmGroupsCentral));
                pr.ProgressChanged(pr.CurrentProgress + 1);
                }
              foreach(Component comp in enabled)
                {
                CommunicationManager.Send(new Commands.SetComponentName(comp));
                pr.ProgressChanged(pr.CurrentProgress + 1);
                }
              }
            if((flags & SyncDataFlags.ComponentIOMConfigs) != 0)
              {
              // The IO-config-only path resets all configs first and advances the stack index by
              // AllModuleConfigs.Count rather than by ModuleCount.
              CommunicationManager.Send(Commands.IOMConfigData.ResetAll(),10000);
              byte stackIndex = 0;
              foreach(Component comp in ioModules)
                {
                var iom = (IOModule)comp;
                iom.StackIndex = stackIndex;
                stackIndex += (byte)iom.AllModuleConfigs.Count;
                CommunicationHelper.SetIOMConfigData(CommunicationManager,iom);
                pr.ProgressChanged(pr.CurrentProgress + 1);
                }
              }
            }

          pr.ProgressMessageLogged(Strings.SyncDataStatusSyncParams);
          try
            {
            var blockTime = Parameters.GetParameter<Parameter.Signalling.IOMResetBlockTime>();
            if(blockTime.CheckMinimumVersion(CommunicationManager.DiscoveryInformation.CentralSoftwareVersion))
              {
              // Block time is 60 + 30 per enabled IO module, clamped to between 0 and the
              // parameter's maximum. For example, 3 modules give 150. It is written whatever flags
              // were passed.
              blockTime.CastedValue = (ushort)Small.ValueInBounds<int>(60 + 30 * ioModules.Count,0,(int)blockTime.MaxValue);
              CommunicationManager.Send(new Commands.ParameterWrite(blockTime,Commands.ParameterWrite.ParameterWriteFlags.CurrentSettings),5000);
              }
            }
          catch(KeyNotFoundException)
            {
            Console.WriteLine("IOM reset block time parameter does not exist.");
            }
          pr.ProgressChanged(pr.CurrentProgress + 1);

          pr.ProgressMessageLogged(Strings.SyncDataStatusUpdateCRC);
          // The CRC is computed after all other writes, so it covers the final state; it is sent
          // with EndWrite.
          ushort crc = GetCRC();
          try
            {
            var crcPar = Parameters.GetParameter<Parameter.System.ConfigCRC>();
            crcPar.CastedValue = crc;
            CommunicationManager.Send(new Commands.ParameterWrite(crcPar,Commands.ParameterWrite.ParameterWriteFlags.CurrentSettings | Commands.ParameterWrite.ParameterWriteFlags.EndWrite),5000);
            }
          catch(KeyNotFoundException)
            {
            Console.WriteLine("CRC parameter does not exist.");
            }
          pr.ProgressChanged(pr.CurrentProgress + 1);
          success = true;
          }
        catch(Exception ex)
          {
          // Only the exception message reaches the user, and success stays false, so
          // ProgressFinished reports failure.
          pr.ShowError(string.Format("{0}",ex.Message));
          }
        }
      finally
        {
        pr.ProgressMessageLogged(Strings.SyncDataStatusSyncFinished);
        pr.ProgressChanged(maxProgress);
        pr.ProgressFinished(success);
        }
    }

    /// <summary>
    /// The lambda turns a send failure into false, so Small.Retry can try again instead of the
    /// exception leaving the method. A missing CRC parameter is only written to the console.
    /// </summary>
    public void UpdateCRC()
    {
      try
        {
        var crcpar = Parameters.GetParameter<Parameter.System.ConfigCRC>();
        crcpar.CastedValue = GetCRC();
        var flags = Commands.ParameterWrite.ParameterWriteFlags.CurrentSettings | Commands.ParameterWrite.ParameterWriteFlags.EndWrite;
        Small.Retry(3,1000,() =>
          {
          try
            {
            CommunicationManager.Send(new Commands.ParameterWrite(crcpar,flags),5000);
            return true;
            }
          catch(Exception)
            {
            return false;
            }
          });
        }
      catch(KeyNotFoundException)
        {
        Console.WriteLine("CRC parameter does not exist.");
        }
    }

    /// <summary>
    /// Reachable parents other than the central one are numbered from 1 in ascending Level order,
    /// keeping Components order within a level. For example, parents at levels 2, 1 and 1 get ids
    /// 3, 1 and 2.
    /// </summary>
    public void UpdateParentIds()
    {
      IEnumerable<IParent> parents = Components.Where(c => c.Reachable)
                                               .Where(c => typeof(IParent).IsAssignableFrom(c.GetType()))
                                               .Where(c => !(c is CentralComponent))
                                               .Cast<IParent>();
      var parentLevels = new Dictionary<int,List<IParent>>();
      foreach(IParent parent in parents)
        {
        int level = parent.Level;
        if(!parentLevels.ContainsKey(level))
          parentLevels[level] = new List<IParent>();
        parentLevels[level].Add(parent);
        }

      List<int> levels = parentLevels.Keys.ToList();
      levels.Sort();
      byte parentId = 1;
      foreach(IParent parent in levels.SelectMany(level => parentLevels[level]))
        {
        parent.ParentId = parentId++;
        }
    }

    /// <summary>
    /// GeneralResetInProgress stays true for the whole reset. InvalidOperationException,
    /// AckCodeException and TimeoutException from the factory-reset command are tolerated and the
    /// local reset continues. Any other exception clears the flag and is rethrown before the model
    /// is touched.
    /// </summary>
    public void GeneralReset()
    {
      GeneralResetInProgress = true;
      var retryHandler = new RetryHandlerLimited(2,500);
      try
        {
        _commManager.Send(new Commands.Reset(Commands.Reset.ResetFlags.FactorySettings),5000,retryHandler);
        }
      catch(Exception ex)
        {
        if(!(ex is InvalidOperationException) && !(ex is AckCodeException) && !(ex is TimeoutException))
          {
          GeneralResetInProgress = false;
          throw;
          }
        }
      State = Commands.OperationalStatusValue.Disconnected;
      // Runs through Invoke so that the component list's change handlers fire on the invoker's
      // thread.
      Invoke(new MethodInvoker(() => Components.ClearExceptCentral()));

      CentralComponent central = CentralComponent;
      central.Name = string.Empty;
      central.Comment = string.Empty;
      central.ClearValues();
      central.CentralStatus = new CentralStatus(0);

      // The cached defaults are cloned so they stay unchanged. Serial number, radio key,
      // non-device specs and parameters with SyncPolicy None are taken out of the clone, so
      // CopyValuesFrom leaves their current values in place.
      PropertyCustomCollection defaults = DefaultParameters.Clone();
      defaults.RemoveProperty(defaults.GetParameter<Parameter.System.SerialNumber>());
      defaults.RemoveProperty(defaults.GetParameter<Parameter.RadioNetwork.Key>());
      foreach(PropertySpec spec in defaults.Parameters.Cast<PropertySpec>().Where(p => !(p is DeviceParameter) || ((DeviceParameter)p).SyncPolicy == SyncPolicyAttribute.SyncPolicyEnum.None))
        {
        defaults.RemoveProperty(spec);
        }
      Parameters.CopyValuesFrom(defaults);
      SignalStore.Clear();
      GeneralResetInProgress = false;
    }

    /// <summary>
    /// Maps each CorruptDataType to its localized name; any value outside the five listed ones
    /// returns Strings.Unknown.
    /// </summary>
    public static string GetCorruptDataTypeName(CorruptDataType type)
    {
      switch(type)
        {
        case CorruptDataType.FrameException:
          return Strings.CorruptDataTypeNameFrameException;
        case CorruptDataType.Timeout:
          return Strings.CorruptDataTypeNameTimeout;
        case CorruptDataType.ChecksumMismatch:
          return Strings.CorruptDataTypeNameChecksumMismatch;
        case CorruptDataType.InvalidLength:
          return Strings.CorruptDataTypeNameInvalidLength;
        case CorruptDataType.InvalidBlockTransferCode:
          return Strings.CorruptDataTypeNameInvalidBlockTransferCode;
        default:
          return Strings.Unknown;
        }
    }

    /// <summary>
    /// The CRC is computed over a CRCData built from this device's current state.
    /// </summary>
    public ushort GetCRC()
    {
      var crcData = new CRCData(this);
      return crcData.GetCRC();
    }

    /// <summary>
    /// With fullStores false, the image holds only the current signal snapshot and at most the
    /// newest 1000 log entries. The real stores go back in the finally block even if writing fails.
    /// ConfigCRC and FileDate on the live device are updated as part of saving.
    /// </summary>
    public byte[] Serialize(bool fullStores)
    {
      SignalStore savedSignalStore = SignalStore;
      EventLogStoreV3 savedEventLog = EventLogStoreV3;
      byte[] result;
      try
        {
        if(!fullStores)
          {
          SignalStore = new SignalStore();
          SignalStore.Current.CopyValuesFrom(savedSignalStore.Current,savedSignalStore.Current.Components,savedSignalStore.Current.Parents);
          EventLogStoreV3 = new EventLogStoreV3();
          // Reverse, Take and Reverse keep the newest entries in their original order; for
          // example, 1500 entries leave entries 500 through 1499.
          EventLogStoreV3.AddRange(savedEventLog.List.AsEnumerable().Reverse().Take(1000).Reverse(),false);
          }
        ushort crc = GetCRC();
        Parameters.GetParameter<Parameter.System.ConfigCRC>().CastedValue = crc;
        FileDate = DateTime.Now;

        var stream = new MemoryStream();
        stream.Write(_newVersionMagic,0,4);
        stream.Write(_fileFormatVersion,0,4);
        var formatter = new BinaryFormatter() { AssemblyFormat = FormatterAssemblyStyle.Simple, Binder = new WeaklyNamedAppDomainAssemblyBinder() };
        // The gzip stream is disposed before ToArray so its final compressed block is flushed into
        // the MemoryStream.
        using(var gzip = new GZipStream(stream,CompressionMode.Compress))
          {
          formatter.Serialize(gzip,this);
          }
        result = stream.ToArray();
        }
      finally
        {
        SignalStore = savedSignalStore;
        EventLogStoreV3 = savedEventLog;
        }
      return result;
    }

    /// <summary>
    /// Brings a loaded collection in line with the defaults: keys missing from the defaults are
    /// removed, and missing keys are added as clones bound to the current collection. Existing
    /// values are kept.
    /// </summary>
    static void updatePropertyCollection(PropertyCustomCollection current,PropertyCustomCollection defaults)
    {
      var keys = new List<string>(current.Properties.Keys);
      foreach(string key in keys)
        {
        if(!defaults.Properties.ContainsKey(key))
          current.Properties.Remove(key);
        }
      foreach(KeyValuePair<string,PropertySpec> entry in defaults.Properties)
        {
        if(!current.Properties.ContainsKey(entry.Key))
          {
          PropertySpec spec = entry.Value.Clone();
          var par = spec as DeviceParameter;
          if(par != null)
            par.AllParameters = current;
          current.AddProperty(spec);
          }
        }
    }

    /// <summary>
    /// The first four bytes pick the layout; data matching neither header, including data shorter
    /// than four bytes, is read as a plain BinaryFormatter stream. An unknown version after the new
    /// header throws ArgumentException. After loading, the collections are brought up to the
    /// current defaults and the starting-operation state is restored.
    /// </summary>
    public static Base Deserialize(byte[] data)
    {
      var stream = new MemoryStream(data);
      var formatter = new BinaryFormatter() { AssemblyFormat = FormatterAssemblyStyle.Simple, Binder = new WeaklyNamedAppDomainAssemblyBinder() };
      Base device;
      byte[] magic = data.Take(4).ToArray();
      if(magic.SequenceEqual(_compressMagic))
        {
        stream.Seek(4L,SeekOrigin.Begin);
        var gzip = new GZipStream(stream,CompressionMode.Decompress);
        device = (Base)formatter.Deserialize(gzip);
        }
      else if(magic.SequenceEqual(_newVersionMagic))
        {
        int version = MiscUtil.Conversion.EndianBitConverter.Little.ToInt32(data.Skip(4).Take(4).ToArray(),0);
        if(version == 1)
          {
          stream.Seek(8L,SeekOrigin.Begin);
          var gzip = new GZipStream(stream,CompressionMode.Decompress);
          device = (Base)formatter.Deserialize(gzip);
          }
        else
          {
          throw new ArgumentException("Unknown file format version found");
          }
        }
      else
        {
        device = (Base)formatter.Deserialize(stream);
        }

      if(device._componentNeedsData == null)
        device._componentNeedsData = new HashSet<LogId>();
      if(device._needsStartingOperation)
        {
        device._deviceNeedsStartingOperation = true;
        device._needsStartingOperation = false;
        }
      // Captured before the parameter updates below, because those can raise change handlers that
      // set the device flag; both values are put back at the end.
      bool deviceNeedsStartingOperation = device.DeviceNeedsStartingOperation;
      HashSet<LogId> componentsNeedData = device.ComponentsNeedData;
      bool hadLocalAlarmBuzzer = device.Parameters.HasParameter<Parameter.Signalling.LocalAlarmBuzzer>();

      // Each loaded parameter is pointed back at the device's collection before missing defaults
      // are merged in.
      foreach(DeviceParameter par in device.Parameters.Parameters.Cast<DeviceParameter>())
        {
        par.AllParameters = device.Parameters;
        }
      updatePropertyCollection(device.Parameters,device.DefaultParameters);

      Parameter.System.Norm norm;
      Parameter.Signalling.LocalAlarmBuzzer buzzer;
      // Runs only for files that lacked LocalAlarmBuzzer and have norm code 0. The buzzer takes
      // the SRD4000 local indication only when all SRDs agree; for example, three enabled gives
      // true. A mixed set or no SRDs (both flags false) leaves the default.
      if(!hadLocalAlarmBuzzer &&
         device.Parameters.TryGetParameter<Parameter.System.Norm>(out norm) && norm.CodeValue == 0 &&
         device.Parameters.TryGetParameter<Parameter.Signalling.LocalAlarmBuzzer>(out buzzer))
        {
        List<SRD4000> srds = device.Components.OfType<SRD4000>().ToList();
        bool anyEnabled = srds.Any(srd => srd.LocalAlarmIndicationEnabled);
        bool anyDisabled = srds.Any(srd => !srd.LocalAlarmIndicationEnabled);
        if(anyEnabled ^ anyDisabled)
          buzzer.CastedValue = anyEnabled;
        }

      if(device.Project == null)
        device.Project = new PropertyCustomCollection();
      updatePropertyCollection(device.Project,device.DefaultProject);
      device.Parameters.Apply();
      device.DeviceNeedsStartingOperation = deviceNeedsStartingOperation;
      device.ComponentsNeedData = componentsNeedData;
      return device;
    }

    /// <summary>
    /// Runs once the object graph is rebuilt. It fills missing stores, moves old log entries into
    /// EventLogStoreV3, attaches the change handlers that are not serialized, restores Device
    /// back-references and renumbers the parents.
    /// </summary>
    [OnDeserialized]
    void OnDeserialized(StreamingContext context)
    {
      if(SignalStore == null)
        SignalStore = new SignalStore();
      if(EventLogStoreV3 == null)
        EventLogStoreV3 = new EventLogStoreV3();
      if(EventLogStoreV2 != null)
        {
        // The LogId lookup is refreshed before converting, because each new frame entry is built
        // against this device.
        Components.UpdateLogIdDict();
        foreach(EventLogEntry entry in EventLogStoreV2.List)
          {
          var frameEntry = new EventLogEntryFrame(this,entry.Time,entry.Data,(EventLogEntryBase.DirectionEnum)entry.Direction,entry.Context);
          EventLogStoreV3.Add(frameEntry,false);
          }
        EventLogStoreV2 = null;
        }

      SignalStore.PropertyChanged += new PropertyChangedEventHandler(SignalStorePropertyChanged);
      PhysicalZones.ListChanged += new ListChangedEventHandler(PhysicalZonesListChanged);
      VirtualZones.ListChanged += new ListChangedEventHandler(VirtualZonesListChanged);
      AlarmGroups.ListChanged += new ListChangedEventHandler(AlarmGroupsListChanged);
      Parameters.PropertyChanged += new PropertyChangedEventHandler(ParametersPropertyChanged);
      Components.ListChanged += new ListChangedEventHandler(ComponentsListChanged);
      InitSounderLineStatus();

      if(NullParent.Device == null)
        NullParent.Device = this;
      if(CentralComponent.Device == null)
        CentralComponent.Device = this;
      UpdateParentIds();
      if(OperationJournal == null)
        OperationJournal = new List<OperationJournalEntry>();
    }

    /// <summary>
    /// Returned by the BeginInvoke fallback after the delegate has already run: it is always
    /// completed synchronously, with no state and no wait handle.
    /// </summary>
    class AsyncResult:IAsyncResult
        {
        public object AsyncState
        {
          get { return null; }
        }
        public System.Threading.WaitHandle AsyncWaitHandle
        {
          get { return null; }
        }
        public bool CompletedSynchronously
        {
          get { return true; }
        }
        public bool IsCompleted
        {
          get { return true; }
        }
        }

    /// <summary>
    /// Resolves each stored type name for the formatter. Renamed types come from _typeConvertMap;
    /// all other names are loaded from their assembly and must pass Allowed. AssemblyResolve is
    /// hooked only for the duration of the call and removed in finally. Other exceptions are
    /// wrapped so the formatter sees a SerializationException.
    /// </summary>
    internal class WeaklyNamedAppDomainAssemblyBinder:SerializationBinder
        {
        public override Type BindToType(string assemblyName,string typeName)
        {
          ResolveEventHandler resolveHandler = new ResolveEventHandler(CurrentDomainAssemblyResolve);
          AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;
          try
            {
            try
              {
              // Mapped names return their target type directly, without the Allowed check; every
              // target is a type from this assembly.
              if(_typeConvertMap.ContainsKey(typeName))
                {
                return _typeConvertMap[typeName];
                }
              var name = new System.Reflection.AssemblyName(assemblyName);
              System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(name);
              return Allowed(assembly.GetType(typeName),typeName);
              }
            catch(SerializationException)
              {
              throw;
              }
            catch(Exception ex)
              {
              throw new SerializationException(ex.Message,ex);
              }
            }
          finally
            {
            AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler;
            }
        }

        // A project file may come from anywhere: only the project's own types, generic collections of
        // them, primitives, enums and Version are created from it. A type that is refused or not found
        // fails the load; null would leave it to the formatter's own unchecked binding.
        static Type Allowed(Type type,string typeName)
        {
          if(type == null || !IsAllowed(type))
            throw new SerializationException("Type not allowed in a project file: " + typeName);
          return type;
        }

        /// <summary>
        /// Arrays are judged by their element type, and a generic type needs every argument
        /// allowed. For example, List&lt;Component&gt; passes, while
        /// Dictionary&lt;string,object&gt; fails because object is not on the list.
        /// </summary>
        static bool IsAllowed(Type type)
        {
          if(type.IsArray)
            return IsAllowed(type.GetElementType());
          if(type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
            return false;
          return type.Assembly == typeof(Base).Assembly || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Version)
                 || type.Namespace == "System.Collections.Generic" || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BindingList<>));
        }

        /// <summary>
        /// Loads a dependency by the text before the first comma of its name, ignoring the rest of
        /// the assembly name.
        /// </summary>
        static System.Reflection.Assembly CurrentDomainAssemblyResolve(object sender,ResolveEventArgs args)
        {
          string shortName = args.Name.Split(new char[] { ',' })[0];
          return System.Reflection.Assembly.Load(shortName);
        }

        /// <summary>
        /// Maps old full type names to current types, including several component names that all
        /// load as SRD4000.
        /// </summary>
        [NonSerialized]
        Dictionary<string,Type> _typeConvertMap = new Dictionary<string,Type>()
          {
            { "TELVENIA.Device.Parameter.AllowUnassignedRepeaters", typeof(Parameter.StartingOperation.AllowUnassignedRepeaters) },
            { "TELVENIA.Device.Parameter.AllowUnassignedComponents", typeof(Parameter.StartingOperation.AllowUnassignedComponents) },
            { "TELVENIA.Device.Parameter.SignalStrengthSampleCount", typeof(Parameter.RadioNetwork.SignalStrengthSampleCount) },
            { "TELVENIA.Device.Parameter.ChannelMeasureCount", typeof(Parameter.RadioNetwork.ChannelMeasureCount) },
            { "TELVENIA.Device.Parameter.MaintenanceReminder", typeof(Parameter.Maintenance.Reminder) },
            { "TELVENIA.Device.Parameter.MaxComponentsInCascade", typeof(Parameter.StartingOperation.MaxComponentsInCascade) },
            { "TELVENIA.Device.Parameter.MaxPointsPerZone", typeof(Parameter.System.MaxRepeatersPerZone) },
            { "TELVENIA.Device.Parameter.MaxCascades", typeof(Parameter.StartingOperation.MaxCascades) },
            { "TELVENIA.Device.Parameter.MaxRepeatersPerZone", typeof(Parameter.System.MaxRepeatersPerZone) },
            { "TELVENIA.Device.Parameter.MaxRepeaters", typeof(Parameter.System.MaxRepeaters) },
            { "TELVENIA.Device.Parameter.MaxChildren", typeof(Parameter.System.MaxChildren) },
            { "TELVENIA.Device.Parameter.MaxComponents", typeof(Parameter.System.MaxComponents) },
            { "TELVENIA.Device.Parameter.AutoReactExtSigAfter", typeof(Parameter.Signalling.AutoReactExtSigAfter) },
            { "TELVENIA.Device.Parameter.AutoReactExtSig", typeof(Parameter.Signalling.AutoReactExtSig) },
            { "TELVENIA.Device.Parameter.AutoResetMalfunction", typeof(Parameter.Signalling.AutoResetMalfunction) },
            { "TELVENIA.Device.Parameter.AdditionalDisplay", typeof(Parameter.Signalling.AdditionalDisplay) },
            { "TELVENIA.Device.Parameter.CrossZoneRepeaters", typeof(Parameter.StartingOperation.CrossZoneRepeaters) },
            { "TELVENIA.Device.Parameter.ChannelGroup", typeof(Parameter.RadioNetwork.ChannelGroup) },
            { "TELVENIA.Device.Parameter.Key", typeof(Parameter.RadioNetwork.Key) },
            { "TELVENIA.Device.Parameter.Norm", typeof(Parameter.System.Norm) },
            { "TELVENIA.Device.Parameter.Norm+NormCode", typeof(Parameter.System.Norm.NormCode) },
            { "TELVENIA.Device.Parameter.PIN", typeof(Parameter.System.PIN) },
            { "TELVENIA.Device.Components.SRD3000", typeof(SRD4000) },
            { "TELVENIA.Device.Components.SRD4000_OT", typeof(SRD4000) },
            { "TELVENIA.Device.Components.SRD4000_O", typeof(SRD4000) },
            { "TELVENIA.Device.Components.SRD4000_T", typeof(SRD4000) },
          };
        }

    /// <summary>
    /// Signatures of the invokers handed to SetInvokers.
    /// </summary>
    public delegate IAsyncResult BeginInvokeArgsDelegate(Delegate method,params object[] args);
    public delegate IAsyncResult BeginInvokeDelegate(Delegate method);
    public delegate object InvokeArgsDelegate(Delegate method,params object[] args);
    public delegate object InvokeDelegate(Delegate method);
    public delegate void MethodInvoker();

    /// <summary>
    /// Reasons for corrupt data, turned into display text by GetCorruptDataTypeName.
    /// </summary>
    public enum CorruptDataType
        {
        FrameException = 0,
        Timeout = 1,
        ChecksumMismatch = 2,
        InvalidLength = 3,
        InvalidBlockTransferCode = 4,
        }

    /// <summary>
    /// The composites combine the single bits: Parameters 24 is ParametersDirty with
    /// ParametersClean, ParametersFull 56 adds ParametersStartingOp, Quick 41 is Components with
    /// ParametersDirty and ParametersStartingOp, and Full 57 is Quick with ParametersClean.
    /// SyncData tests ParametersDirty only through the Parameters mask.
    /// </summary>
    [Flags]
    public enum SyncDataFlags
        {
        None = 0,
        Components = 1,
        ComponentExtraData = 2,
        ComponentIOMConfigs = 4,
        ParametersDirty = 8,
        ParametersClean = 16,
        ParametersStartingOp = 32,
        ParametersAdminOnly = 64,
        Parameters = 24,
        ParametersFull = 56,
        Quick = 41,
        Full = 57,
        }
    }
}
