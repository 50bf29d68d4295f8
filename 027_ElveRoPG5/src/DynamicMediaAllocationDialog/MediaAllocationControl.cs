/*
 * Edits a register address range held in a MediaAllocation through two integer boxes, and shows
 * how many registers are used and free. The Media setter loads the range and the used count into
 * the controls, and every edit of either box recomputes the free count. GetValue checks the typed
 * range against the allocation and stores it only on success. Otherwise it builds a localized
 * message and focuses the box at fault. Enabled toggles only the boxes: disabling saves their
 * values into the allocation and blanks every field, and enabling reloads them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ElveRo.PG5.DynamicMediaAllocation;
using ElveRo.PG5.LanguageManagement;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.DynamicMediaAllocationDialog
{
	/// <summary> 
	/// Summary description for MediaAllocationControl
	/// </summary>
	public class MediaAllocationControl : System.Windows.Forms.UserControl, IMediaControl, ILanguage
	{
		/// <summary>
		/// Set only through Media, which ignores null. SetEnable, SetDefault, GetValue and the
		/// TextChanged handler all dereference it, so Media must be assigned before any of them
		/// runs.
		/// </summary>
		private MediaAllocation mediaAllocation;
		private LanguageManager languageManager;
		private System.Windows.Forms.Label labelFree;
		private System.Windows.Forms.Label labelUsed;
		private System.Windows.Forms.Label label;
		private Syncfusion.Windows.Forms.Tools.IntegerTextBox intTextLastAddress;
		private Syncfusion.Windows.Forms.Tools.IntegerTextBox intTextFirstAddress;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private bool bEnabled = true;

		/// <summary>
		/// This control is in charge to manage various media allocation, it defines the range of available 
		/// registers to be able to map symbol of the project.
		/// </summary>
		public MediaAllocationControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Initialize language property
			SetLanguage();
		}

		/// <summary>
		/// Enable or disable this control to get choice of manualy media allocation choice
		/// </summary>
		public bool Enabled
		{
			get
			{
				return this.bEnabled;
			}
			set
			{
				bEnabled = value;
				SetEnable();
			}
		}

		/// <summary>
		/// CPU Name of control
		/// </summary>
		public string LabelText
		{
			get
			{
				return label.Text;
			}
			set
			{
				label.Text = value;
			}
		}

		/// <summary>
		/// Dynamic media allocation to control
		/// </summary>
		[Browsable(false)]
		public MediaAllocation Media
		{
			get
			{
				return mediaAllocation;
			}
			set
			{
				if (value != null)
				{
					mediaAllocation = value;
					SetMedia();
				}
			}
		}

		/// <summary>
		/// Update media allocation control
		/// </summary>
		private void SetMedia()
		{
			// Get values from static
			intTextFirstAddress.IntegerValue = mediaAllocation.Values.FirstValue;
			intTextLastAddress.IntegerValue  = mediaAllocation.Values.LastValue;
			
			// A Used of -1 marks an unknown count, and both labels then show the localized unknown
			// text instead of numbers.
			if (mediaAllocation.Used == -1)
			{
				this.labelUsed.Text = languageManager.GetMessage("@MediaCtrl_Unknown");			
				this.labelFree.Text = languageManager.GetMessage("@MediaCtrl_Unknown");	
			}
			else
			{
				this.labelUsed.Text		  = mediaAllocation.Used.ToString();
				// Free is LastValue minus FirstValue minus Used; e.g. the range 0 to 4000 with 150
				// used shows 3850.
				this.labelFree.Text		  = 
					(mediaAllocation.Values.LastValue - 
					mediaAllocation.Values.FirstValue - 
					mediaAllocation.Used).ToString();
			}
		}

		/// <summary>
		/// Update media allocation control
		/// </summary>
		private void SetEnable()
		{ 
			if (bEnabled)
			{
				intTextFirstAddress.Enabled = true;
				intTextLastAddress.Enabled = true;
				
				// Get values from static
				SetMedia();
			}
			else
			{
				// Stores the typed range before the boxes are blanked, so a later re-enable
				// reloads it through SetMedia.
				mediaAllocation.Values.FirstValue = (int) intTextFirstAddress.IntegerValue;
				mediaAllocation.Values.LastValue  = (int) intTextLastAddress.IntegerValue;

				intTextFirstAddress.Text = string.Empty;
				intTextLastAddress.Text = string.Empty;

				intTextFirstAddress.Enabled = false;
				intTextLastAddress.Enabled = false;

				// Cleared after the boxes are blanked because blanking raises TextChanged, which
				// would otherwise leave a recomputed free count in labelFree.
				labelUsed.Text = string.Empty;				
				labelFree.Text = string.Empty;				
			}
		}

		/// <summary>
		/// Set defaut media allocation
		/// </summary>
		public void SetDefault()
		{
			// While enabled, the defaults go only into the boxes and reach Values after GetValue
			// succeeds. While disabled they are written to Values directly and shown on re-enable.
			if (Enabled)
			{
				intTextFirstAddress.IntegerValue = mediaAllocation.DefaultValues.FirstValue;
				intTextLastAddress.IntegerValue  = mediaAllocation.DefaultValues.LastValue;
			}
			else
			{
				mediaAllocation.Values.FirstValue = mediaAllocation.DefaultValues.FirstValue;
				mediaAllocation.Values.LastValue  = mediaAllocation.DefaultValues.LastValue;
			}
		}

		/// <summary>
		/// Check media allocation values. If invalid get media allocation 
		/// values else change media allocation.
		/// </summary>
		/// <param name="sMessage">If media allocation values not valid contain message</param>
		/// <returns>status of control</returns>
		public ValidationResult GetValue(out string sMessage)
		{	
			sMessage = string.Empty;
			ValidationResult status = ValidationResult.Success;

			// When disabled, no check runs and Success is returned with an empty message.
			if (Enabled)
			{
				// Valid media allocation control
				status = mediaAllocation.IsValid((int)intTextFirstAddress.IntegerValue, 
											     (int)intTextLastAddress.IntegerValue);

				// Each failure status picks the message bounds and the box to focus. First-value
				// errors cite the whole Range. Last-value errors cite the typed first address up
				// to Range.LastValue; e.g. first 100 in a range of 0 to 4000 gives 100 to 4000.
				// Any other status reports ValueNotInRange, prefixed by the label text.
				if (status == ValidationResult.Success)
				{					
					// If valid, Get media allocation values and set it 
					mediaAllocation.Values.FirstValue = (int)intTextFirstAddress.IntegerValue;
					mediaAllocation.Values.LastValue =  (int)intTextLastAddress.IntegerValue;
				}
				else if (status == ValidationResult.InvalidFirstValueFirstRange ||
						 status == ValidationResult.InvalidFirstValueSecondRange)
				{
					// If invalid get message error
					sMessage = string.Format(languageManager.GetMessage("@MediaCtrl_IntegerBetween"),
											 mediaAllocation.Range.FirstValue.ToString(), 
											 mediaAllocation.Range.LastValue.ToString());
					intTextFirstAddress.SelectAll();
					intTextFirstAddress.Focus();
				}
				else if (status == ValidationResult.InvalidLastValueFirstRange ||
						 status == ValidationResult.InvalidLastValueSecondRange ||
						 status == ValidationResult.InvalidLastValueOneSecondLess)
				{
					// If invalid get message error
					sMessage = string.Format(languageManager.GetMessage("@MediaCtrl_IntegerBetween"),
											 intTextFirstAddress.IntegerValue.ToString(), 
											 mediaAllocation.Range.LastValue.ToString());
					intTextLastAddress.SelectAll();
					intTextLastAddress.Focus();
				}
				else
				{
					// The label is trimmed of colons and spaces, so "Registers:" becomes
					// "Registers" before the localized text is appended.
					sMessage = 
						this.LabelText.Trim(new char[]{':', ' '}) +
						string.Format(languageManager.GetMessage("@MediaCtrl_CannotCrossAddress"),
						              mediaAllocation.ValueNotInRange.ToString());

					intTextFirstAddress.SelectAll();
					intTextFirstAddress.Focus();
				}
			}
			
			// Return control status
			return status;
		}

		/// <summary>
		/// Set readonly
		/// </summary>
		public void SetReadOnly()
		{
			// Disables the boxes without touching bEnabled, so GetValue still checks their
			// contents.
			intTextFirstAddress.Enabled= false;
			intTextLastAddress.Enabled = false;
		}

		/// <summary>
		/// Update media allocation control
		/// </summary>
		private void intTextAddress_TextChanged(object sender, System.EventArgs e)
		{
			// Runs on every change to either box, including the blanking done by SetEnable. It
			// computes free space from the typed values rather than the stored range, and a Used
			// of -1 again shows the unknown text.
			if (mediaAllocation.Used == -1)
			{
				this.labelFree.Text		  = languageManager.GetMessage("@MediaCtrl_Unknown");
			}
			else
			{
				this.labelFree.Text		  = 
					(this.intTextLastAddress.IntegerValue - this.intTextFirstAddress.IntegerValue - mediaAllocation.Used).ToString();
			}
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
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is released only on managed disposal, and base disposal
			// always runs.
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
			this.labelFree = new System.Windows.Forms.Label();
			this.labelUsed = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.Label();
			this.intTextLastAddress = new Syncfusion.Windows.Forms.Tools.IntegerTextBox();
			this.intTextFirstAddress = new Syncfusion.Windows.Forms.Tools.IntegerTextBox();
			((System.ComponentModel.ISupportInitialize)(this.intTextLastAddress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.intTextFirstAddress)).BeginInit();
			this.SuspendLayout();
			// 
			// labelFree
			// 
			this.labelFree.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFree.Location = new System.Drawing.Point(313, 2);
			this.labelFree.Name = "labelFree";
			this.labelFree.Size = new System.Drawing.Size(63, 20);
			this.labelFree.TabIndex = 0;
			this.labelFree.Text = "Unknown";
			this.labelFree.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelUsed
			// 
			this.labelUsed.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelUsed.Location = new System.Drawing.Point(243, 2);
			this.labelUsed.Name = "labelUsed";
			this.labelUsed.Size = new System.Drawing.Size(63, 20);
			this.labelUsed.TabIndex = 0;
			this.labelUsed.Text = "Unknown";
			this.labelUsed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(3, 5);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(130, 17);
			this.label.TabIndex = 0;
			this.label.Text = "Registers:";
			// 
			// intTextLastAddress
			// 
			this.intTextLastAddress.IntegerValue = ((long)(4000));
			this.intTextLastAddress.Location = new System.Drawing.Point(192, 2);
			this.intTextLastAddress.MaxLength = 5;
			this.intTextLastAddress.MaxValue = ((long)(99999));
			this.intTextLastAddress.MinValue = ((long)(0));
			this.intTextLastAddress.Name = "intTextLastAddress";
			this.intTextLastAddress.NegativeInputPendingOnSelectAll = false;
			this.intTextLastAddress.NullString = "";
			this.intTextLastAddress.NumberGroupSeparator = "";
			this.intTextLastAddress.Size = new System.Drawing.Size(37, 20);
			this.intTextLastAddress.TabIndex = 2;
			this.intTextLastAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.intTextLastAddress.TextChanged += new System.EventHandler(this.intTextAddress_TextChanged);
			// 
			// intTextFirstAddress
			// 
			this.intTextFirstAddress.IntegerValue = ((long)(0));
			this.intTextFirstAddress.Location = new System.Drawing.Point(137, 2);
			this.intTextFirstAddress.MaxLength = 5;
			this.intTextFirstAddress.MaxValue = ((long)(99999));
			this.intTextFirstAddress.MinValue = ((long)(0));
			this.intTextFirstAddress.Name = "intTextFirstAddress";
			this.intTextFirstAddress.NegativeInputPendingOnSelectAll = false;
			this.intTextFirstAddress.NullString = "";
			this.intTextFirstAddress.NumberGroupSeparator = "";
			this.intTextFirstAddress.Size = new System.Drawing.Size(37, 20);
			this.intTextFirstAddress.TabIndex = 1;
			this.intTextFirstAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.intTextFirstAddress.TextChanged += new System.EventHandler(this.intTextAddress_TextChanged);
			// 
			// MediaAllocationControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelFree);
			this.Controls.Add(this.labelUsed);
			this.Controls.Add(this.label);
			this.Controls.Add(this.intTextLastAddress);
			this.Controls.Add(this.intTextFirstAddress);
			this.Name = "MediaAllocationControl";
			this.Size = new System.Drawing.Size(377, 24);
			((System.ComponentModel.ISupportInitialize)(this.intTextLastAddress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.intTextFirstAddress)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
