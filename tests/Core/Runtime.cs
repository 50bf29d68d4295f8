using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ElveRo.Tests.Core
{
    /// <summary>
    /// Runs the runtime (CALLARELFF.exe with Core.dll, as 007 ships it) from a folder of its own, with
    /// its settings file and ports on 127.0.0.1 chosen free; Dispose kills what is still running.
    /// </summary>
    internal sealed class Runtime : IDisposable
    {
        private static readonly string[] FILES = { "CALLARELFF.exe", "CALLARELFF.exe.config", "Core.dll", "MiniHttpd.dll" };

        public readonly string Dir;
        public readonly string SettingsFile;
        public readonly int CommandPort;
        public readonly int HttpPort;
        private Process process;
        private readonly StringBuilder output = new StringBuilder();

        public Runtime()
        {
            Dir = Path.Combine(Path.GetTempPath(), "callarel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            foreach (string f in FILES)
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f)))
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(Dir, f));
            SettingsFile = Path.Combine(Dir, "test.settings.xml");
            CommandPort = FreePort();
            HttpPort = FreePort();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Writes a settings file giving the command port and the extra component elements.
        /// </summary>
        public void WriteSettings(string components)
        {
            File.WriteAllText(SettingsFile, "<scssettings version=\"1.0\"><components>"
                + "<component id=\"ElveRo.CALLAREL.Core.Loader\"><loader_settings commandPort=\"" + CommandPort + "\"/></component>"
                + components + "</components></scssettings>");
        }

        public Process Start(string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, "CALLARELFF.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Dir
            };
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Starts the runtime and waits until the loader has started all components.
        /// </summary>
        public void StartAndWait(string args)
        {
            Start(args);
            DateTime end = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < end && !process.HasExited)
            {
                try
                {
                    // before the loader runs, every request gets "Error: Core is not ready/running"
                    if (Command("ready").StartsWith("Error: Unknown request"))
                        return;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(200);
            }
            throw new TimeoutException("The runtime didn't answer on its command port: " + Output);
        }

        public bool WaitForExit(int ms)
        {
            return process.WaitForExit(ms);
        }

        /// <summary>
        /// One request on the command port ("ping" -> "pong").
        /// </summary>
        public string Command(string request)
        {
            using (TcpClient c = new TcpClient())
            {
                c.ReceiveTimeout = c.SendTimeout = 15000;
                c.Connect(IPAddress.Loopback, CommandPort);
                NetworkStream s = c.GetStream();
                byte[] req = Encoding.ASCII.GetBytes(request + "\n\n");
                s.Write(req, 0, req.Length);
                return ReadToEnd(s).TrimEnd('\n');
            }
        }

        /// <summary>
        /// An HTTP request to the runtime's web server; returns the status code and the body.
        /// </summary>
        public string[] Http(string method, string path, string form = null)
        {
            using (TcpClient c = new TcpClient())
            {
                c.ReceiveTimeout = c.SendTimeout = 15000;
                c.Connect(IPAddress.Loopback, HttpPort);
                NetworkStream s = c.GetStream();
                string body = form ?? "";
                byte[] req = Encoding.ASCII.GetBytes(method + " " + path + " HTTP/1.0\r\nHost: 127.0.0.1:" + HttpPort
                    + "\r\nContent-Type: application/x-www-form-urlencoded\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
                s.Write(req, 0, req.Length);
                string resp = ReadToEnd(s);
                int split = resp.IndexOf("\r\n\r\n");
                return new[] { resp.Split(' ')[1], resp.Substring(split + 4) };
            }
        }

        private static string ReadToEnd(Stream s)
        {
            MemoryStream ms = new MemoryStream();
            s.CopyTo(ms);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public void Dispose()
        {
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (Exception)
            {
            }
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
