using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.ModuleLabelEditor;
using ElveRo.PG5.XmlTemplateManager;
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
                        Form[] open = Application.OpenForms.Cast<Form>().ToArray();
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
                        Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Close());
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
    }
}
