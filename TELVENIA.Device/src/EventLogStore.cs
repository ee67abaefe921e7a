/*
 * Keeps an ordered list of event log entries, each numbered by its 1-based position, and persists
 * it through ISerializable by packing the whole list into one protobuf byte array under the key
 * "data". Entries come in one at a time through Add or AddRange, optionally screened by Filter, or
 * in bulk from ImportBinary, which scans a raw buffer for length-prefixed records. Reading the
 * data back renumbers the entries, so Index always follows list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using System.IO;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;

namespace TELVENIA.Device
{
    [Serializable]
    public class EventLogStore : ISerializable
    {
        [NonSerialized]
        List<EventLogEntry> _list;

        public EventLogStore()
        {
            _list = new List<EventLogEntry>();
        }

        /// <summary>
        /// Rebuilds the list from the "data" bytes and reassigns Index as 1..n, the same numbering
        /// Add would give.
        /// </summary>
        protected EventLogStore(SerializationInfo info, StreamingContext context)
        {
            var data = (byte[])info.GetValue("data", typeof(byte[]));
            var ms = new MemoryStream(data);
            _list = Serializer.Deserialize<List<EventLogEntry>>(ms);
            int index = 1;
            foreach (var entry in this._list)
            {
                entry.Index = index++;
            }
        }

        /// <summary>
        /// Each record is a length byte L, a direction byte, a 6-byte timestamp and a payload, with
        /// 0x0a and 0x0d at offsets L-2 and L-1 from the length byte.
        /// </summary>
        public void ImportBinary(Base _device, byte[] data, List<int> errorBytes, List<int> errorPackets)
        {
            for (int i = 0; i < data.Length; i++)
            {
                byte length = data[i];
                try
                {
                    // Valid lengths run from 13 to 64. On a failed check the offset goes into
                    // errorBytes and the scan moves on by one byte to resynchronise.
                    if (length < 4 + 9 || length > 64
                        || (data[(i + length - 2)] != 0x0a
                        || data[(i + length - 1)] != 0x0d))
                    {
                        errorBytes.Add(i);
                        continue;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    // A length that runs past the end of the buffer is skipped without being
                    // recorded.
                    continue;
                }

                try
                {
                    var dataRecord = new byte[length - 2];
                    Array.Copy(data, i + 1, dataRecord, 0, length - 2);

                    var dir = (EventLogEntry.DirectionEnum)dataRecord.First();
                    var ts = (DateTime)new TELVENIA.Device.Types.TimeStamp(
                            dataRecord
                            .Skip(1)
                            .Take(6)
                            .ToArray()
                        );
                    // Timestamps more than three 365-day years from now, in either direction,
                    // reject the packet.
                    double ageYears = System.Math.Abs((DateTime.Now - ts).TotalDays) / 365D;
                    if (ageYears > 3)
                    {
                        errorPackets.Add(i);
                    }
                    else
                    {
                        // For L = 20 the record holds 18 bytes, and the payload is record bytes 7
                        // to 17 (11 bytes).
                        byte[] framePayload = dataRecord.Skip(7).Take(length - 9).ToArray();

                        // Passing false means imported entries bypass Filter.
                        this.Add(new EventLogEntry(_device, ts, framePayload, dir, null), false);
                    }
                    // Moves to the record's last byte, so the loop's i++ lands on the next length
                    // byte. Age-rejected packets are skipped the same way, but after an exception
                    // the scan advances only one byte.
                    i += length - 1;
                }
                catch (Exception)
                {
                    errorPackets.Add(i);
                }
            }
        }

        public void AddRange(IEnumerable<EventLogEntry> entries, bool filter)
        {
            foreach (var entry in entries)
            {
                this.Add(entry, filter);
            }
        }

        public void Add(EventLogEntry entry, bool filter)
        {
            if (filter && !this.Filter(entry))
                return;
            // Index is the entry's 1-based position, so the third entry added gets 3.
            entry.Index = this.List.Count + 1;
            this.List.Add(entry);
        }

        /// <summary>
        /// Accepts the listed command codes, code 11 only for field 20, and code 49 only in Base
        /// mode. Every other code is rejected.
        /// </summary>
        public bool Filter(EventLogEntry entry)
        {
            switch (entry.Frame.CommandCode)
            {
                case 2:
                case 3:
                case 7:
                case 8:
                case 9:
                case 18:
                case 26:
                case 27:
                case 32:
                case 33:
                case 38:
                case 96:
                    return true;
                case 11:
                    {
                        var p = entry.Frame as ParameterRead;
                        if (p.FieldId == 20)
                            return true;
                        break;
                    }
                case 49:
                    {
                        var p = entry.Frame as TransceiverMode;
                        if (p.FieldMode == TransceiverMode.Mode.Base)
                            return true;
                        break;
                    }
            }
            return false;
        }
        public List<EventLogEntry> List
        {
            get
            {
                return this._list;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // for serialization
            var toSerialize = this._list.ToList();
            var ms = new MemoryStream();
            Serializer.Serialize<List<EventLogEntry>>(ms, toSerialize);
            info.AddValue("data", ms.ToArray(), typeof(byte[]));
        }
    }
}
