using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ElveRo.PG5;
using ElveRo.PG5.SNgen;
using Xunit;

namespace ElveRo.Tests.SNgen
{
    /// <summary>A scratch working folder and data folder (XDG_DATA_HOME, where SNgen52.ini goes) for one run.</summary>
    sealed class SNgenFolder : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "sngen-" + Guid.NewGuid().ToString("N"));
        public string Run => Path.Combine(Root, "run");
        public string Data => Path.Combine(Root, "data");
        public string Ini => Path.Combine(Data, "ElveRo", "PG5", "SNgen52.ini");

        public SNgenFolder()
        {
            Directory.CreateDirectory(Run);
            Directory.CreateDirectory(Data);
            // The README's start step: the ngen stand-in where Generator looks for it, in the runtime's folder.
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ngen.exe");
            string placed = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");
            if (!LanverexLib.FileCompare(built, placed))
                File.Copy(built, placed, true);
        }

        /// <summary>A built module of the test's output folder, copied under a name of Generator's list.</summary>
        public string AddModule(string builtName, string listName)
        {
            string path = Path.Combine(Run, listName);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, builtName), path);
            return path;
        }

        public string Entry(string name)
        {
            foreach (string line in File.ReadAllLines(Ini))
                if (line.StartsWith(name + "="))
                    return line.Substring(name.Length + 1);
            return null;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Posts to the form's own thread. Mono's WindowsFormsSynchronizationContext posts to the thread that first made one
    /// in the process (in a test run, an earlier test's window thread, ended by now), so a BackgroundWorker started on a
    /// later thread never gets its completion.
    /// </summary>
    sealed class FormThreadContext : SynchronizationContext
    {
        readonly Control control;
        public FormThreadContext(Control control) { this.control = control; }
        public override void Post(SendOrPostCallback d, object state) => control.BeginInvoke(d, state);
        public override SynchronizationContext CreateCopy() => this;
    }

    public class SNgenTests
    {
        static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElveRoPG5SNgen.exe");

        /// <summary>Starts SNgen as the installer does; false if it has not ended within the time (it is then killed).</summary>
        static bool RunSNgen(SNgenFolder folder, int seconds, params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                WorkingDirectory = folder.Run,
            };
            start.EnvironmentVariables["XDG_DATA_HOME"] = folder.Data;
            using (var p = Process.Start(start))
            {
                if (p.WaitForExit(seconds * 1000))
                    return true;
                p.Kill();
                p.WaitForExit(5000);
                return false;
            }
        }

        [Fact]
        public void SilentInstallThenUninstallMakeAndRemoveTheImages()
        {
            using (var folder = new SNgenFolder())
            {
                string module = folder.AddModule("ElveRoPG5UDPTrace.exe", "SDevConf52.exe");

                Assert.True(RunSNgen(folder, 90, "/install", "/s"), "/install /s did not close");
                Assert.True(File.Exists(module + ".so"));
                Assert.Equal("1", folder.Entry("Generated"));
                Assert.Equal(AssemblyName.GetAssemblyName(Exe).Version.ToString(), folder.Entry("AssemblyVersion"));

                Assert.True(RunSNgen(folder, 60, "/Uninstall", "/S"), "/Uninstall /S did not close");
                Assert.False(File.Exists(module + ".so"));
                Assert.Equal("0", folder.Entry("Generated"));

                // Nothing to remove: ends at once, without a window waiting on a failed run.
                Assert.True(RunSNgen(folder, 20, "/UNINSTALL", "/s"), "an uninstall with nothing recorded did not end");
            }
        }

        /// <summary>
        /// A run that fails shows the failure, records no image, and leaves the window closable: through ngen's exit
        /// code (a module that is no assembly), or through the worker throwing (Mono gives no runtime folder when
        /// CSC_SDK_PATH_DISABLED is set, so Generator cannot start ngen).
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FailedRunIsShownAndTheWindowCloses(bool workerThrows)
        {
            string oldFolder = Environment.CurrentDirectory;
            string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            using (var folder = new SNgenFolder())
            {
                File.WriteAllText(Path.Combine(folder.Run, "SymFrm52.dll"), "not an assembly");
                Form form = null;
                var shown = new ManualResetEvent(false);
                var thread = new Thread(() =>
                {
                    var settings = new Settings();
                    if (workerThrows)
                        form = new NativeImageShortForm(settings) { Action = NativeImageForm.Actions.Install };
                    else
                        form = new NativeImageForm(settings);
                    form.Shown += (s, e) => shown.Set();
                    SynchronizationContext.SetSynchronizationContext(new FormThreadContext(form));
                    Application.Run(form);
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                try
                {
                    Environment.CurrentDirectory = folder.Run;
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Data);
                    if (workerThrows)
                        Environment.SetEnvironmentVariable("CSC_SDK_PATH_DISABLED", "1");
                    thread.Start();
                    Assert.True(shown.WaitOne(20000), "window did not open");

                    T Field<T>(string name) => (T)form.Invoke((Func<object>)(() =>
                        form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)));
                    Label result = Field<Label>("labelResult");
                    if (!workerThrows)
                    {
                        Button generate = Field<Button>("buttonGenerate");
                        Assert.True((bool)form.Invoke((Func<object>)(() => generate.Enabled)));
                        form.BeginInvoke((Action)(() => generate.PerformClick()));
                    }

                    string text = "";
                    for (int i = 0; i < 300 && text == ""; i++, Thread.Sleep(100))
                        text = (string)form.Invoke((Func<object>)(() => result.Text));
                    Assert.Equal("Process not successfully terminated", text);
                    Assert.Equal("0", folder.Entry("Generated"));

                    form.BeginInvoke((Action)(() => form.Close()));
                    Assert.True(thread.Join(10000), "the window could not be closed");
                }
                finally
                {
                    Environment.SetEnvironmentVariable("CSC_SDK_PATH_DISABLED", null);
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                    Environment.CurrentDirectory = oldFolder;
                }
            }
        }
        /// <summary>
        /// Images recorded for this version: "/install" ends at once, making none; the window (started without
        /// argument) offers Remove, and its Help button opens the help dialog with the text of the user's choice.
        /// </summary>
        [Fact]
        public void InstallWithImagesRecordedEndsAtOnceAndHelpOpensTheInfo()
        {
            string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            using (var folder = new SNgenFolder())
            {
                string module = folder.AddModule("ElveRoPG5UDPTrace.exe", "SDevConf52.exe");
                try
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Data);
                    new Settings().SetImageGenerationStatus(true);
                    string recorded = File.ReadAllText(folder.Ini);

                    Assert.True(RunSNgen(folder, 20, "/install"), "/install with images recorded did not end");
                    Assert.False(File.Exists(module + ".so"));
                    Assert.Equal(recorded, File.ReadAllText(folder.Ini));

                    NativeImageForm form = null;
                    bool removeOffered = false, afterHelp = false;
                    string[] infoShown = null;
                    var thread = new Thread(() =>
                    {
                        form = new NativeImageForm(new Settings());
                        var timer = new System.Windows.Forms.Timer { Interval = 150 };
                        DateTime end = DateTime.Now.AddSeconds(20);
                        timer.Tick += (s, e) =>
                        {
                            InfoForm info = Application.OpenForms.OfType<InfoForm>().FirstOrDefault();
                            if (info != null && info.Visible)
                            {
                                infoShown = info.Controls.OfType<Label>().Where(l => l.Visible).Select(l => l.Name).ToArray();
                                info.CancelButton.PerformClick();
                            }
                            else if (infoShown == null && form.Visible && DateTime.Now < end)
                            {
                                removeOffered = form.Controls.Find("buttonRemove", false)[0].Enabled;
                                // outside the tick: Mono's timer does not tick again while its handler runs
                                form.BeginInvoke((Action)((Button)form.Controls.Find("buttonMoreInfo", false)[0]).PerformClick);
                            }
                            else
                            {
                                timer.Stop();
                                afterHelp = form.Visible;
                                form.Close();
                            }
                        };
                        timer.Start();
                        form.Show();
                        Application.Run(form);
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    Assert.True(thread.Join(30000), "the window did not close");
                    Assert.True(removeOffered);
                    Assert.True(afterHelp, "the window closed with the help");
                    Assert.Equal(new[] { "labelInstallUninstall" }, infoShown);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                }
            }
        }
    }
}
