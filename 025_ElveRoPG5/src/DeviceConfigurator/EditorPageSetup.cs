/*
 * Lets the user choose the print font and how device, card and module properties are printed,
 * adding these choices to the shared page setup dialog. The caller assigns a
 * TESpecificPrintSettings object through SpecificSettings before showing the dialog. On Load, the
 * font name of its first paragraph format and its two hide flags are copied into the font combo
 * and the three radio buttons. On OK, the choices are written back into that same object before
 * the base OK handler runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using ElveRo.PG5.Printing;
using System.Drawing;
using System.Drawing.Text;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Page setup dialog of the device configurator.
	/// </summary>
	public class EditorPageSetup : CustomPageSetupDialog
	{
		private System.Windows.Forms.Label labelConfigurationFont;
		private System.Windows.Forms.Label labelPrintProperties;
		private System.Windows.Forms.RadioButton BtnPrintNoProperties;
		private System.Windows.Forms.RadioButton BtnPrintOnlyEnabledProperties;
		private System.Windows.Forms.RadioButton BtnPrintAllProperties;
		private Syncfusion.Windows.Forms.Tools.FontComboBox fontComboBox1;
		private System.Windows.Forms.Label labelPrintFont;
		private System.Windows.Forms.Label labelDeviceCardModuleProperties;
		private System.Windows.Forms.Label labPrintFont;

		private const string sHELPTOPIC_CONTENTS = "TPC_DC_PrintSettingsContent";

		/// <summary>
		/// Must be assigned before the dialog loads, because the Load handler reads it and its
		/// first paraList entry with no null check.
		/// </summary>
		private TESpecificPrintSettings specificSettings;

		public EditorPageSetup()
		{
			InitializeComponent();
			SetLanguage(); // <- Set the language !

		}

		public TESpecificPrintSettings SpecificSettings
		{
			get
			{return specificSettings;}
			set
			{specificSettings = value;}
		}

		/// <summary>
		/// The radio buttons share a panel, so they are exclusive and the last one set to true
		/// wins. With both flags false, "all" stays selected. With only bHideDisabled set, "only
		/// enabled" is selected. With both flags true, "none" is selected.
		/// </summary>
		private void DisplaySpecificSettings()
		{
			//Retrieve the font to be used for printing
			ParagraphFormat printFont = specificSettings.paraList[0];
			
			//Set the fontComboBox1 to the font used for printing 
			fontComboBox1.Text = printFont.font.Name;

			//Only print all the properties dialog choice (No other actually)
			BtnPrintAllProperties.Checked = true;
			//Only print the enabled properties dialog choice
			BtnPrintOnlyEnabledProperties.Checked = specificSettings.bHideDisabled;
			//Do not print the properties dialog choice
			BtnPrintNoProperties.Checked = specificSettings.bHideProperties;
		}

		private void EditorPageSetup_Load(object sender, System.EventArgs e)
		{	
			//Initialize the dialog
			DisplaySpecificSettings();
		}

        protected override void btn_Ok_Click(object sender, System.EventArgs e)
        {
            //Update the font used for printing
            ParagraphFormat printFont = specificSettings.paraList[0];
            // An empty combo text leaves the font unchanged. Otherwise only the family changes and
            // the old size, style and unit are kept, so a 10 pt bold font stays 10 pt bold in the
            // new family.
            if (fontComboBox1.Text.Length > 0)
                printFont.font = new Font(fontComboBox1.Text, printFont.font.Size, printFont.font.Style, printFont.font.Unit);

            //Update the other properties define in the dialog
            specificSettings.bHideDisabled = BtnPrintOnlyEnabledProperties.Checked;
            specificSettings.bHideProperties = BtnPrintNoProperties.Checked;
            // The settings object is updated before the base handler runs, so it already holds the
            // new choices at that point.
            base.btn_Ok_Click(sender, e);
        }
        protected override void ShowHelpOnContents()
        {
            //Help managment
            helpManager.ShowTopic(this, sHELPTOPIC_CONTENTS);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Initialize
		private void InitializeComponent()
		{
            this.labelConfigurationFont = new System.Windows.Forms.Label();
            this.labelPrintProperties = new System.Windows.Forms.Label();
            this.BtnPrintAllProperties = new System.Windows.Forms.RadioButton();
            this.BtnPrintOnlyEnabledProperties = new System.Windows.Forms.RadioButton();
            this.BtnPrintNoProperties = new System.Windows.Forms.RadioButton();
            this.fontComboBox1 = new Syncfusion.Windows.Forms.Tools.FontComboBox();
            this.labelPrintFont = new System.Windows.Forms.Label();
            this.labelDeviceCardModuleProperties = new System.Windows.Forms.Label();
            this.labPrintFont = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.fontComboBox1);
            this.panel1.Controls.Add(this.BtnPrintNoProperties);
            this.panel1.Controls.Add(this.BtnPrintOnlyEnabledProperties);
            this.panel1.Controls.Add(this.BtnPrintAllProperties);
            this.panel1.Controls.Add(this.labelPrintProperties);
            this.panel1.Controls.Add(this.labelConfigurationFont);
            this.panel1.Size = new System.Drawing.Size(314, 228);
            // 
            // labelConfigurationFont
            // 
            this.labelConfigurationFont.AutoSize = true;
            this.labelConfigurationFont.Location = new System.Drawing.Point(10, 108);
            this.labelConfigurationFont.Name = "labelConfigurationFont";
            this.labelConfigurationFont.Size = new System.Drawing.Size(155, 13);
            this.labelConfigurationFont.TabIndex = 8;
            this.labelConfigurationFont.Text = "Device configuration print front:";
            // 
            // labelPrintProperties
            // 
            this.labelPrintProperties.AutoSize = true;
            this.labelPrintProperties.Location = new System.Drawing.Point(10, 9);
            this.labelPrintProperties.Name = "labelPrintProperties";
            this.labelPrintProperties.Size = new System.Drawing.Size(183, 13);
            this.labelPrintProperties.TabIndex = 10;
            this.labelPrintProperties.Text = "Device, cards and module properties:";
            // 
            // BtnPrintAllProperties
            // 
            this.BtnPrintAllProperties.AutoSize = true;
            this.BtnPrintAllProperties.Location = new System.Drawing.Point(56, 29);
            this.BtnPrintAllProperties.Name = "BtnPrintAllProperties";
            this.BtnPrintAllProperties.Size = new System.Drawing.Size(108, 17);
            this.BtnPrintAllProperties.TabIndex = 13;
            this.BtnPrintAllProperties.TabStop = true;
            this.BtnPrintAllProperties.Text = "Print all properties";
            this.BtnPrintAllProperties.UseVisualStyleBackColor = true;
            // 
            // BtnPrintOnlyEnabledProperties
            // 
            this.BtnPrintOnlyEnabledProperties.AutoSize = true;
            this.BtnPrintOnlyEnabledProperties.Location = new System.Drawing.Point(56, 52);
            this.BtnPrintOnlyEnabledProperties.Name = "BtnPrintOnlyEnabledProperties";
            this.BtnPrintOnlyEnabledProperties.Size = new System.Drawing.Size(158, 17);
            this.BtnPrintOnlyEnabledProperties.TabIndex = 13;
            this.BtnPrintOnlyEnabledProperties.TabStop = true;
            this.BtnPrintOnlyEnabledProperties.Text = "Print only enabled properties";
            this.BtnPrintOnlyEnabledProperties.UseVisualStyleBackColor = true;
            // 
            // BtnPrintNoProperties
            // 
            this.BtnPrintNoProperties.AutoSize = true;
            this.BtnPrintNoProperties.Location = new System.Drawing.Point(56, 75);
            this.BtnPrintNoProperties.Name = "BtnPrintNoProperties";
            this.BtnPrintNoProperties.Size = new System.Drawing.Size(129, 17);
            this.BtnPrintNoProperties.TabIndex = 13;
            this.BtnPrintNoProperties.TabStop = true;
            this.BtnPrintNoProperties.Text = "Do not print properties";
            this.BtnPrintNoProperties.UseVisualStyleBackColor = true;
            // 
            // fontComboBox1
            // 
            this.fontComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fontComboBox1.FormattingEnabled = true;
            this.fontComboBox1.ItemHeight = 15;
            this.fontComboBox1.Location = new System.Drawing.Point(56, 135);
            this.fontComboBox1.Name = "fontComboBox1";
            this.fontComboBox1.Size = new System.Drawing.Size(204, 21);
            this.fontComboBox1.TabIndex = 14;
            // 
            // labelPrintFont
            // 
            this.labelPrintFont.AutoSize = true;
            this.labelPrintFont.Location = new System.Drawing.Point(10, 9);
            this.labelPrintFont.Name = "labelPrintFont";
            this.labelPrintFont.Size = new System.Drawing.Size(183, 13);
            this.labelPrintFont.TabIndex = 10;
            this.labelPrintFont.Text = "Device, cards and module properties:";
            // 
            // labelDeviceCardModuleProperties
            // 
            this.labelDeviceCardModuleProperties.AutoSize = true;
            this.labelDeviceCardModuleProperties.Location = new System.Drawing.Point(10, 108);
            this.labelDeviceCardModuleProperties.Name = "labelDeviceCardModuleProperties";
            this.labelDeviceCardModuleProperties.Size = new System.Drawing.Size(155, 13);
            this.labelDeviceCardModuleProperties.TabIndex = 8;
            this.labelDeviceCardModuleProperties.Text = "Device configuration print front:";
            // 
            // labPrintFont
            // 
            this.labPrintFont.AutoSize = true;
            this.labPrintFont.Location = new System.Drawing.Point(10, 108);
            this.labPrintFont.Name = "labPrintFont";
            this.labPrintFont.Size = new System.Drawing.Size(155, 13);
            this.labPrintFont.TabIndex = 8;
            this.labPrintFont.Text = "Device configuration print front:";
            // 
            // EditorPageSetup
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(376, 432);
            this.HelpButton = false;
            this.Name = "EditorPageSetup";
            this.Text = "Print Setup";
            this.Load += new System.EventHandler(this.EditorPageSetup_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
