using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ElveRo.PG5.DynamicMediaAllocation;

namespace ElveRo.PG5.DynamicMediaAllocationDialog
{
	/// <summary>
	/// Summary description for BoolInputControl.
	/// </summary>
	public class BoolInputControl : UserControl, IMediaControl
	{
		public event BoolChangeEventDelegate BoolChange;

		private BoolValueDescription boolValue;
		private CheckBox checkBox;
	
		public BoolInputControl()
		{
			InitializeComponent();
		}

		public string LabelText
		{
			set
			{
				checkBox.Text = value;
			}

			get
			{
				return checkBox.Text;
			}
		}

		[ Browsable( false ) ]  
		public BoolValueDescription Value
		{
			set
			{
				if( value != null ) 
				{
					boolValue = value;

					SetValue();
				}
			}

			get
			{
				if( boolValue != null ) 
				{
					boolValue.Value = checkBox.Checked;
				}
				return boolValue;
			}
		}

		private void SetValue()
		{
			checkBox.Checked = boolValue.Value;
		}

		private void checkBox_Click(object sender, EventArgs e)
		{
			// has to be checked since the onchange event occcurs shortly before the click event
			if (checkBox.Checked != boolValue.Value)
			{
				boolValue.Value = checkBox.Checked;
				if (BoolChange != null)
				{
					BoolChange(sender, e);
				}
			}
		}

		//
		// IMediaControl
		//
		public void SetDefault()
		{
			if (checkBox.Checked != boolValue.DefaultValue)
			{
				checkBox.Checked =  boolValue.DefaultValue;
				if( BoolChange != null ) 
				{
					BoolChange( null, null );
				}
			}
		}

		/// <summary>
		/// Gets the value from the child control for the BoolValueDescription
		/// and copies it into the BoolValueDescription
		/// </summary>
		public ValidationResult GetValue(out string sMessage)
		{
			sMessage = string.Empty;
			// nothing to do since this dialog has no error checks (yet)

			boolValue.Value = checkBox.Checked;

			// this dialog never has error checks yet
			return ValidationResult.Ok;
		}

		public void SetReadOnly()
		{
			checkBox.Enabled = false;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.checkBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBox
			// 
			this.checkBox.Location = new System.Drawing.Point(3, 1);
			this.checkBox.Name = "checkBox";
			this.checkBox.Size = new System.Drawing.Size(180, 17);
			this.checkBox.TabIndex = 17;
			this.checkBox.Text = "Text";
			this.checkBox.UseVisualStyleBackColor = true;
			this.checkBox.Click += new System.EventHandler(this.checkBox_Click);
			// 
			// BoolInputControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.checkBox);
			this.Name = "BoolInputControl";
			this.Size = new System.Drawing.Size(188, 21);
			this.ResumeLayout(false);

		}
	}
}
