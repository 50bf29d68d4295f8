/*
 * Shows and edits a MediasAllocation object in one modal dialog. The caller sets Medias, and
 * optionally ReadOnly, before showing it. The Load handler then binds each range control to its
 * media and copies the timer and volatile-flag settings into the input controls. OK first asks
 * each input control of the three groups to check its entry, then asks
 * the MediasAllocation for an overall overlap check. The dialog closes with DialogResult.OK only
 * when both checks pass. The language manager supplies all labels and error messages by key.
 */
namespace ElveRo.PG5.DynamicMediaAllocationDialog
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using ElveRo.PG5.DynamicMediaAllocation;
	using ElveRo.PG5.LanguageManagement;

	public class MediaAllocationDialog : System.Windows.Forms.Form, ILanguage
	{
		#region Fields
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonSetDefaults;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.Label labelCounterBegins;
		private System.Windows.Forms.GroupBox groupBoxFlags;
		private BoolInputControl boolInVolatileFlags;
		private IntegerInputControl intInputCtrlLastVolatileFlag;
		private MediaAllocationControl mediaCtrlVolatileFlags;
		private MediaAllocationControl mediaCtrlFlags;
		private System.Windows.Forms.Label labelFlagsVolatileUp;
		private System.Windows.Forms.GroupBox groupBoxTimersCounters;
		private IntegerInputControl intInputCtrlLastTimer;
		private IntegerInputControl intInputCtrlTimerTimebase;
		private MediaAllocationControl mediaCtrlTimers;
		private MediaAllocationControl mediaCtrlCounters;
		private System.Windows.Forms.Label labelTimeBaseRange;
		private System.Windows.Forms.Label labelCountersBegin;
		private System.Windows.Forms.GroupBox groupBoxRegistersTextsDBs;
		private MediaAllocationControl mediaCtrlRegisters;
		private MediaAllocationControl mediaCtrlTexts;
		private MediaAllocationControl mediaCtrlDBs;
		private MediaAllocationControl mediaCtrlRAMTexts;
		private MediaAllocationControl mediaCtrlRAMDBs;
		private System.Windows.Forms.Label labelFree;
		private System.Windows.Forms.Label labelUsed;
		private System.Windows.Forms.Label labelLastAddress;
		private System.Windows.Forms.Label labelFirstAddress;

		private const string sHELPTOPIC = "TPC_MediaAllocationDialog";
		/// <summary>
		/// Set only through Medias. Load reads it without a null check, so it must be assigned
		/// before the dialog is shown.
		/// </summary>
		private ElveRo.PG5.DynamicMediaAllocation.MediasAllocation mediasAllocation;
		/// <summary>
		/// Created lazily on the first SetLanguage call, then reused for the labels and for the
		/// localized error boxes in buttonOK_Click.
		/// </summary>
		private ElveRo.PG5.LanguageManagement.LanguageManager languageManager;
		/// <summary>
		/// Read in Load and in buttonOK_Click. Changing it after Load no longer locks the controls,
		/// because SetReadOnlyState runs only from Load.
		/// </summary>
		private bool bReadOnly;
		#endregion

		#region Constructor & Load
		public MediaAllocationDialog()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because SetLanguage writes LabelText on the
			// controls it creates.
			SetLanguage();
		}

		public MediasAllocation Medias
		{
			set
			{
				mediasAllocation = value;
			}
		}

		public bool ReadOnly
		{
			set
			{
				bReadOnly = value;
			}
		}

		/// <summary>
		/// Runs once when the form first shows, so Medias and ReadOnly must be set before
		/// ShowDialog.
		/// </summary>
		private void MediaAllocationDialog_Load(object sender, System.EventArgs e)
		{
			//Registers, Texts and Data Blocks
			mediaCtrlRegisters.Media				= mediasAllocation.Registers;
			mediaCtrlTexts.Media					= mediasAllocation.Texts;
			mediaCtrlDBs.Media						= mediasAllocation.DataBlocks;
			mediaCtrlRAMTexts.Media					= mediasAllocation.RAMTexts;
			mediaCtrlRAMDBs.Media					= mediasAllocation.RAMDataBlocks;

			//Timers and Counters
			mediaCtrlTimers.Media					= mediasAllocation.Timers;
			mediaCtrlCounters.Media					= mediasAllocation.Counters;

			//Flags
			mediaCtrlVolatileFlags.Media			= mediasAllocation.VolatileFlags;
			mediaCtrlFlags.Media					= mediasAllocation.Flags;

			intInputCtrlLastTimer.Value				= mediasAllocation.LastTimer;
			intInputCtrlTimerTimebase.Value			= mediasAllocation.TimerTimebase;

			intInputCtrlLastVolatileFlag.Value		= mediasAllocation.LastVolatileFlag;
			// Must be set before SetVolatileFlagsStatus below, which casts Value to bool and would
			// throw on the null the designer leaves in it.
			boolInVolatileFlags.Value				= mediasAllocation.HasVolatileFlags;

			//Update the Volatile Flags status
			SetVolatileFlagsStatus();
		
			SetReadOnlyState();
		}
		#endregion
		#region Events
		/// <summary>
		/// Default the dynamic space
		/// </summary>
		private void buttonSetDefaults_Click(object sender, System.EventArgs e)
		{
			// Only the range controls in the registers, texts and data blocks group are reset.
			// Timers, counters, flags and the integer inputs keep their values, and the group's
			// header labels are skipped by the IMediaControl test.
			foreach (System.Windows.Forms.Control ctrlTmp in groupBoxRegistersTextsDBs.Controls)
			{
				if( ctrlTmp is IMediaControl ) 
					((IMediaControl)ctrlTmp).SetDefault();
			}
		}

		/// <summary>
		/// Re-applies the enabled state so that Last Volatile Flag and the volatile flags range
		/// follow the check box.
		/// </summary>
		private void boolInVolatileFlags_BoolChange(object sender, System.EventArgs e)
		{
			//Update the Volatile Flags status
			SetVolatileFlagsStatus();
		}

		/// <summary>
		/// Perform validation
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// readonly dialog !
			if(bReadOnly)
			{
				// In read-only mode nothing is checked and the dialog closes at once.
				DialogResult = DialogResult.OK;
				return;
			}
			string sError;
			ValidationResult vrTmp;

			// Checks each input control of the three groups in turn and stops at the first failure,
			// so the user sees one error at a time.
			foreach (System.Windows.Forms.GroupBox groupTmp in new System.Windows.Forms.GroupBox[] { groupBoxRegistersTextsDBs, groupBoxTimersCounters, groupBoxFlags })
			foreach (System.Windows.Forms.Control ctrlTmp in groupTmp.Controls)
			{
				if( ctrlTmp is IMediaControl ) 
				{
					vrTmp = ((IMediaControl)ctrlTmp).GetValue(out sError);
					if ( vrTmp != ValidationResult.OK)
					{
						// The caption is the control's label with leading and trailing colons
						// removed. For example, "Registers :" becomes "Registers " with the space
						// kept.
						MessageBox.Show(this, sError, ((IMediaControl)ctrlTmp).LabelText.Trim(':'), MessageBoxButtons.OK, MessageBoxIcon.Error);
						ctrlTmp.Select();
						// Returning without setting DialogResult leaves the modal dialog open so
						// the entry can be corrected.
						return;
					}
				}
			}

			// The cross-range overlap check runs only after every range control has passed its own
			// check.
			MediasValidationResults mvrTmp;
	
			//Overall Validation
			mvrTmp = mediasAllocation.CheckMediasDependences();

			// Each failure case moves focus to the control named by the result and shows the
			// matching localized message. DialogResult stays unset, so the dialog remains open. A
			// result not listed here also leaves it open, with no message.
			switch (mvrTmp)
			{
				case MediasValidationResults.OK:
					// Setting DialogResult on a modal form closes it. buttonOK has no DialogResult
					// of its own, so this line is its only way to return OK.
					DialogResult = DialogResult.OK;
					break;
				case MediasValidationResults.DataBlocksOverlappTexts:
					mediaCtrlDBs.Focus();			
					languageManager.Show(this, "@Media_DBsOverlappTexts", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case MediasValidationResults.RAMTextsOverlappTexts:
					mediaCtrlRAMTexts.Focus();			
					languageManager.Show(this, "@Media_RAMTextsOverlappTexts", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case MediasValidationResults.RAMDataBlocksOverlappTexts:
					mediaCtrlRAMDBs.Focus();			
					languageManager.Show(this, "@Media_RAMDBsOverlappTexts", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case MediasValidationResults.RAMTextsOverlappDataBlocks:
					mediaCtrlRAMTexts.Focus();			
					languageManager.Show(this, "@Media_RAMTextsOverlappDBs", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				
				case MediasValidationResults.RAMDataBlocksOverlappDataBlocks:
					mediaCtrlRAMDBs.Focus();			
					languageManager.Show(this, "@Media_RAMDBsOverlappDBs", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case MediasValidationResults.RAMDataBlocksOverlappRAMTexts:
					mediaCtrlRAMDBs.Focus();			
					languageManager.Show(this, "@Media_RAMDBsOverlappRAMTexts", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;

				case MediasValidationResults.TimersOverlappLastTimer:
					mediaCtrlTimers.Focus();			
					languageManager.Show(this, "@Media_TimersOverlappLastTimer", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;

				case MediasValidationResults.CountersOverlappLastTimer:
					mediaCtrlCounters.Focus();			
					languageManager.Show(this, "@Media_CountersOverlappLastTimer", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case MediasValidationResults.VolatileFlagsOverlappLastVolatileFlag:
					mediaCtrlVolatileFlags.Focus();			
					languageManager.Show(this, "@Media_VolatileFlagsOverlappLastVolatileFlag", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case MediasValidationResults.NonVolatileFlagsOverlappLastVolatileFlag:
					mediaCtrlFlags.Focus();
					languageManager.Show(this, "@Media_NonVolatileFlagsOverlappLastVolatileFlag", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;

			}
		}

		#endregion
		#region Private Methods
		private void SetVolatileFlagsStatus()
		{
			// Both controls follow the check box, so an unchecked box disables the last volatile
			// flag input and the volatile flags range.
			intInputCtrlLastVolatileFlag.Enabled	= (bool)boolInVolatileFlags.Value;
			mediaCtrlVolatileFlags.Enabled			= (bool)boolInVolatileFlags.Value;
		}

		private void SetReadOnlyState()
		{
			IMediaControl iCtrl;

			// Readonly ?
			if(bReadOnly)
			{
				foreach(Control ctrl in this.groupBoxRegistersTextsDBs.Controls)
				{
					iCtrl = ctrl as IMediaControl;
					// The as cast yields null for controls that are not media controls, such as
					// the header labels, and the is test on null is false. Only range controls in
					// this group are locked.
					if(iCtrl is IMediaControl) iCtrl.SetReadOnly();
				}
				// Set Defaults is disabled as well, because it would otherwise reset the locked
				// range controls.
				this.buttonSetDefaults.Enabled = false;
			}
		}
		#endregion

		#region ILanguage Members
		public void SetLanguage()
		{
			// The manager is built once, so later SetLanguage calls through ILanguage reuse it.
			if (languageManager == null)
			{
				languageManager = new LanguageManager(this);
			}

			// General localization of the form runs first. The assignments below then overwrite
			// the labels of the custom input controls with messages looked up by key.
			languageManager.SetControlLanguage(this);
			
			//Language Specific ...

			//Registers, Texts and Data Blocks
			mediaCtrlRegisters.LabelText				= languageManager.GetMessage("@Media_Registers");
			mediaCtrlTexts.LabelText					= languageManager.GetMessage("@Media_Texts");
			mediaCtrlDBs.LabelText						= languageManager.GetMessage("@Media_DB");
			mediaCtrlRAMTexts.LabelText					= languageManager.GetMessage("@Media_RAMTexts");
			mediaCtrlRAMDBs.LabelText					= languageManager.GetMessage("@Media_RAMDB");

			//Timers and Counters
			intInputCtrlLastTimer.LabelText				= languageManager.GetMessage("@Media_LastTimer");
			intInputCtrlTimerTimebase.LabelText			= languageManager.GetMessage("@Media_TimerTimebase");
			mediaCtrlTimers.LabelText					= languageManager.GetMessage("@Media_Timers");
			mediaCtrlCounters.LabelText					= languageManager.GetMessage("@Media_Counters");

			//Flags
			boolInVolatileFlags.LabelText				= languageManager.GetMessage("@Media_VolatileFlagCheck");
			intInputCtrlLastVolatileFlag.LabelText		= languageManager.GetMessage("@Media_LastVolatileFlag");
			mediaCtrlVolatileFlags.LabelText			= languageManager.GetMessage("@Media_VolatileFlags");
			mediaCtrlFlags.LabelText					= languageManager.GetMessage("@Media_NonVolatileFlags");
		}
		#endregion			

		#region Help Events
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
		}

		private void MediaAllocationDialog_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// Marks F1 help as handled, so the HelpRequested event is not passed on to parent
			// controls.
			hlpevent.Handled = true;
		}
		#endregion

		#region Unused Events
		private void groupBoxDynamicSpace_Enter(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region Dispose Section
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only when called from Dispose(), not from the
			// finalizer.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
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
			this.buttonSetDefaults = new System.Windows.Forms.Button();
			this.label29 = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.Label();
			this.label33 = new System.Windows.Forms.Label();
			this.labelCounterBegins = new System.Windows.Forms.Label();
			this.groupBoxFlags = new System.Windows.Forms.GroupBox();
			this.boolInVolatileFlags = new BoolInputControl();
			this.intInputCtrlLastVolatileFlag = new IntegerInputControl();
			this.mediaCtrlVolatileFlags = new MediaAllocationControl();
			this.mediaCtrlFlags = new MediaAllocationControl();
			this.labelFlagsVolatileUp = new System.Windows.Forms.Label();
			this.groupBoxTimersCounters = new System.Windows.Forms.GroupBox();
			this.intInputCtrlLastTimer = new IntegerInputControl();
			this.intInputCtrlTimerTimebase = new IntegerInputControl();
			this.mediaCtrlTimers = new MediaAllocationControl();
			this.mediaCtrlCounters = new MediaAllocationControl();
			this.labelTimeBaseRange = new System.Windows.Forms.Label();
			this.labelCountersBegin = new System.Windows.Forms.Label();
			this.groupBoxRegistersTextsDBs = new System.Windows.Forms.GroupBox();
			this.labelFirstAddress = new System.Windows.Forms.Label();
			this.labelLastAddress = new System.Windows.Forms.Label();
			this.labelUsed = new System.Windows.Forms.Label();
			this.labelFree = new System.Windows.Forms.Label();
			this.mediaCtrlRAMDBs = new MediaAllocationControl();
			this.mediaCtrlRAMTexts = new MediaAllocationControl();
			this.mediaCtrlDBs = new MediaAllocationControl();
			this.mediaCtrlTexts = new MediaAllocationControl();
			this.mediaCtrlRegisters = new MediaAllocationControl();
			this.groupBoxFlags.SuspendLayout();
			this.groupBoxTimersCounters.SuspendLayout();
			this.groupBoxRegistersTextsDBs.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonHelp
			// 
			this.buttonHelp.Location = new System.Drawing.Point(12, 480);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 4;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(356, 480);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(278, 480);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonSetDefaults
			// 
			this.buttonSetDefaults.AutoSize = true;
			this.buttonSetDefaults.Location = new System.Drawing.Point(95, 480);
			this.buttonSetDefaults.MinimumSize = new System.Drawing.Size(75, 23);
			this.buttonSetDefaults.Name = "buttonSetDefaults";
			this.buttonSetDefaults.Size = new System.Drawing.Size(75, 23);
			this.buttonSetDefaults.TabIndex = 3;
			this.buttonSetDefaults.Text = "Set Defaults";
			this.buttonSetDefaults.Click += new System.EventHandler(this.buttonSetDefaults_Click);
			// 
			// label29
			// 
			this.label29.Location = new System.Drawing.Point(132, 9);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(49, 31);
			this.label29.TabIndex = 128;
			this.label29.Text = "First Address";
			this.label29.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(188, 9);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(49, 31);
			this.label.TabIndex = 131;
			this.label.Text = "Last Address";
			this.label.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// label33
			// 
			this.label33.Location = new System.Drawing.Point(247, 9);
			this.label33.Name = "label33";
			this.label33.Size = new System.Drawing.Size(49, 31);
			this.label33.TabIndex = 132;
			this.label33.Text = "Used";
			this.label33.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// labelCounterBegins
			// 
			this.labelCounterBegins.Location = new System.Drawing.Point(186, 177);
			this.labelCounterBegins.Name = "labelCounterBegins";
			this.labelCounterBegins.Size = new System.Drawing.Size(192, 17);
			this.labelCounterBegins.TabIndex = 149;
			this.labelCounterBegins.Text = "Counters begin after this address.";
			// 
			// groupBoxFlags
			// 
			this.groupBoxFlags.Controls.Add(this.boolInVolatileFlags);
			this.groupBoxFlags.Controls.Add(this.intInputCtrlLastVolatileFlag);
			this.groupBoxFlags.Controls.Add(this.mediaCtrlVolatileFlags);
			this.groupBoxFlags.Controls.Add(this.mediaCtrlFlags);
			this.groupBoxFlags.Controls.Add(this.labelFlagsVolatileUp);
			this.groupBoxFlags.Location = new System.Drawing.Point(10, 329);
			this.groupBoxFlags.Name = "groupBoxFlags";
			this.groupBoxFlags.Size = new System.Drawing.Size(421, 143);
			this.groupBoxFlags.TabIndex = 5;
			this.groupBoxFlags.TabStop = false;
			this.groupBoxFlags.Text = "Flags";
			// 
			// boolInVolatileFlags
			// 
			this.boolInVolatileFlags.LabelText = "Volatile Flags";
			this.boolInVolatileFlags.Location = new System.Drawing.Point(24, 25);
			this.boolInVolatileFlags.Name = "boolInVolatileFlags";
			this.boolInVolatileFlags.Size = new System.Drawing.Size(111, 18);
			this.boolInVolatileFlags.TabIndex = 19;
			this.boolInVolatileFlags.Value = null;
			this.boolInVolatileFlags.BoolChange += new BoolChangeEventDelegate(this.boolInVolatileFlags_BoolChange);
			// 
			// intInputCtrlLastVolatileFlag
			// 
			this.intInputCtrlLastVolatileFlag.LabelText = "Last Volatile Flag  :";
			this.intInputCtrlLastVolatileFlag.Location = new System.Drawing.Point(24, 46);
			this.intInputCtrlLastVolatileFlag.Name = "intInputCtrlLastVolatileFlag";
			this.intInputCtrlLastVolatileFlag.Size = new System.Drawing.Size(179, 25);
			this.intInputCtrlLastVolatileFlag.TabIndex = 20;
			// 
			// mediaCtrlVolatileFlags
			// 
			this.mediaCtrlVolatileFlags.LabelText = "Volatile Flags :";
			this.mediaCtrlVolatileFlags.Location = new System.Drawing.Point(20, 82);
			this.mediaCtrlVolatileFlags.Media = null;
			this.mediaCtrlVolatileFlags.Name = "mediaCtrlVolatileFlags";
			this.mediaCtrlVolatileFlags.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlVolatileFlags.TabIndex = 21;
			// 
			// mediaCtrlFlags
			// 
			this.mediaCtrlFlags.LabelText = "Non-Volatile Flags :";
			this.mediaCtrlFlags.Location = new System.Drawing.Point(20, 104);
			this.mediaCtrlFlags.Media = null;
			this.mediaCtrlFlags.Name = "mediaCtrlFlags";
			this.mediaCtrlFlags.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlFlags.TabIndex = 22;
			// 
			// labelFlagsVolatileUp
			// 
			this.labelFlagsVolatileUp.Location = new System.Drawing.Point(209, 36);
			this.labelFlagsVolatileUp.Name = "labelFlagsVolatileUp";
			this.labelFlagsVolatileUp.Size = new System.Drawing.Size(188, 41);
			this.labelFlagsVolatileUp.TabIndex = 18;
			this.labelFlagsVolatileUp.Text = "Flags up to this address are volatile and are set to zero at start-up.";
			this.labelFlagsVolatileUp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBoxTimersCounters
			// 
			this.groupBoxTimersCounters.Controls.Add(this.intInputCtrlLastTimer);
			this.groupBoxTimersCounters.Controls.Add(this.intInputCtrlTimerTimebase);
			this.groupBoxTimersCounters.Controls.Add(this.mediaCtrlTimers);
			this.groupBoxTimersCounters.Controls.Add(this.mediaCtrlCounters);
			this.groupBoxTimersCounters.Controls.Add(this.labelTimeBaseRange);
			this.groupBoxTimersCounters.Controls.Add(this.labelCountersBegin);
			this.groupBoxTimersCounters.Location = new System.Drawing.Point(10, 188);
			this.groupBoxTimersCounters.Name = "groupBoxTimersCounters";
			this.groupBoxTimersCounters.Size = new System.Drawing.Size(421, 134);
			this.groupBoxTimersCounters.TabIndex = 6;
			this.groupBoxTimersCounters.TabStop = false;
			this.groupBoxTimersCounters.Text = "Timers and Counters";
			// 
			// intInputCtrlLastTimer
			// 
			this.intInputCtrlLastTimer.LabelText = "Last Timer  :";
			this.intInputCtrlLastTimer.Location = new System.Drawing.Point(24, 23);
			this.intInputCtrlLastTimer.Name = "intInputCtrlLastTimer";
			this.intInputCtrlLastTimer.Size = new System.Drawing.Size(174, 21);
			this.intInputCtrlLastTimer.TabIndex = 16;
			// 
			// intInputCtrlTimerTimebase
			// 
			this.intInputCtrlTimerTimebase.LabelText = "Timer Timebase  :";
			this.intInputCtrlTimerTimebase.Location = new System.Drawing.Point(24, 46);
			this.intInputCtrlTimerTimebase.Name = "intInputCtrlTimerTimebase";
			this.intInputCtrlTimerTimebase.Size = new System.Drawing.Size(174, 21);
			this.intInputCtrlTimerTimebase.TabIndex = 17;
			// 
			// mediaCtrlTimers
			// 
			this.mediaCtrlTimers.LabelText = "Timers :";
			this.mediaCtrlTimers.Location = new System.Drawing.Point(20, 78);
			this.mediaCtrlTimers.Media = null;
			this.mediaCtrlTimers.Name = "mediaCtrlTimers";
			this.mediaCtrlTimers.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlTimers.TabIndex = 18;
			// 
			// mediaCtrlCounters
			// 
			this.mediaCtrlCounters.LabelText = "Counters :";
			this.mediaCtrlCounters.Location = new System.Drawing.Point(20, 100);
			this.mediaCtrlCounters.Media = null;
			this.mediaCtrlCounters.Name = "mediaCtrlCounters";
			this.mediaCtrlCounters.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlCounters.TabIndex = 19;
			// 
			// labelTimeBaseRange
			// 
			this.labelTimeBaseRange.Location = new System.Drawing.Point(205, 49);
			this.labelTimeBaseRange.Name = "labelTimeBaseRange";
			this.labelTimeBaseRange.Size = new System.Drawing.Size(89, 13);
			this.labelTimeBaseRange.TabIndex = 14;
			this.labelTimeBaseRange.Text = "(10 - 10'000 ms)";
			// 
			// labelCountersBegin
			// 
			this.labelCountersBegin.Location = new System.Drawing.Point(204, 17);
			this.labelCountersBegin.Name = "labelCountersBegin";
			this.labelCountersBegin.Size = new System.Drawing.Size(192, 31);
			this.labelCountersBegin.TabIndex = 15;
			this.labelCountersBegin.Text = "Counters begin after this address.";
			this.labelCountersBegin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBoxRegistersTextsDBs
			// 
			this.groupBoxRegistersTextsDBs.Controls.Add(this.mediaCtrlRegisters);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.mediaCtrlTexts);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.mediaCtrlDBs);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.mediaCtrlRAMTexts);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.mediaCtrlRAMDBs);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.labelFree);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.labelUsed);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.labelLastAddress);
			this.groupBoxRegistersTextsDBs.Controls.Add(this.labelFirstAddress);
			this.groupBoxRegistersTextsDBs.Location = new System.Drawing.Point(10, 6);
			this.groupBoxRegistersTextsDBs.Name = "groupBoxRegistersTextsDBs";
			this.groupBoxRegistersTextsDBs.Size = new System.Drawing.Size(421, 176);
			this.groupBoxRegistersTextsDBs.TabIndex = 0;
			this.groupBoxRegistersTextsDBs.TabStop = false;
			this.groupBoxRegistersTextsDBs.Text = "Registers, Texts and Data Blocks";
			this.groupBoxRegistersTextsDBs.Enter += new System.EventHandler(this.groupBoxDynamicSpace_Enter);
			// 
			// labelFirstAddress
			// 
			this.labelFirstAddress.Location = new System.Drawing.Point(148, 20);
			this.labelFirstAddress.Name = "labelFirstAddress";
			this.labelFirstAddress.Size = new System.Drawing.Size(54, 31);
			this.labelFirstAddress.TabIndex = 0;
			this.labelFirstAddress.Text = "First Address";
			this.labelFirstAddress.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// labelLastAddress
			// 
			this.labelLastAddress.Location = new System.Drawing.Point(203, 20);
			this.labelLastAddress.Name = "labelLastAddress";
			this.labelLastAddress.Size = new System.Drawing.Size(54, 31);
			this.labelLastAddress.TabIndex = 0;
			this.labelLastAddress.Text = "Last Address";
			this.labelLastAddress.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// labelUsed
			// 
			this.labelUsed.Location = new System.Drawing.Point(265, 20);
			this.labelUsed.Name = "labelUsed";
			this.labelUsed.Size = new System.Drawing.Size(60, 31);
			this.labelUsed.TabIndex = 0;
			this.labelUsed.Text = "Used";
			this.labelUsed.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// labelFree
			// 
			this.labelFree.Location = new System.Drawing.Point(334, 20);
			this.labelFree.Name = "labelFree";
			this.labelFree.Size = new System.Drawing.Size(60, 31);
			this.labelFree.TabIndex = 0;
			this.labelFree.Text = "Free";
			this.labelFree.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// mediaCtrlRAMDBs
			// 
			this.mediaCtrlRAMDBs.LabelText = "RAM Data Blocks :";
			this.mediaCtrlRAMDBs.Location = new System.Drawing.Point(21, 142);
			this.mediaCtrlRAMDBs.Media = null;
			this.mediaCtrlRAMDBs.Name = "mediaCtrlRAMDBs";
			this.mediaCtrlRAMDBs.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlRAMDBs.TabIndex = 9;
			// 
			// mediaCtrlRAMTexts
			// 
			this.mediaCtrlRAMTexts.LabelText = "RAM Texts :";
			this.mediaCtrlRAMTexts.Location = new System.Drawing.Point(21, 120);
			this.mediaCtrlRAMTexts.Media = null;
			this.mediaCtrlRAMTexts.Name = "mediaCtrlRAMTexts";
			this.mediaCtrlRAMTexts.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlRAMTexts.TabIndex = 8;
			// 
			// mediaCtrlDBs
			// 
			this.mediaCtrlDBs.LabelText = "Data Blocks :";
			this.mediaCtrlDBs.Location = new System.Drawing.Point(21, 98);
			this.mediaCtrlDBs.Media = null;
			this.mediaCtrlDBs.Name = "mediaCtrlDBs";
			this.mediaCtrlDBs.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlDBs.TabIndex = 7;
			// 
			// mediaCtrlTexts
			// 
			this.mediaCtrlTexts.LabelText = "Texts :";
			this.mediaCtrlTexts.Location = new System.Drawing.Point(21, 76);
			this.mediaCtrlTexts.Media = null;
			this.mediaCtrlTexts.Name = "mediaCtrlTexts";
			this.mediaCtrlTexts.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlTexts.TabIndex = 6;
			// 
			// mediaCtrlRegisters
			// 
			this.mediaCtrlRegisters.LabelText = "Registers :";
			this.mediaCtrlRegisters.Location = new System.Drawing.Point(21, 54);
			this.mediaCtrlRegisters.Media = null;
			this.mediaCtrlRegisters.Name = "mediaCtrlRegisters";
			this.mediaCtrlRegisters.Size = new System.Drawing.Size(379, 23);
			this.mediaCtrlRegisters.TabIndex = 5;
			// 
			// MediaAllocationDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(443, 511);
			this.Controls.Add(this.groupBoxTimersCounters);
			this.Controls.Add(this.groupBoxFlags);
			this.Controls.Add(this.buttonSetDefaults);
			this.Controls.Add(this.groupBoxRegistersTextsDBs);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MediaAllocationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Dynamic Media Allocation";
			this.Load += new System.EventHandler(this.MediaAllocationDialog_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MediaAllocationDialog_HelpRequested);
			this.groupBoxFlags.ResumeLayout(false);
			this.groupBoxTimersCounters.ResumeLayout(false);
			this.groupBoxRegistersTextsDBs.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
