/*
 * Decoded status of one component with its logical and physical ids and named status flags. A
 * wrapper pairs a decoded component with any IDynamicStatusDto status.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class DecodedComponentStatusDto : IDynamicStatusDto, INotificationStatus
    {
        public DateTime Time { get; set; }

        public uint LogicalId { get; set; }
        public uint PhysicalId { get; set; }

        public Container.FlagDescriptor<bool>[] ComponentStatus { get; set; }
    }

    [Serializable]
    public sealed class DecodedComponentWithStatusDto
    {
        public DecodedComponentDto DecodedComponent { get; set; }
        public IDynamicStatusDto DecodedComponentStatus { get; set; }
    }
}
