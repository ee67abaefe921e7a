namespace WcsService.Model.DTO.Base
{
    /// <summary>
    /// An omitted DeviceSerial keeps the uint default of zero.
    /// </summary>
    public interface IPerDeviceRequest
    {
        /// <summary>
        /// The Serial-Number for the Device to which this query should be directed.
        /// </summary>
        uint DeviceSerial { get; set; }
    }
}
