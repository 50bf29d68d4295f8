using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// Page setup dialog shared by the editors: the page (paper, margins, orientation through the standard page
	/// setup dialog), the header and the footer, and a contents page (panel1) that each editor fills with its own
	/// settings.
	/// </summary>
	public class CustomPageSetupDialog : Form, ILanguage
	{
		private const string sHELPTOPIC = "TPC_PrintSettings";

		private TabControl tabControl1;
		private TabPage tabPageContents;
		private TabPage tabPageHeader;
		private TabPage tabPageFooter;
		private HeaderFooterControl headerControl;
		private HeaderFooterControl footerControl;
		private Button btn_PageSetup;
		private Button btn_Help;
		private Button btn_Ok;
		private Button btn_Cancel;

		/// <summary>Contents page: the editor's own settings.</summary>
		protected Panel panel1;
		protected LanguageManager languageManager;
		protected HelpManager helpManager;

		private PageSettings pageSettings;

		public CustomPageSetupDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.tabControl1 = new TabControl();
			this.tabPageContents = new TabPage();
			this.tabPageHeader = new TabPage();
			this.tabPageFooter = new TabPage();
			this.panel1 = new Panel();
			this.headerControl = new HeaderFooterControl();
			this.footerControl = new HeaderFooterControl();
			this.btn_PageSetup = new Button();
			this.btn_Help = new Button();
			this.btn_Ok = new Button();
			this.btn_Cancel = new Button();
			this.tabControl1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();

			this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl1.Controls.Add(this.tabPageContents);
			this.tabControl1.Controls.Add(this.tabPageHeader);
			this.tabControl1.Controls.Add(this.tabPageFooter);
			this.tabControl1.Location = new Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Size = new Size(360, 380);
			this.tabPageContents.Controls.Add(this.panel1);
			this.tabPageContents.Name = "tabPageContents";
			this.tabPageContents.Text = "Contents";
			this.tabPageHeader.Controls.Add(this.headerControl);
			this.tabPageHeader.Name = "tabPageHeader";
			this.tabPageHeader.Text = "Header";
			this.tabPageFooter.Controls.Add(this.footerControl);
			this.tabPageFooter.Name = "tabPageFooter";
			this.tabPageFooter.Text = "Footer";
			this.panel1.AutoScroll = true;
			this.panel1.Location = new Point(4, 4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(340, 340);
			this.headerControl.Dock = DockStyle.Fill;
			this.headerControl.Name = "headerControl";
			this.footerControl.Dock = DockStyle.Fill;
			this.footerControl.Name = "footerControl";

			this.btn_PageSetup.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btn_PageSetup.Location = new Point(8, 398);
			this.btn_PageSetup.Name = "btn_PageSetup";
			this.btn_PageSetup.Size = new Size(75, 23);
			this.btn_PageSetup.Text = "Page...";
			this.btn_PageSetup.Click += new EventHandler(this.btn_PageSetup_Click);
			this.btn_Help.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btn_Help.Location = new Point(89, 398);
			this.btn_Help.Name = "btn_Help";
			this.btn_Help.Size = new Size(75, 23);
			this.btn_Help.Text = "Help";
			this.btn_Help.Click += new EventHandler(this.btn_Help_Click);
			this.btn_Ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btn_Ok.Location = new Point(212, 398);
			this.btn_Ok.Name = "btn_Ok";
			this.btn_Ok.Size = new Size(75, 23);
			this.btn_Ok.Text = "OK";
			this.btn_Ok.Click += new EventHandler(this.btn_Ok_Click);
			this.btn_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btn_Cancel.DialogResult = DialogResult.Cancel;
			this.btn_Cancel.Location = new Point(293, 398);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new Size(75, 23);
			this.btn_Cancel.Text = "Cancel";

			this.AcceptButton = this.btn_Ok;
			this.CancelButton = this.btn_Cancel;
			this.ClientSize = new Size(376, 432);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.btn_PageSetup);
			this.Controls.Add(this.btn_Help);
			this.Controls.Add(this.btn_Ok);
			this.Controls.Add(this.btn_Cancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomPageSetupDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Print Setup";
			this.HelpRequested += new HelpEventHandler(this.CustomPageSetupDialog_HelpRequested);
			this.tabControl1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>Paper, margins and orientation.</summary>
		public PageSettings StandardPageSettings
		{
			get { return pageSettings; }
			set { pageSettings = value; }
		}

		public HeaderFooterConfiguration HeaderConfiguration
		{
			get { return headerControl.Configuration; }
			set { headerControl.Configuration = value; }
		}

		public HeaderFooterConfiguration FooterConfiguration
		{
			get { return footerControl.Configuration; }
			set { footerControl.Configuration = value; }
		}

		public HelpManager HelpManager
		{
			set { helpManager = value; }
		}

		public void SetLanguage()
		{
			if (languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}
			languageManager.SetControlLanguage(this);
		}

		private void btn_PageSetup_Click(object sender, EventArgs e)
		{
			using (PageSetupDialog pageSetupDialog = new PageSetupDialog())
			{
				pageSetupDialog.PageSettings = pageSettings;
				pageSetupDialog.ShowDialog(this);
			}
		}

		/// <summary>Takes the settings; an editor checks and takes its own first.</summary>
		protected virtual void btn_Ok_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>Help on the contents page; an editor shows its own topic.</summary>
		protected virtual void ShowHelpOnContents()
		{
			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		private void btn_Help_Click(object sender, EventArgs e)
		{
			if (helpManager == null)
			{
				return;
			}
			if (tabControl1.SelectedTab == tabPageContents)
			{
				ShowHelpOnContents();
			}
			else
			{
				helpManager.ShowTopic(this, sHELPTOPIC);
			}
		}

		private void CustomPageSetupDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			btn_Help_Click(sender, hlpevent);
			hlpevent.Handled = true;
		}
	}
}
