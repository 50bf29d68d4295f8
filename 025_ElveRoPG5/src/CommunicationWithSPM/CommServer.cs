/*
 * Hosts an IPC remoting endpoint and turns the command-line arguments it receives into events for
 * the rest of the application. Start first hooks this object's handlers onto static members of
 * RemoteCommServer, then StartServer registers the channel and publishes RemoteCommServer as a
 * singleton. Each received argument array is routed by its length and its second argument to one
 * of three events. Device-open queries from the remote side are answered by
 * FileAlreadyOpenDelegate, or false when nothing subscribes. Any startup failure is only traced,
 * and Start gives the caller no sign of it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Security.Principal;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using ElveRo.PG5.RemoteCommunication;

namespace ElveRo.PG5.CommunicationWithSPM
{

    public class CommServer
    {

        #region Events

        /// <summary>
        /// Raised with args[0] when the second argument is "/snetupdate".
        /// </summary>
        public event UpdateSNetConfigDelegate UpdateSNetConfig;
        public event OpenFileHandlerDelegate OpenFileDelegate;
        /// <summary>
        /// Raised with both arguments when there are exactly two and the second is not
        /// "/snetupdate"; if it has no subscriber, OpenFileDelegate gets args[0] instead.
        /// </summary>
        public event OpenFileWithOptionDelegate OpenFileWithOptionDelegate;
        /// <summary>
        /// Used only by CheckIfDevOpen, which returns its answer to remote callers.
        /// </summary>
        public event CheckIfFileAlreadyOpenDelegate FileAlreadyOpenDelegate;

        #endregion

        #region Private attributes

        /// <summary>
        /// Proxy set at the end of StartServer; it stays null if an earlier step throws.
        /// </summary>
        private RemoteCommServer serverCommObj;

        #endregion

        #region Public functions

        public CommServer()
        {
        }

        /// <summary>
        /// Start the CommServer.
        /// </summary>
        public void Start()
        {
            // The handlers are static, so calling Start twice adds this handler twice and each
            // command would then be dispatched twice.
            RemoteCommServer.ReceiveCommandEvent += new ReceiveCommandEventHandler(RemoteCommServer_ReceiveCommandEvent);
            RemoteCommServer.CheckIfDeviceOpen = new CheckIfDeviceOpenDelegate(CheckIfDevOpen);

            StartServer();
        }

        #endregion

        #region Local Functions

        private void StartServer()
        {
            Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, string.Format("Verbose: Try to start IPC CommServer (port '{0}')",
                "IPCServerChannel"));

            try
            {
                IDictionary channelProperties = new Hashtable();
                channelProperties["portName"] = "IPCServerChannel";
                using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
                {
                    // The channel accepts connections only from the identity named here, which is
                    // the current user's account.
                    channelProperties["authorizedGroup"] = currentIdentity.Name;
                }

                IpcChannel channel = new IpcChannel(channelProperties, null, null);
                // Skipping an existing registration lets StartServer run again in the same process
                // without RegisterChannel failing on a duplicate channel.
                if (ChannelServices.GetChannel(channel.ToString()) == null)
                {
                    ChannelServices.RegisterChannel(channel, false);
                }

                // Singleton mode makes every client share one RemoteCommServer instance.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteCommServer), "RemoteCommServer", WellKnownObjectMode.Singleton);

                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Communication channel registered.");

                serverCommObj = (RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), "ipc://IPCServerChannel/RemoteCommServer");
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, string.Format("Verbose: IPC CommServer started (port '{0}')",
                "IPCServerChannel"));
            }
            catch (Exception exp)
            {
                // The exception is swallowed after tracing, so Start still returns normally.
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceError, string.Format("Error: Unable to start 'CommServer' ('{0}')", exp.Message));
            }
        }

        private void RemoteCommServer_ReceiveCommandEvent(object sender, CommandLineEventArgs e)
        {
            string[] args = e.CommandLineArguments;

            // Examples: {"a.5dev","/snetupdate"} raises UpdateSNetConfig("a.5dev");
            // {"a.5dev","/sconf"} raises OpenFileWithOptionDelegate; three arguments fall through
            // to OpenFileDelegate(args[0]) and the rest are ignored.
            if (args.Length > 1)
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, string.Format("Verbose: Receive command event: '{0}; {1}')", args[0], args[1]));
                if (args[1] == "/snetupdate")
                {
                    if (UpdateSNetConfig != null)
                    {
                        UpdateSNetConfig(args[0]);
                        Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Calls the Open file delegate.");
                    }

                    // Returning here means no open-file event is raised for "/snetupdate", even
                    // when UpdateSNetConfig has no subscriber.
                    return;
                }
                else if (args.Length == 2 && OpenFileWithOptionDelegate != null)
                {
                    // "/sconf" or the device type go with the file
                    OpenFileWithOptionDelegate(args[0], args[1]);
                    Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Calls the Open file with option delegate.");
                }
                else
                {
                    if (OpenFileDelegate != null)
                    {
                        OpenFileDelegate(args[0]);
                        Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Calls the Open file delegate.");
                    }
                }
            }
            else if (args.Length > 0)
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, string.Format("Verbose: Receive command event: '{0}')", args[0]));
                if (OpenFileDelegate != null)
                {
                    OpenFileDelegate(args[0]);
                    Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Calls the Open file delegate.");
                }
            }
            else
            {
                // An empty array raises no event.
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Receive command event: no argument");
            }
        }

        /// <summary>
        /// Check if a device is open.
        /// </summary>
        /// <param name="sDeviceFilePath">The device file.</param>
        /// <returns>true if open.</returns>
        private bool CheckIfDevOpen(string sDeviceFilePath)
        {
            // With no subscriber every device is reported as not open.
            if (FileAlreadyOpenDelegate != null)
            {
                return FileAlreadyOpenDelegate(sDeviceFilePath);
            }

            return false;
        }
        #endregion
    }
}
