using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.UpDownloadManagement;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.UpDownload
{
    /// <summary>
    /// Upload and download of device settings through the loader (the Sload52 stand-in beside the program), its
    /// controller a scratch folder (SLOAD52_CONTROLLER).
    /// </summary>
    public class UpDownloadTests : IDisposable
    {
        private const string sDEVICE = "pcd3.controller.pcd3m5540";
        private readonly string sDir;
        private readonly IDevConfAuto auto = new DevConfAuto();

        public UpDownloadTests()
        {
            sDir = Path.Combine(Path.GetTempPath(), "updown-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            Environment.SetEnvironmentVariable("SLOAD52_CONTROLLER", Path.Combine(sDir, "controller"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SLOAD52_CONTROLLER", null);
            Directory.Delete(sDir, true);
        }

        /// <summary>
        /// A device saved with its settings file (.5hw) and DB source: an E110 in slot 0, S-Bus station and PGU port set; with
        /// a station, the E110's input delay 0.2 ms and an A460 in slot 2, its outputs not mapped.
        /// </summary>
        private string SaveDevice(string sName, int iStation)
        {
            DevDocument device = auto.CreateDevice(sDEVICE);
            Assert.True(auto.PutObjectInSlot(device, "pcd3.io.pcd3e110", "onboardslots.slot0"));
            Assert.True(auto.SetSBusSettings(device, true, iStation));
            Assert.True(auto.SetSerialPGU(device, "onboardcomms", "rs232", iStation != 0));
            if (iStation != 0)
            {
                Assert.True(auto.PutObjectInSlot(device, "pcd3.io.pcd3a460", "onboardslots.slot2"));
                DevTool.xDeviceRoot = device.GetDeviceElement();
                Assert.True(DevTool.SetPropertyValueStringOfSlot(DevTool.GetSlotObject("onboardslots", "slot0"), "inputdelay", "0.2"));
                Assert.True(DevTool.SetPropertyValueStringOfSlot(DevTool.GetSlotObject("onboardslots", "slot2"), "enabledmediamapping0", "0"));
            }
            string sFile = Path.Combine(sDir, sName + ".saiadev");
            Assert.True(auto.Save(device, sFile, true, true));
            return sFile;
        }

        private int Upload(string sDeviceFile, out DevDocument uploaded)
        {
            LanverexObjectManager manager = new LanverexObjectManager();
            manager.LoadIndex("en");
            // as the Upload command passes them: the configuration file and onboard information beside the device
            return new UpDownloadManager().UploadDeviceSettingsAndIOHandlingDBx(Path.ChangeExtension(sDeviceFile, ".5hw"), manager, null, null,
                out uploaded, Path.Combine(sDir, "PCD.SCFG"), Path.Combine(sDir, "OnboardSysInfo.ini"));
        }

        private void Download(string sDevice)
        {
            DevTool.xDeviceRoot = auto.Open(sDevice).GetDeviceElement();
            Assert.Equal(0, new UpDownloadManager().DownloadDeviceSettings(Path.ChangeExtension(sDevice, ".5hw"), UpDownloader.DownloadOptions.All,
                new List<string>(), new List<string>()));
        }

        [Fact]
        public void DownloadedDeviceComesBackOnUpload()
        {
            string sDevice = SaveDevice("plc", 12);
            Download(sDevice);

            // into another device: its settings are replaced by the controller's, its cards by those of the controller's
            // IO configuration block (DBX 13, built from the DB source saved with the device)
            DevDocument uploaded;
            Assert.Equal(UDL_Global.iUPLOAD_OK, Upload(SaveDevice("other", 0), out uploaded));
            Assert.Equal(sDEVICE, uploaded.DeviceName);
            DevTool.xDeviceRoot = uploaded.GetDeviceElement();
            Assert.True(DevTool.GetBoolProperty("this", "this", "sbus", "sbusenabled"));
            Assert.Equal(12, DevTool.GetIntProperty("this", "this", "sbus", "sbusstation"));
            Assert.True(DevTool.GetBoolProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus"));
            Assert.Equal("pcd3.io.pcd3e110", DevTool.GetSlotContents("onboardslots.slot0"));
            Assert.Equal("0.2", DevTool.GetStringProperty("onboardslots", "slot0", "inputs", "inputdelay"));
            Assert.True(DevTool.GetBoolProperty("onboardslots", "slot0", "mediamapping0", "enabledmediamapping0"));
            Assert.Equal("", DevTool.GetSlotContents("onboardslots.slot1"));
            Assert.Equal("pcd3.io.pcd3a460", DevTool.GetSlotContents("onboardslots.slot2"));
            Assert.False(DevTool.GetBoolProperty("onboardslots", "slot2", "mediamapping0", "enabledmediamapping0"));
        }

        /// <summary>
        /// "&lt;dir&gt;/plc.5hw /sconf" at start: the controller's device is uploaded, saved as &lt;dir&gt;/plc.saiadev and opened
        /// in the main window (asked over its IPC server).
        /// </summary>
        [Fact]
        public void SconfStartSavesTheUploadedDeviceBesideItAndOpensIt()
        {
            Download(SaveDevice("plc", 12));
            using (var dc = new ElveRo.Tests.DevConf.DevConf())
            {
                File.Copy(Path.ChangeExtension(SaveDevice("other", 0), ".5hw"), dc.In("plc.5hw"));
                dc.StartWindow(dc.In("plc.5hw"), "/sconf");
                Assert.True(dc.WaitForAnswer(dc.In("plc.saiadev"), true) == true, "the uploaded device is not open: " + dc.Output);

                DevTool.xDeviceRoot = auto.Open(dc.In("plc.saiadev")).GetDeviceElement();
                Assert.Equal(12, DevTool.GetIntProperty("this", "this", "sbus", "sbusstation"));
                Assert.True(DevTool.GetBoolProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus"));
            }
        }

        [Fact]
        public void LoaderErrorOfAnEmptyControllerIsReturned()
        {
            DevDocument uploaded;
            // nothing was downloaded to the controller: the loader answers its error code 2
            Assert.Equal(2, Upload(SaveDevice("plc", 12), out uploaded));
            Assert.Null(uploaded);
        }

        /// <summary>
        /// "&lt;device file&gt; /downloadconfig": the download dialog is answered with its Download or Cancel button; the
        /// result says whether the settings were downloaded.
        /// </summary>
        [Fact]
        public void DownloadDialogResultSaysHowItWent()
        {
            string sDevice = SaveDevice("plc", 12);
            Assert.True(RunDownloadDialog(sDevice, "buttonDownload"));
            Assert.True(File.Exists(Path.Combine(sDir, "controller", "Hardware.5hw")));
            Assert.False(RunDownloadDialog(sDevice, "buttonCancel"));
        }

        private bool RunDownloadDialog(string sDevice, string sButton)
        {
            bool bResult = false;
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    int iTicks = 0;
                    bool bClicked = false;
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form form in ToList(Application.OpenForms))
                        {
                            if (form is DownloadForm && form.Visible && !bClicked)
                            {
                                bClicked = true;
                                ((Button)form.Controls.Find(sButton, true)[0]).PerformClick();
                            }
                        }
                        // bounded: a dialog still open after 20 s is closed
                        if (++iTicks == 100)
                        {
                            foreach (Form form in ToList(Application.OpenForms))
                                if (!form.InvokeRequired)
                                    form.Close();
                        }
                    };
                    timer.Start();
                    bResult = new DevConfAuto().DownloadDeviceSettingsWithDialog(sDevice);
                    timer.Stop();
                    Assert.True(bClicked, "download dialog not shown");
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(60000), "download dialog did not end");
            if (error != null)
                throw new Exception("download dialog", error);
            return bResult;
        }

        private static List<Form> ToList(FormCollection forms)
        {
            List<Form> list = new List<Form>();
            foreach (Form form in forms)
                list.Add(form);
            return list;
        }
    }
}
