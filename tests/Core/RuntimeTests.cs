using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Logger.RemoteLog;
using Xunit;

namespace ElveRo.Tests.Core
{
    /// <summary>
    /// The jobs of the runtime (007 CALLARELFF with 001 Core), run as its users run it.
    /// </summary>
    public class RuntimeTests
    {
        private const string LOADER = "/__callarel__/comps/ElveRo.CALLAREL.Core.Loader/";
        private const string WEBSERVER = "/__callarel__/comps/ElveRo.CALLAREL.WebServer/";

        [Fact]
        public void StartsTheComponentsInPriorityOrderAndLogsThemToTheUdpSink()
        {
            using (Runtime rt = new Runtime())
            using (UdpClient trace = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int tracePort = ((IPEndPoint)trace.Client.LocalEndPoint).Port;
                rt.WriteSettings("<component id=\"ElveRo.CALLAREL.Logger\"><logger_settings>"
                    + "<sink id=\"ElveRo.CALLAREL.Core.Logger.UdpSink\" enabled=\"True\"><log_sources/><properties>"
                    + "<property key=\"Destination Port\" value=\"" + tracePort + "\" valueType=\"System.Int32\"/>"
                    + "</properties></sink></logger_settings></component>");
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort);

                string log = Receive(trace, "started up successfully");
                int web = log.IndexOf("StartComponent (ElveRo.CALLAREL.WebServer)");
                int config = log.IndexOf("StartComponent (ElveRo.CALLAREL.WebConfig)");
                int files = log.IndexOf("StartComponent (ElveRo.CALLAREL.FileServer)");
                Assert.True(web >= 0 && web < config && config < files, log);
                Assert.Contains("LDR", log);
                Assert.Equal("ElveRo.CALLAREL.FileServer|File Server|1", rt.Http("GET", LOADER + "GetLoaderSettings")[1]);
                Assert.False(rt.WaitForExit(500));
            }
        }

        [Fact]
        public void RemoteLoggerSendsTypeAndMessageToItsUdpPort()
        {
            using (UdpClient trace = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                RemoteLogger logger = new RemoteLogger();
                logger.Port = ((IPEndPoint)trace.Client.LocalEndPoint).Port;
                try
                {
                    logger.Log(null, LogMessageType.Debug | LogMessageType.Entry, "component {0} started", "X");
                    Assert.Equal("Debug|Entry|component X started", Receive(trace, "started"));
                }
                finally
                {
                    logger.Stop();
                }
            }
        }

        [Fact]
        public void SettingsAreReadAtStartAndChangesWrittenBack()
        {
            using (Runtime rt = new Runtime())
            {
                Directory.CreateDirectory(Path.Combine(rt.Dir, "pages"));
                rt.WriteSettings("<component id=\"ElveRo.CALLAREL.WebServer\"><webserver_settings port=\"" + rt.HttpPort + "\"/></component>"
                    + "<component id=\"ElveRo.CALLAREL.FileServer\"><fileserver_settings webPagesDir=\"" + Path.Combine(rt.Dir, "pages") + "\" allowDirListing=\"False\"/></component>");
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --remote");

                Assert.Equal(rt.HttpPort + "|" + Path.Combine(rt.Dir, "pages") + "|0", rt.Http("GET", WEBSERVER + "GetWebServerSettings")[1]);
                Assert.StartsWith("1|", rt.Http("GET", WEBSERVER + "SetWebServerSettings?allowDirListing=1")[1]);
                Assert.Equal("pong", rt.Command("ping"));
                Assert.Equal("OK", rt.Command("shutdown"));
                Assert.True(rt.WaitForExit(15000), rt.Output);
                Assert.Contains("allowDirListing=\"True\"", File.ReadAllText(rt.SettingsFile));
            }
        }

        [Fact]
        public void CommandPortAnswersPingAndShutdownStopsTheRuntime()
        {
            using (Runtime rt = new Runtime())
            using (Runtime second = new Runtime())
            {
                rt.WriteSettings("");
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort + " --remote");

                // a second runtime on the same command port stops at once
                File.Copy(rt.SettingsFile, second.SettingsFile);
                second.Start("--configFile=" + second.SettingsFile + " --httpPort=" + second.HttpPort);
                Assert.True(second.WaitForExit(20000), second.Output);

                Assert.Equal("pong", rt.Command("ping"));
                Assert.Equal("OK", rt.Command("shutdown"));
                Assert.True(rt.WaitForExit(15000), rt.Output);
            }
        }

        [Fact]
        public void UnknownRemoteCommandIsAnsweredWithAnError()
        {
            using (Runtime rt = new Runtime())
            {
                rt.WriteSettings("");
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort);
                Assert.Equal("Error: Unknown request 'reboot'", rt.Command("reboot"));
                Assert.Equal("pong", rt.Command("ping"));
            }
        }

        [Fact]
        public void InvalidArgumentEndsTheProcess()
        {
            using (Runtime rt = new Runtime())
            {
                rt.WriteSettings("");
                rt.Start("--configFile=" + rt.SettingsFile + " httpPort=1");
                Assert.True(rt.WaitForExit(20000), rt.Output);
                Assert.Contains("Invalid argument: httpPort=1", rt.Output);
            }
        }

        [Fact]
        public void StartupThatFailsEndsTheProcess()
        {
            using (Runtime rt = new Runtime())
            {
                // settings the configuration can't read stop it from starting; the runtime ends instead of waiting forever
                rt.WriteSettings("<component id=\"ElveRo.CALLAREL.Configuration\">"
                    + "<configuration_settings autoUnloadTime=\"0\"/><configuration_settings autoUnloadTime=\"0\"/></component>");
                rt.Start("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort);
                Assert.True(rt.WaitForExit(20000), rt.Output);
                Assert.Contains("Startup failed", rt.Output);
            }
        }

        [Fact]
        public void WebServerRoutesToProvidersAndActionsWork()
        {
            using (Runtime rt = new Runtime())
            {
                Directory.CreateDirectory(Path.Combine(rt.Dir, "WebPages"));
                File.WriteAllText(Path.Combine(rt.Dir, "WebPages", "page.txt"), "page");
                rt.WriteSettings("");
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort);

                Assert.Equal("page", rt.Http("GET", "/page.txt")[1]);
                string[] notFound = rt.Http("GET", "/no/such/page.html");
                Assert.Equal("404", notFound[0]);
                Assert.Contains("/no/such/page.html", notFound[1]);
                // the path is shown as text in the error page, not as markup
                Assert.Contains("/no/&lt;b&gt;page&lt;/b&gt;.html", rt.Http("GET", "/no/%3Cb%3Epage%3C/b%3E.html")[1]);
                Assert.StartsWith("0|WebServer port cannot be changed", rt.Http("GET", WEBSERVER + "SetWebServerSettings?port=1")[1]);
                Assert.Equal("404", rt.Http("GET", WEBSERVER + "NoSuchAction")[0]);

                // a component that can't be disabled is refused; the file server can be
                Assert.Equal("400", rt.Http("POST", LOADER + "SetLoaderSettings", "newSettings=ElveRo.CALLAREL.WebServer%7C0")[0]);
                Assert.Equal("200", rt.Http("POST", LOADER + "SetLoaderSettings", "newSettings=ElveRo.CALLAREL.FileServer%7C0")[0]);
                Assert.Equal("ElveRo.CALLAREL.FileServer|File Server|0", rt.Http("GET", LOADER + "GetLoaderSettings")[1]);
                Assert.Equal("404", rt.Http("GET", "/page.txt")[0]);

                Assert.Equal("Shutdown complete.", rt.Http("GET", LOADER + "Shutdown")[1]);
                Assert.True(rt.WaitForExit(15000), rt.Output);

                // the disabled file server stays stopped at the next start
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort);
                Assert.Equal("ElveRo.CALLAREL.FileServer|File Server|0", rt.Http("GET", LOADER + "GetLoaderSettings")[1]);
            }
        }

        [Fact]
        public void FileServerServesFilesAndListsFoldersOnlyWhenAllowed()
        {
            using (Runtime rt = new Runtime())
            {
                string pages = Path.Combine(rt.Dir, "WebPages");
                Directory.CreateDirectory(Path.Combine(pages, "sub"));
                File.WriteAllText(Path.Combine(pages, "sub", "a b.txt"), "file content");
                rt.WriteSettings("");
                rt.StartAndWait("--configFile=" + rt.SettingsFile + " --httpPort=" + rt.HttpPort);

                Assert.Equal(new[] { "200", "file content" }, rt.Http("GET", "/sub/a%20b.txt"));
                Assert.Equal("403", rt.Http("GET", "/sub/")[0]);
                Assert.StartsWith("1|", rt.Http("GET", WEBSERVER + "SetWebServerSettings?allowDirListing=1")[1]);
                string[] listing = rt.Http("GET", "/sub/");
                Assert.Equal("200", listing[0]);
                Assert.Contains("href=\"/sub/a%20b.txt\"", listing[1]);
                Assert.Equal("404", rt.Http("GET", "/sub/../../CALLARELFF.exe.config")[0]);
            }
        }

        /// <summary>
        /// The datagrams that arrive until one contains the marker (at most 20 s).
        /// </summary>
        private static string Receive(UdpClient udp, string marker)
        {
            StringBuilder sb = new StringBuilder();
            udp.Client.ReceiveTimeout = 20000;
            DateTime end = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < end)
            {
                IPEndPoint from = null;
                string msg = Encoding.ASCII.GetString(udp.Receive(ref from));
                sb.AppendLine(msg);
                if (msg.Contains(marker))
                    return sb.Length == msg.Length + Environment.NewLine.Length ? msg : sb.ToString();
            }
            throw new TimeoutException(sb.ToString());
        }
    }
}
