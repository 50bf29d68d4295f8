/*
 * Modal help dialog that shows one of three texts, all placed at the same location and size. The
 * text is chosen by the action passed in through ActionInfo before ShowDialog. The Close button
 * serves as both accept and cancel button and closes the dialog with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ElveRo.PG5.SNgen
{
    public class InfoForm : System.Windows.Forms.Form
    {
        // # VARIABLES #
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelInstall;
        private System.Windows.Forms.Label labelInstallUninstall;
        private System.Windows.Forms.Label labelUninstall;
        private NativeImageForm.Actions Action = NativeImageForm.Actions.UserChoice;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoForm));
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelInstall = new System.Windows.Forms.Label();
            this.labelInstallUninstall = new System.Windows.Forms.Label();
            this.labelUninstall = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(208, 252);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // labelInstall
            // 
            this.labelInstall.Location = new System.Drawing.Point(12, 9);
            this.labelInstall.Name = "labelInstall";
            this.labelInstall.Size = new System.Drawing.Size(271, 240);
            this.labelInstall.TabIndex = 3;
            this.labelInstall.Text = resources.GetString("labelInstall.Text");
            this.labelInstall.Visible = false;
            // 
            // labelInstallUninstall
            // 
            this.labelInstallUninstall.Location = new System.Drawing.Point(12, 9);
            this.labelInstallUninstall.Name = "labelInstallUninstall";
            this.labelInstallUninstall.Size = new System.Drawing.Size(271, 240);
            this.labelInstallUninstall.TabIndex = 4;
            this.labelInstallUninstall.Text = resources.GetString("labelInstallUninstall.Text");
            this.labelInstallUninstall.Visible = false;
            // 
            // labelUninstall
            // 
            this.labelUninstall.Location = new System.Drawing.Point(12, 9);
            this.labelUninstall.Name = "labelUninstall";
            this.labelUninstall.Size = new System.Drawing.Size(271, 240);
            this.labelUninstall.TabIndex = 5;
            this.labelUninstall.Text = resources.GetString("labelUninstall.Text");
            this.labelUninstall.Visible = false;
            // 
            // InfoForm
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(304, 287);
            this.Controls.Add(this.labelUninstall);
            this.Controls.Add(this.labelInstallUninstall);
            this.Controls.Add(this.labelInstall);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "More info";
            this.Load += new System.EventHandler(this.InfoForm_Load);
            this.ResumeLayout(false);

        }

        public InfoForm()
        {
            InitializeComponent();
        }

        private void InfoForm_Load(object sender, EventArgs e)
        {
            // Only one label is made visible. Load runs when the dialog is shown, so ActionInfo
            // must be assigned before that, or the default UserChoice text appears.
            switch (Action)
            {
                case NativeImageForm.Actions.Install:
                    this.labelInstall.Visible = true;
                    break;
                case NativeImageForm.Actions.Uninstall:
                    this.labelUninstall.Visible = true;
                    break;
                case NativeImageForm.Actions.UserChoice:
                    this.labelInstallUninstall.Visible = true;
                    break;
            }

        }

        public NativeImageForm.Actions ActionInfo
        {
            set
            {
                this.Action = value;
            }
        }

    }
}
