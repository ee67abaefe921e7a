// Stands in for the WCS web service, which cannot be had here, and for the update server: an
// HttpListener on 127.0.0.1 that answers POST /json/syncreply/{RequestDto} for the requests the
// program sends (Basic auth, state in memory) and serves the files of an update folder under
// GET /update/. The JSON is the served ServiceStack.Text with the settings of the program's own
// WcsClientApi.Connection; the DTOs and the frame decoding are the program's own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using ServiceStack.ServiceInterface.ServiceModel;
using ServiceStack.Text;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.EventLogV3;
using WcsClientApi;
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;

namespace WcsServer
{
    /// <summary>
    /// The stand-in, set up by its command line (see Usage). Requests are answered one at a time.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const string Usage = "Usage: WcsServer.exe PORT [--user NAME:PASSWORD]... [--events FILE] " +
            "[--device SERIAL=HOST:PORT[,MAC]]... [--no-simple] [--update FOLDER]";

        private const string SyncReply = "/json/syncreply/";
        private const string UpdatePath = "/update/";

        /// <summary>
        /// The event types of the frames that the program asks for by another name than the frame
        /// class; every other frame's type is its class name.
        /// </summary>
        private static readonly Dictionary<string, string> sTypeNames = new Dictionary<string, string>
        {
            { "CentralStatus", "Central status" },
            { "LineStatus", "Line status" },
            { "OperationalStatus", "Operational status" },
            { "RadioPaket", "Radio Paket" },
            { "ResetCentral", "Reset central" },
            { "SetComponentStatus", "Set component status" },
            { "SetComponentValue", "Set component value" }
        };

        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, string> mUsers = new Dictionary<string, string>();
        private readonly Dictionary<uint, SortedDictionary<DateTime, EventLogEntryDto>> mEntries = new Dictionary<uint, SortedDictionary<DateTime, EventLogEntryDto>>();
        private readonly Dictionary<uint, SendRequestDeviceConnectionDescriptorDto> mDevices = new Dictionary<uint, SendRequestDeviceConnectionDescriptorDto>();
        private readonly Dictionary<string, Func<object, object>> mServices;
        private readonly string mUpdateFolder;

        static Server()
        {
            // Connection's static constructor sets the client's JSON settings (UTC ISO 8601 dates).
            RuntimeHelpers.RunClassConstructor(typeof(Connection).TypeHandle);
        }

        /// <summary>
        /// Reads the command line and starts listening on http://127.0.0.1:PORT/.
        /// </summary>
        public Server(string[] args)
        {
            bool simpleCall = true;
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--user":
                        string[] login = args[++i].Split(new[] { ':' }, 2);
                        mUsers[login[0]] = login[1];
                        break;
                    case "--events":
                        foreach (EventLogEntryDto entry in JsonSerializer.DeserializeFromString<EventLogEntryDto[]>(File.ReadAllText(args[++i])))
                        {
                            Store(entry.CentralDeviceSerialNumber, entry);
                        }
                        break;
                    case "--device":
                        string[] device = args[++i].Split('=', ',');
                        string[] address = device[1].Split(':');
                        mDevices[uint.Parse(device[0])] = new SendRequestDeviceConnectionDescriptorDto
                        {
                            CentralDeviceSerialNumber = uint.Parse(device[0]),
                            Ip = address[0],
                            Port = ushort.Parse(address[1]),
                            Mac = device.Length > 2 ? device[2] : null
                        };
                        break;
                    case "--no-simple":
                        simpleCall = false;
                        break;
                    case "--update":
                        mUpdateFolder = args[++i];
                        break;
                    default:
                        throw new ArgumentException(Usage);
                }
            }

            mServices = new Dictionary<string, Func<object, object>>
            {
                { "GetEventLogEntries", r => new GetEventLogEntries.Response { Result = Select((GetEventLogEntries)r).ToArray() } },
                { "SendWriteEventLogEntries", r => Write((SendWriteEventLogEntries)r) },
                { "SendFrame", r => Send((SendFrame)r) },
                { "SendRequestDeviceConnectionDescriptor", r => new SendRequestDeviceConnectionDescriptor.Response { Result = mDevices.TryGetValue(((SendRequestDeviceConnectionDescriptor)r).DeviceSerial, out var d) ? d : null } }
            };
            if (simpleCall)
            {
                mServices.Add("GetSimpleEventLogEntries", r => new GetSimpleEventLogEntries.Response
                {
                    Result = Select((GetSimpleEventLogEntries)r).Select(e => new SimpleEventLogEntryDto { Data = e.Data, Time = e.Time, Direction = e.Direction }).ToArray()
                });
            }

            Url = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            mListener.Prefixes.Add(Url);
            // The same loopback address under its name (the WCS TCP connection's default server).
            mListener.Prefixes.Add("http://localhost:" + int.Parse(args[0]) + "/");
            mListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            mListener.Close();
        }

        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Console.WriteLine("WCS stand-in listening on " + new Server(args).Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception exception)
                {
                    try
                    {
                        Reply(context, 500, Error(exception.GetType().Name, exception.Message));
                    }
                    catch (Exception)
                    {
                        // The client has gone.
                    }
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            if (context.Request.HttpMethod == "GET" && mUpdateFolder != null && path.StartsWith(UpdatePath))
            {
                string file = Path.Combine(mUpdateFolder, Path.GetFileName(path));
                if (File.Exists(file))
                {
                    Reply(context, 200, "application/octet-stream", File.ReadAllBytes(file));
                }
                else
                {
                    Reply(context, 404, "text/plain", new byte[0]);
                }
                return;
            }
            if (context.Request.HttpMethod != "POST" || !path.StartsWith(SyncReply))
            {
                Reply(context, 404, "text/plain", new byte[0]);
                return;
            }
            if (!LoggedIn(context.Request.Headers["Authorization"]))
            {
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"WCS\"");
                Reply(context, 401, Error("Unauthorized", "Invalid user name or password"));
                return;
            }

            string name = path.Substring(SyncReply.Length);
            Func<object, object> service;
            if (!mServices.TryGetValue(name, out service))
            {
                // What a ServiceStack server answers for a request it has no service for.
                Reply(context, 405, Error("NotImplementedException", "Unable to resolve service '" + name + "'"));
                return;
            }
            object request = JsonSerializer.DeserializeFromString(body, typeof(SendFrame).Assembly.GetType(typeof(SendFrame).Namespace + "." + name));
            object response;
            lock (mEntries)
            {
                response = service(request);
            }
            Reply(context, 200, JsonSerializer.SerializeToString(response, response.GetType()));
        }

        private bool LoggedIn(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                return false;
            }
            string[] login = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
            string password;
            return login.Length == 2 && mUsers.TryGetValue(login[0], out password) && password == login[1];
        }

        /// <summary>
        /// The Count most recent entries of the device (all for a negative Count), newest first,
        /// with After &lt; Time &lt; Before (an unset Before is no bound) and, where the request
        /// names any, one of its types, severities and affected ids.
        /// </summary>
        private IEnumerable<EventLogEntryDto> Select<TRequest>(TRequest request) where TRequest : ITimedRequest, IEventLogEntriesRequest
        {
            SortedDictionary<DateTime, EventLogEntryDto> entries;
            if (!mEntries.TryGetValue(request.DeviceSerial, out entries))
            {
                return Enumerable.Empty<EventLogEntryDto>();
            }
            IEnumerable<EventLogEntryDto> selected = entries.Values.Reverse().Where(e =>
                e.Time > request.After && (request.Before == DateTime.MinValue || e.Time < request.Before) &&
                Matches(request.Types, new[] { e.Type }) && Matches(request.Severities, e.Severity) && Matches(request.AffectedIds, e.AffectedIds));
            return request.Count < 0 ? selected : selected.Take(request.Count);
        }

        private static bool Matches<T>(T[] filter, T[] values)
        {
            return filter == null || filter.Length == 0 || (values != null && values.Any(filter.Contains));
        }

        private object Write(SendWriteEventLogEntries request)
        {
            foreach (SimpleEventLogEntryDto entry in request.Data)
            {
                Store(request.DeviceSerial, new EventLogEntryDto { Time = entry.Time, Direction = entry.Direction, Data = entry.Data, AffectedIds = new uint[0] });
            }
            return new SendWriteEventLogEntries.Response { Result = true };
        }

        /// <summary>
        /// The stand-in has no link to the devices: a frame for a device given with --device is
        /// shown on the console and accepted, any other is refused.
        /// </summary>
        private object Send(SendFrame request)
        {
            Console.WriteLine("SendFrame to {0}: {1}", request.DeviceSerial, QuaraTro.Utilities.Converter.Bytes2HexStr(request.Data, true));
            return new SendFrame.Response { Result = mDevices.ContainsKey(request.DeviceSerial) };
        }

        /// <summary>
        /// Keeps the entry under its time (the key of the server's table). An entry without a type
        /// gets one as the server decodes it: by the program's own frame classes, and an operational
        /// status that differs from the one before it is marked OperationalStatusChanged.
        /// </summary>
        private void Store(uint serial, EventLogEntryDto entry)
        {
            SortedDictionary<DateTime, EventLogEntryDto> entries;
            if (!mEntries.TryGetValue(serial, out entries))
            {
                mEntries[serial] = entries = new SortedDictionary<DateTime, EventLogEntryDto>();
            }
            entry.CentralDeviceSerialNumber = serial;
            if (entry.Type == null)
            {
                Frame frame = Decode(entry.Data);
                string type;
                entry.Type = sTypeNames.TryGetValue(frame.GetType().Name, out type) ? type : frame.GetType().Name;
                var status = frame as OperationalStatus;
                if (status != null && status.Payload.Length >= 2)
                {
                    OperationalStatus previous = entries.Values.Where(e => e.Time < entry.Time && e.Type == entry.Type)
                        .Select(e => Decode(e.Data)).OfType<OperationalStatus>().LastOrDefault(f => f.Payload.Length >= 2);
                    if (status.FieldStatus != (previous == null ? OperationalStatusValue.Disconnected : previous.FieldStatus))
                    {
                        entry.Severity = new[] { "OperationalStatusChanged" };
                    }
                }
            }
            entries[entry.Time] = entry;
        }

        private static Frame Decode(byte[] data)
        {
            return new EventLogEntryFrame(null, DateTime.MinValue, data, EventLogEntryBase.DirectionEnum.Unknown).Frame;
        }

        private static string Error(string code, string message)
        {
            return JsonSerializer.SerializeToString(new Response<object> { ResponseStatus = new ResponseStatus { ErrorCode = code, Message = message } });
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            Reply(context, status, "application/json", Encoding.UTF8.GetBytes(json));
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, status);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
