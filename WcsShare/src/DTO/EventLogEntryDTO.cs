/*
 * Holds one logged event of a central device: its time, direction, raw bytes, type, affected ids
 * and severity strings. A reflection helper converts the values to and from string-keyed
 * dictionaries, and it is rebuilt after deserialization because it is not serialized. Each device
 * serial gets its own table name. Time is used as the indexed column, the relevant time column,
 * the primary key and the only basis of the nested comparer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Globalization;
using WcsShare.DTO.Attributes;
using WcsShare.DTO.Model;
using WcsShare.Util;

namespace WcsShare.DTO
{
    [Serializable]
    [Index("Time", new[] {"Time"})]
    [Index("TypeSeverity", new[] {"Type", "Severity"})]
    public sealed class EventLogEntryDto : IUpdatableDatabaseDto, IEventLogEntryDto
    {
        // Bound to this instance and excluded from serialization, so both the constructor and
        // OnDeserialized must create it; otherwise the dictionary methods would find it null after
        // deserialization.
        [NonSerialized] private LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public EventLogEntryDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
            // Version starts as the construction time in UTC, not as the event Time.
            Version = DateTime.UtcNow;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }

        public uint CentralDeviceSerialNumber { get; set; }

        [Time] public DateTime Time { get; set; }

        [MaxStringLength(20)] public string Direction { get; set; }

        public byte[] Data { get; set; }

        [MaxStringLength(50)] public string Type { get; set; }

        public uint[] AffectedIds { get; set; }

        [MaxStringLength(50)] public string[] Severity { get; set; }

        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }

        public string GetTableName()
        {
            // The table name is per device; for example, serial 42 gives "EventLogEntryDto42".
            return GetType().Name + CentralDeviceSerialNumber;
        }

        public DateTime Version { get; set; }

        public string GetRelevantTimeColumn()
        {
            return "Time";
        }

        public override string ToString()
        {
            // The line reads time, direction, the serial in brackets, then Data as hex.
            return string.Format("{0} {1}: [{2}] {3}", UnitConverter.ToIso8601LogString(Time), Direction,
                CentralDeviceSerialNumber,
                QuaraTro.Utilities.Converter.Bytes2HexStr(Data, true));
        }

        public static IComparer<EventLogEntryDto> GetEventLogEntryTimeComparer()
        {
            return new EventLogEntryTimeComparer();
        }

        public static IEqualityComparer<EventLogEntryDto> GetEventLogEntryTimeEqualityComparer()
        {
            return new EventLogEntryTimeComparer();
        }

        public List<string> GetPrimaryKey()
        {
            // Formats with the invariant culture so the key text is the same under any locale.
            return new List<string> {Time.ToString(CultureInfo.InvariantCulture)};
        }

        public List<string> GetPrimaryKeyHeader()
        {
            return new List<string> {"Time"};
        }

        // Orders and equates entries by Time alone, so two entries with equal times count as equal
        // whatever their other fields hold; hashing Time keeps GetHashCode consistent with Equals.
        private sealed class EventLogEntryTimeComparer : IComparer<EventLogEntryDto>, IEqualityComparer<EventLogEntryDto>
        {
            public int Compare(EventLogEntryDto x, EventLogEntryDto y)
            {
                return x.Time.CompareTo(y.Time);
            }

            public bool Equals(EventLogEntryDto x, EventLogEntryDto y)
            {
                return Compare(x, y) == 0;
            }

            public int GetHashCode(EventLogEntryDto obj)
            {
                return obj.Time.GetHashCode();
            }
        }
    }
}
