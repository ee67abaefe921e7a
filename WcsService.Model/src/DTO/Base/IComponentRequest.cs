namespace WcsService.Model.DTO.Base
{
    /// <summary>
    /// Adds a choice of components to a time-windowed, counted query on one device.
    /// </summary>
    public interface IComponentRequest : ITimedRequest, IPerDeviceRequest
    {
        /// <summary>
        /// The LogicalIds of the Components/Channels to be queried.
        /// </summary>
        uint[] LogicalIds { get; set; }
    }
}
