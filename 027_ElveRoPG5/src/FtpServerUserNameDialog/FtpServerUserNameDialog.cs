/*
 * Edits one FTP user's name, password, single owning group and access to files of other groups,
 * keeping the group as one Tag value (8, 16, 32, 64 or 128) and the other-group access as a
 * bitmask built from the same values. Callers set the public properties before the dialog appears.
 * On_Shown then loads those values into the controls and only afterwards attaches the change
 * handlers, so loading does not feed back into the stored values. From then on, the radio and
 * check box handlers keep iGroupeID and iRightAccess in step with what the user clicks, and the
 * text handlers drop disallowed characters.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.FtpServerUserNameDialog
{
	public class FtpServerUserNameDialog : System.Windows.Forms.Form, ILanguage
	{
		public delegate void EventHandlerData(object sender, EventArgsData e);

        /// <summary>
        /// Topic key used by both the Help button and the F1 handler.
        /// </summary>
        private const   string              sHELPTOPIC              = "TPC_FtpServerUserNameDialog";

		private LanguageManager				languageManager			= null;
		private Button buttonHelp;
		private Button buttonCancel;
		private Button buttonOK;
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private GroupBox groupBoxGroup;
		private TextBox textBoxUserName;
		private TextBox textBoxPassword;
		private Label labelUserName;
		private Label labelPassword;
		private GroupBox groupBoxRightAccess;
		private RadioButton radioButtonUserGroup4;
		private RadioButton radioButtonUserGroup3;
		private RadioButton radioButtonUserGroup2;
		private RadioButton radioButtonUserGroup1;
		private RadioButton radioButtonWEB;
		private CheckBox checkBoxUserGroup1;
		private CheckBox checkBoxWEB;
		private RadioButton radioButtonRW;
		private RadioButton radioButtonRO;
		private CheckBox checkBoxUserGroup4;
		private CheckBox checkBoxUserGroup3;
		private CheckBox checkBoxUserGroup2;
		private GroupBox groupBoxAccessType;

        /// <summary>
        /// When true, On_Shown disables every input after loading the values, so the dialog only
        /// displays them.
        /// </summary>
        private bool            bReadOnly               = false;

		/// <summary>
		/// Holds the Tag of the one checked group radio; the default 16 matches Group 1, which the
		/// designer checks.
		/// </summary>
		private int				iGroupeID				= 16;
		/// <summary>
		/// Sum of the Tags of the checked access check boxes; the Tags are distinct powers of two,
		/// so the sum equals their bitwise OR, and the default 16 matches the pre-checked Group 1
		/// box.
		/// </summary>
		private int				iRightAccess			= 16;
		/// <summary>
		/// Combined length budget split evenly between user name and password; the stored value 1
		/// stands for no limit (see LengthMax).
		/// </summary>
		private int				iLengthMax				= 0;

        private HelpManager     helpManager             = null;

		public FtpServerUserNameDialog()
		{
			InitializeComponent();
			Shown += On_Shown;
			// Runs after InitializeComponent, so every control exists when the language manager
			// applies texts.
			SetLanguage();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}

			// Detaching is needed only if On_Shown ran, but removing a delegate that was never
			// added does nothing, so this also holds when the dialog is disposed unshown.
			textBoxUserName.TextChanged		-= new EventHandler(On_UserNameChanged);
			textBoxPassword.TextChanged		-= new EventHandler(On_PasswordChanged);
			radioButtonWEB.CheckedChanged	-= new EventHandler(On_groupBoxGroupRadioCheckedChanged);
            radioButtonUserGroup1.CheckedChanged -= new EventHandler(On_groupBoxGroupRadioCheckedChanged);
            radioButtonUserGroup2.CheckedChanged -= new EventHandler(On_groupBoxGroupRadioCheckedChanged);
            radioButtonUserGroup3.CheckedChanged -= new EventHandler(On_groupBoxGroupRadioCheckedChanged);
            radioButtonUserGroup4.CheckedChanged -= new EventHandler(On_groupBoxGroupRadioCheckedChanged);
            checkBoxWEB.CheckedChanged			-= new EventHandler(On_groupBoxRightAccessCheckedChanged);
            checkBoxUserGroup1.CheckedChanged	-= new EventHandler(On_groupBoxRightAccessCheckedChanged);
            checkBoxUserGroup2.CheckedChanged	-= new EventHandler(On_groupBoxRightAccessCheckedChanged);
            checkBoxUserGroup3.CheckedChanged	-= new EventHandler(On_groupBoxRightAccessCheckedChanged);
            checkBoxUserGroup4.CheckedChanged	-= new EventHandler(On_groupBoxRightAccessCheckedChanged);
			buttonHelp.Click					-= new EventHandler(buttonHelp_Click);
			HelpRequested						-= new HelpEventHandler(FtpServerUserNameDialog_HelpRequested);
			
			base.Dispose(disposing);
		}

#region Windows Form Designer generated code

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
			this.groupBoxGroup.SuspendLayout();
			this.groupBoxRightAccess.SuspendLayout();
			this.groupBoxAccessType.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonHelp.Location = new System.Drawing.Point(12, 338);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 25;
			this.buttonHelp.Text = "Help";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(263, 338);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 27;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(182, 338);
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
			this.groupBoxGroup.Enabled = false;
			this.groupBoxGroup.Location = new System.Drawing.Point(12, 102);
			this.groupBoxGroup.Name = "groupBoxGroup";
			this.groupBoxGroup.Size = new System.Drawing.Size(326, 88);
			this.groupBoxGroup.TabIndex = 4;
			this.groupBoxGroup.TabStop = false;
			this.groupBoxGroup.Text = "User\'s Groups";
			// 
			// radioButtonUserGroup4
			// 
			this.radioButtonUserGroup4.AutoSize = true;
			this.radioButtonUserGroup4.Location = new System.Drawing.Point(181, 42);
			this.radioButtonUserGroup4.Name = "radioButtonUserGroup4";
			this.radioButtonUserGroup4.Size = new System.Drawing.Size(63, 17);
			this.radioButtonUserGroup4.TabIndex = 12;
			this.radioButtonUserGroup4.Tag = 128;
			this.radioButtonUserGroup4.Text = "Group 4";
			this.radioButtonUserGroup4.UseVisualStyleBackColor = true;
			// 
			// radioButtonUserGroup3
			// 
			this.radioButtonUserGroup3.AutoSize = true;
			this.radioButtonUserGroup3.Location = new System.Drawing.Point(6, 42);
			this.radioButtonUserGroup3.Name = "radioButtonUserGroup3";
			this.radioButtonUserGroup3.Size = new System.Drawing.Size(63, 17);
			this.radioButtonUserGroup3.TabIndex = 11;
			this.radioButtonUserGroup3.Tag = 64;
			this.radioButtonUserGroup3.Text = "Group 3";
			this.radioButtonUserGroup3.UseVisualStyleBackColor = true;
			// 
			// radioButtonUserGroup2
			// 
			this.radioButtonUserGroup2.AutoSize = true;
			this.radioButtonUserGroup2.Location = new System.Drawing.Point(181, 19);
			this.radioButtonUserGroup2.Name = "radioButtonUserGroup2";
			this.radioButtonUserGroup2.Size = new System.Drawing.Size(63, 17);
			this.radioButtonUserGroup2.TabIndex = 10;
			this.radioButtonUserGroup2.Tag = 32;
			this.radioButtonUserGroup2.Text = "Group 2";
			this.radioButtonUserGroup2.UseVisualStyleBackColor = true;
			// 
			// radioButtonUserGroup1
			// 
			this.radioButtonUserGroup1.AutoSize = true;
			this.radioButtonUserGroup1.Checked = true;
			this.radioButtonUserGroup1.Location = new System.Drawing.Point(6, 19);
			this.radioButtonUserGroup1.Name = "radioButtonUserGroup1";
			this.radioButtonUserGroup1.Size = new System.Drawing.Size(63, 17);
			this.radioButtonUserGroup1.TabIndex = 9;
			this.radioButtonUserGroup1.TabStop = true;
			this.radioButtonUserGroup1.Tag = 16;
			this.radioButtonUserGroup1.Text = "Group 1";
			this.radioButtonUserGroup1.UseVisualStyleBackColor = true;
			// 
			// radioButtonWEB
			// 
			this.radioButtonWEB.AutoSize = true;
			this.radioButtonWEB.Location = new System.Drawing.Point(6, 65);
			this.radioButtonWEB.Name = "radioButtonWEB";
			this.radioButtonWEB.Size = new System.Drawing.Size(82, 17);
			this.radioButtonWEB.TabIndex = 8;
			this.radioButtonWEB.Tag = 8;
			this.radioButtonWEB.Text = "WEB Group";
			this.radioButtonWEB.UseVisualStyleBackColor = true;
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
			this.groupBoxRightAccess.Enabled = false;
			this.groupBoxRightAccess.Location = new System.Drawing.Point(12, 196);
			this.groupBoxRightAccess.Name = "groupBoxRightAccess";
			this.groupBoxRightAccess.Size = new System.Drawing.Size(326, 136);
			this.groupBoxRightAccess.TabIndex = 13;
			this.groupBoxRightAccess.TabStop = false;
			this.groupBoxRightAccess.Text = "Access To Files Created By Other Groups";
			// 
			// groupBoxAccessType
			// 
			this.groupBoxAccessType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxAccessType.Controls.Add(this.radioButtonRW);
			this.groupBoxAccessType.Controls.Add(this.radioButtonRO);
			this.groupBoxAccessType.Location = new System.Drawing.Point(6, 88);
			this.groupBoxAccessType.Name = "groupBoxAccessType";
			this.groupBoxAccessType.Size = new System.Drawing.Size(314, 42);
			this.groupBoxAccessType.TabIndex = 22;
			this.groupBoxAccessType.TabStop = false;
			this.groupBoxAccessType.Text = "Access Rights";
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
			this.radioButtonRW.Tag = false;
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
			this.radioButtonRO.Tag = true;
			this.radioButtonRO.Text = "Read Only";
			this.radioButtonRO.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup4
			// 
			this.checkBoxUserGroup4.AutoSize = true;
			this.checkBoxUserGroup4.Location = new System.Drawing.Point(181, 42);
			this.checkBoxUserGroup4.Name = "checkBoxUserGroup4";
			this.checkBoxUserGroup4.Size = new System.Drawing.Size(64, 17);
			this.checkBoxUserGroup4.TabIndex = 21;
			this.checkBoxUserGroup4.Tag = 128;
			this.checkBoxUserGroup4.Text = "Group 4";
			this.checkBoxUserGroup4.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup3
			// 
			this.checkBoxUserGroup3.AutoSize = true;
			this.checkBoxUserGroup3.Location = new System.Drawing.Point(6, 42);
			this.checkBoxUserGroup3.Name = "checkBoxUserGroup3";
			this.checkBoxUserGroup3.Size = new System.Drawing.Size(64, 17);
			this.checkBoxUserGroup3.TabIndex = 20;
			this.checkBoxUserGroup3.Tag = 64;
			this.checkBoxUserGroup3.Text = "Group 3";
			this.checkBoxUserGroup3.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup2
			// 
			this.checkBoxUserGroup2.AutoSize = true;
			this.checkBoxUserGroup2.Location = new System.Drawing.Point(181, 19);
			this.checkBoxUserGroup2.Name = "checkBoxUserGroup2";
			this.checkBoxUserGroup2.Size = new System.Drawing.Size(64, 17);
			this.checkBoxUserGroup2.TabIndex = 19;
			this.checkBoxUserGroup2.Tag = 32;
			this.checkBoxUserGroup2.Text = "Group 2";
			this.checkBoxUserGroup2.UseVisualStyleBackColor = true;
			// 
			// checkBoxUserGroup1
			// 
			this.checkBoxUserGroup1.AutoSize = true;
			this.checkBoxUserGroup1.Checked = true;
			this.checkBoxUserGroup1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxUserGroup1.Enabled = false;
			this.checkBoxUserGroup1.Location = new System.Drawing.Point(6, 19);
			this.checkBoxUserGroup1.Name = "checkBoxUserGroup1";
			this.checkBoxUserGroup1.Size = new System.Drawing.Size(64, 17);
			this.checkBoxUserGroup1.TabIndex = 18;
			this.checkBoxUserGroup1.Tag = 16;
			this.checkBoxUserGroup1.Text = "Group 1";
			this.checkBoxUserGroup1.UseVisualStyleBackColor = true;
			// 
			// checkBoxWEB
			// 
			this.checkBoxWEB.AutoSize = true;
			this.checkBoxWEB.Location = new System.Drawing.Point(6, 65);
			this.checkBoxWEB.Name = "checkBoxWEB";
			this.checkBoxWEB.Size = new System.Drawing.Size(83, 17);
			this.checkBoxWEB.TabIndex = 17;
			this.checkBoxWEB.Tag = 8;
			this.checkBoxWEB.Text = "WEB Group";
			this.checkBoxWEB.UseVisualStyleBackColor = true;
			// 
			// FtpServerUserNameDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(350, 373);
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
			this.Name = "FtpServerUserNameDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FTP Server User Name And Access Rights";
			this.Load += new System.EventHandler(this.FtpServerUserNameDialog_Load);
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

        /// <summary>
        /// Each setter stores only while IsAccessible is false; On_Shown reads these values once,
        /// so later changes to GroupeID or RightAccess do not reach the controls.
        /// </summary>
        public string                       UserName        { get { return textBoxUserName.Text;    }   set { if( ! IsAccessible )    textBoxUserName.Text    = value;    } }
        public string                       Password        { get { return textBoxPassword.Text;    }   set { if( ! IsAccessible )    textBoxPassword.Text    = value;    } }
		public int							GroupeID		{ get { return iGroupeID;					}	set { if( ! IsAccessible )	iGroupeID				= value;	} }
		public int							RightAccess		{ get { return iRightAccess;				}	set { if( ! IsAccessible )	iRightAccess			= value;	} }
		public bool							AccessTypeReadOnly{get{return radioButtonRO.Checked;		}	set { if( ! IsAccessible )	radioButtonRO.Checked	= value;	} }
        public bool                         ReadOnly        { get { return bReadOnly;                   }   set { if( ! IsAccessible ) bReadOnly            = value;    } }
        /// <summary>
        /// Setting 0 or less stores 1 and reads back 0; setting 1 stores 2 and reads back 2;
        /// setting 64 stores 64, which gives each text box at most 32 characters.
        /// </summary>
        public int                          LengthMax       { get { return (iLengthMax == 1 ? 0:iLengthMax);    }
                                                                                                            set { if( ! IsAccessible )
                                                                                                                if( value > 1 )     iLengthMax  = value;
                                                                                                                else if( value <= 0 )iLengthMax = 1;
                                                                                                                else                iLengthMax  = 2;
                                                                                                        }
        }

        public HelpManager                  HelpManager { set { helpManager = value;    } }

		private void	On_Shown(object sender, System.EventArgs e)
		{
			// Detaching itself makes the layout and loading below run only for the first Shown
			// event.
			Shown -= On_Shown;

			int		MaxWidth1		= Math.Max(radioButtonUserGroup1.Bounds.Width,	radioButtonUserGroup3.Bounds.Width);
					MaxWidth1		= Math.Max(MaxWidth1,							radioButtonWEB.Bounds.Width);
			int		MaxWidth2		= Math.Max(radioButtonUserGroup2.Bounds.Width,	radioButtonUserGroup4.Bounds.Width);
			int		WidthParent		= radioButtonWEB.Parent.Bounds.Width;
			// With the designer widths (left column 82, right column 63, group box 326), this
			// gives 3 + 41 + 163 - 31 = 176, placing the right column at that x.
			int		NewIndent		= 3 + (MaxWidth1 / 2) + (WidthParent / 2) - (MaxWidth2 / 2);

					radioButtonUserGroup2.SetBounds(NewIndent, radioButtonUserGroup2.Bounds.Y,	radioButtonUserGroup2.Bounds.Width, radioButtonUserGroup2.Bounds.Height);
					radioButtonUserGroup4.SetBounds(NewIndent, radioButtonUserGroup4.Bounds.Y,	radioButtonUserGroup4.Bounds.Width, radioButtonUserGroup4.Bounds.Height);
					// Check boxes sit one pixel left of the radios and Read Only five more, so the
					// three columns line up.
					NewIndent--;
					checkBoxUserGroup2.SetBounds(NewIndent, checkBoxUserGroup2.Bounds.Y,	checkBoxUserGroup2.Bounds.Width, checkBoxUserGroup2.Bounds.Height);
					checkBoxUserGroup4.SetBounds(NewIndent, checkBoxUserGroup4.Bounds.Y,	checkBoxUserGroup4.Bounds.Width, checkBoxUserGroup4.Bounds.Height);
					NewIndent	-= 5;
					radioButtonRO.SetBounds(NewIndent, radioButtonRO.Bounds.Y,	radioButtonRO.Bounds.Width, radioButtonRO.Bounds.Height);

			// Existing text longer than half the budget is cut, so that loaded values respect the
			// same limit as typing.
			if( LengthMax > 0 && textBoxUserName.Text.Length > LengthMax / 2 )	textBoxUserName.Text	= textBoxUserName.Text.Substring(0, LengthMax / 2);
			if( LengthMax > 0 && textBoxPassword.Text.Length > LengthMax / 2 )	textBoxPassword.Text	= textBoxPassword.Text.Substring(0, LengthMax / 2);

			// Uses the raw field, so the no-limit value 1 gives MaxLength 0 and 64 gives 32.
			textBoxUserName.MaxLength	= iLengthMax / 2;
			textBoxPassword.MaxLength	= iLengthMax / 2;

			// Password, groups and rights are editable only while a user name exists;
			// On_UserNameChanged keeps this rule later.
			if( textBoxUserName.Text.Length == 0 )
			{
				textBoxPassword.Enabled		= false;
				groupBoxGroup.Enabled		= false;
				groupBoxRightAccess.Enabled	= false;
			}
			else
			{
				bool bChecked;

				textBoxPassword.Enabled		= true;
				groupBoxGroup.Enabled		= true;
				groupBoxRightAccess.Enabled	= true;

				// The owning group's radio and access box are checked together, and that box is
				// disabled so the user cannot clear access to the group's own files.
				bChecked				= (iGroupeID == 8);
				radioButtonWEB.Checked	= bChecked;
				checkBoxWEB.Checked		= bChecked;
				checkBoxWEB.Enabled		= ! bChecked;

				bChecked						= (iGroupeID == 16);
				radioButtonUserGroup1.Checked	= bChecked;
				checkBoxUserGroup1.Checked		= bChecked;
				checkBoxUserGroup1.Enabled		= ! bChecked;

				bChecked						= (iGroupeID == 32);
				radioButtonUserGroup2.Checked	= bChecked;
				checkBoxUserGroup2.Checked		= bChecked;
				checkBoxUserGroup2.Enabled		= ! bChecked;

				bChecked						= (iGroupeID == 64);
				radioButtonUserGroup3.Checked	= bChecked;
				checkBoxUserGroup3.Checked		= bChecked;
				checkBoxUserGroup3.Enabled		= ! bChecked;

				bChecked						= (iGroupeID == 128);
				radioButtonUserGroup4.Checked	= bChecked;
				checkBoxUserGroup4.Checked		= bChecked;
				checkBoxUserGroup4.Enabled		= ! bChecked;

				// These run after the group block, so the bitmask alone decides the final Checked
				// states, while Enabled keeps what the group block set.
				checkBoxWEB.Checked				= ((iRightAccess & 8)	!= 0);
				checkBoxUserGroup1.Checked		= ((iRightAccess & 16)	!= 0);
				checkBoxUserGroup2.Checked		= ((iRightAccess & 32)	!= 0);
				checkBoxUserGroup3.Checked		= ((iRightAccess & 64)	!= 0);
				checkBoxUserGroup4.Checked		= ((iRightAccess & 128)	!= 0);
			}

			// Attached only now so the programmatic changes above do not add or subtract Tags in
			// iRightAccess or overwrite iGroupeID.
			textBoxUserName.TextChanged		+= On_UserNameChanged;
			textBoxPassword.TextChanged		+= On_PasswordChanged;
			radioButtonWEB.CheckedChanged	+= On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup1.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup2.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup3.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			radioButtonUserGroup4.CheckedChanged += On_groupBoxGroupRadioCheckedChanged;
			checkBoxWEB.CheckedChanged			+= On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup1.CheckedChanged	+= On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup2.CheckedChanged	+= On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup3.CheckedChanged	+= On_groupBoxRightAccessCheckedChanged;
			checkBoxUserGroup4.CheckedChanged	+= On_groupBoxRightAccessCheckedChanged;
			buttonHelp.Click					+= new EventHandler(buttonHelp_Click);
			HelpRequested						+= new HelpEventHandler(FtpServerUserNameDialog_HelpRequested);

			// Runs last so it overrides the enabling done above.
			if( bReadOnly )
			{
				textBoxUserName.Enabled		= false;
				textBoxPassword.Enabled		= false;
				groupBoxGroup.Enabled		= false;
				groupBoxRightAccess.Enabled	= false;
			}
		}

		private void	On_UserNameChanged(object sender, System.EventArgs e)
		{
		int i = textBoxUserName.SelectionStart;
		string s = StripForbidden(textBoxUserName.Text, ref i);

			// Assigning Text raises TextChanged again; the second pass strips nothing, so the
			// lengths match and it stops.
			if( s.Length != textBoxUserName.Text.Length )
			{
				textBoxUserName.Text			= s;
				textBoxUserName.SelectionStart	= i;
			}

			bool bEnabled	= ! (textBoxUserName.Text.Length == 0);

			// Touches the controls only when the name switches between empty and non-empty.
			if( bEnabled ^ textBoxPassword.Enabled )
			{
				textBoxPassword.Enabled		= bEnabled;
				groupBoxGroup.Enabled		= bEnabled;
				groupBoxRightAccess.Enabled = bEnabled;
			}
		}

		private void	On_PasswordChanged(object sender, System.EventArgs e)
		{
		int i = textBoxPassword.SelectionStart;
		string s = StripForbidden(textBoxPassword.Text, ref i);

			if( s.Length != textBoxPassword.Text.Length )
			{
				textBoxPassword.Text			= s;
				textBoxPassword.SelectionStart	= i;
			}
		}

		/// <summary>
		/// Returns the text with disallowed characters removed and moves caret back one place for
		/// each character removed before it. Example: "ab c" with caret 4 becomes "abc" with caret
		/// 3.
		/// </summary>
		private static string	StripForbidden(string text, ref int caret)
		{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		int start = caret;

			for( int j = 0; j < text.Length; j++ )
			{
			char c = text[j];

				// Keeps printable ASCII from '!' to '~' except the comma; spaces, control
				// characters, non-ASCII characters and commas are dropped.
				if( c < (char)0x21 || c > (char)0x7E || c == ',' )
				{
					if( j < start )		caret--;
				}
				else					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Raised both for the radio that becomes checked and for the one that loses its check;
		/// each call stores the sender's Tag in iGroupeID.
		/// </summary>
		private void	On_groupBoxGroupRadioCheckedChanged(object sender, System.EventArgs e)
		{
		bool bChecked		= (sender as RadioButton).Checked;

			// The designer stores the Tags as boxed ints, so a direct unboxing cast works.
			iGroupeID			= (int)(sender as RadioButton).Tag;

			switch( iGroupeID )
			{
				case 8:
					// Changing the paired check box raises On_groupBoxRightAccessCheckedChanged,
					// which adds or subtracts its Tag, so iRightAccess follows group changes too.
					checkBoxWEB.Checked				= bChecked;
					checkBoxWEB.Enabled				= ! bChecked;
					break;

				case 16:
					checkBoxUserGroup1.Checked		= bChecked;
					checkBoxUserGroup1.Enabled		= ! bChecked;
					break;

				case 32:
					checkBoxUserGroup2.Checked		= bChecked;
					checkBoxUserGroup2.Enabled		= ! bChecked;
					break;

				case 64:
					checkBoxUserGroup3.Checked		= bChecked;
					checkBoxUserGroup3.Enabled		= ! bChecked;
					break;

				case 128:
					checkBoxUserGroup4.Checked		= bChecked;
					checkBoxUserGroup4.Enabled		= ! bChecked;
					break;
			}
		}

		private void	On_groupBoxRightAccessCheckedChanged(object sender, System.EventArgs e)
		{
			// Correct only while each event is a real toggle; CheckedChanged fires only when the
			// value changes, so a Tag is never added twice. Example: 16, then Group 3 checked,
			// gives 80; unchecking it gives 16 again.
			if( (sender as CheckBox).Checked )		iRightAccess	+= (int)(sender as CheckBox).Tag;
			else									iRightAccess	-= (int)(sender as CheckBox).Tag;
		}
		
		private void	buttonHelp_Click(object sender, System.EventArgs e)
		{
			if( helpManager == null )		return;
			helpManager.ShowTopic(this, sHELPTOPIC);
		}

		/// <summary>
		/// Handles F1; Handled is set only when a topic was shown, otherwise the request goes on to
		/// the parent.
		/// </summary>
		private void	FtpServerUserNameDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if( helpManager == null )		return;
			helpManager.ShowTopic(this, sHELPTOPIC);
			hlpevent.Handled	= true;
		}

		public	void	SetLanguage()
		{
			// Created once on first call, so later calls reuse the same manager for this dialog.
			if( languageManager == null )		languageManager	= new LanguageManager(this);

			languageManager.SetControlLanguage(this);
		}

		private void FtpServerUserNameDialog_Load(object sender, EventArgs e)
		{

		}
	}
}
