/*
 * Decoded state of four sensor lines and two sounder lines at one point in time, each given as an
 * array of named boolean flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace WcsShare.DTO
{
    [Serializable]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public sealed class DecodedLineStatusDto : Model.INotificationStatus
    {
        public DateTime Time { get; set; }
        
        public Container.FlagDescriptor<bool>[] SensorLine1 { get; set; }
        public Container.FlagDescriptor<bool>[] SensorLine2 { get; set; }
        public Container.FlagDescriptor<bool>[] SensorLine3 { get; set; }
        public Container.FlagDescriptor<bool>[] SensorLine4 { get; set; }
        public Container.FlagDescriptor<bool>[] SounderLine1 { get; set; }
        public Container.FlagDescriptor<bool>[] SounderLine2 { get; set; }
    }
}
