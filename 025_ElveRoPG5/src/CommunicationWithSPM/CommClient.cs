/*
 * Talks to an already running copy of the same program over a .NET Remoting IPC channel. Each
 * public call first checks for a second process with the current process name. It then registers a
 * client channel, gets a proxy for RemoteCommServer at a fixed IPC URL, makes one remote call and
 * always unregisters the channel afterwards. serverCommObj and registedChannel carry the
 * connection between these steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using ElveRo.PG5.RemoteCommunication;

namespace ElveRo.PG5.CommunicationWithSPM
{
	public class CommClient
	{
		public CommClient()
		{
		}

		public bool FindInstanceAndSendCommand(string[] args)
		{
			// A false result covers both cases: no other copy is running, or the send did not
			// succeed.
			if (!InstanceAlreadyRunning())
				return false;
			bool bIsSent = false;
			if (ConnectToServer())
			{
				bIsSent = SendCommandLineArguments(args);
			}
			// DisconnectServer runs even when connecting failed, and returns early if no channel
			// was ever recorded.
			DisconnectServer();
			return bIsSent;
		}

		public bool FindInstanceAndCheckIfDeviceOpen(string sDeviceFileName, out bool bDeviceFileOpen)
		{
			bDeviceFileOpen = false;
			// With no other copy running there is nothing to ask, so the result is true with
			// bDeviceFileOpen false; false means the query could not be completed.
			if (!InstanceAlreadyRunning())
				// No other instance of the configurator running
				return true;
			bool bIsSent = false;
			if (ConnectToServer())
			{
				bIsSent = CheckIfDeviceOpen(sDeviceFileName, out bDeviceFileOpen);
			}
			DisconnectServer();
			return bIsSent;
		}

		private static bool InstanceAlreadyRunning()
		{
			try
			{
				Process currentProc = Process.GetCurrentProcess();
				string sCurrentProc = currentProc.ProcessName;
				// The list includes the current process, so more than one match means another copy
				// is running.
				int iCopies = Type.GetType("Mono.Runtime") == null ? Process.GetProcessesByName(sCurrentProc).Length : CountMonoProcessesOfThisProgram();
				if (iCopies > 1)
				{
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Found a running instance of 'configurator'.");
					return true;
				}
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Running instance of 'configurator' not found.");
				return false;
			}
			catch (Exception ex)
			{
				// Any failure to read process information is treated as no other copy running.
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, string.Format("Info: Unable to retrieve process information ({0}).", ex.Message));
				return false;
			}
		}

		/// <summary>
		/// Under Mono every program runs in a process of the runtime ("mono"): the copies of this program are
		/// those whose command line names the runtime and then this program's file.
		/// </summary>
		private static int CountMonoProcessesOfThisProgram()
		{
			string sProgram = Path.GetFileName(Assembly.GetEntryAssembly().Location);
			int iCount = 0;
			foreach (string sProcessDir in Directory.GetDirectories("/proc"))
			{
				try
				{
					string[] sArgs = File.ReadAllText(Path.Combine(sProcessDir, "cmdline")).Split('\0');
					if (sArgs.Length > 1 && Path.GetFileName(sArgs[0]).StartsWith("mono") &&
						Array.Exists(sArgs, sArg => string.Compare(Path.GetFileName(sArg), sProgram, StringComparison.OrdinalIgnoreCase) == 0))
					{
						iCount++;
					}
				}
				catch (Exception)
				{
					// not a process, or it ended meanwhile
				}
			}
			return iCount;
		}

		private bool ConnectToServer()
		{
			try
			{
				IpcChannel channel = new IpcChannel("IPCClientChannel");
				// Tests if channel already registered
				if (ChannelServices.GetChannel(channel.ToString()) == null)
				{
					ChannelServices.RegisterChannel(channel, false);
					Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Communication channel registered.");
				}
				registedChannel = channel;
				// register as client for remote object
				serverCommObj = (RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), "ipc://IPCServerChannel/RemoteCommServer");
				// create instance of remote comm obj
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Instance of remote object created.");
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, string.Format("Info: Unable to connect to server ({0}).", e.Message));
				return false;
			}
			return true;
		}

		private void DisconnectServer()
		{
			if (registedChannel == null)
				return;
			try
			{
				ChannelServices.UnregisterChannel(registedChannel);
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Disconected from remote server.");
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, string.Format("Info: Unable to disconnect to server ({0}).", e.Message));
			}
			serverCommObj = null;
		}

		private bool SendCommandLineArguments(string[] sCommandLineArg)
		{
			if (serverCommObj == null)
				return false;
			bool bRetVal = false;
			try
			{
				serverCommObj.SendCommandLineArguments(sCommandLineArg, out bRetVal);
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, string.Format("Verbose: Send command line to server: '{0}'.", string.Join(" ", sCommandLineArg)));
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, string.Format("Info: Unable send command line argument to connect to server ({0}).", e.Message));
			}
			return bRetVal;
		}

		private bool CheckIfDeviceOpen(string sDeviceFilePath, out bool bDeviceOpen)
		{
			bDeviceOpen = false;
			if (serverCommObj == null)
				return false;
			bool bRetVal = false;
			try
			{
				// Here the server's return value is passed through unchanged, and any exception
				// resets both results to false.
				bRetVal = serverCommObj.IsDeviceOpen(sDeviceFilePath, out bDeviceOpen);
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, string.Format("Verbose: device file '{0}' open : '{1}'.", sDeviceFilePath, bDeviceOpen.ToString()));
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, string.Format("Info: Unable to check if device file already open ({0}).", e.Message));
				bDeviceOpen = false;
				bRetVal = false;
			}
			return bRetVal;
		}

		/// <summary>
		/// Proxy to the remote server, null until ConnectToServer succeeds and null again after
		/// DisconnectServer.
		/// </summary>
		private RemoteCommServer	serverCommObj;
		private IpcChannel			registedChannel;
	}
}
