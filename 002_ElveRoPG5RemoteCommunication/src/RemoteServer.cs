/*
 * Lets remote callers pass command-line arguments and device queries into the hosting process over
 * .NET Remoting. The host must set the static ReceiveCommandEvent and CheckIfDeviceOpen before
 * calls arrive, because the instance methods only relay to them and use out flags to report
 * whether one was set.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Remoting;

namespace ElveRo.PG5.RemoteCommunication
{
    public class RemoteCommServer : MarshalByRefObject
    {
        /// <summary>
        /// bCommandSended is true only when at least one handler was subscribed, and those handlers
        /// run synchronously inside this call.
        /// </summary>
        public void SendCommandLineArguments(string[] sCommandLineArguments, out bool bCommandSended)
        {
            CommandLineEventArgs e = new CommandLineEventArgs(sCommandLineArguments);

            if (ReceiveCommandEvent != null)
            {
                // raise event
                ReceiveCommandEvent(this, e);
                bCommandSended = true;
            }
            else
            {
                bCommandSended = false;
            }
        }

        public static CheckIfDeviceOpenDelegate CheckIfDeviceOpen;

        public bool IsDeviceOpen(string sDeviceFilePath, out bool bDeviceOpen)
        {
            bDeviceOpen = false;

            // The return value says whether the check could run at all, and a false return leaves
            // bDeviceOpen false.
            if (CheckIfDeviceOpen == null)
                return false;

            bDeviceOpen = CheckIfDeviceOpen(sDeviceFilePath);

            return true;
        }

        public static event ReceiveCommandEventHandler ReceiveCommandEvent;
    }


    /// <summary>
    /// Serializable so the arguments can be copied across the remoting boundary.
    /// </summary>
    [Serializable]
    public class CommandLineEventArgs : EventArgs
    {
        public CommandLineEventArgs(string[] sCommandLineArguments)
        {
            this.sCommandLineArguments = sCommandLineArguments;
        }

        private string[] sCommandLineArguments;
        public string[] CommandLineArguments
        {
            get { return sCommandLineArguments; }
        }

    }

    public delegate void ReceiveCommandEventHandler(object sender, CommandLineEventArgs e);

    public delegate bool CheckIfDeviceOpenDelegate(string sDeviceFilePath);

}
