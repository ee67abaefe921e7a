namespace WcsService.Model.DTO.Base
{
    /// <summary>
    /// Type and severity filters travel as plain strings, not as enum values.
    /// </summary>
    public interface IEventLogEntriesRequest
    {
        /// <summary>
        /// EventLogTypes defined as Strings.
        /// </summary>
        string[] Types { get; set; }

        /// <summary>
        /// EventLogSeverities defined as Strings.
        /// </summary>
        string[] Severities { get; set; }

        uint[] AffectedIds { get; set; }
    }
}
