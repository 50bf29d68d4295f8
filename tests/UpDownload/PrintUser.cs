using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5.Printing;

namespace ElveRo.Tests.UpDownload
{
    /// <summary>
    /// Plays the user of the print commands (Page Setup, Print Preview) while a command runs on an STA thread: a timer
    /// answers the page setup dialog and reads the pages the preview shows before closing it. Bounded: dialogs still open
    /// after 30 s are closed and the run fails.
    /// </summary>
    sealed class PrintUser
    {
        public int Pages;                       // pages of the last preview
        public Margins Margins;                 // margins of the last preview's page
        public double MarginFactor;             // the four margins of the page dialog ("Page...") times this, if set
        public Action<CustomPageSetupDialog> OnPageSetup;  // fills the contents page before OK

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>Runs the action with the print settings (kept in the user's application data) in a scratch folder.</summary>
        public static void WithScratchSettings(Action action)
        {
            string sOld = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string sFolder = Path.Combine(Path.GetTempPath(), "print-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sFolder);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sOld);
                if (Directory.Exists(sFolder))
                    Directory.Delete(sFolder, true);
            }
        }

        public void Run(Action command)
        {
            Exception failure = null;
            bool bPageOpened = false;
            DateTime end = DateTime.Now.AddSeconds(30);
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form[] open = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f.Visible && f.Modal).ToArray();
                try
                {
                    if (DateTime.Now > end)
                        throw new TimeoutException("dialogs still open: " + string.Join(", ", open.Select(f => f.Text + " " + string.Join(" ", All(f).Select(c => c.Text)))));
                    PrintPreviewDialog preview = open.OfType<PrintPreviewDialog>().FirstOrDefault();
                    if (preview != null)
                    {
                        // the pages the preview shows (Mono's control keeps them once it has drawn them)
                        var shown = (PreviewPageInfo[])typeof(PrintPreviewControl).GetField("page_infos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(preview.PrintPreviewControl);
                        if (shown == null)
                            return;
                        Pages = shown.Length;
                        Margins = preview.Document.DefaultPageSettings.Margins;
                        preview.Close();
                        return;
                    }
                    // Mono's page dialog (margin boxes in the unit of the locale)
                    Form page = open.FirstOrDefault(f => All(f).Any(c => c.GetType().Name == "NumericTextBox"));
                    if (page != null)
                    {
                        foreach (TextBox box in All(page).Where(c => c.GetType().Name == "NumericTextBox"))
                            box.Text = (double.Parse(box.Text) * MarginFactor).ToString();
                        All(page).OfType<Button>().First(b => b.Text == "OK").PerformClick();
                        return;
                    }
                    CustomPageSetupDialog setup = open.OfType<CustomPageSetupDialog>().FirstOrDefault();
                    if (setup != null)
                    {
                        if (MarginFactor != 0 && !bPageOpened)
                        {
                            bPageOpened = true;
                            // posted: the page dialog's own loop goes on running this timer
                            setup.BeginInvoke((Action)(() => ((Button)setup.Controls.Find("btn_PageSetup", true)[0]).PerformClick()));
                            return;
                        }
                        OnPageSetup?.Invoke(setup);
                        ((Button)setup.Controls.Find("btn_Ok", true)[0]).PerformClick();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    failure = failure ?? ex;
                    Array.ForEach(open, f => f.Close());
                }
            };
            timer.Start();
            try
            {
                command();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("print dialogs", failure);
        }
    }
}
