/*
 * Keeps an in-memory log of device events and moves it between binary store files, .NET
 * serialization and a remote event-log server. Every access to the entry list locks the list
 * itself. Entries arrive through Add, either directly, through AddRange, ImportBinary or
 * ImportFromServer. Add numbers each entry and compares each operational-status frame with the
 * previous one to set its "unchanged" flag. After bulk imports,
 * UpdateOperationalStatusUnchangedFlags recomputes these flags in time order. Server calls first
 * try the simple-entry API and switch a process-wide flag to the legacy API once the server
 * rejects it.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using QuaraTro.Utilities.Shared;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using System.Runtime.Serialization;
using ProtoBuf;
using MiscUtil.Conversion;
using TELVENIA.Device.Types;
using WcsClientApi;
using WcsShare.DTO.Model;
using WcsService.Model.DTO;
using WcsShare.DTO;
using WcsShare;
using WcsShare.ResponseHandling.Exceptions;
using System.Threading;

namespace TELVENIA.Device.EventLogV3
{
    /// <summary>
    /// Implements ISerializable, so saving goes through GetObjectData and loading through the
    /// protected constructor. Neither path writes the instance fields directly.
    /// </summary>
    [Serializable]
    public class EventLogStoreV3 : ISerializable
    {
        [NonSerialized]
        private readonly int mSerializationVersion = 3;
        [NonSerialized]
        private OperationalStatusValue mLastOperationalStatus;

        [NonSerialized]
        private List<EventLogEntryBase> _list;

        [NonSerialized]
        private static bool sUseLegacyWCSAPI = false;

        #region Constructors
        public EventLogStoreV3()
        {
            _list = new List<EventLogEntryBase>();
        }

        /// <summary>
        /// Deserialization constructor. Reads the protobuf-encoded list stored under "data" and
        /// then restores the status state in one of two ways, depending on the stored version.
        /// </summary>
        protected EventLogStoreV3(SerializationInfo info, StreamingContext context)
        {
            byte[] data = (byte[])info.GetValue("data", typeof(byte[]));
            int version;
            try
            {
                // Streams written before versioning have no "version" key. The read then throws,
                // and the value 0 sends them down the recache path.
                version = info.GetInt32("version");
            }
            catch
            {
                version = 0;
            }
            MemoryStream mStream = new MemoryStream(data);
            _list = ProtoBuf.Serializer.Deserialize<List<EventLogEntryBase>>(mStream);
            // Older data gets frame info re-derived and all unchanged flags rebuilt, which also
            // sets mLastOperationalStatus. Current data only has mLastOperationalStatus restored
            // from the list.
            if (version < mSerializationVersion)
            {
                RecacheFrameInformation();
            }
            else
            {
                FetchLastOperationalStatus();
            }
        }
        #endregion

        #region Manipulation
        /// <summary>
        /// Sorts in place by Time. List.Sort is not stable, so entries with equal times may swap
        /// places. Index values are not touched, so call Renumber afterwards if Index should match
        /// position.
        /// </summary>
        public void SortByDate()
        {
            lock (_list)
            {
                _list.Sort(delegate(EventLogEntryBase a, EventLogEntryBase b) { return a.Time.CompareTo(b.Time); });
            }
        }

        /// <summary>
        /// Assigns Index values 1..n in the current list order; for example, three entries become
        /// 1, 2 and 3. This runs under the lock, so no Add can slip in between.
        /// </summary>
        public void Renumber()
        {
            int counter = 1;
            lock (_list)
            {
                foreach (EventLogEntryBase entry in _list)
                {
                    entry.Index = counter++;
                }
            }
        }

        /// <summary>
        /// Only the deserializing constructor calls this, for data older than the current version.
        /// It asks every frame entry to re-derive its frame info and then rebuilds the status
        /// flags.
        /// </summary>
        private void RecacheFrameInformation()
        {
            lock (_list)
            {
                foreach (EventLogEntryBase entry in _list)
                {
                    if (entry is EventLogEntryFrame)
                    {
                        EventLogEntryFrame frame = entry as EventLogEntryFrame;
                        frame.getFrameInfo();
                    }
                }
            }
            UpdateOperationalStatusUnchangedFlags();
        }

        public void UpdateOperationalStatusUnchangedFlags()
        {
            /* Assuming _list is already ordered by date we may iterate over
             * it once, but taking into consideration the possibility for other 
             * threads accessing the data structure simultanously, we make a copy
             * as a shallow list of references to the original elements in _list
             * (of course we do not have to lock for the order by operation). */
            List<EventLogEntryBase> ops;
            lock (_list)
            {
                // Snapshot of the entries whose frame is an OperationalStatus. The flags are then
                // computed outside the lock on this copy.
                ops = (from e in _list where (e is EventLogEntryFrame) && (((EventLogEntryFrame)e).Frame is OperationalStatus) select e).ToList();
            }
            // Sorting the copy makes the comparison follow time order even when _list is in
            // insertion order, as it is after imports.
            ops.Sort(delegate(EventLogEntryBase a, EventLogEntryBase b) { return a.Time.CompareTo(b.Time); });
            // Starting from Disconnected means the earliest valid status counts as unchanged only
            // if it is itself Disconnected.
            mLastOperationalStatus = OperationalStatusValue.Disconnected;
            foreach (EventLogEntryBase e in ops)
            {
                EventLogEntryFrame frame = (EventLogEntryFrame)e;
                OperationalStatus op = (OperationalStatus)frame.Frame;
                // A payload under 2 bytes carries no usable status. Such an entry is marked
                // unchanged and does not replace the tracked status, so the next valid entry is
                // compared with the one before it.
                if (op.Payload.Length < 2)
                {
                    frame.OperationalStatusUnchanged = true;
                    continue;
                }
                frame.OperationalStatusUnchanged = op.FieldStatus == mLastOperationalStatus;
                // After the loop this holds the latest valid status by time, which later calls to
                // Add compare against.
                mLastOperationalStatus = op.FieldStatus;
            }
        }

        private void FetchLastOperationalStatus()
        {
            EventLogEntryBase entry;
            lock (_list)
            {
                // Picks the last matching entry in list order, not by time. Only OperationalStatus
                // frames with at least 2 payload bytes qualify, the same rule Add and
                // UpdateOperationalStatusUnchangedFlags use.
                entry = _list.LastOrDefault(e => (e is EventLogEntryFrame) && (((EventLogEntryFrame)e).Frame is OperationalStatus) && (((EventLogEntryFrame)e).Frame.Payload.Length >= 2));
            }
            if (entry == null)
            {
                mLastOperationalStatus = OperationalStatusValue.Disconnected;
                return;
            }
            EventLogEntryFrame frame = (EventLogEntryFrame)entry;
            OperationalStatus m = (OperationalStatus)frame.Frame;
            mLastOperationalStatus = (m.FieldStatus);
        }

        /// <summary>
        /// imports data from another store file
        /// </summary>
        /// <param name="data">the plain binary data of the store file</param>
        public void ImportBinary(Base _device, byte[] data, List<int> errorBytes, List<int> errorPackets, bool forceDirectionIncoming)
        {
            // DateTime.MinValue as minTime means no record is dropped for being too old.
            ImportBinary(_device, data, errorBytes, errorPackets, forceDirectionIncoming, DateTime.MinValue);
        }

        /// <summary>
        /// Each record is [length L][direction][6 timestamp bytes][L-10 payload bytes][10][13],
        /// where L counts every byte including itself. The method adds valid records unfiltered and
        /// lists bad offsets in errorBytes (bad header) or errorPackets (bad content).
        /// </summary>
        public void ImportBinary(Base _device, byte[] data, List<int> errorBytes, List<int> errorPackets, bool forceDirectionIncoming, DateTime minTime)
        {
            // Scans byte by byte, so after a bad header it tries the next byte as a possible
            // length and resynchronises.
            for (int i = 0; i < data.Length; i++)
            {
                byte length = data[i];
                int e = i + length;
                try
                {
                    // L must be 13..64, which gives 3..54 payload bytes, and the record must end
                    // in bytes 10, 13 inside the buffer. The e > data.Length test runs before the
                    // end bytes are read.
                    if (length < 13 || length > 64 || e > data.Length || data[e - 2] != 10 || data[e - 1] != 13)
                    {
                        errorBytes.Add(i);
                        continue;
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    errorBytes.Add(i);
                    continue;
                }

                try
                {
                    byte[] frameData = new byte[length - 3];
                    Array.Copy(data, i + 1, frameData, 0, length - 3);
                    // With forceDirectionIncoming set, the direction is always the enum value 0
                    // instead of the record's own direction byte.
                    EventLogEntryBase.DirectionEnum direction = (EventLogEntryBase.DirectionEnum)(forceDirectionIncoming ? 0 : frameData[0]);
                    DateTime timestamp = new TimeStamp(frameData.Skip(1).Take(6).ToArray());
                    // A timestamp more than 3 years (of 365 days) away from the current time, in
                    // either direction, is reported as an error packet. Its whole record is still
                    // skipped, because the advance below runs anyway.
                    if (Math.Abs((DateTime.Now - timestamp).TotalDays) / 365.0 > 3.0)
                    {
                        errorPackets.Add(i);
                    }
                    else if (timestamp.CompareTo(minTime) >= 0)
                    {
                        byte[] payload = frameData.Skip(7).Take(length - 10).ToArray();
                        Add(new EventLogEntryFrame(_device, timestamp, payload, direction), false);
                    }
                    // Together with the loop's i++, this moves i to the byte after the record. For
                    // example, a record at 0 with L = 20 sets i to 19, and the next iteration
                    // reads offset 20.
                    i = i + length - 1;
                }
                catch (Exception)
                {
                    // When parsing throws, i is not advanced, so scanning resumes one byte later
                    // as if the header were bad.
                    errorPackets.Add(i);
                }
            }
            // Imported records were flagged by Add in file order, so the flags are rebuilt in time
            // order over the whole store.
            UpdateOperationalStatusUnchangedFlags();
        }

        /// <summary>
        /// Queries the server once per flag in scope and merges the results. Entries whose
        /// millisecond timestamp already exists in the store are skipped, and the rest are added.
        /// Returns Unknown when minDate &gt; maxDate and throws ArgumentException when no flag is
        /// set.
        /// </summary>
        public ServerSyncResult ImportFromServer(Base device, string serverAddress, string username, string password, ServerImportScope scope, DateTime minDate, DateTime maxDate, out DateTime lastImportedTimestamp, out int importedEventsCount, out ServerImportScope completedScopes, IProgressReceiver pr)
        {
            // These out values stand when the method returns early. A completed import later
            // overwrites lastImportedTimestamp.
            lastImportedTimestamp = DateTime.MaxValue;
            importedEventsCount = 0;
            completedScopes = ServerImportScope.None;

            if (minDate > maxDate)
            {
                return ServerSyncResult.Unknown;
            }

            // Splits the combined flags into single flags in ascending bit order; for example,
            // Basic|CyclicRSSI (9) becomes [Basic, CyclicRSSI].
            var scopes = ((IEnumerable<ServerImportScope>)Enum.GetValues(typeof(ServerImportScope))).Cast<ServerImportScope>().Where(sf => (sf != ServerImportScope.None) && scope.HasFlag(sf)).ToArray();
            if (scopes.Length == 0)
            {
                throw new ArgumentException("A scope must be specified.", nameof(scope));
            }

            var maxDateR = maxDate;
            // An open-ended range is measured up to the current time, but only for the progress
            // calculation. The request itself still has no upper bound.
            if (maxDate == DateTime.MaxValue)
            {
                maxDateR = DateTime.Now;
            }
            // Number of progress steps per scope: whole hours in the range plus one. For example,
            // a 48-hour range gives 49 steps.
            int timedelta = (int)((maxDateR - minDate).TotalHours) + 1;

            if (pr != null)
            {
                pr.ProgressInit(0, scopes.Length * timedelta);
                pr.CanAbort = true;
            }

            try
            {
                // Starts at maxDate, so if the service never reports progress,
                // lastImportedTimestamp ends up as maxDate.
                DateTime oldestReceivedTimestamp = maxDate;
                bool importSuccess = true;
                WcsClientApi.EventLogEntryService wcs = new EventLogEntryService(new WcsClientApi.Connection(serverAddress, username, password, true) { ReadWriteTimeout = TimeSpan.FromSeconds(5), Timeout = TimeSpan.FromSeconds(5) });
                wcs.SplitRequestCount = 5000;
                List<IEventLogEntryDto> allImportedEntries = new List<IEventLogEntryDto>();
                try
                {
                    var scopeIndex = 0;
                    // The service calls this with the oldest time received so far. Progress is the
                    // number of hours back from maxDateR, clamped at 0 and offset by the scope's
                    // block. For example, the second scope with 49 steps and data 10 hours back
                    // reports 59. An abort request throws OperationCanceledException out through
                    // the service.
                    Action<DateTime> onProgress = oldestReceived =>
                        {
                            oldestReceivedTimestamp = oldestReceived.ToLocalTime();
                            if (pr != null)
                            {
                                if (pr.AbortOperation)
                                {
                                    throw new OperationCanceledException();
                                }
                                int newValue = (int)(maxDateR - oldestReceivedTimestamp).TotalHours;
                                if (newValue < 0)
                                {
                                    newValue = 0;
                                }
                                pr.ProgressChanged(scopeIndex * timedelta + newValue);
                            }
                        };
                    foreach (var currentScope in scopes)
                    {
                        List<IEventLogEntryDto> importedEvents;
                        // A failed scope does not stop the remaining scopes. The result becomes
                        // ReceivingFailed, but entries from the other scopes are still added.
                        var success = RequestEventsFromWCS(device, currentScope, minDate, maxDate, wcs, out importedEvents, onProgress);
                        allImportedEntries.AddRange(importedEvents);
                        if (success)
                        {
                            completedScopes |= currentScope;
                        }
                        else
                        {
                            importSuccess = false;
                        }
                        scopeIndex++;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancelling adds nothing to the store, and lastImportedTimestamp stays at
                    // MaxValue.
                    return ServerSyncResult.Cancelled;
                }

                HashSet<long> timeStamps;
                lock (_list)
                {
                    // Duplicates are detected by millisecond ticks (10,000 ticks per ms). The set
                    // is not updated inside the loop, so two identical entries in the same
                    // download are both added.
                    timeStamps = new HashSet<long>(_list.Select(e => (long)(e.Time.Ticks / 10000)));
                }
                if (pr != null)
                {
                    pr.ProgressInit(0, allImportedEntries.Count());
                }
                var index = 0;
                foreach (var e in allImportedEntries)
                {
                    if (pr != null)
                    {
                        pr.ProgressChanged(index);
                    }
                    index++;

                    // Server times are converted to local time before the comparison, because
                    // stored entry times are in local time.
                    DateTime receptionTime = e.Time.ToLocalTime();
                    if (timeStamps.Contains((long)(receptionTime.Ticks / 10000)))
                    {
                        continue;
                    }
                    EventLogEntryBase.DirectionEnum direction = EventLogEntryBase.DirectionEnum.Unknown;
                    switch (e.Direction)
                    {
                        case "Sent":
                            direction = EventLogEntryBase.DirectionEnum.Sent;
                            break;
                        case "Received":
                            direction = EventLogEntryBase.DirectionEnum.Received;
                            break;
                        default:
                            direction = EventLogEntryBase.DirectionEnum.Unknown;
                            break;
                    }
                    var entry = new EventLogEntryFrame(device, receptionTime, e.Data, direction);
                    // Only HfDataPackage frames go through Filter, so they are kept only as
                    // periodic RSSI. importedEventsCount still counts the ones Filter drops.
                    Add(entry, entry.Frame is HfDataPackage);
                    importedEventsCount++;
                }

                if (allImportedEntries.Count() > 0)
                {
                    // Add flagged the downloaded entries in download order, so the flags are
                    // rebuilt in time order.
                    UpdateOperationalStatusUnchangedFlags();
                }

                if (pr != null)
                {
                    pr.ProgressChanged(allImportedEntries.Count());
                }

                lastImportedTimestamp = oldestReceivedTimestamp;
                return importSuccess ? ServerSyncResult.OK : ServerSyncResult.ReceivingFailed;
            }
            catch (NotAuthorizedException)
            {
                return ServerSyncResult.LoginFailed;
            }
            catch
            {
                return ServerSyncResult.ReceivingFailed;
            }
        }
        
        /// <summary>
        /// Builds one request for a single scope flag and this device and downloads it with the
        /// current or legacy API. Returns false on ordinary errors but rethrows authorization and
        /// cancellation, so the caller can map them to their own results.
        /// </summary>
        private bool RequestEventsFromWCS(Base device, ServerImportScope scope, DateTime minDate, DateTime maxDate, WcsClientApi.EventLogEntryService eventLogService, out List<IEventLogEntryDto> importedEvents, Action<DateTime> onProgress)
        {
            importedEvents = new List<IEventLogEntryDto>();
            var req = new GetSimpleEventLogEntries();
            req.After = minDate;
            // Before is set only for a bounded range, so MaxValue asks for everything after
            // minDate.
            if (maxDate != DateTime.MaxValue)
            {
                req.Before = maxDate;
            }
            req.DeviceSerial = device.CentralComponent.PhysicalId;
            switch (scope)
            {
                case ServerImportScope.OperationalStatusChange:
                    req.Types = new string[] { "Operational status" };
                    // The change scope narrows the "Operational status" type to one severity,
                    // while the full scope takes every severity.
                    req.Severities = new string[] { "OperationalStatusChanged" };
                    break;
                case ServerImportScope.OperationalStatusFull:
                    req.Types = new string[] { "Operational status" };
                    break;
                case ServerImportScope.CyclicRSSI:
                    req.Types = new string[] { "HfDataPackage" };
                    break;
                case ServerImportScope.RadioLog:
                    req.Types = new string[] { "Radio Paket" };
                    break;
                case ServerImportScope.Basic:
                    req.Types = new string[]
                    {
                        "Central status",
                        "Connect",
                        "Disable",
                        "Disconnect",
                        "Line status",
                        "Reset central",
                        "Set component status",
                        "Set component value"
                    };
                    break;
                default:
                    // This throws before the try block, so the catch clauses below never see it.
                    throw new ArgumentException("Scope must be a single flag value, not a combination of flags.", nameof(scope));
            }
            try
            {
                if (!sUseLegacyWCSAPI)
                {
                    IEnumerable<SimpleEventLogEntryDto> serverEntries;
                    try
                    {
                        eventLogService.GetSimpleEventLogEntrySplit(req, out serverEntries, onProgress);
                        // An empty answer from the simple API is treated like an unsupported one.
                        // The flag flips and the legacy API is queried in the same call, which
                        // also affects every later call from any store.
                        if (serverEntries.Any())
                        {
                            importedEvents = serverEntries.Cast<IEventLogEntryDto>().ToList();
                        }
                        else
                        {
                            sUseLegacyWCSAPI = true;
                        }
                    }
                    catch (NotImplementedException)
                    {
                        sUseLegacyWCSAPI = true;
                    }
                }
                if (sUseLegacyWCSAPI)
                {
                    // The legacy request carries the same filter fields, so both APIs are asked
                    // the same question.
                    var oldReq = new WcsService.Model.DTO.GetEventLogEntries
                    {
                        After = req.After,
                        Before = req.Before,
                        DeviceSerial = req.DeviceSerial,
                        Types = req.Types,
                        Severities = req.Severities
                    };
                    IEnumerable<EventLogEntryDto> deprecatedEntries;
                    eventLogService.GetEventLogEntrySplit(oldReq, out deprecatedEntries, onProgress);
                    if(deprecatedEntries.Any())
                    {
                        importedEvents = deprecatedEntries.Cast<IEventLogEntryDto>().ToList();
                    }
                }
                return true;
            }
            catch (NotAuthorizedException)
            {
                throw;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch
            {
                // On any other failure the method returns false, and importedEvents stays empty
                // unless it was already assigned.
                return false;
            }
        }

        /// <summary>
        /// Asks the server for a single entry of this device and reports that entry's time in local
        /// time. An empty answer still returns OK, with lastServerEntryTime left at MinValue.
        /// </summary>
        public ServerSyncResult GetLastServerEntryTime(Base device, string serverAddress, string username, string password, out DateTime lastServerEntryTime)
        {
            lastServerEntryTime = DateTime.MinValue;
            var req = new GetSimpleEventLogEntries();
            req.Count = 1;
            req.DeviceSerial = device.CentralComponent.PhysicalId;
            try
            {
                var wcs = new EventLogEntryService(new WcsClientApi.Connection(serverAddress, username, password, true) { ReadWriteTimeout = TimeSpan.FromSeconds(15), Timeout = TimeSpan.FromSeconds(15) });
                List<IEventLogEntryDto> entries = null;
                // Unlike RequestEventsFromWCS, only a NotImplementedException switches to the
                // legacy API here. An empty answer does not.
                if (!sUseLegacyWCSAPI)
                {
                    try
                    {
                        entries = wcs.GetSimpleEventLogEntry(req).Cast<IEventLogEntryDto>().ToList();
                    }
                    catch (NotImplementedException)
                    {
                        sUseLegacyWCSAPI = true;
                    }
                }
                if (sUseLegacyWCSAPI)
                {
                    var oldReq = new WcsService.Model.DTO.GetEventLogEntries
                    {
                        Count = req.Count,
                        DeviceSerial = req.DeviceSerial
                    };
                    entries = wcs.GetEventLogEntry(oldReq).Cast<IEventLogEntryDto>().ToList();
                }
                // Returns inside the first iteration, so only the first entry returned is used.
                foreach (var e in entries)
                {
                    lastServerEntryTime = e.Time.ToLocalTime();
                    return ServerSyncResult.OK;
                }
                lastServerEntryTime = DateTime.MinValue;
                return ServerSyncResult.OK;
            }
            catch (NotAuthorizedException)
            {
                return ServerSyncResult.LoginFailed;
            }
            catch
            {
                return ServerSyncResult.ReceivingFailed;
            }
        }
        
        /// <summary>
        /// Sends frame entries with minDate &lt; Time &lt; maxDate (both bounds exclusive) to the
        /// server in blocks of 5000. For example, 12000 entries go out as 5000, 5000 and 2000.
        /// Blocks already sent stay sent if a later block fails, and any failure other than
        /// authorization is reported as ReceivingFailed.
        /// </summary>
        public ServerSyncResult ExportToServer(Base device, string serverAddress, string username, string password, DateTime minDate, DateTime maxDate)
        {
            List<SimpleEventLogEntryDto> eventLogEntries;
            lock (_list)
            {
                eventLogEntries =
                    (from e in _list
                          where (e is EventLogEntryFrame) && (minDate < e.Time) && (e.Time < maxDate) 
                          select new SimpleEventLogEntryDto()
                          {
                              // Sends the frame's original bytes. Times are marked as local time
                              // so the client can convert them correctly.
                              Data = ((EventLogEntryFrame)e).Frame.OriginalData,
                              Direction = e.Direction == EventLogEntryBase.DirectionEnum.Sent ? "Sent" : (e.Direction == EventLogEntryBase.DirectionEnum.Received ? "Received" : "Unknown"),
                              Time = DateTime.SpecifyKind(e.Time, DateTimeKind.Local)
                          }).ToList();
            }
            // When nothing falls in the range, OK is returned without connecting.
            if(eventLogEntries.Count <= 0)
            {
                return ServerSyncResult.OK;
            }
            var result = ServerSyncResult.Unknown;
            try
            {
                var conn = new WcsClientApi.Connection(serverAddress, username, password, true);
                conn.ReadWriteTimeout = TimeSpan.FromSeconds(15);
                conn.Timeout = TimeSpan.FromSeconds(15);
                int maxBlockSize = 5000;
                var ewc = new EventLogEntryService(conn);
                ewc.SplitRequestCount = maxBlockSize;
                while (eventLogEntries.Count > 0)
                {
                    var request = new SendWriteEventLogEntries();
                    request.DeviceSerial = device.CentralComponent.PhysicalId;
                    request.Data = eventLogEntries.Take(maxBlockSize).ToArray();
                    ewc.SendWriteEventLogEntries(request);
                    eventLogEntries = eventLogEntries.Skip(maxBlockSize).ToList();
                }
                result = ServerSyncResult.OK;
            }
            catch (NotAuthorizedException)
            {
                result = ServerSyncResult.LoginFailed;
            }
            catch
            {
                result = ServerSyncResult.ReceivingFailed;
            }
            return result;
        }

        /// <summary>
        /// Passes each entry to Add with the same filter setting, so numbering and status flags
        /// follow the order of the sequence.
        /// </summary>
        public void AddRange(IEnumerable<EventLogEntryBase> entries, bool filter)
        {
            foreach (var e in entries)
            {
                Add(e, filter);
            }
        }

        /// <summary>
        /// Appends an entry, optionally dropping it when Filter rejects it. Index is count + 1, so
        /// after a Clear numbering restarts at 1. Status tracking runs outside the lock and
        /// compares with the last entry added, not the latest in time.
        /// </summary>
        public void Add(EventLogEntryBase entry, bool filter)
        {
            if (filter && !Filter(entry))
            {
                return;
            }
            lock (_list)
            {
                entry.Index = _list.Count + 1;
                _list.Add(entry);
            }
            if (entry is EventLogEntryFrame)
            {
                EventLogEntryFrame frame = (EventLogEntryFrame)entry;
                if (frame.Frame is OperationalStatus)
                {
                    OperationalStatus op = (OperationalStatus)frame.Frame;
                    // Same rule as the bulk recompute: a payload under 2 bytes is marked unchanged
                    // and leaves the tracked status as it was.
                    if (op.Payload.Length < 2)
                    {
                        frame.OperationalStatusUnchanged = true;
                        return;
                    }
                    frame.OperationalStatusUnchanged = op.FieldStatus == mLastOperationalStatus;
                    mLastOperationalStatus = op.FieldStatus;
                }
            }
        }

        /// <summary>
        /// Entries that are not frames always pass. A frame passes only if its command code is in
        /// the list, or for codes 49, 148 and 11, if a field has the value tested; every other code
        /// is rejected.
        /// </summary>
        public bool Filter(EventLogEntryBase entry)
        {
            if (entry is EventLogEntryFrame)
            {
                EventLogEntryFrame frame = entry as EventLogEntryFrame;
                Frame substance = frame.Frame;
                switch (substance.CommandCode)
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
                    case 49:
                        TransceiverMode trm = substance as TransceiverMode;
                        if (trm.FieldMode == TransceiverMode.Mode.Base)
                        {
                            return true;
                        }
                        return false;
                    case 148:
                        HfDataPackage hfd = substance as HfDataPackage;
                        HfDataPackage.CommandType cmt = hfd.FieldCommandType;
                        if (cmt == HfDataPackage.CommandType.PeriodicRSSI)
                        {
                            return true;
                        }
                        return false;
                    case 11:
                        ParameterRead pr = substance as ParameterRead;
                        if (pr.FieldId == 0x14)
                        {
                            return true;
                        }
                        return false;
                    default:
                        return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Returns the Time of the last entry in list order, which is the latest time only if the
        /// list is sorted. Returns MinValue when the store is empty.
        /// </summary>
        public DateTime GetLastEntryTimeStamp()
        {
            lock (_list)
            {
                int count = _list.Count;
                if (count <= 0)
                {
                    return DateTime.MinValue;
                }
                return _list[count - 1].Time;
            }
        }

        /// <summary>
        /// mLastOperationalStatus is not reset here, so the first status added after a Clear is
        /// compared with the status from before it.
        /// </summary>
        public void Clear()
        {
            lock (_list)
            {
                _list.Clear();
            }
        }

        #region Properties
        /// <summary>
        /// Returns a new list holding the same entry objects. Adding or removing items in it does
        /// not change the store, but changing an entry does.
        /// </summary>
        public List<EventLogEntryBase> List
        {
            get
            {
                lock (_list)
                {
                    return new List<EventLogEntryBase>(_list);
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes the snapshot as protobuf bytes under "data" and the format version under
        /// "version". The deserializing constructor reads back both keys.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // First make a copy of the list of references because the foreach statement is not thread-safe.
            List<EventLogEntryBase> entries;
            lock (_list)
            {
                entries = _list.ToList();
            }
            MemoryStream mStream = new MemoryStream();
            ProtoBuf.Serializer.Serialize<List<EventLogEntryBase>>(mStream, entries);
            info.AddValue("data", mStream.ToArray(), typeof(byte[]));
            info.AddValue("version", mSerializationVersion);
        }

        /// <summary>
        /// Flags that can be combined for ImportFromServer. Each single flag becomes one separate
        /// server request, and None is excluded when the flags are split.
        /// </summary>
        [Flags]
        public enum ServerImportScope
        {
            None = 0,
            Basic = 1 << 0,
            OperationalStatusChange = 1 << 1,
            OperationalStatusFull = 1 << 2,
            CyclicRSSI = 1 << 3,
            RadioLog = 1 << 4,
        }

        public enum ServerSyncResult
        {
            OK = 0,
            LoginFailed,
            ReceivingFailed,
            SendingFailed,
            Cancelled,
            Unknown
        }
    }
}
