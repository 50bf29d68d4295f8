using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.ModuleLabelEditor;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.Tests.UpDownload;
using Xunit;

namespace ElveRo.Tests.LabelEditor
{
    /// <summary>
    /// Shows the label editor as the configurator's Labels command does (modal, on its own STA thread). A timer plays
    /// the user: it answers the label type and save questions and runs the edit once the labels are shown.
    /// </summary>
    sealed class EditorRun
    {
        public string LabelTypeAnswer;          // "pcd2"/"pcd3" when the type is asked
        public bool TypeAsked, SaveAsked;
        public Action<LabelsEditorMainForm, PropertyGrid> OnLabelsShown;
        public bool Modified;
        public XmlDocument Result;

        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void Show(XmlDocument xDevice, LanverexObjectManager manager, string sFile, bool bReadOnly)
        {
            // the editor keeps its window placement in the working folder (LabelEditor.config)
            string sOldFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                LabelsEditorMainForm editor = new LabelsEditorMainForm(xDevice, manager, sFile, false, bReadOnly);
                bool bEdited = false;
                DateTime end = DateTime.Now.AddSeconds(40);
                var timer = new System.Windows.Forms.Timer { Interval = 150 };
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        Form[] open = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToArray();
                        if (DateTime.Now > end)
                        {
                            failure = new TimeoutException("editor still open: " + string.Join(", ", open.Select(f => f.Text)));
                            Array.ForEach(open, f => f.Close());
                            return;
                        }
                        LabelTypeSelectionForm typeForm = open.OfType<LabelTypeSelectionForm>().FirstOrDefault();
                        if (typeForm != null)
                        {
                            TypeAsked = true;
                            ((RadioButton)typeForm.Controls.Find(LabelTypeAnswer == "pcd2" ? "radioButtonPCD2" : "radioButtonPCD3", true)[0]).Checked = true;
                            ((Button)typeForm.AcceptButton).PerformClick();
                            return;
                        }
                        Button yes = open.Where(f => f != editor).SelectMany(f => f.Controls.OfType<Button>()).FirstOrDefault(b => b.DialogResult == DialogResult.Yes || b.Text == "Yes");
                        if (yes != null)
                        {
                            SaveAsked = true;
                            yes.PerformClick();
                            return;
                        }
                        if (!bEdited && editor.CurrentViewForm != null && editor.CurrentViewForm.Visible)
                        {
                            bEdited = true;
                            OnLabelsShown(editor, Find<PropertyGrid>(editor.xmlPropertyGrid1));
                            // closed after this tick, so the timer goes on answering the save question
                            editor.BeginInvoke((Action)editor.Close);
                        }
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList().ForEach(f => f.Close());
                    }
                };
                timer.Start();
                editor.ShowDialog();
                timer.Stop();
                Modified = editor.IsDeviceDocumentModified();
                Result = editor.GetXmlDeviceDocument();
                editor.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            bool bEnded = thread.Join(60000);
            Environment.CurrentDirectory = sOldFolder;
            Assert.True(bEnded, "label editor thread did not end");
            if (failure != null)
                throw new Exception("label editor run failed", failure);
        }
    }

    public class LabelEditorTests
    {
        static LanverexObjectManager Manager()
        {
            LanverexObjectManager manager = new LanverexObjectManager();
            Assert.True(manager.LoadIndex("en"));
            return manager;
        }

        static string Item(XmlNode xLabel, string sName) => xLabel.SelectSingleNode("PropertyList/Category/Item[@name='" + sName + "']").InnerText;

        [Fact]
        public void EditedLabelGoesBackIntoTheDeviceAndItsFile()
        {
            // a PCD2 with PCD2 cards and a PCD3 module holder: two label types
            var auto = new ElveRo.PG5.DevConfAuto.DevConfAuto();
            DevDocument document = auto.CreateDevice("pcd2.controller.pcd2m5540");
            Assert.True(auto.PutObjectInSlot(document, "pcd2.io.pcd2e110", "onboardslots.slot0"));
            Assert.True(auto.PutObjectInSlot(document, "pcd2.io.pcd2a400", "onboardslots.slot1"));
            Assert.True(auto.PutObjectInSlot(document, "pcd3.expansion.pcd3c100", "slots.expansion"));
            Assert.True(auto.PutObjectInSlot(document, "pcd3.io.pcd3e110", "slots.expansion.slots.slot0"));
            string sFile = Path.Combine(Path.GetTempPath(), "labels-" + Guid.NewGuid().ToString("N") + ".saiadev");
            LanverexObjectManager manager = Manager();

            string[] shown = null;
            var run = new EditorRun { LabelTypeAnswer = "pcd2" };
            run.OnLabelsShown = (editor, grid) =>
            {
                shown = editor.CurrentViewForm.Controls.OfType<ElveRo.PG5.ModuleLabelEditor.Label>().Select(l => l.XmlLabel.ParentNode.Attributes["name"].Value).ToArray();
                // the first label is selected: its properties are in the grid, edited as the user does
                TypeDescriptor.GetProperties(grid.SelectedObject)["Input 3 text"].SetValue(grid.SelectedObject, "Pump 3");
                TypeDescriptor.GetProperties(grid.SelectedObject)["Line 4 visible"].SetValue(grid.SelectedObject, "No");
                Assert.Equal("Pump 3", Item(((ElveRo.PG5.ModuleLabelEditor.Label)editor.CurrentViewForm.Controls[0]).XmlLabel, "texthtextinput3"));
                Assert.True(editor.CurrentViewForm.WorkingDocumentModified);
                // the close box Mono shows for the maximized view: the view stays open with its edits
                editor.CurrentViewForm.Close();
                Assert.False(editor.CurrentViewForm.IsDisposed);
            };
            run.Show(document.XmlDoc, manager, sFile, false);

            Assert.True(run.TypeAsked);
            Assert.Equal(new[] { "pcd2.io.pcd2e110", "pcd2.io.pcd2a400" }, shown);
            Assert.True(run.SaveAsked);
            Assert.True(run.Modified);

            // as the Labels command hands the result on: a new document of the device, then saved
            DevDocument newDocument = new DevDocument(manager);
            Assert.True(newDocument.New("pcd2.controller.pcd2m5540"));
            newDocument.XmlDoc = run.Result;
            try
            {
                Assert.True(auto.Save(newDocument, sFile, false, false));
                XmlDocument saved = new XmlDocument();
                saved.Load(sFile);
                XmlNode xLabel = saved.SelectSingleNode("//Slot[@name='slot0']/Object[@name='pcd2.io.pcd2e110']/Label");
                Assert.Equal("Pump 3", Item(xLabel, "texthtextinput3"));
                Assert.Equal("0", Item(xLabel, "visiblehline4"));
                Assert.Equal("1", Item(xLabel, "visiblehline3"));
                Assert.Equal("I0", Item(xLabel, "texthtextinput0"));
            }
            finally
            {
                File.Delete(sFile);
            }
        }

        [Fact]
        public void ReadOnlyDeviceRefusesLabelEdits()
        {
            // a PCD1: its own label heads those of its PCD2 cards, one label type, nothing asked
            var auto = new ElveRo.PG5.DevConfAuto.DevConfAuto();
            DevDocument document = auto.CreateDevice("pcd1.controller.pcd1m2120");
            Assert.True(auto.PutObjectInSlot(document, "pcd2.io.pcd2e110", "onboardslots.slot1"));
            string sBefore = document.XmlDoc.OuterXml;

            int iLabels = 0;
            bool bAllReadOnly = false;
            var run = new EditorRun();
            run.OnLabelsShown = (editor, grid) =>
            {
                iLabels = editor.CurrentViewForm.Controls.Count;
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(grid.SelectedObject);
                bAllReadOnly = properties.Count > 10 && properties.Cast<PropertyDescriptor>().All(p => p.IsReadOnly);
            };
            run.Show(document.XmlDoc, Manager(), "device.saiadev", true);

            Assert.False(run.TypeAsked);
            Assert.Equal(2, iLabels);
            Assert.True(bAllReadOnly);
            Assert.False(run.SaveAsked);
            Assert.False(run.Modified);
            Assert.Same(document.XmlDoc, run.Result);
            Assert.Equal(sBefore, document.XmlDoc.OuterXml);
        }

        static DevDocument Device(string sType, params string[] cardsAndSlots)
        {
            var auto = new ElveRo.PG5.DevConfAuto.DevConfAuto();
            DevDocument document = auto.CreateDevice(sType);
            for (int i = 0; i < cardsAndSlots.Length; i += 2)
                Assert.True(auto.PutObjectInSlot(document, cardsAndSlots[i], cardsAndSlots[i + 1]));
            return document;
        }

        static void Click(Form form, string sText)
        {
            Func<ToolStripItemCollection, ToolStripMenuItem[]> items = null;
            items = c => c.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(items(i.DropDownItems))).ToArray();
            items(form.Controls.OfType<MenuStrip>().Single().Items).First(i => (i.Text ?? "").Replace("&", "").StartsWith(sText)).PerformClick();
        }

        /// <summary>
        /// Print Setup (the position or column the layout uses, each value in turn) then Print Preview of the editor
        /// on the device's labels; the pages of each preview, and which of the two fields the setup showed.
        /// </summary>
        static int[] PrintLabels(DevDocument document, out string sShownField, params string[] values)
        {
            var pages = new List<int>();
            string sField = null;
            var run = new EditorRun { LabelTypeAnswer = "pcd2" };
            run.OnLabelsShown = (editor, grid) =>
            {
                var user = new PrintUser();
                foreach (string sValue in values)
                {
                    user.OnPageSetup = setup =>
                    {
                        TextBox field = new[] { "textBoxLabelPosition", "textBoxColumnNumber" }.Select(n => (TextBox)setup.Controls.Find(n, true)[0]).Single(t => t.Visible);
                        sField = field.Name;
                        field.Text = sValue;
                    };
                    if (sValue != null)
                        user.Run(() => Click(editor, "Print Setup"));
                    user.Run(() => Click(editor, "Print Preview"));
                    pages.Add(user.Pages);
                }
            };
            run.Show(document.XmlDoc, Manager(), "device.saiadev", false);
            sShownField = sField;
            return pages.ToArray();
        }

        /// <summary>
        /// The editor's print preview in its three layouts, with their print setup: PCD3 labels on a sheet of 28 (from the
        /// position of the first label), PCD2 labels in columns of four, a PCD1 label heading its PCD2 labels (into the
        /// column chosen). Needs a printer (CUPS, see README).
        /// </summary>
        [Fact]
        public void LabelsPrintInTheirThreeLayouts()
        {
            string sPcd3Field = null, sPcd1Field = null, sNone;
            int[] pcd3 = null, pcd2 = null, pcd1 = null;
            PrintUser.WithScratchSettings(() =>
            {
                pcd3 = PrintLabels(Device("pcd3.controller.pcd3m5540", "pcd3.io.pcd3e110", "onboardslots.slot0", "pcd3.io.pcd3a460", "onboardslots.slot1"),
                    out sPcd3Field, "28", "1");
                pcd2 = PrintLabels(Device("pcd2.controller.pcd2m5540", "pcd2.io.pcd2e110", "onboardslots.slot0", "pcd2.io.pcd2a400", "onboardslots.slot1"),
                    out sNone, new string[] { null });
                pcd1 = PrintLabels(Device("pcd1.controller.pcd1m2120", "pcd2.io.pcd2e110", "onboardslots.slot1"), out sPcd1Field, "4");
            });

            // the second label falls on the next sheet from the last position
            Assert.Equal(new[] { 2, 1 }, pcd3);
            Assert.Equal("textBoxLabelPosition", sPcd3Field);
            Assert.Equal(new[] { 1 }, pcd2);
            Assert.Equal(new[] { 1 }, pcd1);
            Assert.Equal("textBoxColumnNumber", sPcd1Field);
        }
    }
}
