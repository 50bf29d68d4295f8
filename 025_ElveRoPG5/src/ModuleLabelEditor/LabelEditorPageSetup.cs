/*
 * Adds two label-specific fields to the shared page-setup dialog: the position of the first label
 * on the page and the column to print into. The caller must assign SpecificSettings before the
 * form is shown, because the Load handler copies those settings into the text boxes and hides any
 * field whose parameter is unused. When OK is clicked, each visible field is checked and written
 * back into the same settings object. Only when every check passes is the click handed on to the
 * base dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.Printing;

namespace ElveRo.PG5.ModuleLabelEditor
{
    /// <summary>
    /// Summary description for EditorPageSetup.
    /// </summary>
    internal class LabelEditorPageSetup : CustomPageSetupDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelPositionOfFirstLabel;
        private System.Windows.Forms.TextBox textBoxLabelPosition;
        private System.Windows.Forms.Label labelColumnNumber;
        private System.Windows.Forms.TextBox textBoxColumnNumber;
        /// <summary>
        /// Owned by the caller and edited in place. It stays null until SpecificSettings is
        /// assigned, and Load and OK both read it without a null check.
        /// </summary>
        private LESpecificPrintSettings specificPrintSettings;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPositionOfFirstLabel = new System.Windows.Forms.Label();
            this.textBoxLabelPosition = new System.Windows.Forms.TextBox();
            this.labelColumnNumber = new System.Windows.Forms.Label();
            this.textBoxColumnNumber = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.textBoxColumnNumber);
            this.panel1.Controls.Add(this.labelColumnNumber);
            this.panel1.Controls.Add(this.textBoxLabelPosition);
            this.panel1.Controls.Add(this.labelPositionOfFirstLabel);
            // 
            // labelPositionOfFirstLabel
            // 
            this.labelPositionOfFirstLabel.Location = new System.Drawing.Point(14, 32);
            this.labelPositionOfFirstLabel.Name = "labelPositionOfFirstLabel";
            this.labelPositionOfFirstLabel.Size = new System.Drawing.Size(285, 36);
            this.labelPositionOfFirstLabel.TabIndex = 0;
            this.labelPositionOfFirstLabel.Text = "Position of the first label in the print page (1 to 28) :";
            // 
            // textBoxLabelPosition
            // 
            this.textBoxLabelPosition.Location = new System.Drawing.Point(158, 71);
            this.textBoxLabelPosition.Name = "textBoxLabelPosition";
            this.textBoxLabelPosition.Size = new System.Drawing.Size(28, 20);
            this.textBoxLabelPosition.TabIndex = 1;
            this.textBoxLabelPosition.Text = "1";
            this.textBoxLabelPosition.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelColumnNumber
            // 
            this.labelColumnNumber.Location = new System.Drawing.Point(15, 93);
            this.labelColumnNumber.Name = "labelColumnNumber";
            this.labelColumnNumber.Size = new System.Drawing.Size(284, 36);
            this.labelColumnNumber.TabIndex = 2;
            this.labelColumnNumber.Text = "Column number where labels will be print on the page (1 to 4): ";
            // 
            // textBoxColumnNumber
            // 
            this.textBoxColumnNumber.Location = new System.Drawing.Point(158, 132);
            this.textBoxColumnNumber.Name = "textBoxColumnNumber";
            this.textBoxColumnNumber.Size = new System.Drawing.Size(28, 20);
            this.textBoxColumnNumber.TabIndex = 3;
            this.textBoxColumnNumber.Text = "1";
            this.textBoxColumnNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // LabelEditorPageSetup
            // 
            this.ClientSize = new System.Drawing.Size(377, 431);
            this.Name = "LabelEditorPageSetup";
            this.Text = "Print Setup";
            this.Load += new System.EventHandler(this.EditorPageSetup_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        public LabelEditorPageSetup()
        {
            InitializeComponent();
            // Runs after InitializeComponent so that the translated texts land on controls that
            // already exist.
            SetLanguage();

        } //EditorPageSetup()

        public LESpecificPrintSettings SpecificSettings
        {
            get { return specificPrintSettings; }
            set { specificPrintSettings = value; }
        }
        private void EditorPageSetup_Load(object sender, System.EventArgs e)
        {
            // Runs when the form loads rather than in the constructor, so it picks up
            // SpecificSettings assigned after construction.
            DisplaySpecificSettings();
        }

        protected override void btn_Ok_Click(object sender, System.EventArgs e)
        {
            int newStartPosition = 0;
            // A hidden field is skipped here, so its stored value is left as it was.
            if (specificPrintSettings.StartPositionParameterIsUsed == true)
            {
                int i;
                // TryParse rejects text such as "abc". A value of 0 fails the lower bound, and
                // anything above LE_Global.NumberOfLabelsPerPage fails the upper bound.
                if ((int.TryParse(textBoxLabelPosition.Text, out i) == false) || (i < 1) || (i > LE_Global.NumberOfLabelsPerPage))
                {
                    languageManager.Show(this, "@Print_LabelPositionNotValid", 1, LE_Global.NumberOfLabelsPerPage, "@Print_Content", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    // Returning before base.btn_Ok_Click keeps the dialog open so the user can
                    // correct the entry.
                    return;
                }
                else
                {
                    // StartPosition is written only after the column has been checked too, so
                    // nothing is stored while the dialog remains open.
                    newStartPosition = i;
                }
            }
            if (specificPrintSettings.ColumnNumberParameterIsUsed == true)
            {
                int i;
                // The column range is fixed here at 1 to 4 and does not come from LE_Global.
                if ((int.TryParse(textBoxColumnNumber.Text, out i) == false) || (i < 1) || (i > 4))
                {
                    languageManager.Show(this, "@Print_LabelColumnNumberNotValid", 1, 4, "@Print_Content", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
                else
                {
                    specificPrintSettings.ColumnNumber = i;
                }
            }

            if (specificPrintSettings.StartPositionParameterIsUsed == true)
            {
                specificPrintSettings.StartPosition = newStartPosition;
            }

            // Reached only when both visible fields are valid, so the base dialog's own OK
            // handling runs last.
            base.btn_Ok_Click(sender, e);
        }

        private void DisplaySpecificSettings()
        {
            // Label Start Position
            this.textBoxLabelPosition.Text = specificPrintSettings.StartPosition.ToString();
            // The text box is filled even when it is hidden. Visibility alone decides whether
            // btn_Ok_Click validates the field.
            this.textBoxLabelPosition.Visible = specificPrintSettings.StartPositionParameterIsUsed;
            this.labelPositionOfFirstLabel.Visible = specificPrintSettings.StartPositionParameterIsUsed;

            // Column number
            this.textBoxColumnNumber.Text = specificPrintSettings.ColumnNumber.ToString();
            this.textBoxColumnNumber.Visible = specificPrintSettings.ColumnNumberParameterIsUsed;
            this.labelColumnNumber.Visible = specificPrintSettings.ColumnNumberParameterIsUsed;
        }

        protected override void ShowHelpOnContents()
        {
            // Overrides the base help topic so the help opens on the label-specific print
            // settings.
            helpManager.ShowTopic(this, "TPC_LabelEditor_PrintSettingsContents");
        }
    }
}
