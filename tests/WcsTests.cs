/*
 * Drives the WCS client services against a local HttpListener that records each request and
 * replies with scripted JSON, so the tests check both the wire format and how responses and
 * failures are mapped. LoopbackServer hands its answer function the 1-based request number,
 * letting a test script a sequence of replies such as pages. Tests cover paging an event log
 * import backwards, exporting entries, and mapping a 401, a server-side NotImplementedException
 * and a timeout to exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WcsClientApi;
using WcsService.Model.DTO;
using WcsShare.DTO;
using WcsShare.ResponseHandling.Exceptions;
using Xunit;

namespace Tests
{
    public class WcsTests
    {
        /// <summary>
        /// A WCS server on 127.0.0.1 that records each request (path, body, Authorization) and
        /// answers with (status, JSON) from the test; a null answer never responds.
        /// </summary>
        private sealed class LoopbackServer : IDisposable
        {
            private readonly HttpListener mListener = new HttpListener();
            private readonly Func<int, Tuple<int, string>> mAnswer;
            public readonly List<string[]> Requests = new List<string[]>();
            public readonly string Url;

            public LoopbackServer(Func<int, Tuple<int, string>> answer)
            {
                // Binding to port 0 makes the OS pick a free port, which is read and then released
                // for HttpListener to use.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                mAnswer = answer;
                mListener.Prefixes.Add(Url);
                mListener.Start();
                // A background thread, so the blocked GetContext does not keep the test process
                // alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = mListener.GetContext();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        Tuple<int, string> answer;
                        // The lock is needed because the test thread reads Requests while this
                        // thread appends; Requests.Count is this request's 1-based number.
                        lock (Requests)
                        {
                            Requests.Add(new[] { context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath, body, context.Request.Headers["Authorization"] });
                            answer = mAnswer(Requests.Count);
                        }
                        // A null answer leaves the request unanswered, so the client waits until
                        // its own timeout.
                        if (answer == null) continue;
                        context.Response.StatusCode = answer.Item1;
                        byte[] bytes = Encoding.UTF8.GetBytes(answer.Item2);
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was closed.
                }
            }

            public void Dispose()
            {
                // Closing the listener makes the pending GetContext throw, which ends Serve.
                mListener.Close();
            }
        }

        private static Tuple<int, string> Answer(int status, string json)
        {
            return Tuple.Create(status, json);
        }

        [Fact]
        public void ImportPagesBackwardsUntilAnEmptyPage()
        {
            // Request n gets pages[n - 1]: two entries, then one, then an empty page that ends
            // paging.
            string[] pages =
            {
                "{\"Result\":[{\"Data\":\"AQL/\",\"Time\":\"2024-01-03T00:00:00.0000000Z\",\"Direction\":\"Sent\"},{\"Data\":\"Aw==\",\"Time\":\"2024-01-02T00:00:00.0000000Z\",\"Direction\":\"Received\"}]}",
                "{\"Result\":[{\"Data\":\"BA==\",\"Time\":\"2024-01-01T00:00:00.0000000Z\",\"Direction\":\"Sent\"}]}",
                "{\"Result\":[]}"
            };
            using (var server = new LoopbackServer(n => Answer(200, pages[n - 1])))
            {
                // SplitRequestCount 2 appears as "Count":2 in each request body.
                var service = new EventLogEntryService(new Connection(server.Url, "user", "secret", true)) { SplitRequestCount = 2 };
                var request = new GetSimpleEventLogEntries { DeviceSerial = 1607, Types = new[] { "HfDataPackage" } };

                IEnumerable<SimpleEventLogEntryDto> events;
                // The first request has no Before; each later one uses the Time of the last,
                // oldest entry of the previous page, and the empty third page stops the loop.
                service.GetSimpleEventLogEntrySplit(request, out events, null);

                Assert.Equal(3, server.Requests.Count);
                Assert.All(server.Requests, r => Assert.Equal("POST /json/syncreply/GetSimpleEventLogEntries", r[0]));
                // Credentials are sent as Basic auth: Base64 of "user:secret" in UTF-8.
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:secret")), server.Requests[0][2]);
                Assert.Contains("\"Types\":[\"HfDataPackage\"]", server.Requests[0][1]);
                Assert.Contains("\"Count\":2", server.Requests[0][1]);
                Assert.Contains("\"DeviceSerial\":1607", server.Requests[0][1]);
                Assert.DoesNotContain("Before", server.Requests[0][1]);
                Assert.Contains("\"Before\":\"2024-01-02T00:00:00.0000000Z\"", server.Requests[1][1]);
                Assert.Contains("\"Before\":\"2024-01-01T00:00:00.0000000Z\"", server.Requests[2][1]);

                List<SimpleEventLogEntryDto> list = events.ToList();
                Assert.Equal(new[] { "Sent", "Received", "Sent" }, list.Select(e => e.Direction));
                // Data travels as Base64 and is decoded to bytes, here 1, 2, 255.
                Assert.Equal(new byte[] { 1, 2, 255 }, list[0].Data);
                // Times in the JSON are read back as UTC DateTime values.
                Assert.Equal(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), list[2].Time);
            }
        }

        [Fact]
        public void ExportSendsTheEntriesAndReadsTheResult()
        {
            using (var server = new LoopbackServer(n => Answer(200, "{\"Result\":true}")))
            {
                var service = new EventLogEntryService(new Connection(server.Url, "user", "secret", true));
                var entry = new SimpleEventLogEntryDto { Data = new byte[] { 1, 2, 255 }, Time = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), Direction = "Sent" };

                Assert.True(service.SendWriteEventLogEntries(new SendWriteEventLogEntries { DeviceSerial = 1607, Data = new[] { entry } }));

                Assert.Equal("POST /json/syncreply/SendWriteEventLogEntries", server.Requests[0][0]);
                // The exact body shows the field order, Base64 bytes and the round-trip time
                // format with a trailing Z.
                Assert.Equal("{\"Data\":[{\"Data\":\"AQL/\",\"Time\":\"2024-01-02T03:04:05.0000000Z\",\"Direction\":\"Sent\"}],\"DeviceSerial\":1607}", server.Requests[0][1]);
            }
        }

        [Fact]
        public void ServerErrorsBecomeTheExceptionsTheCallersCatch()
        {
            // A 401 is not retried by the paging loop.
            using (var server = new LoopbackServer(n => Answer(401, "")))
            {
                var service = new EventLogEntryService(new Connection(server.Url, "user", "wrong", true));
                IEnumerable<SimpleEventLogEntryDto> events;
                // A 401 reply surfaces as NotAuthorizedException from the split import.
                Assert.Throws<NotAuthorizedException>(() => service.GetSimpleEventLogEntrySplit(new GetSimpleEventLogEntries(), out events, null));
                Assert.Single(server.Requests);
            }

            // The server's NotImplementedException makes the import fall back to the legacy call.
            using (var server = new LoopbackServer(n => Answer(405, "{\"ResponseStatus\":{\"ErrorCode\":\"NotImplementedException\",\"Message\":\"Unable to resolve service\"}}")))
            {
                var service = new EventLogEntryService(new Connection(server.Url, "user", "secret", true));
                // The ErrorCode in the body's ResponseStatus is expected to become the .NET
                // NotImplementedException thrown by this call.
                Assert.Throws<NotImplementedException>(() => service.GetSimpleEventLogEntry(new GetSimpleEventLogEntries()));
            }

            // A timeout is a failure, not the user's cancel.
            using (var server = new LoopbackServer(n => null))
            {
                // A one-second Timeout keeps the test short, since this server never answers.
                var service = new CommandService(new Connection(server.Url, "user", "secret", true) { Timeout = TimeSpan.FromSeconds(1) });
                Exception exception = Record.Exception(() => service.SendFrame(5, new byte[] { 0xAA, 1 }));
                Assert.NotNull(exception);
                // Any failure passes except OperationCanceledException or a type derived from it,
                // which would look like a user cancel.
                Assert.IsNotAssignableFrom<OperationCanceledException>(exception);
            }
        }
    }
}
