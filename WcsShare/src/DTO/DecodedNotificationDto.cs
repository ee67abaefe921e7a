using System;
using System.Collections.Generic;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    /// <summary>
    /// Implements only ILoadStoreDictionary, yet still supplies its own table name and key.
    /// </summary>
    [Serializable]
    public sealed class DecodedNotificationDto : ILoadStoreDictionary
    {
        [NonSerialized]
        readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public DecodedNotificationDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            Version = DateTime.UtcNow;
        }
        public DateTime Version { get; set; }

        // the key identifying the user in a http session
        public String User { get; set; }

        // device the events were received on. For distinction between the different
        // clients
        public String DeviceId { get; set; }

        // one of the values of NotificationManager.NOTIFICATION_TYPE_*
        public String NotificationType { get; set; }

        // id of the central device the events originated at - the source
        // of the messages!
        public uint CentralDeviceSerial { get; set; }

        // one of the values of enum StaticNotificationManager.EVENT_TYPE_...
        public string EventType { get; set; }

        // Event source id
        public uint ComponentId { get; set; }

        public string DisplayType { get; set; }

        /// <summary>
        /// Interface-typed, so it can hold any of the decoded status DTOs.
        /// </summary>
        public INotificationStatus Status { get; set; }

        public override string ToString()
        {
            // Without a User the notification counts as unfinished, and the other fields are not
            // formatted.
            if(User == null) { return "Notification unfinished"; }
            // The placeholders are out of order on purpose: {0} is the serial, {1} the user, {2}
            // the device and {6} the status.
            return string.Format("DecodedNotification for {1} on {2} from {0}: {6} ({3}, {4}, Components {5})", CentralDeviceSerial, User, DeviceId, NotificationType, EventType, string.Join(",", ComponentId), Status);
        }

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

        public string GetTableName()
        {
            return GetType().Name;
        }

        public List<string> GetPrimaryKey()
        {
            // A null User, DeviceId, NotificationType or EventType makes a null key part.
            return new List<string> { User, DeviceId, NotificationType, CentralDeviceSerial.ToString(), EventType };
        }

        public List<string> GetPrimaryKeyHeader()
        {
            // The order must match GetPrimaryKey, one header per value.
            return new List<string> { "User", "DeviceId", "NotificationType", "CentralDeviceSerial", "EventType" };
        }
    }
}
