using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using ElveRo.PG5.RemoteCommunication;
using Xunit;

namespace ElveRo.Tests.DevConf
{
    /// <summary>
    /// Runs the device configurator (SDevConf52.exe beside the tests) as its users do, in a scratch folder of its own:
    /// its user folder (settings, default device) and its temp folder (the IPC socket) are the scratch folder's, so
    /// a copy running elsewhere on the machine is not reached.
    /// </summary>
    sealed class DevConf : IDisposable
    {
        public readonly string Folder;
        readonly string home, temp;
        Process gui;
        readonly System.Text.StringBuilder output = new System.Text.StringBuilder();

        /// <summary>What the program wrote (for the failure messages).</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        public DevConf()
        {
            Folder = Path.Combine(Path.GetTempPath(), "devconf-" + Guid.NewGuid().ToString("N"));
            home = Path.Combine(Folder, "home");
            temp = Path.Combine(Folder, "tmp");
            Directory.CreateDirectory(home);
            Directory.CreateDirectory(temp);
        }

        public string In(string name) => Path.Combine(Folder, name);

        /// <summary>The folder of the program and its files (the tests' own, not a shadow copy).</summary>
        public static string ProgramFolder => Path.GetDirectoryName(new Uri(typeof(DevConf).Assembly.CodeBase).LocalPath);

        /// <summary>The program's folder for the user's device settings (default device file).</summary>
        public string UserFolder => Path.Combine(home, ".local", "share", "ElveRo", "PG5");

        Process Start(params string[] args)
        {
            string exe = Path.Combine(ProgramFolder, "SDevConf52.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = Folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(home, ".local", "share");
            info.EnvironmentVariables["TMPDIR"] = temp;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>Runs a command-line job and returns the exit code.</summary>
        public int Run(params string[] args)
        {
            using (Process process = Start(args))
            {
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("SDevConf52.exe " + string.Join(" ", args) + " did not end");
                }
                return process.ExitCode;
            }
        }

        /// <summary>Starts the main window (it stays until Dispose).</summary>
        public void StartWindow(params string[] args)
        {
            gui = Start(args);
        }

        public bool WindowRunning => gui != null && !gui.HasExited;

        /// <summary>Asks the running window, over its IPC server, whether the device file is open in a view.</summary>
        public bool? IsDeviceOpen(string path)
        {
            try
            {
                // Mono serves "ipc://IPCServerChannel/..." on a Unix socket in the program's temp folder; this process
                // keeps the temp folder it started with, so the socket is named here.
                string url = "unix://" + Path.Combine(temp, "IPCServerChannel") + "?RemoteCommServer";
                var server = (RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), url);
                bool open;
                return server.IsDeviceOpen(path, out open) ? open : (bool?)null;
            }
            catch (Exception)
            {
                return null; // no server (yet)
            }
        }

        /// <summary>Waits (at most 60 s) for the window to answer about the device file.</summary>
        public bool? WaitForAnswer(string path, bool expected)
        {
            bool? answer = null;
            for (int i = 0; i < 120 && WindowRunning; i++)
            {
                answer = IsDeviceOpen(path);
                if (answer == expected)
                    break;
                Thread.Sleep(500);
            }
            return answer;
        }

        static DevConf()
        {
            ChannelServices.RegisterChannel(new IpcClientChannel(), false);
        }

        public void Dispose()
        {
            if (WindowRunning)
            {
                gui.Kill();
                gui.WaitForExit(10000);
            }
            gui?.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
