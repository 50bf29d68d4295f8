using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XMLTools;
using Xunit;

namespace ElveRo.Tests.UpDownload
{
    /// <summary>Printing, the About box and the automation example of the device configurator.</summary>
    public class DeviceConfiguratorJobsTests
    {
        /// <summary>Runs the action on an STA thread of its own (as the program's UI thread), at most 60 s.</summary>
        static void Sta(Action action)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(60000), "UI thread did not end");
            if (failure != null)
                throw new Exception("UI thread failed", failure);
        }

        /// <summary>
        /// File > Print Preview and Page Setup as the main window joins them (MainForm.Print.cs): the device's printout
        /// (DevDocument.FormatPrintout) in the body of the print manager, its preview, then page setup with other margins
        /// (Page... button, the page dialog) and the preview again. Needs a printer (CUPS, see README).
        /// </summary>
        [Fact]
        public void PrintPreviewShowsTheDevicePagesAndPageSetupChangesTheMargins()
        {
            IDevConfAuto auto = new DevConfAuto();
            DevDocument device = auto.CreateDevice("pcd3.controller.pcd3m5540");
            Assert.True(auto.PutObjectInSlot(device, "pcd3.io.pcd3e110", "onboardslots.slot0"));
            Assert.True(auto.SetSBusSettings(device, true, 12));

            var elements = new List<CTwoColPrintElement>();
            var user = new PrintUser();
            int iPagesBefore = 0;
            Margins before = null;
            PrintUser.WithScratchSettings(() => Sta(() =>
            {
                var manager = new TEPrintManager();
                Assert.True(device.FormatPrintout(elements, manager));
                manager.SetupBody(elements);
                manager.PrintInfo.FileName = "plc.saiadev";
                using (Form main = new Form())
                {
                    user.Run(() => manager.ShowPrintPreview(main));
                    iPagesBefore = user.Pages;
                    before = user.Margins;
                    user.MarginFactor = 2;
                    user.Run(manager.PrintSetup);
                    user.Run(() => manager.ShowPrintPreview(main));
                }
            }));

            string[] texts = elements.SelectMany(e => new[] { e.LeftColumn, e.RightColumn }).Where(c => c != null).Select(c => c.Text).ToArray();
            Assert.Contains(texts, t => t.Contains("PCD3.E110"));
            Assert.Contains("12", texts);
            Assert.True(iPagesBefore > 0, "no pages");
            Assert.Equal(new Margins(100, 100, 100, 100), before);
            // twice as wide; Mono's page dialog shows whole millimetres
            Assert.InRange(user.Margins.Left, 190, 200);
            Assert.Equal(new Margins(user.Margins.Left, user.Margins.Left, user.Margins.Left, user.Margins.Left), user.Margins);
            Assert.True(user.Pages >= iPagesBefore);
        }

        /// <summary>
        /// Help > About (MainForm.barItemAbout_Click): the version of the program and its link from the program's
        /// settings; the link opens with the browser of the settings, which is absent here: the failure is traced.
        /// </summary>
        [Fact]
        public void AboutShowsTheVersionAndOpensItsLink()
        {
            Assembly program = typeof(AboutForm).Assembly;
            object settings = program.GetType("ElveRo.PG5.DeviceConfigurator.Properties.Settings").GetProperty("Default").GetValue(null);
            string sLink = (string)settings.GetType().GetProperty("LanverexLink").GetValue(settings);
            string sBrowser = (string)settings.GetType().GetProperty("InternetExplorer").GetValue(settings);
            string sVersion = null, sShownLink = null;
            bool bVisited = false;
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                Sta(() =>
                {
                    AboutForm about = new AboutForm { LinkLanverex = sLink, IExplorer = sBrowser };
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        sVersion = about.Controls.Find("labelVersion", true)[0].Text;
                        LinkLabel link = (LinkLabel)about.Controls.Find("linkLabelMain", true)[0];
                        sShownLink = link.Text;
                        typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                        bVisited = link.LinkVisited;
                        ((Button)about.AcceptButton).PerformClick();
                    };
                    timer.Start();
                    Assert.Equal(DialogResult.OK, about.ShowDialog());
                });
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Version version = program.GetName().Version;
            Assert.Equal(string.Format("{0}.{1}.{2:D3}", version.Major, version.Minor, version.Build), sVersion);
            Assert.Equal("http://www.vendor.example", sShownLink);
            Assert.Equal("IExplore.exe", sBrowser);
            Assert.False(bVisited);
            Assert.Contains("Error: Cannot open Lanverex Home link", trace.ToString());
        }

        /// <summary>The IDevConfAuto example as built, run on a device file of a scratch folder.</summary>
        [Fact]
        public void AutomationExampleSavesAndReadsBackItsDevice()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "devconfauto-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            try
            {
                string sFile = Path.Combine(sDir, "example.saiadev");
                var info = new ProcessStartInfo("mono", "\"" + Path.Combine(DevConf.DevConf.ProgramFolder, "DevConfAutoExample.exe") + "\" \"" + sFile + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = sDir,
                };
                info.EnvironmentVariables["MONO_IOMAP"] = "all";
                string sOutput;
                using (Process example = Process.Start(info))
                {
                    var read = example.StandardOutput.ReadToEndAsync();
                    if (!example.WaitForExit(60000))
                    {
                        example.Kill();
                        throw new TimeoutException("DevConfAutoExample did not end");
                    }
                    sOutput = read.Result;
                    Assert.True(example.ExitCode == 0, sOutput);
                }

                foreach (string sLine in new[] { "put pcd3.io.pcd3e110 into onboardslots.slot0: ok", "validation: ok", "save " + sFile + ": ok",
                    "reopened pcd3.controller.pcd3m5540", "  slot onboardslots.slot0: pcd3.io.pcd3e110",
                    "S-Bus station 12, RS-232 PGU on at 115200 baud", "read the IO mapping: ok", "IO mapping: 1 inputs, 0 outputs",
                    "  onboardslots.slot0 pcd3.io.pcd3e110 in: Flag x8 at 1000" })
                    Assert.Contains(sLine + Environment.NewLine, sOutput);
                Assert.True(File.Exists(Path.Combine(sDir, "example.5hw")));
                DevDocument saved = new DevConfAuto().Open(sFile);
                DevTool.xDeviceRoot = saved.GetDeviceElement();
                Assert.Equal("pcd3.io.pcd3e110", DevTool.GetObjectNameFromSlot(DevTool.GetSlotObject("onboardslots", "slot0")));
                Assert.Equal(12, DevTool.GetIntProperty("this", "this", "sbus", "sbusstation"));
            }
            finally
            {
                Directory.Delete(sDir, true);
            }
        }
    }
}
