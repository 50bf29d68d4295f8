/*
 * Shows a list of I/O symbol definitions in a symbol grid so that their names, comments and tags
 * can be edited, then returns the result as a converted string. The caller sets SymbolsToEdit,
 * DefaultSymbols and SymbolsCount before the form is shown. Load inserts each tab-separated
 * definition into a new SymbolDataBase, lets only name, comment and tags be edited, and binds the
 * grid. OK dumps the database, converts the dump and checks that every name is defined before it
 * closes with DialogResult.OK. Set Defaults rewrites each row from the default definitions by
 * position, and Help and F1 open the same topic.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.SRMDB;
using ElveRo.PG5.SRMTE;
using ElveRo.PG5.SymbolManager;
using ElveRo.PG5.SymbolDBCOM;
using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.IOSymbolEdition
{		/// <summary>
	/// Summary description for SymbolEditionDialog.
	/// </summary>
	public class IOSymbolEditionDialog : System.Windows.Forms.Form, ILanguage
	{
		// Help info
		private const string sHELPTOPIC = "TPC_IOSymbolEditionDialog";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonSetDefaults;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ElveRo.PG5.SymbolManager.SymbolGrid symbolGrid1;

		/// <summary>
		/// Field layout used to parse each inserted definition. GetSymbolDataFromSymbolDefinition
		/// relies on this order, with Comment at index 3 and Tags at index 5.
		/// </summary>
		private string				   m_sFormat = "{FullName}\t{Type}\t{Expression}\t{Comment}\t{ScopeID}\t{Tags}\n";
		/// <summary>
		/// Layout used only for the dump on OK, which keeps just the name, comment and tags of each
		/// symbol.
		/// </summary>
		private string				   m_sParser = "{FullName}\t{Comment}\t{Tags}\t";
		private SymbolDataBase		   m_DB;

		private bool				   bReadOnly;
		private int					   iSymbolsCount;
		private string[]			   sSymbolsToEdit;
		private string[]			   sDefaultSymbols;
		private string				   sUpdatedSymbolsString;
		private LanguageManager languageManager;

		// Help manager for this form
		private HelpManager helpManager;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			this.buttonSetDefaults = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.symbolGrid1 = new ElveRo.PG5.SymbolManager.SymbolGrid();
			this.SuspendLayout();
			// 
			// buttonSetDefaults
			// 
			this.buttonSetDefaults.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonSetDefaults.AutoSize = true;
			this.buttonSetDefaults.Location = new System.Drawing.Point(97, 269);
			this.buttonSetDefaults.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonSetDefaults.Name = "buttonSetDefaults";
			this.buttonSetDefaults.Size = new System.Drawing.Size(75, 23);
			this.buttonSetDefaults.TabIndex = 7;
			this.buttonSetDefaults.Text = "Set Defaults";
			this.buttonSetDefaults.Click += new System.EventHandler(this.buttonSetDefaults_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.buttonHelp.Location = new System.Drawing.Point(14, 269);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 8;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(627, 269);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.buttonOK.Location = new System.Drawing.Point(549, 269);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// symbolGrid1
			// 
			this.symbolGrid1.Anchor = (System.Windows.Forms.AnchorStyles)(((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.symbolGrid1.BlockID = -1;
			this.symbolGrid1.Filter = null;
			this.symbolGrid1.GroupRefresh = false;
			this.symbolGrid1.Location = new System.Drawing.Point(12, 12);
			this.symbolGrid1.Name = "symbolGrid1";
			this.symbolGrid1.ReadOnly = false;
			this.symbolGrid1.Settings = null;
			this.symbolGrid1.ShowToolBar = false;
			this.symbolGrid1.ShowTreeIcon = false;
			this.symbolGrid1.Size = new System.Drawing.Size(690, 240);
			this.symbolGrid1.TabIndex = 9;
			this.symbolGrid1.TreeState = false;
			// 
			// IOSymbolEditionDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(720, 304);
			this.Controls.Add(this.symbolGrid1);
			this.Controls.Add(this.buttonSetDefaults);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IOSymbolEditionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SymbolEditionDialog";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.IOSymbolEditionDialog_HelpRequested);
			this.Load += new System.EventHandler(this.SymbolEditionDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public IOSymbolEditionDialog()
		{
			// Required for Windows Form Designer support
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Initialize language property
			SetLanguage();

			symbolGrid1.ShowToolBar = false;
		}
		
		/// <summary>
		/// Set readonly
		/// </summary>
		public bool ReadOnly
		{
			set 
			{
				bReadOnly = value;
			}	
		}

		/// <summary>
		/// Set the number of symbols in the database.
		/// </summary>
		public int SymbolsCount
		{
			set 
			{
				iSymbolsCount = value;
			}
		}
		
		/// <summary>
		/// Set the symbol defintions for editing.
		/// </summary>
		public string[] SymbolsToEdit
		{
			set 
			{
				sSymbolsToEdit = value;
			}
		}

		/// <summary>
		/// Get the updated symbols definition string.
		/// </summary>
		public string UpdatedSymbolsString
		{
			get { return sUpdatedSymbolsString; }
		}		

		/// <summary>
		/// Set the default symbols.
		/// </summary>
		public string[] DefaultSymbols
		{
			set { sDefaultSymbols = value; }
		}

		/// <summary>
		/// Initialize the symbol database and insert symbols to edit.
		/// </summary>
		private void SymbolEditionDialog_Load(object sender, System.EventArgs e)
		{
			// Create symbol database object
			m_DB = new SymbolDataBase();
			m_DB.Init(true);

			// Set the symbol format for SetSymbol method.
			int ret = m_DB.SetSymbolParser(m_sFormat);
			// A negative return is an error code; its description is shown and the dialog closes
			// without inserting anything.
			if (ret < 0)
			{
				MessageBox.Show(m_DB.GetErrorDesc(ret));
				Close();
					return;
			}
			
			// Override info applied to every inserted row: scope, type and address stay fixed,
			// while name, comment and tags can be edited.
			stOverride edit;
			edit = new stOverride();
			edit.EditScope   = false;
			edit.EditType    = false;
			edit.EditAddress = false;
			edit.EditComment = true;
			edit.EditName    = true;
			edit.EditTags    = true;

			// Enter the symbols into the database.
			foreach (string sSymbol in sSymbolsToEdit)
			{
				// A failed insert is reported and skipped, so the remaining symbols still load. A
				// non-negative return is passed along with the override info.
				ret = m_DB.Insert(sSymbol);
				if (ret < 0)
				{
					MessageBox.Show(m_DB.GetErrorDesc(ret));
				}
				else
				{
					// Override some properties to protect them from editing
					((Symbols)m_DB.GetDataSet()).AddOverrideInfoI(ret, edit);
				}
			}
						
			// The database is left read-only once loaded, and Set Defaults lifts this only around
			// its own update loop.
			m_DB.SetReadOnly(true);
			m_DB.SetInitialized();

			// Set the data source of the grid
			symbolGrid1.SetDataSet(m_DB);

			ViewFilter filter = new ViewFilter();
			// Filter in the needed symbols only.
			filter.Block = -1; // all
			filter.DataSource    = (UsedDataSource)1;
			filter.EditOverrides = true;
			filter.Editable      = !bReadOnly;
			filter.Name			 = "";
			symbolGrid1.Filter	 = filter;
			symbolGrid1.ListMode = true;
			symbolGrid1.ReadOnly = bReadOnly;
			buttonSetDefaults.Enabled = !bReadOnly;

			ViewProperties properties = new ViewProperties();
			// Set the columns shown and their widths.
			properties.Cols = "Name:150:False,Type:68:False,Expression:80:False,Comment:200:False,Address:88:True,Source:30:True,Tags:100:False,ScopeID:56:False,BlockID:30:True,Override:30:True";
			symbolGrid1.Settings = properties;
		}


		/// <summary>
		/// Check if the symbols defintions are correct.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Check if any errors in the edited symbols
			if (((Symbols)m_DB.GetDataSet()).SymbolErrorTable.Rows.Count > 0)
			{
				// Any row in SymbolErrorTable blocks OK; the dialog stays open and nothing is
				// dumped.
				languageManager.Show(this, "@SymbolEdition_SymbolDefinitionError", "@SymbolEdition", 
					MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			}
			else
			{
				// Set the symbol format for the string dump.
				m_DB.SetSymbolToStringFormat(m_sParser);
				// Dump the symbols into a array of symbol definition strings		
				sUpdatedSymbolsString = m_DB.Select("", "ID ASC");

				// Convert the dump string so it can used for setting up the IO-symbols in Property editor 
				sUpdatedSymbolsString = IOSymbolDefinitionConverter.GetXmlStringDefinitionFromSymbolList(sUpdatedSymbolsString);

				// Check if all symbol names are defined
				if(!IOSymbolDefinitionConverter.CheckIfAllSymbolNamesDefined(sUpdatedSymbolsString, this.iSymbolsCount))
				{
					// The dump is sorted by ascending ID and converted before the name check
					// against iSymbolsCount. On failure the dialog stays open, and
					// sUpdatedSymbolsString still holds the converted dump.
					languageManager.Show(this, "@SymbolEdition_NoSymbolDefined", "@SymbolEdition", 
						MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				}
				else
				{
					Close();
					DialogResult= DialogResult.OK;
				}
			}
		}

		/// <summary>
		/// Get the default symbol definitions.
		/// </summary>
		private void buttonSetDefaults_Click(object sender, System.EventArgs e)
		{
			// Set the database to update mode.
			m_DB.SetReadOnly(false);

			// The database is made writable and EnableUpdate is switched off for the loop. Both
			// are restored in reverse order afterwards, even when some updates fail.
			m_DB.EnableUpdate(false);
			// Update table with default values
			int iTmp, iSymbolID = 1;
			string[] sValues;
			// iSymbolID starts at 1 and rises by one per definition, so the n-th default updates
			// the row with ID n.
			foreach (string sSymbolDefinition in this.sDefaultSymbols)
			{
				sValues = GetSymbolDataFromSymbolDefinition(sSymbolDefinition);
				
				// Update symbol
				iTmp = m_DB.Update(
					// Set where clause
					String.Format("ID = {0}", iSymbolID++), 
					// Set expression
					String.Format("FullName = {0}; Comment = {1}; Tags = {2}"
						,sValues[0],sValues[1],sValues[2]));
				
				// A failed update shows its error, and the loop goes on with the next ID.
				if (iTmp < 0)
				{
					MessageBox.Show(m_DB.GetErrorDesc(iTmp));
				}
			}
			m_DB.EnableUpdate(true);

			// Set the database to read-only mode.
			m_DB.SetReadOnly(true);
		}

		/// <summary>
		/// Gets the symbol data from symbol definition.
		/// </summary>
		/// <param name="sSymbolDefinition"></param>
		/// <returns>string array containing name, comment and tags.</returns>
		private string[] GetSymbolDataFromSymbolDefinition(string sSymbolDefinition)
		{
			ArrayList SymbolDefinitionProperties = new ArrayList();
			// Keeps fields 0, 3 and 5 of the m_sFormat layout and trims the newline from Tags. For
			// example, the fields Name1, BOOL, E1, Start, 0 and Tag1 followed by a newline yield
			// Name1, Start and Tag1. A definition with fewer than six fields throws
			// IndexOutOfRangeException.
			string[] sValues = sSymbolDefinition.Split('\t');
			
			SymbolDefinitionProperties.Add(sValues[0]);
			SymbolDefinitionProperties.Add(sValues[3]);
			SymbolDefinitionProperties.Add(sValues[5].TrimEnd('\n'));
			
			return (string[])SymbolDefinitionProperties.ToArray(typeof(string));
		}

		/// <summary>
		/// Set language control
		/// </summary>
		public void SetLanguage()
		{
			if (languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}
			// Unlike the two input controls, the dialog also applies the language to its own
			// controls on each call.
			languageManager.SetControlLanguage(this);
		}

		/// <summary>
		/// Show help page.
		/// </summary>
		private void IOSymbolEditionDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// One HelpManager is created on first use and shared with the Help button.
			if(helpManager == null)
			{
				helpManager = new HelpManager("SDevConf52_en.chm", "en");
			}
			helpManager.ShowTopic(this, sHELPTOPIC);
			// Marks F1 as handled, so the request is not passed on to a parent control.
			hlpevent.Handled= true;
		}

		/// <summary>
		/// Show help page.
		/// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			if(helpManager == null)
			{
				helpManager = new HelpManager("SDevConf52_en.chm", "en");
			}
			helpManager.ShowTopic(this, sHELPTOPIC);
		}		
	}
}
