/*
 * Describes an event log entry as raw bytes, a timestamp and a direction string.
 */
using System;

namespace WcsShare.DTO.Model
{
    public interface IEventLogEntryDto
    {
        byte[] Data { get; set; }

        DateTime Time { get; set; }

        string Direction { get; set; }
    }
}
