/*
 * Runs a Windows Forms window that receives UDP datagrams on the configured address and port and
 * shows each one as ASCII text in a rich text box. Settings are loaded at construction and saved
 * from the Options dialog. When capture starts, InitSocket optionally opens a log file, binds the
 * socket and issues the first asynchronous receive. OnUDPReceive then decodes each datagram,
 * appends it to the view and the log, trims the view to the configured length and re-arms the
 * receive. The flag bSocketClosed is shared by all of these: Stop sets it before closing the
 * socket, and the menus and status bar read it to show the capture state.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.UDPTrace
{
	public class UDPTraceView : System.Windows.Forms.Form
	{
		#region private members
		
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
		#endregion

		#region private members
		private const string cSETTING_FILE = "config.XML";
		/// <summary>
		/// Never null once the constructor has run, because InitSettings always returns an object.
		/// </summary>
		private TracerSettings settings = null;

		private Socket udpSocket;
		private IPEndPoint ipEndPoint;
		/// <summary>
		/// Passed by ref to every receive call, so after each datagram it holds the sender's
		/// address rather than the bound address.
		/// </summary>
		private EndPoint endPoint;
		private AsyncCallback asyncCallback;
		private ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
		/// <summary>
		/// One buffer reused by every receive; each datagram is decoded before the next receive is
		/// issued, so it is not overwritten while being read.
		/// </summary>
		private byte[] byBuffer = new byte[2048];

		/// <summary>
		/// True whenever capture is not running; it starts true and is set false only after a
		/// successful Bind.
		/// </summary>
		private bool bSocketClosed = true;

		/// <summary>
		/// Null whenever capture is stopped or logging is off.
		/// </summary>
		private System.IO.StreamWriter swLogFile = null;
		#endregion

		
		public UDPTraceView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must run before InitSocket and UpdateStatusBar, since both read settings.
			settings = InitSettings();

			//
			// inits
			//
			if( settings.bEnableCaptureAtStart )
				 InitSocket();

			UpdateStatusBar();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (udpSocket != null && !bSocketClosed) 
			{
				bSocketClosed = true;
				udpSocket.Close();
			}
			if (disposing && swLogFile != null)
			{
				swLogFile.Close();
				swLogFile = null;
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UDPTraceView));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuItemSaveBufferAs = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuClear = new System.Windows.Forms.MenuItem();
			this.menuCommand = new System.Windows.Forms.MenuItem();
			this.menuStop = new System.Windows.Forms.MenuItem();
			this.menuStart = new System.Windows.Forms.MenuItem();
			this.menuTools = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.richTextTrace = new System.Windows.Forms.RichTextBox();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.sbPanelIPAddress = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.sbPanelPort = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.sbStatus = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelIPAddress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuFile,
																					  this.menuEdit,
																					  this.menuCommand,
																					  this.menuTools,
																					  this.menuItemHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemSaveBufferAs,
																					 this.menuItem1,
																					 this.menuExit});
			this.menuFile.Text = "&File";
			// 
			// menuItemSaveBufferAs
			// 
			this.menuItemSaveBufferAs.Index = 0;
			this.menuItemSaveBufferAs.Text = "&Save buffer as ...";
			this.menuItemSaveBufferAs.Click += new System.EventHandler(this.menuItemSaveBufferAs_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// menuExit
			// 
			this.menuExit.Index = 2;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuEdit
			// 
			this.menuEdit.Index = 1;
			this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuClear});
			this.menuEdit.Text = "&Edit";
			// 
			// menuClear
			// 
			this.menuClear.Index = 0;
			this.menuClear.Text = "&Clear";
			this.menuClear.Click += new System.EventHandler(this.menuClear_Click);
			// 
			// menuCommand
			// 
			this.menuCommand.Index = 2;
			this.menuCommand.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuStop,
																						this.menuStart});
			this.menuCommand.Text = "&Command";
			this.menuCommand.Select += new System.EventHandler(this.menuCommand_Select);
			// 
			// menuStop
			// 
			this.menuStop.Index = 0;
			this.menuStop.Text = "St&op";
			this.menuStop.Click += new System.EventHandler(this.menuStop_Click);
			// 
			// menuStart
			// 
			this.menuStart.Index = 1;
			this.menuStart.Text = "St&art";
			this.menuStart.Click += new System.EventHandler(this.menuStart_Click);
			// 
			// menuTools
			// 
			this.menuTools.Index = 3;
			this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuOptions});
			this.menuTools.Text = "&Tools";
			// 
			// menuOptions
			// 
			this.menuOptions.Index = 0;
			this.menuOptions.Text = "&Options";
			this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 4;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemAbout});
			this.menuItemHelp.Text = "&Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "&About";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// richTextTrace
			// 
			this.richTextTrace.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.richTextTrace.Location = new System.Drawing.Point(1, 0);
			this.richTextTrace.Name = "richTextTrace";
			this.richTextTrace.Size = new System.Drawing.Size(820, 465);
			this.richTextTrace.TabIndex = 1;
			this.richTextTrace.Text = "";
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 466);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.statusBarPanel1,
																						  this.sbPanelIPAddress,
																						  this.statusBarPanel2,
																						  this.sbPanelPort,
																						  this.statusBarPanel3,
																						  this.sbStatus});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(822, 17);
			this.statusBar1.TabIndex = 3;
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.statusBarPanel1.Text = "   IP address:";
			this.statusBarPanel1.Width = 70;
			// 
			// sbPanelIPAddress
			// 
			this.sbPanelIPAddress.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.statusBarPanel2.Text = "   Port: ";
			this.statusBarPanel2.Width = 40;
			// 
			// sbPanelPort
			// 
			this.sbPanelPort.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbPanelPort.Width = 50;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.Raised;
			this.statusBarPanel3.Text = "  Status:   ";
			this.statusBarPanel3.Width = 55;
			// 
			// sbStatus
			// 
			this.sbStatus.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbStatus.Width = 90;
			// 
			// UDPTraceView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(822, 483);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.richTextTrace);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "UDPTraceView";
			this.Text = "UDP Trace Capture";
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelIPAddress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbStatus)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void InitSocket() 
		{
			#region Initialize Log file 
			if( settings.LogToFile ) 
			{
				FileInfo logFileInfo = new FileInfo(settings.LogFileName);
				if( logFileInfo.Exists ) 
				{
					DialogResult dialogResult = MessageBox.Show(
					                   this, 
                                       "Log file " + settings.LogFileName + " exists. Would you like to overwrite it?", 
                                       "Question", 
									   MessageBoxButtons.YesNo, 
									   MessageBoxIcon.Question);

					// Declining leaves capture stopped, with bSocketClosed unchanged, so the
					// status bar still shows Stopped.
					if( dialogResult != DialogResult.Yes ) 
						return;

					try 
					{
						logFileInfo.Delete();
					}
					catch 
					{
						MessageBox.Show(this,
							"Error while deleting " + settings.LogFileName + ".", 
							"Error", 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Error );

						return;
					}
				}

				try
				{
					FileStream logFileStream = new FileStream(settings.LogFileName, FileMode.Create, FileAccess.ReadWrite );
					swLogFile = new System.IO.StreamWriter( logFileStream );
					// Written lines stay in the StreamWriter's buffer and are only sure to reach
					// disk when menuStop or Dispose closes the writer.
					swLogFile.WriteLine( "Log created " + DateTime.Now.ToString() );
				} 
				catch 
				{
					MessageBox.Show(this,
						"Could not open log file " + settings.LogFileName + ".", 
						"Error", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error );

					return;
				}
			}
			#endregion
			
			asyncCallback = new AsyncCallback(OnUDPReceive);
		
			try 
			{
				udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp); 
				// A malformed address makes Parse throw, and a failed Bind also throws; either way
				// the catch below shows the message and leaves capture stopped.
				ipEndPoint = new IPEndPoint( System.Net.IPAddress.Parse(settings.IPAddress), settings.Port );
				endPoint = (EndPoint)ipEndPoint;

				udpSocket.Bind((EndPoint)ipEndPoint);
				// Set before the first receive so that its callback sees the socket as open.
				bSocketClosed = false;

				udpSocket.BeginReceiveFrom(byBuffer, 0, byBuffer.Length, SocketFlags.None, ref endPoint, asyncCallback, this);
			}
			catch( Exception e ) 
			{
				MessageBox.Show(String.Format("Error on initializing trace capture: {0}",e.Message), "UDP trace capture", MessageBoxButtons.OK, MessageBoxIcon.Error);
				bSocketClosed = true;
				if( udpSocket != null )
					udpSocket.Close();
				if( swLogFile != null ) 
				{
					swLogFile.Close();
					swLogFile = null;
				}
			}
		}
		
		/// <summary>
		/// Called on completion of each asynchronous receive, and re-arms the next receive itself,
		/// which keeps capture running. An exception anywhere in the try ends this loop, since the
		/// next BeginReceiveFrom is inside the same try.
		/// </summary>
		public void OnUDPReceive(IAsyncResult aResult)
		{
			int nRead = 0;

			if( InvokeRequired )
			{
				BeginInvoke(new AsyncCallback(OnUDPReceive), new object[] { aResult });
				return;
			}
		
			try 
			{
				// After menuStop closes the socket, the pending receive still completes; the flag
				// makes this callback return without touching the closed socket.
				if( !bSocketClosed ) 
				{
					nRead = udpSocket.EndReceiveFrom(aResult, ref endPoint);
					if( nRead > 0 ) 
					{
						// Bytes are decoded as ASCII, so any byte above 127 is shown as '?'.
						String sTraceLine = asciiEncoding.GetString(byBuffer, 0, nRead);
						richTextTrace.AppendText(sTraceLine);
						if( settings.LogToFile && swLogFile != null )
							swLogFile.WriteLine(sTraceLine);

						// Handle buffer limitation
						int nCurrTextLen = richTextTrace.TextLength;
						int nMaxLen = settings.MaxBufferLength;
						// Keeps only the newest text. For example, with MaxBufferLength 1000 and
						// 1200 characters shown, nKeepFrom is 200 and the last 1000 characters
						// remain. Assigning Text replaces the whole content, so earlier colouring
						// is lost.
						if( settings.LimitBufferLength && ( nCurrTextLen > settings.MaxBufferLength ) ) 
						{
							int nKeepFrom = nCurrTextLen - nMaxLen;
							richTextTrace.Text = richTextTrace.Text.Substring( nKeepFrom, nMaxLen );
						}
					}
					
					//continue listening
					udpSocket.BeginReceiveFrom(byBuffer, 0, byBuffer.Length, SocketFlags.None, ref endPoint, asyncCallback, this);
				}
			}
			catch( Exception e ) 
			{
				// The error line is appended in red to set it apart from trace text.
				richTextTrace.SelectionColor = Color.Red;
				richTextTrace.AppendText("==> [UPDTraceView/OnUDPReceive] - Exception: " + e.Message + "\n");
				menuStop_Click(this, System.EventArgs.Empty);
			}
		}
		
		[STAThread]
		static void Main() 
		{
			try 
			{
				Application.Run(new UDPTraceView());
			}
			catch( Exception e ) 
			{
				Console.WriteLine( "==> Exception: " + e.Message );
			}
		}


		#region Menu handler
		private void menuItemSaveBufferAs_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog saveTraceBufferFileDialog = new OpenFileDialog();

			saveTraceBufferFileDialog.Title="Save Trace Buffer As";
			saveTraceBufferFileDialog.Filter="Text files (*.txt)|*.txt|All files (*.*)|*.*";
			saveTraceBufferFileDialog.InitialDirectory = Application.StartupPath;
			saveTraceBufferFileDialog.FileName = "Trace.txt";
			saveTraceBufferFileDialog.AddExtension = true;
			saveTraceBufferFileDialog.Multiselect = false;
			saveTraceBufferFileDialog.CheckFileExists = false;

			if( saveTraceBufferFileDialog.ShowDialog(this) == DialogResult.OK ) 
			{
				try 
				{
					// PlainText writes only the characters, without RTF formatting, and replaces
					// any existing file of that name.
					richTextTrace.SaveFile(saveTraceBufferFileDialog.FileName, RichTextBoxStreamType.PlainText);
				} catch( Exception ex ) 
				{
					MessageBox.Show(String.Format("Error in saving buffer to file ({0}).", ex.Message),
                       "UDP Trace Capture", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error );
				}
			}
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuStop_Click(object sender, System.EventArgs e)
		{
			// The flag is set before Close so that the receive callback, which fires when the
			// socket closes, skips EndReceiveFrom.
			bSocketClosed = true;
			udpSocket.Close();
			if( swLogFile != null ) 
			{
				swLogFile.Close();
				swLogFile = null;
			}
			UpdateStatusBar();
		}

		private void menuStart_Click(object sender, System.EventArgs e)
		{
			InitSocket();
			UpdateStatusBar();
		}

		private void menuCommand_Select(object sender, System.EventArgs e)
		{
			// Runs each time the Command menu opens and enables exactly one of Start and Stop to
			// match the capture state.
			if( bSocketClosed ) 
			{
				menuStart.Enabled = true;
				menuStop.Enabled = false;
			} 
			else 
			{
				menuStart.Enabled = false;
				menuStop.Enabled = true;
			}
		}

		private void menuClear_Click(object sender, System.EventArgs e)
		{
			richTextTrace.Clear();
		}

		private void menuOptions_Click(object sender, System.EventArgs e)  
		{
			SettingsDialog settingsDialog = new SettingsDialog();

			settingsDialog.SourceIPAddress = settings.IPAddress;
			settingsDialog.SourcePort = settings.Port;
			settingsDialog.CaptureAtProgramStart = settings.EnableCaptureAtStart;
			settingsDialog.LogToFile = settings.LogToFile;
			settingsDialog.LogFileName = settings.LogFileName;
			settingsDialog.LimitBufferLength = settings.LimitBufferLength;
			settingsDialog.MaxBufferLength = settings.MaxBufferLength;

			// While capturing, the dialog is read-only. New values take effect only at the next
			// Start, because the socket is not rebuilt here.
			if( !bSocketClosed ) 
			{
				settingsDialog.ReadOnly = true;
			}

			if( settingsDialog.ShowDialog(this) == DialogResult.OK ) 
			{
				settings.IPAddress = settingsDialog.SourceIPAddress;
				settings.Port = settingsDialog.SourcePort;
				settings.EnableCaptureAtStart = settingsDialog.CaptureAtProgramStart;
				settings.LimitBufferLength = settingsDialog.LimitBufferLength;
				settings.MaxBufferLength = settingsDialog.MaxBufferLength;
				settings.LogToFile = settingsDialog.LogToFile;
				settings.LogFileName = settingsDialog.LogFileName;
				// Settings are written to cSETTING_FILE right away, so the new values are loaded
				// again at the next program start.
				StoreSettings();
				UpdateStatusBar();
			}
		}

		#endregion
		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm form = new AboutForm();
			form.ShowDialog(this);
		}

		#region Settings handling
		private TracerSettings InitSettings() 
		{
			TracerSettings settings = null;
			// Any failure while reading cSETTING_FILE is swallowed, and a null result also falls
			// back to a new TracerSettings.
			try { settings = (TracerSettings)ElveRo.UDPTrace.Serializer.Deserialize(cSETTING_FILE);
			}
			catch {}
			if( settings != null )  return settings;
			else return new TracerSettings();
		}

		private void StoreSettings() 
		{
			if( settings != null ) 
			{
				try { ElveRo.UDPTrace.Serializer.Serialize(cSETTING_FILE, settings); }
				catch 
				{
					MessageBox.Show("Error in saving settings", "UDP settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}
		#endregion

		private void UpdateStatusBar() 
		{
			// Shows the saved settings, not the endpoint actually bound, so after changing Options
			// the panels may differ from a running capture.
			sbPanelIPAddress.Text = settings.sIPAddress;
			sbPanelPort.Text = settings.iPort.ToString();
			
			if( bSocketClosed )
				sbStatus.Text = "Stopped";
			else 
				sbStatus.Text = "Listening";
		}
	}
}
