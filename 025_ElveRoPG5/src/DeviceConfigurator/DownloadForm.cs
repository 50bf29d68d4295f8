/*
 * A dialog that lets the user choose which controller settings to send, runs the download, and
 * reports how input/output configuration is handled. The constructor stores the two file paths and
 * the device XML element, then creates the language manager. Load fills the read-only path boxes,
 * picks the I/O message, presets the password box from the device definition, collects the
 * configuration file and shrinks the dialog if the I/O group is hidden. Several steps point the
 * static DevTool.xDeviceRoot at this device before querying DevTool. The Download click turns the
 * check boxes into option flags and, on success, closes the dialog through a one-shot timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Diagnostics;

using ElveRo.PG5;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.UpDownloadManagement;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Summary description for DownloadForm.
	/// </summary>
	public class DownloadForm : System.Windows.Forms.Form, ILanguage
	{
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonDownload;
		private System.Windows.Forms.Label labelDeviceFileName;
		private System.Windows.Forms.GroupBox groupBoxSettings;
		private System.Windows.Forms.CheckBox checkBoxPassword;
		private System.Windows.Forms.CheckBox checkBoxCommunication;
		private System.Windows.Forms.CheckBox checkBoxMemoryAllocation;
		private System.Windows.Forms.Label labelDownloadOn;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Timer timerClose;
		private System.Windows.Forms.RichTextBox richTextBoxDeviceFileName;
		private System.Windows.Forms.RichTextBox richTextBoxDownloadOn;
		private System.Windows.Forms.GroupBox groupBoxIOHandling;
		private System.Windows.Forms.Label labelIOHandlingWarning;
		private System.Windows.Forms.Label labelWarning;

		/// <summary>
		/// Configuration files sent with the settings. Only SetConfigFileDownload fills it, and it
		/// holds at most one path. It stays empty when the device has no configurable items or the
		/// file is absent.
		/// </summary>
		private List<string> aConfigFiles = new List<string>();

		private string sXmlDeviceFilePath;
		private string sIniDeviceFilePath;

		/// <summary>
		/// SetIOHandlingMessage and SetPasswordDownload accept null here and only trace a warning.
		/// </summary>
		private XmlElement xDevice = null;

		public static TraceSwitch DownloadFormTraceSwitch =
			new TraceSwitch("DownloadFormTraceSwitch", "Trace switch for the download form");

		private HelpManager helpManager;
		private LanguageManager languageManager = null;

		private const string sHELPTOPIC = "TPC_DownloadForm";

		public DownloadForm(string sXmlDeviceFilePath, string sIniDeviceFilePath, XmlElement xDevice)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.sXmlDeviceFilePath = sXmlDeviceFilePath;
			this.sIniDeviceFilePath = sIniDeviceFilePath;
			this.xDevice = xDevice;

			// Creates the language manager before Load runs, because SetIOHandlingMessage reads
			// its texts through it.
			SetLanguage();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonDownload = new System.Windows.Forms.Button();
			this.labelDeviceFileName = new System.Windows.Forms.Label();
			this.groupBoxSettings = new System.Windows.Forms.GroupBox();
			this.checkBoxPassword = new System.Windows.Forms.CheckBox();
			this.checkBoxCommunication = new System.Windows.Forms.CheckBox();
			this.checkBoxMemoryAllocation = new System.Windows.Forms.CheckBox();
			this.labelDownloadOn = new System.Windows.Forms.Label();
			this.timerClose = new System.Windows.Forms.Timer(this.components);
			this.richTextBoxDeviceFileName = new System.Windows.Forms.RichTextBox();
			this.richTextBoxDownloadOn = new System.Windows.Forms.RichTextBox();
			this.groupBoxIOHandling = new System.Windows.Forms.GroupBox();
			this.labelWarning = new System.Windows.Forms.Label();
			this.labelIOHandlingWarning = new System.Windows.Forms.Label();
			this.groupBoxSettings.SuspendLayout();
			this.groupBoxIOHandling.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(12, 307);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 8;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(407, 307);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonDownload
			// 
			this.buttonDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDownload.Location = new System.Drawing.Point(326, 307);
			this.buttonDownload.Name = "buttonDownload";
			this.buttonDownload.Size = new System.Drawing.Size(75, 23);
			this.buttonDownload.TabIndex = 0;
			this.buttonDownload.Text = "Download";
			this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
			// 
			// labelDeviceFileName
			// 
			this.labelDeviceFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelDeviceFileName.Location = new System.Drawing.Point(11, 9);
			this.labelDeviceFileName.Name = "labelDeviceFileName";
			this.labelDeviceFileName.Size = new System.Drawing.Size(476, 13);
			this.labelDeviceFileName.TabIndex = 2;
			this.labelDeviceFileName.Text = "Device configuration file name :";
			// 
			// groupBoxSettings
			// 
			this.groupBoxSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxSettings.Controls.Add(this.checkBoxPassword);
			this.groupBoxSettings.Controls.Add(this.checkBoxCommunication);
			this.groupBoxSettings.Controls.Add(this.checkBoxMemoryAllocation);
			this.groupBoxSettings.Location = new System.Drawing.Point(12, 102);
			this.groupBoxSettings.Name = "groupBoxSettings";
			this.groupBoxSettings.Size = new System.Drawing.Size(470, 90);
			this.groupBoxSettings.TabIndex = 6;
			this.groupBoxSettings.TabStop = false;
			this.groupBoxSettings.Text = "Which settings";
			// 
			// checkBoxPassword
			// 
			this.checkBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.checkBoxPassword.Location = new System.Drawing.Point(14, 65);
			this.checkBoxPassword.Name = "checkBoxPassword";
			this.checkBoxPassword.Size = new System.Drawing.Size(435, 17);
			this.checkBoxPassword.TabIndex = 2;
			this.checkBoxPassword.Text = "Password";
			this.checkBoxPassword.UseVisualStyleBackColor = true;
			// 
			// checkBoxCommunication
			// 
			this.checkBoxCommunication.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.checkBoxCommunication.Checked = true;
			this.checkBoxCommunication.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCommunication.Location = new System.Drawing.Point(14, 43);
			this.checkBoxCommunication.Name = "checkBoxCommunication";
			this.checkBoxCommunication.Size = new System.Drawing.Size(435, 17);
			this.checkBoxCommunication.TabIndex = 1;
			this.checkBoxCommunication.Text = "S-Bus, Serial, Modem, Profi-S-Bus, TCP/IP, Gateway, Options";
			this.checkBoxCommunication.UseVisualStyleBackColor = true;
			// 
			// checkBoxMemoryAllocation
			// 
			this.checkBoxMemoryAllocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.checkBoxMemoryAllocation.Location = new System.Drawing.Point(14, 21);
			this.checkBoxMemoryAllocation.Name = "checkBoxMemoryAllocation";
			this.checkBoxMemoryAllocation.Size = new System.Drawing.Size(435, 17);
			this.checkBoxMemoryAllocation.TabIndex = 0;
			this.checkBoxMemoryAllocation.Text = "Memory Allocation - the user program is deleted.";
			this.checkBoxMemoryAllocation.UseVisualStyleBackColor = true;
			// 
			// labelDownloadOn
			// 
			this.labelDownloadOn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelDownloadOn.Location = new System.Drawing.Point(11, 54);
			this.labelDownloadOn.Name = "labelDownloadOn";
			this.labelDownloadOn.Size = new System.Drawing.Size(476, 19);
			this.labelDownloadOn.TabIndex = 4;
			this.labelDownloadOn.Text = "Download on :";
			// 
			// timerClose
			// 
			this.timerClose.Interval = 500;
			this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
			// 
			// richTextBoxDeviceFileName
			// 
			this.richTextBoxDeviceFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.richTextBoxDeviceFileName.DetectUrls = false;
			this.richTextBoxDeviceFileName.Location = new System.Drawing.Point(12, 25);
			this.richTextBoxDeviceFileName.Multiline = false;
			this.richTextBoxDeviceFileName.Name = "richTextBoxDeviceFileName";
			this.richTextBoxDeviceFileName.ReadOnly = true;
			this.richTextBoxDeviceFileName.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.richTextBoxDeviceFileName.Size = new System.Drawing.Size(470, 20);
			this.richTextBoxDeviceFileName.TabIndex = 3;
			this.richTextBoxDeviceFileName.Text = "";
			// 
			// richTextBoxDownloadOn
			// 
			this.richTextBoxDownloadOn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.richTextBoxDownloadOn.DetectUrls = false;
			this.richTextBoxDownloadOn.Location = new System.Drawing.Point(12, 70);
			this.richTextBoxDownloadOn.Multiline = false;
			this.richTextBoxDownloadOn.Name = "richTextBoxDownloadOn";
			this.richTextBoxDownloadOn.ReadOnly = true;
			this.richTextBoxDownloadOn.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.richTextBoxDownloadOn.Size = new System.Drawing.Size(470, 20);
			this.richTextBoxDownloadOn.TabIndex = 5;
			this.richTextBoxDownloadOn.Text = "";
			// 
			// groupBoxIOHandling
			// 
			this.groupBoxIOHandling.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxIOHandling.Controls.Add(this.labelWarning);
			this.groupBoxIOHandling.Controls.Add(this.labelIOHandlingWarning);
			this.groupBoxIOHandling.Location = new System.Drawing.Point(12, 201);
			this.groupBoxIOHandling.Name = "groupBoxIOHandling";
			this.groupBoxIOHandling.Size = new System.Drawing.Size(470, 90);
			this.groupBoxIOHandling.TabIndex = 7;
			this.groupBoxIOHandling.TabStop = false;
			this.groupBoxIOHandling.Text = "Input/Output handling";
			// 
			// labelWarning
			// 
			this.labelWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelWarning.ForeColor = System.Drawing.Color.Red;
			this.labelWarning.Location = new System.Drawing.Point(15, 23);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new System.Drawing.Size(77, 22);
			this.labelWarning.TabIndex = 0;
			this.labelWarning.Text = "Warning :";
			// 
			// labelIOHandlingWarning
			// 
			this.labelIOHandlingWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelIOHandlingWarning.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelIOHandlingWarning.Location = new System.Drawing.Point(98, 23);
			this.labelIOHandlingWarning.Name = "labelIOHandlingWarning";
			this.labelIOHandlingWarning.Size = new System.Drawing.Size(355, 52);
			this.labelIOHandlingWarning.TabIndex = 1;
			this.labelIOHandlingWarning.Text = "The defined input/output configuration will be downloaded with the user program us" +
				"ing the \'Download Program\' command of the Project Manager.";
			// 
			// DownloadForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(494, 340);
			this.Controls.Add(this.groupBoxIOHandling);
			this.Controls.Add(this.richTextBoxDownloadOn);
			this.Controls.Add(this.richTextBoxDeviceFileName);
			this.Controls.Add(this.labelDownloadOn);
			this.Controls.Add(this.groupBoxSettings);
			this.Controls.Add(this.labelDeviceFileName);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonDownload);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Download Device Settings";
			this.Load += new System.EventHandler(this.DownloadForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DownloadForm_HelpRequested);
			this.groupBoxSettings.ResumeLayout(false);
			this.groupBoxIOHandling.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public HelpManager HelpManager
		{
			set
			{
				helpManager = value;
			}
		}

		private void DownloadForm_Load(object sender, System.EventArgs e)
		{
			richTextBoxDeviceFileName.Text = sXmlDeviceFilePath;
			richTextBoxDownloadOn.Text = SPM5hwInfo.GetOnlineChannel(sIniDeviceFilePath);

			// SetIOHandlingMessage runs before SetDownloadFormSize, because the size step reads
			// the Visible state that this step may clear.
			SetIOHandlingMessage();
			SetPasswordDownload();
			SetConfigFileDownload();
			SetDownloadFormSize();
		}

		private void buttonDownload_Click(object sender, System.EventArgs e)
		{
			// Disables every button, Cancel included, while the download runs. Each path that
			// leaves the dialog open turns them back on.
			SetButtonsStatus(false);

			/// Set Download Options
			UpDownloader.DownloadOptions eOptions = UpDownloader.DownloadOptions.None;
			if (checkBoxMemoryAllocation.Checked == true)
				eOptions |= UpDownloader.DownloadOptions.MemoryAllocation;
			if (checkBoxCommunication.Checked == true)
				eOptions |= UpDownloader.DownloadOptions.CommunicationSettings;
			if (checkBoxPassword.Checked == true)
				eOptions |= UpDownloader.DownloadOptions.PasswordSettings;

			// With no box checked there is nothing to send, so the user is warned and can change
			// the selection.
			if (eOptions == UpDownloader.DownloadOptions.None)
			{
				languageManager.Show(this, "@Download_NoOptionsSelected", "@Download", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				SetButtonsStatus(true);
				return;
			}

			/// Set Download Files
			List<string> aInputFiles = new List<string>();
			// This local list shadows the field and gets its own copy of the entries, so changes
			// the download call makes to the list do not reach the field.
			List<string> aConfigFiles = new List<string>();
			aConfigFiles.AddRange(this.aConfigFiles);

			/// Start Download
			UpDownloadManager updownloader = new UpDownloadManager();

			DevTool.xDeviceRoot = xDevice;
			int iDownloadResult = updownloader.DownloadDeviceSettings(sIniDeviceFilePath, eOptions, aConfigFiles, aInputFiles);
			// On 0 the buttons stay disabled, and the dialog closes on the timer's first tick, 500
			// ms later.
			if (iDownloadResult == 0)
			{
				this.Invalidate();
				timerClose.Enabled = true;
			}
			else if (iDownloadResult == 28)
			{
				// The code treats 28 as a cancel by the user and closes the dialog without a
				// message.
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceInfo, "Info : download cancelled by user (28).");
				Close();
			}
			else
			{
				// Any other result is only traced. Re-enabling the buttons lets the user retry or
				// cancel.
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, string.Format("Warning : error on download (Error number : {0})", iDownloadResult.ToString()));
				SetButtonsStatus(true);
			}
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			if (helpManager == null) return;

			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		private void DownloadForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if (helpManager == null) return;

			helpManager.ShowTopic(this, sHELPTOPIC);
			// Marking the event handled keeps F1 from being passed on to the parent. With no
			// HelpManager set, the event stays unhandled.
			hlpevent.Handled = true;
		}

		private void timerClose_Tick(object sender, System.EventArgs e)
		{
			// The timer is switched off first, so Close runs only once. The timer only runs after a
			// successful download: the dialog ends with OK.
			timerClose.Enabled = false;
			DialogResult = DialogResult.OK;
			Close();
		}
		
		private void SetConfigFileDownload()
		{
			// The leading // searches the whole document that owns xDevice. One Item with both a
			// section and an attrib attribute makes the device count as configurable.
			bool bIsConfigurable = (xDevice.SelectSingleNode("//Item[@section and @attrib]") != null);
			if (bIsConfigurable)
			{
				FileInfo fiXmlDevFilePath = new FileInfo(sXmlDeviceFilePath);
				FileInfo fiConfigurationFile = new FileInfo(fiXmlDevFilePath.DirectoryName + "\\" + SCC_Global.sSOURCEFILECFGINI_NAME);
				// A missing file leaves the list unchanged, which means empty unless an earlier
				// call filled it.
				if (false == fiConfigurationFile.Exists) return; /// no configuration file

				/// Add configuration file to download
				aConfigFiles.Clear();
				// Clearing before adding keeps a single entry even if this method runs again.
				aConfigFiles.Add(fiConfigurationFile.FullName);
			}
		}

		private void SetDownloadFormSize()
		{
			// Shrinks by the group height plus 8, so 90 + 8 = 98 pixels, whenever Visible reads
			// false.
			if (false == groupBoxIOHandling.Visible)
				Height -= (groupBoxIOHandling.Height + 8);
		}

		private void SetButtonsStatus(bool bEnabled)
		{
			buttonCancel.Enabled = bEnabled;
			buttonHelp.Enabled = bEnabled;
			buttonDownload.Enabled = bEnabled;
		}

		private void SetIOHandlingMessage()
		{
			if (xDevice == null)
			{
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, "Error : device element not set.");
				groupBoxIOHandling.Visible = false;
				return;
			}

			/// Check IOHandling in device definition for modular devices
			DevTool.xDeviceRoot = xDevice;

			/// if they have onboard IO Modules defined or there is an Expansion Module defined
			if (DevTool.DeviceHasIOModuleDefinedOnboard() || DevTool.DeviceHasExpansionModuleDefined())
			{
				// Supported and enabled gives a red Warning title. Supported but disabled, or not
				// supported, gives an Info title in the normal text colour. Devices without
				// onboard I/O modules and without an expansion module hide the group instead.
				if (DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingsupported"))
				{
					if (DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingenabled"))
					{
						labelWarning.ForeColor = Color.Red;
						labelWarning.Text = languageManager.GetMessage("@DownloadWarningTitle_Warning");
						labelIOHandlingWarning.Text = languageManager.GetMessage("@DownloadWarningText_IOHandlingEnabledAndDefined");
					}
					else
					{
						labelWarning.ForeColor = labelIOHandlingWarning.ForeColor;
						labelWarning.Text = languageManager.GetMessage("@DownloadWarningTitle_Info");
						labelIOHandlingWarning.Text = languageManager.GetMessage("@DownloadWarningText_IOHandlingDisabled");
					}
				}
				else
				{
					labelWarning.ForeColor = labelIOHandlingWarning.ForeColor;
					labelWarning.Text = languageManager.GetMessage("@DownloadWarningTitle_Info");
					labelIOHandlingWarning.Text = languageManager.GetMessage("@DownloadWarningText_IOHandlingNotSupported");
				}
			}
			else
				groupBoxIOHandling.Visible = false;
		}

		private void SetPasswordDownload()
		{
			if (xDevice == null)
			{
				Trace.WriteLineIf(DownloadFormTraceSwitch.TraceWarning, "Error : device element not set.");
				return;
			}

			/// Check password in device definition
			DevTool.xDeviceRoot = xDevice;
			// Overrides the designer's unchecked default so the box follows the device's
			// passwordenabled property. With a null device it stays unchecked.
			if (DevTool.GetBoolProperty("this", "this", "password", "passwordenabled"))
				checkBoxPassword.Checked = true;
			else
				checkBoxPassword.Checked = false;
		}

		// Language
		#region ILanguage Members

		public void SetLanguage()
		{
			if (languageManager == null)
			{
				// The manager is created only once, and later calls only reapply the texts to the
				// controls.
				languageManager = new LanguageManager(this);
			}
			languageManager.SetControlLanguage(this);
		}

		#endregion
	}
}
