/*
 * About dialog that fills its labels from the running assembly's metadata when it loads and shows
 * one clickable link. The caller sets the link text and the program that opens it through
 * write-only properties. The link text is read at load and the program path is read at click time,
 * so both should be set before the dialog is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.DeviceConfigurator
{
	public class AboutForm : System.Windows.Forms.Form, ILanguage
	{
		public static TraceSwitch AboutTraceSwitch = new	 TraceSwitch("AboutTraceSwitch", "About dialog box trace switch");

		/// <summary>
		/// This is public and is created lazily by SetLanguage.
		/// </summary>
		public LanguageManager languageManager;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ImageList imageList1;

		private string sLinkLanverex, sLinkZALRIVOSupport, sIExplorer;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelApplicationTitel;
		private System.Windows.Forms.Label labelWrittenTitel;
		private System.Windows.Forms.Label labelCopyrightTitel;
		private System.Windows.Forms.Label labelVersionTitel;
		private System.Windows.Forms.Label labelWritten;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Label labelApplication;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.LinkLabel linkLabelMain;
		
		public AboutForm()
		{
			InitializeComponent();

			SetLanguage();
		}

		#region ISupportLangauge Members
		public void SetLanguage()
		{
			if(languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}

			languageManager.SetControlLanguage(this);
		}
		#endregion

		private void AboutForm_Load(object sender, System.EventArgs e)
		{
			string							sAppTitle = string.Empty;
			string							sAppCopyright = string.Empty;
			string							sAppVersion = string.Empty;
			Assembly						aAssembly;
			AssemblyName					aName;
			Array							aAttribs;
			// Reads the metadata of the assembly that contains this form, not of whichever
			// assembly started the process.
			aAssembly = Assembly.GetExecutingAssembly();
			// Only Major, Minor and Build are shown, and Build is padded to three digits, so a
			// Build of 7 shows as 007; Revision is dropped.
			aName = aAssembly.GetName();

			// Add build number
			sAppVersion = String.Format("{0:D}.{1:D}.{2:D3}",
				aName.Version.Major, aName.Version.Minor, aName.Version.Build);

			// get all attributes : VS.NET defines some in assemblyinfo.cs
			aAttribs = aAssembly.GetCustomAttributes(false);
			// The last attribute of each kind wins; when one is missing its text stays empty, and
			// the assignments below still replace the designer text with it.
			foreach (object oAttrib in aAttribs)
			{
				if (oAttrib is AssemblyTitleAttribute)
					sAppTitle = ((AssemblyTitleAttribute)oAttrib).Title;
				else if (oAttrib is  AssemblyCopyrightAttribute)
					sAppCopyright = ((AssemblyCopyrightAttribute)oAttrib).Copyright;
			}
			
			// set the about dialog
			labelApplication.Text = sAppTitle;
			labelCopyright.Text = sAppCopyright;
			labelVersion.Text = sAppVersion;

			// The link label takes its text from the field at this moment, so setting LinkLanverex
			// after load leaves the shown text unchanged.
			UpdateWebLinks();
		}

		private void linkLabelMain_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Both the program path and the link must be non-empty; otherwise only a warning is
			// traced.
			if(!string.IsNullOrEmpty(sIExplorer) && !string.IsNullOrEmpty(sLinkLanverex))
			{
				try
				{
					// Starts the configured program with the link text as its command-line
					// argument; a failure to start is traced, not shown to the user.
					System.Diagnostics.Process.Start(sIExplorer, sLinkLanverex);
					linkLabelMain.LinkVisited = true;
				}
				catch(Exception el)
				{
					System.Diagnostics.Trace.WriteLine(string.Format("Error: Cannot open Lanverex Home link ({0})", el.Message));
					return;
				}			

				linkLabelMain.LinkVisited = true;
			}
			else
			{
				System.Diagnostics.Trace.WriteLine("Warning : Cannot open Support link (IExplorer or link to Lanverex Home not defined)");
			}
		}


		private void UpdateWebLinks()
		{
			// This is called only from the Load handler.
			linkLabelMain.Text = sLinkLanverex;
		}

		public string LinkLanverex
		{
			set{sLinkLanverex = value;}
		}
		public string IExplorer
		{
			set{sIExplorer = value;}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.buttonOK = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.linkLabelMain = new System.Windows.Forms.LinkLabel();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelApplicationTitel = new System.Windows.Forms.Label();
			this.labelWrittenTitel = new System.Windows.Forms.Label();
			this.labelCopyrightTitel = new System.Windows.Forms.Label();
			this.labelVersionTitel = new System.Windows.Forms.Label();
			this.labelWritten = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.labelApplication = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(316, 321);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "Close";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.panel1);
			this.groupBox1.Controls.Add(this.linkLabelMain);
			this.groupBox1.Controls.Add(this.labelVersion);
			this.groupBox1.Controls.Add(this.labelApplicationTitel);
			this.groupBox1.Controls.Add(this.labelWrittenTitel);
			this.groupBox1.Controls.Add(this.labelCopyrightTitel);
			this.groupBox1.Controls.Add(this.labelVersionTitel);
			this.groupBox1.Controls.Add(this.labelWritten);
			this.groupBox1.Controls.Add(this.labelCopyright);
			this.groupBox1.Controls.Add(this.labelApplication);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Location = new System.Drawing.Point(12, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(379, 304);
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.label2);
			this.panel1.Location = new System.Drawing.Point(12, 126);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(52, 157);
			this.panel1.TabIndex = 28;
			// 
			// label2
			// 
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.Location = new System.Drawing.Point(9, 53);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 32);
			this.label2.TabIndex = 27;
			// 
			// linkLabelMain
			// 
			this.linkLabelMain.AutoSize = true;
			this.linkLabelMain.Location = new System.Drawing.Point(126, 88);
			this.linkLabelMain.Name = "linkLabelMain";
			this.linkLabelMain.Size = new System.Drawing.Size(0, 13);
			this.linkLabelMain.TabIndex = 27;
			this.linkLabelMain.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelMain_LinkClicked);
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new System.Drawing.Point(148, 269);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(175, 14);
			this.labelVersion.TabIndex = 25;
			// 
			// labelApplicationTitel
			// 
			this.labelApplicationTitel.Location = new System.Drawing.Point(82, 126);
			this.labelApplicationTitel.Name = "labelApplicationTitel";
			this.labelApplicationTitel.Size = new System.Drawing.Size(128, 14);
			this.labelApplicationTitel.TabIndex = 24;
			this.labelApplicationTitel.Text = "Application :";
			// 
			// labelWrittenTitel
			// 
			this.labelWrittenTitel.Location = new System.Drawing.Point(82, 219);
			this.labelWrittenTitel.Name = "labelWrittenTitel";
			this.labelWrittenTitel.Size = new System.Drawing.Size(114, 14);
			this.labelWrittenTitel.TabIndex = 23;
			this.labelWrittenTitel.Text = "Written by : ";
			// 
			// labelCopyrightTitel
			// 
			this.labelCopyrightTitel.Location = new System.Drawing.Point(82, 161);
			this.labelCopyrightTitel.Name = "labelCopyrightTitel";
			this.labelCopyrightTitel.Size = new System.Drawing.Size(114, 14);
			this.labelCopyrightTitel.TabIndex = 22;
			this.labelCopyrightTitel.Text = "Copyright :";
			// 
			// labelVersionTitel
			// 
			this.labelVersionTitel.Location = new System.Drawing.Point(82, 254);
			this.labelVersionTitel.Name = "labelVersionTitel";
			this.labelVersionTitel.Size = new System.Drawing.Size(114, 14);
			this.labelVersionTitel.TabIndex = 21;
			this.labelVersionTitel.Text = "Version :";
			// 
			// labelWritten
			// 
			this.labelWritten.Location = new System.Drawing.Point(148, 235);
			this.labelWritten.Name = "labelWritten";
			this.labelWritten.Size = new System.Drawing.Size(175, 14);
			this.labelWritten.TabIndex = 20;
			this.labelWritten.Text = "Alex Sample and Jordan Example";
			// 
			// labelCopyright
			// 
			this.labelCopyright.Location = new System.Drawing.Point(148, 178);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(215, 36);
			this.labelCopyright.TabIndex = 19;
			// 
			// labelApplication
			// 
			this.labelApplication.Location = new System.Drawing.Point(148, 144);
			this.labelApplication.Name = "labelApplication";
			this.labelApplication.Size = new System.Drawing.Size(175, 14);
			this.labelApplication.TabIndex = 18;
			this.labelApplication.Text = "Device Configurator for PG5";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(45, 19);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(289, 55);
			this.pictureBox1.TabIndex = 16;
			this.pictureBox1.TabStop = false;
			// 
			// AboutForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(405, 355);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About Device Configurator";
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
