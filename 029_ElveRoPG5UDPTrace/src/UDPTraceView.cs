/*
 * Main window of a UDP trace viewer that receives datagrams and shows their text. The constructor
 * builds the controls, loads the capture settings, optionally starts listening and fills the
 * status bar, in that order because each later step reads the settings object. The socket, receive
 * buffer, closed flag and log writer declared here are shared with the receive callback and menu
 * handlers in the other part of the class. Window placement is kept separately in the application
 * settings: it is restored on Load and written back on FormClosing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;

namespace ElveRo.PG5.UDPTrace
{
    public partial class UDPTraceView : System.Windows.Forms.Form
	{
		#region Member

		#region Consts

        /// <summary>
        /// The name is relative, so the settings file is read and written in the process's current
        /// working directory.
        /// </summary>
        private const string cSETTING_FILE = "config.XML";

		#endregion


		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.RichTextBox richTextTrace;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel sbPanelIPAddress;
		private System.Windows.Forms.MenuItem menuStop;
		private System.Windows.Forms.MenuItem menuStart;
		private System.Windows.Forms.MenuItem menuCommand;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuTools;
		private System.Windows.Forms.MenuItem menuOptions;

		// additions
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuClear;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel sbPanelPort;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.StatusBarPanel sbStatus;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemSaveBufferAs;
        private TracerSettings settings;

        // socket/communication related
        private Socket udpSocket;
        private IPEndPoint ipEndPoint;
        private EndPoint endPoint;
        private ASCIIEncoding asciiEncoding = new ASCIIEncoding();
        private AsyncCallback asyncCallback;
        /// <summary>
        /// Receive buffer reused for every datagram, so its contents are only valid up to the
        /// length returned by EndReceiveFrom.
        /// </summary>
        private byte[] byBuffer = new byte[2048];
        /// <summary>
        /// True whenever no receive loop is running: set false only after Bind succeeds, and set
        /// true by Stop before the socket is closed so the callback stops re-arming.
        /// </summary>
        private bool bSocketClosed = true;

        // log file
        StreamWriter swLogFile;
		#endregion


		#region OnInit
		public UDPTraceView()
		{
			InitializeComponent();
			// The settings must exist before InitSocket and UpdateStatusBar run, because both read
			// them.
			settings = InitSettings();
			if (settings.bEnableCaptureAtStart == true)
			{
				InitSocket();
			}
			UpdateStatusBar();
		}
		#endregion

		#region OnDispose
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (udpSocket != null)
			{
				bSocketClosed = true;
				udpSocket.Close();
			}
			if (swLogFile != null)
			{
				swLogFile.Close();
				swLogFile = null;
			}
			base.Dispose (disposing);
		}
		#endregion

        private void UDPTraceView_Load(object sender, System.EventArgs e)
        {
            Location = ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewLocation;
            Size = ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewSize;
            WindowState = ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewWindowState;
        }

        /// <summary>
        /// When the window is maximized or minimized, RestoreBounds gives the normal-state size and
        /// location, so the next run restores a usable window rather than the maximized or
        /// minimized bounds.
        /// </summary>
        private void UDPTraceView_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {

            ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewWindowState = this.WindowState;
            if (this.WindowState == FormWindowState.Normal)
            {
                ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewSize = Size;
                ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewLocation = Location;
            }
            else
            {
                ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewSize = RestoreBounds.Size;
                ElveRo.PG5.UDPTrace.Properties.Settings.Default.UDPTraceViewLocation = RestoreBounds.Location;

            }
            ElveRo.PG5.UDPTrace.Properties.Settings.Default.Save();
        }
    }
}
