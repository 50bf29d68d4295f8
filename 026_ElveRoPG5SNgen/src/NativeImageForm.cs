/*
 * Interactive window for the same work, with three modes fixed by the public Action field before
 * the form is shown. Install waits for Start, Uninstall starts at once with every button disabled,
 * and UserChoice offers Generate or Remove depending on what Settings reports. Every path ends in
 * StartAction, where timer1 animates the progress bar and a background worker receives the action
 * and calls Generator. The completion handler shows the result, saves it through Settings and
 * re-enables Exit and Help; on success it exits after two seconds via timer2. A disabled Exit
 * button doubles as the busy flag that blocks closing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ElveRo.PG5.SNgen
{
    public class NativeImageForm : System.Windows.Forms.Form
    {
        // # VARIABLES #
        // user choice
        public Actions Action = Actions.UserChoice;
        /// <summary>
        /// Used by all three forms and by Program; UserChoice is the default and means no operation
        /// has been picked yet.
        /// </summary>
        public enum Actions
        {
            UserChoice = 0,
            Install = 1,
            Uninstall = 2
        }
        /// <summary>
        /// Supplied by Program. Read on load to decide whether Generate or Remove is enabled, and
        /// written after each run.
        /// </summary>
        private Settings settings;  // pass a settings object

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label labelInstall;
        private System.Windows.Forms.Label labelUninstall;
        private System.Windows.Forms.Label labelInstallUninstall;
        private System.Windows.Forms.Button buttonGenerate;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Button buttonMoreInfo;
        /// <summary>
        /// Non-null only while the help dialog is open; the F1 handler checks it so that a second
        /// dialog is not opened.
        /// </summary>
        private InfoForm infoForm;

        // Constructor
        public NativeImageForm(Settings settings)
        {
            this.settings = settings;
            InitializeComponent();
        }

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NativeImageForm));
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.labelInstall = new System.Windows.Forms.Label();
            this.labelUninstall = new System.Windows.Forms.Label();
            this.labelInstallUninstall = new System.Windows.Forms.Label();
            this.buttonGenerate = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.labelResult = new System.Windows.Forms.Label();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.buttonMoreInfo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(177, 188);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(75, 23);
            this.buttonStart.TabIndex = 0;
            this.buttonStart.Text = "Start\r\n";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonExit.Location = new System.Drawing.Point(258, 188);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(75, 23);
            this.buttonExit.TabIndex = 1;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(64, 143);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(211, 20);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 6;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // labelInstall
            // 
            this.labelInstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelInstall.Location = new System.Drawing.Point(12, 9);
            this.labelInstall.Name = "labelInstall";
            this.labelInstall.Size = new System.Drawing.Size(322, 104);
            this.labelInstall.TabIndex = 6;
            this.labelInstall.Text = "Creates a native image of the .Net modules in order to improve the speed perfoman" +
                "ce of the PG5.\r\n\r\nThis operation can take a few minutes.";
            this.labelInstall.Visible = false;
            // 
            // labelUninstall
            // 
            this.labelUninstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUninstall.Location = new System.Drawing.Point(12, 9);
            this.labelUninstall.Name = "labelUninstall";
            this.labelUninstall.Size = new System.Drawing.Size(322, 104);
            this.labelUninstall.TabIndex = 6;
            this.labelUninstall.Text = "Remove the native image of the .Net components from the global assembly cache.\r\n" +
                "\r\nThis image was created in order to increase the speed performance of PG5 and h" +
                "as to be removed when unistalling PG5.";
            this.labelUninstall.Visible = false;
            // 
            // labelInstallUninstall
            // 
            this.labelInstallUninstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelInstallUninstall.Location = new System.Drawing.Point(12, 9);
            this.labelInstallUninstall.Name = "labelInstallUninstall";
            this.labelInstallUninstall.Size = new System.Drawing.Size(322, 104);
            this.labelInstallUninstall.TabIndex = 6;
            this.labelInstallUninstall.Text = resources.GetString("labelInstallUninstall.Text");
            this.labelInstallUninstall.Visible = false;
            // 
            // buttonGenerate
            // 
            this.buttonGenerate.Enabled = false;
            this.buttonGenerate.Location = new System.Drawing.Point(97, 188);
            this.buttonGenerate.Name = "buttonGenerate";
            this.buttonGenerate.Size = new System.Drawing.Size(75, 23);
            this.buttonGenerate.TabIndex = 3;
            this.buttonGenerate.Text = "Generate";
            this.buttonGenerate.UseVisualStyleBackColor = true;
            this.buttonGenerate.Visible = false;
            this.buttonGenerate.Click += new System.EventHandler(this.buttonGenerate_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Enabled = false;
            this.buttonRemove.Location = new System.Drawing.Point(177, 188);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(75, 23);
            this.buttonRemove.TabIndex = 2;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Visible = false;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // labelResult
            // 
            this.labelResult.Location = new System.Drawing.Point(15, 110);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(319, 30);
            this.labelResult.TabIndex = 14;
            this.labelResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer2
            // 
            this.timer2.Interval = 2000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // buttonMoreInfo
            // 
            this.buttonMoreInfo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonMoreInfo.Location = new System.Drawing.Point(6, 188);
            this.buttonMoreInfo.Name = "buttonMoreInfo";
            this.buttonMoreInfo.Size = new System.Drawing.Size(75, 23);
            this.buttonMoreInfo.TabIndex = 15;
            this.buttonMoreInfo.Text = "Help";
            this.buttonMoreInfo.UseVisualStyleBackColor = true;
            this.buttonMoreInfo.Click += new System.EventHandler(this.buttonMoreInfo_Click);
            // 
            // NativeImageForm
            // 
            this.AcceptButton = this.buttonStart;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonExit;
            this.ClientSize = new System.Drawing.Size(346, 226);
            this.Controls.Add(this.labelInstall);
            this.Controls.Add(this.buttonMoreInfo);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.labelUninstall);
            this.Controls.Add(this.labelInstallUninstall);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonGenerate);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonStart);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NativeImageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Contoso Native Image Generator";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NativeImageForm_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NativeImageForm_HelpRequested);
            this.Load += new System.EventHandler(this.NativeImageForm_Load);
            this.ResumeLayout(false);

        }

        //######################################
        // event handlers
        private void NativeImageForm_Load(object sender, EventArgs e)
        {
            // set label
            if (Action == Actions.Install)
            {
                // Install mode only reveals its text; nothing runs until the user presses Start.
                this.labelInstall.Visible = true;
            }
            else if (Action == Actions.Uninstall)
            {
                // Uninstall mode disables Start, Exit, Generate and Remove, so the window cannot
                // be closed until the worker completes and the handler enables Exit again.
                this.labelUninstall.Visible = true;
                this.buttonRemove.Enabled = false;
                this.buttonGenerate.Enabled = false;
                this.buttonStart.Enabled = false;
                this.buttonExit.Enabled = false;
                this.Action = Actions.Uninstall;
                StartAction();
            }
            else
            {
                // UserChoice mode hides Start and enables exactly one of Generate and Remove:
                // Generate when Settings reports no current image, Remove when it reports one.
                this.labelInstallUninstall.Visible = true;
                this.buttonStart.Enabled = false;
                this.buttonStart.Visible = false;
                this.buttonGenerate.Visible = true;
                this.buttonGenerate.Enabled = !settings.IsImageGenerated();
                this.buttonRemove.Visible = true;
                this.buttonRemove.Enabled = settings.IsImageGenerated();

            }
        }
        private void NativeImageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A disabled Exit button marks a run in progress, so every close request is refused
            // until RunWorkerCompleted enables it again.
            if (buttonExit.Enabled == false)
            {
                e.Cancel = true;
            }
        }
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Both preset modes lock Start and Exit here, and Exit stays locked until the worker
            // completes.
            if (Action == Actions.Install)
            {
                this.buttonStart.Enabled = false;
                this.buttonExit.Enabled = false;
            }
            else if (Action == Actions.Uninstall)
            {
                this.buttonStart.Enabled = false;
                this.buttonExit.Enabled = false;
            }

            this.buttonMoreInfo.Enabled = false;
            StartAction();
        }
        private void buttonExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            this.buttonRemove.Enabled = false;
            this.buttonGenerate.Enabled = false;
            this.buttonExit.Enabled = false;
            this.buttonMoreInfo.Enabled = false;
            // Action changes before StartAction because the completion handler reads this field,
            // not the worker argument, to word the result and decide what to store.
            this.Action = Actions.Uninstall;

            StartAction();
        }
        private void buttonGenerate_Click(object sender, EventArgs e)
        {
            this.buttonRemove.Enabled = false;
            this.buttonGenerate.Enabled = false;
            this.buttonExit.Enabled = false;
            this.buttonMoreInfo.Enabled = false;
            this.Action = Actions.Install;

            StartAction();
        }

        private void buttonMoreInfo_Click(object sender, EventArgs e)
        {
            // A new dialog is built each time and the field is cleared after ShowDialog returns,
            // which is what lets F1 open the dialog again.
            infoForm = new InfoForm();
            infoForm.ActionInfo = this.Action;
            infoForm.ShowDialog(this);
            infoForm = null;
        }

        // start action
        private void StartAction()
        {
            // init timer
            timer1.Enabled = true;

            // init progress bar
            progressBar1.Value = progressBar1.Minimum;

            // Start asynchronous action
            backgroundWorker1.RunWorkerAsync(Action);
        }

        /// <summary>
        /// Runs on the worker thread. It only calls Generator and stores the exit code in e.Result,
        /// and leaves every control update to the completion handler on the UI thread. A UserChoice
        /// argument matches neither branch and sets no result.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // check argument's type
            if (!(e.Argument is Actions))
                return;

            // Our parameter type
            NativeImageForm.Actions nAction = (NativeImageForm.Actions)e.Argument;

            if (nAction == Actions.Install)
            {
                // Create a new generator object
                Generator generator = new Generator();

                // Install all modules
                e.Result = generator.InstallAll();
            }
            else if (nAction == Actions.Uninstall)
            {
                // Create a new generator object
                Generator generator = new Generator();

                // Uninstall all modules
                e.Result = generator.UninstallAll();
            }

        }
        // Called when backgroundworker's thread has completed
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stop Timer !
            timer1.Enabled = false;

            // set progress bar
            this.progressBar1.Value = this.progressBar1.Maximum;

            // Check the result; a worker that threw (e.g. ngen could not be started) is a failure
            if (e.Error == null && (int)e.Result == 0)
            {
                // On success the stored flag follows the action: true after Generate or Install,
                // false after Remove or Uninstall; timer2 then exits the application 2000 ms
                // later.
                this.labelResult.Text = "Success";
                this.labelResult.ForeColor = Color.Green;

                // save settings
                settings.SetImageGenerationStatus(Action == Actions.Install);
                
                // Start timer to automatically close the program
                this.timer2.Enabled = true;

            }
            else
            {
                // Every failure stores false, so a later launch in UserChoice mode offers Generate
                // again.
                if (Action == Actions.Uninstall)
                    this.labelResult.Text = "Process not successfully terminated\r\n(no image found in cache)";
                else
                    this.labelResult.Text = "Process not successfully terminated";

                this.labelResult.ForeColor = Color.Red;

                // save settings
                settings.SetImageGenerationStatus(false);
            }

            // Enable the buttons
            this.buttonMoreInfo.Enabled = true;
            // Only Help and Exit come back; Start, Generate and Remove stay disabled, so each
            // window performs at most one run.
            this.buttonExit.Enabled = true;
        }
        // Called each time timer1 ticks
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Update progressbar
            if (progressBar1.Value + 10 > progressBar1.Maximum)
            {
                // With the default range of 0 to 100, a value of 100 plus 10 would give 110, so
                // the bar wraps to 0 and the sweep repeats while the worker runs.
                progressBar1.Value = progressBar1.Minimum;
            }
            else
            {
                progressBar1.Value += 10;
            }
        }
        private void timer2_Tick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// F1 opens help only when the Help button is enabled and no help dialog is open. Start,
        /// Generate and Remove disable the Help button until their run completes.
        /// </summary>
        private void NativeImageForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (buttonMoreInfo.Enabled && infoForm == null)
                buttonMoreInfo_Click(null, null);
        }
    }
}
