using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.XMLTools;
using Xunit;

namespace ElveRo.Tests.DevConfDialogs
{
    /// <summary>
    /// Shows the properties of one slot of a device in the property window (XmlPropertyGrid) as the configurator's view
    /// does, on its own STA thread, and opens the dialog of a callback property from the grid's "..." button. A timer
    /// plays the user: it answers the message boxes and runs the script in the dialog. An edit the grid reports goes
    /// into the device as the view saves it.
    /// </summary>
    sealed class GridRun
    {
        public readonly List<string> Messages = new List<string>();
        public string GridValue;            // the property's text in the grid after the dialog
        public bool Reported;               // the grid reported the edit (to the view)
        bool bBusy;

        /// <summary>Clicks a button of the dialog after this tick, as a click that opens a modal box must.</summary>
        public void Click(Form dialog, string sButton)
        {
            Button button = (Button)dialog.Controls.Find(sButton, true)[0];
            bBusy = true;
            dialog.BeginInvoke((Action)(() => { bBusy = false; button.PerformClick(); }));
        }

        static GridItem Item(PropertyGrid grid, string sLabel)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            return root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).First(g => g.Label == sLabel);
        }

        /// <param name="inDialog">called on each tick with the open dialog; true when it is to close</param>
        public void Open(DevDocument document, string sSlot, string sProperty, string sDeviceFile, Func<Form, bool> inDialog)
        {
            // the language manager reads its dictionaries from the start-up folder, which for the test host is not the
            // program's: the dialogs' dictionary shipped beside the program is put where it keeps those it read
            SortedList dictionaries = (SortedList)typeof(LanguageManager).GetField("dictionaryList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            dictionaries["SPropEditors52.saiatext"] = IniStructure.ReadIni(Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "SPropEditors52.saiatext"));
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                Form host = new Form { Width = 400, Height = 600 };
                try
                {
                    // the slot's properties as the view shows them: template merged with the device's data
                    XmlNode xSlot = document.XmlDoc.SelectSingleNode(sSlot);
                    string sObject;
                    XmlNode xData, xSubSlots, xLabel;
                    Assert.True(document.GetSlotContents(xSlot, out sObject, out xData, out xSubSlots, out xLabel));
                    XmlNode xFull = document.ObjectManager.MergePropertiesAndData(sObject, xData);
                    var grid = new ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid { Dock = DockStyle.Fill };
                    host.Controls.Add(grid);
                    grid.SetLanguage();
                    grid.PropertyValueChanged += (s, e) =>
                    {
                        Reported = true;
                        document.SaveSlotProperties(xSlot, sObject, xFull);
                    };
                    host.Show();
                    grid.SetProperties(sObject, DevTool.GetSlotFullPathFromSlotNode(xSlot), (XmlElement)xFull,
                        document.GetDeviceElement(), sDeviceFile, document.ReadOnly);

                    int iPhase = 0;
                    DateTime end = DateTime.Now.AddSeconds(40);
                    var timer = new System.Windows.Forms.Timer { Interval = 150 };
                    timer.Tick += (s, e) =>
                    {
                        try
                        {
                            Form[] open = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f != host).ToArray();
                            if (DateTime.Now > end)
                            {
                                failure = new TimeoutException(sProperty + ", still open: " + string.Join(", ", open.Select(f => f.Text)) + " " + iPhase + " " + Messages.Count);
                                Array.ForEach(open, f => f.Close());
                                host.Close();
                                return;
                            }
                            if (bBusy)
                                return;
                            if (iPhase == 0)
                            {
                                // the property selected, then its "..." button (the visible button of the grid's edit box)
                                grid.property_Grid.SelectedGridItem = Item(grid.property_Grid, sProperty);
                                Button dots = EditorButton(grid.property_Grid);
                                iPhase = 1;
                                bBusy = true;
                                grid.BeginInvoke((Action)(() => { bBusy = false; dots.PerformClick(); }));
                                return;
                            }
                            Form box = open.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                            if (box != null)
                            {
                                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                                box.Controls.OfType<Button>().First().PerformClick();
                                return;
                            }
                            if (open.Length > 0)
                            {
                                if (iPhase == 1 && inDialog(open[0]))
                                    iPhase = 2;
                                return;
                            }
                            if (iPhase == 2)
                            {
                                GridValue = (string)Item(grid.property_Grid, sProperty).Value;
                                timer.Stop();
                                host.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            failure = ex;
                            Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList().ForEach(f => f.Close());
                        }
                    };
                    timer.Start();
                    Application.Run(host);
                    timer.Dispose();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                host.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(60000), "property window thread did not end");
            if (failure != null)
                throw new Exception("property window run failed", failure);
        }

        static Button EditorButton(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                Button button = child as Button;
                if (button != null && button.Visible && child.Parent.GetType().Name == "PropertyGridTextBox")
                    return button;
                button = EditorButton(child);
                if (button != null)
                    return button;
            }
            return null;
        }
    }

    public class DevConfDialogsTests
    {
        const string M5540 = "pcd3.controller.pcd3m5540";
        const string DeviceSlot = "//Category[@name='this']/Slot[@name='this']";

        static string Value(DevDocument document, string sSlot, string sProperty) =>
            document.XmlDoc.SelectSingleNode(sSlot + "//Item[@name='" + sProperty + "']").InnerText;

        static void Type(Control box, string sText)
        {
            // key by key at the caret, as the user types
            foreach (char c in sText)
            {
                ((TextBox)box).SelectionStart = box.Text.Length;
                ((TextBox)box).SelectedText = c.ToString();
            }
        }

        [Fact]
        public void DynamicResourcesDialogReturnsItsValueIntoTheGridAndTheDevice()
        {
            DevDocument document = new ElveRo.PG5.DevConfAuto.DevConfAuto().CreateDevice(M5540);
            var run = new GridRun();
            run.Open(document, DeviceSlot, "Dynamic resources", document.FilePath, dialog =>
            {
                Assert.Equal("MediaAllocationDialog", dialog.GetType().Name);
                dialog.Controls.Find("mediaCtrlRegisters", true)[0].Controls.Find("intTextLastAddress", true)[0].Text = "5000";
                dialog.Controls.Find("mediaCtrlTimers", true)[0].Controls.Find("intTextLastAddress", true)[0].Text = "50";
                run.Click(dialog, "buttonOK");
                return true;
            });

            Assert.Empty(run.Messages);
            Assert.Equal("User defined", run.GridValue.TrimEnd());
            Assert.True(run.Reported);
            string sValue = Value(document, DeviceSlot, "mediaallocation");
            Assert.StartsWith("FirstRegister=0;LastRegister=5000;FirstText=0;LastText=3999;", sValue);
            Assert.Contains(";FirstTimer=0;LastTimer=50;FirstCounter=100;", sValue);
        }

        [Fact]
        public void DynamicResourcesDialogShowsTheMediaTheLastBuildUsed()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "dialogs-" + Guid.NewGuid().ToString("N"));
            string sDevice = Path.Combine(sFolder, "plc.saiadev");
            Directory.CreateDirectory(sFolder);
            try
            {
                // the program built for the device beside it: 150 registers and 12 timers used
                File.WriteAllText(Path.Combine(sFolder, "plc.pcd"), "5 0 4095 150\n18 0 99 12\n");
                DevDocument document = new ElveRo.PG5.DevConfAuto.DevConfAuto().CreateDevice(M5540);
                foreach (string[] expected in new[] { new[] { "150", "12", "0" }, new[] { "unknown", "unknown", "unknown" } })
                {
                    var used = new List<string>();
                    var run = new GridRun();
                    run.Open(document, DeviceSlot, "Dynamic resources", sDevice, dialog =>
                    {
                        foreach (string sMedia in new[] { "mediaCtrlRegisters", "mediaCtrlTimers", "mediaCtrlCounters" })
                            used.Add(dialog.Controls.Find(sMedia, true)[0].Controls.Find("labelUsed", true)[0].Text);
                        run.Click(dialog, "buttonCancel");
                        return true;
                    });
                    Assert.Equal(expected, used);
                    // not built: no program file
                    File.Delete(Path.Combine(sFolder, "plc.pcd"));
                }
            }
            finally
            {
                Directory.Delete(sFolder, true);
            }
        }

        [Fact]
        public void TheDialogsRefuseAWrongEntry()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "dialogs-" + Guid.NewGuid().ToString("N"));
            string sDevice = Path.Combine(sFolder, "dev", "plc.saiadev");
            Directory.CreateDirectory(Path.GetDirectoryName(sDevice));
            try
            {
                // dynamic resources: timers past the last timer, then non-volatile flags before the last volatile flag;
                // the dialog stays open at each, then is cancelled
                var auto = new ElveRo.PG5.DevConfAuto.DevConfAuto();
                DevDocument document = auto.CreateDevice(M5540);
                string sBefore = Value(document, DeviceSlot, "mediaallocation");
                var run = new GridRun();
                run.Open(document, DeviceSlot, "Dynamic resources", sDevice, dialog =>
                {
                    if (run.Messages.Count == 0)
                        dialog.Controls.Find("mediaCtrlTimers", true)[0].Controls.Find("intTextLastAddress", true)[0].Text = "150";
                    else if (run.Messages.Count == 1)
                    {
                        dialog.Controls.Find("mediaCtrlTimers", true)[0].Controls.Find("intTextLastAddress", true)[0].Text = "99";
                        dialog.Controls.Find("mediaCtrlFlags", true)[0].Controls.Find("intTextFirstAddress", true)[0].Text = "4000";
                    }
                    run.Click(dialog, run.Messages.Count < 2 ? "buttonOK" : "buttonCancel");
                    return run.Messages.Count >= 2;
                });
                Assert.Equal(new[] { "The timers go past the last timer.",
                    "The non-volatile flags begin before the last volatile flag." }, run.Messages);
                Assert.Equal("Default", run.GridValue);
                Assert.Equal(sBefore, Value(document, DeviceSlot, "mediaallocation"));

                // symbols of an input card: a name that is no symbol name
                const string Slot0 = "//Category[@name='onboardslots']/Slot[@name='slot0']";
                Assert.True(auto.PutObjectInSlot(document, "pcd3.io.pcd3e110", "onboardslots.slot0"));
                run = new GridRun();
                run.Open(document, Slot0, "Input symbols", sDevice, dialog =>
                {
                    if (run.Messages.Count == 0)
                    {
                        DataGridView symbols = dialog.Controls.Find("symbolGrid1", true)[0].Controls.OfType<DataGridView>().First();
                        symbols.CurrentCell = symbols.Rows[1].Cells["FullName"];
                        symbols.BeginEdit(true);
                        symbols.EditingControl.Text = "bad name";
                        symbols.EndEdit();
                    }
                    run.Click(dialog, run.Messages.Count == 0 ? "buttonOK" : "buttonCancel");
                    return run.Messages.Count == 1;
                });
                Assert.Equal(new[] { "A symbol definition is not valid: correct it first." }, run.Messages);
                Assert.Equal("", Value(document, Slot0, "symbols0"));

                // FTP user: the characters the server refuses (space, comma) are not taken
                const string Ethernet = "//Category[@name='onboardcomms']/Slot[@name='ethernet']";
                run = new GridRun();
                run.Open(document, Ethernet, "FTP user 1", sDevice, dialog =>
                {
                    Control name = dialog.Controls.Find("textBoxUserName", true)[0];
                    Type(name, "ad min,1");
                    Assert.Equal("admin1", name.Text);
                    Type(dialog.Controls.Find("textBoxPassword", true)[0], "pw");
                    run.Click(dialog, "buttonOK");
                    return true;
                });
                Assert.Equal("admin1,pw,0x10,0x10", Value(document, Ethernet, "ftpuser1"));

                // S-Net file of a network without this device: refused, the bus settings stay
                const string ProfiSBus = "//Category[@name='onboardcomms']/Slot[@name='profisbus']";
                document = auto.CreateDevice("pcd3.controller.pcd3m3330");
                File.WriteAllText(Path.Combine(sFolder, "other.snet"), string.Empty);
                File.WriteAllText(Path.Combine(sFolder, "other.txt"),
                    "[Network]\r\nPath=" + sFolder + "\r\nNumSlaves=0\r\n" +
                    "[BusSettings]\r\nProfile=0\r\nBaudRate=4\r\nSlotTime=400\r\nMinTsdr=11\r\nMaxTsdr=200\r\nQuietTime=0\r\nSetupTime=1\r\n" +
                    "GAP=10\r\nHSA=126\r\nRetries=2\r\nDefWatchDog=0\r\n" +
                    "[Master]\r\nPath=" + Path.Combine(sFolder, "dev", "other.lanverex5pc") + "\r\nAddress=10\r\nName=Master\r\n" +
                    "ModelName=PCD3.M3330\r\nDevFile=m.gsd\r\nBmpFile=m.bmp\r\nIdentNumber=1\r\n");
                run = new GridRun();
                run.Open(document, ProfiSBus, "S-Net file", sDevice, dialog =>
                {
                    // the open file dialog, in the project folder: the file name typed, then Open
                    dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = "other.snet";
                    dialog.BeginInvoke((Action)dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick);
                    return true;
                });
                Assert.Equal(new[] { "The device is not in the network of this S-Net file." }, run.Messages);
                Assert.Equal("", Value(document, ProfiSBus, "snetfilename"));
                Assert.Equal("0", Value(document, ProfiSBus, "address"));
            }
            finally
            {
                Directory.Delete(sFolder, true);
            }
        }
    }
}
