/*
 * Shows the labels of one device or expansion configuration as Label child controls laid out in a
 * grid, lets the user select them with the mouse or arrow keys, and shows the selected label's
 * properties in the main form's shared property grid. Edits from the grid go into a cloned working
 * document, and Save copies that working document over the original only when the user confirms.
 * Printing follows the IPrintPrimitive cycle: OnBeginDraw picks the layout from the first label's
 * type and fills printLabelList, then the print engine alternates CalculateHeight, which chooses
 * the index range for the next page, and Draw, which places and draws that range. Because of this
 * cycle, the print fields carry state from one call to the next and must be reset by OnBeginDraw
 * before each print. Three layouts exist: a standard sheet with seven labels per line, columns of
 * four labels with every second column inverted, and columns made of one PCD1 label followed by
 * two PCD2 labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XmlPropertyGrid;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.ModuleLabelEditor
{
    /// <summary>
    /// This class represent a labels view form which displays labels for the device configuration or the expansion configuration.
    /// A labels view form is added as a child form of the main form in the document manager.
    /// </summary>
    public class LabelsViewForm : Form, ILanguage, IPrintPrimitive
    {
        #region Member Attributes
        private IContainer components;

        private LabelsEditorMainForm mainForm;				// label editor main form
        private LanguageManager languageManager;            // language manager
        private HelpManager helpManager;                    // help manager

        /// <summary>
        /// Deep clone of the document passed to the constructor; property grid edits are written
        /// here, so the original stays untouched until Save accepts the changes.
        /// </summary>
        private XmlDocument xWorkingDeviceDocument;			// working copy of the document xml of the device or the expansion
        /// <summary>
        /// Document owned by the caller; it is replaced only in Save and is handed back through
        /// OriginalDocument.
        /// </summary>
        private XmlDocument xOriginalDeviceDocument;		// original copy of the document xml of the device or the expansion

        /// <summary>
        /// Set by the first property grid edit and cleared only when Save is answered with Yes;
        /// while it is false, Save returns true without asking.
        /// </summary>
        private bool bWorkingDocumentModified;				// flag to indicate that the working copy has been modified
        /// <summary>
        /// Set only when Save is answered with Yes; the caller reads it through
        /// OriginalDocumentModified to know that OriginalDocument now holds the new content.
        /// </summary>
        private bool bOriginalDocumentModified;				// flag to indicate that the original copy has been modified
        private bool bDeviceDataFileReadOnly;				// flag to indicate that the device configuration file is read only

        private LanverexObjectManager objectManager;            // the object manager to get template and data

        private string sDeviceDataFileName;					// device data file name
        private bool bDeviceDataFileModified;				// flag to indicate that the device data file is modified

        /// <summary>
        /// The next three fields are filled by label_ShowPropertyEvent and read by
        /// xmlPropertyGrid1_PropertyValueChanged to know which object and which label an edit
        /// belongs to.
        /// </summary>
        private XmlElement currentFullPropertyNode;			// current full property node
        private string sCurrentObjectName;					// current selected object name
        /// <summary>
        /// Holds the label's Index, which CreateLabelsLoop makes equal to the label's position in
        /// Controls.
        /// </summary>
        private int iCurrentSelectedLabelIndex;				// current selected label (not to be used with PCD1 print label dae to inversions)

        /// <summary>
        /// Size for which the labels were last laid out; it starts empty, so the first paint or
        /// resize always triggers SetLabelsLocation.
        /// </summary>
        private Size currentSize;							// current size of the labels view form
        /// <summary>
        /// Computed by SetLabelsLocation and used by Select as the step for Up and Down, so the
        /// keyboard moves match the on-screen grid.
        /// </summary>
        private int iNumberOfLabelsPerLine;					// number of labels per line in the labels view form

        /// <summary>
        /// Reset by CreateLabels and incremented for each label added; its value before the
        /// increment becomes the new label's Index.
        /// </summary>
        private int iLabelsCount;                           // number of labels displayed

        #region Attributs specific to print
        // Single Column of Labels
        private int iNumberOfLabelsPrinted;                 // number of labels printed
        /// <summary>
        /// 1-based position on the first standard sheet where printing starts; set by the caller
        /// before the print begins.
        /// </summary>
        private int iPrintStartPositionNumber;              // print start position to use for print
        /// <summary>
        /// 1-based column for the PCD1 layout; OnBeginDrawPCD1Labels turns it into a start position
        /// of (column - 1) * 3.
        /// </summary>
        private int iPrintStartColumnNumber;                // print start column to use for print
        /// <summary>
        /// Inclusive range into printLabelList for the page being printed, chosen by
        /// CalculateHeight and walked by Draw.
        /// </summary>
        private int iIndexOfFirstLabelToPrint;              // index of first label to print
        private int iIndexOfLastLabelToPrint;               // index of last label to print
        /// <summary>
        /// 0-based position on the current page for the next label to draw; each layout's position
        /// method turns it into page coordinates.
        /// </summary>
        private int iPrintPosition;                         // print position
        /// <summary>
        /// Labels in print order; the same empty-label instance can appear many times, and an entry
        /// is null when an empty label could not be loaded.
        /// </summary>
        private List<Label> printLabelList;                 // label list to print
        /// <summary>
        /// Set by SetPrintType from the first label, and used by CalculateHeight, OnBeginDraw and
        /// Draw to pick the layout.
        /// </summary>
        private Label_Type printLabelType;                  // type of label to print - only single type of label can be print
        #endregion
        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                this.mainForm.xmlPropertyGrid1.PropertyValueChanged -=
                    new XmlPropertyGrid.XmlPropertyGrid.DelegatePropertyValueChanged(xmlPropertyGrid1_PropertyValueChanged);
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources =
                new ComponentResourceManager(typeof (LabelsViewForm));
            this.SuspendLayout();
            // 
            // LabelViewForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(833, 402);
            this.ControlBox = false;
            this.Icon = ((Icon) (resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LabelsViewForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "LabelViewForm";
            this.WindowState = FormWindowState.Maximized;
            this.HelpRequested += new HelpEventHandler(LabelsViewForm_HelpRequested);
            this.ResumeLayout(false);
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Create and initialize a labels view form.
        /// A labels view form dispplays labels for the device configuration or the expansion configuration.
        /// </summary>
        /// <param name="mainForm">LabelsEditorMainForm</param>
        /// <param name="xDocument">Xml document</param>
        /// <param name="objectManager">the object manager to get templates and data</param>
        /// <param name="sDeviceFileName">Device data file name</param>
        /// <param name="bDeviceDateFileModified">flag to indicate that the file has been modified</param>
        /// <param name="bDeviceDateFileReadOnly">flag to indicate that the file is read only</param>
        /// <param name="sLabelType">label type to display labels</param>
        public LabelsViewForm(LabelsEditorMainForm mainForm, XmlDocument xDocument, LanverexObjectManager objectManager, 
                              string sDeviceFileName, bool bDeviceDateFileModified, bool bDeviceDateFileReadOnly, string sLabelType)
        {
            // InitializeComponent must run first so the form's properties are set before labels
            // are added to Controls.
            InitializeComponent();
            // Mono shows a close box for the maximized MDI child despite ControlBox = false: the view stays open
            this.FormClosing += (sender, e) => { if (e.CloseReason == CloseReason.UserClosing) e.Cancel = true; };
 
            this.mainForm = mainForm;
            this.sDeviceDataFileName = sDeviceFileName;
            this.bDeviceDataFileModified = bDeviceDateFileModified;
            this.bDeviceDataFileReadOnly = bDeviceDateFileReadOnly;
            this.objectManager = objectManager;

            this.xOriginalDeviceDocument = xDocument;
            // Clone copies the whole tree, so the labels and edits below work only on the copy.
            this.xWorkingDeviceDocument = (XmlDocument) xDocument.Clone();

            bWorkingDocumentModified = false;
            bOriginalDocumentModified = false;

            // The main form's shared grid raises this event; the handler updates the label at
            // iCurrentSelectedLabelIndex, so a label of this form must have filled the grid before
            // any edit arrives.
            this.mainForm.xmlPropertyGrid1.PropertyValueChanged +=
                new XmlPropertyGrid.XmlPropertyGrid.DelegatePropertyValueChanged(xmlPropertyGrid1_PropertyValueChanged);

            #region Attributes specific to the print
            // Created once here and refilled by each OnBeginDraw variant, so repeated prints do
            // not accumulate entries.
            this.printLabelList = new List<Label>();
            #endregion

            // Can be null; the help handler checks for that before showing a topic.
            helpManager = this.mainForm.helpManager;

            // Layout is suspended while labels are added; ResumeLayout(false) does not force a
            // layout, and the label positions come from SetLabelsLocation on the first paint or
            // resize.
            SuspendLayout();
            // Must run before any Save call because Save shows its question through
            // languageManager, which SetLanguage creates.
            SetLanguage();

            // A trailing asterisk marks unsaved changes; the property change handler adds it later
            // if it is missing.
            Text = bDeviceDataFileModified ? sDeviceDataFileName + "*" : sDeviceDataFileName;

            CreateLabels(sLabelType);

            ResumeLayout(false);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set the print start position number to use to print single column of labels.
        /// </summary>
        public int PrintStartPositionNumber 
        {
            // Read only by CalculateHeightStandard, so it must be set before the print engine
            // starts.
            set { this.iPrintStartPositionNumber = value; }
        }

        /// <summary>
        /// Set the print start column number to use to print single column of PCD1 labels.
        /// </summary>
        public int PrintStartColumnNumber 
        {
            // Read only by OnBeginDrawPCD1Labels, so it must be set before OnBeginDraw is called.
            set { this.iPrintStartColumnNumber = value; }
        }

        /// <summary>
        /// Get the device data file name.
        /// </summary>
        public string DeviceDataFileName
        {
            get { return sDeviceDataFileName; }
        }

        /// <summary>
        /// Get the flag which indicate that the working document for the device configuration or the expansion configuration has been modified.
        /// </summary>
        public bool WorkingDocumentModified
        {
            get { return bWorkingDocumentModified; }
        }

        /// <summary>
        /// Get the flag which indicate that the original document for the device configuration or the expansion configuration has been modified.
        /// </summary>
        public bool OriginalDocumentModified
        {
            get { return bOriginalDocumentModified; }
        }

        /// <summary>
        /// Get the original document of the device configuration or the expansion configuration.
        /// </summary>
        public XmlDocument OriginalDocument
        {
            get { return xOriginalDeviceDocument; }
        }
        #endregion

        #region Language Management For The Form And Controls On It
        /// <summary>
        /// Set the language of the form and
        /// all of its controls into the language of the main window.
        /// </summary>
        public void SetLanguage()
        {
            // Created on the first call and reused afterwards, so calling SetLanguage again only
            // refreshes the control texts.
            if (languageManager == null)
                languageManager = new LanguageManager(this);

            languageManager.SetControlLanguage(this);
        }
        #endregion

        #region Create Label
        /// <summary>
        /// Builds every label from the working document and selects the first one, so a selection
        /// exists as soon as the form opens.
        /// </summary>
        public void CreateLabels(string sLabelType)
        {
            string sNavigate = @"LanverexObjectData/Object";

            // The document root holds one Object node; CreateLabelsLoop walks the objects in its
            // slots from there.
            XmlNode node = xWorkingDeviceDocument.SelectSingleNode(sNavigate);
            if (node == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning: object node not found in document.");
                return;
            }

            // Resets the count so the Index values assigned by CreateLabelsLoop start again at 0.
            iLabelsCount = 0;
            CreateLabelsLoop(node, sLabelType);
            // Only Label controls are ever added to Controls, so Controls[0] is the first label
            // created.
            if (iLabelsCount > 0)
            {
                ((Label)Controls[0]).Selected = true;
            }

        }

        /// <summary>
        /// Walks the object tree depth first, adding an object's own label before the labels of the
        /// objects in its slots, so Controls holds labels in document order with each parent ahead
        /// of its children.
        /// </summary>
        private void CreateLabelsLoop(XmlNode xObjectNode, string sLabelType)
        {
            if (objectManager == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : object manager not set");
                return;
            }

            // Relative path: it selects the objects in the slots of this object's categories, not
            // objects at any depth.
            string sNavigate = @"SlotList/Category/Slot/Object";
            XmlNodeList xObjectList = xObjectNode.SelectNodes(sNavigate);
            foreach (XmlNode xObject in xObjectList)
            {
                if (((XmlElement)xObject).HasAttribute("name"))
                {
                    string sObjectName = xObject.Attributes["name"].Value;
                    // Objects whose name does not match the requested label type are skipped
                    // together with everything nested in their slots, because the recursion is
                    // inside this test.
                    if (!string.IsNullOrEmpty(sObjectName) && HasObjectSameLabelTypeAsGivenLabelType(sObjectName, sLabelType))
                    {
                        // An object can have slots without having a label; then it contributes
                        // only the labels of its nested objects.
                        if (objectManager.HasLabel(sObjectName))
                        {
                            Label label = new Label();
                            label.ObjectName = sObjectName;
                            label.XmlLabel = GetLabelFromObject(xObject, sObjectName);
                            label.SlotNumberInDeviceOrExpansion = GetSlotNumberInDeviceOrExpansion(xObject);
                            label.ObjectManager = objectManager;
                            label.ShowPropertyEvent +=
                                new Label.ShowLabelProperties(label_ShowPropertyEvent);
                            label.LabelSelectionEvent +=
                                new Label.LabelSelection(label_LabelSelectionEvent);
                            label.KeyDownEvent +=
                                new Label.LabelKeyDown(label_KeyDownEvent);
                            // Builds the control from XmlLabel, so XmlLabel and ObjectManager must
                            // be set before this call.
                            label.CreateLabelFromXML(false);
                            // Index equals the label's position in Controls because the label is
                            // added on the next line and the counter is then incremented.
                            label.Index = iLabelsCount;
                            Controls.Add(label);
                            iLabelsCount++;
                        }
                        if (objectManager.HasSlots(sObjectName)) // expansion
                        {
                            CreateLabelsLoop(xObject, sLabelType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the object name against the label type as a prefix; a type containing "__" holds
        /// two alternative prefixes, for example "ab__cd" matches names starting with "ab" or with
        /// "cd".
        /// </summary>
        private bool HasObjectSameLabelTypeAsGivenLabelType(string sObjectName, string sLabelType)
        {
            bool bLabelTypeFound = false;
            if (sLabelType.Contains("__"))
            {
                string[] labelTypes;
                try
                {
                    // The count of 2 splits only at the first "__", so "a__b__c" gives the
                    // prefixes "a" and "b__c".
                    labelTypes = sLabelType.Split(new string[] { "__" }, 2, StringSplitOptions.RemoveEmptyEntries);
                }
                catch (Exception)
                {
                    return false;
                }
                bLabelTypeFound = sObjectName.StartsWith(labelTypes[0]) || sObjectName.StartsWith(labelTypes[1]);
            }
            else
            {
                bLabelTypeFound = sObjectName.StartsWith(sLabelType);
            }

            return bLabelTypeFound;
        }
        #endregion

        #region Manage Label View Form Resizinf
        /// <summary>
        /// Layout is recomputed only when the size differs from the last one, so ordinary repaints
        /// do not move the labels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (currentSize.IsEmpty || currentSize != Size)
            {
                currentSize = Size;
                SetLabelsLocation();
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Same test as OnPaint; whichever of the two runs first after a size change does the
        /// layout, and the other finds currentSize already updated.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (currentSize.IsEmpty || currentSize != Size)
            {
                currentSize = Size;
                SetLabelsLocation();
            }
            base.OnResize(e);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Save the labels for the devices configuration or the expansion configuration.
        /// </summary>
        /// <returns>true if operation succeeds, otherwise false</returns>
        public bool Save()
        {
            // With no edits there is nothing to ask, so the caller may go on at once.
            if (!bWorkingDocumentModified)
                return true;

            DialogResult dialogResult = languageManager.Show(this, "@Save_LabelToDeviceConf",
                                                             Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            switch (dialogResult)
            {
                case DialogResult.Yes:
                    // The original receives a separate copy of the working document, so
                    // OriginalDocument returns the edited tree and later edits stay in the copy.
                    xOriginalDeviceDocument = (XmlDocument) xWorkingDeviceDocument.Clone();
                    bOriginalDocumentModified = true;
                    bWorkingDocumentModified = false;
                    return true;
                // No keeps the working copy and its modified flag, so a later Save asks again.
                case DialogResult.No:
                    return true;
                // Cancel and any other dialog result stop the caller's operation.
                default:// Cancel
                    return false;
            }
        }	

		#endregion
            
        #region IPrintPrimitive Members
        /// <summary>
        /// Return the height of the view form according to the type of labels to print.
        /// </summary>
        /// <param name="engine">The print engine.</param>
        /// <param name="graphics">The graphics object to print the header/footer on.</param>
        /// <param name="elementBounds">The bounds of the element.</param>
        /// <param name="elementDrawWithinBounds">The rule used to draw the element at page edges.</param>
        /// <returns>The height of the view form.</returns>
        public float CalculateHeight(PrintEngine engine, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementDrawWithinBounds)
        {
            // Every layout returns the full element height; they differ only in the index range
            // they choose for the page and in whether they return Move or Block.
            switch (printLabelType)
            {
                case Label_Type.pcd2label:
                    return CalculateHeightForColumnOf4Labels(elementBounds, out elementDrawWithinBounds);
                case Label_Type.pcd1label:
                    return CalculateHeightForPCD1Labels(elementBounds, out elementDrawWithinBounds);
                default:
                    return CalculateHeightStandard(elementBounds, out elementDrawWithinBounds);
            }
        }

        /// <summary>
        /// Event to set up the height calculation and printing on the first page to print.
        /// </summary>
        public void OnBeginDraw()
        {
            // SetPrintType must run first because the switch below depends on printLabelType.
            SetPrintType();
            switch (printLabelType)
            {
                case Label_Type.pcd2label:
                    OnBeginDrawColumnOf4Labels();
                    break;
                case Label_Type.pcd1label:
                    OnBeginDrawPCD1Labels();
                    break;
                default:
                    OnBeginDrawStandard();
                    break;
            }
        }

        /// <summary>
        /// Draw the control.
        /// </summary>
        /// <param name="engine">The print engine.</param>
        /// <param name="fYPos">The position in the page to draw the element.</param>
        /// <param name="graphics">The graphics object to print on.</param>
        /// <param name="elementBounds">The bounds of the element.</param>
        public void Draw(PrintEngine engine, float fYPos, Graphics graphics, RectangleF elementBounds)
        {
            // Draws the range chosen by the preceding CalculateHeight call for the same layout.
            switch (printLabelType)
            {
                case Label_Type.pcd2label:
                    DrawColumnOf4Labels(engine, fYPos, graphics, elementBounds);
                    break;
                case Label_Type.pcd1label:
                    DrawColumnOfPCD1Labels(engine, fYPos, graphics, elementBounds);
                    break;
                default:
                    DrawStandard(engine, fYPos, graphics, elementBounds);
                    break;
            }
        }
        #endregion

        #region Print Methods
        /// <summary>
        /// Only the first label in Controls decides the layout; with no labels, printLabelType
        /// keeps its previous value.
        /// </summary>
        private void SetPrintType()
        {
            foreach (Label label in Controls)
            {
                printLabelType = label.TypeOfLabel;
                break;
            }
        }

        #region Standard Print Methods
        /// <summary>
        /// Initialize the standard print
        /// </summary>
        private void OnBeginDrawStandard()
        {
            // Only labels with PrintEnabled set are kept, with no gaps, so the labels of a
            // standard sheet are packed one after another.
            iNumberOfLabelsPrinted = 0;
            printLabelList.Clear();
            foreach (Label label in Controls)
            {
                if (label.PrintEnabled)
                    printLabelList.Add(label);
            }
        }

        /// <summary>
        /// Calculate the height using standard print.
        /// </summary>
        /// <param name="elementBounds">The bounds of the element.</param>
        /// <param name="elementDrawWithinBounds">The rule used to draw the element at page edges.</param>
        /// <returns>The height of the view form.</returns>
        private float CalculateHeightStandard(RectangleF elementBounds, out DrawWithinBounds elementDrawWithinBounds)
        {
            // Zero labels printed means this is the first page, which starts at
            // iPrintStartPositionNumber instead of position 0.
            if (iNumberOfLabelsPrinted == 0)
            {
                iIndexOfFirstLabelToPrint = 0;
                // Example with start position 3: if the whole list fits into the positions left on
                // the first page, all labels are drawn from position 2 and Block is returned.
                if (printLabelList.Count <= LE_Global.NumberOfLabelsPerPage - iPrintStartPositionNumber)
                {
                    iIndexOfLastLabelToPrint = printLabelList.Count - 1;
                    iPrintPosition = iPrintStartPositionNumber - 1;
                    elementDrawWithinBounds = DrawWithinBounds.Block;
                    return elementBounds.Height;
                }
                // Otherwise labels 0 to N - start are drawn into positions start - 1 to N - 1,
                // where N is NumberOfLabelsPerPage; this fills the rest of the first page and
                // returns Move so that printing continues on a later page.
                iIndexOfLastLabelToPrint = LE_Global.NumberOfLabelsPerPage - iPrintStartPositionNumber;
                iPrintPosition = iPrintStartPositionNumber - 1;
                elementDrawWithinBounds = DrawWithinBounds.Move;
                return elementBounds.Height;
            }
            // Later pages start right after the last label printed and always use position 0.
            iIndexOfFirstLabelToPrint = iNumberOfLabelsPrinted;
            // Block when the remaining labels fit on one page; otherwise Move, with the range
            // covering NumberOfLabelsPerPage labels from the first.
            if (printLabelList.Count - iNumberOfLabelsPrinted <= LE_Global.NumberOfLabelsPerPage)
            {
                elementDrawWithinBounds = DrawWithinBounds.Block;
                iIndexOfLastLabelToPrint = printLabelList.Count - 1;
            }
            else
            {
                elementDrawWithinBounds = DrawWithinBounds.Move;
                iIndexOfLastLabelToPrint = iIndexOfFirstLabelToPrint + LE_Global.NumberOfLabelsPerPage - 1;
            }
            iPrintPosition = 0;
            return elementBounds.Height;
        }

        /// <summary>
        /// Draw using standard print.
        /// </summary>
        /// <param name="engine">The print engine.</param>
        /// <param name="fYPos">The position in the page to draw the element.</param>
        /// <param name="graphics">The graphics object to print on.</param>
        /// <param name="elementBounds">The bounds of the element.</param>
        private void DrawStandard(PrintEngine engine, float fYPos, Graphics graphics, RectangleF elementBounds)
        {
            // Moves the origin to the element bounds and applies the scale from the settings, so
            // the label coordinates below are relative to the element.
            graphics.TranslateTransform(elementBounds.X, elementBounds.Y);
            graphics.PageScale = mainForm.Settings.PrintPageScaleFactor;
            for (int i = iIndexOfFirstLabelToPrint; i <= iIndexOfLastLabelToPrint; ++i)
            {
                Label label = printLabelList[i];
                // The on-screen origin is saved and restored after drawing, so printing does not
                // move the label in the view.
                Point labelOrigine = label.LabelOrigine;
                label.LabelOrigine = GetLabelPrintPositionStandard(label, iPrintPosition);

                // The label is drawn with Selected off and then selected again, so the print shows
                // it as unselected while the screen selection stays the same.
                bool bSelected = label.Selected;
                if (bSelected)
                    label.Selected = false;
                label.Draw(graphics);
                label.LabelOrigine = labelOrigine;
                if (bSelected)
                    label.Selected = true;

                // Advancing both counters lets the next CalculateHeight start after this label and
                // the next label go to the next position.
                iNumberOfLabelsPrinted++;
                iPrintPosition++;
            }
        }

        /// <summary>
        /// Return the position to print the columne used print labels.
        /// </summary>
        /// <param name="label">the label to print</param>
        /// <param name="iPositionNumber">the label position number</param>
        /// <returns>the label position</returns>
        private Point GetLabelPrintPositionStandard(Label label, int iPositionNumber)
        {
            int iLine = iPositionNumber / LE_Global.iPRINT_NUMBEROFLABELSPERLINE;
            int iColumn = iPositionNumber - iLine * LE_Global.iPRINT_NUMBEROFLABELSPERLINE;
            int iX = mainForm.Settings.XPrintOffset + iColumn * label.Size.Width;
            int iY = mainForm.Settings.YPrintOffset + iLine * label.Size.Height;
            return new Point(iX, iY);
        }
        #endregion

        #region Column Of 4 Labels Specific Print Methods
        /// <summary>
        /// Initialize the print of a column of 4 labels.
        /// </summary>
        private void OnBeginDrawColumnOf4Labels()
        {
            // Resets the counters, because CalculateHeightForColumnOf4Labels treats a last index
            // of 0 as the start of the print.
            iNumberOfLabelsPrinted = 0;
            iPrintPosition = 0;
            iIndexOfFirstLabelToPrint = 0;
            iIndexOfLastLabelToPrint = 0;
           
            // Only a colomn with pcd2 labels can be displayed 
            // if a slot width is greater than 1, fill the others PCD2 labels with empty PCD2 labels
            Label emptyPCD2Label =  GetEmptyPCD2Label();

            printLabelList.Clear();
            // iLabelIndexbyLine is the next slot position inside the current group of eight.
            int iLabelIndexbyLine = 0;
            foreach (Label label in Controls)
            {
                // A slot number lower than the current position means a new device or expansion
                // has started, so the current group is padded to eight and a new one begins.
                // Example: slots 0, 2, 0 give L, E, L, E×5, then L, E×7.
                if (iLabelIndexbyLine > label.SlotNumberInDeviceOrExpansion)
                {
                    for (int i = iLabelIndexbyLine; i < 8; i++) { printLabelList.Add(emptyPCD2Label); }
                    iLabelIndexbyLine = 0;
                }
                // Gaps before the label's slot number are filled with empty labels, so each label
                // lands at the position of its slot.
                while (iLabelIndexbyLine < label.SlotNumberInDeviceOrExpansion)
                {
                    printLabelList.Add(emptyPCD2Label);
                    iLabelIndexbyLine++;
                }
                // A label that is not enabled for printing still takes its position, as an empty
                // label.
                if (label.PrintEnabled)
                {
                    printLabelList.Add(label);
                }
                else
                {
                    printLabelList.Add(emptyPCD2Label);
                }
                iLabelIndexbyLine++;
            }
            // The last group is padded to eight as well, so the list length is a multiple of eight
            // when all slot numbers are below eight.
            for (int i = iLabelIndexbyLine; i < 8; i++) { printLabelList.Add(emptyPCD2Label); }
        }

        /// <summary>
        /// Calculate the height of the view form using the print for columne of 4 labels
        /// (z3bp, z3ie, z3io, z3ld, midpanel, hdmidpanel, rack19 and rack6).
        /// </summary>
        /// <param name="elementBounds">The bounds of the element.</param>
        /// <param name="elementDrawWithinBounds">The rule used to draw the element at page edges.</param>
        /// <returns>The height of the view form.</returns>
        private float CalculateHeightForColumnOf4Labels(RectangleF elementBounds, out DrawWithinBounds elementDrawWithinBounds)
        {
            // Each page gets one group of eight entries, and the position restarts at 0 for every
            // page.
            iPrintPosition = 0;
            // A last index of 0 means no page has been chosen yet; later calls start right after
            // the previous page.
            if (iIndexOfLastLabelToPrint != 0)
            {
                iIndexOfFirstLabelToPrint = iIndexOfLastLabelToPrint + 1;
            }
            // Example with 16 entries: the first call gives 0 to 7 and Move; the second gives 8 to
            // 15 and Block, because 7 + 8 is not less than 15.
            if (iIndexOfLastLabelToPrint + 8 < printLabelList.Count - 1)
            {
                if (iIndexOfLastLabelToPrint == 0) { iIndexOfLastLabelToPrint = 7; }
                else { iIndexOfLastLabelToPrint += 8; }
                elementDrawWithinBounds = DrawWithinBounds.Move;
                return elementBounds.Height;
            }
            iIndexOfLastLabelToPrint = printLabelList.Count - 1;
            elementDrawWithinBounds = DrawWithinBounds.Block;
            return elementBounds.Height;
        }

        /// <summary>
        /// Draw a columne of 4 labels.
        /// </summary>
        /// <param name="engine">The print engine.</param>
        /// <param name="fYPos">The position in the page to draw the element.</param>
        /// <param name="graphics">The graphics object to print on.</param>
        /// <param name="elementBounds">The bounds of the element.</param>
        private void DrawColumnOf4Labels(PrintEngine engine, float fYPos, Graphics graphics, RectangleF elementBounds)
        {
            // Same drawing steps as DrawStandard, with two differences: null entries are skipped,
            // and each label gets the inversion flag for its column.
            graphics.TranslateTransform(elementBounds.X, elementBounds.Y);
            graphics.PageScale = mainForm.Settings.PrintPageScaleFactor;
            for (int i = iIndexOfFirstLabelToPrint; i <= iIndexOfLastLabelToPrint; ++i)
            {
                Label label = printLabelList[i];
                if (label != null)
                {
                    bool bDrawInverted;
                    Point labelOrigine = label.LabelOrigine;
                    label.LabelOrigine = GetLabelPrintPositionForColumnOf4Labels(label, iPrintPosition, out bDrawInverted);

                    bool bSelected = label.Selected;
                    if (bSelected)
                        label.Selected = false;
                    
                    // DrawInverted is reset right after drawing, so the on-screen label and later
                    // uses of a shared empty label are not drawn inverted.
                    label.DrawInverted = bDrawInverted; 
                    label.Draw(graphics);
                    label.DrawInverted = false;
                    
                    label.LabelOrigine = labelOrigine;
                    if (bSelected)
                        label.Selected = true;
                }
                // Counters also advance for a null entry, so the empty slot keeps its place on the
                // page.
                iNumberOfLabelsPrinted++;
                iPrintPosition++;
            }
        }

        /// <summary>
        /// Return the position to print the view form using the print for columne of 4 labels
        /// (z3bp, z3ie, z3io, z3ld, midpanel, hdmidpanel, rack19 and rack6)
        /// </summary>
        /// <param name="label">the label to print</param>
        /// <param name="iPositionNumber">the label's position number</param>
        /// <param name="bDrawInverted">a flag to indicate if the label must be drawn inverted to be readable</param>
        /// <returns>the label position</returns>
        private Point GetLabelPrintPositionForColumnOf4Labels(Label label, int iPositionNumber, out bool bDrawInverted)
        {
            // Positions fill columns of four; even columns run top to bottom, odd ones bottom to
            // top and inverted. Example: position 5 is in column 1, so iPosition = 3 - 1 = 2, X =
            // XPrintOffset + width and Y = YPrintOffset + 2 * height.
            int iLine = iPositionNumber / 4;
            int iPosition;
            if (iLine % 2 == 0)
            {
                iPosition = iPositionNumber - iLine * 4;
                bDrawInverted = false;
            }
            else
            {
                iPosition = 3 - (iPositionNumber - iLine * 4);
                bDrawInverted = true;
            }
            int iX = mainForm.Settings.XPrintOffset + iLine * label.Size.Width;
            int iY = mainForm.Settings.YPrintOffset + iPosition * label.Size.Height;
            return new Point(iX, iY);
        }
        #endregion
        #region PCD2 Label Specifics
        /// <summary>
        /// Builds a blank PCD2 label from an XML resource in this assembly on every call; any
        /// exception while getting or loading the resource returns null.
        /// </summary>
        private Label GetEmptyPCD2Label()
        {
            Stream stream;
            Assembly assembly = Assembly.GetExecutingAssembly();
            try
            {
                stream = assembly.GetManifestResourceStream("ElveRo.PG5.DeviceConfigurator.PCD2Label.xml");
            }
            catch
            {
                return null;
            }
            XmlDocument xDocument = new XmlDocument();
            try
            {
                xDocument.Load(stream);
            }
            catch
            {
                return null;
            }

            // The blank label gets no object name, slot number or object manager; it only supplies
            // the layout for an empty position.
            Label pcd2Label = new Label();
            pcd2Label.ObjectName = string.Empty;
            pcd2Label.XmlLabel = (XmlElement)xDocument.SelectSingleNode("Label");
            pcd2Label.CreateLabelFromXML(false);
            return pcd2Label;
        }
        #endregion
        #region PCD1 Specific Print Methods
        /// <summary>
        /// Initialize the print of a column of labels with one PCD1 label at top.
        /// </summary>
        private void OnBeginDrawPCD1Labels()
        {
            // Each PCD1 column takes three positions, so column 2 starts at position 3 and
            // GetLabelPrintPositionForPCD1Labels puts it one column interval to the right.
            iNumberOfLabelsPrinted = 0;
            iPrintPosition = (iPrintStartColumnNumber - 1) * 3;
            iIndexOfFirstLabelToPrint = 0;
            iIndexOfLastLabelToPrint = 0;

            // Only a colomn with a PCD1 label and pcd2 labels can be displayed 
            // if a slot width is greater than 1, fill the others PCD2 labels with empty PCD2 labels
            Label emptyPCD2Label = null;
            printLabelList.Clear();
            int iLabelIndexbyLine = 0;
            int iLabelIndex = 0;
            // The first label fills the PCD1 position; the following labels are placed at their
            // slot numbers, with empty PCD2 labels filling the gaps.
            foreach (Label label in Controls)
            {
                if (iLabelIndex == 0)
                {
                    // If the first label is not a PCD1 label, an error is traced and a blank PCD1
                    // label takes its place, so that label is not printed.
                    if (label.TypeOfLabel == Label_Type.pcd1label)
                    {
                        if (label.PrintEnabled)
                        {
                            printLabelList.Add(label);
                        }
                        else
                        {
                            Label emptyPCD1Label = GetEmptyPCD1Label();
                            printLabelList.Add(emptyPCD1Label);
                        }
                    }
                    else
                    {
                        Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceError, "Error : in PCD1 label print, the first label is not PCD1 label.");
                        Label emptyPCD1Label = GetEmptyPCD1Label();
                        printLabelList.Add(emptyPCD1Label);
                    }
                }
                else
                {
                    // Example: a PCD1 label followed by a label in slot 1 gives the list PCD1,
                    // empty, label.
                    while (iLabelIndexbyLine < label.SlotNumberInDeviceOrExpansion)
                    {
                        // The blank PCD2 label is loaded once and reused; it is loaded again only
                        // while the cached one is null or not a PCD2 label.
                        if (emptyPCD2Label == null || emptyPCD2Label.TypeOfLabel != Label_Type.pcd2label) { emptyPCD2Label = GetEmptyPCD2Label(); }
                        printLabelList.Add(emptyPCD2Label);
                        iLabelIndexbyLine++;
                        iLabelIndex++;
                    }
                    if (label.PrintEnabled)
                    {
                        printLabelList.Add(label);
                    }
                    else
                    {
                        if (emptyPCD2Label == null || emptyPCD2Label.TypeOfLabel != Label_Type.pcd2label) { emptyPCD2Label = GetEmptyPCD2Label(); }
                        printLabelList.Add(emptyPCD2Label);
                    }
                    iLabelIndexbyLine++;
                }
                iLabelIndex++;
            }
            // Pads the list to two PCD2 positions after the PCD1 label, so a column is always
            // complete.
            for (int i = iLabelIndexbyLine; i < 2; i++)
            {
                if (emptyPCD2Label == null || emptyPCD2Label.TypeOfLabel != Label_Type.pcd2label) { emptyPCD2Label = GetEmptyPCD2Label(); }
                printLabelList.Add(emptyPCD2Label);
            }
        }

        /// <summary>
        /// Calculate the height of the view form using the print for a column of labels with one PCD1 label.
        /// </summary>
        /// <param name="elementBounds">The bounds of the element.</param>
        /// <param name="elementDrawWithinBounds">The rule used to draw the element at page edges.</param>
        /// <returns>The height of the view form.</returns>
        private float CalculateHeightForPCD1Labels(RectangleF elementBounds, out DrawWithinBounds elementDrawWithinBounds)
        {
            // The whole list is printed on one page with Block; the first index stays at 0, as set
            // by OnBeginDrawPCD1Labels.
            iIndexOfLastLabelToPrint = printLabelList.Count - 1;
            elementDrawWithinBounds = DrawWithinBounds.Block;
            return elementBounds.Height;
        }

        /// <summary>
        /// Draw a columne of labels with one PCD1 label and others PCD2 labels.
        /// </summary>
        /// <param name="engine">The print engine.</param>
        /// <param name="fYPos">The position in the page to draw the element.</param>
        /// <param name="graphics">The graphics object to print on.</param>
        /// <param name="elementBounds">The bounds of the element.</param>
        private void DrawColumnOfPCD1Labels(PrintEngine engine, float fYPos, Graphics graphics, RectangleF elementBounds)
        {
            // Same steps as DrawColumnOf4Labels, except that the PCD1 label is always drawn
            // inverted.
            graphics.TranslateTransform(elementBounds.X, elementBounds.Y);
            graphics.PageScale = mainForm.Settings.PrintPageScaleFactor;
            for (int i = iIndexOfFirstLabelToPrint; i <= iIndexOfLastLabelToPrint; ++i)
            {
                Label label = printLabelList[i];
                if (label != null)
                {
                    bool bDrawInverted;
                    Point labelOrigine = label.LabelOrigine;
                    label.LabelOrigine = GetLabelPrintPositionForPCD1Labels(label, iPrintPosition, out bDrawInverted);

                    bool bSelected = label.Selected;
                    if (bSelected)
                        label.Selected = false;

                    // The position method always reports no inversion, so this line is the only
                    // reason any label in this layout is inverted.
                    if (label.TypeOfLabel == Label_Type.pcd1label) { bDrawInverted = true; }
                    label.DrawInverted = bDrawInverted;
                    label.Draw(graphics);
                    label.DrawInverted = false;

                    label.LabelOrigine = labelOrigine;
                    if (bSelected)
                        label.Selected = true;
                }
                iNumberOfLabelsPrinted++;
                iPrintPosition++;
            }
        }

        /// <summary>
        /// Return the position to print the view form using the print for a column of labels with one PCD1 label.
        /// </summary>
        /// <param name="label">the label to print</param>
        /// <param name="iPositionNumber">the label's position number</param>
        /// <param name="bDrawInverted">a flag to indicate if the label must be drawn inverted to be readable</param>
        /// <returns>the label position</returns>
        private Point GetLabelPrintPositionForPCD1Labels(Label label, int iPositionNumber, out bool bDrawInverted)
        {
            bDrawInverted = false;
            // Example: position 4 is column 1 and row 1, so X = XPrintOffsetPCD1Labels +
            // XPrintIntervalBetweenColomnsOfPCD1Labels and Y = YPrintOffsetPCD1Labels +
            // YPrintIntervalBetweenPCD1AndFirstPCD2Label + the label height.
            int iLine = iPositionNumber / 3;
            int iPosition = iPositionNumber % 3;
            int iX = mainForm.Settings.XPrintOffsetPCD1Labels + iLine * mainForm.Settings.XPrintIntervalBetweenColomnsOfPCD1Labels;
            int iY;
            // first label is PCD1
            if (iPosition == 0) 
            { 
                // Row 0 holds the PCD1 label, so Y is just the offset because iPosition * height
                // is 0.
                iY = mainForm.Settings.YPrintOffsetPCD1Labels + iPosition * label.Size.Height; 
            }
            else
            {
                // PCD2 rows add the gap after the PCD1 label and use the PCD2 label's own height
                // as the row step.
                iY = mainForm.Settings.YPrintOffsetPCD1Labels + mainForm.Settings.YPrintIntervalBetweenPCD1AndFirstPCD2Label + iPosition * label.Size.Height; 
            }
            return new Point(iX, iY);
        }
        #endregion
        #region PCD1 Label Specifics
        /// <summary>
        /// Same loading as GetEmptyPCD2Label, using the PCD1 resource; any failure returns null.
        /// </summary>
        private Label GetEmptyPCD1Label()
        {
            Stream stream;
            Assembly assembly = Assembly.GetExecutingAssembly();
            try
            {
                stream = assembly.GetManifestResourceStream("ElveRo.PG5.DeviceConfigurator.PCD1Label.xml");
            }
            catch
            {
                return null;
            }
            XmlDocument xDocument = new XmlDocument();
            try
            {
                xDocument.Load(stream);
            }
            catch
            {
                return null;
            }

            Label pcd1Label = new Label();
            pcd1Label.ObjectName = string.Empty;
            pcd1Label.XmlLabel = (XmlElement)xDocument.SelectSingleNode("Label");
            pcd1Label.CreateLabelFromXML(false);
            return pcd1Label;
        }
        #endregion
        #endregion
        #region Use By Device Data File Print Sheet Form
        /// <summary>
        /// Return true is print position number is used for print
        /// </summary>
        /// <returns></returns>
        internal bool PositionNumberParameterIsUsedForPrint()
        {
            // only PCD3 label can uses the print position number
            foreach (Label label in Controls)
            {
                // Decides from the first label only; with no labels the method returns false.
                return (label.TypeOfLabel == Label_Type.pcd3label);
            }
            return false;
        }
        
        /// <summary>
        /// Return true is column number of PCD1 label is used for print
        /// </summary>
        /// <returns></returns>
        internal bool ColumnNumberParameterIsUsedForPrint()
        {
            // only PCD1 label can uses the print column number
            foreach (Label label in Controls)
            {
                // Decides from the first label only, in the same way as
                // PositionNumberParameterIsUsedForPrint.
                return (label.TypeOfLabel == Label_Type.pcd1label);
            }
            return false;
        }
        #endregion
        #region Public Methods
        internal enum SelectionType
        {
            Next,
            Previous,
            Up,
            Down
        };

        /// <summary>
        /// Moves the selection from the first selected label: by one for Next or Previous, and by a
        /// whole line for Up or Down. Example with 5 labels per line: index 7 with Up goes to 2;
        /// Down goes to 12, and if there are only 10 labels nothing changes.
        /// </summary>
        internal void Select(SelectionType selectionType)
        {
            foreach (Label label in Controls)
            {
                if (label.Selected)
                {
                    int currentIndex = Controls.IndexOf(label);
                    int index = -1;
                    switch (selectionType)
                    {
                        case SelectionType.Next:
                            index = currentIndex + 1;
                            break;
                        case SelectionType.Previous:
                            index = currentIndex - 1;
                            break;
                        case SelectionType.Down:
                            index = currentIndex + iNumberOfLabelsPerLine;
                            break;
                        case SelectionType.Up:
                            index = currentIndex - iNumberOfLabelsPerLine;
                            break;
                    }
                    // A target outside the list leaves the selection where it is; nothing wraps
                    // around.
                    if (index < 0 || index >= Controls.Count)
                    {
                        return;
                    }
                    label.Selected = false;
                    ((Label) Controls[index]).Selected = true;
                    // The form has AutoScroll set, so the newly selected label is scrolled into
                    // view.
                    ScrollControlIntoView(Controls[index]);
                    return;
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A missing Label child gives null from SelectSingleNode without an exception; the catch
        /// covers exceptions from the query or the cast.
        /// </summary>
        private XmlElement GetLabelFromObject(XmlNode xObjectNode, string sObjectName)
        {
            string sNavigate = "Label";
            try
            {
                return (XmlElement) xObjectNode.SelectSingleNode(sNavigate);
            }
            catch
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, string.Format("Info : label not found for '{0}' object.", sObjectName));
                return null;
            }
        }
        
        /// <summary>
        /// Reads the slot number from the name of the parent Slot node, taking the text from the
        /// fifth character on, for example "xxxx12" gives 12; any failure returns -1.
        /// </summary>
        private int GetSlotNumberInDeviceOrExpansion(XmlNode xObjectNode)
        {
            XmlNode xSlotNode = xObjectNode.ParentNode;
            if (xSlotNode == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot node not found.");
                return -1;
            }
            if (!((XmlElement)xSlotNode).HasAttribute("name"))
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot name attribut not defined.");
                return -1;
            }
            string sSlotName = xSlotNode.Attributes["name"].Value;
            if (!sSlotName.StartsWith(sSlotName))
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot name not valid.");
                return -1;
            }
            int iSlotNumber;
            if (!int.TryParse(sSlotName.Substring(4), out iSlotNumber))
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : slot number not valid.");
                return -1;
            }
            return iSlotNumber;
        }
        
        #region Methods To Manage View Form Resizing
        /// <summary>
        /// Puts the labels in a row-major grid of cells the size of the largest label; the number
        /// per line is (width - 30) / max label width, at least 1. Example: width 830 and max width
        /// 100 give 8 per line.
        /// </summary>
        private void SetLabelsLocation()
        {
            int y = 0;
            int x = 0;
            Size size = new Size();
            foreach (Label label in Controls)
            {
                if (y == 0 && x == 0)
                {
                    size = GetMaxLabelSize();
                    int number = (currentSize.Width - 30)/size.Width;
                    if (number < 1)
                    {
                        number = 1;
                    }
                    // If the number per line has not changed, the labels are already in place, so
                    // the method returns without moving them; iNumberOfLabelsPerLine starts at 0,
                    // so the first call always places them.
                    if (iNumberOfLabelsPerLine == number)
                    {
                        return;
                    }
                    iNumberOfLabelsPerLine = number;
                }

                // Labels are placed in Controls order, which is the order Select relies on for its
                // steps.
                label.Location = new Point(x*size.Width, y*size.Height);

                x++;
                if (x >= iNumberOfLabelsPerLine)
                {
                    x = 0;
                    y++;
                }
            }
        }

        /// <summary>
        /// The maximum width and height are taken separately and may come from different labels;
        /// with no labels the result is 0 by 0.
        /// </summary>
        private Size GetMaxLabelSize()
        {
            Size maxSize = new Size();
            foreach (Label label in Controls)
            {
                if (label.Size.Width > maxSize.Width)
                {
                    maxSize.Width = label.Size.Width;
                }
                if (label.Size.Height > maxSize.Height)
                {
                    maxSize.Height = label.Size.Height;
                }
            }
            return maxSize;
        }
		#endregion Methods To Manage View Form Resizing

		#region Events
        #region Label Events

        /// <summary>
        /// Called when one label is selected 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label_ShowPropertyEvent(object sender, LabelPropertyEventArgs e)
        {
            // Remembers which object and label are shown, so later grid edits can be applied to
            // them.
            currentFullPropertyNode = e.LabelProperties;
            sCurrentObjectName = e.ObjectName;
            iCurrentSelectedLabelIndex = e.LabelIndex;

            string sTitle;
            // If the object description cannot be read, the exception is traced and the object
            // name becomes the grid title.
            try
            {
                // get object description for property grid title.
                sTitle = objectManager.GetObjectData(sCurrentObjectName).Desc;
            }
            catch
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : cannot find the object description for '{0}'", sCurrentObjectName));
                sTitle = sCurrentObjectName; // by default take the object name
            }
            // The device file's read-only flag is passed on to the grid with the label's full
            // property node.
            mainForm.xmlPropertyGrid1.SetProperties(sTitle, string.Empty, currentFullPropertyNode, null, string.Empty, bDeviceDataFileReadOnly);
        }

        /// <summary>
        /// Called when properties modification occur in the property grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xmlPropertyGrid1_PropertyValueChanged(object sender, XmlPropertyChangedEventArgs e)
        {
            // The object manager gets the working document, the object name and the edited
            // properties, and its result updates the label at the index remembered when the label
            // was shown.
            currentFullPropertyNode = e.Properties;
            ((Label) Controls[iCurrentSelectedLabelIndex]).UpdateLabel(objectManager.SplitPropertiesAndData(xWorkingDeviceDocument, sCurrentObjectName, currentFullPropertyNode));

            // Marks the working copy as changed so that Save asks the user.
            if (!bWorkingDocumentModified)
                bWorkingDocumentModified = true;

            // The asterisk is added only once, however many edits follow.
            if (!Text.EndsWith("*"))
                Text += "*";
        }

		/// <summary>
		/// Keeps a single selection: when a label reports it was selected, every other selected
		/// label is deselected.
		/// </summary>
		void label_LabelSelectionEvent(object sender)
		{
            if (!(sender is Label))
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : sender is not a Label object.");
                return;
            }
            
            foreach (Label label in Controls)
			{
                if (label.Selected && ((Label)sender) != label)
                {
                    label.Selected = false;
                }
			}
		}

        /// <summary>
        /// Up and Down go on to the later key tests, but those keys match none of them; Right and
        /// Left return at once; Tab moves the focus to the property grid.
        /// </summary>
        void label_KeyDownEvent(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                Select(SelectionType.Down);
            }
            else if (e.KeyCode == Keys.Up)
            {
                Select(SelectionType.Up);
            }
            if (e.KeyCode == Keys.Right)
            {
                Select(SelectionType.Next);
                return;
            }
            if (e.KeyCode == Keys.Left)
            {
                Select(SelectionType.Previous);
                return;
            }
            if (e.KeyCode == Keys.Tab)
            {
                mainForm.xmlPropertyGrid1.Select();
                mainForm.xmlPropertyGrid1.Focus();
            }
        }
        #endregion
        #region Others Events
        /// <summary>
        /// Called when the user enter [F1] in the form to get the help.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="hlpevent"></param>
        private void LabelsViewForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Without a help manager the request is left unhandled, so default F1 handling can
            // still run.
            if (helpManager == null)
                return;

            helpManager.ShowTopic(this, "TPC_LabelEditor_General");
            // Marking it handled stops the request from being passed on after the topic is shown.
            hlpevent.Handled = true;
        }
        #endregion
        #endregion
        #endregion
    }
}
