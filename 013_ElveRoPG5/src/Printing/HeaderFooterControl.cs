/*
 * A user control that edits one header or footer: three SubstituteSymbol boxes hold the left,
 * center and right text, a checkbox holds the separator flag and a button picks the font.
 * Assigning Configuration copies that object into the controls and builds a Font from it. Reading
 * Configuration writes the controls back into the same object and returns it, so the caller's
 * instance changes in place. Configuration must be assigned before it is read, since the getter
 * writes into the held object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ElveRo.PG5.Printing
{
	/// <summary>This form is used to setup header and footer</summary>
	public class HeaderFooterControl : System.Windows.Forms.UserControl
	{
		/// <summary>HeaderFooter Configuration</summary>
		private HeaderFooterConfiguration config;

		/// <summary>Header and footer font</summary>
		private Font headFootFont;

		/// <summary>component container instance</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>Button used to change font</summary>
		private System.Windows.Forms.Button buttonFont;
		
		/// <summary>checkbox used to change separator</summary>
		private System.Windows.Forms.CheckBox checkBoxSeparator;

		/// <summary>Subsistute symbol on the left</summary>
		private SubstituteSymbol substituteSymbolLeft;

		/// <summary>Subsistute symbol in the center</summary>
		private SubstituteSymbol substituteSymbolCenter;

		/// <summary>Subsistute symbol on the right</summary>
		private SubstituteSymbol substituteSymbolRight;

		/// <summary>Label on the left</summary>
		private System.Windows.Forms.Label labelLeft;

		/// <summary>Label in the center</summary>
		private System.Windows.Forms.Label labelCenter;

		/// <summary>Label on the right</summary>
		private System.Windows.Forms.Label labelRight;

		/// <summary>Constructor</summary>
		public HeaderFooterControl()
		{
			InitializeComponent();
		}

		/// <summary>Dispose all resources</summary>
		/// <param name="disposing">bool</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (headFootFont != null)
				{
					headFootFont.Dispose();
					headFootFont = null;
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonFont = new System.Windows.Forms.Button();
			this.checkBoxSeparator = new System.Windows.Forms.CheckBox();
			this.substituteSymbolLeft = new SubstituteSymbol();
			this.substituteSymbolCenter = new SubstituteSymbol();
			this.substituteSymbolRight = new SubstituteSymbol();
			this.labelLeft = new System.Windows.Forms.Label();
			this.labelCenter = new System.Windows.Forms.Label();
			this.labelRight = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonFont
			// 
			this.buttonFont.Location = new System.Drawing.Point(159, 121);
			this.buttonFont.Name = "buttonFont";
			this.buttonFont.TabIndex = 5;
			this.buttonFont.Text = "Select font...";
			this.buttonFont.Size = new System.Drawing.Size(133, 23);
			this.buttonFont.Click += new System.EventHandler(this.buttonFont_Click);
			// 
			// checkBoxSeparator
			// 
			this.checkBoxSeparator.Location = new System.Drawing.Point(11, 122);
			this.checkBoxSeparator.Name = "checkBoxSeparator";
			this.checkBoxSeparator.TabIndex = 4;
			this.checkBoxSeparator.Text = "Print separator";
			this.checkBoxSeparator.Size = new System.Drawing.Size(134, 17);
			// 
			// substituteSymbolLeft
			// 
			this.substituteSymbolLeft.Location = new System.Drawing.Point(32, 15);
			this.substituteSymbolLeft.Name = "substituteSymbolLeft";
			this.substituteSymbolLeft.TabIndex = 1;
			this.substituteSymbolLeft.Size = new System.Drawing.Size(243, 24);
			// 
			// substituteSymbolCenter
			// 
			this.substituteSymbolCenter.Location = new System.Drawing.Point(32, 54);
			this.substituteSymbolCenter.Name = "substituteSymbolCenter";
			this.substituteSymbolCenter.TabIndex = 2;
			this.substituteSymbolCenter.Size = new System.Drawing.Size(243, 24);
			// 
			// substituteSymbolRight
			// 
			this.substituteSymbolRight.Location = new System.Drawing.Point(32, 93);
			this.substituteSymbolRight.Name = "substituteSymbolRight";
			this.substituteSymbolRight.TabIndex = 3;
			this.substituteSymbolRight.Size = new System.Drawing.Size(243, 24);
			// 
			// labelLeft
			// 
			this.labelLeft.Location = new System.Drawing.Point(40, 0);
			this.labelLeft.Name = "labelLeft";
			this.labelLeft.TabIndex = 6;
			this.labelLeft.Text = "Left :";
			this.labelLeft.Size = new System.Drawing.Size(51, 15);
			// 
			// labelCenter
			// 
			this.labelCenter.Location = new System.Drawing.Point(40, 39);
			this.labelCenter.Name = "labelCenter";
			this.labelCenter.TabIndex = 7;
			this.labelCenter.Text = "Center :";
			this.labelCenter.Size = new System.Drawing.Size(51, 15);
			// 
			// labelRight
			// 
			this.labelRight.Location = new System.Drawing.Point(40, 78);
			this.labelRight.Name = "labelRight";
			this.labelRight.TabIndex = 8;
			this.labelRight.Text = "Right :";
			this.labelRight.Size = new System.Drawing.Size(96, 15);
			// 
			// HeaderFooterControl
			// 
			this.Controls.Add(this.labelRight);
			this.Controls.Add(this.labelCenter);
			this.Controls.Add(this.labelLeft);
			this.Controls.Add(this.substituteSymbolRight);
			this.Controls.Add(this.substituteSymbolCenter);
			this.Controls.Add(this.substituteSymbolLeft);
			this.Controls.Add(this.buttonFont);
			this.Controls.Add(this.checkBoxSeparator);
			this.Name = "HeaderFooterControl";
			this.Size = new System.Drawing.Size(308, 150);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>Set all configuration parameters</summary>
		private void SetConfiguration()
		{
			this.substituteSymbolLeft.Text = config.sTextLeft;
			this.substituteSymbolCenter.Text = config.sTextCenter;
			this.substituteSymbolRight.Text = config.sTextRight;
			this.checkBoxSeparator.Checked = config.bPrintSeparator;
			// ToFont creates a fresh Font each time a configuration is assigned, and that font is
			// where the font dialog starts.
			if (this.headFootFont != null)
				this.headFootFont.Dispose();
			this.headFootFont = config.textFont.ToFont();
		}

		/// <summary>Get configuration informations</summary>
		private void GetConfiguration()
		{
			this.config.sTextLeft = this.substituteSymbolLeft.Text;
			this.config.sTextCenter = this.substituteSymbolCenter.Text;
			this.config.sTextRight = this.substituteSymbolRight.Text;
			this.config.bPrintSeparator = this.checkBoxSeparator.Checked;
			// Only the family name, size, style and unit of the chosen font reach the
			// configuration.
			config.textFont = new XmlFont(this.headFootFont);
		}

		/// <summary>Font Button click event</summary>
		/// <param name="sender">object</param>
		/// <param name="e">System.EventArgs</param>
		private void buttonFont_Click(object sender, System.EventArgs e)
		{
			using (FontDialog fontDlg = new FontDialog())
			{
				// Preselecting the current font opens the dialog on it; Cancel leaves headFootFont
				// unchanged.
				fontDlg.Font=this.headFootFont;
				if(fontDlg.ShowDialog() == DialogResult.OK)
				{
					Font oldFont = this.headFootFont;
					this.headFootFont=fontDlg.Font;
					if (oldFont != null && !object.ReferenceEquals(oldFont, this.headFootFont))
						oldFont.Dispose();
				}
			}
		}

		/// <summary>Header Footer configuration accessor</summary>
		[Browsable(false)]
		public HeaderFooterConfiguration Configuration
		{
			get
			{
				// The getter syncs from the controls first, so edits made in the control are
				// included without a separate apply step.
				GetConfiguration();
				return config;
			}
			set
			{
				config = value;
				// Assigning the same object again resets the controls from its stored fields,
				// discarding edits not yet read back.
				SetConfiguration();
			}
		}
	}
}
