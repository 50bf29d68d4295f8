using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.SelectorWindow;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;

namespace ElveRo.Tests.DevConfEditing
{
    /// <summary>
    /// The configurator's main window on its own STA thread, a device file opened in it as the program opens its
    /// argument. A timer plays the user: it runs the steps one after the other (a step returning false is tried
    /// again on the next tick) and answers the message boxes the program shows, keeping their texts.
    /// </summary>
    sealed class Configurator
    {
        public readonly List<string> Boxes = new List<string>();
        public DialogResult Answer = DialogResult.Yes;
        public Func<Form, bool> OnDialog = f => false;
        public MainForm Main;

        public ViewForm View => Main.MdiChildren.OfType<ViewForm>().First();

        public void Run(string sDeviceFile, params Func<bool>[] steps)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    Main = new MainForm();
                    Main.objectManager = new LanverexObjectManager();
                    Main.objectManager.LoadIndex("en");
                    int iStep = -1;
                    bool bBusy = false;
                    Action<Exception> Stop = null;
                    DateTime end = DateTime.Now.AddSeconds(40);
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        try
                        {
                            Form[] open = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f.Visible && f != Main && !(f is ViewForm)).ToArray();
                            if (DateTime.Now > end)
                                throw new TimeoutException("step " + iStep + " not done; open: " + string.Join(", ", open.Select(f => f.Text)));
                            foreach (Form dialog in open)
                            {
                                if (OnDialog(dialog))
                                    return;
                                Button[] buttons = dialog.Controls.OfType<Button>().ToArray();
                                Button answer = buttons.FirstOrDefault(b => b.Text.Replace("&", "") == Answer.ToString()) ?? buttons.FirstOrDefault(b => b.Text == "OK");
                                if (answer != null)
                                {
                                    Boxes.Add(dialog.Text + ": " + BoxText(dialog));
                                    answer.PerformClick();
                                    return;
                                }
                            }
                            if (bBusy)
                                return; // a step waits in a message box
                            bBusy = true;
                            // run outside the tick: Mono's timer does not tick again while its handler runs
                            Main.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    if (iStep < 0 ? Main.OpenFile(sDeviceFile, false) : steps[iStep]())
                                        iStep++;
                                    if (iStep == steps.Length)
                                    {
                                        timer.Stop();
                                        Main.MdiChildren.OfType<ViewForm>().ToList().ForEach(v => v.NotAskToSaveWhenModified = true);
                                        Main.Close();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Stop(ex);
                                }
                                bBusy = false;
                            }));
                        }
                        catch (Exception ex)
                        {
                            Stop(ex);
                        }
                    };
                    Stop = ex =>
                    {
                        timer.Stop();
                        failure = ex;
                        Main.MdiChildren.OfType<ViewForm>().ToList().ForEach(v => v.NotAskToSaveWhenModified = true);
                        Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f != Main).ToList().ForEach(f => f.Close());
                        Main.Close();
                    };
                    timer.Start();
                    Application.Run(Main);
                    // the X clipboard is no longer served once this thread ends: a program started later would wait on it
                    Clipboard.Clear();
                    timer.Dispose();
                    Main.Dispose();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            bool bEnded = thread.Join(55000);
            // the window serves a second start of the program (IPC): not after the test
            foreach (IChannel channel in ChannelServices.RegisteredChannels.Where(c => c is IpcChannel || c is IpcServerChannel))
                ChannelServices.UnregisterChannel(channel);
            Assert.True(bEnded, "configurator thread did not end");
            if (failure != null)
                throw new Exception("configurator run failed; message boxes: " + string.Join(" | ", Boxes), failure);
        }

        /// <summary>The text of a message box (Mono's message box draws it).</summary>
        static string BoxText(Form box)
        {
            FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field == null ? string.Empty : (string)field.GetValue(box);
        }

        /// <summary>A message box as the program shows it (title: text), its texts from the program's dictionary.</summary>
        public string Box(string sTitle, string sText, params object[] args) =>
            Main.languageManager.GetMessage(sTitle) + ": " + string.Format(Main.languageManager.GetMessage(sText), args);

        /// <summary>Clicks a command of the main menu (its entry's item, its state asked first as the open menu asks).</summary>
        public void Menu(string sItem)
        {
            var item = (Syncfusion.Windows.Forms.Tools.XPMenus.BarItem)typeof(MainForm).GetField("barItem" + sItem, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Main);
            item.PerformUpdateUI();
            Assert.True(item.Enabled, sItem + " is disabled");
            item.PerformClick();
        }

        /// <summary>Clicks an entry of the view's context menu, opened first on the selected slot.</summary>
        public void ContextMenu(string sItem)
        {
            System.Windows.Forms.ContextMenu menu = ((Control)View.ActiveControl).ContextMenu;
            typeof(System.Windows.Forms.ContextMenu).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new object[] { EventArgs.Empty });
            ((MenuItem)typeof(ViewForm).GetField("menu" + sItem, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(View)).PerformClick();
        }

        /// <summary>Selects a slot in the view as a click on it does.</summary>
        public void Select(string sSlotFullPath)
        {
            ListViewItem lvi = View.Controls.OfType<ListView>().SelectMany(l => l.Items.Cast<ListViewItem>())
                .First(i => i.Tag is ViewForm.ViewData && ((ViewForm.ViewData)i.Tag).sFullPath == sSlotFullPath);
            lvi.ListView.Focus();
            lvi.ListView.SelectedItems.Clear();
            lvi.Selected = true;
            lvi.Focused = true;
        }

        /// <summary>Double-clicks a module in the selector window.</summary>
        public void SelectorDoubleClick(string sObjectName)
        {
            Assert.True(Main.selectorWindow2.SelectObject(sObjectName), sObjectName + " not in the selector");
            TreeView tree = LabelEditor.EditorRun.Find<TreeView>(Main.selectorWindow2);
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { EventArgs.Empty });
        }

        /// <summary>The module in a slot of the device shown.</summary>
        public string Module(string sCategory, string sSlot)
        {
            XmlNode name = View.Document.XmlDoc.SelectSingleNode("LanverexObjectData/Object/SlotList/Category[@name='" + sCategory + "']/Slot[@name='" + sSlot + "']/Object/@name");
            return name == null || name.Value == string.Empty ? null : name.Value;
        }

        /// <summary>The lines of the message window.</summary>
        public string Messages()
        {
            ListView list = Main.messageWindow1.Controls.OfType<ListView>().First(l => l.Visible);
            return string.Join("\n", list.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(si => si.Text))));
        }
    }

    public class EditingTests : IDisposable
    {
        const string M5540 = "pcd3.controller.pcd3m5540";
        readonly string sDir = Path.Combine(Path.GetTempPath(), "devconfedit-" + Guid.NewGuid().ToString("N"));
        readonly Configurator ui = new Configurator();

        public EditingTests()
        {
            Directory.CreateDirectory(sDir);
        }

        public void Dispose()
        {
            Directory.Delete(sDir, true);
        }

        /// <summary>A device file of the template, with modules put into slots ("slot path=module").</summary>
        string Device(string sType, params string[] modules)
        {
            var auto = new ElveRo.PG5.DevConfAuto.DevConfAuto();
            DevDocument document = auto.CreateDevice(sType);
            foreach (string module in modules)
                Assert.True(auto.PutObjectInSlot(document, module.Split('=')[1], module.Split('=')[0]), module);
            string sFile = Path.Combine(sDir, "plc.saiadev");
            Assert.True(auto.Save(document, sFile, false, false));
            return sFile;
        }

        [Fact]
        public void CardFromTheSelectorGoesIntoTheFreeSlotAndTheTemplateScriptRefusesOne()
        {
            bool bModified = true;
            ui.Run(Device(M5540),
                () => { bModified = ui.View.Document.IsModified; ui.Select("onboardslots.slot0"); return true; },
                () => { ui.SelectorDoubleClick("pcd3.io.pcd3e110"); return true; },
                () =>
                {
                    Assert.Equal("pcd3.io.pcd3e110", ui.Module("onboardslots", "slot0"));
                    Assert.True(ui.View.Document.IsModified);
                    Assert.Empty(ui.Boxes);
                    // an analog module in slot 3: the device template's insertion script says no
                    ui.Select("onboardslots.slot3");
                    return true;
                },
                () => { ui.SelectorDoubleClick("pcd3.io.pcd3w340"); return true; },
                () =>
                {
                    Assert.Null(ui.Module("onboardslots", "slot3"));
                    Assert.Equal(new[] { ui.Box("@Device_CannotAddCard", "@Device_CardNotAllowedInSlot") }, ui.Boxes);
                    return true;
                });
            Assert.False(bModified);
        }
    
        [Fact]
        public void CardsAreCopiedCutDeletedAndMovedWithUndoAndRedo()
        {
            Func<string> slots = () => string.Join(",", Enumerable.Range(0, 4).Select(i => ui.Module("onboardslots", "slot" + i) ?? "-"));
            const string E110 = "pcd3.io.pcd3e110";
            var seen = new List<string>();
            Func<bool> see = () => { seen.Add(slots()); return true; };
            ui.Run(Device(M5540, "onboardslots.slot0=" + E110),
                // copy slot 0 into slot 2, undo, redo
                () => { ui.Select("onboardslots.slot0"); ui.Menu("Copy"); return true; },
                () => { ui.Select("onboardslots.slot2"); ui.Menu("Paste"); return see(); },
                () => { ui.Menu("Undo"); return see(); },
                () => { ui.Menu("Redo"); return see(); },
                // cut slot 2, paste into slot 3, undo both, redo both
                () => { ui.Select("onboardslots.slot2"); ui.Menu("Cut"); return see(); },
                () => { ui.Select("onboardslots.slot3"); ui.Menu("Paste"); return see(); },
                () => { ui.Menu("Undo"); return see(); },
                () => { ui.Menu("Undo"); return see(); },
                () => { ui.Menu("Redo"); ui.Menu("Redo"); return see(); },
                // delete slot 0 (asked, answered Yes), undo, redo
                () => { ui.Select("onboardslots.slot0"); ui.Menu("Delete"); return see(); },
                () => { ui.Menu("Undo"); return see(); },
                () => { ui.Menu("Redo"); return see(); },
                // move slot 3 up (context menu of the slot), undo, redo
                () => { ui.Select("onboardslots.slot3"); ui.ContextMenu("MoveUp"); return see(); },
                () => { ui.Menu("Undo"); return see(); },
                () => { ui.Menu("Redo"); return see(); });
            Assert.Equal(new[]
            {
                E110 + ",-," + E110 + ",-", E110 + ",-,-,-", E110 + ",-," + E110 + ",-",
                E110 + ",-,-,-", E110 + ",-,-," + E110, E110 + ",-,-,-", E110 + ",-," + E110 + ",-", E110 + ",-,-," + E110,
                "-,-,-," + E110, E110 + ",-,-," + E110, "-,-,-," + E110,
                "-,-," + E110 + ",-", "-,-,-," + E110, "-,-," + E110 + ",-",
            }, seen);
            Assert.Equal(new[] { ui.Box("@Device_Delete", "@Device_DeleteContents") }, ui.Boxes);
        }
    
        [Fact]
        public void ATwoSlotModuleFromTheSelectorFillsTheLastSlotsOfTheListAndLeavesThemAgain()
        {
            const string E110 = "pcd3.io.pcd3e110";
            ui.Run(Device(M5540),
                () =>
                {
                    // the card taken as a module two slots wide, put into the slot before the last one
                    ((XmlElement)ui.Main.objectManager.GetTemplateNode(E110, null)).SetAttribute("slots", "2");
                    ui.Select("onboardslots.slot2");
                    return true;
                },
                () => { ui.SelectorDoubleClick(E110); return true; },
                () =>
                {
                    Assert.Equal(E110, ui.Module("onboardslots", "slot2"));
                    Assert.Equal("reserved", ui.Module("onboardslots", "slot3"));
                    ui.Select("onboardslots.slot2");
                    ui.Menu("Delete");
                    return true;
                },
                // put into the last slot, its reserved slot past the end of the list, and deleted again
                () => { ui.Select("onboardslots.slot3"); ui.SelectorDoubleClick(E110); return true; },
                () => { Assert.Equal(E110, ui.Module("onboardslots", "slot3")); ui.Select("onboardslots.slot3"); ui.Menu("Delete"); return true; },
                () => ui.Module("onboardslots", "slot3") == null);
            Assert.Equal(Enumerable.Repeat(ui.Box("@Device_Delete", "@Device_DeleteContents"), 2), ui.Boxes);
        }

        [Fact]
        public void TheContextMenuOpensAgainWhileTheCheckOfItsMovesRuns()
        {
            var popup = typeof(System.Windows.Forms.ContextMenu).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic);
            ui.Run(Device(M5540, "onboardslots.slot0=pcd3.io.pcd3e110"),
                () => { ui.Select("onboardslots.slot0"); return true; },
                () =>
                {
                    // opened, closed and opened again at once: the check of the first opening still runs
                    popup.Invoke(((Control)ui.View.ActiveControl).ContextMenu, new object[] { EventArgs.Empty });
                    ui.ContextMenu("MoveDown");
                    return true;
                },
                () => ui.Module("onboardslots", "slot1") == "pcd3.io.pcd3e110");
        }

        [Fact]
        public void AMoveAndItsUndoLeaveTheViewTakingTheMessagesOnce()
        {
            int iHandlers = 0;
            ui.Run(Device(M5540, "onboardslots.slot0=pcd3.io.pcd3e110"),
                () => { ui.Select("onboardslots.slot0"); ui.ContextMenu("MoveDown"); return true; },
                () => { ui.Menu("Undo"); return true; },
                () =>
                {
                    var handlers = (Delegate)typeof(ElveRo.PG5.MessageWindow.MessageWindow).GetField("MWMessageSelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui.Main.messageWindow1);
                    iHandlers = handlers.GetInvocationList().Count(h => h.Target == ui.View);
                    return true;
                });
            Assert.Equal(1, iHandlers);
        }

        [Fact]
        public void PropertyChangedInTheGridMarksTheDeviceAndTheScriptReportsAWrongValue()
        {
            PropertyGrid grid = null;
            bool bModifiedBefore = true;
            Func<string, PropertyDescriptor> property = name => TypeDescriptor.GetProperties(grid.SelectedObject)[name];
            Func<string> filterTime = () => ui.View.Document.XmlDoc.SelectSingleNode(
                "//Category[@name='onboardslots']/Slot[@name='slot0']/Object/PropertyList/Category/Item[@name='filtertime']").InnerText;
            ui.Run(Device(M5540, "onboardslots.slot0=pcd3.io.pcd3w340"),
                () => { bModifiedBefore = ui.View.Document.IsModified; ui.Select("onboardslots.slot0"); return true; },
                () =>
                {
                    // the slot's properties are shown once the selection rests
                    grid = ui.Main.xmlPropertyGrid1.property_Grid;
                    if (grid.SelectedObject == null || property("Filter time (ms)") == null)
                        return false;
                    grid.Focus();
                    property("Filter time (ms)").SetValue(grid.SelectedObject, "50");
                    Assert.True(ui.View.Document.IsModified);
                    Assert.Equal("50", filterTime());
                    Assert.Equal("", ui.Messages());
                    // a value the module's validation script refuses: its message in the message window
                    property("Filter time (ms)").SetValue(grid.SelectedObject, "5000");
                    Assert.Contains("The filter time is from 1 to 1000 ms.", ui.Messages());
                    return true;
                },
                // the message stays when the property window is left for the view
                () => { ui.Select("onboardslots.slot1"); return true; },
                () => ui.Messages().Contains("The filter time is from 1 to 1000 ms."));
            Assert.False(bModifiedBefore);
            Assert.Empty(ui.Boxes);
        }

        [Fact]
        public void ValidationPassesACorrectDeviceAndReportsAnOverloadedOne()
        {
            const string W340 = "pcd3.io.pcd3w340";
            string sMessages = null;
            ui.Run(Device(M5540, "onboardslots.slot0=" + W340),
                () => { ui.Menu("Validate"); return true; },
                () =>
                {
                    Assert.Equal(new[] { ui.Main.Title + ": " + string.Format(ui.Main.languageManager.GetMessage("@MainForm_ValidationOk"), "plc.saiadev") }, ui.Boxes);
                    Assert.Equal("", ui.Messages());
                    // a second analog module: more V+ current than the controller supplies
                    ui.Select("onboardslots.slot1");
                    ui.SelectorDoubleClick(W340);
                    return true;
                },
                () => { ui.Menu("Validate"); return true; },
                () => { sMessages = ui.Messages(); return true; });
            Assert.Single(ui.Boxes);
            Assert.Contains("The modules draw more current than the controller supplies.", sMessages);
        }

        // The new device dialog (File > New, Change device type) answered with a device type (a PCD3.M3330 by default)
        private static bool ChooseM3330(Form dialog) => Choose(dialog, "pcd3.controller.pcd3m3330");

        private static bool Choose(Form dialog, string sType)
        {
            if (!(dialog is NewDeviceForm))
                return false;
            Assert.True(LabelEditor.EditorRun.Find<SelectorWindow>(dialog).SelectObject(sType));
            ((Button)dialog.Controls.Find("buttonOK", true)[0]).PerformClick();
            return true;
        }

        [Fact]
        public void ANewDeviceShowsItsOwnPropertiesNotThoseOfTheViewBefore()
        {
            ui.OnDialog = ChooseM3330;
            Func<string> shown = () => ui.Main.xmlPropertyGrid1.label_Item.Text;
            ui.Run(Device(M5540, "onboardslots.slot1=pcd3.io.pcd3w340"),
                () => { ui.Select("onboardslots.slot1"); return true; },
                () => shown() == "Slot 1 : PCD3.W340, 8 analog inputs",
                () => { ui.Menu("New"); return true; },
                () => shown() == "Device properties : PCD3.M3330 settings",
                // a PCD2.M5540 after the card of the first view is selected again: its own device slot is shown
                () => { ui.Select("onboardslots.slot1"); return true; },
                () => shown() == "Slot 1 : PCD3.W340, 8 analog inputs",
                () => { ui.OnDialog = dialog => Choose(dialog, "pcd2.controller.pcd2m5540"); ui.Menu("New"); return true; },
                () => shown() == "Device properties : PCD2.M5540 settings",
                // back to the first view as a click on its title bar activates it
                () => { ui.View.Activate(); return true; },
                () => shown() == "Slot 1 : PCD3.W340, 8 analog inputs");
        }

        [Fact]
        public void ChangedDeviceTypeKeepsTheCardsThatFitAndTellsTheOthers()
        {
            ui.OnDialog = ChooseM3330;
            ui.Run(Device(M5540, "onboardslots.slot0=pcd3.io.pcd3e110", "onboardslots.slot3=pcd3.io.pcd3a460", "slots.expansion=pcd3.expansion.pcd3c100"),
                () => { ui.Select("this.this"); ui.Menu("ChangeDeviceType"); return true; },
                () =>
                {
                    Assert.Equal("pcd3.controller.pcd3m3330", ui.View.Document.DeviceName);
                    Assert.True(ui.View.Document.IsModified);
                    Assert.Equal("pcd3.io.pcd3e110", ui.Module("onboardslots", "slot0"));
                    Assert.Equal("pcd3.io.pcd3a460", ui.Module("onboardslots", "slot3"));
                    Assert.Null(ui.Module("slots", "expansion"));
                    return true;
                });
            Assert.Equal(new[] { ui.Main.Title + ": " + string.Format(ui.Main.languageManager.GetMessage("@MainForm_ModulesNotKept"),
                "PCD3.C100, module holder with 4 I/O slots" + Environment.NewLine) }, ui.Boxes);
        }
    }
}
