/*
 * Holds shared constants for messaging with the project manager process: window-message codes, the
 * window class to look for, command-line switches, and the names of the IPC channels and remote
 * object, plus one trace switch.
 */
using System.Diagnostics;

namespace ElveRo.PG5.CommunicationWithSPM
{
	public sealed class CW_Global
	{
		/// <summary>
		/// This is the standard Windows message id for passing a block of data between processes.
		/// </summary>
		public const int WM_COPYDATA		= 0x4A;
		public const int iMSG_FILEMODIFIED	= 1;
		public const int iMSG_FILESAVED		= 2;
		public const int iMSG_CANCELLED		= 3;
		public const int iMSG_CLOSE			= 1000;
		public const int iMSG_ISDEVICEOPEN	= 1001;
		public const int iMSG_SAVEDEVICE	= 1002;
		public const string sAPPLICATION_ID = "CSHW";
		public const string sSPMWINDOW = "Lanverex52:SpmWClass";

		public const string sMESSAGE_SHUTDOWN = "Lanverex52.Shutdown";
		public const int iMESSAGE_SHUTDOWNPARAM = 123;

		public static TraceSwitch ComSPMSwitch = new TraceSwitch("ComSPMSwitch", "Communication with PG5 SPM trace switch");

		public CW_Global()
		{
		}

		public const string sIPCSERVER_CHANNELNAME = "IPCServerChannel";
		public const string sIPCCLIENT_CHANNELNAME = "IPCClientChannel";
		/// <summary>
		/// A const field may refer to one declared later; the URL combines the server channel name
		/// and the object URI, so changing either of them also changes this URL.
		/// </summary>
		public const string sIPCSERVER_URL = "ipc://" + sIPCSERVER_CHANNELNAME + @"/" + sIPCSERVER_OBJECTURI;
		public const string sIPCSERVER_OBJECTURI = "RemoteCommServer";

		public const string sCOMMAND_CREATE = "/create";
		public const string sCOMMAND_SNETUPDATE = "/snetupdate";
		public const string sCOMMAND_DOWNLOADCONFIG = "/downloadconfig";
		public const string sCOMMAND_OPENFROMSCONF = "/sconf";
	}
}
