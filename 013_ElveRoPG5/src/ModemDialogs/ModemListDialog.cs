/*
 * Lets the user maintain stored PCD modem entries, each a name with an init and a reset string.
 * The constructor reads the entries from the file path LanverexLib supplies and copies them into a
 * three-column list view. From then on the list view, not modemList, holds the data. New, Edit and
 * Delete change the list view and set isModified. When the form closes, the closing handler uses
 * DialogResult and isModified to decide whether to write the list view back to the file, and it
 * cancels the close if writing fails.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.ModemDialogs {
	/// <summary>
	/// The displays a list of PCD modem protocoles with three columns: ModemName, PCDInit and PCDReset.
	/// The user change change this list.
	/// </summary>
	public class ModemListDialog : System.Windows.Forms.Form, ILanguage {
		#region Variables

		private const string sHELPTOPIC = "TPC_ModemListDialog";

		/// <summary>
		/// Set by every add, edit or delete that changes the list view; the closing handler reads
		/// it to decide whether saving is needed.
		/// </summary>
		protected bool isModified;
		protected string modemFilePath;
		protected ArrayList modemList;
		private LanguageManager languageManager;
		private HelpManager helpManager;
		private Size windowSize;
		protected bool firstActivation = true;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.Button buttonEdit;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Button buttonHelp;

		#endregion

		#region Constructor and destructor

		/// <summary>
		/// Builds the display window and fill the list view with the modem list.
		/// </summary>
		public ModemListDialog() {
			InitializeComponent();
			SetLanguage();

			modemFilePath = LanverexLib.GetPcdModemFilePath();
			modemList = LanverexLib.ReadPcdModemFile(modemFilePath);
			// A null list leaves the list view empty; the dialog still opens and entries can be
			// added.
			if (modemList == null)
				return;

			for (int i = 0; i < modemList.Count; i++) {
				LanverexLib.PcdModemData modemData = (LanverexLib.PcdModemData) modemList[i];

				ListViewItem lvItem = new ListViewItem(modemData.ModemName);
				lvItem.SubItems.Add(modemData.PcdInit);
				lvItem.SubItems.Add(modemData.PcdReset);
				lvItem.Tag = modemData;
				listView1.Items.Add(lvItem);
			}
		}

		/// <summary>
		/// Makes the correction in the column width.
		/// </summary>
		private void ModemListDialog_Activated(object sender, System.EventArgs e) {
			if (listView1.Items.Count == 0)
				return;

			// Activated fires each time the form regains focus, so without this guard every return
			// to the dialog would reset the selection to the first item.
			if (!firstActivation)
				return;
			firstActivation = false;

			ListViewItem lvItem = listView1.Items[0];
			lvItem.Focused = true;
			lvItem.Selected = true;

			// A width of -2 sizes the column to its header, and for the last column fills the
			// remaining width of the control.
			listView1.Columns[2].Width = -2;
			buttonOK.Focus();
		}

		/// <summary>
		/// Resize the last column.
		/// </summary>
		private void ModemListDialog_Resize(object sender, EventArgs e) {
			listView1.Columns[2].Width = -2;
		}

		/// <summary>
		/// Writes the list of PCD modems in UTF8.
		/// </summary>
		protected bool WritePcdModemFile(string modemFilePath) {
			// A read-only file is reported and left untouched; returning false makes the closing
			// handler keep the dialog open.
			if(File.Exists(modemFilePath) && (File.GetAttributes(modemFilePath) & FileAttributes.ReadOnly) != 0) {
				languageManager.Show(this, "@Modem_IniProtected", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			StreamWriter writer = null;
			try {
				// Create or overwrite the file.
				writer = File.CreateText(modemFilePath);
				for (int i = 0; i < this.listView1.Items.Count; i++) {
					ListViewItem lvItem = this.listView1.Items[i];

					// Each entry becomes a section headed by its name, followed by its PCDInit and
					// PCDReset lines and a blank line; e.g. name A with strings X and Y gives [A],
					// PCDInit=X, PCDReset=Y.
					string sWrite = String.Format("[{0}]", lvItem.Text);
					writer.WriteLine(sWrite);

					sWrite = String.Format("PCDInit={0}", lvItem.SubItems[1].Text);
					writer.WriteLine(sWrite);

					sWrite = String.Format("PCDReset={0}", lvItem.SubItems[2].Text);
					writer.WriteLine(sWrite);

					writer.WriteLine("");
				}

				writer.Close();

			} 
			catch {
				// Any failure while creating or writing closes the writer if it was opened,
				// reports the failure and returns false, so the edits stay in the list view.
				if (writer != null)
					writer.Close();

				languageManager.Show(this, "@Modem_IniSaveFailed", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}

		/// <summary>
		/// New button click handler
		/// </summary>
		private void buttonNew_Click(object sender, System.EventArgs e) {
			EditModemDialog dlg = new EditModemDialog(true);
			dlg.ModemListView = listView1;
			dlg.HelpManager = helpManager;
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;

			addModem(dlg);
		}

		/// <summary>
		/// Edit button click handler
		/// </summary>
		private void buttonEdit_Click(object sender, System.EventArgs e) {
			ListViewItem lvItem = listView1.FocusedItem;
			if (lvItem == null)
				return;

			// Entries whose name begins with Factory Default cannot be edited; the same prefix
			// rule blocks deleting them.
			if (lvItem.Text.StartsWith("Factory Default")) {
				languageManager.Show(this, "@Modem_FactoryEdit", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				listView1.Focus();
				return;
			}

			EditModemDialog dlg = new EditModemDialog(false);
			dlg.ModemListView = listView1;
			dlg.ModemName = lvItem.Text;
			dlg.InitString = lvItem.SubItems[1].Text;
			dlg.ResetString = lvItem.SubItems[2].Text;
			dlg.HelpManager = helpManager;
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;

			// An OK with no field changed is treated like a cancel, so isModified stays as it was.
			if (dlg.ModemName == lvItem.Text &&
				dlg.InitString == lvItem.SubItems[1].Text &&
				dlg.ResetString == lvItem.SubItems[2].Text)			// if no modification, exit.
				return;

			// A renamed entry is removed and re-added, so addModem puts it back at its
			// alphabetical position and marks the list modified.
			if (lvItem.Text != dlg.ModemName) {		// If the modem name has changed, remove the actual item
													// and add the new.
				listView1.Items.Remove(lvItem);
				addModem(dlg);
				return;
			}

			//if same modem name, update the item
			lvItem.Text = dlg.ModemName;
			lvItem.SubItems[1].Text = dlg.InitString;
			lvItem.SubItems[2].Text = dlg.ResetString;
			listView1.Focus();

			isModified = true;
		}

		/// <summary>
		/// List view double click handler
		/// </summary>
		private void listView1_DoubleClick(object sender, System.EventArgs e) {
			buttonEdit_Click(sender, e);
		}

		/// <summary>
		/// List view key press handler
		/// </summary>
		private void listView1_KeyPress(object sender, KeyPressEventArgs e) {
			// Enter arrives as character 13, the value of Keys.Return, and opens the focused entry
			// like a double click.
			if (e.KeyChar == Convert.ToChar(Keys.Return))
				buttonEdit_Click(sender, e);
		}

		/// <summary>
		/// Delete button click handler
		/// </summary>
		private void buttonDelete_Click(object sender, System.EventArgs e) {
			ListViewItem lvItem = listView1.FocusedItem;
			if (lvItem == null)
				return;
			lvItem.EnsureVisible();
			// The index is saved before removal so the entry that moves into this position can be
			// selected afterwards.
			int index = lvItem.Index;

			if (lvItem.Text.StartsWith("Factory Default")) {
				languageManager.Show(this, "@Modem_FactoryDelete", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				listView1.Focus();
				return;
			}

			DialogResult result = languageManager.Show(this, "@Modem_AskDelete", lvItem.Text, "@Modem_Delete", 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

			if (result != DialogResult.Yes)
				return;

			listView1.Items.Remove(lvItem);

			if (listView1.Items.Count > 0) {
				// When the last entry was removed, the index is past the end and steps back one.
				// For example, deleting index 2 of three entries leaves two, so the new last
				// entry, index 1, is selected.
				if (index == listView1.Items.Count)
					index -= 1;

				selectModem(listView1.Items[index].Text);
			}

			isModified = true;
		}

		/// <summary>
		/// Add an new item in the list view. the item position is found alphabetically.
		/// </summary>
		/// <param name="dlg">Contains the new/modified item.</param>
		protected void addModem(EditModemDialog dlg) {
			// Finds the first entry whose name sorts after the new name, using culture-aware
			// comparison, and inserts before it, or appends when there is none. For example, Beta
			// between Alpha and Gamma gives i = 1. An equal name sorts after the existing one.
			int i;
			for (i = 0; i < listView1.Items.Count; i++)
				if (listView1.Items[i].Text.CompareTo(dlg.ModemName) > 0)
					break;

			ListViewItem lvItem = null;
			if (i < listView1.Items.Count) {
				lvItem = listView1.Items.Insert(i, dlg.ModemName);
			} 
			else {
				lvItem = listView1.Items.Add(dlg.ModemName);
			}

			lvItem.SubItems.Add(dlg.InitString);
			lvItem.SubItems.Add(dlg.ResetString);

			// selectModem selects the first entry with this name, which for a duplicate is the
			// earlier existing entry.
			selectModem(dlg.ModemName);

			listView1.Focus();
			isModified = true;
		}

		/// <summary>
		/// Select an item which name correspond to the param.
		/// </summary>
		protected void selectModem(string modemName) {
			// Unselect the now selected list entries.
			for (int i = 0; i < listView1.Items.Count; i++) {
				ListViewItem lvItem = listView1.Items[i];
				lvItem.Focused = false;
				lvItem.Selected = false;
			}

			// Search the correct list entry
			for (int i = 0; i < listView1.Items.Count; i++) {
				ListViewItem lvItem = listView1.Items[i];
				if (lvItem.Text == modemName) {
					lvItem.Focused = true;
					lvItem.Selected = true;
					lvItem.EnsureVisible();
					break;
				}
			}

			listView1.Focus();
		}

		/// <summary>
		/// Closing the window
		/// </summary>
		private void modemDialog_Closing(object sender, CancelEventArgs e) {
			// bSave becomes true only when the file was written, so the final DialogResult is OK
			// only after a save; an OK with no changes ends as Cancel.
			bool bSave = false;
			if (this.DialogResult == DialogResult.OK) {
				if (this.isModified) {
					if (!this.WritePcdModemFile(this.modemFilePath)) {
						e.Cancel = true;
						return;
					}
					bSave = true;
				}
			} 
			else {
				// Closing any other way with unsaved changes asks whether to save. Cancel keeps
				// the dialog open, and No discards the changes.
				if (this.isModified) {
					DialogResult res = languageManager.Show(this, "@Modem_SaveChange", this.Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (res == DialogResult.Cancel) {
						e.Cancel = true;
						return;
					}
					if (res == DialogResult.Yes) {
						if (!this.WritePcdModemFile(this.modemFilePath)) {
							e.Cancel = true;
							return;
						}
						bSave = true;
					}
				}
			}

			this.DialogResult = bSave ? DialogResult.OK : DialogResult.Cancel;
		}

		/// <summary>
		/// Show the help topic bound to the property grid page.
		/// </summary>
		private void buttonHelp_Click(object sender, System.EventArgs e) {
			// Without a HelpManager set through the property, help requests do nothing.
			if (helpManager == null)
				return;
			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		/// <summary>
		/// Show the help topic bound to the property grid page.
		/// </summary>
		private void ModemListDialog_HelpRequested(object sender, HelpEventArgs hlpevent) {
			if (helpManager == null)
				return;
			helpManager.ShowTopic(this, sHELPTOPIC);
			hlpevent.Handled = true;
		}

		#endregion

		#region Language management

		/// <summary>
		/// Creates the language manager on the first call, translates the form's controls, then
		/// replaces the designer's column titles; the columns must already exist.
		/// </summary>
		public void SetLanguage() {
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);

			listView1.Columns[0].Text = languageManager.GetMessage("@ModemList_ColumnTitle0");
			listView1.Columns[1].Text = languageManager.GetMessage("@ModemList_ColumnTitle1"); 
			listView1.Columns[2].Text = languageManager.GetMessage("@ModemList_ColumnTitle2"); 
		}

		#endregion

		#region Properties

		public Size WindowSize {
			get { return windowSize; }
			set { windowSize = value; }
		}
		public HelpManager HelpManager {
			set { helpManager = value; }
		}
		#endregion

		private void ModemListDialog_Load(object sender, System.EventArgs e) {
		}

		private void ModemListDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
		}

		#region Window generated

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// buttonOK and buttonCancel set DialogResult, and CancelButton maps Escape to
		/// buttonCancel, so every close passes through modemDialog_Closing.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModemListDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(392, 314);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.CausesValidation = false;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(476, 314);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			// 
			// listView1
			// 
			this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2,
																						this.columnHeader3});
			this.listView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
			this.listView1.FullRowSelect = true;
			this.listView1.GridLines = true;
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(12, 12);
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(538, 286);
			this.listView1.TabIndex = 1;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			this.listView1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listView1_KeyPress);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Modem Name";
			this.columnHeader1.Width = 200;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Init String";
			this.columnHeader2.Width = 234;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Reset String";
			this.columnHeader3.Width = 100;
			// 
			// buttonNew
			// 
			this.buttonNew.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonNew.Location = new System.Drawing.Point(132, 314);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(68, 23);
			this.buttonNew.TabIndex = 3;
			this.buttonNew.Text = "&New...";
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonDelete.Location = new System.Drawing.Point(284, 314);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(68, 23);
			this.buttonDelete.TabIndex = 5;
			this.buttonDelete.Text = "&Delete...";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonEdit
			// 
			this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonEdit.Location = new System.Drawing.Point(208, 314);
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Size = new System.Drawing.Size(68, 23);
			this.buttonEdit.TabIndex = 4;
			this.buttonEdit.Text = "&Edit...";
			this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(12, 314);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 2;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// ModemListDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(564, 351);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonNew);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(580, 340);
			this.Name = "ModemListDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Modem List";
			this.Resize += new System.EventHandler(this.ModemListDialog_Resize);
			this.Activated += new System.EventHandler(this.ModemListDialog_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.modemDialog_Closing);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ModemListDialog_FormClosing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ModemListDialog_HelpRequested);
			this.Load += new System.EventHandler(this.ModemListDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
