/*
 * Exposes device configuration documents through a flat automation API: callers create, open or
 * convert a DevDocument, change the objects in its slots and their communication properties, then
 * save, validate or transfer its settings through the matching .5hw ini file. Most methods first
 * point the static DevTool.xDeviceRoot at the document's device element, and validating setters
 * also point the static PropTool.xPropertiesRoot at the slot object's template property list, so
 * each DevTool or PropTool call depends on the root set just before it. One lazily created object
 * manager serves every document this instance handles. Rejected input returns false or null with a
 * trace.
 */
namespace ElveRo.PG5.DevConfAuto
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Net;
  using System.Windows.Forms;
  using System.Xml;
  using ElveRo.PG5.DeviceConfigurator;
  using ElveRo.PG5.HelpManagement;
  using ElveRo.PG5.Messages;
  using ElveRo.PG5.PropertyHandling;
  using ElveRo.PG5.PropertyScript;
  using ElveRo.PG5.SourceCodeCreater;
  using ElveRo.PG5.UpDownloadManagement;
  using ElveRo.PG5.XmlTemplateManager;
  using ElveRo.PG5.XMLTools;
  using System.Diagnostics;

  ///
  /// DevConfAuto class.
  /// 
  public class DevConfAuto : IDevConfAuto
  {
    #region Constants and Data Declarations


    /// Trace switch
    public static TraceSwitch DevConfAutoSwitch = new TraceSwitch("DevConfAutoSwitch", "Device configuration automation trace switch");

    /// Object manager
    private LanverexObjectManager objectManager = null;


    #endregion


    #region Methodes Publiques



    /// <summary>
    /// Builds the name list from every object the object manager returns for the "controllerxx7"
    /// argument, keeping its order; an empty result gives an empty array, not null.
    /// </summary>
    public string[] GetDeviceList()
    {
      // The index must be loaded before the query below, and on a fresh instance this is where the
      // shared object manager is first created.
      InitializeObjectManager();

      List<string> listDevName = new List<string>();
      ArrayList deviceData = this.objectManager.GetMultipleObjectsData(string.Empty, "controllerxx7");
      // The foreach casts each ArrayList element to LanverexObjectData, so an element of any other
      // type would throw InvalidCastException.
      foreach (LanverexObjectData objData in deviceData)
      {
        listDevName.Add(objData.Name);
      }

      return listDevName.ToArray();
    }


    /// <summary>
    /// Returns a document initialized from the template of the given device type, or null. A null
    /// or empty name is rejected before the object manager is loaded, and a document is returned
    /// only when New reports success; otherwise a trace line is written and null returned.
    /// </summary>
    public DevDocument CreateDevice(string sDeviceTypeName)
    {
      if (string.IsNullOrEmpty(sDeviceTypeName))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info : device type name not set !");
        return null;
      }

      InitializeObjectManager();

      // Create the device document and initialize it by the specified device type name
      DevDocument deviceDocument = new DevDocument(this.objectManager);
      if (deviceDocument.New(sDeviceTypeName))
      {
        return deviceDocument;
      }
      else
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info : unable to create the device document !");
        return null;
      }
    }



    /// <summary>
    /// Opens an existing device file into a new document bound to the shared object manager. Three
    /// cases return null, each with a trace line: an empty path, a file not present on disk, and
    /// Open reporting failure. The file check runs before the object manager is loaded, so a
    /// missing file costs no index load.
    /// </summary>
    public DevDocument Open(string sDeviceFilePath)
    {
      if (string.IsNullOrEmpty(sDeviceFilePath))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info : device file path not set !");
        return null;
      }

      FileInfo fileInfo = new FileInfo(sDeviceFilePath);
      if (!fileInfo.Exists)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : device file '{0}' don't exist.", sDeviceFilePath));
        return null;
      }

      InitializeObjectManager();

      // Create the device document and open the specified file
      DevDocument deviceDocument = new DevDocument(this.objectManager);
      string sBypassedMessages;
      // Open fills sBypassedMessages as an out argument; this method keeps only the boolean
      // result.
      if (deviceDocument.Open(sDeviceFilePath, out sBypassedMessages))
      {
        return deviceDocument;
      }
      else
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to open the device document '{0}' !", sDeviceFilePath));
        return null;
      }
    }


    /// <summary>
    /// Converts a .5hw ini file into a new document: the converter reads the controller type from
    /// the file, a document of that type is created with New, and the converter then writes the
    /// file's configuration into the document's device element. bPCDTypeNotSupported becomes true
    /// only when the converter returns null or an empty type; the other failures also return null
    /// but leave it false, so callers can tell these cases apart.
    /// </summary>
    public DevDocument OpenFromDeviceIni(string sDeviceIniFilePath, out bool bPCDTypeNotSupported)
    {
      // Out parameters must be assigned on every path; starting at false means only the empty-type
      // branch below reports an unsupported type.
      bPCDTypeNotSupported = false;

      InitializeObjectManager();

      // Retrieve the object name from the device ini file (5hw)
      ConfigurationConversion.SPM5hwToLanverexXml xmlconv = new ConfigurationConversion.SPM5hwToLanverexXml(this.objectManager);
      // Both trailing null arguments go to the converter unchanged; once the result passes the
      // checks below it is used as the device type name for New.
      string sPCDType = xmlconv.GetPCDType(sDeviceIniFilePath, null, null);
      if (string.IsNullOrEmpty(sPCDType))
      {
        bPCDTypeNotSupported = true;
        return null;
      }

      // A non-empty result can still be refused: the two literal marker strings and whatever the
      // controller type list returns for number -1 are all rejected here. For example, a result of
      // "unknow pcd type" returns null with bPCDTypeNotSupported still false.
      if ((sPCDType == "unknow pcd type") || (sPCDType == "5HW file not found!") || (sPCDType == this.objectManager.controllerTypeList.GetXmlPCDTypeFromNumber(-1, false)))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to retrieve the PCD type ('{0}').", sPCDType));
        return null;
      }

      // Create the device document
      DevDocument deviceDocument = new DevDocument(this.objectManager);
      // New can still fail for a type name that passed the checks above; that case traces at
      // warning level rather than info and returns null.
      if (!deviceDocument.New(sPCDType))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceWarning, string.Format("Warning : unable to create Xml document for the PCD type '{0}'.", sPCDType));
        return null;
      }

      // Initialize object and properties by the device ini file (5hw)
      xmlconv.SetDeviceConfiguration(deviceDocument.GetDeviceElement(), string.Empty);

      // The return value of SetDeviceConfiguration is not inspected; the document is returned
      // whenever New succeeded.
      return deviceDocument;
    }


    /// <summary>
    /// Saves to an explicit path, passing the ini and source-file generation flags on to SaveAs
    /// with a fixed true as its fourth argument. The path must pass LanverexLib.IsValidPath with
    /// false as its second argument, otherwise nothing is written and false is returned.
    /// DownloadDeviceSettings calls this overload with both flags true before it checks for the
    /// .5hw file.
    /// </summary>
    public bool Save(DevDocument deviceDocument, string sDeviceFilePath, bool bGeneratesIni, bool bGeneratesSourceFiles)
    {
      if (!LanverexLib.IsValidPath(sDeviceFilePath, false))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to save the device document; the file path is not valid '{0}' !", sDeviceFilePath));
        return false;
      }

      return deviceDocument.SaveAs(sDeviceFilePath, bGeneratesIni, bGeneratesSourceFiles, true);
    }


    /// <summary>
    /// Same path check as the overload above, then the SaveAs overload without generation flags;
    /// UploadDeviceSettings uses this one to store the uploaded document.
    /// </summary>
    public bool Save(DevDocument deviceDocument, string sDeviceFilePath)
    {
      if (!LanverexLib.IsValidPath(sDeviceFilePath, false))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to save the device document; the file path is not valid '{0}' !", sDeviceFilePath));
        return false;
      }

      return deviceDocument.SaveAs(sDeviceFilePath);
    }


    /// <summary>
    /// No path is validated here; where the document goes is decided by SaveAsDefault itself.
    /// </summary>
    public bool SaveAsDefault(DevDocument deviceDocument)
    {
      return deviceDocument.SaveAsDefault();
    }


    /// <summary>
    /// Returns the same device element that the DevTool-based methods of this class install as
    /// DevTool.xDeviceRoot.
    /// </summary>
    public XmlElement GetXmlDeviceElement(DevDocument deviceDocument)
    {
      return deviceDocument.GetDeviceElement();
    }


    public string GetDeviceType(DevDocument deviceDocument)
    {
      // The device name in the device document is the type of the device (example: PCD2.or210)
      return deviceDocument.DeviceName;
    }


    /// <summary>
    /// Places a template object into a slot. The order matters: the path is resolved into container
    /// and slot nodes, the object manager checks the placement, template data is looked up, a new
    /// object ID is taken from the document's LanverexObjectData element, the slot is filled, the
    /// notification script updates properties, and power consumption is rechecked. The object
    /// manager is not created here, so an earlier call such as CreateDevice or Open on this
    /// instance must have loaded it.
    /// </summary>
    public bool PutObjectInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath)
    {
      XmlNode xContainerNode;
      XmlNode xSlotNode;
      string sSlot;
      string sSlotCategory;
      string sContainerObject;

      // Extract container object name
      if (!deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainerNode, out xSlotNode, out sContainerObject, out sSlotCategory, out sSlot))
      {
        // ExtractContainerObjectAndSlotNodes returns false when the complete slot path does not
        // resolve in this document; no trace is written for that case here.
        return false;
      }

      // Validates that the object can be inserted in the specified slot
      if (!this.objectManager.IsAllowedInSlot(sContainerObject, sSlotCategory + "." + sSlot , sCompleteSlotPath, sObjectName, deviceDocument.GetDeviceElement(), null))
      { 
        // The placement check receives the slot key as category.slot, e.g. "onboardcomms" and
        // "ethernet" give "onboardcomms.ethernet", together with the full path and the device
        // element.
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : object '{0}' can not be inserted in slot '{1}'.", sObjectName, sCompleteSlotPath));
        return false;
      }

      // Retrieve object data
      LanverexObjectData objData = this.objectManager.GetObjectData(sObjectName);
      // A name that passed the slot check but has no template data is still rejected, and the
      // document has not been changed up to this point.
      if (objData == null)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : object '{0}' not found in object template library.", sObjectName));
        return false;
      }

      // Retrieve next object ID
      string sNextObjectID = DevTool.GetNextObjectID(deviceDocument.XmlDoc["LanverexObjectData"]);
      // The next ID is computed from the document before the slot is written, so the new object
      // gets an ID the document does not yet hold; the three nulls and true are passed to
      // SetSlotContents as is.
      deviceDocument.SetSlotContents(xSlotNode, objData, null, null, null, true, sNextObjectID);

      // Runs the document's notification script for the freshly filled slot with an empty property
      // name; the script's boolean result does not affect this method's return value.
      this.RunNotificationScriptForUpdatingObjectProperties(deviceDocument, xSlotNode, sSlotCategory, sSlot, string.Empty);

      // The MessageList from the power check is not kept, so power warnings never make this method
      // return false.
      DevTool.CheckPowerConsumption(deviceDocument.GetDeviceElement());

      return true;
    }


    /// <summary>
    /// Empties a slot unless the container object declares it fixed. Unlike PutObjectInSlot, no
    /// notification script or power check runs after the removal, and the object manager is used
    /// without being created, so it must already exist on this instance.
    /// </summary>
    public bool RemoveObjectFromSlot(DevDocument deviceDocument, string sCompleteSlotPath)
    {
      XmlNode xContainerNode;
      XmlNode xSlotNode;
      string sSlot;
      string sSlotCategory;
      string sContainerObject;

      // Extract container object name
      if (!deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainerNode, out xSlotNode, out sContainerObject, out sSlotCategory, out sSlot))
      {
        return false;
      }

      // Do not remove if the object have a fixed slots
      if (objectManager.IsFixedSlot(sContainerObject, sSlotCategory + "." + sSlot))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Unable to remove the object because it is in a fixed slot ('{0}').", sCompleteSlotPath));
        return false;
      }

      // By this point the path resolved and the slot is not fixed; those two checks are the only
      // guards before the delete.
      deviceDocument.DeleteSlotContents(xSlotNode);

      return true;
    }


    /// <summary>
    /// Runs the same path resolution and IsAllowedInSlot call as PutObjectInSlot, but leaves the
    /// document unchanged and writes no trace when the object is refused.
    /// </summary>
    public bool IsObjectAllowedInSlot(DevDocument deviceDocument, string sObjectName, string sCompleteSlotPath)
    {
      XmlNode xContainerNode;
      XmlNode xSlotNode;
      string sSlot;
      string sSlotCategory;
      string sContainerObject;

      // Extract container object name
      if (!deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainerNode, out xSlotNode, out sContainerObject, out sSlotCategory, out sSlot))
      {
        return false;
      }

      // Validates that the object can be inserted in the specified slot
      return objectManager.IsAllowedInSlot(sContainerObject, sSlotCategory + "." + sSlot, sCompleteSlotPath, sObjectName, deviceDocument.GetDeviceElement(), null);
    }


    /// <summary>
    /// Maps every slot of every category to its object name, keyed as category.slot.
    /// DevTool.xDeviceRoot must be set first because GetSlotCategoryList and the per-category
    /// helper both read it.
    /// </summary>
    public Dictionary<string, string> GetSlotOccupationList(DevDocument deviceDocument)
    {
      Dictionary<string, string> slotOccupationList = new Dictionary<string, string>();

      // The root is static, so it stays in force for later DevTool calls until another method
      // replaces it.
      DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();

      XmlNodeList slotCategoryList = DevTool.GetSlotCategoryList();
      string sSlotCategory;
      foreach (XmlNode slotCategory in slotCategoryList)
      {
        // The category name taken from the node, not the node itself, is what GetSlotList below
        // looks slots up by.
        sSlotCategory = DevTool.GetSlotCategoryNameFromSlotCategory(slotCategory);

        GetSlotCategoryOccupation(sSlotCategory, slotOccupationList);
      }

      return slotOccupationList;
    }


    /// <summary>
    /// Appends one entry per slot of the category to the shared dictionary. Dictionary.Add throws
    /// ArgumentException on a repeated key, so two slots giving the same category.slot name would
    /// end the whole GetSlotOccupationList call with that exception.
    /// </summary>
    private void GetSlotCategoryOccupation(string sSlotCategory, Dictionary<string, string> slotOccupationList)
    {
      XmlNodeList slotList = DevTool.GetSlotList(sSlotCategory);

      // Keys follow the same form as elsewhere in this class, e.g. category "onboardcomms" and
      // slot "ethernet" give "onboardcomms.ethernet".
      foreach (XmlNode slotNode in slotList)
      {
        // Retrieve the complete slot identifier name
        // In the form: category.slot
        slotOccupationList.Add(sSlotCategory + "." + DevTool.GetSlotNameFromSlot(slotNode), DevTool.GetObjectNameFromSlot(slotNode));
      }
    }


    /// <summary>
    /// Returns the Slot nodes of only the onboardio, onboardslots and slots categories; other
    /// categories such as onboardcomms are left out. Returns null with an error trace when the
    /// document has no XmlDoc.
    /// </summary>
    public XmlNodeList GetSlotList(DevDocument devDocument)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      if (devDocument.XmlDoc == null)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceError, "Error: no device document loaded.");
        return null;
      }

      // Retrieve slots from "onboardio", "onboardslots" and "slots" slot category
      string sXPathQuery = "//SlotList/Category[@name='onboardio' or @name='onboardslots' or @name='slots']/Slot";

      // The query starts with //, so it matches SlotList elements anywhere in the owner document
      // of the device root, not only below the root itself.
      return DevTool.xDeviceRoot.SelectNodes(sXPathQuery);
    }


    /// <summary>
    /// Lists the object names the object manager allows in the given slot, passing category and
    /// slot as separate arguments and no device element. Returns null when the path does not
    /// resolve.
    /// </summary>
    public string[] GetObjectListForSlot(DevDocument deviceDocument, string sCompleteSlotPath)
    {
      XmlNode xContainerNode;
      XmlNode xSlotNode;
      string sSlot;
      string sSlotCategory;
      string sContainerObject;

      // Extract container object name
      if (!deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainerNode, out xSlotNode, out sContainerObject, out sSlotCategory, out sSlot))
      {
        return null;
      }

      // Retrieve the list of object which can be inserted in the specified slot
      return this.objectManager.GetObjectsAllowedInSlot(sContainerObject, sSlotCategory, sSlot);
    }


    /// <summary>
    /// Returns the parsed properties of the object currently in a slot, after merging with its
    /// template and running its notification script. A path that does not resolve and a slot whose
    /// object name is empty both give null with an info trace.
    /// </summary>
    public PropertyList GetPropertyList(DevDocument deviceDocument, string sCompleteSlotPath)
    {
      XmlNode xContainerNode;
      XmlNode xSlotNode;
      string sSlot;
      string sSlotCategory;
      string sContainerObject;

      // Extract container object name
      if (!deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainerNode, out xSlotNode, out sContainerObject, out sSlotCategory, out sSlot))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to find the slot '{0}'.", sCompleteSlotPath));
        return null;
      }

      string sObjectName = DevTool.GetObjectNameFromSlot(xSlotNode);
      if (string.IsNullOrEmpty(sObjectName))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : object name not found in slot '{0}'.", sCompleteSlotPath));
        return null;
      }
      // The device element is passed through to RunNotification in the private overload below.
      return GetPropertyList(deviceDocument.GetDeviceElement(), xSlotNode, sObjectName, sSlotCategory, sSlot);
    }


    /// <summary>
    /// Stored slot properties are combined with the object's template by MergePropertiesAndData,
    /// the merged element is loaded into a new script manager and its notification script is run,
    /// and the result is parsed into a PropertyList. A failed notification only writes a trace; the
    /// list is still parsed and returned.
    /// </summary>
    private PropertyList GetPropertyList(XmlElement xDevice, XmlNode xSlotNode, string sObjectName, string sSlotCategory, string sSlot)
    {

      // Slot property list
      XmlNode xPropertyList = DevTool.GetPropertyListFromSlot(xSlotNode);

      if (xPropertyList == null)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info : property list not found in slot node !");
        return null;
      }

      // Merge properties with template properties
      XmlNode xMergedPropertyList = this.objectManager.MergePropertiesAndData(sObjectName, xPropertyList);

      // Run notification script
      PropertyScriptManager propertyScriptManager = new PropertyScriptManager();
      // The cast requires the merge result to be an XmlElement; any other node type would throw
      // InvalidCastException here.
      propertyScriptManager.SetScript((XmlElement)xMergedPropertyList);


      // The full slot path handed to the script is derived from the slot node, not from the
      // caller's string.
      string sSlotFullPath = DevTool.GetSlotFullPathFromSlotNode(xSlotNode);
      if (!propertyScriptManager.RunNotification((XmlElement)xMergedPropertyList, string.Empty, xDevice, sSlotCategory, sSlot, sSlotFullPath))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info : notification script not successfully terminated !");
      }

      return PropertyList.Parse(xMergedPropertyList);
    }



    /// <summary>
    /// Returns a flat dictionary of stored property values for a slot, keyed category.name, and the
    /// slot's object name through sObjectName. Unlike GetPropertyList, values come straight from
    /// the document with no template merge and no script run.
    /// </summary>
    public Dictionary<string, string> GetPropertyNameValueList(DevDocument deviceDocument, string sCompleteSlotPath, out string sObjectName)
    {
      sObjectName = string.Empty;

      XmlNode xContainerNode;
      XmlNode xSlotNode;
      string sSlot;
      string sSlotCategory;
      string sContainerObject;

      // Extract container object name
      if (!deviceDocument.ExtractContainerObjectAndSlotNodes(sCompleteSlotPath, out xContainerNode, out xSlotNode, out sContainerObject, out sSlotCategory, out sSlot))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to find the slot '{0}'.", sCompleteSlotPath));
        return null;
      }

      // The container node, not the slot node, is passed, because the private overload finds the
      // slot again by category and slot name beneath it.
      return GetPropertyList(xContainerNode, sSlotCategory, sSlot, out sObjectName);
    }


    /// <summary>
    /// Finds SlotList/Category/Slot/Object under the given node by XPath, reads the Object
    /// element's name attribute, then walks the children of each PropertyList/Category. Each child
    /// with a name attribute becomes key category.name with its InnerText as value; for example, an
    /// item sbusenabled in a category sbus would give key "sbus.sbusenabled". Categories or items
    /// without a name attribute are skipped.
    /// </summary>
    private Dictionary<string, string> GetPropertyList(XmlNode xObjectNode, string sSlotCategory, string sSlot, out string sObjectName)
    {
      // Reset first so every null return below leaves the out value empty rather than unassigned.
      sObjectName = string.Empty;

      // Select the slot matching the name
      string sXPathQuery = string.Format("SlotList/Category[@name='{0}']/Slot[@name='{1}']/Object", sSlotCategory, sSlot);

      // Find slot
      XmlNode slotNode = xObjectNode.SelectSingleNode(sXPathQuery);
      // No Object element under the named slot yields null, with sObjectName still empty.
      if (slotNode == null)
      {
        return null;
      }

      // parse xml slot node
      if (!((XmlElement)slotNode).HasAttribute("name"))
      {
        return null;
      }
      // The name attribute of the Object element is what the caller receives as the object name.
      sObjectName = slotNode.Attributes["name"].Value;

      Dictionary<string, string> propertyList = new Dictionary<string, string>();

      sXPathQuery = "PropertyList/Category";

      XmlNodeList propCategoryList = slotNode.SelectNodes(sXPathQuery);

      string sCategory;
      string sName;
      foreach (XmlNode propCategory in propCategoryList)
      {
        if (((XmlElement)propCategory).HasAttribute("name"))
        {
          // Retrieve category name
          sCategory = propCategory.Attributes["name"].Value;

          XmlNodeList propItemList = propCategory.ChildNodes;
          foreach (XmlNode propItem in propItemList)
          {
            if (((XmlElement)propItem).HasAttribute("name"))
            {
              // Parse property name
              sName = propItem.Attributes["name"].Value;
              // Add throws on a repeated key, so two items with the same name in one category
              // would end the method with ArgumentException.
              propertyList.Add(sCategory + "." + sName, propItem.InnerText);
            }
          }
        }
      }

      return propertyList;
    }


    /// <summary>
    /// Loads the object manager if needed and returns the messages from its device validation
    /// script for this document's device element.
    /// </summary>
    public MessageList ValidateConfiguration(DevDocument deviceDocument)
    {
      InitializeObjectManager();

      return this.objectManager.ScriptValidateDevice(deviceDocument.GetDeviceElement());
    }


    /// <summary>
    /// Sets the shared DevTool root before delegating, although the device element is also passed
    /// explicitly to CheckPowerConsumption.
    /// </summary>
    public MessageList CheckPowerConsumption(DevDocument deviceDocument)
    {
      DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();

      return DevTool.CheckPowerConsumption(deviceDocument.GetDeviceElement());
    }


    /// <summary>
    /// Writes the S-Bus enable flag and, when enabling, the station number to the object found in
    /// slot "this.this". The station is checked against the range of sbusstation in that object's
    /// template PropertyList, which becomes the PropTool root. A disable request skips the range
    /// check and leaves the stored station unchanged.
    /// </summary>
    public bool SetSBusSettings(DevDocument deviceDocument, bool bEnabled, int iStation)
    {
      InitializeObjectManager();

      DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();

      // The slot key this.this is read from the device root set just above; its contents name the
      // template whose PropertyList provides the ranges.
      string sContents = DevTool.GetSlotContents("this.this");
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      // PropTool is static, so this root replaces whatever list an earlier call left there and
      // must be set before IsIntValueInRange runs.
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      // Because of the short-circuit, a disable request never reaches the range check.
      if (bEnabled && !PropTool.IsIntValueInRange("sbusstation", iStation))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : S-Bus station '{0}' not valid.", iStation.ToString()));
        return false;
      }

      bool bStatus;

      // bStatus &= keeps the result false once any write fails; unlike &&, it still runs the
      // following write.
      bStatus = DevTool.SetBoolProperty("this", "this", "sbus", "sbusenabled", bEnabled);
      if (bEnabled)
      {
        bStatus &= DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", iStation.ToString());
      }

      return bStatus;
    }


    /// <summary>
    /// Turns the first port's PGU flag on or off through enabledserialsbus in group serialsbus; no
    /// port number or range is checked.
    /// </summary>
    public bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      // Set this serial port as PGU (update the property 'enabledserialsbus')
      return DevTool.SetBoolProperty(sSlotCategory, sSlot, "serialsbus", "enabledserialsbus", bEnabled);
    }


    /// <summary>
    /// Chooses the port by number: if it equals the slot's port value in serialsbus, the first-port
    /// overload handles it; if it equals port2 in serialsbus2, enabledserialsbus2 is written; any
    /// other number returns false with a trace. For example, with port 1 and port2 2 stored, a
    /// request for 2 writes enabledserialsbus2.
    /// </summary>
    public bool SetSerialPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      int iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus", "port");
      // When port and port2 hold the same number, the first port wins because it is tested first.
      if (iPortNumber == iPort)
      {
        return this.SetSerialPGU(devDocument, sSlotCategory, sSlot, bEnabled);
      }

      iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus2", "port2");
      if (iPortNumber != iPort)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial port '{0}' not found in slot '{1}.{2}'.", iPortNumber.ToString(), sSlotCategory, sSlot));
        return false;
      }
      return DevTool.SetBoolProperty(sSlotCategory, sSlot, "serialsbus2", "enabledserialsbus2", bEnabled);
    }


    /// <summary>
    /// Reads the modem file at the path GetPcdModemFilePath returns and lists the modem names in
    /// the order ReadPcdModemFile yields them.
    /// </summary>
    public string[] GetAvailableModem()
    {
      string sFilePath = LanverexLib.GetPcdModemFilePath();
      ArrayList modemList = LanverexLib.ReadPcdModemFile(sFilePath);

      List<string> list = new List<string>();
      foreach (LanverexLib.PcdModemData modem in modemList)
      {
        list.Add(modem.ModemName);
      }
      return list.ToArray();
    }


    /// <summary>
    /// Sets the first port's modem: when enabling, the name must pass IsModemValid and is written
    /// to modemname before enabledmodem is set. When disabling, the name is neither checked nor
    /// written, so the previously stored modem name stays in the document.
    /// </summary>
    public bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled, string sModemName)
    {
      if (bEnabled && !LanverexLib.IsModemValid(sModemName))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : modem '{0}' not found in modem list.", sModemName));
        return false;
      }

      bool bStatus = true;

      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      // Set the modem name
      if (bEnabled)
      {
        // bStatus starts true so a disable request goes straight to the flag write below; the &&
        // skips the flag write if the name write failed.
        bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "modem", "modemname", sModemName);
      }

      // Set this serial port as a modem port
      return bStatus && DevTool.SetBoolProperty(sSlotCategory, sSlot, "modem", "enabledmodem", bEnabled);
    }


    /// <summary>
    /// Second-port variant chosen by port number, as in the serial PGU overloads. The first port
    /// delegates to the overload above, which does its own modem check; otherwise the modem name is
    /// checked here, and failure returns false without a trace, then modemname2 and enabledmodem2
    /// in group modem2 are written.
    /// </summary>
    public bool SetModemPGU(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled, string sModemName)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      int iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus", "port");
      if (iPortNumber == iPort)
      {
        return this.SetModemPGU(devDocument, sSlotCategory, sSlot, bEnabled, sModemName);
      }

      // Check if the modem exists
      if (bEnabled && !LanverexLib.IsModemValid(sModemName))
      {
        // This check runs before port2 is read, so an invalid modem name is refused even when the
        // port number matches neither port.
        return false;
      }

      iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus2", "port2");
      if (iPortNumber != iPort)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial modem port '{0}' not found in slot '{1}.{2}'.", iPortNumber.ToString(), sSlotCategory, sSlot));
        return false;
      }

      bool bStatus = true;

      // Set the modem name
      if (bEnabled)
      {
        bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "modem2", "modemname2", sModemName);
      }

      // Set this serial port as modem
      return bStatus && DevTool.SetBoolProperty(sSlotCategory, sSlot, "modem2", "enabledmodem2", bEnabled);
    }


    /// <summary>
    /// Writes the first port's serial gateway flag directly, with no check of other properties of
    /// the slot.
    /// </summary>
    public bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      return DevTool.SetBoolProperty(sSlotCategory, sSlot, "gatewayserialsbus", "enabledgatewayserialsbus", bEnabled);
    }


    /// <summary>
    /// Same port selection as SetSerialPGU: a match on the first port delegates, a match on port2
    /// writes enabledgatewayserialsbus2 in group gatewayserialsbus2, anything else returns false.
    /// </summary>
    public bool SetSerialGateway(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, bool bEnabled)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      int iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus", "port");
      if (iPortNumber == iPort)
      {
        return this.SetSerialGateway(devDocument, sSlotCategory, sSlot, bEnabled);
      }

      iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus2", "port2");
      if (iPortNumber != iPort)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial gateway port number '{0}' not found in slot '{1}.{2}'.", iPortNumber.ToString(), sSlotCategory, sSlot));
        return false;
      }

      return DevTool.SetBoolProperty(sSlotCategory, sSlot, "gatewayserialsbus2", "enabledgatewayserialsbus2", bEnabled);
    }


    /// <summary>
    /// Stores the first port's gateway station range after checking each end against its template
    /// range and requiring iFirstStation &lt; iLastStation; for example 10 and 10 is refused, while
    /// 10 and 11 passes if both lie in range. Nothing is written unless all checks pass.
    /// </summary>
    public bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      // The template PropertyList of the object in this slot becomes the PropTool root, so the
      // range checks below use that object's limits.
      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      if (!PropTool.IsIntValueInRange("firststnserialsbus", iFirstStation) 
        || !PropTool.IsIntValueInRange("laststnserialsbus", iLastStation) 
        || (iFirstStation >= iLastStation)
        )
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial gateway station range '{0} - {1}' not valid.", iFirstStation, iLastStation));
        return false;
      }

      bool bStatus;
      
      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewayserialsbus", "firststnserialsbus", iFirstStation.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewayserialsbus", "laststnserialsbus", iLastStation.ToString());

      return bStatus;
    }


    /// <summary>
    /// Port-number variant: a first-port match delegates; for port2 the same checks run against the
    /// firststnserialsbus2 and laststnserialsbus2 ranges and the values go to group
    /// gatewayserialsbus2. The PropTool root is set here because the delegating path was not taken.
    /// </summary>
    public bool SetSerialGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, int iFirstStation, int iLastStation)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      int iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus", "port");
      if (iPortNumber == iPort)
      {
        return this.SetSerialGatewaySettings(devDocument, sSlotCategory, sSlot, iFirstStation, iLastStation);
      }

      iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus2", "port2");
      if (iPortNumber != iPort)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial gateway port number '{0}' not found in slot '{1}.{2}'.", iPortNumber.ToString(), sSlotCategory, sSlot));
        return false;
      }

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      if (!PropTool.IsIntValueInRange("firststnserialsbus2", iFirstStation) 
        || !PropTool.IsIntValueInRange("laststnserialsbus2", iLastStation) 
        || (iFirstStation >= iLastStation)
        )
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial gateway station range '{0} - {1}' not valid.", iFirstStation, iLastStation));
        return false;
      }

      bool bStatus;

      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewayserialsbus2", "firststnserialsbus2", iFirstStation.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewayserialsbus2", "laststnserialsbus2", iLastStation.ToString());

      return bStatus;
    }


    /// <summary>
    /// Validates all five timing values against the slot object's template before writing any of
    /// them: mode and baud rate must be among the listed values, the others must lie in their
    /// ranges. Each failing value gets its own trace line, so one call reports every bad input.
    /// Only then are the five properties of group timingserialsbus written.
    /// </summary>
    public bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay)
    {
      if (this.objectManager == null)
      {
        this.objectManager = new LanverexObjectManager();
      }

      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      bool bStatus = true;

      // Check input parameters
      if (!PropTool.IsInStringListValues("mode", sMode))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication mode = '{0}' on slot '{1}.{2}' is not valid.", sMode, sSlotCategory, sSlot));
        bStatus = false;
      }
      // The baud rate is compared as text, so 9600 is checked as the string "9600" against the
      // allowed values.
      if (!PropTool.IsInStringListValues("baudrateserialsbus", iBaudRate.ToString()))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication baudrate = '{0}' on slot '{1}.{2}' is not valid.", iBaudRate.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("timeoutserialsbus", iTimeout))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication timeout = '{0}' on slot '{1}.{2}' is not valid.", iTimeout.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("tsdelay", iTsDelay))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication tsdelay = '{0}' on slot '{1}.{2}' is not valid.", iTsDelay.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("tndelay", iTnDelay))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication tndelay = '{0}' on slot '{1}.{2}' is not valid.", iTnDelay.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!bStatus)
      {
        return false;
      }

      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus", "mode", sMode);
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus", "baudrateserialsbus", iBaudRate.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus", "timeoutserialsbus", iTimeout.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus", "tsdelay", iTsDelay.ToString());

      // The last write is joined with && so it is skipped if an earlier write failed, while the
      // earlier &= writes all run.
      return bStatus && DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus", "tndelay", iTnDelay.ToString());
    }


    /// <summary>
    /// Second-port timing: after the port choice, the same five checks use the mode2,
    /// baudrateserialsbus2, timeoutserialsbus2, tsdelay2 and tndelay2 template entries, and the
    /// values go to group timingserialsbus2. On this path the object manager is used without being
    /// created, so it must already exist on this instance.
    /// </summary>
    public bool SetSerialCommunicationTiming(DevDocument devDocument, string sSlotCategory, string sSlot, int iPortNumber, string sMode, int iBaudRate, int iTimeout, int iTsDelay, int iTnDelay)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      int iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus", "port");
      if (iPortNumber == iPort)
      {
        return this.SetSerialCommunicationTiming(devDocument, sSlotCategory, sSlot, sMode, iBaudRate, iTimeout, iTsDelay, iTnDelay);
      }

      iPort = DevTool.GetIntProperty(sSlotCategory, sSlot, "serialsbus2", "port2");
      if (iPortNumber != iPort)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial port number '{0}' not found in slot '{1}.{2}'.", iPortNumber.ToString(), sSlotCategory, sSlot));
        return false;
      }

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      bool bStatus = true;

      // Check input parameters
      if (!PropTool.IsInStringListValues("mode2", sMode))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication mode = '{0}' for port '{1}' on slot '{2}.{3}' is not valid.", sMode, iPortNumber.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!PropTool.IsInStringListValues("baudrateserialsbus2", iBaudRate.ToString()))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication baudrate = '{0}' for port '{1}' on slot '{2}.{3}' is not valid.", iBaudRate.ToString(), iPortNumber.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("timeoutserialsbus2", iTimeout))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication timeout = '{0}' for port '{1}' on slot '{2}.{3}' is not valid.", iTimeout.ToString(), iPortNumber.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("tsdelay2", iTsDelay))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication tsdelay = '{0}' for port '{1}' on slot '{2}.{3}' is not valid.", iTsDelay.ToString(), iPortNumber.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("tndelay2", iTnDelay))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : serial communication tndelay = '{0}' for port '{1}' on slot '{2}.{3}' is not valid.", iTnDelay.ToString(), iPortNumber.ToString(), sSlotCategory, sSlot));
        bStatus = false;
      }
      if (!bStatus)
      {
        return false;
      }

      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus2", "mode2", sMode);
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus2", "baudrateserialsbus2", iBaudRate.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus2", "timeoutserialsbus2", iTimeout.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus2", "tsdelay2", iTsDelay.ToString());

      return bStatus && DevTool.SetStringProperty(sSlotCategory, sSlot, "timingserialsbus2", "tndelay2", iTnDelay.ToString());
    }


    /// <summary>
    /// Writes only the enabledtcpip flag; SetTCPIPGateway refuses to enable the gateway while this
    /// flag is false.
    /// </summary>
    public bool SetTCPIP(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      return DevTool.SetBoolProperty(sSlotCategory, sSlot, "tcpip", "enabledtcpip", bEnabled);
    }


    /// <summary>
    /// Two paths: with DHCP on, only the node number is range-checked and written, with enableddhcp
    /// true and the PGU flag, leaving the stored address, mask and router as they were. With DHCP
    /// off, the node must be in range and all three address strings must parse before node, DHCP
    /// false, address, mask, router and PGU flag are written.
    /// </summary>
    public bool SetTCPIPSettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iIPNode, bool bEnabledDHCP, string sIPAddress, string sSubnetMask, string sDefaultRouter, bool bPGU)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      bool bStatus;
      if (bEnabledDHCP)
      {
        // Check if IP node is valid
        if (!PropTool.IsIntValueInRange("ipnode", iIPNode))
        {
          Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : IP node number '{0}' not valid.", iIPNode.ToString()));
          return false;
        }

        bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "tcpip", "ipnode", iIPNode.ToString());
        bStatus &= DevTool.SetBoolProperty(sSlotCategory, sSlot, "tcpip", "enableddhcp", true);
        bStatus &= DevTool.SetBoolProperty(sSlotCategory, sSlot, "tcpip", "pgutcpip", bPGU);

        return bStatus;
      }

      // Each string must be accepted by IPAddress.TryParse, which accepts IPv6 text as well as
      // IPv4.
      if (!PropTool.IsIntValueInRange("ipnode", iIPNode) || !IsIPAddressValid(sIPAddress) || !IsIPAddressValid(sSubnetMask) || !IsIPAddressValid(sDefaultRouter))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info : IP settings not valid.");
        return false;
      }

      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "tcpip", "ipnode", iIPNode.ToString());
      bStatus &= DevTool.SetBoolProperty(sSlotCategory, sSlot, "tcpip", "enableddhcp", false);
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "tcpip", "ipaddress", sIPAddress);
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "tcpip", "subnetmask", sSubnetMask);
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "tcpip", "defaultrouter", sDefaultRouter);
      bStatus &= DevTool.SetBoolProperty(sSlotCategory, sSlot, "tcpip", "pgutcpip", bPGU);

      return bStatus;
    }


    /// <summary>
    /// Enabling is refused while enabledtcpip in group tcpip is false; a disable request skips that
    /// check and is written directly.
    /// </summary>
    public bool SetTCPIPGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      if (bEnabled && !DevTool.GetBoolProperty(sSlotCategory, sSlot, "tcpip", "enabledtcpip"))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to set TCP/IP gateway on slot '{0}.{1}' because TCP/IP is disabled.", sSlotCategory, sSlot));
        return false;
      }

      return DevTool.SetBoolProperty(sSlotCategory, sSlot, "gatewaytcpip", "enabledgatewaytcpip", bEnabled);
    }


    /// <summary>
    /// Checks the station range (each end in its template range and first below last) and the
    /// timeout separately, tracing each problem, and writes the three gatewaytcpip properties only
    /// when both checks pass.
    /// </summary>
    public bool SetTCPIPGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      // Check input parameters
      bool bStatus = true;
      if (!PropTool.IsIntValueInRange("firststntcpip", iFirstStation) 
        || !PropTool.IsIntValueInRange("laststntcpip", iLastStation) 
        || (iFirstStation >= iLastStation)
        )
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : TCP/IP gateway station range '{0} - {1}' or timeout '{2}' not valid.", iFirstStation.ToString(), iLastStation.ToString(), iTimeout.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("timeouttcpip", iTimeout))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : TCP/IP gateway timeout '{0}' not valid.", iTimeout.ToString()));
        bStatus = false;
      }
      if (!bStatus)
      {
        return false;
      }

      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewaytcpip", "firststntcpip", iFirstStation.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewaytcpip", "laststntcpip", iLastStation.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewaytcpip", "timeouttcpip", iTimeout.ToString());

      return bStatus;
    }


    /// <summary>
    /// Disabling writes enabledprofisbus false and returns the notification script's result instead
    /// of the write's. Enabling validates address, baud rate and bus profile first, then writes the
    /// Profi-S-Bus properties; snetfilename is cleared when bUseSNetConfig is false. Only under the
    /// userdef profile does SetProfiSBusTiming later accept timing values.
    /// </summary>
    public bool SetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, bool bEnabled, bool bPGU, uint iAddress, bool bUseSNetConfig, string sSNetFileName, int iBaudRate, string sBusProfile)
    {
      XmlElement xDeviceRoot = deviceDocument.GetDeviceElement();
      DevTool.xDeviceRoot = xDeviceRoot;

      bool bStatus = true;

      // The slot node is looked up before any write because both notification calls below need it.
      XmlNode xSlotNode = DevTool.GetSlotObject(sSlotCategory, sSlot);

      if (!bEnabled)
      {
        bStatus = DevTool.SetBoolProperty(sSlotCategory, sSlot, "profisbus", "enabledprofisbus", false);
        return this.RunNotificationScriptForUpdatingObjectProperties(deviceDocument, xSlotNode, sSlotCategory, sSlot, "enabledprofisbus");
      }

      if (this.objectManager == null)
      {
        this.objectManager = new LanverexObjectManager();
      }

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      bStatus = true;

      // Check input parameters
      if (!PropTool.IsUintValueInRange("address", iAddress))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'address = {0}' not valid.", iAddress.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsInStringListValues("baudrateprofisbus", iBaudRate.ToString()))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'BaudRate = {0}' not valid.", iBaudRate.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsInStringListValues("busprofile", sBusProfile))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'bus profile = {0}' not valid.", sBusProfile));
        bStatus = false;
      }
      if (!bStatus)
      {
        return false;
      }

      // Writes start only after all three checks passed, so a rejected call leaves the slot
      // unchanged.
      bStatus = DevTool.SetBoolProperty(sSlotCategory, sSlot, "profisbus", "enabledprofisbus", true);
      bStatus &= DevTool.SetBoolProperty(sSlotCategory, sSlot, "profisbus", "pguprofisbus", bPGU);
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "profisbus", "address", iAddress.ToString());
      bStatus &= DevTool.SetBoolProperty(sSlotCategory, sSlot, "profisbus", "usesnetconfig", bUseSNetConfig);
      // When the SNet file is not used its name is written as an empty string rather than left
      // over from an earlier setting.
      if (bUseSNetConfig)
      {
        bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "profisbus", "snetfilename", sSNetFileName);
      }
      else
      {
        bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "profisbus", "snetfilename", string.Empty);
      }
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "profisbus", "baudrateprofisbus", iBaudRate.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "profisbus", "busprofile", sBusProfile);

      // The userdef profile returns the write status without running the notification script; for
      // every other profile the script runs and its result becomes the return value.
      if (sBusProfile == "userdef")
      {
        return bStatus;
      }

      return this.RunNotificationScriptForUpdatingObjectProperties(deviceDocument, xSlotNode, sSlotCategory, sSlot, "enabledprofisbus");
    }


    /// <summary>
    /// Accepts the eight Profi-S-Bus timing values only when the slot's busprofile is userdef, as
    /// set by SetProfiSBus. Each value is checked against its template range, all failures are
    /// traced, and only when every check passes are the eight properties of group
    /// parametersprofisbus written.
    /// </summary>
    public bool SetProfiSBusTiming(DevDocument deviceDocument, string sSlotCategory, string sSlot, uint iSlotTime, uint iMinTSDR, uint iMaxTSDR, uint iQuietTime, uint iSetupTime, uint iGap, uint iHSA, uint iRetries)
    {
      XmlElement xDeviceRoot = deviceDocument.GetDeviceElement();
      DevTool.xDeviceRoot = xDeviceRoot;

      // Check if bus profile 'userdef' is set
      if (DevTool.GetStringProperty(sSlotCategory, sSlot, "profisbus", "busprofile") != "userdef")
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info : unable to set the Profi-S-Bus timing parameters, the bus profile is not 'userdef'.");
        return false;
      }

      if (this.objectManager == null)
      {
        this.objectManager = new LanverexObjectManager();
      }

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      bool bStatus = true;

      // Check input parameters
      if (!PropTool.IsUintValueInRange("slottime", iSlotTime))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iSlotTime.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsUintValueInRange("mintsdr", iMinTSDR))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iMinTSDR.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsUintValueInRange("maxtsdr", iMaxTSDR))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iMaxTSDR.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsUintValueInRange("quiettime", iQuietTime))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iQuietTime.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsUintValueInRange("setuptime", iSetupTime))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iSetupTime.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsUintValueInRange("gap", iGap))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iGap.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsUintValueInRange("hsa", iHSA))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iHSA.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsUintValueInRange("retries", iRetries))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus 'slottime = {0}' not valid", iRetries.ToString()));
        bStatus = false;
      }
      if (!bStatus)
      {
        return false;
      }

      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "slottime", iSlotTime.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "mintsdr", iMinTSDR.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "maxtsdr", iMaxTSDR.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "quiettime", iQuietTime.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "setuptime", iSetupTime.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "gap", iGap.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "hsa", iHSA.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "parametersprofisbus", "retries", iRetries.ToString());

      return bStatus;
    }


    /// <summary>
    /// Enabling is refused while enabledprofisbus in group profisbus is false; a disable request
    /// skips that check and is written directly.
    /// </summary>
    public bool SetProfiSBusGateway(DevDocument devDocument, string sSlotCategory, string sSlot, bool bEnabled)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      if (bEnabled && !DevTool.GetBoolProperty(sSlotCategory, sSlot, "profisbus", "enabledprofisbus"))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : unable to set Profi-S-Bus gateway on slot '{0}.{1}' because Profi-S-Bus is disabled.", sSlotCategory, sSlot));
        return false;
      }

      return DevTool.SetBoolProperty(sSlotCategory, sSlot, "gatewayprofisbus", "enabledgatewayprofisbus", bEnabled);
    }


    /// <summary>
    /// Same station-range and timeout checks as the TCP/IP gateway settings, against the
    /// Profi-S-Bus template entries, writing group gatewayprofisbus. The object manager is used
    /// without being created here, so it must already exist on this instance.
    /// </summary>
    public bool SetProfiSBusGatewaySettings(DevDocument devDocument, string sSlotCategory, string sSlot, int iFirstStation, int iLastStation, int iTimeout)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      string sContents = DevTool.GetSlotContents(sSlotCategory + "." + sSlot);
      LanverexObjectData objData = this.objectManager.GetObjectData(sContents);

      XmlNode xPropList = this.objectManager.GetTemplateNode(sContents, "PropertyList");
      PropTool.xPropertiesRoot = (XmlElement)xPropList;

      // Check input parameters
      bool bStatus = true;
      if (!PropTool.IsIntValueInRange("firststnprofisbus", iFirstStation) 
        || !PropTool.IsIntValueInRange("laststnprofisbus", iLastStation) 
        || (iFirstStation >= iLastStation)
      )
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : Profi-S-Bus gateway station range '{0} - {1}' or timeout '{2}' not valid.", iFirstStation.ToString(), iLastStation.ToString(), iTimeout.ToString()));
        bStatus = false;
      }
      if (!PropTool.IsIntValueInRange("timeoutprofisbus", iTimeout))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, string.Format("Info : TCP/IP gateway timeout '{0}' not valid.", iTimeout.ToString()));
        bStatus = false;
      }
      if (!bStatus)
      {
        return false;
      }

      bStatus = DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewayprofisbus", "firststnprofisbus", iFirstStation.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewayprofisbus", "laststnprofisbus", iLastStation.ToString());
      bStatus &= DevTool.SetStringProperty(sSlotCategory, sSlot, "gatewayprofisbus", "timeoutprofisbus", iTimeout.ToString());

      return bStatus;
    }

    
    /// <summary>
    /// Returns category.slot names, e.g. "onboardcomms.ethernet", for onboardcomms slots that
    /// define enabledprofisbus and have it set true; slots in other categories are not considered.
    /// </summary>
    public string[] GetProfiSBusSlotsName(DevDocument deviceDocument)
    {
      DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();

      // Retrieve onboard communication slots
      XmlNodeList xSlotNodeList = DevTool.GetSlotList("onboardcomms");

      List<string> profisbusSlot = new List<string>();
      foreach (XmlNode xSlotNode in xSlotNodeList)
      {
        // The definition check comes first, so slots without the property are skipped before its
        // boolean value is read.
        if (DevTool.IsPropertyDefinedInSlot(xSlotNode, "enabledprofisbus") && DevTool.GetPropertyValueBoolFromSlot(xSlotNode, "enabledprofisbus"))
        {
          profisbusSlot.Add("onboardcomms." + DevTool.GetSlotNameFromSlot(xSlotNode));
        }
      }

      return profisbusSlot.ToArray();
    }


    /// <summary>
    /// Reads the seven Profi-S-Bus values of a slot and returns true in every case. The address is
    /// read as int and cast to uint, so in the default unchecked context a stored -1 would come
    /// back as 4294967295.
    /// </summary>
    public bool GetProfiSBus(DevDocument deviceDocument, string sSlotCategory, string sSlot, out bool bEnabled, out bool bPGU, out uint iAddress, out bool bUseSNet, out string sSNetFileName, out int iBaudRate, out string sBusProfile)
    {
      XmlElement xDeviceRoot = deviceDocument.GetDeviceElement();
      DevTool.xDeviceRoot = xDeviceRoot;

      bEnabled = DevTool.GetBoolProperty(sSlotCategory, sSlot, "profisbus", "enabledprofisbus");
      bPGU = DevTool.GetBoolProperty(sSlotCategory, sSlot, "profisbus", "pguprofisbus");
      iAddress = (uint)DevTool.GetIntProperty(sSlotCategory, sSlot, "profisbus", "address");
      bUseSNet = DevTool.GetBoolProperty(sSlotCategory, sSlot, "profisbus", "usesnetconfig");
      sSNetFileName = DevTool.GetStringProperty(sSlotCategory, sSlot, "profisbus", "snetfilename");
      iBaudRate = DevTool.GetIntProperty(sSlotCategory, sSlot, "profisbus", "baudrateprofisbus");
      sBusProfile = DevTool.GetStringProperty(sSlotCategory, sSlot, "profisbus", "busprofile");

      return true;
    }

    
    /// <summary>
    /// Refreshes the generated files and then downloads: the device file is opened, saved back to
    /// the same path with ini and source generation on, the .5hw path is derived from it, and
    /// UpDownloadManager downloads from that ini file. Open, save or missing .5hw failures set
    /// iErrorNumber to -2; otherwise it holds the manager's code and the method returns true only
    /// for 0.
    /// </summary>
    public bool DownloadDeviceSettings(string sDeviceFilePath, ElveRo.PG5.UpDownloadManagement.UpDownloader.DownloadOptions downloadOptions, out int iErrorNumber)
    {
      iErrorNumber = 0;

      DevDocument deviceDocument = this.Open(sDeviceFilePath);
      if (deviceDocument == null)
      {
        iErrorNumber = -2;
        return false;
      }

      if (!this.Save(deviceDocument, sDeviceFilePath, true, true))
      {
        iErrorNumber = -2;
        return false;
      }

      // The .5hw path comes from GetIniFilePathFromXmlPath, the same mapping UploadDeviceSettings
      // uses.
      string sIniFilePath = GetIniFilePathFromXmlPath(sDeviceFilePath);

      FileInfo fileInfo = new FileInfo(sIniFilePath);
      if (!fileInfo.Exists)
      {
        iErrorNumber = -2;
        return false;
      }

      UpDownloadManager updownMgr = new UpDownloadManager();
      iErrorNumber = updownMgr.DownloadDeviceSettings(sIniFilePath, downloadOptions);
      if (iErrorNumber != 0)
      {
        return false;
      }

      return true;
    }


    /// <summary>
    /// Reverse direction: the .5hw file for the device path must already exist, the manager uploads
    /// into a document built with this instance's object manager, and that document is then saved
    /// to sDeviceFilePath without generation flags. A missing ini file or failed save gives -2; a
    /// nonzero upload code is returned as is with false.
    /// </summary>
    public bool UploadDeviceSettings(string sDeviceFilePath, out DevDocument deviceDocument, out int iErrorNumber)
    {
      InitializeObjectManager();

      iErrorNumber = 0;

      string sIniFilePath = GetIniFilePathFromXmlPath(sDeviceFilePath);

      FileInfo fileInfo = new FileInfo(sIniFilePath);
      if (!fileInfo.Exists)
      {
        // deviceDocument must be assigned on every path; here it is null, while after a nonzero
        // upload code it is whatever the manager set.
        deviceDocument = null;
        iErrorNumber = -2;
        return false;
      }

      UpDownloadManager updownMgr = new UpDownloadManager();
      iErrorNumber = updownMgr.UploadDeviceSettings(sIniFilePath, this.objectManager, null, null, out deviceDocument);
      if (iErrorNumber != 0)
      {
        return false;
      }

      if (!this.Save(deviceDocument, sDeviceFilePath))
      {
        iErrorNumber = -2;
        return false;
      }

      return true;
    }


    /// <summary>
    /// Interactive variant: opens the device file, requires its .5hw file to exist, and shows a
    /// modal DownloadForm built from both paths and the device element. Unlike
    /// DownloadDeviceSettings, the document is not saved and nothing is regenerated first.
    /// </summary>
    public bool DownloadDeviceSettingsWithDialog(string sDeviceFilePath)
    {
      DevDocument xDevDoc = Open(sDeviceFilePath);
      if (xDevDoc == null)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceError, string.Format("Error : unable to open device file '{0}'.", sDeviceFilePath));
        return false;
      }
      XmlElement xRoot = xDevDoc.GetDeviceElement();

      // Get 5hw file path from PG5 file path
      string sIniFilePath = LanverexLib.ChangeFileExtension(sDeviceFilePath, ".5hw");
      
      FileInfo fileInfo = new FileInfo(sIniFilePath);
      if (!fileInfo.Exists)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceError, string.Format("Error : '5hw' file not defined for device '{0}'.", sDeviceFilePath));
        return false;
      }

      DownloadForm downloadForm = new DownloadForm(sDeviceFilePath, sIniFilePath, xRoot);

      downloadForm.ShowInTaskbar = true;
      // The help file path comes from the default settings of the DeviceConfigurator assembly.
      downloadForm.HelpManager = new HelpManager(ElveRo.PG5.DeviceConfigurator.Properties.Settings.Default.HelpFile);
      downloadForm.StartPosition = FormStartPosition.WindowsDefaultLocation;
      // OK only after a successful download (a cancel or an error leaves the dialog otherwise)
      return downloadForm.ShowDialog() == DialogResult.OK;
    }


    /// <summary>
    /// Only a device named pcd3t660 is accepted; the address string is written to
    /// onboardcomms.ethernet without the TryParse check used in SetTCPIPSettings.
    /// </summary>
    public bool RIOSetIPAddress(DevDocument devDocument, string sIPAddress)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      string sDeviceName = DevTool.GetDeviceName();
      if (sDeviceName != "pcd3t660")
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceWarning, "Warning : device is not a RIO.");
        return false;
      }

      return DevTool.SetStringProperty("onboardcomms", "ethernet", "tcpip", "ipaddress", sIPAddress);
    }


    /// <summary>
    /// Any device not named pcd3t660 yields an empty string with a warning trace.
    /// </summary>
    public string RIOGetIPAddress(DevDocument devDocument)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      string sDeviceName = DevTool.GetDeviceName();
      if (sDeviceName != "pcd3t660")
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceWarning, "Warning : device is not a RIO.");
        return string.Empty;
      }

      return DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "ipaddress");
    }


    /// <summary>
    /// Reads the ethernet address and mask of onboardcomms; when enabledtcpip is false there it
    /// returns false and both outputs stay empty.
    /// </summary>
    public bool GetMasterParameters(DevDocument devDocument, out string sIPAddress, out string sSubnetMask)
    {
      sIPAddress = string.Empty;
      sSubnetMask = string.Empty;

      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      if (!DevTool.GetBoolProperty("onboardcomms", "ethernet", "tcpip", "enabledtcpip"))
      {
        return false;
      }

      sIPAddress = DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "ipaddress");
      sSubnetMask = DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "subnetmask");

      return true;
    }


    /// <summary>
    /// Splits the device's IO mappings into input and output lists by IsInput. Passing the lists by
    /// ref lets the method clear and reuse caller lists or create them when null. When no mappings
    /// exist it returns true without touching the lists, so their earlier contents remain.
    /// </summary>
    public bool GetIOMapping(DevDocument devDocument, ref List<ElveRo.PG5.IOMap.IOMapping> inputMappings, ref List<ElveRo.PG5.IOMap.IOMapping> outputMappings)
    {
      DevTool.xDeviceRoot = devDocument.GetDeviceElement();

      // A null device element is the only case reported as an error and answered with false.
      if (DevTool.xDeviceRoot == null)
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceError, "Error: no IO mapping found.");
        return false;
      }

      List<IOMap.IOMapping> mappings = DevTool.GetIOMappings();
      if ((mappings == null) || (mappings.Count == 0))
      {
        Trace.WriteLineIf(DevConfAutoSwitch.TraceInfo, "Info: no IO mapping found.");
        return true;
      }

      if (inputMappings == null)
      {
        inputMappings = new List<IOMap.IOMapping>();
      }
      else
      {
        inputMappings.Clear();
      }
      if (outputMappings == null)
      {
        outputMappings = new List<IOMap.IOMapping>();
      }
      else
      {
        outputMappings.Clear();
      }

      foreach (IOMap.IOMapping ioMap in mappings)
      {
        if (ioMap.IsInput)
        {
          inputMappings.Add(ioMap);
        }
        else
        {
          outputMappings.Add(ioMap);
        }
      }

      return true;
    }


    /// <summary>
    /// Loads the object manager if needed and lets EthernetRIOCpuFilesGenerator build the
    /// configuration string and its size from the device element; its boolean result is returned
    /// unchanged.
    /// </summary>
    public bool GetIOConfigurationDBx(DevDocument devDocument, out string sDBx, out int iDBxSize)
    {
      InitializeObjectManager();

      EthernetRIOCpuFilesGenerator rioCpuFilesGenerator = new EthernetRIOCpuFilesGenerator();
      return rioCpuFilesGenerator.GeneratesConfigurationString(devDocument.GetDeviceElement(), this.objectManager, out sDBx, out iDBxSize);
    }


    #endregion


    #region Privates Methodes


    /// <summary>
    /// Creates the shared object manager once and loads its "en" index; later calls do nothing.
    /// Methods that use this.objectManager without calling this rely on it having already run on
    /// this instance.
    /// </summary>
    private void InitializeObjectManager()
    {
      if (this.objectManager == null)
      {
        this.objectManager = new LanverexObjectManager();
        this.objectManager.LoadIndex("en");
      }
    }


    /// <summary>
    /// Returns whether IPAddress.TryParse accepts the string, IPv4 or IPv6; the parsed value is
    /// discarded and a null string yields false.
    /// </summary>
    private bool IsIPAddressValid(string sAddress)
    {
      IPAddress ipAddress;
      return IPAddress.TryParse(sAddress, out ipAddress);
    }


    /// <summary>
    /// Pass-through to the document's notification runner; callers here use an empty
    /// sModifiedPropertyName after placing an object and enabledprofisbus after Profi-S-Bus
    /// changes.
    /// </summary>
    private bool RunNotificationScriptForUpdatingObjectProperties(DevDocument deviceDocument, XmlNode xSlotNode, string sSlotCategory, string sSlot, string sModifiedPropertyName)
    { 
      return deviceDocument.RunNotificationScriptForUpdatingObjectProperties(xSlotNode, sSlotCategory, sSlot, sModifiedPropertyName);
    }


    /// <summary>
    /// Both upload and download derive the .5hw path here, so changing this mapping changes where
    /// both look.
    /// </summary>
    private static string GetIniFilePathFromXmlPath(string sXmlFilePath)
    {
      // Get 5hw file path from PG5 file path
      return LanverexLib.ChangeFileExtension(sXmlFilePath, ".5hw");
    }

    #endregion
  }
}
