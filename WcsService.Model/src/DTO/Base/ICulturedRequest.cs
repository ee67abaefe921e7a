namespace WcsService.Model.DTO.Base
{
    /// <summary>
    /// Carries the culture as a plain string rather than a CultureInfo object.
    /// </summary>
    public interface ICulturedRequest
    {
        /// <summary>
        /// The Culture-Info to be used for formatting particular outputs.
        /// </summary>
        string CultureInfo { get; set; }
    }
}
