/*
 * Time-stamped operational status as named boolean flags, usable as a notification status.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class DecodedOperationalStatusDto : INotificationStatus
    {
        public DateTime Time { get; set; }
        public Container.FlagDescriptor<bool>[] OperationalStatus { get; set; }
    }
}
