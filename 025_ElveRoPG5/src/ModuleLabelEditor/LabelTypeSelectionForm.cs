/*
 * Asks the user to pick one of two label types with radio buttons and reports the choice as the
 * lowercase string "pcd2" or "pcd3". The OK button has DialogResult.OK, so the form closes after
 * buttonOk_Click has stored the choice. The caller then reads LabelType. Help is shown through a
 * HelpManager injected by the caller; without one, both help paths do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.ModuleLabelEditor
{
    /// <summary>
    /// Summary description for LabelTypeSelectionForm.
    /// </summary>
    public class LabelTypeSelectionForm : System.Windows.Forms.Form, ElveRo.PG5.LanguageManagement.ILanguage
    {
        private const string sHELPTOPIC = "TPC_LabelSelectionForm";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxSelectLabelType;
        private System.Windows.Forms.RadioButton radioButtonPCD3;
        private System.Windows.Forms.RadioButton radioButtonPCD2;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonHelp;

        /// <summary>
        /// Stays null until OK is clicked, so LabelType returns null if the form closes some other
        /// way.
        /// </summary>
        private string sLabelType;
        private ElveRo.PG5.LanguageManagement.LanguageManager languageManager = null;
        private ElveRo.PG5.HelpManagement.HelpManager helpManager = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxSelectLabelType = new System.Windows.Forms.GroupBox();
            this.radioButtonPCD3 = new System.Windows.Forms.RadioButton();
            this.radioButtonPCD2 = new System.Windows.Forms.RadioButton();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.groupBoxSelectLabelType.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSelectLabelType
            // 
            this.groupBoxSelectLabelType.Controls.Add(this.radioButtonPCD3);
            this.groupBoxSelectLabelType.Controls.Add(this.radioButtonPCD2);
            this.groupBoxSelectLabelType.Location = new System.Drawing.Point(12, 7);
            this.groupBoxSelectLabelType.Name = "groupBoxSelectLabelType";
            this.groupBoxSelectLabelType.Size = new System.Drawing.Size(200, 80);
            this.groupBoxSelectLabelType.TabIndex = 0;
            this.groupBoxSelectLabelType.TabStop = false;
            this.groupBoxSelectLabelType.Text = "Select label type";
            // 
            // radioButtonPCD3
            // 
            this.radioButtonPCD3.AutoSize = true;
            this.radioButtonPCD3.Location = new System.Drawing.Point(26, 46);
            this.radioButtonPCD3.Name = "radioButtonPCD3";
            this.radioButtonPCD3.Size = new System.Drawing.Size(87, 17);
            this.radioButtonPCD3.TabIndex = 1;
            this.radioButtonPCD3.TabStop = true;
            this.radioButtonPCD3.Text = "PCD3 Labels";
            this.radioButtonPCD3.UseVisualStyleBackColor = true;
            // 
            // radioButtonPCD2
            // 
            this.radioButtonPCD2.AutoSize = true;
            this.radioButtonPCD2.Location = new System.Drawing.Point(26, 23);
            this.radioButtonPCD2.Name = "radioButtonPCD2";
            this.radioButtonPCD2.Size = new System.Drawing.Size(87, 17);
            this.radioButtonPCD2.TabIndex = 0;
            this.radioButtonPCD2.TabStop = true;
            this.radioButtonPCD2.Text = "PCD2 Labels";
            this.radioButtonPCD2.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(140, 99);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(72, 25);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new System.Drawing.Point(12, 99);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(72, 25);
            this.buttonHelp.TabIndex = 2;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // LabelTypeSelectionForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(227, 136);
            this.ControlBox = false;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.groupBoxSelectLabelType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LabelTypeSelectionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Label Type";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LabelTypeSelectionForm_HelpRequested);
            this.groupBoxSelectLabelType.ResumeLayout(false);
            this.groupBoxSelectLabelType.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        public LabelTypeSelectionForm()
        {
            InitializeComponent();
            SetLanguage();
        } //LabelTypeSelectionForm()

        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            // Defaults to "pcd3", so the result is "pcd3" if neither radio button is checked.
            sLabelType = "pcd3";
            if (radioButtonPCD2.Checked == true)
            {
                sLabelType = "pcd2";
            }
        } // buttonOk_Click()

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            if (helpManager == null)
            {
                return;
            }
            // Both the Help button and F1 use the same topic constant, so the two paths always
            // open the same page.
            helpManager.ShowTopic(this, sHELPTOPIC);    
        } // buttonHelp_Click()

        private void LabelTypeSelectionForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            if (helpManager == null)
            {
                return;
            }
            helpManager.ShowTopic(this, sHELPTOPIC);
            // Marked handled only when a topic was actually shown. With no HelpManager, the F1
            // request passes on to the parent.
            hlpevent.Handled = true;
        } // LabelTypeSelectionForm_HelpRequested()

        public string LabelType
        {
            get { return sLabelType; }
        }
        public ElveRo.PG5.HelpManagement.HelpManager HelpManager
        {
            // Write-only. Assign it before showing the form, or the help actions do nothing.
            set { helpManager = value; }
        }
        public void SetLanguage()
        {
            // The manager is created once and reused, so calling SetLanguage again only reapplies
            // the texts to the controls.
            if (languageManager == null)
            {
                languageManager = new ElveRo.PG5.LanguageManagement.LanguageManager(this);
            }
            languageManager.SetControlLanguage(this);

        }  //SetLanguage()        
    }
}
