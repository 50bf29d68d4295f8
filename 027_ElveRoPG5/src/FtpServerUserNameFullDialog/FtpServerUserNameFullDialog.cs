/*
 * Edits one FTP server user in a modal form: a user name, a password, one ownership group chosen
 * from eight radio buttons, and a right-access bit mask built from eight check boxes. The caller
 * sets the public properties before the form is shown. On_Shown then aligns the right-hand column,
 * trims the texts to half of LengthMax, copies iGroupeID and iRightAccess into the controls, and
 * only after that hooks the change handlers. From then on, the handlers keep iGroupeID and
 * iRightAccess in step with the controls, so the properties report the edited values.
 */
namespace ElveRo.PG5.FtpServerUserNameFullDialog
{
	#region Using

	using System;

	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;

	using ElveRo.Utils.PG5.EE;
	using ElveRo.PG5.LanguageManagement;
	using ElveRo.PG5.HelpManagement;

	#endregion

	/// <summary>
	/// Summary description for FtpServerUserNameFullDialog.
	/// </summary>
	public class FtpServerUserNameFullDialog : System.Windows.Forms.Form, ILanguage
	{
		#region Private members
		/// <summary>
		/// Topic that both the help button and F1 pass to HelpManager.ShowTopic.
		/// </summary>
		private const string sHELPTOPIC						= "TPC_FtpServerUserNameDialog";

		private LanguageManager	languageManager				= null;
		/// <summary>
		/// Read in On_Shown after every other step, so it overrides any enabling done there.
		/// </summary>
		private bool bReadOnly								= false;
		/// <summary>
		/// The value 1 marks "no limit"; LengthMax maps it to 0 and turns a requested 1 into 2, so
		/// 1 is never stored from a real request.
		/// </summary>
		private int iLengthMax								= 1;
		/// <summary>
		/// Stays null unless the HelpManager setter is used; while null, both help handlers return
		/// without doing anything.
		/// </summary>
		private HelpManager	helpManager						= null;
		#endregion

		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupBoxGroup;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.GroupBox groupBoxRightAccess;
		private System.Windows.Forms.RadioButton radioButtonConfig;
		private System.Windows.Forms.RadioButton radioButtonPLCG;
		private System.Windows.Forms.RadioButton radioButtonUserGroup4;
		private System.Windows.Forms.RadioButton radioButtonUserGroup3;
		private System.Windows.Forms.RadioButton radioButtonUserGroup2;
		private System.Windows.Forms.RadioButton radioButtonUserGroup1;
		private System.Windows.Forms.RadioButton radioButtonWEB;
		private System.Windows.Forms.RadioButton radioButtonDownload;

		private System.Windows.Forms.CheckBox checkBoxUserGroup1;
		private System.Windows.Forms.CheckBox checkBoxWEB;
		private System.Windows.Forms.CheckBox checkBoxDownload;
		private System.Windows.Forms.CheckBox checkBoxConfig;
		private System.Windows.Forms.CheckBox checkBoxPLCG;
		private System.Windows.Forms.RadioButton radioButtonRW;
		private System.Windows.Forms.RadioButton radioButtonRO;
		private System.Windows.Forms.CheckBox checkBoxUserGroup4;
		private System.Windows.Forms.CheckBox checkBoxUserGroup3;
		private System.Windows.Forms.CheckBox checkBoxUserGroup2;
		private System.Windows.Forms.GroupBox groupBoxAccessType;

		/// <summary>
		/// Like every setter below, this one writes only while the inherited IsAccessible is false;
		/// otherwise the assignment is ignored.
		/// </summary>
		public string UserName		{ get { return textBoxUserName.Text; } 
			set { if(!IsAccessible) textBoxUserName.Text = value; } }
		public string Password		{ get { return textBoxPassword.Text; }
			set { if(!IsAccessible) textBoxPassword.Text = value; } }

		/// <summary>
		/// Holds the single ownership group. It starts at LanverexOperator, the case On_Shown maps
		/// to radioButtonUserGroup1, which the designer also checks.
		/// </summary>
		private int iGroupeID = (int)Variables.UserGroup.LanverexOperator;
		/// <summary>
		/// Bit mask of granted accesses. Each check box adds or removes its integer Tag, and the
		/// mask starts with the LanverexOperator value.
		/// </summary>
		private int iRightAccess = (int)Variables.UserGroup.LanverexOperator;
		public int GroupeID { get { return iGroupeID; } 
			set { if(!IsAccessible) iGroupeID = value; } }
		public int RightAccess { get { return iRightAccess; } 
			set { if(!IsAccessible) iRightAccess = value; } }
		/// <summary>
		/// Has no backing field, so it reflects radioButtonRO both before and after the form is
		/// shown.
		/// </summary>
		public bool AccessTypeReadOnly { get { return radioButtonRO.Checked; }
			set { if(!IsAccessible) radioButtonRO.Checked = value; } }

		public bool ReadOnly		{ get { return bReadOnly; }
			set { if(!IsAccessible) bReadOnly = value; } }

		/// <summary>
		/// Setter trace: 40 is stored as 40; 0 or -5 is stored as the sentinel 1, so the getter
		/// reads 0; 1 is stored as 2, giving each text box one character.
		/// </summary>
		public int LengthMax		{ get { if(iLengthMax==1) return 0; else return iLengthMax; } 
			set { if(!IsAccessible)
				  {
					  if(value>1) iLengthMax = value;
					  else if(value<=0) iLengthMax = 1;
					  else iLengthMax = 2;
				  }
			  } }
		
		public HelpManager HelpManager
		{ set { helpManager = value; } }

		public delegate void EventHandlerData(object sender, EventArgsData e);


		/// <summary>
		/// InitializeComponent must run first because SetLanguage walks the controls it creates.
		/// The real setup waits for Shown, so properties set after construction are already in
		/// place.
		/// </summary>
		public FtpServerUserNameFullDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//EventsManagement
			this.Shown += On_Shown;

			//Languages
			SetLanguage();
		}

		private void On_Shown(object sender, EventArgs e)
		{
			// Unhooked at once so the layout and state copying run only once, even if the form is
			// shown again.
			this.Shown -= On_Shown;

			// Align the right column of ownership controls
			int iLeftWidth = Math.Max(radioButtonPLCG.Bounds.Width, radioButtonConfig.Bounds.Width);
			int iWidth = Math.Max(radioButtonDownload.Bounds.Width, radioButtonWEB.Bounds.Width);
			iLeftWidth = Math.Max(iLeftWidth, iWidth);
			int iRightWidth = Math.Max(radioButtonUserGroup1.Bounds.Width, radioButtonUserGroup2.Bounds.Width);
			iWidth = Math.Max(radioButtonUserGroup3.Bounds.Width, radioButtonUserGroup4.Bounds.Width);
			iRightWidth = Math.Max(iRightWidth, iWidth);
			int iGroupWidth = radioButtonWEB.Parent.Bounds.Width;
			// Centres the right column using half widths. With left width 126, group width 326 and
			// right width 98, the result is 3+63+163-49 = 180.
			int iLeft = 3 + (iLeftWidth >> 1) + (iGroupWidth >> 1) - (iRightWidth >> 1);

			foreach(RadioButton radioButton in new RadioButton[] { radioButtonUserGroup1, radioButtonUserGroup2, radioButtonUserGroup3, radioButtonUserGroup4 })
				radioButton.SetBounds(iLeft, radioButton.Bounds.Y, radioButton.Bounds.Width, radioButton.Bounds.Height);
			// The check boxes sit one pixel left of the radios so the two columns line up
			// visually; in the example they go to 179.
			iLeft--;
			foreach(System.Windows.Forms.CheckBox checkBox in new System.Windows.Forms.CheckBox[] { checkBoxUserGroup1, checkBoxUserGroup2, checkBoxUserGroup3, checkBoxUserGroup4 })
				checkBox.SetBounds(iLeft, checkBox.Bounds.Y, checkBox.Bounds.Width, checkBox.Bounds.Height);
			// radioButtonRO sits inside groupBoxAccessType, which is itself offset inside
			// groupBoxRightAccess, so it moves five more pixels left (174 in the example).
			iLeft -= 5;
			radioButtonRO.SetBounds(iLeft, radioButtonRO.Bounds.Y, radioButtonRO.Bounds.Width, radioButtonRO.Bounds.Height);

			// Each box gets half of LengthMax; with LengthMax 40, a preset 25-character name is
			// cut to 20. The LengthMax>0 test skips trimming for the "no limit" sentinel.
			if(LengthMax>0 && textBoxUserName.Text.Length>LengthMax/2) textBoxUserName.Text = textBoxUserName.Text.Substring(0, LengthMax/2);
			if(LengthMax>0 && textBoxPassword.Text.Length>LengthMax/2) textBoxPassword.Text = textBoxPassword.Text.Substring(0, LengthMax/2);
			// Uses the raw field, so the sentinel gives 1/2 = 0, which TextBox treats as no
			// explicit limit.
			textBoxUserName.MaxLength = iLengthMax/2; textBoxPassword.MaxLength = iLengthMax/2;

			// With no user name, the password and both group boxes stay disabled, and the group
			// and access state is not copied into the controls.
			if(textBoxUserName.Text.Length == 0)
			{
				textBoxPassword.Enabled = false; 
				groupBoxGroup.Enabled = false; groupBoxRightAccess.Enabled = false;
			}
			else
			{
				textBoxPassword.Enabled = true; 
				groupBoxGroup.Enabled = true; groupBoxRightAccess.Enabled = true;

				// For each group, the radio matching iGroupeID is checked, and its access box is
				// checked and disabled so the owning group cannot drop its own access.
				radioButtonPLCG.Checked = iGroupeID == (int)Variables.UserGroup.LanverexSupport;
				checkBoxPLCG.Checked = iGroupeID == (int)Variables.UserGroup.LanverexSupport;
				checkBoxPLCG.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexSupport;

				radioButtonConfig.Checked = iGroupeID == (int)Variables.UserGroup.LanverexAdministrator;
				checkBoxConfig.Checked = iGroupeID == (int)Variables.UserGroup.LanverexAdministrator;
				checkBoxConfig.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexAdministrator;

				radioButtonDownload.Checked = iGroupeID == (int)Variables.UserGroup.LanverexMaintenance;
				checkBoxDownload.Checked = iGroupeID == (int)Variables.UserGroup.LanverexMaintenance;
				checkBoxDownload.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexMaintenance;

				radioButtonWEB.Checked = iGroupeID == (int)Variables.UserGroup.LanverexCustomize;
				checkBoxWEB.Checked = iGroupeID == (int)Variables.UserGroup.LanverexCustomize;
				checkBoxWEB.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexCustomize;

				radioButtonUserGroup1.Checked = iGroupeID == (int)Variables.UserGroup.LanverexOperator;
				checkBoxUserGroup1.Checked = iGroupeID == (int)Variables.UserGroup.LanverexOperator;
				checkBoxUserGroup1.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexOperator;

				radioButtonUserGroup2.Checked = iGroupeID == (int)Variables.UserGroup.LanverexUser2;
				checkBoxUserGroup2.Checked = iGroupeID == (int)Variables.UserGroup.LanverexUser2;
				checkBoxUserGroup2.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexUser2;

				radioButtonUserGroup3.Checked = iGroupeID == (int)Variables.UserGroup.LanverexUser3;
				checkBoxUserGroup3.Checked = iGroupeID == (int)Variables.UserGroup.LanverexUser3;
				checkBoxUserGroup3.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexUser3;

				radioButtonUserGroup4.Checked = iGroupeID == (int)Variables.UserGroup.LanverexUser4;
				checkBoxUserGroup4.Checked = iGroupeID == (int)Variables.UserGroup.LanverexUser4;
				checkBoxUserGroup4.Enabled = iGroupeID != (int)Variables.UserGroup.LanverexUser4;

				//Get the RightAccess
				checkBoxPLCG.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexSupport) != 0;
				checkBoxConfig.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexAdministrator) != 0;
				checkBoxDownload.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexMaintenance) != 0;
				checkBoxWEB.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexCustomize) != 0;
				checkBoxUserGroup1.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexOperator) != 0;
				checkBoxUserGroup2.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexUser2) != 0;
				checkBoxUserGroup3.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexUser3) != 0;
				checkBoxUserGroup4.Checked = (iRightAccess & (int)Variables.UserGroup.LanverexUser4) != 0;
			}

			//Events
			textBoxUserName.TextChanged += On_UserNameChanged;
			textBoxPassword.TextChanged += On_PasswordChanged;
			// The handlers are hooked only after the controls have been filled, so the assignments
			// above do not re-enter them and change iGroupeID or add the Tags into iRightAccess a
			// second time.
			radioButtonPLCG.CheckedChanged += On_groupBoxGroupRadioCheckedChanged; radioButtonConfig.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			radioButtonDownload.CheckedChanged += On_groupBoxGroupRadioCheckedChanged; radioButtonWEB.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup1.CheckedChanged += On_groupBoxGroupRadioCheckedChanged; radioButtonUserGroup2.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup3.CheckedChanged += On_groupBoxGroupRadioCheckedChanged; radioButtonUserGroup4.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			checkBoxPLCG.CheckedChanged += On_groupBoxRightAccessCheckedChanged; checkBoxConfig.CheckedChanged += On_groupBoxRightAccessCheckedChanged;
			checkBoxDownload.CheckedChanged += On_groupBoxRightAccessCheckedChanged; checkBoxWEB.CheckedChanged += On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup1.CheckedChanged += On_groupBoxRightAccessCheckedChanged; checkBoxUserGroup2.CheckedChanged += On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup3.CheckedChanged += On_groupBoxRightAccessCheckedChanged; checkBoxUserGroup4.CheckedChanged += On_groupBoxRightAccessCheckedChanged;

			//Help
			buttonHelp.Click += new EventHandler(buttonHelp_Click);
			// Gives F1 the same help topic as the Help button.
			HelpRequested += new HelpEventHandler(FtpServerUserNameFullDialog_HelpRequested);

			// Disables every input, including the user name, after all the enabling above.
			if(bReadOnly)
			{
				textBoxUserName.Enabled = false; textBoxPassword.Enabled = false; groupBoxGroup.Enabled = false; groupBoxRightAccess.Enabled = false;
			}
		}

		private void On_UserNameChanged(object sender, EventArgs e)
		{
			// The caret is read before filtering so it can be put back in the matching spot in the
			// filtered text.
			int iIndex = textBoxUserName.SelectionStart;
			string sText = textBoxUserName.Text;
			string sFiltered = RemoveForbiddenChars(sText);

			if(sFiltered.Length != sText.Length)
			{
				// The new caret position is the number of kept characters before the old one. For
				// "ab c" with the caret at 4, the prefix filters to "abc", so the caret lands at
				// 3.
				int iNewIndex = RemoveForbiddenChars(sText.Substring(0, Math.Min(iIndex, sText.Length))).Length;
				// Setting Text fires this handler again; that second pass finds nothing to remove
				// and only re-checks the enabling.
				textBoxUserName.Text = sFiltered;
				textBoxUserName.SelectionStart = iNewIndex;
			}

			bool bHasText = textBoxUserName.Text.Length != 0;
			// Enabling is toggled only when emptiness actually changes, so typing inside a
			// non-empty name leaves the controls alone.
			if(bHasText != textBoxPassword.Enabled)
			{
				textBoxPassword.Enabled = bHasText; 
				groupBoxGroup.Enabled = bHasText; groupBoxRightAccess.Enabled = bHasText;
			}
		}

		/// <summary>
		/// Same filtering and caret handling as the user name, but it does not affect whether any
		/// other control is enabled.
		/// </summary>
		private void On_PasswordChanged(object sender, EventArgs e)
		{
			int iIndex = textBoxPassword.SelectionStart;
			string sText = textBoxPassword.Text;
			string sFiltered = RemoveForbiddenChars(sText);

			if(sFiltered.Length != sText.Length)
			{
				int iNewIndex = RemoveForbiddenChars(sText.Substring(0, Math.Min(iIndex, sText.Length))).Length;
				textBoxPassword.Text = sFiltered;
				textBoxPassword.SelectionStart = iNewIndex;
			}
		}

		/// <summary>
		/// Keeps only characters from '!' to '~', minus the comma. Spaces, control characters and
		/// anything outside that ASCII range are dropped, and null input is not guarded against.
		/// </summary>
		private static string RemoveForbiddenChars(string sText)
		{
			string sResult = "";
			foreach(char cChar in sText)
				if(!(cChar < '!' || cChar > '~' || cChar == ',')) sResult += cChar;
			return sResult;
		}


		private void On_groupBoxGroupRadioCheckedChanged(object sender, EventArgs e)
		{
			// A radio that loses its check also raises CheckedChanged, so this runs for both the
			// old and the new group.
			bool bChecked = ((RadioButton)sender).Checked;
			// The Tag must be a boxed int, as the designer sets it; any other Tag makes this cast
			// throw.
			iGroupeID = (int)((RadioButton)sender).Tag;

			// A gaining group locks its access box checked. A losing group unchecks its box and
			// re-enables it; that change runs On_groupBoxRightAccessCheckedChanged, which removes
			// the bit. A Tag with no matching case changes only iGroupeID.
			switch(iGroupeID)
			{
				case (int)Variables.UserGroup.LanverexSupport		: checkBoxPLCG.Checked		= bChecked; checkBoxPLCG.Enabled		= !bChecked; break;
				case (int)Variables.UserGroup.LanverexAdministrator	: checkBoxConfig.Checked	= bChecked; checkBoxConfig.Enabled		= !bChecked; break;
				case (int)Variables.UserGroup.LanverexMaintenance	: checkBoxDownload.Checked	= bChecked; checkBoxDownload.Enabled	= !bChecked; break;
				case (int)Variables.UserGroup.LanverexCustomize		: checkBoxWEB.Checked		= bChecked; checkBoxWEB.Enabled			= !bChecked; break;
				case (int)Variables.UserGroup.LanverexOperator		: checkBoxUserGroup1.Checked= bChecked; checkBoxUserGroup1.Enabled	= !bChecked; break;
				case (int)Variables.UserGroup.LanverexUser2			: checkBoxUserGroup2.Checked= bChecked; checkBoxUserGroup2.Enabled	= !bChecked; break;
				case (int)Variables.UserGroup.LanverexUser3			: checkBoxUserGroup3.Checked= bChecked; checkBoxUserGroup3.Enabled	= !bChecked; break;
				case (int)Variables.UserGroup.LanverexUser4			: checkBoxUserGroup4.Checked= bChecked; checkBoxUserGroup4.Enabled	= !bChecked; break;
			}
		}

		private void On_groupBoxRightAccessCheckedChanged(object sender, EventArgs e)
		{
			// This relies on each event being a real toggle, so the Tag bit is absent before
			// adding and present before removing. For example, mask 16 plus Config (Tag 2) gives
			// 18, and unchecking it returns 16.
			if(((System.Windows.Forms.CheckBox)sender).Checked) iRightAccess += (int)((System.Windows.Forms.CheckBox)sender).Tag;
			else iRightAccess -= (int)((System.Windows.Forms.CheckBox)sender).Tag;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			if(helpManager == null) return;

			helpManager.ShowTopic(this, sHELPTOPIC);
		}
		private void FtpServerUserNameFullDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if(helpManager == null) return;

			helpManager.ShowTopic(this, sHELPTOPIC);
			// Marks the event handled so the help request does not pass on to the parent control;
			// when no HelpManager is set, it is left unhandled.
			hlpevent.Handled = true;
		}

		#region ILanguage
		/// <summary>
		/// method of ILanguage
		/// </summary>
		public void SetLanguage()
		{
			// The LanguageManager is created lazily once; later calls reuse it and only reapply
			// the control texts.
			if(languageManager == null) languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}
		#endregion

		/// <summary>
		/// InitializeComponent wires this to Load, but it is empty; all setup happens in On_Shown.
		/// </summary>
		private void FtpServerUserNameFullDialog_Load(object sender, EventArgs e)
		{

		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}

			// These are detached even when On_Shown never ran; removing a handler that was never
			// added does nothing. The new delegates match the attached ones because delegates
			// compare by target and method.
			textBoxUserName.TextChanged -= On_UserNameChanged;
			textBoxPassword.TextChanged -= On_PasswordChanged;
			radioButtonPLCG.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged; radioButtonConfig.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged;
			radioButtonDownload.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged; radioButtonWEB.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup1.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged; radioButtonUserGroup2.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup3.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged; radioButtonUserGroup4.CheckedChanged -= On_groupBoxGroupRadioCheckedChanged;
			checkBoxPLCG.CheckedChanged -= On_groupBoxRightAccessCheckedChanged; checkBoxConfig.CheckedChanged -= On_groupBoxRightAccessCheckedChanged;
			checkBoxDownload.CheckedChanged -= On_groupBoxRightAccessCheckedChanged; checkBoxWEB.CheckedChanged -= On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup1.CheckedChanged -= On_groupBoxRightAccessCheckedChanged; checkBoxUserGroup2.CheckedChanged -= On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup3.CheckedChanged -= On_groupBoxRightAccessCheckedChanged; checkBoxUserGroup4.CheckedChanged -= On_groupBoxRightAccessCheckedChanged;

			//Help
			buttonHelp.Click -= new EventHandler(buttonHelp_Click);
			HelpRequested -= new HelpEventHandler(FtpServerUserNameFullDialog_HelpRequested);

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBoxGroup = new System.Windows.Forms.GroupBox();
			this.radioButtonUserGroup4 = new System.Windows.Forms.RadioButton();
			this.radioButtonUserGroup3 = new System.Windows.Forms.RadioButton();
			this.radioButtonUserGroup2 = new System.Windows.Forms.RadioButton();
			this.radioButtonUserGroup1 = new System.Windows.Forms.RadioButton();
			this.radioButtonWEB = new System.Windows.Forms.RadioButton();
			this.radioButtonDownload = new System.Windows.Forms.RadioButton();
			this.radioButtonConfig = new System.Windows.Forms.RadioButton();
			this.radioButtonPLCG = new System.Windows.Forms.RadioButton();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.labelUserName = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.groupBoxRightAccess = new System.Windows.Forms.GroupBox();
			this.groupBoxAccessType = new System.Windows.Forms.GroupBox();
			this.radioButtonRW = new System.Windows.Forms.RadioButton();
			this.radioButtonRO = new System.Windows.Forms.RadioButton();
			this.checkBoxUserGroup4 = new System.Windows.Forms.CheckBox();
			this.checkBoxUserGroup3 = new System.Windows.Forms.CheckBox();
			this.checkBoxUserGroup2 = new System.Windows.Forms.CheckBox();
			this.checkBoxUserGroup1 = new System.Windows.Forms.CheckBox();
			this.checkBoxWEB = new System.Windows.Forms.CheckBox();
			this.checkBoxDownload = new System.Windows.Forms.CheckBox();
			this.checkBoxConfig = new System.Windows.Forms.CheckBox();
			this.checkBoxPLCG = new System.Windows.Forms.CheckBox();
			this.groupBoxGroup.SuspendLayout();
			this.groupBoxRightAccess.SuspendLayout();
			this.groupBoxAccessType.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(12, 384);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 25;
			this.buttonHelp.Text = "Help";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(263, 384);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 27;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(182, 384);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 26;
			this.buttonOK.Text = "OK";
			// 
			// groupBoxGroup
			// 
			this.groupBoxGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxGroup.Controls.Add(this.radioButtonUserGroup4);
			this.groupBoxGroup.Controls.Add(this.radioButtonUserGroup3);
			this.groupBoxGroup.Controls.Add(this.radioButtonUserGroup2);
			this.groupBoxGroup.Controls.Add(this.radioButtonUserGroup1);
			this.groupBoxGroup.Controls.Add(this.radioButtonWEB);
			this.groupBoxGroup.Controls.Add(this.radioButtonDownload);
			this.groupBoxGroup.Controls.Add(this.radioButtonConfig);
			this.groupBoxGroup.Controls.Add(this.radioButtonPLCG);
			this.groupBoxGroup.Enabled = false;
			this.groupBoxGroup.Location = new System.Drawing.Point(12, 102);
			this.groupBoxGroup.Name = "groupBoxGroup";
			this.groupBoxGroup.Size = new System.Drawing.Size(326, 111);
			this.groupBoxGroup.TabIndex = 4;
			this.groupBoxGroup.TabStop = false;
			this.groupBoxGroup.Text = "File Creation Ownership";
			// 
			// radioButtonUserGroup4
			// 
			this.radioButtonUserGroup4.AutoSize = true;
			this.radioButtonUserGroup4.Location = new System.Drawing.Point(181, 88);
			this.radioButtonUserGroup4.Name = "radioButtonUserGroup4";
			this.radioButtonUserGroup4.Size = new System.Drawing.Size(98, 17);
			this.radioButtonUserGroup4.TabIndex = 12;
			this.radioButtonUserGroup4.Tag = ((object)(128));
			this.radioButtonUserGroup4.Text = "Ownership ID 4";
			this.radioButtonUserGroup4.UseVisualStyleBackColor = true;
			// 
			// radioButtonUserGroup3
			// 
			this.radioButtonUserGroup3.AutoSize = true;
			this.radioButtonUserGroup3.Location = new System.Drawing.Point(181, 65);
			this.radioButtonUserGroup3.Name = "radioButtonUserGroup3";
			this.radioButtonUserGroup3.Size = new System.Drawing.Size(98, 17);
			this.radioButtonUserGroup3.TabIndex = 11;
			this.radioButtonUserGroup3.Tag = ((object)(64));
			this.radioButtonUserGroup3.Text = "Ownership ID 3";
			this.radioButtonUserGroup3.UseVisualStyleBackColor = true;
			// 
			// radioButtonUserGroup2
			// 
			this.radioButtonUserGroup2.AutoSize = true;
			this.radioButtonUserGroup2.Location = new System.Drawing.Point(181, 42);
			this.radioButtonUserGroup2.Name = "radioButtonUserGroup2";
			this.radioButtonUserGroup2.Size = new System.Drawing.Size(98, 17);
			this.radioButtonUserGroup2.TabIndex = 10;
			this.radioButtonUserGroup2.Tag = ((object)(32));
			this.radioButtonUserGroup2.Text = "Ownership ID 2";
			this.radioButtonUserGroup2.UseVisualStyleBackColor = true;
			// 
			// radioButtonUserGroup1
			// 
			this.radioButtonUserGroup1.AutoSize = true;
			this.radioButtonUserGroup1.Checked = true;
			this.radioButtonUserGroup1.Location = new System.Drawing.Point(181, 19);
			this.radioButtonUserGroup1.Name = "radioButtonUserGroup1";
			this.radioButtonUserGroup1.Size = new System.Drawing.Size(98, 17);
			this.radioButtonUserGroup1.TabIndex = 9;
			this.radioButtonUserGroup1.TabStop = true;
			this.radioButtonUserGroup1.Tag = ((object)(16));
			this.radioButtonUserGroup1.Text = "Ownership ID 1";
			this.radioButtonUserGroup1.UseVisualStyleBackColor = true;
			// 
			// radioButtonWEB
			// 
			this.radioButtonWEB.AutoSize = true;
			this.radioButtonWEB.Location = new System.Drawing.Point(6, 88);
			this.radioButtonWEB.Name = "radioButtonWEB";
			this.radioButtonWEB.Size = new System.Drawing.Size(103, 17);
			this.radioButtonWEB.TabIndex = 8;
			this.radioButtonWEB.Tag = ((object)(8));
			this.radioButtonWEB.Text = "WEB Ownership";
			this.radioButtonWEB.UseVisualStyleBackColor = true;
			// 
			// radioButtonDownload
			// 
			this.radioButtonDownload.AutoSize = true;
			this.radioButtonDownload.Location = new System.Drawing.Point(6, 65);
			this.radioButtonDownload.Name = "radioButtonDownload";
			this.radioButtonDownload.Size = new System.Drawing.Size(126, 17);
			this.radioButtonDownload.TabIndex = 7;
			this.radioButtonDownload.Tag = ((object)(4));
			this.radioButtonDownload.Text = "Download Ownership";
			this.radioButtonDownload.UseVisualStyleBackColor = true;
			// 
			// radioButtonConfig
			// 
			this.radioButtonConfig.AutoSize = true;
			this.radioButtonConfig.Location = new System.Drawing.Point(6, 42);
			this.radioButtonConfig.Name = "radioButtonConfig";
			this.radioButtonConfig.Size = new System.Drawing.Size(108, 17);
			this.radioButtonConfig.TabIndex = 6;
			this.radioButtonConfig.Tag = ((object)(2));
			this.radioButtonConfig.Text = "Config Ownership";
			this.radioButtonConfig.UseVisualStyleBackColor = true;
			// 
			// radioButtonPLCG
			// 
			this.radioButtonPLCG.AutoSize = true;
			this.radioButtonPLCG.Location = new System.Drawing.Point(6, 19);
			this.radioButtonPLCG.Name = "radioButtonPLCG";
			this.radioButtonPLCG.Size = new System.Drawing.Size(98, 17);
			this.radioButtonPLCG.TabIndex = 5;
			this.radioButtonPLCG.Tag = ((object)(1));
			this.radioButtonPLCG.Text = "PLC Ownership";
			this.radioButtonPLCG.UseVisualStyleBackColor = true;
			// 
			// textBoxUserName
			// 
			this.textBoxUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxUserName.Location = new System.Drawing.Point(12, 31);
			this.textBoxUserName.Name = "textBoxUserName";
			this.textBoxUserName.Size = new System.Drawing.Size(326, 20);
			this.textBoxUserName.TabIndex = 1;
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxPassword.Enabled = false;
			this.textBoxPassword.Location = new System.Drawing.Point(12, 76);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.Size = new System.Drawing.Size(326, 20);
			this.textBoxPassword.TabIndex = 3;
			// 
			// labelUserName
			// 
			this.labelUserName.AutoSize = true;
			this.labelUserName.Location = new System.Drawing.Point(12, 15);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new System.Drawing.Size(66, 13);
			this.labelUserName.TabIndex = 0;
			this.labelUserName.Text = "User Name :";
			// 
			// labelPassword
			// 
			this.labelPassword.AutoSize = true;
			this.labelPassword.Location = new System.Drawing.Point(12, 60);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(59, 13);
			this.labelPassword.TabIndex = 2;
			this.labelPassword.Text = "Password :";
			// 
			// groupBoxRightAccess
			// 
			this.groupBoxRightAccess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxRightAccess.Controls.Add(this.groupBoxAccessType);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxUserGroup4);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxUserGroup3);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxUserGroup2);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxUserGroup1);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxWEB);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxDownload);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxConfig);
			this.groupBoxRightAccess.Controls.Add(this.checkBoxPLCG);
			this.groupBoxRightAccess.Enabled = false;
			this.groupBoxRightAccess.Location = new System.Drawing.Point(12, 219);
			this.groupBoxRightAccess.Name = "groupBoxRightAccess";
			this.groupBoxRightAccess.Size = new System.Drawing.Size(326, 159);
			this.groupBoxRightAccess.TabIndex = 13;
			this.groupBoxRightAccess.TabStop = false;
			this.groupBoxRightAccess.Text = "Files Right Access";
			// 
			// groupBoxAccessType
			// 
			this.groupBoxAccessType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxAccessType.Controls.Add(this.radioButtonRW);
			this.groupBoxAccessType.Controls.Add(this.radioButtonRO);
			this.groupBoxAccessType.Location = new System.Drawing.Point(6, 111);
			this.groupBoxAccessType.Name = "groupBoxAccessType";
			this.groupBoxAccessType.Size = new System.Drawing.Size(314, 42);
			this.groupBoxAccessType.TabIndex = 22;
			this.groupBoxAccessType.TabStop = false;
			this.groupBoxAccessType.Text = "Right Access Type";
			// 
			// radioButtonRW
			// 
			this.radioButtonRW.AutoSize = true;
			this.radioButtonRW.Checked = true;
			this.radioButtonRW.Location = new System.Drawing.Point(6, 19);
			this.radioButtonRW.Name = "radioButtonRW";
			this.radioButtonRW.Size = new System.Drawing.Size(87, 17);
			this.radioButtonRW.TabIndex = 23;
			this.radioButtonRW.TabStop = true;
			this.radioButtonRW.Tag = ((object)(false));
			this.radioButtonRW.Text = "Read / Write";
			this.radioButtonRW.UseVisualStyleBackColor = true;
			// 
			// radioButtonRO
			// 
			this.radioButtonRO.AutoSize = true;
			this.radioButtonRO.Location = new System.Drawing.Point(175, 19);
			this.radioButtonRO.Name = "radioButtonRO";
			this.radioButtonRO.Size = new System.Drawing.Size(75, 17);
			this.radioButtonRO.TabIndex = 24;
			this.radioButtonRO.Tag = ((object)(true));
			this.radioButtonRO.Text = "Read Only";
			this.radioButtonRO.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup4
			// 
			this.checkBoxUserGroup4.AutoSize = true;
			this.checkBoxUserGroup4.Location = new System.Drawing.Point(181, 88);
			this.checkBoxUserGroup4.Name = "checkBoxUserGroup4";
			this.checkBoxUserGroup4.Size = new System.Drawing.Size(137, 17);
			this.checkBoxUserGroup4.TabIndex = 21;
			this.checkBoxUserGroup4.Tag = ((object)(128));
			this.checkBoxUserGroup4.Text = "Ownership ID 1 Access";
			this.checkBoxUserGroup4.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup3
			// 
			this.checkBoxUserGroup3.AutoSize = true;
			this.checkBoxUserGroup3.Location = new System.Drawing.Point(181, 65);
			this.checkBoxUserGroup3.Name = "checkBoxUserGroup3";
			this.checkBoxUserGroup3.Size = new System.Drawing.Size(137, 17);
			this.checkBoxUserGroup3.TabIndex = 20;
			this.checkBoxUserGroup3.Tag = ((object)(64));
			this.checkBoxUserGroup3.Text = "Ownership ID 1 Access";
			this.checkBoxUserGroup3.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup2
			// 
			this.checkBoxUserGroup2.AutoSize = true;
			this.checkBoxUserGroup2.Location = new System.Drawing.Point(181, 42);
			this.checkBoxUserGroup2.Name = "checkBoxUserGroup2";
			this.checkBoxUserGroup2.Size = new System.Drawing.Size(137, 17);
			this.checkBoxUserGroup2.TabIndex = 19;
			this.checkBoxUserGroup2.Tag = ((object)(32));
			this.checkBoxUserGroup2.Text = "Ownership ID 1 Access";
			this.checkBoxUserGroup2.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup1
			// 
			this.checkBoxUserGroup1.AutoSize = true;
			this.checkBoxUserGroup1.Checked = true;
			this.checkBoxUserGroup1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxUserGroup1.Enabled = false;
			this.checkBoxUserGroup1.Location = new System.Drawing.Point(181, 19);
			this.checkBoxUserGroup1.Name = "checkBoxUserGroup1";
			this.checkBoxUserGroup1.Size = new System.Drawing.Size(137, 17);
			this.checkBoxUserGroup1.TabIndex = 18;
			this.checkBoxUserGroup1.Tag = ((object)(16));
			this.checkBoxUserGroup1.Text = "Ownership ID 1 Access";
			this.checkBoxUserGroup1.UseVisualStyleBackColor = true;
			// 
			// checkBoxWEB
			// 
			this.checkBoxWEB.AutoSize = true;
			this.checkBoxWEB.Location = new System.Drawing.Point(6, 88);
			this.checkBoxWEB.Name = "checkBoxWEB";
			this.checkBoxWEB.Size = new System.Drawing.Size(142, 17);
			this.checkBoxWEB.TabIndex = 17;
			this.checkBoxWEB.Tag = ((object)(8));
			this.checkBoxWEB.Text = "WEB Ownership Access";
			this.checkBoxWEB.UseVisualStyleBackColor = true;
			// 
			// checkBoxDownload
			// 
			this.checkBoxDownload.AutoSize = true;
			this.checkBoxDownload.Location = new System.Drawing.Point(6, 65);
			this.checkBoxDownload.Name = "checkBoxDownload";
			this.checkBoxDownload.Size = new System.Drawing.Size(165, 17);
			this.checkBoxDownload.TabIndex = 16;
			this.checkBoxDownload.Tag = ((object)(4));
			this.checkBoxDownload.Text = "Download Ownership Access";
			this.checkBoxDownload.UseVisualStyleBackColor = true;
			// 
			// checkBoxConfig
			// 
			this.checkBoxConfig.AutoSize = true;
			this.checkBoxConfig.Location = new System.Drawing.Point(6, 42);
			this.checkBoxConfig.Name = "checkBoxConfig";
			this.checkBoxConfig.Size = new System.Drawing.Size(147, 17);
			this.checkBoxConfig.TabIndex = 15;
			this.checkBoxConfig.Tag = ((object)(2));
			this.checkBoxConfig.Text = "Config Ownership Access";
			this.checkBoxConfig.UseVisualStyleBackColor = true;
			// 
			// checkBoxPLCG
			// 
			this.checkBoxPLCG.AutoSize = true;
			this.checkBoxPLCG.Location = new System.Drawing.Point(6, 19);
			this.checkBoxPLCG.Name = "checkBoxPLCG";
			this.checkBoxPLCG.Size = new System.Drawing.Size(137, 17);
			this.checkBoxPLCG.TabIndex = 14;
			this.checkBoxPLCG.Tag = ((object)(1));
			this.checkBoxPLCG.Text = "PLC Ownership Access";
			this.checkBoxPLCG.UseVisualStyleBackColor = true;
			// 
			// FtpServerUserNameFullDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(350, 419);
			this.Controls.Add(this.groupBoxRightAccess);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.labelUserName);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.textBoxUserName);
			this.Controls.Add(this.groupBoxGroup);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FtpServerUserNameFullDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Ftp Server User Name and Right Access";
			this.Load += new System.EventHandler(this.FtpServerUserNameFullDialog_Load);
			this.groupBoxGroup.ResumeLayout(false);
			this.groupBoxGroup.PerformLayout();
			this.groupBoxRightAccess.ResumeLayout(false);
			this.groupBoxRightAccess.PerformLayout();
			this.groupBoxAccessType.ResumeLayout(false);
			this.groupBoxAccessType.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
