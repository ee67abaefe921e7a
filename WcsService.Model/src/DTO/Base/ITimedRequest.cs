using System;

namespace WcsService.Model.DTO.Base
{
    /// <summary>
    /// Before and After are non-nullable DateTime values, so omitted ones keep DateTime.MinValue;
    /// an omitted Count stays zero.
    /// </summary>
    public interface ITimedRequest : IPerDeviceRequest
    {
        /// <summary>
        /// The count of values that should be returned.
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// Timestamp, the returned values should newer be than this (usually null/DateTime.MaxDate).
        /// </summary>
        DateTime Before { get; set; }

        /// <summary>
        /// Timestamp, the returned values should older than this (usually null/DateTime.MinDate).
        /// </summary>
        DateTime After { get; set; }
    }
}
