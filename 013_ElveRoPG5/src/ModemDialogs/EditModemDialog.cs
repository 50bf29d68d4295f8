/*
 * A modal dialog that edits a modem's name, initialisation string and reset string. Before showing
 * it, the caller sets ModemName, InitString, ResetString and ModemListView. Load copies those
 * values into the text boxes. When the dialog closes with OK, the name is trimmed and must not be
 * empty. For a new modem or a renamed one, the name must also not already appear, ignoring case,
 * among the list view item texts. Any failure cancels the close. The public fields are
 * overwritten, with trimmed values, only after every check passes, so a cancelled dialog leaves
 * them as the caller set them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ElveRo.PG5.LanguageManagement;
using System.Windows.Forms;

using ElveRo.PG5.HelpManagement;


namespace ElveRo.PG5.ModemDialogs
{
	/// <summary>
	/// Dialog for editing a modem name, its initialisation and reset strings.
	/// </summary>
	public class EditModemDialog : Form, ILanguage
	{
		private const string sHELPTOPIC = "TPC_EditModemDialog";


		/// <summary>
		/// When true, the duplicate check always runs and the title is replaced.
		/// </summary>
		protected bool newModem;

		private TextBox textBox1;
		/// <summary>
		/// Must be set before OK is pressed, because the closing check reads its items without a
		/// null test.
		/// </summary>
		public ListView ModemListView;

		public string ModemName = string.Empty;
		public string InitString = string.Empty;
		public string ResetString = string.Empty;

		private Label label1;
		private TextBox textBox2;
		private Label label2;
		private Label label3;
		private TextBox textBox3;
		private Button buttonOK;
		private Button buttonCancel;
		private Button buttonHelp;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		private LanguageManager languageManager = null;
		private HelpManager helpManager = null;

		public HelpManager HelpManager
		{
			set { helpManager = value; }
		}


		public EditModemDialog( bool newModem )
		{
			this.InitializeComponent();
			this.SetLanguage();
			this.newModem = newModem;
			// Runs after SetLanguage, so this title replaces any title that call applied.
			if ( newModem )
				this.Text = "New Modem";
		}

		private void EditModemDialog_Load(object sender, System.EventArgs e)
		{
			textBox1.Text = ModemName;
			textBox2.Text = InitString;
			textBox3.Text = ResetString;
			// For an existing modem, the OK button becomes first in the tab order.
			if ( !newModem )
				buttonOK.TabIndex = 0;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void EditModemDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancel and other closes skip all checks and leave the public fields unchanged.
			if ( this.DialogResult != DialogResult.OK )
				return;

			string sModemNameOriginal = textBox1.Text;
			sModemNameOriginal = sModemNameOriginal.Trim();
			if ( sModemNameOriginal.Length == 0 )
			{
				this.languageManager.Show( this, "@Modem_MissingName", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning );
				// Cancelling the close keeps the dialog open so the name can be corrected.
				this.DialogResult = DialogResult.None;
				e.Cancel = true;
				return;
			}
			// The upper-case copy is used only for comparing. The stored name keeps its original
			// casing.
			string sModemName = sModemNameOriginal.ToUpper();

			// Renaming an existing "ModemA" to "modema" compares equal, so no check runs, and the
			// entry cannot clash with its own list item.
			bool bNeedCheck = this.newModem || (String.Compare( sModemName, this.ModemName, true ) != 0);
			if (bNeedCheck)
			{
				foreach ( ListViewItem item in this.ModemListView.Items )
				{
					if ( String.Compare( item.Text, sModemName, true ) == 0 )
					{
						this.languageManager.Show( this, "@Modem_AlreadyDefined", sModemNameOriginal, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning );
						this.DialogResult = DialogResult.None;
						e.Cancel = true;
						return;
					}
				}
			}

			// Reached only when every check has passed.
			ModemName = sModemNameOriginal;
			InitString = textBox2.Text;
			InitString = InitString.Trim();
			ResetString = textBox3.Text;
			ResetString = ResetString.Trim();
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			if ( this.helpManager == null )
				return;
			this.helpManager.ShowTopic( this, sHELPTOPIC );
		}

		private void EditModemDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if ( this.helpManager == null )
				return;
			this.helpManager.ShowTopic( this, sHELPTOPIC );
			// The request is marked handled only when a topic was shown.
			hlpevent.Handled = true;
		}

		
		#region Language Host

		public void SetLanguage()
		{
			// Created here, so the Closing handler can use it without a null check.
			if ( this.languageManager == null )
				this.languageManager = new LanguageManager(this);

			languageManager.SetControlLanguage( this );
		}

		#endregion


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
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(348, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "&Modem Name:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(16, 36);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(352, 20);
			this.textBox1.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.AllowDrop = true;
			this.label2.Location = new System.Drawing.Point(16, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(348, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "&Initialisation String:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 124);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(348, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "&Reset String:";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(16, 92);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(352, 20);
			this.textBox2.TabIndex = 4;
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(16, 144);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(352, 20);
			this.textBox3.TabIndex = 6;
			// 
			// buttonOK
			// 
			// buttonOK_Click gives OK: Mono closes at each DialogResult set, a refused name was told twice
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonOK.Location = new System.Drawing.Point(208, 188);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 8;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(292, 188);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonHelp
			// 
			this.buttonHelp.Location = new System.Drawing.Point(16, 188);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 7;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// EditModemDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(384, 223);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.textBox3);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditModemDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Modem";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.EditModemDialog_Closing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.EditModemDialog_HelpRequested);
			this.Load += new System.EventHandler(this.EditModemDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
