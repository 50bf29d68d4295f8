/*
 * Lets the user pick a modem from the list read through LanverexLib when the form loads, with a
 * bracketed localized "no modem" entry added beside the modem names. Set ModemName, ReadOnly and
 * HelpManager before showing the dialog, because Load reads them. OK or a double-click closes with
 * OK only when an item is selected, and the Closing handler then writes the choice back to
 * ModemName. If the modem file can't be read, an error is shown and the dialog ends with Cancel.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using System.Windows.Forms;

namespace ElveRo.PG5.ModemDialogs
{
	public class ChooseModemDialog : Form, ILanguage
	{
		private const string sHELPTOPIC = "TPC_ChooseModemDialog";

		private Button buttonOK;
		private Button buttonCancel;
		private ListBox listBox1;
		private Label label1;
		private Button buttonHelp;
		/// <summary>
		/// Holds LanverexLib.PcdModemData entries, as the cast in the load loop requires.
		/// </summary>
		private ArrayList modemList;
		private LanguageManager languageManager;
		private string sModemName;
		/// <summary>
		/// Kept so Closing can tell the "no modem" entry apart from a real modem name.
		/// </summary>
		private string sNoModemString;
		private bool bReadOnly;

		private HelpManager helpManager;

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.Location = new System.Drawing.Point(156, 316);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(240, 316);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			// 
			// listBox1
			// 
			this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listBox1.Location = new System.Drawing.Point(12, 32);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(304, 264);
			this.listBox1.Sorted = true;
			this.listBox1.TabIndex = 2;
			this.listBox1.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "&Modem Names:";
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(16, 316);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 3;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// ChooseModemDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(328, 353);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(336, 380);
			this.Name = "ChooseModemDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose Modem";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ChooseModemDialog_Closing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ChooseModemDialog_HelpRequested);
			this.Load += new System.EventHandler(this.chooseModemDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Input for preselection and output after OK; after OK an empty string means the "no
		/// modem" entry was chosen.
		/// </summary>
		public string ModemName
		{
			get { return sModemName; }
			set { sModemName = value; }
		}
		/// <summary>
		/// Only disables the list box, so OK still returns the preselected entry.
		/// </summary>
		public bool ReadOnly
		{
			get { return bReadOnly; }
			set { bReadOnly = value; }
		}

		public HelpManager HelpManager
		{
			set { helpManager = value; }
		}  
	
	

		public ChooseModemDialog()
		{
			InitializeComponent();

			// Runs here so languageManager exists before Load uses it.
			SetLanguage();
		}

		private void chooseModemDialog_Load(object sender, EventArgs e)
		{
			string sModemFilePath;

			sModemFilePath = LanverexLib.GetPcdModemFilePath ();

			modemList = LanverexLib.ReadPcdModemFile (sModemFilePath);

			// A null list means the file could not be read; setting DialogResult during Load
			// closes the modal dialog at once.
			if ( modemList == null)
			{
				this.languageManager.Show(this, "@Modem_OpenFailed", sModemFilePath, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

				DialogResult = DialogResult.Cancel;

				return;
			}
			
			listBox1.BeginUpdate ();
			
			sNoModemString = this.languageManager.GetMessage("@No_Modem");
			sNoModemString = String.Format ("[{0}]", sNoModemString);
			listBox1.Items.Add (sNoModemString);	

			foreach (object o in modemList)
			{
				LanverexLib.PcdModemData pmd = (LanverexLib.PcdModemData) o;
				listBox1.Items.Add (pmd.ModemName);	          
			}
			
			
			listBox1.EndUpdate ();
			
			if (ModemName != null)
			{	
				int iFoundIndex;

				// ListBox.FindStringExact ignores case; with no match the list stays unselected
				// and OK is refused until the user picks one.
				iFoundIndex = listBox1.FindStringExact (ModemName);

                if (iFoundIndex >= 0)
				{
					listBox1.ClearSelected ();
					listBox1.SetSelected (iFoundIndex, true);
				}
			}
			
			listBox1.Select ();

			if ( bReadOnly )
			{
				listBox1.Enabled = false;

			}
		}

		private void listBox1_DoubleClick(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null)
				return;

			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// On the "OK" button clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (listBox1.SelectedItem == null)
			{
				// "There is no modem selected"
				this.languageManager.Show(this, "@ChooseModem_NoModem", "@ChooseModem_Title", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			DialogResult = DialogResult.OK;
		}

		private void ChooseModemDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
				return;

			// SelectedItem is non-null here because both paths that set OK check it first.
			string sSelectedItem = listBox1.SelectedItem.ToString ();

			if (sSelectedItem == sNoModemString)
				ModemName = String.Empty;
			else
				ModemName = sSelectedItem;
		}
		
		private void buttonHelp_Click(object sender, EventArgs e)
		{
			if ( helpManager == null )
				return;

			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		/// <summary>
		/// Marking the event handled keeps the F1 request from reaching parent controls.
		/// </summary>
		private void ChooseModemDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			if ( helpManager == null )
				return;

			helpManager.ShowTopic(this, sHELPTOPIC);

			hlpevent.Handled = true;
		}


		/// <summary>
		/// Implements ILanguage.SetLanguage
		/// </summary>
		public void SetLanguage ()
		{
			if (this.languageManager == null)
				this.languageManager = new LanguageManager (this);

			this.languageManager.SetControlLanguage (this);
		}
	}
}
