/*
 * Edits one integer parameter held in an IntValueDescription through a single integer box. The
 * Value setter loads the description and copies its Value into the box. GetValue checks the box
 * against the description and writes the box value back only when the check succeeds. Enabled
 * toggles only the box: disabling saves the box value into the description and blanks the box, and
 * enabling reloads it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ElveRo.PG5.DynamicMediaAllocation;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.DynamicMediaAllocationDialog
{
	/// <summary> 
	/// Summary description for IntegerInputControl
	/// </summary>
	public class IntegerInputControl : System.Windows.Forms.UserControl, IMediaControl, ILanguage
	{
		/// <summary>
		/// Assigned only through Value, which ignores null. SetEnabled, SetDefault and GetValue all
		/// dereference it, so Value must be set before any of them runs.
		/// </summary>
		private IntValueDescription intValue;
		private LanguageManager languageManager;
		private System.Windows.Forms.Label label;
		private Syncfusion.Windows.Forms.Tools.IntegerTextBox intText;

		private bool bEnabled = true;

		/// <summary>
		/// This control is in charge to manage various values of a parameter.
		/// </summary>
		public IntegerInputControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Initialize language property
			SetLanguage();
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
		/// Integer value description to control
		/// </summary>
		[Browsable(false)]
		public IntValueDescription Value
		{
			set
			{
				if (value != null)
				{
					intValue = value;
					SetValue();
				}
			}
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
				SetEnabled();
			}
		}
		
		/// <summary>
		/// Update media allocation control
		/// </summary>
		private void SetEnabled()
		{
			if (bEnabled)
			{
				intText.Enabled = true;

				// Get values from static
				SetValue();
			}
			else
			{
				// Saves what was typed before the box is blanked, so re-enabling restores it
				// through SetValue; e.g. the box shows 12, disabling stores 12, and enabling shows
				// 12 again.
				intValue.Value = (int)intText.IntegerValue;
				intText.Text = string.Empty;
				intText.Enabled = false;
			}
		}

		/// <summary>
		/// Update media allocation control
		/// </summary>
		private void SetValue()
		{
			// The int widens to the box's long IntegerValue; reads elsewhere cast back to int,
			// which cannot overflow within the designer's 0 to 99999 limit.
			intText.IntegerValue = intValue.Value;					
		}

		/// <summary>
		/// Set defaut media allocation
		/// </summary>
		public void SetDefault()
		{
			// While enabled, the default goes only into the box and reaches intValue after
			// GetValue succeeds. While disabled the box is blank, so the default is written to the
			// model and shown on re-enable.
			if (Enabled)
			{
				intText.IntegerValue = intValue.DefaultValue;
			}
			else
			{
				intValue.Value = intValue.DefaultValue;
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

			// A disabled control skips the check and returns Success with an empty message,
			// leaving intValue as stored.
			if (Enabled)
			{
				// Valid media allocation control
				status = intValue.IsValid((int)intText.IntegerValue);

				if (status == ValidationResult.Success)
				{					
					// If valid, Get media allocation values and set it 
					intValue.Value = (int)intText.IntegerValue;
				}
				else
				{
					// If invalid get message error
					sMessage = 
						string.Format(languageManager.GetMessage("@IntegerCtrl_IntegerBetween"),									 
						intValue.Range.FirstValue, 
						intValue.Range.LastValue);

					// On failure intValue is unchanged, and the text is selected and focused so
					// the user can retype it.
					intText.SelectAll();
					intText.Focus();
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
			// Disables only the box and leaves bEnabled true, so GetValue still checks and stores
			// the box contents.
			intText.Enabled = false;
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
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.intText = new Syncfusion.Windows.Forms.Tools.IntegerTextBox();
			((System.ComponentModel.ISupportInitialize)(this.intText)).BeginInit();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(2, 4);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(129, 13);
			this.label.TabIndex = 0;
			this.label.Text = "Text  :";
			// 
			// intText
			// 
			this.intText.IntegerValue = ((long)(0));
			this.intText.Location = new System.Drawing.Point(133, 1);
			this.intText.MaxLength = 5;
			this.intText.MaxValue = ((long)(99999));
			this.intText.MinValue = ((long)(0));
			this.intText.Name = "intText";
			this.intText.NegativeInputPendingOnSelectAll = false;
			this.intText.NullString = "";
			this.intText.NumberGroupSeparator = "";
			this.intText.Size = new System.Drawing.Size(37, 20);
			this.intText.TabIndex = 1;
			this.intText.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// IntegerInputControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label);
			this.Controls.Add(this.intText);
			this.Name = "IntegerInputControl";
			this.Size = new System.Drawing.Size(176, 24);
			((System.ComponentModel.ISupportInitialize)(this.intText)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
