namespace WcsShare.DTO
{
    /// <summary>
    /// Signature for Components that can be contained within the physical device.
    /// </summary>
    public interface IComponentDto : IGenericDatabaseDto
    {
        /// <summary>
        /// Logical identifier of the device this component belongs to, kept separately from the
        /// database key.
        /// </summary>
        uint LogicalId { get; set; }
    }
}
