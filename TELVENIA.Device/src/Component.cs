/*
 * Holds one network participant's identity, its place in the parent tree, its zone and alarm
 * groups, type data, configuration, status, and signal and energy values. Bound views learn of
 * changes through PropertyChanged, which also names each derived property along with the field
 * that feeds it. Create builds the matching concrete subclass from ComponentData, finding it by
 * TypeCodeAttribute, and sets the fields directly; only Config and Parent go through setters. The
 * serialization constructor reads back, under the same names, every entry that GetObjectData
 * writes, so the two must change together. Both constructors hook the status object's
 * PropertyChanged, so status changes surface as ComponentStatus and StatusString.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Device.Components;
using TELVENIA.Device.Types;

namespace TELVENIA.Device
{
    /// <summary>
    /// A participant of the radio network: the central, a repeater or a point. The project file
    /// stores it through GetObjectData; the event field is not stored.
    /// </summary>
    [Serializable]
    public abstract class Component : INotifyPropertyChanged, ISerializable
    {
        /// <summary>
        /// Components registered by the panel within this time deliver signal values that are not
        /// yet settled.
        /// </summary>
        private static readonly TimeSpan sRecentRegistration = TimeSpan.FromMinutes(2);

        private uint _id;
        private uint _physicalId;
        private string _name = string.Empty;
        private string _comment = string.Empty;
        private string _extraInfo = string.Empty;
        private IParent _parent;
        private Zone _zone;
        /// <summary>
        /// Both alarm group sets start as AGroups.All; Create and deserialization replace them.
        /// </summary>
        private AGroups _alarmGroups = AGroups.All;
        private AGroups _alarmGroupsCentral = AGroups.All;
        private TypeCodes.Components _typeCode;
        private TypeCodes.ComponentFlags _typeFlags;
        private byte _features;
        private uint _protocolVersion;
        private uint _transceiverCount;
        private string _softwareVersion = string.Empty;
        private ComponentConfig _config;
        private ComponentStatus _componentStatus;
        private bool _enabled = true;
        private PrioInfo _prioInfo = new PrioInfo(0);
        private SignalNoisePair _currentSignalNoisePair;
        private SignalNoisePair _referenceSignalNoisePair;
        private uint _mainEnergyPercent;
        private uint _backupEnergyPercent;
        private Base _device;
        /// <summary>
        /// MinValue means never registered, so WasRegisteredRecently is false until a registered
        /// Config is assigned; the field is not stored, so a loaded project starts the same way.
        /// </summary>
        [NonSerialized]
        private DateTime _registeredAt = DateTime.MinValue;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// AllExceptSoftwareVersion combines every bit below 0x40, which is 0x3F, so the
        /// parameterless ClearValues keeps the software version text.
        /// </summary>
        [Flags]
        public enum ClearValueFlags
        {
            SignalStrength = 0x01,
            SignalNoise = 0x02,
            MasterEnergy = 0x04,
            Measurement = 0x08,
            StatusValues = 0x10,
            Version = 0x20,
            ClearSoftwareVersion = 0x40,
            AllExceptSoftwareVersion = SignalStrength | SignalNoise | MasterEnergy | Measurement | StatusValues | Version,
        }

        /// <summary>
        /// The getters in this class only yield Unsupported, Enabled and Disabled.
        /// </summary>
        public enum AlarmIndicationStatusEnum
        {
            Unsupported,
            Enabled,
            Disabled,
            On,
            Off,
            AlarmDefect,
        }

        /// <summary>
        /// Sorts display ids by number, with ordinary components before repeaters.
        /// </summary>
        public class NumericallySortableDisplayId : IComparable
        {
            private readonly uint _id;

            public NumericallySortableDisplayId(uint id)
            {
                _id = id;
            }

            /// <summary>
            /// Compares raw ids, so id 5 sorts before 128 and R1 (id 129) comes after both,
            /// whatever the display text; a null or foreign object makes this one compare as
            /// greater.
            /// </summary>
            public int CompareTo(object obj)
            {
                var other = obj as NumericallySortableDisplayId;
                return other == null ? 1 : _id.CompareTo(other._id);
            }

            public override string ToString()
            {
                return FormatDisplayId(_id);
            }
        }

        /// <summary>
        /// The type code defaults to the first code of the first TypeCodeAttribute found on the
        /// class or its bases; a class without one keeps the enum's zero value until Create or
        /// deserialization sets it.
        /// </summary>
        protected Component()
        {
            _componentStatus = new ComponentStatus();
            _componentStatus.PropertyChanged += ComponentStatusPropertyChanged;
            object[] attrs = GetType().GetCustomAttributes(typeof(TypeCodeAttribute), true);
            if (attrs.Length > 0)
                _typeCode = (TypeCodes.Components)((TypeCodeAttribute)attrs[0]).Codes[0];
        }

        #region Identity

        /// <summary>
        /// An unchanged value raises nothing; a new id also notifies the properties computed from
        /// it, so bound columns refresh.
        /// </summary>
        public uint Id
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;
                _id = value;
                RaisePropertyChanged("Id");
                RaisePropertyChanged("DisplayId");
                RaisePropertyChanged("SortableDisplayId");
                RaisePropertyChanged("FullName");
            }
        }

        public LogId LId
        {
            get { return new LogId(_id); }
        }

        public string DisplayId
        {
            get { return FormatDisplayId(_id); }
        }

        /// <summary>
        /// A fresh wrapper is returned on each read, so a grid sorting this column compares numbers
        /// (9 before 10) rather than text.
        /// </summary>
        public NumericallySortableDisplayId SortableDisplayId
        {
            get { return new NumericallySortableDisplayId(_id); }
        }

        private static string FormatDisplayId(uint id)
        {
            // Repeaters are numbered from 1 like LogId does (129 is R1).
            return new LogId(id).IsRepeater ? string.Format("R{0}", id - 128) : id.ToString();
        }

        public uint PhysicalId
        {
            get { return _physicalId; }
            set
            {
                if (_physicalId == value)
                    return;
                _physicalId = value;
                RaisePropertyChanged("PhysicalId");
                RaisePropertyChanged("FullName");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                // Null is stored as an empty string, so Name is never null after a set.
                _name = value ?? string.Empty;
                RaisePropertyChanged("Name");
                RaisePropertyChanged("FullName");
            }
        }

        public virtual string FullName
        {
            get { return FormatFullName(); }
        }

        /// <summary>
        /// NullParent gives its text here rather than by overriding FullName: Mono takes the
        /// properties of a bound list from its first item, the NullParent of the parent lists, and
        /// could not read a FullName of NullParent's own from the other items.
        /// </summary>
        protected virtual string FormatFullName()
        {
            // LId's text in parentheses, followed by the name.
            return string.Format("({0}) {1}", LId, Name);
        }

        /// <summary>
        /// The component itself: the value member of the parent drop-down.
        /// </summary>
        public Component Self
        {
            get { return this; }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment == value)
                    return;
                _comment = value ?? string.Empty;
                RaisePropertyChanged("Comment");
            }
        }

        public string ExtraInfo
        {
            get { return _extraInfo; }
        }

        #endregion

        #region Topology

        public Base Device
        {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// The NullParent stands for "no parent" in the parent lists, so it is stored as null. A
        /// parent that would close a loop is refused with InvalidOperationException.
        /// </summary>
        public IParent Parent
        {
            get { return _parent; }
            set
            {
                // NullParent is mapped to null first, so assigning it to a component without a
                // parent changes nothing.
                if (value is NullParent)
                    value = null;
                if (ReferenceEquals(_parent, value))
                    return;
                // Walks up from the new parent; meeting this component means a loop. For example,
                // with B under A, setting A.Parent = B visits B, then A, and throws. The check
                // runs before assignment, so a refused parent leaves the old one in place.
                for (IParent p = value; p != null; p = p.Parent)
                {
                    if (ReferenceEquals(p, this))
                        throw new InvalidOperationException(Strings.StructureExceptionLoop);
                }
                _parent = value;
                RaisePropertyChanged("Parent");
                RaisePropertyChanged("Level");
            }
        }

        /// <summary>
        /// The depth below the central: the central is 0, its direct children 1. A component
        /// without parent counts as 0.
        /// </summary>
        public int Level
        {
            // Counted recursively through each parent's Level, so the cost grows with the depth of
            // the tree.
            get { return _parent == null ? 0 : _parent.Level + 1; }
        }

        /// <summary>
        /// The topmost parent below the central on the way up, or null when the component hangs
        /// directly under the central or under no one.
        /// </summary>
        public IParent UpperParent
        {
            get
            {
                IParent upper = null;
                // For example, a point under repeater R2, which sits under repeater R1 under the
                // central, visits R2, then R1, stops at the central and returns R1.
                for (IParent p = _parent; p != null && !(p is CentralComponent); p = p.Parent)
                    upper = p;
                return upper;
            }
        }

        public bool IsParent
        {
            get { return this is IParent; }
        }

        /// <summary>
        /// Reachable when the chain of parents ends at the central.
        /// </summary>
        public virtual bool Reachable
        {
            // A component without a parent is not reachable; otherwise the answer comes from the
            // parent chain.
            get { return _parent != null && _parent.Reachable; }
        }

        #endregion

        #region Zone and alarm groups

        public Zone Zone
        {
            get { return _zone; }
            set
            {
                if (ReferenceEquals(_zone, value))
                    return;
                _zone = value;
                RaisePropertyChanged("Zone");
            }
        }

        public AGroups AlarmGroups
        {
            get { return _alarmGroups; }
            set
            {
                // A null current set never counts as equal, so the assignment always stores and
                // notifies; otherwise AGroups.Equals decides.
                if (_alarmGroups != null && _alarmGroups.Equals(value))
                    return;
                _alarmGroups = value;
                RaisePropertyChanged("AlarmGroups");
            }
        }

        public AGroups AlarmGroupsCentral
        {
            get { return _alarmGroupsCentral; }
            set
            {
                if (_alarmGroupsCentral != null && _alarmGroupsCentral.Equals(value))
                    return;
                _alarmGroupsCentral = value;
                RaisePropertyChanged("AlarmGroupsCentral");
            }
        }

        public AlarmIndicationStatusEnum AlarmIndicationStatus
        {
            get
            {
                // Support depends on whether the concrete class implements the interface; classes
                // without IAlarmIndicator report Unsupported.
                var ai = this as IAlarmIndicator;
                if (ai == null)
                    return AlarmIndicationStatusEnum.Unsupported;
                return ai.AlarmIndicationEnabled ? AlarmIndicationStatusEnum.Enabled : AlarmIndicationStatusEnum.Disabled;
            }
        }

        public AlarmIndicationStatusEnum LocalAlarmIndicationStatus
        {
            get
            {
                var lai = this as ILocalAlarmIndicator;
                if (lai == null)
                    return AlarmIndicationStatusEnum.Unsupported;
                return lai.LocalAlarmIndicationEnabled ? AlarmIndicationStatusEnum.Enabled : AlarmIndicationStatusEnum.Disabled;
            }
        }

        public bool IsAlarmIndicator
        {
            get { return this is IAlarmIndicator; }
        }

        public bool IsLocalAlarmIndicator
        {
            get { return this is ILocalAlarmIndicator; }
        }

        #endregion

        #region Type

        public TypeCodes.Components TypeCode
        {
            get { return _typeCode; }
            set
            {
                if (_typeCode == value)
                    return;
                _typeCode = value;
                RaisePropertyChanged("TypeCode");
                RaisePropertyChanged("TypeName");
                RaisePropertyChanged("ShortTypeName");
            }
        }

        /// <summary>
        /// Read-only from outside; only Create and deserialization fill it.
        /// </summary>
        public TypeCodes.ComponentFlags TypeFlags
        {
            get { return _typeFlags; }
        }

        public byte Features
        {
            get { return _features; }
            protected set
            {
                if (_features == value)
                    return;
                _features = value;
                RaisePropertyChanged("Features");
            }
        }

        /// <summary>
        /// Plain storage without change notification; Create and deserialization fill it.
        /// </summary>
        public uint ProtocolVersion
        {
            get { return _protocolVersion; }
            set { _protocolVersion = value; }
        }

        public uint TransceiverCount
        {
            get { return _transceiverCount; }
            set { _transceiverCount = value; }
        }

        public string SoftwareVersion
        {
            get { return _softwareVersion; }
            set
            {
                if (_softwareVersion == value)
                    return;
                _softwareVersion = value;
                RaisePropertyChanged("SoftwareVersion");
            }
        }

        #endregion

        #region Configuration and status

        public ComponentConfig Config
        {
            get { return _config; }
            set
            {
                // There is no equality check, so every assignment notifies. A config marked
                // Registered restarts the two-minute recent-registration window; any other config
                // leaves the last time unchanged.
                _config = value;
                if (value != null && value.Registered)
                    _registeredAt = DateTime.Now;
                RaisePropertyChanged("Config");
            }
        }

        public ComponentStatus ComponentStatus
        {
            get { return _componentStatus; }
        }

        public string StatusString
        {
            get { return GetStatusString(); }
        }

        /// <summary>
        /// Subclasses can override this to supply their own text; the base uses the status object's
        /// text.
        /// </summary>
        protected virtual string GetStatusString()
        {
            return _componentStatus.ToString();
        }

        public bool Shutdown
        {
            // False when no config has been set.
            get { return _config != null && _config.Shutdown; }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        public PrioInfo PrioInfo
        {
            get { return _prioInfo; }
            set
            {
                // object.Equals handles a null on either side and otherwise uses PrioInfo's own
                // equality.
                if (Equals(_prioInfo, value))
                    return;
                _prioInfo = value;
                RaisePropertyChanged("PrioInfo");
            }
        }

        public bool WasRegisteredRecently()
        {
            // The test is strictly less than two minutes: 119 seconds after registration gives
            // true and 120 seconds gives false. A component never registered gives false, because
            // the span from MinValue is far larger.
            return DateTime.Now - _registeredAt < sRecentRegistration;
        }

        #endregion

        #region Signal and energy

        public SignalNoisePair CurrentSignalNoisePair
        {
            get { return _currentSignalNoisePair; }
            set
            {
                // Null is accepted and still notifies; ClearValues uses it to blank the values.
                _currentSignalNoisePair = value;
                RaisePropertyChanged("CurrentSignalNoisePair");
            }
        }

        public SignalNoisePair ReferenceSignalNoisePair
        {
            get { return _referenceSignalNoisePair; }
            set
            {
                _referenceSignalNoisePair = value;
                RaisePropertyChanged("ReferenceSignalNoisePair");
            }
        }

        public uint MainEnergyPercent
        {
            get { return _mainEnergyPercent; }
            set
            {
                if (_mainEnergyPercent == value)
                    return;
                _mainEnergyPercent = value;
                RaisePropertyChanged("MainEnergyPercent");
                // EnergyPercent depends on both energy values, so both setters notify it.
                RaisePropertyChanged("EnergyPercent");
            }
        }

        public uint BackupEnergyPercent
        {
            get { return _backupEnergyPercent; }
            set
            {
                if (_backupEnergyPercent == value)
                    return;
                _backupEnergyPercent = value;
                RaisePropertyChanged("BackupEnergyPercent");
                RaisePropertyChanged("EnergyPercent");
            }
        }

        /// <summary>
        /// The weaker of the two energy sources.
        /// </summary>
        public uint EnergyPercent
        {
            // For example, main 80 and backup 35 give 35; after clearing, both are 0 and so is the
            // result.
            get { return Math.Min(_mainEnergyPercent, _backupEnergyPercent); }
        }

        public virtual bool ShowBattery
        {
            get { return true; }
        }

        public bool CanResetBattery
        {
            // Components implementing IParent never offer a battery reset, whatever ShowBattery
            // says.
            get { return ShowBattery && !IsParent; }
        }

        public bool CanBeCalled
        {
            // Needs a parent chain that reaches the central, and the central itself is never
            // callable.
            get { return Reachable && !(this is CentralComponent); }
        }

        public bool CanBeAnalyzerTarget
        {
            get { return !(this is CentralComponent); }
        }

        public void ClearValues()
        {
            ClearValues(ClearValueFlags.AllExceptSoftwareVersion);
        }

        public void ClearValues(ClearValueFlags flags)
        {
            // Either signal bit clears both the current and the reference pair. All resets go
            // through the setters, so bound views are notified.
            if ((flags & (ClearValueFlags.SignalStrength | ClearValueFlags.SignalNoise)) != 0)
            {
                CurrentSignalNoisePair = null;
                ReferenceSignalNoisePair = null;
            }
            if ((flags & ClearValueFlags.MasterEnergy) != 0)
            {
                MainEnergyPercent = 0;
                BackupEnergyPercent = 0;
            }
            if ((flags & ClearValueFlags.StatusValues) != 0)
                _componentStatus.Clear();
            if ((flags & ClearValueFlags.ClearSoftwareVersion) != 0)
                SoftwareVersion = string.Empty;
        }

        #endregion

        /// <summary>
        /// Creates the component class that the type code of the data names (Base.FindTypeByTypeCode
        /// does the same for centrals). Central data gives the device's own central class; a code no
        /// class claims gives a PointComponent.
        /// </summary>
        public static Component Create(Base device, ComponentData data, uint id, string name, string comment, string extraInfo, IParent parent)
        {
            // Central data reuses the runtime class of the device's existing central, so
            // device.CentralComponent must be set. Every other code is looked up by attribute,
            // falling back to PointComponent.
            Type type = data.TypeCode.Code == TypeCodes.Components.Central
                ? device.CentralComponent.GetType()
                : FindTypeByTypeCode((byte)data.TypeCode.Code) ?? typeof(PointComponent);

            // Activator.CreateInstance needs a public parameterless constructor on the chosen
            // class.
            var comp = (Component)Activator.CreateInstance(type);
            // Fields are set directly, so no change events fire while the object is built. Config
            // and Parent go through their setters to record the registration time and to run the
            // NullParent mapping and the loop check.
            comp._device = device;
            comp._id = id;
            comp._name = name ?? string.Empty;
            comp._comment = comment ?? string.Empty;
            comp._extraInfo = extraInfo ?? string.Empty;
            comp._typeCode = data.TypeCode.Code;
            comp._typeFlags = data.TypeCode.Flags;
            comp._physicalId = data.PhysicalId;
            comp.Config = data.Config;
            comp._alarmGroups = data.AlarmGroups;
            comp._alarmGroupsCentral = data.AlarmGroupsCentral;
            comp._prioInfo = data.Priority;
            comp._protocolVersion = data.ProtocolVersion;
            comp._transceiverCount = data.TransceiverCount;
            comp._features = data.Features;
            // Zones are matched by id cast to a byte; with no match the component has no zone.
            comp._zone = device.AllZones.FirstOrDefault(z => z.Id == (byte)data.Zone);
            comp.Parent = parent;
            return comp;
        }

        private static Type FindTypeByTypeCode(byte code)
        {
            Type[] types;
            try
            {
                // Only this assembly is searched; if some types fail to load, the ones that did
                // load are still used.
                types = typeof(Component).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            // Takes the first concrete Component class, in GetTypes order, whose own
            // TypeCodeAttribute lists the code, or null when none matches. Unlike the constructor,
            // this lookup ignores attributes inherited from a base class.
            return (from t in types
                    where typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
                    from TypeCodeAttribute tca in t.GetCustomAttributes(typeof(TypeCodeAttribute), false)
                    where tca.Codes.Contains(code)
                    select t).FirstOrDefault();
        }

        protected void RaisePropertyChanged(string info)
        {
            // Copying the delegate first keeps a handler removed on another thread from turning
            // into a null call between the check and the invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(info));
        }

        private void ComponentStatusPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change inside the status object is reported as a change of both properties that
            // expose it.
            RaisePropertyChanged("ComponentStatus");
            RaisePropertyChanged("StatusString");
        }

        public override string ToString()
        {
            return FullName;
        }

        #region ISerializable Members

        protected Component(SerializationInfo info, StreamingContext context)
        {
            // Referenced objects (parent, zone, device) may not be complete yet, so only the
            // fields are set here, no setters.
            _id = info.GetUInt32("Id");
            _physicalId = info.GetUInt32("PhysicalId");
            _name = info.GetString("Name");
            _comment = info.GetString("Comment");
            _extraInfo = info.GetString("ExtraInfo");
            _parent = (IParent)info.GetValue("Parent", typeof(IParent));
            _zone = (Zone)info.GetValue("Zone", typeof(Zone));
            _alarmGroups = (AGroups)info.GetValue("AlarmGroups", typeof(AGroups));
            _alarmGroupsCentral = (AGroups)info.GetValue("AlarmGroupsCentral", typeof(AGroups));
            // Both type values travel as single bytes, matching GetObjectData, so their enum
            // values must fit in 0 to 255.
            _typeCode = (TypeCodes.Components)info.GetByte("TypeCode");
            _typeFlags = (TypeCodes.ComponentFlags)info.GetByte("TypeFlags");
            _features = info.GetByte("Features");
            _protocolVersion = info.GetUInt32("ProtocolVersion");
            _transceiverCount = info.GetUInt32("TransceiverCount");
            _softwareVersion = info.GetString("SoftwareVersion");
            _config = (ComponentConfig)info.GetValue("Config", typeof(ComponentConfig));
            _componentStatus = (ComponentStatus)info.GetValue("ComponentStatus", typeof(ComponentStatus));
            _enabled = info.GetBoolean("Enabled");
            _prioInfo = (PrioInfo)info.GetValue("PrioInfo", typeof(PrioInfo));
            _currentSignalNoisePair = (SignalNoisePair)info.GetValue("CurrentSignalNoisePair", typeof(SignalNoisePair));
            _referenceSignalNoisePair = (SignalNoisePair)info.GetValue("ReferenceSignalNoisePair", typeof(SignalNoisePair));
            _mainEnergyPercent = info.GetUInt32("MainEnergyPercent");
            _backupEnergyPercent = info.GetUInt32("BackupEnergyPercent");
            _device = (Base)info.GetValue("Device", typeof(Base));
            // A stored null status is replaced before the handler is attached, so status changes
            // are forwarded after loading too.
            if (_componentStatus == null)
                _componentStatus = new ComponentStatus();
            _componentStatus.PropertyChanged += ComponentStatusPropertyChanged;
        }

        /// <summary>
        /// Writes every field except the event and the registration time. Each name must match what
        /// the serialization constructor reads, or saved projects fail to load.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", _id);
            info.AddValue("PhysicalId", _physicalId);
            info.AddValue("Name", _name);
            info.AddValue("Comment", _comment);
            info.AddValue("ExtraInfo", _extraInfo);
            info.AddValue("Parent", _parent, typeof(IParent));
            info.AddValue("Zone", _zone, typeof(Zone));
            info.AddValue("AlarmGroups", _alarmGroups, typeof(AGroups));
            info.AddValue("AlarmGroupsCentral", _alarmGroupsCentral, typeof(AGroups));
            info.AddValue("TypeCode", (byte)_typeCode);
            info.AddValue("TypeFlags", (byte)_typeFlags);
            info.AddValue("Features", _features);
            info.AddValue("ProtocolVersion", _protocolVersion);
            info.AddValue("TransceiverCount", _transceiverCount);
            info.AddValue("SoftwareVersion", _softwareVersion);
            info.AddValue("Config", _config, typeof(ComponentConfig));
            info.AddValue("ComponentStatus", _componentStatus, typeof(ComponentStatus));
            info.AddValue("Enabled", _enabled);
            info.AddValue("PrioInfo", _prioInfo, typeof(PrioInfo));
            info.AddValue("CurrentSignalNoisePair", _currentSignalNoisePair, typeof(SignalNoisePair));
            info.AddValue("ReferenceSignalNoisePair", _referenceSignalNoisePair, typeof(SignalNoisePair));
            info.AddValue("MainEnergyPercent", _mainEnergyPercent);
            info.AddValue("BackupEnergyPercent", _backupEnergyPercent);
            // Device, parent and zone are written as object references, and the formatter restores
            // them as shared references when the graph is read back.
            info.AddValue("Device", _device, typeof(Base));
        }

        #endregion
    }

    /// <summary>
    /// SerializationInfo has no lookup by name; entries written by later versions are optional.
    /// </summary>
    internal static class SerializationInfoExtensions
    {
        /// <summary>
        /// Scans all entries in turn. This lets a reader check for an optional entry before calling
        /// GetValue, which throws on an unknown name.
        /// </summary>
        public static bool Contains(this SerializationInfo info, string name)
        {
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                    return true;
            }
            return false;
        }
    }
}
