/*
 * Modal dialog that shows the device file and its online channel, then, on Upload, asks the upload
 * manager to read the device settings and data blocks back from the controller. The numeric result
 * decides whether the dialog closes with OK, stays open, or closes with Cancel. After OK the
 * caller reads DeviceDocument and DBXUploaded. HelpManager must be assigned before the dialog is
 * shown, or both help paths do nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.UpDownloadManagement;
using System.Diagnostics;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.DeviceConfigurator
{
	public class UploadForm : System.Windows.Forms.Form, ILanguage
	{
		public static TraceSwitch UploadFormTraceSwitch = new TraceSwitch("UploadFormTraceSwitch", "Trace switch for the upload form");

		private const string sHELPTOPIC	= "TPC_UploadForm";

		private string sIniDeviceFilePath;

		private string sSCFGDevicePath;
		private string sInfoDeviceFilePath;
		private string sXlmDeviceFilePath;
		
		private UpDownloadManager uploadManager;
		private LanverexObjectManager objectManager;
		private LanguageManager languageManager;
		
		private DevDocument deviceDocument;
		/// <summary>
		/// Stays false unless an upload returns 0; a result of -9 still closes with OK but leaves
		/// it false.
		/// </summary>
		private bool bDBXUploaded;

		private HelpManager helpManager;
		
		private System.Windows.Forms.Label labelUploadOn;
		private System.Windows.Forms.Label labelDeviceFileName;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonUpload;
		private System.Windows.Forms.RichTextBox richTextBoxDeviceFileName;
		private System.Windows.Forms.RichTextBox richTextBoxUploadOn;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The ini path drives both the upload and the channel shown; the xml path is only
		/// displayed.
		/// </summary>
		public UploadForm(string sIniDeviceFilePath, string sXmlDeviceFilePath, string sSCFGDevicePath, string sInfoDeviceFilePath, LanverexObjectManager objectManager)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.sInfoDeviceFilePath = sInfoDeviceFilePath;

			this.sSCFGDevicePath = sSCFGDevicePath;

			this.sIniDeviceFilePath = sIniDeviceFilePath;
			this.sXlmDeviceFilePath = sXmlDeviceFilePath;
			this.objectManager = objectManager;

			uploadManager = new UpDownloadManager();

			// This runs after InitializeComponent because the language manager sets text on
			// controls that must already exist.
			SetLanguage();
		}

		private void buttonUpload_Click(object sender, System.EventArgs e)
		{
			// The buttons are disabled during the call so Upload and Cancel can't be pressed
			// again; they are re-enabled only on results that keep the dialog open.
			SetButtonsStatus(false);
			DevDocument recupDoc;
			int iRes = uploadManager.UploadDeviceSettingsAndIOHandlingDBx(sIniDeviceFilePath, objectManager, this, helpManager, out recupDoc, sSCFGDevicePath, sInfoDeviceFilePath);
			if(iRes == 0)
			{
				// Result 0 is full success; assigning DialogResult closes the modal form with OK.
				DialogResult = DialogResult.OK;
				deviceDocument = recupDoc;
				bDBXUploaded = true;
			}
			else if(iRes == -9)
			{
				// Result -9 still returns a document, so the dialog closes with OK, but
				// DBXUploaded reports false.
				DialogResult = DialogResult.OK;
				deviceDocument = recupDoc;
				bDBXUploaded = false;
			}
			else if(iRes == 28)
			{
				// Result 28 re-enables the buttons without any message, leaving the dialog open
				// for another try.
				SetButtonsStatus(true);
			}
			else if(iRes > 0)
			{
				// Other positive codes look up a localized message by number, so 5 gives the key
				// @UpDownload_Error_5, and the dialog stays open.
				string sErrorResourceID = string.Format("@UpDownload_Error_{0}", iRes.ToString());
				string sMsg	= languageManager.GetMessage(sErrorResourceID);
				languageManager.Show( this, sMsg, iRes.ToString(), "@Upload", MessageBoxButtons.OK, MessageBoxIcon.Error );
				SetButtonsStatus(true);
			}
			else
			{
				// Negative codes other than -9 show the same kind of message, so -3 gives
				// @UpDownload_Error_-3, and then the dialog closes with Cancel.
				string sErrorResourceID = string.Format("@UpDownload_Error_{0}", iRes.ToString());
				string sMsg	= languageManager.GetMessage(sErrorResourceID);
				languageManager.Show( this, sMsg, iRes.ToString(), "@Upload", MessageBoxButtons.OK, MessageBoxIcon.Error );
				DialogResult = DialogResult.Cancel;
			}
		}

		private void UploadForm_Load(object sender, System.EventArgs e)
		{
			richTextBoxDeviceFileName.Text = sXlmDeviceFilePath;

			// The channel text is derived from the ini device file, the same path later passed to
			// the upload.
			richTextBoxUploadOn.Text = ElveRo.PG5.ConfigurationConversion.SPM5hwInfo.GetOnlineChannel(sIniDeviceFilePath);
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// No help manager has been assigned, so the button does nothing.
			if(helpManager == null)
			{
				return;
			}

			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		private void UploadForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			if(helpManager == null)
			{
				return;
			}
			
			helpManager.ShowTopic(this, sHELPTOPIC);
			// Marking the request as handled stops WinForms from passing the F1 request on to the
			// parent control.
			hlpevent.Handled = true;
		}

		public DevDocument DeviceDocument
		{
			get{return deviceDocument;}
		}

		public bool DBXUploaded
		{
			get{return bDBXUploaded;}
		}

		public HelpManager HelpManager
		{
			set{helpManager = value;}
		}

		public void SetLanguage()
		{
			// The manager is created once and reused on later calls.
			if(languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}
		
			languageManager.SetControlLanguage(this);
		}

		private void SetButtonsStatus(bool bEnabled)
		{
			buttonCancel.Enabled = bEnabled;
			buttonHelp.Enabled = bEnabled;
			buttonUpload.Enabled = bEnabled;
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
			this.labelUploadOn = new System.Windows.Forms.Label();
			this.labelDeviceFileName = new System.Windows.Forms.Label();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonUpload = new System.Windows.Forms.Button();
			this.richTextBoxDeviceFileName = new System.Windows.Forms.RichTextBox();
			this.richTextBoxUploadOn = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// labelUploadOn
			// 
			this.labelUploadOn.AutoSize = true;
			this.labelUploadOn.Location = new System.Drawing.Point(12, 55);
			this.labelUploadOn.Name = "labelUploadOn";
			this.labelUploadOn.Size = new System.Drawing.Size(62, 13);
			this.labelUploadOn.TabIndex = 18;
			this.labelUploadOn.Text = "Upload on :";
			// 
			// labelDeviceFileName
			// 
			this.labelDeviceFileName.AutoSize = true;
			this.labelDeviceFileName.Location = new System.Drawing.Point(12, 11);
			this.labelDeviceFileName.Name = "labelDeviceFileName";
			this.labelDeviceFileName.Size = new System.Drawing.Size(156, 13);
			this.labelDeviceFileName.TabIndex = 15;
			this.labelDeviceFileName.Text = "Device configuration file name :";
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(13, 120);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 14;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(385, 120);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 13;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonUpload
			// 
			this.buttonUpload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonUpload.Location = new System.Drawing.Point(305, 120);
			this.buttonUpload.Name = "buttonUpload";
			this.buttonUpload.Size = new System.Drawing.Size(75, 23);
			this.buttonUpload.TabIndex = 12;
			this.buttonUpload.Text = "Upload";
			this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
			// 
			// richTextBoxDeviceFileName
			// 
			this.richTextBoxDeviceFileName.DetectUrls = false;
			this.richTextBoxDeviceFileName.Location = new System.Drawing.Point(15, 27);
			this.richTextBoxDeviceFileName.Multiline = false;
			this.richTextBoxDeviceFileName.Name = "richTextBoxDeviceFileName";
			this.richTextBoxDeviceFileName.ReadOnly = true;
			this.richTextBoxDeviceFileName.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.richTextBoxDeviceFileName.Size = new System.Drawing.Size(445, 20);
			this.richTextBoxDeviceFileName.TabIndex = 21;
			this.richTextBoxDeviceFileName.Text = "";
			// 
			// richTextBoxUploadOn
			// 
			this.richTextBoxUploadOn.DetectUrls = false;
			this.richTextBoxUploadOn.Location = new System.Drawing.Point(15, 71);
			this.richTextBoxUploadOn.Multiline = false;
			this.richTextBoxUploadOn.Name = "richTextBoxUploadOn";
			this.richTextBoxUploadOn.ReadOnly = true;
			this.richTextBoxUploadOn.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.richTextBoxUploadOn.Size = new System.Drawing.Size(445, 20);
			this.richTextBoxUploadOn.TabIndex = 22;
			this.richTextBoxUploadOn.Text = "";
			// 
			// UploadForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(472, 151);
			this.Controls.Add(this.richTextBoxUploadOn);
			this.Controls.Add(this.richTextBoxDeviceFileName);
			this.Controls.Add(this.labelUploadOn);
			this.Controls.Add(this.labelDeviceFileName);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonUpload);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "UploadForm";
			this.Load += new System.EventHandler(this.UploadForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.UploadForm_HelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
