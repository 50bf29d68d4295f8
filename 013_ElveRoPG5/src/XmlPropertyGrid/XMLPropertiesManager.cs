/*
 * Turns an XML property description (Category elements holding Item elements) into a PropertyTable
 * bag shown by a WinForms PropertyGrid, and writes edits made in the grid back into that XML.
 * SetXMLRootElement loads a root, clears the undo history, builds a validation script and runs its
 * notification, then RefreshPropertiesTable works out a firmware version, walks every Category and
 * Item, and hands each item to a type-specific builder that shares SetCommonParameter. Grid edits
 * come back through propBag_SetValue into UpdateXmlValue, which stores a snapshot in History,
 * writes the Value node, runs the notification and rebuilds the bag. propBag_GetValue copies the
 * selected property's limits into static converter and editor fields. Many methods first point the
 * static DevTool.xDeviceRoot and PropTool.xPropertiesRoot at this instance's elements, and
 * SetLanguage must run before any refresh because the rebuild reads messages from languageManager.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using ElveRo.PG5.PropertyScript;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using System.Xml.XPath;
using System.Globalization;
using ElveRo.PG5.Messages;

namespace ElveRo.PG5.XmlPropertyGrid
{
    /// <summary>
    /// Implements ILanguage so that SetLanguage can build its LanguageManager with this object as
    /// the owner. One instance serves one PropertyGrid, and it can be reloaded with different XML
    /// roots through SetXMLRootElement.
    /// </summary>
    public class XMLPropertiesManager : ILanguage
    {
        #region Data
        //
        // Properties XML data
        //
        private XmlElement xRoot;
        /// <summary>
        /// Device element that holds the slots. It is copied into DevTool.xDeviceRoot before slot
        /// lookups, and RefreshPropertiesTable also uses it to decide whether firmware handling
        /// runs at all.
        /// </summary>
        private XmlElement xDevice;
        /// <summary>
        /// Last segment of the current slot's full path. SetXMLRootElement derives it by splitting
        /// the path on '.', and every validation notification receives it.
        /// </summary>
        private string sCurrentSlot;
        /// <summary>
        /// Second-to-last segment of the current slot's full path, set alongside sCurrentSlot and
        /// passed with it to every notification.
        /// </summary>
        private string sCurrentSlotCat;
        /// <summary>
        /// Dotted path of the object being shown. ValidationRequest matches requests against its
        /// ending.
        /// </summary>
        private string sCurrentSlotFullPath;
        /// <summary>
        /// Path stored only to be handed to CallbackEditor each time a callback property becomes
        /// the selected grid item.
        /// </summary>
        private string sDeviceFilePath;

        //properties grid
        public PropertyTable propBag;

        /// <summary>
        /// Stack of deep clones of xRoot. A snapshot is stored only after a change has succeeded,
        /// and the whole history is cleared on every SetXMLRootElement, so undo never reaches back
        /// into a previously loaded object.
        /// </summary>
        private History history;
        /// <summary>
        /// Rebuilt for each non-null root in SetupValidation. RunNotification is called after every
        /// successful change, and only at load time does its boolean result decide whether the host
        /// is told about a change.
        /// </summary>
        private PropertyScriptManager validationScript;
        /// <summary>
        /// When true, SetCommonParameter marks every property read-only whatever its own or its
        /// category's ro attribute says, and callback properties get CallBackReadOnlyType.General
        /// unless a stronger read-only reason applies.
        /// </summary>
        private bool bGeneralReadOnly;
        /// <summary>
        /// Null until SetLanguage is called. The rebuild reads the firmware messages from it, and
        /// font properties use it to convert between stored and displayed text.
        /// </summary>
        private LanguageManager languageManager;
        /// <summary>
        /// Only read in propBag_GetValue, to find the grid item the user has currently selected.
        /// </summary>
        private PropertyGrid propertyGrid;
        /// <summary>
        /// Assigned through the write-only HelpManager property. It is copied into callback specs
        /// when they are built and into CallbackEditor whenever a callback property is selected, so
        /// it should be set before the first refresh.
        /// </summary>
        private HelpManager helpManager;
       
        //
        //WinForm handle
        public IWin32Window gridHandle;  //grid's parent
        /// <summary>
        /// Called with the rebuilt propBag after each successful rebuild, or with null when
        /// SetXMLRootElement receives a null root, so the host can rebind or clear the grid.
        /// </summary>
        public delegate void RefreshGridDelegate(object objectProperties);
        public RefreshGridDelegate RefreshGrid;
        /// <summary>
        /// Called with the live xRoot after Undo, Redo, either default reset and a grid edit, and
        /// at load time when the notification reports true. After an undo or redo the element
        /// passed here can differ from the one originally loaded, so the host should keep this
        /// argument.
        /// </summary>
        public delegate void PropertyValueUpdateDelegate(XmlElement xProperties);
        public PropertyValueUpdateDelegate PropertyValueUpdate;
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the grid and sets empty state. The property bag is created later, on the
        /// first refresh, and the language manager only when SetLanguage is called.
        /// </summary>
        public XMLPropertiesManager(PropertyGrid propertyGrid)
        {
            xRoot = null;
            xDevice = null;
            sCurrentSlot = String.Empty;
            sCurrentSlotCat = String.Empty;
            sCurrentSlotFullPath = String.Empty;
            sDeviceFilePath = String.Empty;
            propBag = null;
            // Created once and then only cleared, so CanUndo and CanRedo stay valid even before
            // any root is loaded.
            history = new History();
            validationScript = null;
            bGeneralReadOnly = false; 
            this.propertyGrid = propertyGrid;            
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the current bag, which stays null until the first RefreshPropertiesTable has
        /// run.
        /// </summary>
        public Object ObjectForGrid
        {
            get
            {
                return propBag;
            }
        }
        /// <summary>
        /// Forwards to the shared history, which only gets entries after successful edits and
        /// default resets.
        /// </summary>
        public bool CanUndo
        {
            get { return history.CanUndo; }
        }
        /// <summary>
        /// True after an Undo has taken a step back, as far as History reports it.
        /// </summary>
        public bool CanRedo 
        {
            get { return history.CanRedo; } 
        }
        /// <summary>
        /// Exposes the read-only flag from the last SetXMLRootElement call, which also governs how
        /// every property was built.
        /// </summary>
        public bool GeneralReadOnly
        {
            get { return bGeneralReadOnly; }
        }
        /// <summary>
        /// Write-only. Later changes reach CallbackEditor on the next selection, but callback specs
        /// already built keep the manager they were given.
        /// </summary>
        public HelpManager HelpManager
        {
            set { this.helpManager = value; }
        }
        /// <summary>
        /// Path given to the last SetXMLRootElement call, or empty when none has been given.
        /// </summary>
        public String CurrentSlotFullPath
        {
            get { return this.sCurrentSlotFullPath; }
        }
        #endregion

        #region public methods
        // retrieve the xml node of a property given the slot full path
        public XmlNode GetPropertyFromSlotFullPath(String slotFullPath)
        {
            // if it is the current device
            if (slotFullPath == sCurrentSlotFullPath)
                return xRoot;

            //No device have been loaded -> return null
            if (xDevice == null)
                return null;

            //Search the node.
            //-> save the current node 
            XmlElement tmp = DevTool.xDeviceRoot;
            //-> set the current node to be the current device node
            DevTool.xDeviceRoot = xDevice;
            //-> search the property
            XmlNode result = DevTool.GetSlotObject(slotFullPath);
            //-> restore the current node
            DevTool.xDeviceRoot = tmp;
            //Check if the property has been found.
            if (result == null)
                return null;
            //return the property node.
            return result.FirstChild.FirstChild;
        }

        /// <summary>
        /// Loads a new object in a fixed order: flags and paths first, then the history reset, then
        /// script setup and load notification, then the rebuild. The rebuild comes last so that any
        /// values the notification script changes are already in xRoot when the bag is built.
        /// </summary>
        public void SetXMLRootElement(XmlElement xXmlRootElement, Boolean bReadOnly, String sObjectName, XmlElement xDevice,
            String sCurrentSlotFullPath, String sDeviceFilePath)
        {
            // Stored before the rebuild because SetCommonParameter and SetCallbackProperty read
            // this flag while creating each spec.
            this.bGeneralReadOnly = bReadOnly;
            this.xRoot = xXmlRootElement;
            this.xDevice = xDevice;
            this.sDeviceFilePath = sDeviceFilePath;
            this.sCurrentSlotFullPath = sCurrentSlotFullPath;
            
            // The path must contain at least one '.'. For example "plant.io.slot3" gives category
            // "io" and slot "slot3", while a path without a dot makes strs.Length-2 negative and
            // throws IndexOutOfRangeException.
            if (!String.IsNullOrEmpty(sCurrentSlotFullPath))
            {
                String[] strs = sCurrentSlotFullPath.Split('.');
                this.sCurrentSlotCat = strs[strs.Length-2];
                this.sCurrentSlot = strs[strs.Length-1];
            }
            else
            {
                // With no path, both derived parts are empty strings rather than null, so
                // notifications and EndsWith checks keep working.
                this.sCurrentSlotCat = String.Empty;
                this.sCurrentSlot = String.Empty;
            }

            //reset the history
            history.Clear();

            // With a root, the validation script is set up from the same XML it will later check.
            if (xRoot != null)
            {
                // sObjectName becomes the script's Name. A failure inside setup is only traced, so
                // loading goes on with whatever script state resulted.
                SetupValidation(xXmlRootElement, sObjectName);
                if (validationScript!=null)
                {
                    // The load-time notification gets an empty property name instead of a specific
                    // one. A true result counts as a change to the XML and is reported through
                    // PropertyValueUpdate before the bag is built.
                    if ( validationScript.RunNotification(xXmlRootElement, String.Empty, this.xDevice, sCurrentSlotCat,
                                            sCurrentSlot, this.sCurrentSlotFullPath))
                    {
                        if (PropertyValueUpdate!=null)
                            PropertyValueUpdate(xRoot);
                    }
                }

                // The public overload is used so that the firmware version is worked out before
                // the property bag is rebuilt.
                RefreshPropertiesTable();
            }
            else
            {
                // With a null root the bag is not rebuilt; the host only gets null to clear the
                // grid, and the old propBag object stays as it was.
                if (RefreshGrid != null)
                    RefreshGrid(null);
            }
        }

        /// <summary>
        /// Hands History a deep clone of the current root and, if it returns an element, adopts
        /// that element as the live root. A null result leaves the root, the grid and the host
        /// untouched.
        /// </summary>
        public void Undo()
        {
            // xRoot must already be set, since Clone is called on it before History is asked
            // anything; calling Undo before loading a root throws NullReferenceException.
            XmlElement xPrevious = (XmlElement) history.Undo(xRoot.Clone());
            if (xPrevious != null)
            {
                // From here on the live root is the element History returned, not the one the host
                // passed in, which is why PropertyValueUpdate sends it out afterwards.
                this.xRoot = xPrevious;
                // Points DevTool back at this device before the rebuild, which sets it again as
                // its own first step.
                DevTool.xDeviceRoot = xDevice;
                RefreshPropertiesTable();
                if (PropertyValueUpdate != null)
                    PropertyValueUpdate(xRoot);
            }
        }

        /// <summary>
        /// Mirror of Undo. A clone of the present root goes to History, and a returned element
        /// replaces the root, is rebuilt into the grid and is reported to the host.
        /// </summary>
        public void Redo()
        {
            // Like Undo, this needs a loaded root, because the clone is taken before History is
            // consulted.
            XmlElement xNext = (XmlElement)history.Redo(xRoot.Clone());
            if (xNext != null)
            {
                this.xRoot = xNext;
                RefreshPropertiesTable();
                if (PropertyValueUpdate != null)
                    PropertyValueUpdate(xRoot);
            }
        }

        /// <summary>
        /// Resets one property to its default. It takes the Desc text the grid shows, maps it to
        /// the property name, and calls PropTool to reset that value inside xRoot. The clone is
        /// taken before the change and only stored once the reset reports success, so a failed
        /// reset leaves no history entry.
        /// </summary>
        public void SetDefaultValue(String sPropertyDescription)
        {
            // Taken before PropTool changes anything, so the stored snapshot really is the state
            // before the reset.
            XmlElement xPrevious = (XmlElement)xRoot.Clone();
            // Stays false unless PropTool reports success, so a description that maps to no name
            // skips the history, the notification and the refresh.
            bool bSetDefaultPropertyValueOk = false;
            string sPropertyName = String.Empty;
            try
            {
                // PropTool works on a static root, so it has to be pointed at this instance's XML
                // before every call.
                PropTool.xPropertiesRoot = xRoot;
                // Grid labels are Desc texts, and PropTool turns one back into the property's name
                // attribute.
                sPropertyName = PropTool.GetPropertyNameFromDescription(sPropertyDescription);
                if (!String.IsNullOrEmpty(sPropertyName))
                    bSetDefaultPropertyValueOk = PropTool.SetDefaultPropertyValue(sPropertyName, false);

            }
            catch
            {
                // Any exception from lookup or reset is treated like a failed reset, leaving the
                // grid and history as they were.
                bSetDefaultPropertyValueOk = false;
            }

            // Only on success are the history, the notification and the rebuild run, in that
            // order, so the script sees the new value and the grid shows whatever the script
            // changed.
            if (bSetDefaultPropertyValueOk)
            {
                //save old value
				history.Store(xPrevious);
                //refresh the properties' table
                validationScript.RunNotification(xRoot, sPropertyName, xDevice, sCurrentSlotCat,
                    sCurrentSlot, sCurrentSlotFullPath);
                // Rebuilds from xRoot so the grid shows the default and any values the script
                // changed.
                RefreshPropertiesTable();
                // Tells the host the XML has changed, after the grid has already been rebuilt.
                if (PropertyValueUpdate != null)
                    PropertyValueUpdate(xRoot);
            }
        }
        
        /// <summary>
        /// Category version of SetDefaultValue. It maps the category's Desc text to its name and
        /// resets every property in it in a single step, which is stored as one history entry.
        /// </summary>
        public void SetDefaultValueToCategory(String sCategoryDescription)
        {
            // A single snapshot covers the whole category, so one Undo brings back every property
            // the reset touched.
            XmlElement xPrevious = (XmlElement)xRoot.Clone();
            // Stays false unless PropTool reports success, so an unknown category changes nothing.
            bool bSetDefaultPropertyValueToCategoryOk = false;
            // Stays empty when the description is not found, which skips the reset call
            // altogether.
            string sCategoryName = String.Empty;
            try
            {
                // PropTool is pointed at this root again, because another instance or call may
                // have changed its static root.
                PropTool.xPropertiesRoot = xRoot;
                // Looks up the category whose Desc matches the text shown in the grid.
                sCategoryName = PropTool.GetCategoryNameFromDescription(sCategoryDescription);
                if (!String.IsNullOrEmpty(sCategoryName))
                {
                    // Passes true as the second argument, where SetDefaultValue and the firmware
                    // reset in RefreshPropertiesTable pass false.
                    bSetDefaultPropertyValueToCategoryOk = PropTool.SetDefaultPropertyValueToCategory(sCategoryName, true);
                }

            }
            catch
            {
                // Exceptions are swallowed and turn into a silent no-op, as in SetDefaultValue.
                bSetDefaultPropertyValueToCategoryOk = false;
            }
            // On success, history, notification, rebuild and host update run in the same order as
            // for a single property.
            if (bSetDefaultPropertyValueToCategoryOk)
            {
                //save old value
				history.Store(xPrevious);
                //refresh the properties' table
                validationScript.RunNotification(xRoot, null , xDevice, sCurrentSlotCat,
                    sCurrentSlot, sCurrentSlotFullPath);
                // Rebuilds the grid after the notification so that changes made by the script are
                // shown too.
                RefreshPropertiesTable();
                // Reports the updated root to the host.
                if (PropertyValueUpdate != null)
                    PropertyValueUpdate(xRoot);
            }
        }

        /// <summary>
        /// Looks up a property name for a grid label. Any exception becomes an empty string, so
        /// callers cannot tell a failed lookup from an empty result.
        /// </summary>
        public string GetPropertyNameFromDescription(String sPropertyDesc)
        {
            // Unlike the methods below, the root is set outside the try block.
            PropTool.xPropertiesRoot = xRoot;
            try
            {
                // The result comes straight from PropTool when no exception is thrown.
                return PropTool.GetPropertyNameFromDescription(sPropertyDesc);
            }
            catch
            {
            }
            // Fallback used only when PropTool throws.
            return String.Empty;

        }
        /// <summary>
        /// Asks PropTool whether the property with this Desc is read-only. Errors are traced and
        /// answered with true, so a property that cannot be resolved is treated as not editable.
        /// </summary>
        public bool PropertyIsReadOnly(String sPropertyDesc)
        {
            // Setting the root and the lookup sit in one try block, so a failure in either ends in
            // the read-only answer.
            try
            {
                // PropTool is pointed at this instance's XML before the lookup.
                PropTool.xPropertiesRoot = xRoot;
                // Reads the property's read-only state from the XML through PropTool.
                return PropTool.GetReadOnlyPropertyFromDescription(sPropertyDesc);
            }
            catch
            {
                // Traced only when the error switch is on; the caller gets no exception.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: in checking '{0}' property readonly status.", sPropertyDesc));
            }
            // Reached only after an exception and answers read-only.
            return true;

        }
        /// <summary>
        /// Category counterpart of PropertyIsReadOnly, with the same rule that an error means
        /// read-only.
        /// </summary>
        public bool CategoryIsReadOnly(String sCategoryDesc)
        {
            // The root assignment is inside the try, as in the property version.
            try
            {
                // PropTool is pointed at this instance's XML.
                PropTool.xPropertiesRoot = xRoot;
                // Reads the category's read-only state from its Desc text.
                return PropTool.GetReadOnlyCategoryFromDescription(sCategoryDesc);
            }
            catch
            {
                // Traced only when the error switch is on; the caller gets no exception.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: in checking '{0}' category readonly status.", sCategoryDesc));
            }
            // Fallback after an error, keeping the category locked.
            return true;
        }

        /// <summary>
        /// Runs the script's validation for one item, but only when a script and a root exist and
        /// the item's location is a suffix of the current path. With a current path of
        /// "plant.io.slot3", the location "io.slot3" runs and "io.slot4" returns null; an empty
        /// location always matches, and a null location throws from EndsWith.
        /// </summary>
        public MessageList ValidationRequest(string sItem, string sItemLocation)
        {
            // The null checks come first, so EndsWith is evaluated only when both a script and a
            // root exist.
            if (validationScript != null && xRoot!=null && sCurrentSlotFullPath.EndsWith(sItemLocation))
                return validationScript.RunValidation(xRoot, sItem, sItemLocation, sCurrentSlotFullPath);
            // Null means no validation ran, as opposed to an empty result from the script.
            return null;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Fills in the fields every property spec shares: category, ID, type, read-only state,
        /// display name, info, default, value and visibility. It returns false when the name
        /// attribute or the Value child is missing, and the type builders then skip the item
        /// without throwing. Builders read IsReadOnly and Name after this call, so it must run
        /// before their own settings are traced.
        /// </summary>
        private Boolean SetCommonParameter(XmlNode xProperty, XMLPropertyCategory category, String sType, PropertySpec propSpec)
        {
            //retrieve from xml the Name
            XmlAttribute xAtt = xProperty.Attributes["name"];
            // An empty name counts as missing, because the name becomes the ID that UpdateXmlValue
            // uses to find the Value node.
            if (xAtt == null || String.IsNullOrEmpty(xAtt.InnerText))
            {
                // The item is skipped and logged; the rest of the refresh goes on.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Property name not set in '{0}' category; the property will not be defined", category.CategoryName));
                // No spec field has been set yet, so the half-built spec is simply dropped.
                return false;
            }
            //retrieve from xml the initial value
            XmlNode xValue = xProperty.SelectSingleNode("Value");
            // The value is checked before any setter runs, so a rejected item leaves no partly
            // filled spec behind.
            if (xValue == null)
            {
                // The item is skipped and logged; the rest of the refresh goes on.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: '{0}' property value is not set; the property will not be displayed.", xAtt.InnerText));
                // Returning false makes the type builder skip the item.
                return false;
            }
            // Category grouping in the grid comes from the category's Desc text.
            propSpec.SetCategory(category.CategoryName);
            // ID is the XML name attribute, while Name (set below) is the display text, and the
            // bag stores values under Name; two items with the same Desc therefore share one value
            // entry.
            propSpec.SetID(xAtt.InnerText);
            // The type string given by the builder is stored on the spec as it stands.
            propSpec.SetType(sType);

            //Test for readonly property
            //test for readonly category
            //test for read only general
            if (bGeneralReadOnly || category.ReadOnly)
            {
                // The flag is passed as text, so the same SetReadOnly parser handles both forced
                // and XML values.
                propSpec.SetReadOnly(bool.TrueString);
            }
            else //test for read only property
            {
                // Only when nothing above forces read-only is the item's own ro attribute looked
                // at; its raw text is parsed by SetReadOnly.
                XmlAttribute xReadOnly = xProperty.Attributes["ro"];
                if (xReadOnly != null)
                    propSpec.SetReadOnly(xReadOnly.InnerText);
                else
                    //read only "false" is the default value
                    propSpec.SetReadOnly(bool.FalseString);
            }

            //retrieve from xml the description
            XmlNode xNode = xProperty.SelectSingleNode("Desc");
            // Desc becomes the grid label; it is what propBag_GetValue compares with the selected
            // item's Label.
            if (xNode != null)
            {
                // The display name is also the key under which the value is stored in the bag.
                propSpec.SetName(xNode.InnerText);
            }
            else
            {
                // Warns when Desc is missing; the name attribute is then used as the label.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' property description not defined.", propSpec.GetID()));
                //replace with propert Name value 
                propSpec.SetName(xAtt.InnerText);
            }
            //retrieve from xml the property information
            xNode = xProperty.SelectSingleNode("Info");
            // Builds the help text from the Info element's direct children only. Text and CDATA
            // are appended and a br element (any letter case) adds a line break, while other
            // elements and comments are dropped along with their text. For example "One<br/>Two
            // <b>x</b>" becomes "One", a line break, then "Two ".
            if (xNode != null)
            {
                // Collects the pieces in document order.
                StringBuilder str = new StringBuilder();
                // Only direct children are visited; nothing nested is searched.
                foreach (XmlNode n in xNode.ChildNodes)
                {
                    // Text and CDATA sections are treated alike.
                    if ((n.NodeType == XmlNodeType.Text) || (n.NodeType == XmlNodeType.CDATA))
                    {
                        // Appended without trimming, so the spacing in the XML is kept.
                        str.Append(n.InnerText);
                    }
                    else if ((n.NodeType == XmlNodeType.Element) && (n.LocalName.ToLower() == "br"))
                    {
                        // AppendLine adds the environment's newline.
                        str.AppendLine();
                    }
                }
                // The assembled text becomes the property's help information.
                propSpec.SetInfo(str.ToString());
            }
            else
            {
                // Missing Info is only traced at info level and leaves empty help text.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' property info not defined.",
                        propSpec.Name));
                //set empty info 
                propSpec.SetInfo(String.Empty);
            }

            //retrieve from xml the default value
            xNode = xProperty.SelectSingleNode("Default");
            // The Default text is what SetDefaultValue and the callback editor's default later
            // rely on.
            if (xNode != null)
            {
                // Stored as raw text from the XML.
                propSpec.SetDefaultValue(xNode.InnerText);
            }
            else
            {
                // Without Default the spec gets an empty default instead of null.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' property default value not defined.", propSpec.Name));
                //set empty default value
                propSpec.SetDefaultValue(String.Empty);
            }
            //set initial value
            propSpec.SetValue(xValue.InnerText);

            //Test for visible property
            //test if category is visible
            if (category.Visible)
            {
                // Its raw text is passed to SetVisible for parsing.
                XmlAttribute xVisible = xProperty.Attributes["visible"];
                if (xVisible != null)
                    propSpec.SetVisible(xVisible.InnerText);
                else
                    //visible true is the default value
                    propSpec.SetVisible(bool.TrueString);
            }
            else
            {
                // Forced hidden, whatever the item's own visible attribute says.
                propSpec.SetVisible(bool.FalseString);
            }

            // Success lets the type builder add its own settings and register the spec.
            return true;
        }

        /// <summary>
        /// Builds an int spec. The range starts as the full int span and each min or max attribute
        /// of a Range element replaces one end as text, so &lt;Range min="0"/&gt; gives 0 to
        /// int.MaxValue. Missing limits are only traced when the property is editable. Any
        /// exception is traced and thrown again as a plain Exception that keeps only the message.
        /// </summary>
        private void SetIntProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh, since the bag's property list is cleared
            // first.
            PropertySpecInt newInt = new PropertySpecInt();
            try
            {
                // A false result skips the whole item without adding anything to the bag.
                if (SetCommonParameter(xProperty, category, "int", newInt))
                {
                    // Defaults are set only after the common fields succeed, and stored as strings
                    // for the range object to parse.
                    newInt.range.Max = int.MaxValue.ToString();
                    // int.MinValue stays the lower limit when no min attribute is given.
                    newInt.range.Min = int.MinValue.ToString();
                    //retrieve from xml the integer range
                    XmlNode xNode = xProperty.SelectSingleNode("Range");
                    // Without a Range element the full int span defaults stay in place.
                    if (xNode != null)
                    {                        
                        // The attribute text goes in unchecked; parsing belongs to the range
                        // object.
                        XmlAttribute xAtt = xNode.Attributes["min"];
                        if (xAtt != null)
                        {
                            // The text is stored as written in the XML.
                            newInt.range.Min = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties cannot be edited, so a missing limit is not
                            // worth tracing for them.
                            if (!newInt.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' min range value not defined.", newInt.Name));
                        }
                        // The same attribute variable is reused for the upper limit.
                        xAtt = xNode.Attributes["max"];
                        if (xAtt != null)
                        {
                            // The text is stored as written in the XML.
                            newInt.range.Max = xAtt.InnerText;
                        }
                        else
                        {
                            // Traced only for editable properties.
                            if (!newInt.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' max range value not defined.", newInt.Name));
                        }
                    }
                    else
                    {
                        // Traced only for editable properties; the full int span defaults stay.
                        if (!newInt.IsReadOnly)
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' range not defined.", newInt.Name));
                        //integer will not be limited
                    }
                    // Registered before being added to the bag, and the value is put in after the
                    // spec is in the list.
                    newInt.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newInt);
                    //add the property value to the bag
                    propBag[newInt.Name] = newInt.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, "Error: set integer property: " + e.Message);
                // Only the message survives; the exception type and stack trace of the cause are
                // not kept.
                throw new Exception("Set integer property: " + e.Message);
            }
        }

        /// <summary>
        /// Unsigned version of SetIntProperty. The defaults are 0 to UInt32.MaxValue, and Range min
        /// and max attributes replace them as text.
        /// </summary>
        private void SetUintProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecUInt newUint = new PropertySpecUInt();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "uint", newUint))
                {
                    // The lower default is zero rather than int.MinValue, since the value is
                    // unsigned.
                    newUint.range.Min = 0.ToString();
                    // The upper default is UInt32.MaxValue, which is larger than int.MaxValue.
                    newUint.range.Max = UInt32.MaxValue.ToString();
                    //retrieve from xml the integer range
                    XmlNode xNode = xProperty.SelectSingleNode("Range");
                    // Without a Range element both defaults stay.
                    if (xNode != null)
                    {
                        // The lower limit comes from the min attribute when present.
                        XmlAttribute xAtt = xNode.Attributes["min"];
                        // A missing min is only traced, and only for editable properties.
                        if (xAtt != null)
                        {
                            // The text is stored as written in the XML.
                            newUint.range.Min = xAtt.InnerText.ToString();
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newUint.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' min range value not defined.", newUint.Name));
                        }
                        // The same attribute variable is reused for the upper limit.
                        xAtt = xNode.Attributes["max"];
                        if (xAtt != null)
                        {
                            // The text is stored as written in the XML.
                            newUint.range.Max = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newUint.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' max range value not defined.", newUint.Name));
                        }
                    }
                    else
                    {
                        // Traced only for editable properties; the defaults stay.
                        if (!newUint.IsReadOnly)
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' range not defined.", newUint.Name));
                        //integer will not be limited
                    }
                    // Registered, added to the bag, then given its value, as for int.
                    newUint.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newUint);
                    //add the property value to the bag
                    propBag[newUint.Name] = newUint.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, "Error: Set unsigned integer property: " + e.Message);
                // Rethrown with a prefixed message; RefreshPropertiesTable wraps it once more.
                throw new Exception("Set unsigned integer property: " + e.Message);
            }
        }

        /// <summary>
        /// Float spec built like the int one, except that no default range is set here; without
        /// Range attributes the range keeps whatever PropertySpecSingle starts with.
        /// </summary>
        private void SetFloatProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecSingle newFloat = new PropertySpecSingle();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "float", newFloat))
                {
                    //retrieve from xml the floating point range
                    XmlNode xNode = xProperty.SelectSingleNode("Range");
                    // Limits come only from the XML; no numeric defaults are set before this
                    // point.
                    if (xNode != null)
                    {
                        // The lower limit comes from the min attribute.
                        XmlAttribute xAtt = xNode.Attributes["min"];
                        if (xAtt != null)
                        {
                            // The text is stored as written; GetMin parses it later, when the
                            // property is selected.
                            newFloat.range.Min = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newFloat.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' min range value not defined.", newFloat.Name));
                        }
                        // The same attribute variable is reused for the upper limit.
                        xAtt = xNode.Attributes["max"];
                        if (xAtt != null)
                        {
                            // The text is stored as written in the XML.
                            newFloat.range.Max = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newFloat.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' max range value not defined.", newFloat.Name));
                        }
                    }
                    else
                    {
                        // Traced only for editable properties.
                        if (!newFloat.IsReadOnly)
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' range not defined.", newFloat.Name));
                        //float will not be limited
                    }
                    // Registered, added to the bag, then given its value.
                    newFloat.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newFloat);
                    //add the property value to the bag
                    propBag[newFloat.Name] = newFloat.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set float property, {0}", e.Message));
                // Only the message is carried on in the new exception.
                throw new Exception("Set float property: " + e.Message);
            }
        }

        /// <summary>
        /// Text spec. A Length element's min and max attributes become length limits, read later
        /// when the property is selected. Out-of-range firmware items are also forced to this type
        /// after their Length has been removed, so they get no length limits.
        /// </summary>
        private void SetTextProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecString newString = new PropertySpecString();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "text", newString))
                {
                    //retrieve from xml the length
                    XmlNode xNode = xProperty.SelectSingleNode("Length");
                    // Length, not Range, holds a text property's limits.
                    if (xNode != null)
                    {
                        // The minimum length comes from the min attribute.
                        XmlAttribute xAtt = xNode.Attributes["min"];
                        if (xAtt != null)
                        {
                            // Stored as text; GetMinLength parses it on selection.
                            newString.stringLength.MinLength = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newString.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' string min length not defined.", newString.Name));
                        }
                        // The same attribute variable is reused for the maximum length.
                        xAtt = xNode.Attributes["max"];
                        if (xAtt != null)
                        {
                            // Stored as text; GetMaxLength parses it on selection.
                            newString.stringLength.MaxLength = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newString.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' string max length not defined.", newString.Name));
                        }
                    }
                    else
                    {
                        // Without Length the string length is unlimited as far as this method sets
                        // it.
                        if (!newString.IsReadOnly)
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Info: '{0}' string min and max length not defined.", newString.Name));
                        //string will not be limited
                    }
                    // Registered, added to the bag, then given its value.
                    newString.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newString);
                    //add the property value to the bag
                    propBag[newString.Name] = newString.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set text property, {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set text property: " + e.Message);
            }
        }

        /// <summary>
        /// Drop-down list spec. Each StringList/StringItem gives one entry whose value attribute is
        /// what is stored and whose text is what is shown. The property is added to the bag only
        /// when at least one valid, visible entry exists; otherwise it does not appear in the grid
        /// at all.
        /// </summary>
        private void SetStringListProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecStringList newStringList = new PropertySpecStringList();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "stringlist", newStringList))
                {
                    //retrieve from xml the items of the string list
                    XmlNodeList xNodeList = xProperty.SelectNodes("StringList/StringItem");
                    // Counts only entries actually added, so skipped or hidden ones do not count
                    // towards the check below.
                    UInt32 nStringList = 0;
                    // Entries are added in document order, which is the order the drop-down shows.
                    foreach (XmlNode xNode in xNodeList)
                    {
                        // The stored value, which UpdateXmlValue later gets back from the chosen
                        // display text.
                        XmlAttribute xValue = xNode.Attributes["value"];
                        // Optional per-entry visibility.
                        XmlAttribute xVisible = xNode.Attributes["visible"];

                        // Only a missing attribute or exactly "true" shows the entry; the match is
                        // case-sensitive, so visible="True" hides it.
                        bool bVisible = (xVisible == null || xVisible.InnerText == "true");

                        // An entry without a value attribute is skipped with a warning.
                        if (xValue != null)
                        {
                            // Hidden entries and entries with an empty value or empty display text
                            // are all skipped. Hidden ones get the same warning as faulty ones.
                            if (bVisible && !String.IsNullOrEmpty(xValue.InnerText) && !String.IsNullOrEmpty(xNode.InnerText))
                            {
                                //add one element
                                newStringList.stringList.AddStringListItem(xValue.InnerText, xNode.InnerText);
                                // Counts the entries that reached the list.
                                nStringList++;
                            }
                            else
                            {
                                //log
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' string list entry not defined.",
                                        newStringList.Name));
                            }
                        }
                        else
                        {
                            //log
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' string list entry not defined.",
                                    newStringList.Name));
                        }
                    }
                    // Zero usable entries means the property is left out of the grid instead of
                    // showing an empty drop-down.
                    if (nStringList > 0)
                    {
                        // Registered, added to the bag, then given its value, only when entries
                        // exist.
                        newStringList.RegisterProperty();
                        //add the property spec to the bag
                        propBag.Properties.Add(newStringList);
                        //add the property value to the bag
                        propBag[newStringList.Name] = newStringList.GetValue();
                    }
                    else
                    {
                        //log
                        Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' no item defined for string list property.",
                                newStringList.Name));
                    }
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set stringlist property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set stringlist property: " + e.Message);
            }
        }

        /// <summary>
        /// File-name spec. Settings attributes set the open-file dialog's filter (mask), window
        /// title and file-must-exist flag; each one is optional, and missing ones are traced only
        /// for editable properties.
        /// </summary>
        private void SetFileProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecFile newFile = new PropertySpecFile();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "filename", newFile))
                {
                    //retrieve settings (filter & title)
                    XmlNode xNode = xProperty.SelectSingleNode("Settings");
                    // Without Settings none of the dialog parameters is set here.
                    if (xNode != null)
                    {
                        // The mask attribute becomes the dialog filter.
                        XmlAttribute xAtt = xNode.Attributes["mask"];
                        if (xAtt != null)
                        {
                            // Passed as it stands to the dialog parameters.
                            newFile.dialogParameters.Filter = xAtt.Value;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newFile.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' file filter is not defined.", newFile.Name));
                            // no file filter
                        }
                        // The title attribute becomes the dialog's window title.
                        xAtt = xNode.Attributes["title"];
                        if (xAtt != null)
                        {
                            // Passed as it stands to the dialog parameters.
                            newFile.dialogParameters.WindowTitle = xAtt.Value;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newFile.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' open file dialog title is not defined.", newFile.Name));
                            //no window title
                        }
                        // The fileexist text is handed to SetCheckFileExists for parsing.
                        xAtt = xNode.Attributes["fileexist"];
                        if (xAtt != null)
                        {
                            // The attribute's raw text is passed in.
                            newFile.dialogParameters.SetCheckFileExists(xAtt.Value);
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newFile.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' check file exist flag is not set.", newFile.Name));
                            //don't check if the file exists
                        }
                    }
                    else
                    {
                        // Traced only for editable properties.
                        if (!newFile.IsReadOnly)
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' open file settings not defined.", newFile.Name));
                        //file filter, window title and check file exists are not defined
                    }

                    // Registered, added to the bag, then given its value.
                    newFile.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newFile);
                    //add the property value to the bag
                    propBag[newFile.Name] = newFile.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set file property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set file property: " + e.Message);
            }
        }

        /// <summary>
        /// Folder spec whose only setting is the browser's add-new option. The option is set
        /// explicitly to "false" whenever the attribute or the whole Settings element is missing.
        /// </summary>
        private void SetFolderProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecFolder newFolder = new PropertySpecFolder();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "directory", newFolder))
                {
                    //retrieve settings
                    XmlNode xNode = xProperty.SelectSingleNode("Settings");
                    // The add-new option is read only from a Settings child.
                    if (xNode != null)
                    {
                        // The addnew attribute, when present, controls the add-new option.
                        XmlAttribute xAtt = xNode.Attributes["addnew"];
                        //Folder browser settings
                        if (xAtt != null)
                        {
                             // The attribute's raw text is passed to SetAddNew for parsing.
                             newFolder.browserParameters.SetAddNew(xAtt.Value);
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newFolder.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' addNew setting not defined.", newFolder.Name));
                            // Falls back to "false" explicitly instead of leaving the option
                            // unset.
                            newFolder.browserParameters.SetAddNew("false");
                        }                                              
                    }
                    else
                    {
                        // Traced only for editable properties.
                        if (!newFolder.IsReadOnly)
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' settings not defined.", newFolder.Name));
                        // Same "false" fallback when Settings is missing altogether.
                        newFolder.browserParameters.SetAddNew("false");
                    }
                    // Registered, added to the bag, then given its value.
                    newFolder.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newFolder);
                    //add the property value to the bag
                    propBag[newFolder.Name] = newFolder.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set folder property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set folder property: " + e.Message);
            }
        }

        /// <summary>
        /// Callback spec, edited through an external editor. It works out its own read-only kind,
        /// reads the method, editor assembly and editor type from Settings, and picks one of two
        /// display modes. In fixed-text mode the grid shows set texts and direct editing is off;
        /// otherwise the directedit attribute decides whether the value can be typed in directly.
        /// </summary>
        private void SetCallbackProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecCallback newCallback = new PropertySpecCallback();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "callback", newCallback))
                {
                    // Starts from not read-only and is changed only by the item's ro attribute.
                    Boolean ro = false;

                    // The raw ro attribute is read again here because the editor needs to know why
                    // the property is read-only.
                    XmlAttribute xAttR = xProperty.Attributes["ro"];
                    if (xAttR != null)
                    {
                        // Accepts "true" in any letter case or "1"; for example ro="TRUE" and
                        // ro="1" both count, while ro="yes" does not.
                        ro = (String.Compare(xAttR.InnerText, bool.TrueString, true) == 0 || xAttR.InnerText == "1");
                    }

                    // Property or category read-only is checked before the general flag, so with
                    // ro="1" in a read-only view the kind is CategoryOrProperty, not General.
                    if (ro || category.ReadOnly)
                    {
                        // This kind wins over General.
                        newCallback.callbackParameters.ReadOnly = CallBackReadOnlyType.CategoryOrProperty;
                    }
                    else if (bGeneralReadOnly)
                    {
                        // Only the general flag applies here.
                        newCallback.callbackParameters.ReadOnly = CallBackReadOnlyType.General;
                    }
                    else
                    {
                        // Not read-only for any reason.
                        newCallback.callbackParameters.ReadOnly = CallBackReadOnlyType.No;
                    }

                    //retrieve callback settings
                    XmlNode xNode = xProperty.SelectSingleNode("Settings");
                    // Without Settings, no method name, editor or display mode is set, and no help
                    // manager is attached.
                    if (xNode != null)
                    {
                        // The method attribute names the callback method.
                        XmlAttribute xAtt = xNode.Attributes["method"];
                        //callback method
                        if (xAtt != null)
                        {
                            // Passed as it stands to the callback parameters.
                            newCallback.callbackParameters.MethodName = xAtt.Value;
                        }
                        else
                        {
                            // The spec is still registered even without a method name.
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: {0}: Callback method name is not defined.", newCallback.Name));
                            //no callback method name
                        }
                        // The assemblyname attribute names the editor's assembly.
                        xAtt = xNode.Attributes["assemblyname"];
                        if (xAtt != null)
                        {
                            // Passed as it stands to the callback parameters.
                            newCallback.callbackParameters.AssemblyNameOfEditor = xAtt.Value;
                        }
                        else
                        {
                            // Traced only at info level.
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: {0}: Assembly name of property editor not defined.", newCallback.Name));
                            //no assembly name of editor
                        }
                        // The editortype attribute names the editor type.
                        xAtt = xNode.Attributes["editortype"];
                        if (xAtt != null)
                        {
                            // Passed as it stands to the callback parameters.
                            newCallback.callbackParameters.EditorType = xAtt.Value;
                        }
                        else
                        {
                            // Traced only at info level.
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: {0}: Editor type for property editor not defined.", newCallback.Name));
                            //no editor type
                        }
                        //fixed text
                        xAtt = xNode.Attributes["fixedtext"];
                        // Only exactly "true" turns fixed-text mode on; any other value, or no
                        // attribute, uses the normal mode.
                        if (xAtt != null && xAtt.Value == "true")
                        {
                            // In fixed-text mode the grid shows set text instead of the raw value.
                            newCallback.callbackParameters.ShowFixedTextInGrid = true;
                            //default text
                            XmlNode xNodeDefaultText = xNode.SelectSingleNode("DefaultText");
                            // The DefaultText child gives the default fixed text.
                            if (xNodeDefaultText != null)
                            {
                                // The text is copied as it stands.
                                newCallback.callbackParameters.DefaultFixedTextToShowInGrid = xNodeDefaultText.InnerText;
                            }
                            else
                            {
                                // Warns that no default fixed text was given.
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: {0}: Callback default fixed text is not defined.", newCallback.Name));
                                //no callback default fixed text
                            }
                            //custom text
                            XmlNode xNodeCustomText = xNode.SelectSingleNode("CustomText");
                            // The CustomText child gives the custom fixed text.
                            if (xNodeCustomText != null)
                            {
                                // The text is copied as it stands.
                                newCallback.callbackParameters.CustomFixedTextToShowInGrid = xNodeCustomText.InnerText;
                            }
                            else
                            {
                                // Without CustomText the custom text falls back to the default
                                // fixed text, so at least one text is available whenever
                                // DefaultText exists.
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: {0}: Callback fixed text is not defined.", newCallback.Name));
                                //no callback custom fixed text, default to default text
                                newCallback.callbackParameters.CustomFixedTextToShowInGrid = newCallback.callbackParameters.DefaultFixedTextToShowInGrid;
                            }
                            // Copies the XML value at build time. UpdateXmlValue compares grid
                            // input with this copy and writes it back when direct editing is not
                            // allowed.
                            newCallback.callbackParameters.PropertyValue = newCallback.GetValue();
                            // Copied so the editor can offer the XML default in fixed-text mode.
                            newCallback.callbackParameters.DefaultPropertyValue = newCallback.DefaultValue;
                            // Fixed-text mode always turns direct editing off, whatever directedit
                            // says.
                            newCallback.callbackParameters.SetAllowModificationWithoutDialog("false");
                        }
                        else
                        {
                            //no fixed text
                            newCallback.callbackParameters.ShowFixedTextInGrid = false;
                            // directedit is only looked at in normal mode.
                            xAtt = xNode.Attributes["directedit"];
                            if (xAtt != null)
                            {
                                // The attribute's raw text is passed in for parsing.
                                newCallback.callbackParameters.SetAllowModificationWithoutDialog(xAtt.Value);
                            }
                            else
                            {
                                // Without the flag, the callback parameters keep whatever setting
                                // they start with.
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' flag defining if the value can be edited without the dialog is not defined.",
                                        newCallback.Name));
                            }
                            // Copies the value at build time, as in fixed-text mode, but the
                            // default value is left unset here.
                            newCallback.callbackParameters.PropertyValue = newCallback.GetValue();
                        }
                        //set help manager
                        newCallback.helpManager = helpManager;
                    }
                    else
                    {
                        // Warns that no callback settings were found.
                        Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: '{0}' callback settings not defined.", newCallback.Name));
                        //no callback settings
                    }
                    // Registered, added to the bag, then given its value.
                    newCallback.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newCallback);
                    //add the property value to the bag
                    propBag[newCallback.Name] = newCallback.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set callback property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set callback property: " + e.Message);
            }
        }

        /// <summary>
        /// Spec for a pair of unsigned values. The separator is read from Settings before the
        /// common parameters are filled in, then optional Range min and max attributes become
        /// limits for the pair.
        /// </summary>
        private void SetUintPairProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecUIntPair newUintPair = new PropertySpecUIntPair();
            try
            {
                //retrieve the properties to generate the propSpec
                XmlNode xNode = xProperty.SelectSingleNode("Settings");
                // The Settings element is read before SetCommonParameter runs, so it happens even
                // for items that are then skipped.
                if (xNode != null)
                {
                    // The separator attribute defines the characters that split the pair.
                    XmlAttribute xAtt = xNode.Attributes["separator"];
                    if (xAtt != null)
                    {
                        // Every character of the attribute becomes a separator; separator="x"
                        // gives ['x'] and separator=";," gives [';', ','].
                        newUintPair.rangeAndSeparator.Separator = xAtt.Value.ToCharArray();
                    }
                    else
                    {
                        // Traced only at info level.
                        Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' separator not defined.", newUintPair.Name));
                        //no separator
                    }
                }
                else
                {
                    // Traced only at info level.
                    Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' settings not defined (separator).", newUintPair.Name));
                    //no separator
                }

                // A false result skips the item even though the separator was already read.
                if (SetCommonParameter(xProperty, category, "uintpair", newUintPair))
                {
                    //retrieve from xml the uint pair range
                    xNode = xProperty.SelectSingleNode("Range");
                    // Limits come only from the Range element.
                    if (xNode != null)
                    {
                        // The lower limit comes from the min attribute.
                        XmlAttribute xAtt = xNode.Attributes["min"];
                        if (xAtt != null)
                        {
                            // Stored as text for GetMin to parse on selection.
                            newUintPair.rangeAndSeparator.Min = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newUintPair.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' min range value not defined.", newUintPair.Name));
                        }
                        // The same attribute variable is reused for the upper limit.
                        xAtt = xNode.Attributes["max"];
                        if (xAtt != null)
                        {
                            // Stored as text for GetMax to parse on selection.
                            newUintPair.rangeAndSeparator.Max = xAtt.InnerText;
                        }
                        else
                        {
                            // Read-only properties are not traced.
                            if (!newUintPair.IsReadOnly)
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' max range value not defined.", newUintPair.Name));
                        }
                    }
                    else
                    {
                        // Traced only for editable properties.
                        if (!newUintPair.IsReadOnly)
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, string.Format("Info: '{0}' range not defined.", newUintPair.Name));
                        //no range will be limited
                    }
                    // Registered, added to the bag, then given its value.
                    newUintPair.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newUintPair);
                    //add the property value to the bag
                    propBag[newUintPair.Name] = newUintPair.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set callback property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set callback property: " + e.Message);
            }
        }

        /// <summary>
        /// Symbol spec that needs nothing beyond the common parameters.
        /// </summary>
        private void SetSymbolProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecSymbol newSymbol = new PropertySpecSymbol();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "symbol", newSymbol))
                {
                    // Registered, added to the bag, then given its value.
                    newSymbol.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newSymbol);
                    //add the property value to the bag
                    propBag[newSymbol.Name] = newSymbol.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set symbol property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set symbol property: " + e.Message);
            }
        }
        /// <summary>
        /// IP-address spec, built from the common parameters only and added to the bag in the same
        /// way as a symbol.
        /// </summary>
        private void SetIPAddressProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecIPAddress newIPAddress = new PropertySpecIPAddress();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "symbol", newIPAddress))
                {
                    // Registered, added to the bag, then given its value.
                    newIPAddress.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newIPAddress);
                    //add the property value to the bag
                    propBag[newIPAddress.Name] = newIPAddress.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set IP address property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set IP address property: " + e.Message);
            }
        }
        /// <summary>
        /// Password spec built from the common parameters only. The conversion of typed text into
        /// the stored form happens in UpdateXmlValue.
        /// </summary>
        private void SetPasswordProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecPassword newPassword = new PropertySpecPassword();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "saiapassword", newPassword))
                {
                    // Registered, added to the bag, then given the value from the spec.
                    newPassword.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newPassword);
                    //add the property value to the bag
                    propBag[newPassword.Name] = newPassword.GetValue();
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set password property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set password property: " + e.Message);
            }
        }

        /// <summary>
        /// Colour spec whose bag value is a Color rather than a string. The stored text is first
        /// parsed as hexadecimal ARGB; if that fails it is taken as a colour name, and Black is
        /// used only when that attempt throws too.
        /// </summary>
        private void SetColorProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecColor newColor = new PropertySpecColor();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "color", newColor))
                {
                    // Registered before the bag gets the converted colour.
                    newColor.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newColor);
                    //add the property value to the bag
                    Color aColor;
                    // The hex parse is tried first.
                    try
                    {
                        // "FFFF0000" parses to the int -65536, which FromArgb turns into opaque
                        // red; a value of 8 hex digits fills alpha as well.
                        aColor = Color.FromArgb(int.Parse(newColor.GetValue(), System.Globalization.NumberStyles.AllowHexSpecifier));
                    }
                    catch //old previous XML DeviceDescriptionFile may use a color's name
                    {
                        // Second attempt, for stored texts that are not hex numbers.
                        try
                        {
                            // Catches names such as "Red". UpdateXmlValue writes Color.Name back,
                            // which is the name for named colours and lowercase hex such as
                            // "ffff0000" for others, and both forms can be read in again here.
                            aColor = Color.FromName(newColor.GetValue());
                        }
                        catch (Exception cae)
                        {
                            // Traced with the error switch before falling back.
                            Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set color property value ({0}).", cae.Message));
                            // Black is the last fallback value for the bag.
                            aColor = Color.Black;
                        }
                    }
                    // The bag holds a Color, so the grid's colour editor can work on it.
                    propBag[newColor.Name] = aColor;
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set color property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set color property: " + e.Message);
            }
        }

        /// <summary>
        /// Font spec whose shown text is language-dependent. Both the spec and the bag value use
        /// languageManager, so SetLanguage must have run, and UpdateXmlValue reverses the
        /// conversion before writing to the XML.
        /// </summary>
        private void SetFontProperty(XmlNode xProperty, XMLPropertyCategory category)
        {
            // A new spec is made for every refresh.
            PropertySpecFont newFont = new PropertySpecFont();
            try
            {
                // A false result skips the item.
                if (SetCommonParameter(xProperty, category, "font", newFont))
                {
                    // The spec gets its manager before it is registered.
                    newFont.languageManager = this.languageManager;
                    // Registered after the manager is assigned.
                    newFont.RegisterProperty();
                    //add the property spec to the bag
                    propBag.Properties.Add(newFont); 
                    //add the property value to the bag
                    propBag[newFont.Name] = FontPropConverter.FontStringToLanguageDependentString(newFont.GetValue(), this.languageManager);
                }
            }
            catch (Exception e)
            {
                // Traced with the error switch before rethrowing.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: Set color property: {0}", e.Message));
                // Rethrown with a prefixed message.
                throw new Exception("Set font property: " + e.Message);
            }

        }
        
        /// <summary>
        /// Reads a Category element's display name, read-only flag and visibility. Missing
        /// attributes mean editable and visible, and a missing Desc leaves the name empty.
        /// </summary>
        private XMLPropertyCategory GetCategory(XmlElement xCategory)
        {
            // A fresh category object is made for each Category element in every refresh.
            XMLPropertyCategory category= new XMLPropertyCategory();
            //initialize fields
            category.CategoryName = String.Empty;

            //retrieve the desc
            XmlNode xNode = xCategory.SelectSingleNode("Desc");
            // Desc gives the category name shown in the grid.
            if (xNode != null)
            {
                // The display text is copied as it stands.
                category.CategoryName = xNode.InnerText;
            }
            else
            {
                // The category keeps an empty name.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: Category Desc not defined");
                // no category desc
            }
            // retrieve if the category is readonly (not inherited or inherited)
            XmlAttribute xAtt = xCategory.Attributes["ro"];
            // The ro text is parsed by SetReadOnly.
            if (xAtt != null)
            {
                // The attribute's raw text is passed in.
                category.SetReadOnly(xAtt.InnerText);
            }
            else
            {
                // No attribute means the category is editable.
                category.ReadOnly = false;
            }
            // retrieve if the category is visible
            xAtt = xCategory.Attributes["visible"];
            // The visible text is parsed by SetVisible.
            if (xAtt != null)
            {
                // The attribute's raw text is passed in.
                category.SetVisible(xAtt.InnerText);
            }
            else
            {
                // No attribute means the category is visible.
                category.Visible = true;
            }

            // The caller uses this object for every Item element inside the category.
            return category;
        }
       
        /// <summary>
        /// Works out the firmware version that decides which items can be edited, then rebuilds the
        /// bag. If the shown object has a firmwareversion property, that value is used, and the
        /// value of the next StringItem in its list is stored as maxfirmwareversion, both here and
        /// on the device's "this" slot. Otherwise the device's own setting is used, and failing
        /// that a lowest version, so that every item with a minfwver becomes read-only.
        /// </summary>
        public void RefreshPropertiesTable()
        {
            // DevTool is static and shared, so it is pointed at this device before any slot call.
            DevTool.xDeviceRoot = xDevice; //needed for pseudo-getValue
            // PropTool is static and shared as well, so it is pointed at this root before any
            // lookup.
            PropTool.xPropertiesRoot = xRoot; //the firmware version is read from the shown object's properties

            //Set the firmware version to the version of the current target
            Version firmwareVersion = new Version();

            // Without a device the firmware version stays default-constructed and no firmware
            // properties are written.
            if (xDevice != null)
            {
                // The shown object itself carries the firmware version.
                if (PropTool.IsPropertyDefined("firmwareversion"))
                {
                    // The selected list value is the current firmware version.
                    string fwVer = PropTool.GetPropertyValueString("firmwareversion");
                    // The text must parse as a Version, or the exception leaves this method.
                    firmwareVersion = new Version(fwVer);
                    // Stays empty when the current version is the last entry in the list.
                    string maxFwVer = "";

                    //Get max firmware version
                    XmlNode xSetNode = PropTool.GetPropertyNode("firmwareversion");
                    // Finds the list entry whose value matches the current version.
                    XmlNode xNextElement = xSetNode.SelectSingleNode(string.Format(".//StringItem[@value='{0}']", fwVer));
                    // The stored version is no longer in the list, so the firmware category is
                    // reset to its defaults and the new value is looked up again.
                    if (xNextElement == null)
                    {
                        //Oops, the firmware version is not defined anymore because combolist has been change. 
                        //Use the first entry
                        PropTool.SetDefaultPropertyValueToCategory("firmware", false);
                        // Reads the version again after the reset.
                        fwVer = PropTool.GetPropertyValueString("firmwareversion");
                        // Looks up the list entry again for the new value.
                        xNextElement = xSetNode.SelectSingleNode(string.Format(".//StringItem[@value='{0}']", fwVer));
                    }

                    // The entry after the current one gives the upper limit. With entries 1.0, 1.1
                    // and 2.0 and a current value of 1.1 the maximum is "2.0"; with 2.0 it stays
                    // empty.
                    xNextElement = xNextElement.SelectSingleNode("following-sibling::StringItem");
                    // No following entry means there is no upper version.
                    if (xNextElement != null)
                    {
                        // The next entry's value attribute becomes the maximum version.
                        maxFwVer = xNextElement.Attributes["value"].Value;
                    }

                    // Written into the shown object's XML directly, without a history entry.
                    PropTool.SetPropertyValueString("maxfirmwareversion", maxFwVer);

                    //Polymorph value of current device
                    //Refresh current device properties
                    XmlNode xThisSlot = DevTool.GetSlotObject("this", "this");
                    // Copies the current version to the slot.
                    DevTool.SetPropertyValueStringOfSlot(xThisSlot, "firmwareversion", fwVer);
                    // Copies the maximum version to the slot.
                    DevTool.SetPropertyValueStringOfSlot(xThisSlot, "maxfirmwareversion", maxFwVer);
                }
                else
                {
                    // The shown object has no version of its own, so the device's firmware
                    // property is used.
                    if (DevTool.IsPropertyDefined("this", "this", "firmware", "firmwareversion"))
                    {
                        // The device's string must also parse as a Version.
                        firmwareVersion = new Version(DevTool.GetStringProperty("this", "this", "firmware", "firmwareversion"));
                    }
                    else
                    {
                        //If no firmware property is defined, use the minimum version => all properties are readonly
                        firmwareVersion = new Version(0, 0, 0, 1);
                    }
                }

            }
            // Hands the version to the private overload that rebuilds the bag.
            RefreshPropertiesTable(firmwareVersion);
        }

        /// <summary>
        /// Rebuilds the bag from xRoot. Each Item inherits minfwver and maxfwver from its Category
        /// unless it has its own, with the minimum inclusive and the maximum exclusive. Items
        /// outside the firmware range are replaced by a deep-cloned, read-only text item showing a
        /// message, so xRoot itself is never changed. The type attribute then selects the builder.
        /// </summary>
        private void RefreshPropertiesTable(Version firmwareVersion)
        {
            // Runs before anything else, so a failed rebuild still leaves an emptied property
            // list.
            SetUpOrCleanPropertyBag();
            // Declared outside the loop and set for each item.
            String sProptype = String.Empty;
            try
            {
                //browse the Properties Schema
                XMLPropertyCategory category;
                // Limits taken from the category, reset for each category.
                Version propMinimumVersion = new Version();
                // No maxfwver attribute means no upper limit.
                Version propMaximumVersion = Version.MaxVersion;

                // Per-item limits, which start from the category's values.
                Version itemMinimumVersion = new Version();
                // Cloned so that later changes to item limits do not affect the category limit.
                Version itemMaximumVersion = propMaximumVersion.Clone() as Version;

                // Format strings with a {0} slot filled with the version involved; this call needs
                // languageManager to be set.
                String msgPropNotAvail = languageManager.GetMessage("@FWVersionToLow");
                // Message used when the firmware is at or above the item's maximum.
                String msgPropNotAvailHigh = languageManager.GetMessage("@FWVersionToHigh");

                // Either the original Item or its modified clone.
                XmlNode xNode;
                // GetElementsByTagName returns every Category element below the root in document
                // order, nested ones included.
                XmlNodeList nodeList = xRoot.GetElementsByTagName("Category");
                // With no categories the bag stays empty, but RefreshGrid is still called.
                if (nodeList.Count > 0)
                {
                    // Visits the categories in document order.
                    foreach (XmlNode xCategory in nodeList)
                    {
                        //Support for minimum firmware version
                        category = GetCategory((XmlElement)xCategory);
                        
                        // The category's lower firmware limit, used for items without their own.
                        XmlAttribute xAtt = ((XmlElement)xCategory).Attributes["minfwver"];
                        // Present only when the category restricts firmware versions.
                        if (xAtt != null)
                        {
                            //check if the version if lower than the firmware
                            propMinimumVersion = new Version(xAtt.FirstChild.Value);
                        }
                        else
                        {
                            // Reset for each category, so a limit is never carried over from the
                            // previous one.
                            propMinimumVersion = new Version();
                        }
                        // The category's exclusive upper firmware limit.
                        xAtt = ((XmlElement)xCategory).Attributes["maxfwver"];
                        // Present only when the category sets an upper limit.
                        if (xAtt != null)
                        {
                            //check if the version if hight than the firmware
                            propMaximumVersion = new Version(xAtt.FirstChild.Value);
                        }
                        else
                        {
                            // Reset for each category to no upper limit.
                            propMaximumVersion = Version.MaxVersion;
                        }
                        
                        // Also returns all descendants, so an Item inside a nested Category is
                        // handled again under each enclosing category.
                        XmlNodeList nodeItemList= ((XmlElement)xCategory).GetElementsByTagName("Item");
                        // Each Item is handled with its category's read-only and visibility
                        // settings.
                        foreach (XmlNode xItem in nodeItemList)
                        {
                            //manage minimum firmware version

                            xNode = xItem;

                            // The item's own minfwver takes priority over the category's.
                            xAtt = xNode.Attributes["minfwver"];
                            // Only present when the item sets its own lower limit.
                            if (xAtt != null)
                            {
                                // The attribute's text child holds the version string.
                                itemMinimumVersion = new Version(xAtt.FirstChild.Value);
                            }
                            else
                            {
                                // Cloned so the item does not share the category's Version object.
                                itemMinimumVersion = propMinimumVersion.Clone() as Version;
                            }

                            // The item's own maxfwver takes priority over the category's.
                            xAtt = xNode.Attributes["maxfwver"];
                            
                            // Only present when the item sets its own upper limit.
                            if (xAtt != null)
                            {
                                // The attribute's text child holds the version string.
                                itemMaximumVersion = new Version(xAtt.FirstChild.Value);
                                // A maxfwver equal to a default-constructed Version means no upper
                                // limit.
                                if (itemMaximumVersion == new Version())
                                    itemMaximumVersion = Version.MaxVersion;
                            }
                            else
                            {
                                // Cloned so the item does not share the category's Version object.
                                itemMaximumVersion = propMaximumVersion.Clone() as Version;
                            }
                            
                            // The maximum is exclusive: with firmware 2.0, an item with
                            // maxfwver="2.0" is replaced, and so is one with minfwver="2.1".
                            if ((firmwareVersion < itemMinimumVersion) || (itemMaximumVersion <= firmwareVersion))
                            {                                
                                // Deep clone from the same document, so the changes below stay out
                                // of xRoot and CreateAttribute still works.
                                xNode = xNode.CloneNode(true);

                                // Forced to the text type so that SetTextProperty builds it.
                                xAtt = xNode.Attributes["type"];
                                // Created when the clone has no type attribute.
                                if (xAtt == null)
                                {
                                    // Created through the clone's owner document.
                                    xAtt = xNode.OwnerDocument.CreateAttribute("type");
                                    // Added to the clone so the lookup further down finds it.
                                    xNode.Attributes.Append(xAtt);
                                }

                                // The clone is always shown as text, whatever its original type.
                                xAtt.Value = "text";
                                // The clone is also forced read-only.
                                xAtt = xNode.Attributes["ro"];
                                // Created when the clone has no ro attribute.
                                if (xAtt == null)
                                {
                                    // Created through the clone's owner document.
                                    xAtt = xNode.OwnerDocument.CreateAttribute("ro");
                                    // Added to the clone's attributes.
                                    xNode.Attributes.Append(xAtt);
                                }
                                // True is stored as text; general and category read-only would
                                // lock it anyway.
                                xAtt.Value = bool.TrueString;
                                // Any length limit would apply to the message text, so it is
                                // removed.
                                XmlNode xChild = xNode.SelectSingleNode("Length");
                                if (xChild != null)
                                {
                                    //delete length (we force to text type)
                                    xNode.RemoveChild(xChild);
                                }

                                // A Default element must exist to hold the message.
                                xChild = xNode.SelectSingleNode("Default");
                                // Created when missing.
                                if (xChild == null)
                                {
                                    // Created through the clone's owner document.
                                    xChild = xNode.OwnerDocument.CreateElement("Default");
                                    // Appended to the clone.
                                    xNode.AppendChild(xChild);
                                }
                                // An XmlElement's Value cannot be set, so the message goes into a
                                // text child.
                                XmlNode xDefChild = xChild.FirstChild;
                                // An empty Default gets a text child.
                                if(xDefChild == null)
                                {
                                    // An empty text child that the message will fill.
                                    xDefChild = xChild.OwnerDocument.CreateTextNode("");
                                    // Added under Default.
                                    xChild.AppendChild(xDefChild);
                                }

                                // Value must exist too, since SetCommonParameter rejects items
                                // without it.
                                xChild = xNode.SelectSingleNode("Value");

                                // Created when missing.
                                if (xChild == null)
                                {
                                    // Created through the clone's owner document.
                                    xChild = xNode.OwnerDocument.CreateElement("Value");
                                    // Appended to the clone.
                                    xNode.AppendChild(xChild);
                                }
                                // The message goes into Value's text child as well.
                                XmlNode xValChild = xChild.FirstChild;
                                // An empty Value gets a text child.
                                if(xValChild == null)
                                {
                                    // An empty text child that the message will fill.
                                    xValChild = xChild.OwnerDocument.CreateTextNode("");
                                    // Added under Value.
                                    xChild.AppendChild(xValChild);
                                }
                                // Too new is checked first; when both limits fail, the high
                                // message wins.
                                if (itemMaximumVersion <= firmwareVersion)
                                {
                                    // Filled with the exclusive maximum version.
                                    xDefChild.Value = String.Format(msgPropNotAvailHigh, itemMaximumVersion);
                                }
                                else
                                {
                                    // Filled with the minimum version the item needs.
                                    xDefChild.Value = String.Format(msgPropNotAvail, itemMinimumVersion);
                                }

                                // Value gets the same message, so the grid shows it as the current
                                // value.
                                xValChild.Value = xDefChild.Value;
                            }

                            // A valid item or the adjusted clone is now handled by its type.
                            xAtt = xNode.Attributes["type"];
                            //manage types
                            if(xAtt!=null)
                            {
                                // The type text is matched case-sensitively below.
                                sProptype = xNode.Attributes["type"].InnerText;
                            }
                            else
                            {
                                // Warns that the item has no type.
                                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: {0}: No property type defined => the default is 'string'.", xNode.InnerText));
                                //no type defined => the default type is string
                                sProptype = "text";
                            }
                            // Unknown types are only traced and the item is skipped; "Int" would
                            // be skipped, since only "int" matches.
                            switch (sProptype)
                            {
                                // Signed integer with Range limits.
                                case "int":
                                    SetIntProperty(xNode, category);
                                    break;
                                // Unsigned integer with Range limits.
                                case "uint":
                                    SetUintProperty(xNode, category);
                                    break;
                                // Single-precision float with Range limits.
                                case "float":
                                    SetFloatProperty(xNode, category);
                                    break;
                                // Text, also used for out-of-range firmware items and items with
                                // no type.
                                case "text":
                                    SetTextProperty(xNode, category);
                                    break;
                                // Drop-down list of StringItem entries.
                                case "stringlist":
                                    SetStringListProperty(xNode, category);
                                    break;
                                // File name with an open-file dialog.
                                case "filename":
                                    SetFileProperty(xNode, category);
                                    break;
                                // Folder with a folder browser.
                                case "directory":
                                    SetFolderProperty(xNode, category);
                                    break;
                                // Value edited through an external editor.
                                case "callback":
                                    SetCallbackProperty(xNode, category);
                                    break;
                                // Pair of unsigned values joined by a separator.
                                case "uintpair":
                                    SetUintPairProperty(xNode, category);
                                    break;
                                // Symbol with common parameters only.
                                case "symbol":
                                    SetSymbolProperty(xNode, category);
                                    break;
                                // IP address with common parameters only.
                                case "ipaddress":
                                    SetIPAddressProperty(xNode, category);
                                    break;
                                // Password, converted when written back.
                                case "saiapassword":
                                    SetPasswordProperty(xNode, category);
                                    break;
                                // Colour, stored in the bag as a Color.
                                case "color":
                                    SetColorProperty(xNode, category);
                                    break;
                                // Font text that depends on the language.
                                case "font":
                                    SetFontProperty(xNode, category);
                                    break;
                                default:
                                    // Traced with the error switch; the refresh goes on with the
                                    // next item.
                                    Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error : '{0}' is not a valid property type.", sProptype));
                                    break;
                            }
                        }
                    }
                }

                // Reached only when every item was handled without an exception.
                if (RefreshGrid != null)
                {
                    // The host gets the same bag object on every refresh.
                    RefreshGrid(propBag);
                }

            }
            catch (Exception e)
            {
                // Builder exceptions arrive already prefixed, for example "Set integer property:
                // ..."; they are rethrown with only that message, and RefreshGrid is not called.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Runs the notification for one named property and returns its result. Unlike the internal
        /// paths it stores no history, does not rebuild and does not tell the host.
        /// </summary>
        public Boolean RunValidationScript(String sModifiedPropertyName)
        {
            return validationScript.RunNotification(xRoot, sModifiedPropertyName, xDevice, sCurrentSlotCat,
                                                  sCurrentSlot, sCurrentSlotFullPath);
        }

        /// <summary>
        /// Creates the bag and hooks up its handlers only the first time; later calls only clear
        /// the property list, so each handler is attached once.
        /// </summary>
        private void SetUpOrCleanPropertyBag()
        { 
            // create the properties objects bag if it doesn't exist
            if (this.propBag != null)
            {
                // clear properties if already exist       
                if (propBag.Properties.Count > 0)
                {
                    // Only the spec list is cleared; the bag object and its handlers stay the
                    // same.
                    propBag.Properties.Clear();
                }
            }
            else // else set-up the objects bag to display and register the xml properties with get/set events
            {
                // Created on the first refresh, which is why ObjectForGrid is null before then.
                propBag = new PropertyTable();
                // Grid edits go to propBag_SetValue.
                propBag.SetValue += new PropertySpecEventHandler(this.propBag_SetValue);
                // Reads by the grid go to propBag_GetValue.
                propBag.GetValue += new PropertySpecEventHandler(this.propBag_GetValue);
                
            }
        }

        /// <summary>
        /// Writes a grid value into the property's Value node, found by the spec's ID. The
        /// conversion depends on the spec type. Success stores the snapshot taken before the write,
        /// runs the notification with the property name and rebuilds; a missing node or a failed
        /// conversion throws instead.
        /// </summary>
        private void UpdateXmlValue(PropertySpec property, object Value)
        {
            // Snapshot taken before the write, stored only if the write succeeds.
            XmlElement xPrevious = (XmlElement)xRoot.Clone();
            // Stays false when there is no Value node or a conversion throws.
            bool bSetPropertyValueOk = false;
            // PropTool is pointed at this root before the lookup.
            PropTool.xPropertiesRoot = xRoot;

            // Looked up by ID, the name attribute, not by the display name.
            XmlNode nodeValue = PropTool.GetPropertyValueNode(property.GetID());

            // A missing node counts as failure and leads to the exception below.
            if (nodeValue != null)
            {
                // Every conversion is inside this try, so any exception becomes the generic
                // failure.
                try
                {
                    // Lists show their display text, so it is mapped back to the item's value
                    // attribute before writing.
                    if (property is PropertySpecStringList)
                    {
                        // The text of the chosen entry becomes the value attribute that is stored.
                        nodeValue.InnerXml = ((PropertySpecStringList)property).stringList.GetValueFromItem((string)Value);
                    }
                    else if (property is PropertySpecPassword)
                    {
                        // Text equal to XPG_Global.sPASSWORD_DEFINED leaves the node as it is, but
                        // still counts as success, so a history entry and a rebuild follow.
                        if (Value.ToString() != XPG_Global.sPASSWORD_DEFINED)
                        {
                            // The number returned by the password conversion is written as 8
                            // uppercase hex digits; 255 would be stored as 000000FF.
                            nodeValue.InnerXml = LanverexLib.PasswordToUInt32(Value.ToString()).ToString("X8");
                        }
                    }
                    else if (property is PropertySpecCallback)
                    {

                        // The spec's copied value decides what is written.
                        PropertySpecCallback propCback = property as PropertySpecCallback;
                        // The grid value is expected as a string.
                        string s = Value as string;

                        // Typed text is only accepted when direct editing is allowed and, once
                        // trailing spaces are trimmed, it differs from the copied value; with a
                        // copy of "abc", typing "abd  " writes "abd".
                        if (propCback.callbackParameters.AllowModificationWithoutDialog
                            && s.TrimEnd() != propCback.callbackParameters.PropertyValue)
                        {
                            //no check for fixed text
                            nodeValue.InnerText = s.TrimEnd();
                        }
                        else
                        {
                            //no modification
                            nodeValue.InnerText = propCback.callbackParameters.PropertyValue;
                        }
                    }
                    else if (property is PropertySpecColor)
                    {
                        // Writes Color.Name, for example "Red" for a named colour or "ffff0000"
                        // for one built from ARGB; SetColorProperty can read either form.
                        nodeValue.InnerXml = ((Color)Value).Name;
                    }
                    else if (property is PropertySpecFont)
                    {
                        // Turns the language-dependent display text back into the stored font
                        // text, which again needs languageManager.
                        nodeValue.InnerXml = FontPropConverter.FontStringFromLanguageDependentString(((String)Value), this.languageManager);
                    }
                    else
                    {
                        // All other types store the value's ToString text.
                        nodeValue.InnerText = Value.ToString();
                    }

                    // Reached only when the conversion and write did not throw.
                    bSetPropertyValueOk = true;

                }
                catch
                {
                    // Turns any conversion error into the exception thrown below.
                    bSetPropertyValueOk = false;
                }
            }

            // History comes before the notification, so Undo also reverts changes the script
            // makes.
            if (bSetPropertyValueOk)
            {
				//set old value in history
				history.Store(xPrevious);
                //refresh the properties' table
                validationScript.RunNotification(xRoot, property.GetID(), xDevice, sCurrentSlotCat,
                    sCurrentSlot, sCurrentSlotFullPath );
                // Rebuilds so the grid shows the stored value and anything the script changed.
                RefreshPropertiesTable();
            }
            else
            {
                // The message does not say why it failed; propBag_SetValue lets it through and
                // skips the host update.
                throw new Exception("Unable to update the property value");
            }
        }
        /// <summary>
        /// Forwards to UpdateXmlValue unchanged.
        /// </summary>
        private void UpdatePropertyValue(PropertySpec property, object Value)
        {
            // All conversion and history work happens in UpdateXmlValue.
            UpdateXmlValue(property, Value);
        }

        /// <summary>
        /// A new script manager is made for each load. Errors from Name or SetScript are only
        /// traced, and the manager is kept even when SetScript failed.
        /// </summary>
        private void SetupValidation(XmlElement xXmlRootElement, String sScriptIdentification)
        {
            // Replaced on every load, so no script state carries over from a previous object.
            validationScript = new PropertyScriptManager();
            //Set the script name to the filename = the object responsible for the current script
            try
            {
                // The object name from SetXMLRootElement identifies the script.
                validationScript.Name = sScriptIdentification;
                // The script is read from the same root the grid shows.
                validationScript.SetScript(xXmlRootElement);
            }
            catch (Exception e)
            {
                // Traced only; loading goes on with the new manager.
                Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceError, string.Format("Error: setup validation script, {0}", e.Message));
            }
        }
        #endregion

        #region Event Handlers
        //---propertyGrid Events-----------------------------------------------
        private void propBag_SetValue(object sender, PropertySpecEventArgs e)
        {
            // Writes and rebuilds first; an exception there stops the host from being told about a
            // change.
            UpdatePropertyValue(e.Property, e.Value);
            // Only reached after a successful write.
            if (PropertyValueUpdate != null)
                PropertyValueUpdate(xRoot);
        }

        /// <summary>
        /// Runs when the grid reads a value. It only acts when the grid's selected item label
        /// equals this property's display name, and it then copies the property's limits or editor
        /// settings into static fields. Those static converters are shared by every property, so
        /// this keeps them in step with whatever the user has selected.
        /// </summary>
        private void propBag_GetValue(object sender, PropertySpecEventArgs e)
        {       
            // The selection is read from the grid given to the constructor.
            GridItem item = propertyGrid.SelectedGridItem;
            
            // Reads for properties that are not selected leave the shared static fields alone.
            if (item == null ||  item.Label != e.Property.Name)
            {
                // Nothing to set for an unselected property.
                return;
            }

            // The type tests form a chain in which the first match wins, so their order matters.
            if (e.Property is PropertySpecUInt)
            {
                //set up the min and max value faor the integer limited validation
                UInt32LimitedConverter.iMinValue = ((PropertySpecUInt)e.Property).range.GetMin();
                // Parsed from the range texts stored when the spec was built.
                UInt32LimitedConverter.iMaxValue = ((PropertySpecUInt)e.Property).range.GetMax();
            }
            else if (e.Property is PropertySpecInt)
            {
                //set up the min and max value faor the integer limited validation
                Int32LimitedConverter.iMinValue = ((PropertySpecInt)e.Property).range.GetMin();
                // Parsed from the range texts stored when the spec was built.
                Int32LimitedConverter.iMaxValue = ((PropertySpecInt)e.Property).range.GetMax();
            }
            else if (e.Property is PropertySpecSingle)
            {
                //set up the min and max value faor the floating limited validation
                SingleLimitedConverter.fMinValue = ((PropertySpecSingle)e.Property).range.GetMin();
                // Parsed from the range texts stored when the spec was built.
                SingleLimitedConverter.fMaxValue = ((PropertySpecSingle)e.Property).range.GetMax();
            }
            else if (e.Property is PropertySpecString)
            {
                //set up the min and max length for the string limited validation
                StringLimitedConverter.iMinLength = ((PropertySpecString)e.Property).stringLength.GetMinLength();
                // Parsed from the length texts stored when the spec was built.
                StringLimitedConverter.iMaxLength = ((PropertySpecString)e.Property).stringLength.GetMaxLength();
            }
            else if (e.Property is PropertySpecStringList)
            {
                //set up the string list of the string list
                StringListConverter.sStringList = ((PropertySpecStringList)e.Property).stringList.TextList;
            }
            else if (e.Property is PropertySpecCallback)
            {
                // The cast cannot fail, since the type test has just passed.
                PropertySpecCallback callbackProp = e.Property as PropertySpecCallback;
                //set up parameters the callback converter and editor: 
                //parameters used to test / build the editor dialog box
                CallbackConverter.bAllowModificationWithoutDialog = callbackProp.callbackParameters.AllowModificationWithoutDialog;
                // Any reason other than No makes the converter treat the value as read-only.
                CallbackConverter.bReadOnly = (callbackProp.callbackParameters.ReadOnly == CallBackReadOnlyType.General
                    || callbackProp.callbackParameters.ReadOnly == CallBackReadOnlyType.CategoryOrProperty);
                // The check method name is passed on for the converter.
                CallbackConverter.sMethodCheckName = callbackProp.callbackParameters.CheckMethodName;
                // The display name is passed on for the converter.
                CallbackConverter.sPropertyName = callbackProp.Name;
                // The editor's assembly name is passed on.
                CallbackConverter.sAssemblyNameOfEditor = callbackProp.callbackParameters.AssemblyNameOfEditor;
                // The editor type is passed on.
                CallbackConverter.sEditorType = callbackProp.callbackParameters.EditorType;
                //editor's parent handle
                CallbackEditor.parentForm = gridHandle;
                //editor's help manager
                CallbackEditor.helpManager = helpManager;
                //editor's value
                if (callbackProp.callbackParameters.ShowFixedTextInGrid)
                {
                    // In fixed-text mode the editor gets both values copied when the spec was
                    // built.
                    CallbackEditor.DefaultPropertyValue = callbackProp.callbackParameters.DefaultPropertyValue;
                    // The value copied when the spec was built.
                    CallbackEditor.PropertyValue = callbackProp.callbackParameters.PropertyValue;
                }
                else
                {
                    // Otherwise only the default from the XML Default element is given, and the
                    // editor's PropertyValue keeps whatever it had before.
                    CallbackEditor.DefaultPropertyValue = callbackProp.DefaultValue;
                }

                // The editor gets the live root, not a copy.
                CallbackEditor.xPropertyNode = xRoot;
                // The device file path from the last load.
                CallbackEditor.sDeviceFilePath = sDeviceFilePath;
                // The editor gets the full read-only kind, not just a yes/no flag.
                CallbackEditor.ReadOnly = callbackProp.callbackParameters.ReadOnly;
            }
            else if (e.Property is PropertySpecFile)
            {
                //the open file editor parent 
                FileNameEditor.parent = gridHandle;
            }
            else if (e.Property is PropertySpecFolder)
            {
                //the open folder editor parent
                FolderEditor.parent = gridHandle;
            }
            else if (e.Property is PropertySpecUIntPair)
            {
                //set up the min and max value faor the uint pair limited validation
                UIntPairLimitedConverter.iMinValue = ((PropertySpecUIntPair)e.Property).rangeAndSeparator.GetMin();
                // Parsed from the range texts stored when the spec was built.
                UIntPairLimitedConverter.iMaxValue = ((PropertySpecUIntPair)e.Property).rangeAndSeparator.GetMax();
                //the separator
                UIntPairLimitedConverter.cSeparator = ((PropertySpecUIntPair)e.Property).rangeAndSeparator.Separator;
            }
            else if (e.Property is PropertySpecFont)
            {
                // The font editor shares this instance's language manager.
                FontPropEditor.languageManager = this.languageManager;
            }
        }
        #endregion

        #region mulilanguages
        /// <summary>
        /// Creates the language manager once, with this object as its ILanguage owner; later calls
        /// change nothing. It must run before the first refresh, which reads the firmware messages
        /// from it.
        /// </summary>
        public void SetLanguage()
        {
            if (null == this.languageManager)
                this.languageManager = new LanguageManager(this);
        }
        #endregion
    }

}
