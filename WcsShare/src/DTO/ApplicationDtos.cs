/*
 * Two serializable records, one for notifications and one for registered user devices, are stored
 * in system tables named after their class. Each constructor wraps the new instance in a
 * LoadStoreDictionaryHelper and stamps Version with the current UTC time. The three dictionary
 * methods only forward to that helper. GetPrimaryKey and GetPrimaryKeyHeader return parallel
 * lists, so entry i of the key pairs with entry i of the header.
 */
using System;
using System.Collections.Generic;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;
using WcsShare.Util;

namespace WcsShare.DTO
{
    /// <summary>
    /// Declares an index named "UserDevice" over the User and DeviceId columns.
    /// </summary>
    [Serializable]
    [Index("UserDevice",new string[]{"User","DeviceId"})]
    public sealed class NotificationDto : IUpdatableDatabaseDto, ISystemTableName
    {
        // Excluded from serialization and set only in the constructor; every dictionary method
        // depends on it.
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public NotificationDto()
        {
            mLoadStoreDictionaryHelper=new LoadStoreDictionaryHelper(this);
            // Defaults to creation time in UTC; it is also the first part of this class's primary
            // key.
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }

        [MaxStringLength(50)]
        public string User { get; set; }

        [MaxStringLength(500)]
        public string DeviceId { get; set; }

        public string NotificationType { get; set; }

        public uint CentralDeviceSerial { get; set; }
        
        [MaxStringLength(50)]
        public string EventType { get; set; }

        public uint ComponentId { get; set; }

        public string DisplayType { get; set; }

        public byte[] Raw { get; set; }

        public override string ToString()
        {
            // With no User the record counts as unfinished. Arguments are placed out of order: {0}
            // is the serial, {1} User, {2} DeviceId. For example, serial 7, User "u", DeviceId
            // "d", type "t", event "e" and component 3 give "Notification for u on d from 7: t --
            // e (Components 3)".
            if(User!=null)
                return string.Format("Notification for {1} on {2} from {0}: {3} -- {4} (Components {5})",CentralDeviceSerial,User,DeviceId,NotificationType,EventType,string.Join(",",ComponentId));

            return "Notification unfinished";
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

        // Gives the bare class name, "NotificationDto", so all notifications share one table.
        public string GetTableName()
        {
            return GetType().Name;
        }
        #endregion

        #region Update interface
        public List<string> GetPrimaryKey()
        {
            // Seven values in the same order as GetPrimaryKeyHeader. Version is rendered with
            // UnitConverter.ToMySqlDateTimeString, and the numbers use ToString. Because Version
            // is part of the key, two instances made at different moments differ in key even if
            // every other field matches.
            return new List<string>
                       {
                           UnitConverter.ToMySqlDateTimeString(Version),
                           User,
                           DeviceId,
                           NotificationType,
                           CentralDeviceSerial.ToString(),
                           EventType,
                           ComponentId.ToString()
                       };
        }

        public List<string> GetPrimaryKeyHeader()
        {
            // Column names must stay aligned by position with the values from GetPrimaryKey;
            // reordering one list without the other mismatches the key.
            return new List<string>
                       {
                           "Version",
                           "User",
                           "DeviceId",
                           "NotificationType",
                           "CentralDeviceSerial",
                           "EventType",
                           "ComponentId"
                       };
        }
        #endregion
    }

    /// <summary>
    /// A device registration is keyed by User, DeviceId and DeviceType. Version and IsActive are
    /// not part of the key, so a later update with the same three values addresses the same row.
    /// </summary>
    [Serializable]
    public sealed class DeviceRegistryDto : IUpdatableDatabaseDto, ISystemTableName
    {
        [NonSerialized]
        private readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public DeviceRegistryDto()
        {
            mLoadStoreDictionaryHelper=new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }

        public DateTime Version { get; set; }

        public string User { get; set; }

        public string DeviceId { get; set; }

        public string DeviceType { get; set; }

        public bool IsActive { get; set; }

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
            // Holds three values in the same order as the header list below. A null User or
            // DeviceId is passed through as a null entry.
            return new List<string>
                       {
                           User,
                           DeviceId,
                           DeviceType
                       };
        }

        public List<string> GetPrimaryKeyHeader()
        {
            return new List<string>
                       {
                           "User",
                           "DeviceId",
                           "DeviceType"
                       };
        }
        #endregion
    }
}
