using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;
using ElveRo.CALLAREL.WebConnect;
using ElveRo.CALLAREL.WebConnect.XX7;
using Xunit;

namespace ElveRo.Tests.XX7
{
    public class XX7SCommConnectionTests : IDisposable
    {
        sealed class Request : IHttpRequest
        {
            public Request(string url) { Uri = new Uri(url); }
            public Uri Uri { get; private set; }
            public string DecodedAbsoluteUri { get { return Uri.AbsoluteUri; } }
            public NameValueCollection Query { get { return new NameValueCollection(); } }
            public EndPoint ClientEndpoint { get { return null; } }
            public string GetPostVar(string name) { return null; }
            public IHttpResponse Response { get { return null; } }
        }

        readonly string root = Path.Combine(Path.GetTempPath(), "xx7www-" + Guid.NewGuid().ToString("N"));

        public XX7SCommConnectionTests()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("SCOMMXX7_WEBROOT", root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SCOMMXX7_WEBROOT", null);
            Directory.Delete(root, true);
        }

        static XX7SCommConnection Connect()
        {
            var connection = new XX7SCommConnection();
            connection.Connect(new WebConnect(null), new PcdConnectionDispatcher(new StationSettings { Name = "PCD1", Port = "COM1" }));
            return connection;
        }

        static byte[] Fetch(XX7SCommConnection connection, string path, out Exception error, out int pieces)
        {
            var received = new MemoryStream();
            Exception failure = null;
            int count = 0;
            connection.GetResource(new Request("http://localhost/PCD1" + path), (content, length, e) =>
            {
                if (e != null)
                    failure = e;
                else
                {
                    received.Write(content, 0, length);
                    count++;
                }
            });
            error = failure;
            pieces = count;
            return received.ToArray();
        }

        static byte[] Body(byte[] answer, out string head)
        {
            int end = Encoding.ASCII.GetString(answer).IndexOf("\r\n\r\n", StringComparison.Ordinal);
            Assert.True(end > 0, "no HTTP header");
            head = Encoding.ASCII.GetString(answer, 0, end);
            return answer.Skip(end + 4).ToArray();
        }

        [Fact]
        public void SmallAndLargeFilesArriveByteForByte()
        {
            byte[] small = Encoding.ASCII.GetBytes("<html><body>XX7</body></html>");
            byte[] large = new byte[3000];
            new Random(7).NextBytes(large);
            File.WriteAllBytes(Path.Combine(root, "index.html"), small);
            Directory.CreateDirectory(Path.Combine(root, "data"));
            File.WriteAllBytes(Path.Combine(root, "data", "large.bin"), large);

            using (var connection = Connect())
            {
                Exception error;
                int pieces;
                string head;
                Assert.Equal(small, Body(Fetch(connection, "/index.html", out error, out pieces), out head));
                Assert.Null(error);
                Assert.Equal(1, pieces);
                Assert.StartsWith("HTTP/1.0 200 OK", head);

                // a request longer than one frame, an answer over many frames, on the same connection
                byte[] answer = Fetch(connection, "/data/large.bin?q=" + new string('x', 500), out error, out pieces);
                Assert.Null(error);
                Assert.Equal(large, Body(answer, out head));
                Assert.Equal((answer.Length + 224) / 225, pieces);
            }
        }

        [Fact]
        public void MissingFileGivesTheServersErrorStatus()
        {
            using (var connection = Connect())
            {
                Exception error;
                int pieces;
                string head;
                Body(Fetch(connection, "/missing.html", out error, out pieces), out head);
                Assert.Null(error);
                Assert.StartsWith("HTTP/1.0 404", head);
            }
        }

        [Fact]
        public void NoAnswerOrALostLineGivesAnError()
        {
            Environment.SetEnvironmentVariable("SCOMMXX7_WEBROOT", Path.Combine(root, "no-station"));
            using (var connection = Connect())
            {
                Exception error;
                int pieces;
                var watch = System.Diagnostics.Stopwatch.StartNew();
                byte[] answer = Fetch(connection, "/index.html", out error, out pieces);
                Assert.Empty(answer);
                var ce = Assert.IsType<CommException>(error);
                Assert.Equal("3", ce.Code);
                Assert.Contains("No response", ce.Message);
                Assert.InRange(watch.ElapsedMilliseconds, 2500, 10000);

                // the server drops the line while a request waits for its answer
                var server = (SCommXX7.COSCommXX7)typeof(XX7SCommConnection).GetField("scommXX7", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connection);
                int id = (int)typeof(XX7SCommConnection).GetField("xx7conn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connection);
                new Thread(() => { Thread.Sleep(500); server.Disconnect(id); }).Start();
                Assert.Empty(Fetch(connection, "/index.html", out error, out pieces));
                ce = Assert.IsType<CommException>(error);
                Assert.Contains("USER_DISCONNECT", ce.Message);
            }
        }
    }
}
