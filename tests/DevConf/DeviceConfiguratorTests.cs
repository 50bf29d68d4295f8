using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows.Forms;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.DevConf
{
    public class DeviceConfiguratorTests
    {
        const string M5540 = "pcd3.controller.pcd3m5540";
        const string M3330 = "pcd3.controller.pcd3m3330";

        // a settings file as the configurator writes it for a PCD3.M5540, with a system ID and serial number of its own
        const string SettingsFile =
            "[General]\r\nVersion=2\r\n\r\n[Pcd]\r\nPassword=00000000\r\nPasswordTimeout=1\r\nPcdType=PCD3.M5540\r\nSystemID=42\r\n" +
            "SerialNumber=SN7\r\nNumberOfCpus=1\r\nCommsModule1=0\r\nCommsModule2=0\r\nCommsModule3=0\r\n" +
            "Options=00000000000000000000000000000100\r\n\r\n[SbusPgu]\r\nSbusUsed=1\r\nStation=3\r\nSerialUsed=0\r\n" +
            "PguPorts=-1,-1,-1,-1,-1,-1,-1\r\nPguIsRS485=0\r\nBaudRate=7\r\nMode=2\r\nTsDelay=0\r\nTnDelay=0\r\nTimeout=0\r\n" +
            "ModemUsed=0\r\nModemName=\r\nModemInit=\r\nModemReset=\r\n";

        static string Property(DevDocument document, string slotCategory, string slot, string category, string property)
        {
            DevTool.xDeviceRoot = document.GetDeviceElement();
            return DevTool.GetStringProperty(slotCategory, slot, category, property);
        }

        [Fact]
        public void CreateBuildsTheDeviceFromTheSettingsFileOfTheSameName()
        {
            using (var dc = new DevConf())
            {
                File.WriteAllText(dc.In("plc.5hw"), SettingsFile);
                Assert.Equal(0, dc.Run(dc.In("plc.saiadev"), "/create"));

                DevDocument device = new DevConfAuto().Open(dc.In("plc.saiadev"));
                Assert.NotNull(device);
                Assert.Equal(M5540, device.XmlDoc.SelectSingleNode("LanverexObjectData/Object/@name").Value);
                Assert.Equal("42", Property(device, "this", "this", "system", "systemid"));
                Assert.Equal("SN7", Property(device, "this", "this", "system", "serialnumber"));
                Assert.True(File.Exists(dc.In("__plc.src")));
                Assert.Contains("PcdType EQU __PCD3_M5540__", File.ReadAllText(dc.In("__plc.inc")));
                Assert.Contains("SystemID=42", File.ReadAllText(dc.In("plc.5hw")));

                // a PCD3.M3330's, with S-Bus station 9 and the PGU on its RS-232 port: the settings are kept
                File.WriteAllText(dc.In("m3330.5hw"), SettingsFile.Replace("PCD3.M5540", "PCD3.M3330")
                    .Replace("Station=3\r\nSerialUsed=0\r\nPguPorts=-1", "Station=9\r\nSerialUsed=1\r\nPguPorts=0"));
                Assert.Equal(0, dc.Run(dc.In("m3330.saiadev"), "/create"));
                device = new DevConfAuto().Open(dc.In("m3330.saiadev"));
                Assert.Equal(M3330, device.DeviceName);
                Assert.Equal("9", Property(device, "this", "this", "sbus", "sbusstation"));
                Assert.Equal("1", Property(device, "onboardcomms", "rs232", "serialsbus", "enabledserialsbus"));
                Assert.Contains("Station=9", File.ReadAllText(dc.In("m3330.5hw")));
            }
        }

        [Fact]
        public void CreateTakesTheDefaultDeviceAndRefusesABadPath()
        {
            using (var dc = new DevConf())
            {
                IDevConfAuto auto = new DevConfAuto();
                Directory.CreateDirectory(dc.UserFolder);
                Assert.True(auto.Save(auto.CreateDevice(M3330), Path.Combine(dc.UserFolder, "Default.saiadev"), false, false));

                Assert.Equal(1, dc.Run(dc.In("no-such-folder/plc.saiadev"), "/create"));
                Assert.False(Directory.Exists(dc.In("no-such-folder")));

                Assert.Equal(0, dc.Run(dc.In("plc.saiadev"), "/create"));
                Assert.Equal(M3330, auto.Open(dc.In("plc.saiadev")).XmlDoc.SelectSingleNode("LanverexObjectData/Object/@name").Value);
            }
        }

        [Fact]
        public void TheWindowOpensTheDeviceAndASecondStartHandsItsArgumentsOver()
        {
            using (var dc = new DevConf())
            {
                IDevConfAuto auto = new DevConfAuto();
                string device = dc.In("plc.saiadev");
                Assert.True(auto.Save(auto.CreateDevice(M5540), device, false, false));

                dc.StartWindow(device);
                Assert.True(dc.WaitForAnswer(device, true) == true, "the device is not open in the window: " + dc.Output);

                // file and device type of a second start: the running window opens a new device for that file
                string second = dc.In("second.saiadev");
                Assert.Equal(0, dc.Run(second, M3330));
                Assert.True(dc.WaitForAnswer(second, true) == true, "the second start's device is not open in the window");
                Assert.False(File.Exists(second));
            }
        }

        [Fact]
        public void AFileThatIsNoDeviceIsRefusedAndTheWindowGoesOn()
        {
            using (var dc = new DevConf())
            {
                string other = dc.In("project.xml");
                File.WriteAllText(other, "<?xml version=\"1.0\"?><Project><Name>x</Name></Project>");

                dc.StartWindow(other);
                Assert.True(dc.WaitForAnswer(other, false) == false, "the window does not answer");
                Thread.Sleep(3000);
                Assert.True(dc.IsDeviceOpen(other) == false);

                // the window goes on: a device handed over by a second start opens
                IDevConfAuto auto = new DevConfAuto();
                string device = dc.In("plc.saiadev");
                Assert.True(auto.Save(auto.CreateDevice(M5540), device, false, false));
                Assert.Equal(0, dc.Run(device));
                Assert.True(dc.WaitForAnswer(device, true) == true);
                Assert.True(dc.IsDeviceOpen(other) == false);

                // the message the window shows for it, from the document, with its text beside the program
                string error;
                Assert.False(new DevDocument(new LanverexObjectManager()).Open(other, out error));
                Assert.Equal("@Device_ObjectMissingInXml", error);
                Assert.Contains("Device_ObjectMissingInXml.en=The file '{0}' is not a device file",
                    File.ReadAllText(Path.Combine(DevConf.ProgramFolder, "SDevConf52.saiatext")));
            }
        }

        [Fact]
        public void StartedWithoutArgumentsTheWindowMakesANewDeviceOfTheTypePicked()
        {
            // the program started as its users start it, without argument, on an STA thread of this process; a timer
            // plays the user: File > New, a controller picked in the New Device dialog
            string[] menus = null, listed = null, slots = null;
            bool docked = false, picked = false;
            string deviceName = null;
            Exception failure = null;
            int exitCode = -1;
            Thread thread = new Thread(() =>
            {
                DateTime end = DateTime.Now.AddSeconds(40);
                var timer = new System.Windows.Forms.Timer { Interval = 150 };
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        Form[] open = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToArray();
                        MainForm main = open.OfType<MainForm>().FirstOrDefault();
                        if (DateTime.Now > end)
                        {
                            failure = failure ?? new TimeoutException("still open: " + string.Join(", ", open.Select(f => f.Text)));
                            MainForm.bDiscardAllChangesAndClose = true;
                            Array.ForEach(open, f => f.Close());
                            return;
                        }
                        if (main == null || !main.Visible)
                            return;
                        NewDeviceForm newDevice = open.OfType<NewDeviceForm>().FirstOrDefault();
                        if (newDevice != null)
                        {
                            var selector = (ElveRo.PG5.SelectorWindow.SelectorWindow)newDevice.Controls.Find("selectorWindow2", true)[0];
                            listed = ((TreeView)selector.Controls.Find("treeView1", true)[0]).Nodes.Cast<TreeNode>()
                                .SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => n.Name).ToArray();
                            picked = selector.SelectObject(M3330);
                            ((Button)newDevice.Controls.Find("buttonOK", true)[0]).PerformClick();
                            return;
                        }
                        ViewForm view = main.ActiveMdiChild as ViewForm;
                        if (view != null && view.Visible)
                        {
                            deviceName = view.Document.DeviceName;
                            slots = view.Controls.OfType<CstmListView>().SelectMany(l => l.Items.Cast<ListViewItem>().Select(i => l.Name + ": " + i.Text)).ToArray();
                            view.NotAskToSaveWhenModified = true;
                            main.Close();
                            return;
                        }
                        if (menus == null && main.Enabled)
                        {
                            docked = main.xmlPropertyGrid1.Visible && main.selectorWindow2.Visible && main.messageWindow1.Visible;
                            menus = main.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                            var file = (ToolStripMenuItem)main.MainMenuStrip.Items[0];
                            file.ShowDropDown();
                            ToolStripItem newItem = file.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&New...");
                            main.BeginInvoke((Action)newItem.PerformClick);
                        }
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        MainForm.bDiscardAllChangesAndClose = true;
                        Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList().ForEach(f => f.Close());
                    }
                };
                ThreadExceptionEventHandler error = (s, e) => failure = failure ?? e.Exception;
                Application.ThreadException += error;
                // started once the program's message loop runs: Mono does not run a timer started on a thread that
                // has no window yet when another thread of the process had one
                Thread loop = Thread.CurrentThread;
                EventHandler start = null;
                start = (s, e) =>
                {
                    if (Thread.CurrentThread == loop)
                    {
                        Application.Idle -= start;
                        timer.Start();
                    }
                };
                Application.Idle += start;
                MethodInfo entry = typeof(MainForm).Assembly.EntryPoint;
                try
                {
                    exitCode = (int)entry.Invoke(null, new object[] { new string[0] });
                }
                finally
                {
                    timer.Stop();
                    Application.ThreadException -= error;
                    // the program's handler of the idle time outlives its window (Mono's Idle event is the process's)
                    Application.Idle -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler),
                        entry.DeclaringType.GetMethod("Application_Idle", BindingFlags.NonPublic | BindingFlags.Static));
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            bool bEnded = thread.Join(55000);
            MainForm.bDiscardAllChangesAndClose = false;
            // the window serves a second start of the program (IPC): not after the test
            foreach (IChannel channel in ChannelServices.RegisteredChannels.Where(c => c is IpcChannel || c is IpcServerChannel))
                ChannelServices.UnregisterChannel(channel);
            Assert.True(bEnded, "the main window did not close");
            if (failure != null)
                throw new Exception("configurator run failed", failure);

            Assert.Equal(new[] { "&File", "&Edit", "&Device", "&View", "&Window", "&Help" }, menus);
            Assert.True(docked, "property, selector and message windows not shown");
            Assert.Contains(M3330, listed);
            Assert.Contains("pcd2.controller.pcd2m5540", listed);
            Assert.True(picked);
            Assert.Equal(M3330, deviceName);
            Assert.Equal(new[] { "this: Device properties", "onboardcomms: Port 0, RS-232", "onboardcomms: Port 2, Profi-S-Bus",
                "onboardslots: Slot 0", "onboardslots: Slot 1", "onboardslots: Slot 2", "onboardslots: Slot 3" }, slots);
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void SNetUpdateWritesTheBusSettingsIntoEachDeviceOfTheSNetFile()
        {
            using (var dc = new DevConf())
            {
                IDevConfAuto auto = new DevConfAuto();
                foreach (string name in new[] { "master", "slave" })
                {
                    DevDocument device = auto.CreateDevice(M3330);
                    Assert.True(auto.SetProfiSBus(device, "onboardcomms", "profisbus", true, false, 5, true, "net.saianet", 187500, "s-net"));
                    Assert.True(auto.Save(device, dc.In(name + ".saiadev"), false, false));
                }
                File.WriteAllText(dc.In("net.saianet"), string.Empty);
                File.WriteAllText(dc.In("net.txt"),
                    "[Network]\r\nPath=" + dc.Folder + "\r\nNumSlaves=1\r\n" +
                    "[BusSettings]\r\nProfile=0\r\nBaudRate=4\r\nSlotTime=400\r\nMinTsdr=11\r\nMaxTsdr=200\r\nQuietTime=0\r\nSetupTime=1\r\n" +
                    "GAP=10\r\nHSA=126\r\nRetries=2\r\nDefWatchDog=0\r\n" +
                    "[Master]\r\nPath=" + dc.In("master.lanverex5pc") + "\r\nAddress=10\r\nName=Master\r\nModelName=PCD3.M3330\r\n" +
                    "DevFile=m.gsd\r\nBmpFile=m.bmp\r\nIdentNumber=1\r\n" +
                    "[Slave0]\r\nPath=" + dc.In("slave.lanverex5pc") + "\r\nAddress=11\r\nName=Slave\r\nModelName=PCD3.M3330\r\n" +
                    "DevFile=s.gsd\r\nBmpFile=s.bmp\r\nIdentNumber=2\r\nWatchdog=0\r\nNumPlugins=0\r\n");

                Assert.Equal(0, dc.Run(dc.In("net.saianet"), "/snetupdate"));

                DevDocument master = auto.Open(dc.In("master.saiadev"));
                Assert.Equal("10", Property(master, "onboardcomms", "profisbus", "profisbus", "address"));
                Assert.Equal("500000", Property(master, "onboardcomms", "profisbus", "profisbus", "baudrateprofisbus"));
                Assert.Equal("userdef", Property(master, "onboardcomms", "profisbus", "profisbus", "busprofile"));
                Assert.Equal("400", Property(master, "onboardcomms", "profisbus", "parametersprofisbus", "slottime"));
                Assert.Equal("11", Property(auto.Open(dc.In("slave.saiadev")), "onboardcomms", "profisbus", "profisbus", "address"));
            }
        }

        [Fact]
        public void SavingAgainReplacesOnlyTheGeneratedFilesThatChanged()
        {
            using (var dc = new DevConf())
            {
                // "/create" on a device file that exists opens it and saves it again, with the files it generates
                IDevConfAuto auto = new DevConfAuto();
                string path = dc.In("plc.saiadev");
                Assert.True(auto.Save(auto.CreateDevice(M5540), path, false, false));
                Assert.Equal(0, dc.Run(path, "/create"));
                string include = dc.In("__plc.inc"), source = dc.In("__plc.src"), settings = dc.In("plc.5hw");
                DateTime includeTime = File.GetLastWriteTimeUtc(include), sourceTime = File.GetLastWriteTimeUtc(source);
                DateTime settingsTime = File.GetLastWriteTimeUtc(settings);
                Thread.Sleep(1100);

                Assert.Equal(0, dc.Run(path, "/create"));
                Assert.Equal(includeTime, File.GetLastWriteTimeUtc(include));
                Assert.Equal(sourceTime, File.GetLastWriteTimeUtc(source));
                Assert.Equal(settingsTime, File.GetLastWriteTimeUtc(settings));

                DevDocument device = auto.Open(path);
                DevTool.xDeviceRoot = device.GetDeviceElement();
                Assert.True(DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", "12"));
                Assert.True(auto.Save(device, path, false, false));
                Assert.Equal(0, dc.Run(path, "/create"));
                Assert.Contains("SbusStation EQU 12", File.ReadAllText(include));
                Assert.Contains("Station=12", File.ReadAllText(settings));
                Assert.Equal(sourceTime, File.GetLastWriteTimeUtc(source));
                Assert.Empty(Directory.GetFiles(dc.Folder, "*$"));

                // a source file that can't be replaced makes the save fail: a folder stands in its place, holding
                // one of the new file's name, since Mono copies a file into a folder given as the target
                File.Delete(source);
                Directory.CreateDirectory(Path.Combine(source, "__plc.sr$"));
                Assert.Equal(1, dc.Run(path, "/create"));
            }
        }

        [Fact]
        public void TheControllerOfASettingsFileComesFromItsPcdType()
        {
            using (var dc = new DevConf())
            {
                var manager = new LanverexObjectManager();
                manager.LoadIndex("en");
                var converter = new SPM5hwToLanverexXml(manager);
                string ini = dc.In("plc.5hw");

                Assert.Equal(CC_Global.s5HW_FILENOTFOUND, converter.GetPCDType(ini, null, null));
                File.WriteAllText(ini, "[Pcd]\r\nSystemID=1\r\n");
                Assert.Equal(CC_Global.sUNKOWNTYPE, converter.GetPCDType(ini, null, null));
                File.WriteAllText(ini, "[Pcd]\r\nPcdType=PCD9.X000\r\n");
                Assert.Null(converter.GetPCDType(ini, null, null));
                File.WriteAllText(ini, "[Pcd]\r\nPcdType=PCD3.M3330\r\n");
                Assert.Equal(M3330, converter.GetPCDType(ini, null, null));
                File.WriteAllText(ini, "[Pcd]\r\nPcdType=PCD3_M5540\r\n");
                Assert.Equal(M5540, converter.GetPCDType(ini, null, null));
            }
        }

        [Fact]
        public void ADoubleClickOnAControllerOfTheDeviceSelectionChoosesIt()
        {
            // the choice of the controller when several have the PCD type of a settings file
            var manager = new LanverexObjectManager();
            manager.LoadIndex("en");
            DialogResult result = DialogResult.None;
            string chosen = null;
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (var form = new DeviceSelectionForm(manager, new System.Collections.Generic.List<string> { M5540, M3330 }) { DeviceName = M5540 })
                    {
                        form.Shown += (s, e) => form.BeginInvoke((Action)(() =>
                        {
                            var selector = (ElveRo.PG5.SelectorWindow.SelectorWindow)form.Controls.Find("selectorWindow2", true)[0];
                            Assert.True(selector.SelectObject(M3330));
                            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                                .Invoke(selector.Controls.Find("treeView1", true)[0], new object[] { EventArgs.Empty });
                            if (form.DialogResult == DialogResult.None)
                                form.Close();
                        }));
                        result = form.ShowDialog();
                        chosen = form.DeviceName;
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(30000), "the device selection did not close");
            Assert.Null(failure);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(M3330, chosen);
        }
    }
}
