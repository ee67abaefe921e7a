/*
 * Undecoded counterpart of GetDecodedNotifications: it takes the device id and event type from the
 * path on both GET and POST, has no culture, and returns NotificationDto[]. It derives directly
 * from Request<T>, so there is no device serial, count or date filter.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Returns notifications for a certain device and event type.
    /// </summary>
    [Serializable]
    [Api(Description = "This service returns notifications for a certain event type. If a mobile device registers for the push service of Wcs, it should use this service to obtain additional information about the events it received.")]
    [Route(@"/user/notifications/{DeviceId}/{EventType}", "GET")]
    [Route(@"/user/notifications/{DeviceId}/{EventType}", "POST")]
    public sealed class GetNotifications : Request<NotificationDto[]>
    {
        [ApiMember(Name = "DeviceId", Description = "ID of the mobile device that received a notification from Wcs",
            ParameterType = "path", DataType = "string", IsRequired = true)]
        public string DeviceId
        {
            get;
            set;
        }

        [ApiMember(Name = "EventType", Description = "Type of the event (e.g. collapse key). You may use \"Priority\" or \"Event\" here.",
            ParameterType = "path", DataType = "string", IsRequired = true)]
        public string EventType
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Ids over 10 characters are cut to their first 10 plus "..." to keep log lines short,
            // for example "GetNotifications(abcdefghij...,Event)". DeviceId must not be null here,
            // because .Length is read first.
            return DeviceId.Length > 10 ?
                string.Format("GetNotifications({0}...,{1})", DeviceId.Substring(0, 10), EventType)
                :
                string.Format("GetNotifications({0},{1})", DeviceId, EventType);
        }
    }
}
