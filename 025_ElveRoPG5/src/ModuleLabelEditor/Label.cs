/*
 * Builds and paints a module label as a list of drawable elements read from the label's XML. The
 * caller sets XmlLabel and then calls CreateLabelFromXML. That call reads the common properties
 * and sizes the control to the label plus its spacing. It also creates one PositionAndSizeManager
 * and hands that same instance to every element, so moving LabelOrigine moves all of them
 * together. The label type decides which element set is built, and OnPaint draws the elements in
 * list order. A click selects the label, marks its border, raises ShowPropertyEvent with the
 * merged properties and then LabelSelectionEvent; arrow and Tab keys are forwarded through
 * KeyDownEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.XmlTemplateManager;
using System.Xml;
using System.Diagnostics;
using ElveRo.PG5.XmlPropertyGrid;

namespace ElveRo.PG5.ModuleLabelEditor
{
    /// <summary>
    /// Module Label Element
    /// </summary>
    public class Label : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        // return type not used and specify two arguments only !
        public delegate void ShowLabelProperties(object sender, LabelPropertyEventArgs e);
        /// <summary>
        /// Raised from ShowProperties when the label becomes selected, carrying the object name,
        /// the Index value and the merged property element.
        /// </summary>
        public event ShowLabelProperties ShowPropertyEvent;

        public delegate void LabelSelection(object sender);
        /// <summary>
        /// Raised after ShowPropertyEvent each time Selected changes to true; it is never raised on
        /// deselection.
        /// </summary>
        public event LabelSelection LabelSelectionEvent;

        public delegate void LabelKeyDown(object sender, KeyEventArgs e);
        /// <summary>
        /// Receives every KeyDown of this control, including the arrow and Tab keys admitted by
        /// IsInputKey; when it has a subscriber the key is marked handled before forwarding.
        /// </summary>
        public event LabelKeyDown KeyDownEvent;


        /// <summary>   use dispose to release ressources.    </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Label
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Label";
            this.Size = new System.Drawing.Size(94, 237);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Label_MouseClick);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Label_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>   constructor   </summary>
        public Label()
        {
            //Required by designer
            InitializeComponent();
            // The list exists from construction on, so Draw, DrawInverted and SetSelection work on
            // an empty list before any XML is loaded.
            labelElementList = new List<LabelElement>();
        }

        /// <summary>
        /// Created anew by each CreateLabelFromXML and shared by all elements; it stays null until
        /// the first successful build, so LabelOrigine and SetPosition cannot be used before then.
        /// </summary>
        private PositionAndSizeManager positionAndSizeManager;
        /// <summary>
        /// Null until CreateLabelFromXML runs with an XmlLabel set; TypeOfLabel, XSpace, YSpace and
        /// PrintEnabled read it without checks.
        /// </summary>
        private CommonLabelProperties commonProperties;
        /// <summary>
        /// Elements are painted in the order they were added, which follows the document order of
        /// the Category nodes, so later nodes paint over earlier ones.
        /// </summary>
        private List<LabelElement> labelElementList;

        /// <summary>create label element component</summary>
        /// <param name="bBorderOnly">True if only border, 
        /// the border then can be used to depict the slot in drag and drop</param>
        public void CreateLabelFromXML(bool bBorderOnly)
        {
            // The list is cleared first, so a missing XmlLabel leaves an empty label that paints
            // nothing rather than one that keeps stale elements.
            labelElementList.Clear();
            if (xLabel == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : Xml label element not set.");
                return;
            }

            commonProperties = new CommonLabelProperties((XmlElement)xLabel);

            // The control is the label plus its spacing, and the label itself is offset by half
            // the spacing on each axis, which leaves a margin on every side. For example,
            // LabelSize 80x230 with XYSpace 14x7 gives a 94x237 control and, by integer division,
            // a label top-left corner at (7,3).
            this.Size = new System.Drawing.Size(commonProperties.LabelSize.Width + commonProperties.XYSpace.Width, 
                                                commonProperties.LabelSize.Height + commonProperties.XYSpace.Height);


            // Any label type other than pcd3label takes the pcd2 path.
            if (commonProperties.LabelType == Label_Type.pcd3label) // pcd3 label
            {

                // A new manager starts with origin (0,0), so rebuilding drops any origin set
                // through LabelOrigine or SetPosition until it is set again.
                positionAndSizeManager = new PositionAndSizeManager(commonProperties.XYSpace.Width / 2,
                                                                    commonProperties.XYSpace.Height / 2,
                                                                    commonProperties.LabelSize.Width,
                                                                    commonProperties.LabelSize.Height);
                CreatePCD3Label(bBorderOnly);
                
            }
            else
            { // pcd2 label
                // The extra TitleWidth defines the left and right title zones against which the
                // pcd2 texts place themselves.
                positionAndSizeManager = new PositionAndSizeManager(commonProperties.XYSpace.Width / 2,
                                                                    commonProperties.XYSpace.Height / 2,
                                                                    commonProperties.LabelSize.Width,
                                                                    commonProperties.LabelSize.Height,
                                                                    commonProperties.TitleWidth);
                
                CreatePCD2Label(bBorderOnly);
            }

        }

        /// <summary> Creates a PCD3 label on the user control canvas </summary>
        /// <param name="bBorderOnly">True if only border, 
        /// the border then can be used to depict the slot in drag and drop</param>
        private void CreatePCD3Label(bool bBorderOnly)
        {
            #region Create label elements

            #region get labels elements list
            // assume that there is only one property list
            string line = "PropertyList/Category[@name!='common']";

            // Selects the Category children of PropertyList whose name is not 'common'; in XPath a
            // Category without a name attribute also fails the != test, so it is not returned
            // either.
            XmlNodeList xNodeList = xLabel.SelectNodes(line);
            string nodeName;
            Border labelBorder;
            HLine horizontalLine;
            HText horizontalText;

            // Construct all parameters for pcd2 or pcd3 label elements based on nodes
            foreach (XmlNode xlabelNode in xNodeList)
            {

                if (((XmlElement)xlabelNode).HasAttribute("name"))
                {
                    nodeName = xlabelNode.Attributes.GetNamedItem("name").Value;
                     
                    // Element kinds are recognized by name prefix, so categories such as 'border1'
                    // and 'border2' each become a separate element of the same kind.
                    if (nodeName.StartsWith("border"))// border element
                    { 
                        labelBorder = new Border(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                        // A rebuilt border takes over the current selection state, because the
                        // Selected setter only pushes state to the border when the value changes.
                        labelBorder.Selected = Selected;
                        labelElementList.Add(labelBorder);
                    }
                    else if (!bBorderOnly) // not only  border -> full label
                    {
                        // Reached only for a full label; with bBorderOnly every non-border
                        // category, unknown ones included, is skipped without a trace message.
                        if (nodeName.StartsWith("hline"))// horizontal line element
                        { 
                            horizontalLine = new HLine(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                            labelElementList.Add(horizontalLine);
                        }
                        else if (nodeName.StartsWith("htext"))// horizontal text element
                        {
                            horizontalText = new HText(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                            labelElementList.Add(horizontalText);
                        }
                        else
                        {
                            // Names that match no prefix are traced and ignored, and the rest of
                            // the label is still built.
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : label element not valid ('{0}').", nodeName));
                        }
                    }
                }// end if
             

            } // end foreach

            #endregion
            #endregion
        }

        /// <summary> Creates a PCD2 label on user control canvas </summary>
        /// <param name="bBorderOnly">True if only border, 
        /// the border then can be used to depict the slot in drag and drop</param>
        private void CreatePCD2Label(bool bBorderOnly)
        {
            #region Create label elements

            #region get labels elements list
            // assume that there is only one property list
            string line = "PropertyList/Category[@name!='common']";

            // Uses the same selection and prefix dispatch as CreatePCD3Label, but a pcd2 label
            // also accepts vertical lines and texts and builds them with the VT element classes.
            XmlNodeList xNodeList = xLabel.SelectNodes(line);
            string nodeName;
            Border labelBorder;
            VTVLine vtVerticalLine;
            VTHLine vtHorizontalLine;
            VTVText vtVerticalText;
            VTHText vtHorizontalText;

            // Construct all parameters for pcd2 or pcd3 label elements based on nodes
            foreach (XmlNode xlabelNode in xNodeList)
            {

                if (((XmlElement)xlabelNode).HasAttribute("name"))
                {
                    nodeName = xlabelNode.Attributes.GetNamedItem("name").Value;

                    if (nodeName.StartsWith("border"))// border element
                    {
                        labelBorder = new Border(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                        labelBorder.Selected = Selected;
                        labelElementList.Add(labelBorder);
                    }
                    else if (!bBorderOnly)  // not only  border -> full label
                    {
                        if (nodeName.StartsWith("vline"))// vertical line element
                        {
                            vtVerticalLine = new VTVLine(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                            labelElementList.Add(vtVerticalLine);
                        }
                        else if (nodeName.StartsWith("hline"))// horizontal line element
                        {
                            vtHorizontalLine = new VTHLine(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                            labelElementList.Add(vtHorizontalLine);
                        }
                        else if (nodeName.StartsWith("vtext"))// vertical text element
                        {
                            vtVerticalText = new VTVText(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                            labelElementList.Add(vtVerticalText);
                        }
                        else if (nodeName.StartsWith("htext"))// horizontal text element
                        {
                            vtHorizontalText = new VTHText(positionAndSizeManager, (XmlElement)xlabelNode, commonProperties);
                            labelElementList.Add(vtHorizontalText);
                        }
                        else
                        {
                            Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : label element not valid ('{0}').", nodeName));
                        }
                    }
                }// end if
             
            } // end foreach

            #endregion
            #endregion
        }

        #region Xml Label
        /// <summary>
        /// Holds a reference into the configuration document; UpdateLabel replaces its PropertyList
        /// child in place.
        /// </summary>
        private XmlNode xLabel;
        /// <summary>   must be a reference to an element equivalent to a device label xml element, this maintain synchro with Xml config file, when changed in property updateLabel must be called. </summary>
        public XmlElement XmlLabel
        {
            get
            {
                return (XmlElement)xLabel;
            }
            set
            {
                // Setting the element rebuilds nothing; CreateLabelFromXML must be called
                // afterwards for the elements, size and type properties to follow.
                this.xLabel = value;
            }
        }

        /// <summary>   doUpdate must be called for label to be redrawned </summary>
        public void UpdateLabel(XmlNode xNewPropertyNode)
        {
            if (xLabel == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, "Warning : Xml label element not set.");
                return;
            }
            try
            {
                // When there is no PropertyList child, or the new node belongs to another
                // XmlDocument, ReplaceChild throws. The catch below then leaves the old elements
                // in place.
                XmlNode xPropertyListToUpdate = xLabel.SelectSingleNode("PropertyList");
                xLabel.ReplaceChild(xNewPropertyNode, xPropertyListToUpdate);
                // This always rebuilds the full label, whatever bBorderOnly was used before.
                CreateLabelFromXML(false);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceWarning, string.Format("Warning : Cannot update label ('{0}').", e));
            }
            // The repaint runs whether or not the update succeeded.
            Invalidate();
        }
        #endregion

        #region Object Manager
        /// <summary>
        /// Used only by ShowProperties; without it selection still works, but no property event is
        /// raised.
        /// </summary>
        private LanverexObjectManager objectManager;
        public LanverexObjectManager ObjectManager
        {
            set
            {
                objectManager = value;
            }
        }
        #endregion

        #region Object Name
        /// <summary>
        /// Passed to MergePropertiesAndData and carried in LabelPropertyEventArgs.
        /// </summary>
        private string sObjectName;
        public string ObjectName
        {
            set
            {
                sObjectName = value;
            }
        }
        #endregion

        #region Slot Number
        private int iSlotNumberInDeviceOrExpansion;
        public int SlotNumberInDeviceOrExpansion
        {
            get
            {
                return iSlotNumberInDeviceOrExpansion;
            }
            set
            {
                iSlotNumberInDeviceOrExpansion = value;
            }
        }
        #endregion

        #region Type Of Label
        public Label_Type TypeOfLabel
        {
            get 
            {
                return commonProperties.LabelType; 
            }
        }
        #endregion

        #region Label Origine
        /// <summary>   label drawing origin, top left corner is drawn at this position </summary>
        public Point LabelOrigine
        {
            set
            {
                // Writes the origin into the shared manager, so every element's Ref positions
                // shift at once without a rebuild.
                positionAndSizeManager.Origine = value;
            }
            get
            {
                return positionAndSizeManager.Origine;
            }
        }
        #endregion

        #region Empty Space
        /// <summary>   x interspace between two label  </summary>
        public int XSpace
        {
            get
            {
                return commonProperties.XYSpace.Width;
            }
        }

        /// <summary>   y interspace between two label  </summary>
        public int YSpace
        {
            get
            {
                return commonProperties.XYSpace.Height;
            }
        }
        #endregion

        #region Selection
        private bool bSelected;
        public bool Selected
        {
            get
            {
                return bSelected;
            }
            set
            {
                // Assigning the current value again does nothing, so a second click on an already
                // selected label raises no events.
                if (bSelected != value)
                {
                    bSelected = value;
                    SetSelection();
                }
            }
        }
        #endregion

        #region Index
        /// <summary>   index of the label in collection   </summary>
        private int iIndex;
        public int Index
        {
            set
            {
                iIndex = value;
            }
        }
        #endregion

        #region Print
        public bool PrintEnabled
        {
            get
            {
                return commonProperties.PrintEnabled;
            }
        }
        #endregion

        #region Draw Type
        /// <summary>   True when draw inverted </summary>
        private bool bDrawInverted;
        public bool DrawInverted
        {
            get
            {
                return bDrawInverted;
            }
            set
            {
                bDrawInverted = value;
                // Only the elements currently in the list receive the flag, and no repaint is
                // requested here.
                foreach (LabelElement le in labelElementList)
                {
                    le.DrawInverted = bDrawInverted;
                }
            }
        }
        #endregion

        #region Label Position
        /// <summary>   move the label to the specified position </summary>
        public void SetPosition(Point position)
        {
            // Same effect as setting LabelOrigine.
            positionAndSizeManager.Origine = position;
        }
        #endregion

        #region Show Properties
        /// <summary>   will launch ShowPropertyEvent for the device device Member to be used </summary>
        private void ShowProperties()
        {
            // Both missing preconditions are only traced at info level; SetSelection still raises
            // LabelSelectionEvent afterwards.
            if (xLabel == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : cannot show properties (Label element not set).");
                return;
            }
            if (objectManager == null)
            {
                Trace.WriteLineIf(LE_Global.LabelEditorTraceSwitch.TraceInfo, "Info : cannot show properties (object manager not set).");
                return;
            }
            // The element sent in the event is whatever MergePropertiesAndData returns for
            // sObjectName and this PropertyList, cast to XmlElement.
            XmlNode xPropertyList = xLabel.SelectSingleNode("PropertyList");
            XmlElement xmergedProperty = (XmlElement)(objectManager.MergePropertiesAndData(sObjectName, xPropertyList, false));
            if (ShowPropertyEvent != null)
            {
                ShowPropertyEvent(this, new LabelPropertyEventArgs(sObjectName, iIndex, xmergedProperty));
            }
        }
        #endregion

        #region Mouse Events

        /// <summary>   when mouse is clicked on this element select it </summary>
        private void Label_MouseClick(object sender, MouseEventArgs e)
        {
            // A click only ever selects; deselection has to come from outside through the Selected
            // setter.
            Selected = true;
        }
        #endregion

        #region Selection Events

        /// <summary>   manage the selection of an element in the device msp </summary>
        private void SetSelection()
        {


            // Only the first Border in the list receives the selection flag; other elements are
            // unaffected.
            foreach (LabelElement le in labelElementList)
            {
                if (le is Border)
                {
                    ((Border)le).Selected = bSelected;
                    break;
                }
            }



            // On selection the property event is raised before the container is notified, so
            // LabelSelectionEvent handlers run after ShowPropertyEvent.
            if (bSelected)
            {
                ShowProperties();
                if (LabelSelectionEvent != null) // notify container
                {
                    LabelSelectionEvent(this);
                }
            }
            // The repaint happens in both directions so that the border's new state is painted.
            Invalidate();
        }
        #endregion

        #region Keys Management
        /// <summary>   need to allow keys with e.handled </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            bool bIsInput = base.IsInputKey(keyData);

            // Only these exact key values count; with a modifier, as in Shift+Tab, the key data
            // differs and the base decision applies.
            if (keyData == Keys.Right || keyData == Keys.Left || keyData == Keys.Down || keyData == Keys.Up || keyData == Keys.Tab)
                return true;

            return bIsInput;
        }

        /// <summary>called when key is pressed call the keydown event to let the labelcontainer manage the scrollto and keydown functions</summary>
        private void Label_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDownEvent != null)
            {
                // Handled is set only when someone listens; otherwise the key keeps its default
                // processing.
                e.Handled = true;
                KeyDownEvent(sender, e);
            }
        }
        #endregion

        #region Paint
        /// <summary>dispatch draw to labelelements</summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Elements are drawn before base.OnPaint, so handlers attached to the Paint event draw
            // on top of the label.
            Draw(e.Graphics);
            base.OnPaint(e);
        }
        /// <summary>   do draw the control </summary>
        public void Draw(Graphics graphics)
        {
            // Draws every element onto the given Graphics in list order; coordinates come from the
            // shared manager's origin, not from this control's bounds.
            foreach (LabelElement le in labelElementList)
            {
                le.Draw(graphics);
            }
        }
        #endregion
    }

}
