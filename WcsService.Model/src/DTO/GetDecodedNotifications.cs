/*
 * Request for decoded notifications sent to one mobile device for one event type, in a chosen
 * culture. The GET route takes all three values from the path; the POST route has no placeholders,
 * so they come from the body. It derives directly from Request<T>, so it carries no device serial
 * or time window.
 */
using System;
using ServiceStack.ServiceHost;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsService.Model.DTO
{
    /// <summary>
    /// Returns decoded notifications for a certain device and event type.
    /// </summary>
    [Serializable]
    [Route(@"/user/notifications/{DeviceId}/{EventType}/{CultureInfo}", "GET")]
    [Api(Description = "This service returns decoded notifications for a certain event type. If a mobile device registers for the push service of Wcs, it should use this service to obtain additional information about the events it received.")]
    [Route(@"/user/notifications/", "POST")]
    public sealed class GetDecodedNotifications : Request<DecodedNotificationDto[]>, ICulturedRequest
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

        [ApiMember(Name = "CultureInfo", ParameterType = "path", DataType = "string", IsRequired = true,
            Description = "Culture Name as specified by http://msdn.microsoft.com/en-us/goglobal/bb896001.aspx")]
        public string CultureInfo
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Shortens long device ids for logging: ids over 10 characters keep their first 10
            // plus "...", so "abcdefghijkl" becomes "abcdefghij...". DeviceId must be set before
            // this runs, because a null value makes .Length throw NullReferenceException.
            string truncatedId = DeviceId.Length > 10 ? string.Format("{0}...", DeviceId.Substring(0, 10)) : DeviceId;      

            return string.Format("GetDecodedNotifications({0}, {1}, {2})", truncatedId, EventType, CultureInfo);
        }
    }
}
