/*
 * Starts and stops the UDP listener, handles each received datagram, and loads, edits and saves
 * settings. InitSocket can open a log file, then binds a datagram socket to the configured address
 * and port and posts one asynchronous receive. OnUDPReceive handles each datagram and posts the
 * next, forming a loop that ends once bSocketClosed is set. Stop closes the socket and log writer,
 * and Start calls InitSocket again. The one TracerSettings object is saved by Serializer whenever
 * the options dialog is confirmed.
 */
using System;
using System.Drawing;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.IO;

namespace ElveRo.PG5.UDPTrace
{
    partial class UDPTraceView 
    {
        #region OnInitSocket
		private void InitSocket()
		{
			// If the user declines to overwrite, or the old log cannot be deleted or the new one
			// opened, capture is not started and bSocketClosed keeps its previous value.
			if (settings.LogToFile == true)
			{
				FileInfo logFileInfo = new FileInfo(settings.LogFileName);
				if (logFileInfo.Exists == true)
				{
					DialogResult res = MessageBox.Show(this, "Log file " + settings.LogFileName + " exists. Would you like to overwrite it?"
						, "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (res != DialogResult.Yes)
					{
						return;
					}
					try
					{
						logFileInfo.Delete();
					}
					catch
					{
						MessageBox.Show(this, "Error while deleting " + settings.LogFileName + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
				try
				{
					// Because an existing file was deleted just above, OpenOrCreate starts from an
					// empty file here, and the writer stays open until Stop closes it.
					FileStream fs = new FileStream(settings.LogFileName, FileMode.OpenOrCreate, System.IO.FileAccess.Write);
					swLogFile = new StreamWriter(fs);
					swLogFile.WriteLine("Log created " + System.DateTime.Now.ToString());
				}
				catch
				{
					MessageBox.Show(this, "Could not open log file " + settings.LogFileName + ".", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
            asyncCallback = new AsyncCallback(this.OnUDPReceive);
			try
			{
                udpSocket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // IPAddress.Parse throws on a malformed address and Bind throws if the port is in
                // use; both land in the catch below and leave capture stopped.
                ipEndPoint = new System.Net.IPEndPoint(IPAddress.Parse(settings.IPAddress), settings.Port);
                endPoint = ipEndPoint;
                udpSocket.Bind(endPoint);
				bSocketClosed = false;
                // endPoint is passed by reference so each completed receive stores the sender's
                // address in it; the same variable is reused for the next receive.
                udpSocket.BeginReceiveFrom(byBuffer, 0, byBuffer.Length, SocketFlags.None, ref endPoint, asyncCallback, this);
            }
			catch (Exception se)
			{
				if (udpSocket != null)
					udpSocket.Close();
				if (swLogFile != null)
				{
					swLogFile.Close();
					swLogFile = null;
				}
				MessageBox.Show(String.Format("Error on initializing trace capture: {0}", se.Message), "UDP trace capture", MessageBoxButtons.OK, MessageBoxIcon.Error);
				bSocketClosed = true;
			}
		}

		#endregion
		public void OnUDPReceive(IAsyncResult aResult)
		{
			int iReceivedLength = 0; 
			// The text box belongs to the window's thread: the datagram is handled there.
			if (InvokeRequired)
			{
				try { BeginInvoke(new AsyncCallback(OnUDPReceive), aResult); } catch (InvalidOperationException) { }
				return;
			}
			try
			{
				// After Stop the flag is already true, so the completion raised by closing the
				// socket neither calls EndReceiveFrom nor posts another receive.
				if (bSocketClosed == false)
				{
					iReceivedLength = udpSocket.EndReceiveFrom(aResult, ref endPoint);
					if (iReceivedLength > 0)
					{
						// ASCII decoding maps each byte above 127 to '?'.
						String sResult = asciiEncoding.GetString(byBuffer, 0, iReceivedLength);
						richTextTrace.AppendText(sResult);
						// write to log file?
						if (settings.LogToFile && swLogFile!=null)
						{
							swLogFile.WriteLine(sResult);
						}
						// log buffer length?
						int iCurrentLength = richTextTrace.TextLength;
						int iMaxLength = settings.MaxBufferLength;
						// Trims from the front so that only the newest text remains: with 1200
						// characters and a limit of 1000, iOffset is 200 and characters 200 to
						// 1199 remain.
						if (settings.LimitBufferLength && iCurrentLength>settings.MaxBufferLength)
						{
							int iOffset = iCurrentLength-iMaxLength;
							richTextTrace.Text = richTextTrace.Text.Substring(iOffset, iMaxLength);
						}
					}
					// Posting the next receive keeps the loop going; if an exception occurs
					// earlier in this method, the catch runs and no further receive is posted.
					udpSocket.BeginReceiveFrom(byBuffer, 0, byBuffer.Length, SocketFlags.None, ref endPoint, asyncCallback, this);
				}
			}
			catch (System.Exception se)
			{
				// Errors appear inline in red in the trace text rather than in a dialog.
				richTextTrace.SelectionColor = Color.Red;
				richTextTrace.AppendText("==> [UPDTraceView/OnUDPReceive] - Exception: " + se.Message + "\n");
				menuStop_Click(this, System.EventArgs.Empty);
			}
		}



		#region OnMain
		[STAThread]
		static void Main()
		{
			try
			{
				Application.Run(new UDPTraceView());
			}
			catch (System.Exception se)
			{
				Console.WriteLine("==> Exception: " + se.Message);
			}
		}

		#endregion

		private void menuItemSaveBufferAs_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Save Trace Buffer As";
			openFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			openFileDialog.InitialDirectory = Application.StartupPath;
			openFileDialog.FileName = "Trace.txt";
			openFileDialog.AddExtension = true;
			openFileDialog.Multiselect = false;
			// CheckFileExists is off so that a new file name can be typed; the whole buffer is
			// written as plain text without formatting.
			openFileDialog.CheckFileExists = false;
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					richTextTrace.SaveFile(openFileDialog.FileName, RichTextBoxStreamType.PlainText);
				}
				catch (System.Exception se)
				{
					MessageBox.Show(String.Format("Error in saving buffer to file ({0}).", se.Message), "UDP Trace Capture"
						, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
            this.Close();
        }

		private void menuStop_Click(object sender, System.EventArgs e)
		{
			bSocketClosed = true;
			udpSocket.Close();
			if (swLogFile!=null)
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
			// Enables only the command that matches the current state, so Stop is offered only
			// while listening and Start only while stopped.
			if (bSocketClosed)
			{
				menuStart.Enabled = true;
				menuStop.Enabled  = false;
			}
			else
			{
				menuStart.Enabled = false;
				menuStop.Enabled  = true;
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
			// While capture runs, the dialog is set read-only; new address and port values only
			// take effect on the next InitSocket.
			if (bSocketClosed==false)
			{
				settingsDialog.ReadOnly = true;
			}
			if (settingsDialog.ShowDialog(this) == DialogResult.OK)
			{
				settings.IPAddress = settingsDialog.SourceIPAddress;
				settings.Port = settingsDialog.SourcePort;
				settings.EnableCaptureAtStart = settingsDialog.CaptureAtProgramStart;
				settings.LimitBufferLength = settingsDialog.LimitBufferLength;
				settings.MaxBufferLength = settingsDialog.MaxBufferLength;
				settings.LogToFile = settingsDialog.LogToFile;
				settings.LogFileName = settingsDialog.LogFileName;
				StoreSettings();
				UpdateStatusBar();
			}
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm aboutForm = new AboutForm();
			aboutForm.ShowDialog(this);
		}

        private TracerSettings InitSettings()
		{
			TracerSettings settings = null;
			try
			{
				// Any read or cast failure is swallowed, and a null result also falls back to
				// default settings.
				settings = (TracerSettings)Serializer.Deserialize(cSETTING_FILE);
			}
			catch {}
			if (settings != null)
			{
				return settings;
			}
			else
			{
				return new TracerSettings();
			}
		}

		private void StoreSettings()
		{
			if (settings != null)
			{
				try
				{
					Serializer.Serialize(cSETTING_FILE, settings);
				}
				catch
				{
					MessageBox.Show("Error in saving settings", "UDP settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void UpdateStatusBar()
		{
			sbPanelIPAddress.Text = settings.sIPAddress;
			sbPanelPort.Text      = settings.iPort.ToString();
			if (bSocketClosed)
			{
				sbStatus.Text = "Stopped";
			}
			else
			{
				sbStatus.Text = "Listening";
			}
			
        }
    }
}
