/*
 * Runs one install or uninstall pass without asking the user. The form starts the work as soon as
 * it loads and hands the chosen action to a background worker that calls Generator, while timer1
 * animates the progress bar. When the worker completes, the handler shows the outcome and records
 * it through Settings; on success only, it starts timer2, which exits the application two seconds
 * later. The bActionStarted flag is set before the worker starts and cleared when it completes,
 * and it keeps the window from closing mid-run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.SNgen
{
    public class NativeImageShortForm : System.Windows.Forms.Form
    {
        // Constructor
        public NativeImageShortForm(Settings settings)
        {
            this.settings = settings;
            InitializeComponent();
        }

        // VARIABLES

        // user choice
        public NativeImageForm.Actions Action = NativeImageForm.Actions.UserChoice;
        private Settings settings;  // pass a settings object
        /// <summary>
        /// True from StartAction until RunWorkerCompleted, and FormClosing refuses to close while
        /// it is set.
        /// </summary>
        private bool bActionStarted;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label labelInstall;
        private System.Windows.Forms.Label labelUninstall;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.Timer timer2;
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
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.labelInstall = new System.Windows.Forms.Label();
            this.labelUninstall = new System.Windows.Forms.Label();
            this.labelResult = new System.Windows.Forms.Label();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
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
            this.labelInstall.Location = new System.Drawing.Point(12, 6);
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
            this.labelUninstall.Location = new System.Drawing.Point(15, 6);
            this.labelUninstall.Name = "labelUninstall";
            this.labelUninstall.Size = new System.Drawing.Size(322, 104);
            this.labelUninstall.TabIndex = 6;
            this.labelUninstall.Text = "Remove the native image of the .Net components from the global assembly cache.\r\n" +
                "\r\nThis image was created in order to increase the speed performance of PG5 and h" +
                "as to be removed when unistalling PG5.";
            this.labelUninstall.Visible = false;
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
            // NativeImageShortForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 181);
            this.Controls.Add(this.labelInstall);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.labelUninstall);
            this.Controls.Add(this.progressBar1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NativeImageShortForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Contoso Native Image Generator";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NativeImageForm_FormClosing);
            this.Load += new System.EventHandler(this.NativeImageForm_Load);
            this.ResumeLayout(false);

        }

        //######################################
        // event handlers
        private void NativeImageForm_Load(object sender, EventArgs e)
        {
            // set label
            if (Action == NativeImageForm.Actions.Install)
            {
                this.labelInstall.Visible = true;
                this.Action = NativeImageForm.Actions.Install;
                StartAction();
            }
            else
            {
                // UserChoice also lands here, so an Action that was never set turns into an
                // uninstall.
                this.labelUninstall.Visible = true;
                this.Action = NativeImageForm.Actions.Uninstall;
                StartAction();
            }
        }
        private void NativeImageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (bActionStarted && e.Cancel == false)
            {
                // Blocks every close request until the worker has finished and the completion
                // handler has cleared bActionStarted.
                e.Cancel = true;
            }
        }
        // start action
        private void StartAction()
        {
            // Set first, so a close request that arrives while the worker runs is refused.
            bActionStarted = true;

            // init timer
            timer1.Enabled = true;

            // init progress bar
            progressBar1.Value = progressBar1.Minimum;

            // Start asynchronous action
            backgroundWorker1.RunWorkerAsync(Action);
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls. Its only output is e.Result, the exit
        /// code from Generator, which is 0 when every listed module that exists succeeded. An
        /// argument that is not an Actions value leaves e.Result unset.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // check argument's type
            if (!(e.Argument is NativeImageForm.Actions))
                return;

            // Our parameter type
            NativeImageForm.Actions nAction = (NativeImageForm.Actions)e.Argument;

            if (nAction == NativeImageForm.Actions.Install)
            {
                // Create a new generator object
                Generator generator = new Generator();

                // Install all modules
                e.Result = generator.InstallAll();
            }
            else if (nAction == NativeImageForm.Actions.Uninstall)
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
                // On success the stored flag follows the action: true after an install, false
                // after an uninstall.
                this.labelResult.Text = "Success";
                this.labelResult.ForeColor = Color.Green;

                // save settings
                settings.SetImageGenerationStatus(Action == NativeImageForm.Actions.Install);

                // Start timer to automatically close the program
                this.timer2.Enabled = true;
            }
            else
            {
                // Every failure stores false, so a later silent /uninstall run is skipped and a
                // later /install run tries again.
                if (Action == NativeImageForm.Actions.Uninstall)
                    this.labelResult.Text = "Process not successfully terminated\r\n(no image found in cache)";
                else
                    this.labelResult.Text = "Process not successfully terminated";

                this.labelResult.ForeColor = Color.Red;

                // save settings
                settings.SetImageGenerationStatus(false);
            }

            // Cleared only after the result is shown and saved, so the window can close from here
            // on; after a failure it stays open until the user closes it.
            bActionStarted = false;
        }
        // Called each time timer1 ticks
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Update progressbar
            if (progressBar1.Value + 10 > progressBar1.Maximum)
            {
                // With the default range of 0 to 100 the bar climbs 0, 10, … 100; the next step
                // would give 110, which exceeds 100, so it wraps to 0 and the sweep repeats while
                // the worker runs.
                progressBar1.Value = progressBar1.Minimum;
            }
            else
            {
                progressBar1.Value += 10;
            }
        }
        private void timer2_Tick(object sender, EventArgs e)
        {
            // Fires 2000 ms after a successful run and ends the message loop that Program started.
            Application.Exit();
        }
    }
}
