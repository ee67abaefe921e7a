/*
 * A raw event log entry made of bytes, a time and a direction.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class SimpleEventLogEntryDto : IEventLogEntryDto
    {
        /// <summary>
        /// These defaults avoid nulls: an empty array, DateTime.MinValue and an empty string.
        /// </summary>
        public SimpleEventLogEntryDto()
        {
            Data = new byte[0];
            Time = DateTime.MinValue;
            Direction = string.Empty;
        }

        public byte[] Data { get; set; }
        public DateTime Time { get; set; }
        public string Direction { get; set; }
    }
}
