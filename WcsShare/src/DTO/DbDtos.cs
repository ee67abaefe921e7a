/*
 * Serializable records for per-central-device data and system tables, plus two decoded shapes that
 * carry no storage code. Each storable class builds a LoadStoreDictionaryHelper around itself in
 * its constructor and forwards its three dictionary methods to it. Eight classes name their table
 * as class name plus central serial, giving one table per central device, while AuthorizationDto
 * and ConnectionDto use the bare class name. Updatable classes expose parallel key-value and
 * key-name lists. The IContentComparable classes instead compare a chosen subset of fields, and
 * every one of them leaves Version out of the comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;
using WcsShare.Util;

namespace WcsShare.DTO
{
    /// <summary>
    /// A decoded form of a central device status: a timestamp and an array of named boolean flags.
    /// It has no storage helper or table name.
    /// </summary>
    [Serializable]
    public sealed class DecodedCentralDeviceStatusDto:IDynamicStatusDto, INotificationStatus
    {
        public DateTime Time { get; set; }
        /// <summary>
        /// Each entry carries its own Name and Text, so consumers can read the flags without
        /// knowing bit positions.
        /// </summary>
        public Container.FlagDescriptor<bool>[] CentralStatus { get; set; }
    }
    /// <summary>
    /// Stores the raw 16-bit central status word with a timestamp, one table per central device.
    /// </summary>
    [Serializable]
    public sealed class CentralDeviceStatusDto:IGenericDatabaseDto, IDeviceTableName, IContentComparable
    {
        /// <summary>
        /// Set only in the constructor and excluded from serialization; all dictionary methods go
        /// through it.
        /// </summary>
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public CentralDeviceStatusDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            // Version defaults to construction time in UTC.
            Version = DateTime.UtcNow;
        }

        /// <summary>
        /// Marked with the Time attribute, the same as Version in CentralDeviceVersionDto and
        /// OperationalStatusDto.
        /// </summary>
        [Time]
        public DateTime Version { get; set; }
        public UInt32 CentralDeviceSerialNumber { get; set; }
        public ushort Raw { get; set; }


        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        /// <summary>
        /// Adds the serial to the class name. Serial 1234 gives "CentralDeviceStatusDto1234", so
        /// records from different central devices land in separate tables.
        /// </summary>
        public string GetTableName()
        {
            return GetType().Name+CentralDeviceSerialNumber;
        }
        #endregion

        #region IContentComparable
        /// <summary>
        /// The "as" cast yields null for a null argument or another type, and both cases return
        /// false. Version is ignored, so two readings taken at different times with the same serial
        /// and Raw count as equal.
        /// </summary>
        public bool CompareContent(IContentComparable other)
        {

             var o = other as CentralDeviceStatusDto;
             if (o != null)
             {
                 return (CentralDeviceSerialNumber == o.CentralDeviceSerialNumber &&
                    Raw == o.Raw);
                        
             }

            return false;
        }
        #endregion IContentComparable
    }


    /// <summary>
    /// Battery readings for one component, identified by LogicalId, stored in the table of its
    /// central device.
    /// </summary>
    [Serializable]
    public sealed class ComponentBatteryDto:IComponentDto, IDeviceTableName, IContentComparable
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ComponentBatteryDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }
        public UInt32 LogicalId { get; set; }
        public UInt32 PrimaryBatteryPercent { get; set; }
        public Single PrimaryBatteryVoltage { get; set; }
        public Single PrimaryBatteryResistance { get; set; }
        public UInt32 SecondaryBatteryPercent { get; set; }
        public Single SecondaryBatteryVoltage { get; set; }
        public Single SecondaryBatteryResistance { get; set; }
        /// <summary>
        /// The tertiary values are nullable, so a component without a third battery can leave them
        /// unset.
        /// </summary>
        public UInt32? TertiaryBatteryPercent { get; set; }
        public Single? TertiaryBatteryVoltage { get; set; }
        public UInt32 CentralDeviceSerialNumber { get; set; }


        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name+CentralDeviceSerialNumber;
        }
        #endregion
        #region IContentComparable
        public bool CompareContent(IContentComparable other)
        {
            var o = other as ComponentBatteryDto;
            if (o != null)
            {
                // Single.Equals is used for the floats, which, unlike ==, treats two NaN values as
                // equal. LogicalId, Version and both tertiary values are not compared, so readings
                // that differ only there count as equal.
                return (CentralDeviceSerialNumber == o.CentralDeviceSerialNumber &&
                    PrimaryBatteryPercent == o.PrimaryBatteryPercent &&
                    PrimaryBatteryVoltage.Equals(o.PrimaryBatteryVoltage) &&
                    PrimaryBatteryResistance.Equals(o.PrimaryBatteryResistance) &&
                    SecondaryBatteryPercent == o.SecondaryBatteryPercent &&
                    SecondaryBatteryVoltage.Equals(o.SecondaryBatteryVoltage) &&
                    SecondaryBatteryResistance.Equals(o.SecondaryBatteryResistance));
            }

            return false;
        }
        #endregion IContentComparable
    }

    /// <summary>
    /// Updatable description of one component in a central device's table. The key is LogicalId
    /// alone, so within one table each LogicalId names one row.
    /// </summary>
    [Serializable]
    public sealed class ComponentDto : IUpdatableDatabaseDto, IDeviceTableName
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ComponentDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }
        #region IStatusDto members
        public UInt32 CentralDeviceSerialNumber { get; set; }
        public UInt32 LogicalId { get; set; }
        public UInt32 PhysicalId { get; set; }
        public String Name { get; set; }
        public Byte TypeCode { get; set; }
        public Byte ComponentFlags { get; set; }
        public Int32 Parent { get; set; }
        /// <summary>
        /// Path, ComponentConfig and AlarmGroups are kept as raw byte arrays here;
        /// DecodedComponentDto holds readable forms under the same names.
        /// </summary>
        public Byte[] Path { get; set; }
        public Byte[] ComponentConfig { get; set; }
        public UInt16 Priority { get; set; }
        public Byte[] AlarmGroups { get; set; }
        public Byte Zone { get; set; }
        public Byte Features { get; set; }
        public UInt32 Level { get; set; }
        public UInt32 SlotOffset { get; set; }
        public UInt32 ProtocolVersion { get; set; }
        public UInt32 TransceiverCount { get; set; }
        /// <summary>
        /// Nullable, so a component without a signal or noise reading can leave these unset.
        /// </summary>
        public Int32? SignalStrength { get; set; }
        public Int32? NoiseLevel { get; set; }
        public byte[] Raw { get; set; }
        #endregion IStatusDto members

        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name + CentralDeviceSerialNumber;
        }
        #endregion
        #region Update interface
        /// <summary>
        /// Only LogicalId forms the key: LogicalId 42 gives ["42"], paired with the header
        /// "LogicalId". Uniqueness across central devices comes from the serial in the table name,
        /// not from the key.
        /// </summary>
        public List<string> GetPrimaryKey()
        {
            return new List<string>{LogicalId.ToString()};
        }

        public List<string> GetPrimaryKeyHeader()
        {
            return new List<string> { "LogicalId" };
        }
        #endregion
    }


    /// <summary>
    /// One signal-strength sample for a component in the per-central table.
    /// </summary>
    [Serializable]
    public sealed class ComponentSignalStrengthDto : IComponentDto, IDeviceTableName, IContentComparable
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ComponentSignalStrengthDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }
        public UInt32 LogicalId { get; set; }
        public Int32 SignalStrength { get; set; }
        public Int32? NoiseLevel { get; set; }
        public Int32 Amplifier { get; set; }
        public UInt32 CentralDeviceSerialNumber { get; set; }


        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name+CentralDeviceSerialNumber;
        }
        #endregion
        #region IContentComparable
        public bool CompareContent(IContentComparable other)
        {
            var o = other as ComponentSignalStrengthDto;
            if (o != null)
            {
                // NoiseLevel and Version are not compared, so two samples that differ only in
                // noise or time count as equal.
                return (CentralDeviceSerialNumber == o.CentralDeviceSerialNumber &&
                        LogicalId == o.LogicalId &&
                        SignalStrength == o.SignalStrength &&
                        Amplifier == o.Amplifier);
            }

            return false;
        }
        #endregion IContentComparable
    }

    /// <summary>
    /// Raw status bytes for one component, with its logical and physical ids, in the per-central
    /// table.
    /// </summary>
    [Serializable]
    public sealed class ComponentStatusDto : IComponentDto, IDeviceTableName, IContentComparable
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ComponentStatusDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }
        public UInt32 CentralDeviceSerialNumber { get; set; }
        public byte[] Raw { get; set; }
        public UInt32 LogicalId { get; set; }
        public UInt32 PhysicalId { get; set; }


        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name + CentralDeviceSerialNumber;
        }
        #endregion

        #region IContentComparable
        public bool CompareContent(IContentComparable other)
        {

            var o = other as ComponentStatusDto;
            if (o != null)
            {
                // SequenceEqual compares element by element and needs both arrays non-null. For
                // example, {1,2} against {1,2,0} is unequal because of the length. The serial is
                // checked first, so a serial mismatch returns before the arrays are read.
                return (CentralDeviceSerialNumber == o.CentralDeviceSerialNumber &&
                    Raw.SequenceEqual(o.Raw) &&
                    LogicalId == o.LogicalId &&
                    PhysicalId == o.PhysicalId);
            }

            return false;
        }
        #endregion IContentComparable
    }

    /// <summary>
    /// Authorization record in the shared system table "AuthorizationDto", keyed by UserId only.
    /// </summary>
    [Serializable]
    public sealed class AuthorizationDto : IUpdatableDatabaseDto, ISystemTableName
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public String UserId { get; set; }
        /// <summary>
        /// Actions and Centrals are arrays with no key role; only UserId identifies the row.
        /// </summary>
        public String[] Actions { get; set; }
        public String[] Centrals { get; set; }
        public DateTime Version { get; set; }
        public AuthorizationDto()
        {
            mLoadStoreDictionaryHelper=new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name;
        }
        #endregion

        #region Update interface
        /// <summary>
        /// Holds one value, the UserId, which may be a null entry if UserId is unset.
        /// </summary>
        public List<string> GetPrimaryKey()
        {
            return new List<string>{UserId};
        }

        public List<string> GetPrimaryKeyHeader()
        {
            return new List<string>{"UserId"};
        }
        #endregion
    }

    /// <summary>
    /// Connection state for one central device, kept in the shared table "ConnectionDto" and keyed
    /// by its serial.
    /// </summary>
    [Serializable]
    public sealed class ConnectionDto : IUpdatableDatabaseDto, ISystemTableName
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public ConnectionDto()
        {
            mLoadStoreDictionaryHelper=new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }
        public UInt32 CentralDeviceSerialNumber { get; set; }
        public DateTime FirstConnect { get; set; }
        public DateTime LastConnect { get; set; }
        public String Description { get; set; }
        public Boolean IsConnected { get; set; }
        public Boolean IsPaused { get; set; }
        /// <summary>
        /// Declared as a 64-bit integer; the unit is not fixed by this class.
        /// </summary>
        public Int64 TotalUptime { get; set; }
        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name;
        }
        #endregion

        #region Update interface
        public List<string> GetPrimaryKey()
        {
            // Serial 1234 gives ["1234"], paired with "CentralDeviceSerialNumber"; Version is not
            // part of the key, so repeated updates address the same row.
            return new List<string>{CentralDeviceSerialNumber.ToString()};
        }

        public List<string> GetPrimaryKeyHeader()
        {
            return new List<string>{"CentralDeviceSerialNumber"};
        }
        #endregion
    }

    /// <summary>
    /// Version information reported by a central device, stored per device. It has no key and no
    /// content comparison, and it also serves as a dynamic command result.
    /// </summary>
    [Serializable]
    public sealed class CentralDeviceVersionDto : IGenericDatabaseDto , IDeviceTableName, IDynamicCommandResultDto
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public CentralDeviceVersionDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        /// <summary>
        /// The same value that GetTableName appends, so it must be set before the table name is
        /// read.
        /// </summary>
        public UInt32 CentralDeviceSerialNumber { get; set; }
        public String TypeName { get; set; }
        public UInt32 CentralDeviceRevisionNumber { get; set; }
        public UInt32 ProtocolVersionMajor { get; set; }
        public UInt32 ProtocolVersionMinor { get; set; }
        public UInt32 SoftwareVersionMajor { get; set; }
        public UInt32 SoftwareVersionMinor { get; set; }
        public UInt32 SoftwareVersionBuild { get; set; }
        public UInt32 PcSoftwareVersionMajor { get; set; }
        public UInt32 PcSoftwareVersionMinor { get; set; }
        public UInt32 PcSoftwareVersionBuild { get; set; }
        public Byte Transceiver1Version { get; set; }
        public Byte Transceiver2Version { get; set; }
        /// <summary>
        /// Carries the Time attribute like Version in CentralDeviceStatusDto and
        /// OperationalStatusDto.
        /// </summary>
        [Time]
        public DateTime Version { get; set; }

        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name+CentralDeviceSerialNumber;
        }
        #endregion
    }

    /// <summary>
    /// A readable form of a component. It uses the member names of ComponentDto, but several byte
    /// fields appear here as flag descriptor arrays or strings, and it has no storage helper or
    /// table name.
    /// </summary>
    [Serializable]
    public sealed class DecodedComponentDto
    {
        public DateTime Time { get; set; }
        #region IStatusDto members
        public UInt32 LogicalId { get; set; }
        public UInt32 PhysicalId { get; set; }
        public String Name { get; set; }
        public Byte TypeCode { get; set; }
        public String TypeName { get; set; }
        /// <summary>
        /// Each flag carries its own name and text, unlike the single byte of the same name in
        /// ComponentDto.
        /// </summary>
        public Container.FlagDescriptor<Boolean>[] ComponentFlags { get; set; }
        public Int32 Parent { get; set; }
        public Byte[] Path { get; set; }
        public Container.FlagDescriptor<Boolean>[] ComponentConfig { get; set; }
        public UInt16 Priority { get; set; }
        public String AlarmGroups { get; set; }
        public String Zone { get; set; }
        public Container.FlagDescriptor<Boolean>[] Features { get; set; }
        public UInt32 Level { get; set; }
        public UInt32 SlotOffset { get; set; }
        public UInt32 ProtocolVersion { get; set; }
        public UInt32 TransceiverCount { get; set; }
        #endregion IStatusDto members
    }

    /// <summary>
    /// A readable event log entry with no storage code.
    /// </summary>
    [Serializable]
    public sealed class DecodedEventLogEntryDto
    {
        public DateTime Time { get; set; }
        public String Text { get; set; }
        public String Direction { get; set; }
        public String Type { get; set; }
        public String Category { get; set; }
        public UInt32[] AffectedIds { get; set; }
        public String[] Severity { get; set; }

        public override string ToString()
        {
            // Concatenates the fields with spaces, then puts the joined Severity and AffectedIds
            // in parentheses. For example, Severity {"a","b"} and AffectedIds {3,5} end the text
            // with "(a,b 3,5)". string.Join needs both arrays non-null.
            return Time + " "+Type +" " + Direction + " " + Text + " (" + string.Join(",", Severity) + " " + string.Join(",",AffectedIds) + ")";
        }
    }

    /// <summary>
    /// DB connection only
    /// </summary>
    [Serializable]
    [Index("SourceTarget", new string[] { "ParentLogicalId", "TargetLogicalId", "Version" })]
    public sealed class MovingAverageRSSIDto : IGenericDatabaseDto, IDeviceTableName, IContentComparable
    {
        // Set only in the constructor and excluded from serialization. The class declares the
        // "SourceTarget" index over ParentLogicalId, TargetLogicalId and Version, the same order
        // as a lookup by parent, target and time.
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;
        
        public MovingAverageRSSIDto()
        {
            mLoadStoreDictionaryHelper=new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }
        public UInt32 ParentLogicalId { get; set; }
        public UInt32 TargetLogicalId { get; set; }
        // Stored as a 32-bit integer, so any averaging happens outside this class.
        public Int32 AverageSignalStrength { get; set; }
        public Int32? CurrentAverageNoise { get; set; }
        public UInt32 CentralDeviceSerialNumber { get; set; }
        public DateTime Version { get; set; }

        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            return GetType().Name+CentralDeviceSerialNumber;
        }
        #endregion
        #region IContentComparable
        public bool CompareContent(IContentComparable other)
        {
            var o = other as MovingAverageRSSIDto;
            if (o != null)
            {
                // CurrentAverageNoise is compared with the lifted == operator, so two nulls are
                // equal while null against any value is unequal. Version is not compared.
                return (CentralDeviceSerialNumber == o.CentralDeviceSerialNumber &&
                        ParentLogicalId == o.ParentLogicalId &&
                        TargetLogicalId == o.TargetLogicalId &&
                        AverageSignalStrength == o.AverageSignalStrength &&
                        CurrentAverageNoise == o.CurrentAverageNoise);
            }

            return false;
        }
        #endregion IContentComparable
    }


    /// <summary>
    /// Same layout as CentralDeviceStatusDto: a 16-bit raw word, the serial and a timestamp, stored
    /// in a per-central table.
    /// </summary>
    [Serializable]
    public sealed class OperationalStatusDto : IGenericDatabaseDto, IDeviceTableName, IContentComparable
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public OperationalStatusDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }
     
        [Time]
        public DateTime Version { get; set; }
        public UInt32 CentralDeviceSerialNumber { get; set; }
        public ushort Raw { get; set; }


        #region Dictionary related
        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
        #endregion

        #region Name convention

        public string GetTableName()
        {
            // Serial 1234 gives "OperationalStatusDto1234".
            return GetType().Name+CentralDeviceSerialNumber;
        }
        #endregion
        #region IContentComparable
        public bool CompareContent(IContentComparable other)
        {

            var o = other as OperationalStatusDto;
            if (o != null)
            {
                // Compares only the serial and the raw word, so time differences alone never make
                // two records unequal.
                return (CentralDeviceSerialNumber == o.CentralDeviceSerialNumber &&
                    Raw == o.Raw);
            }

            return false;
        }
        #endregion IContentComparable
    }
}
