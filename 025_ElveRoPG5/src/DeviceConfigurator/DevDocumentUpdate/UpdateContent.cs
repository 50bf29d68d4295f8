/*
 * Brings a device project XML document in line with its device template when the project version
 * is older, or on demand when the versions are equal. UpdateContentVersion compares the versions
 * and runs version-specific fixes before and after a recursive walk. It folds their results
 * through CompErr into a warning key or null. The walk starts at the root Object and descends
 * Object, PropertyList or SlotList, Category, Slot or Item, then Object again. It adds what the
 * template requires, removes what it lacks and copies template attributes, while passing a running
 * onboard I/O address through every call. PreMoveInitOpenDataMode stores nodes in static fields
 * that PostMoveInitOpenDataMode reads after the walk, so the two must run in that order on the
 * same document.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;

using ElveRo.PG5.DeviceConfigurator;

namespace ElveRo.PG5.DeviceConfigurator.DevDocumentUpdate
{
  public static class UpdateContent
  {
    /// <summary>
    /// Severity levels in ascending order; CompErr keeps the highest one seen, and Null means no
    /// warning key is returned.
    /// </summary>
    public enum TypeUpdate { Null, MinorUpdate, MajorUpdate };	
		
		#region private string constants
		// XML node names
    private const string csObject = "Object";
		private const string csIdObject = "idobject";
		private const string csPropertyList = "PropertyList";
		private const string csSlotList = "SlotList";
		private const string csCategory = "Category";
		private const string csSlot = "Slot";
		private const string csItem = "Item";
		    
    // XML attribute names
    private const string csName = "name";
    private const string csBaseaddress = "baseaddress";
    private const string csVisible = "visible";
    private const string csIosperslot = "iosperslot";
    private const string csSection = "section";
    private const string csAttrib = "attrib";
    private const string csMinFWVer = "minfwver";
    private const string csMaxFWVer = "maxfwver";
    #endregion
    
    
    /// <summary>
    /// These four static fields carry the tcpip items found by PreMoveInitOpenDataMode over the
    /// walk to PostMoveInitOpenDataMode, and they are shared by every call on any document.
    /// </summary>
    private static bool bMoveInitOpenDataMode = false;
    private static System.Xml.XmlNode xInitOpenDataMode = null;
    private static System.Xml.XmlNode xChannleToInit = null;
    private static System.Xml.XmlNode xTelegramReadingTimeout = null;

		/// <summary>
		/// Returns a resource key for the caller to show: a refusal when the project is newer than
		/// the template, a minor or major update warning, or null when nothing notable changed.
		/// Only the CompareTo results 1, -1 and 0 are handled. Every change made to the tree sets
		/// ddProject.IsModified.
		/// </summary>
		public static string UpdateContentVersion(Version VProject, Version VTemplate, DevDocument ddProject, bool force)
		{
			TypeUpdate TypeOfError = TypeUpdate.Null;
			XmlNode xDeviceRoot = ddProject.XmlDoc.DocumentElement;
			
			switch(VProject.CompareTo(VTemplate))
			{
			 case 1 : // Project Minor.Major Version is greater that template Minor.Major version
				return "@File_FailedProjectVerToRecent";
				
			// Case -1 to move version in project
			case -1 :
				// Projects below 2.1.0 get fixes that must see the old layout: expansion modules
				// are renamed or cleared, and the tcpip open-data items are captured before the
				// walk, which removes any node its template lacks.
				if (VProject < new Version(2,1,0))
				{
				  TypeOfError = CompErr(TypeOfError, RenameRIOExpansionModule(xDeviceRoot, ddProject));
				  TypeOfError = CompErr(TypeOfError, PreMoveInitOpenDataMode(xDeviceRoot, ddProject));
				}
				if (VProject < VTemplate)
				{
					// IsModified is cleared so that afterwards it reports only changes made by the
					// walk. If the walk changed nothing, the earlier flag is restored, so a
					// modification from the pre-fixes is kept without raising a warning by itself.
					bool bSaveStatusModified = ddProject.IsModified;
          ddProject.IsModified = false;
					// The walk starts at the first Object child of the document element, with -16
					// as the starting onboard address.
					UpdateProjectVersionXmlNode(xDeviceRoot.SelectSingleNode(csObject), null, -16, ddProject);
					// let see if there are no real modification, and then reset Project Modify status
					if(ddProject.IsModified)
						TypeOfError = CompErr(TypeOfError, TypeUpdate.MinorUpdate);
          else
            ddProject.IsModified |= bSaveStatusModified;
				}
			  // These run after the walk, so they see items the walk may have just created from
			  // the template; that is where PostMoveInitOpenDataMode copies the stored values.
			  if (VProject < new Version(2,1,0))
				{
				  TypeOfError = CompErr(TypeOfError, ResetJustInsertedProperty(xDeviceRoot, ddProject));
				  TypeOfError = CompErr(TypeOfError, PostMoveInitOpenDataMode(xDeviceRoot, ddProject));
				}
				break;
				
			// case == par no change, Only update internal object tree
		  case 0 : 
				// With equal versions the tree is rebuilt only when forced, and its changes raise
				// no warning because TypeOfError stays Null.
				if (force)
				  UpdateProjectVersionXmlNode(xDeviceRoot.SelectSingleNode(csObject), null, -16, ddProject);
				break;
			}
						
			// used to emit major or minor update warnings
			switch(TypeOfError)
			{
				case TypeUpdate.MinorUpdate: return "@File_MinorUpdate";
				case TypeUpdate.MajorUpdate: return "@File_MajorUpdate";
				default: return null;
			}
		}
		
		// Compare two error level return the greated one
		private static TypeUpdate CompErr(TypeUpdate prevErr, TypeUpdate newErr)
		{
			// Major wins over everything, then Minor: Minor with Major gives Major, and Null with
			// Minor gives Minor, in either argument order.
			if (newErr == TypeUpdate.MajorUpdate || prevErr == TypeUpdate.MajorUpdate)
				return TypeUpdate.MajorUpdate;
      if (newErr == TypeUpdate.MinorUpdate || prevErr == TypeUpdate.MinorUpdate)
        return TypeUpdate.MinorUpdate;
			return TypeUpdate.Null;
		}
		
    //----------------------------------------------
    // recursif updater
    // project device description with local template support for one device
    //
    //----------------------------------------------
    private static int UpdateProjectVersionXmlNode(XmlNode currentProjectNode, XmlNode currentTemplateNode, //
                                                     int onboardslotsAddress, DevDocument ddProject)
    {

      // Dispatches on the project node's tag. The template node is the matching template element,
      // or null for the root Object. Every branch returns the running onboard address, which only
      // the Slot branch advances, so callers must pass the returned value on to keep the base
      // addresses of later slots right.
      switch (currentProjectNode.Name)
      {
        case csObject :
          // An Object must carry a non-empty name other than 'reserved'; otherwise it is left
          // untouched.
          string sObjectName = currentProjectNode.Attributes[csName].Value;
          if (string.IsNullOrEmpty(sObjectName) || sObjectName == "reserved")
          {
            System.Diagnostics.Trace.WriteLineIf(true, "Update Project: root Object need a name and different than 'reserved'");
            return onboardslotsAddress;
          }

          XmlNode xSubProjectNode, xSubTemplateNode;
          // Only nested Objects reached from a Slot have a template here. The root call passes
          // null and goes straight to the template lookup and the SlotList check.
          if (currentTemplateNode != null)
          {
            // project root node and default template node so verify template against project template.
            xSubProjectNode = currentProjectNode.SelectSingleNode(csPropertyList);
            xSubTemplateNode = currentTemplateNode.SelectSingleNode(csPropertyList);
            // A PropertyList the template lacks is removed and the method returns at once, so the
            // SlotList of this Object is not reconciled in this pass.
            if (xSubTemplateNode == null && xSubProjectNode != null)
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: PropertyList has been removed in Template in object " + sObjectName);
              currentProjectNode.RemoveChild(xSubProjectNode);
              ddProject.IsModified = true;
              return onboardslotsAddress;
            }
            else if (xSubTemplateNode != null)
            {
              if (xSubProjectNode == null)
              {
                System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: PropertyList expected in " + sObjectName);
                xSubProjectNode = ddProject.XmlDoc.CreateElement(csPropertyList);
                currentProjectNode.AppendChild(xSubProjectNode);
                ddProject.IsModified = true;
              }
              onboardslotsAddress = UpdateProjectVersionXmlNode(xSubProjectNode, xSubTemplateNode, onboardslotsAddress, ddProject);
            }

            // A nested Object with the same name as the document's root Object may hold no
            // SlotList. After its PropertyList is handled, any SlotList is dropped and descent
            // stops.
            XmlNode xRootObject = ddProject.XmlDoc.SelectSingleNode("LanverexObjectData/Object");
            if (sObjectName == xRootObject.Attributes[csName].Value)
            {
              // contains no SlotList project not authorize
              xSubProjectNode = currentProjectNode.SelectSingleNode(csSlotList);
              if (xSubProjectNode != null)
              {
                System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: Project SlotList not expected in " + sObjectName);
                currentProjectNode.RemoveChild(xSubProjectNode);
                ddProject.IsModified = true;
              }
              return onboardslotsAddress; 
            }
          }

          // seek default slots in template list.
          currentTemplateNode = ddProject.ObjectManager.GetTemplateNode(sObjectName, "");

          // The template is looked up by object name alone and replaces any template passed in. An
          // unknown name removes the whole Object from its parent.
          if (currentTemplateNode == null)
          {
            // Object not specified in template
            System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: find and remove an unknown template Object named: " + sObjectName);
            currentProjectNode.ParentNode.RemoveChild(currentProjectNode);
            ddProject.IsModified = true;
            return onboardslotsAddress;
          }

          xSubProjectNode = currentProjectNode.SelectSingleNode(csSlotList);
          xSubTemplateNode = currentTemplateNode.SelectSingleNode(csSlotList);
          if (xSubTemplateNode == null)
          {
            // empty template SlotList contain no SlotList, clean up project
            if (xSubProjectNode != null)
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: SlotList has been removed in Template " + sObjectName);
              currentProjectNode.RemoveChild(xSubProjectNode);
              ddProject.IsModified = true;
            }
            return onboardslotsAddress;
          }
          if (xSubTemplateNode != null)
          {
            // A missing SlotList is created empty, so the Category comparison below can fill it
            // from the template.
            if (xSubProjectNode == null)
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: SlotList expected in " + sObjectName);
              xSubProjectNode = ddProject.XmlDoc.CreateElement(csSlotList);
              currentProjectNode.AppendChild(xSubProjectNode);
              ddProject.IsModified = true;
            }
            onboardslotsAddress = UpdateProjectVersionXmlNode(xSubProjectNode, xSubTemplateNode, onboardslotsAddress, ddProject);
          }

          return onboardslotsAddress;

        // The address returned by the Category comparison is not passed back, so the caller
        // continues with the value it passed in. Addresses advance only across the slots reached
        // within one list.
        case csSlotList :
        case csPropertyList :
          UpdateProjectVersionCompareNode(currentProjectNode, currentTemplateNode, csCategory, onboardslotsAddress, ddProject);
          return onboardslotsAddress;

        // The minfwver and maxfwver attributes follow the template, then Slots and Items are
        // matched by name. The address flows from the Slots into the Items call, and Items never
        // change it.
        case csCategory:
          // project and template node are Category (Slot or Item)
          // update Project Version
          UpdateProjectVersionCheckAttrib(currentProjectNode, currentTemplateNode, csMinFWVer, ddProject);
          UpdateProjectVersionCheckAttrib(currentProjectNode, currentTemplateNode, csMaxFWVer, ddProject);
          onboardslotsAddress = UpdateProjectVersionCompareNode(currentProjectNode, currentTemplateNode, csSlot, onboardslotsAddress, ddProject);
          onboardslotsAddress = UpdateProjectVersionCompareNode(currentProjectNode, currentTemplateNode, csItem, onboardslotsAddress, ddProject);
          return onboardslotsAddress;

        case csSlot: 
          // Slot is a recipiant for a Object.
          XmlAttribute xaIosPerSlot = currentTemplateNode.Attributes[csIosperslot];
          if (xaIosPerSlot != null)
          {
            // only onboard Slot has ios, (template file not project) update onboard slotsAddres.
            // which we don't need for project where all valid Onboard slot have positioned baseaddress attribute.
            int iIosPerSlot = 0;
            // A non-numeric iosperslot counts as 16.
            if (!int.TryParse(xaIosPerSlot.Value, out iIosPerSlot))
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: attribute 'baseaddress' is not an integer value");
              iIosPerSlot = 16;
            }
            // The address is advanced before it is stored, so each onboard slot gets the start
            // value plus the iosperslot of every onboard slot visited so far. Starting from -16
            // with two 16-I/O slots, the slots get 0 and 16.
            onboardslotsAddress += iIosPerSlot;

            // check slot baseaddress attribute if not restore it and update Project version.
            xaIosPerSlot = currentProjectNode.Attributes[csBaseaddress];
            // A missing or different baseaddress is overwritten with the computed value, so the
            // stored addresses follow the template order of the slots.
            if (xaIosPerSlot == null)
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: attribute 'baseaddress' missing to Slot");
              xaIosPerSlot = ddProject.XmlDoc.CreateAttribute(csBaseaddress);
              xaIosPerSlot.Value = onboardslotsAddress.ToString();
              currentProjectNode.Attributes.Append(xaIosPerSlot);
              ddProject.IsModified = true;
            }
            else if (xaIosPerSlot.Value != onboardslotsAddress.ToString())
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: attribute 'baseaddress' value is wrong");
              xaIosPerSlot.Value = onboardslotsAddress.ToString();
              ddProject.IsModified = true;
            }
          }
          else
          {
            // only expansion Slot with ios not define in Template, update onboardslotsAddress made nothing
            // but we need to check onboardslotsAddress which is not saved in project so don't update the project.
            xaIosPerSlot = currentProjectNode.Attributes[csBaseaddress];
            // Slots without iosperslot in their template keep no baseaddress; any stored one is
            // removed.
            if (xaIosPerSlot != null)
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: attribute 'baseaddress' not expected");
              currentProjectNode.Attributes.Remove(xaIosPerSlot);
              ddProject.IsModified = true;
            }
          }

          // visible counts as true unless its text is exactly 'false', in both project and
          // template. A missing project attribute takes the template's value.
          XmlAttribute xSlotObjectVisibilty = currentProjectNode.Attributes[csVisible];
          if (xSlotObjectVisibilty == null)
          {
            System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: attribute 'visible' missing");
            xSlotObjectVisibilty = ddProject.XmlDoc.CreateAttribute(csVisible);
            if (currentTemplateNode.Attributes[csVisible] != null && currentTemplateNode.Attributes[csVisible].Value == "false")
              xSlotObjectVisibilty.Value = "false";
            else
              xSlotObjectVisibilty.Value = "true";
            currentProjectNode.Attributes.Append(xSlotObjectVisibilty);
            ddProject.IsModified = true;
          }
          else
          {
            bool bSlotObjectVisibilty = xSlotObjectVisibilty.Value != "false";
            xSlotObjectVisibilty = currentTemplateNode.Attributes[csVisible];
            bool bTemplateObjectVisibilty = xSlotObjectVisibilty == null || xSlotObjectVisibilty.Value != "false";

            // XOR marks a mismatch. The project then takes the template's text, or 'true' when the
            // template has no attribute.
            if (bSlotObjectVisibilty ^ bTemplateObjectVisibilty)
            {
              System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: attribute 'visible' has wrong value");
              currentProjectNode.Attributes[csVisible].Value = xSlotObjectVisibilty == null ? "true" : xSlotObjectVisibilty.Value;
              ddProject.IsModified = true;
            }
          }

          // remove double object declaration in Slot keep only first one if correct
          XmlNodeList xSlotObjectNodeList = currentProjectNode.SelectNodes(csObject);
          // The loop stops above index 0, so the first Object child stays and all later ones are
          // removed.
          for(int iSlotObjectNode = xSlotObjectNodeList.Count-1; iSlotObjectNode > 0; iSlotObjectNode--)
          {
            currentProjectNode.RemoveChild(xSlotObjectNodeList[iSlotObjectNode]);
          }

          xSubProjectNode = currentProjectNode.SelectSingleNode(csObject);
          // A slot counts as empty when it has no Object, or an Object with no name or an empty
          // name. The element and its name attribute are then ensured and filled from the
          // template's Default text if there is one.
          if (xSubProjectNode == null || xSubProjectNode.Attributes[csName] == null || string.IsNullOrEmpty(xSubProjectNode.Attributes[csName].Value))
          {
            if(xSubProjectNode == null)
            {
              xSubProjectNode = ddProject.XmlDoc.CreateElement(csObject);
              currentProjectNode.AppendChild(xSubProjectNode);
              ddProject.IsModified = true;
            }

            if (xSubProjectNode.Attributes[csName] == null)
            {
              xSlotObjectVisibilty = ddProject.XmlDoc.CreateAttribute(csName);
              xSubProjectNode.Attributes.Append(xSlotObjectVisibilty);
              ddProject.IsModified = true;
            }
            xSlotObjectVisibilty = xSubProjectNode.Attributes[csName];

            // it is an empty Slot and we need to test if insertion of default module need to be done
            // or if we only need to wait for user inserting a new module
            xSubTemplateNode = currentTemplateNode.SelectSingleNode("Default");
            // Without a Default, the Object with an empty name stays in the slot and the method
            // returns.
            if (xSubTemplateNode == null || xSubTemplateNode.FirstChild == null || string.IsNullOrEmpty(xSubTemplateNode.FirstChild.Value))
              return onboardslotsAddress; // yes we need to wait, nothing more to do

            xSlotObjectVisibilty.Value = xSubTemplateNode.FirstChild.Value;
            sObjectName = xSlotObjectVisibilty.Value;
          }
          else
          {
            // check Object name validity compared to template
            XmlNodeList xmlObjList = currentTemplateNode.SelectNodes("ObjList/Obj");
            // Without an ObjList the slot accepts only its Default object. A different one is
            // stripped of its children and attributes and reduced to an Object named after the
            // Default, which the recursion below then rebuilds from its template.
            if (xmlObjList.Count == 0)
            {
              //Seek if default slot exist
              xSubTemplateNode = currentTemplateNode.SelectSingleNode("Default");
              if (xSubTemplateNode == null || xSubTemplateNode.FirstChild == null || string.IsNullOrEmpty(xSubTemplateNode.FirstChild.Value))
              {
                // Three levels up goes from Slot to Category to SlotList to Object, so the trace
                // names the Object that owns this slot.
                System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: Slot contain no Default, no ObjList in Object: " +
                  currentProjectNode.ParentNode.ParentNode.ParentNode.Attributes[csName].Value);
                // The empty name makes the check further down return before any recursion.
                xSubTemplateNode = null; // ignore default slot.
                sObjectName = "";
              }
              else
              {
                sObjectName = xSubTemplateNode.FirstChild.Value;
                if (xSubProjectNode.Attributes[csName].Value != sObjectName)
                {
                  // the version precedently specified has disapeared
                  System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: find a project Object different in place of a specified template default Object");
                  xSubProjectNode.RemoveAll();
                  xSlotObjectVisibilty = ddProject.XmlDoc.CreateAttribute(csName);
                  xSlotObjectVisibilty.Value = sObjectName;
                  xSubProjectNode.Attributes.Append(xSlotObjectVisibilty);
                  ddProject.IsModified = true;
                }
              }
            }
            else
            {
              // With an ObjList, the project Object's name must start with an entry after that
              // entry's trailing '*' is dropped. The name 'reserved' is accepted as is.
              sObjectName = xSubProjectNode.Attributes[csName].Value;
              if (sObjectName != "reserved")
              {
                // find default controller
                bool bFoundTemplate = false;
                // A matching entry marked ok='no' rejects the object at once, even if an earlier
                // entry matched. Example: name 'a.b1' with entries 'a*' and 'a.b1' ok='no' is
                // removed from the slot.
                foreach (XmlNode xNode in xmlObjList)
                {
                  // check status of object ok or not ok in template
                  bool ok = xNode.Attributes["ok"] == null || xNode.Attributes["ok"].Value != "no";
                  // skip * trailing char that replace foreach kind of version
                  string sName = xNode.FirstChild.Value;
                  if (sName.EndsWith("*"))
                    sName = sName.Substring(0, sName.Length - 1);

                  if (sObjectName.StartsWith(sName))
                  {
                    if (ok)
                      bFoundTemplate = true;
                    else
                    {
                      bFoundTemplate = false;
                      break;
                    }
                  }
                }

                if (!bFoundTemplate)
                {
                  System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: Project Object placed into unacceptable slot");
                  currentProjectNode.RemoveChild(xSubProjectNode); // object not found in list or is explicitly not part of template so need to be removed.
                  ddProject.IsModified = true;
                  return onboardslotsAddress;
                }
              }
            }
          }

          // Update recursively child slot
          if (string.IsNullOrEmpty(sObjectName) || sObjectName == "reserved")
            return onboardslotsAddress; // exception not slot content

          // The Object's own template is passed down so the Object branch can reconcile its
          // PropertyList. An unknown name removes the Object from the slot.
          xSubTemplateNode = ddProject.ObjectManager.GetTemplateNode(sObjectName, "");
          if (xSubTemplateNode == null)
          {
            // problem wrong nodes in object, need complete XMLSchema check but not an overhead for user.
            System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: find an unknown template Object named in project:" + sObjectName);
            currentProjectNode.RemoveChild(xSubProjectNode);
            ddProject.IsModified = true;
            return onboardslotsAddress;
          }

          onboardslotsAddress = UpdateProjectVersionXmlNode(xSubProjectNode, xSubTemplateNode, onboardslotsAddress, ddProject);
          return onboardslotsAddress;

        case csItem :
          // item just recursive to check fw version
          UpdateProjectVersionCheckAttrib(currentProjectNode, currentTemplateNode, csSection, ddProject);
          UpdateProjectVersionCheckAttrib(currentProjectNode, currentTemplateNode, csAttrib, ddProject);
          UpdateProjectVersionCheckAttrib(currentProjectNode, currentTemplateNode, csMinFWVer, ddProject);
          UpdateProjectVersionCheckAttrib(currentProjectNode, currentTemplateNode, csMaxFWVer, ddProject);
          return onboardslotsAddress; // finish recursivity.

        default :
          System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: Tag not espected: " + currentProjectNode.Name);
          currentProjectNode.ParentNode.RemoveChild(currentProjectNode); // cleanup wrong tag node filter not useful.
          ddProject.IsModified = true;
          return onboardslotsAddress;
      }
    }

    // compare attribut statut between project and template
    //----------------------------------------------
    private static void UpdateProjectVersionCheckAttrib(XmlNode currentProjectNode, XmlNode currentTemplateNode, string attribut, DevDocument ddProject)
    {
      // The template decides. An attribute it lacks is removed from the project; one it has is
      // created or overwritten in the project with the template's value.
      XmlAttribute _xa = currentTemplateNode.Attributes[attribut];
      if (_xa == null)
      {
        _xa = currentProjectNode.Attributes[attribut];
        if (_xa != null)
        {
          System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceVerbose, "Update Project: Attribut not espected: " + attribut);
          currentProjectNode.Attributes.Remove(_xa);
          ddProject.IsModified = true;
        }
        return;
      }

      // check value and replace it if not present or diff
      string _Value = _xa.Value;
      _xa = currentProjectNode.Attributes[attribut];
      if (_xa == null)
      {
        _xa = ddProject.XmlDoc.CreateAttribute(attribut);
        _xa.Value = _Value;
        currentProjectNode.Attributes.Append(_xa);
        ddProject.IsModified = true;
      }
      else if (_xa.Value != _Value)
      {
        _xa.Value = _Value;
        ddProject.IsModified = true;
      }
    }

    //----------------------------------------------
    private static int UpdateProjectVersionCompareNode(XmlNode currentProjectNode, XmlNode currentTemplateNode, //
                                                         string subTag, int onboardslotsAddress, DevDocument ddProject)
    {
      // copy actual project category node in local Dictionary
      Dictionary<string, XmlNode> projectCategory = new Dictionary<string, XmlNode>();
      // Project children with the sub tag are indexed by their name attribute. A later child that
      // repeats a name is removed, so only the first one is kept.
      XmlNodeList projectCategoryNode = currentProjectNode.SelectNodes(subTag);
      foreach (XmlNode _xn in projectCategoryNode)
      {
        string _name = _xn.Attributes[csName].Value;
        if (!projectCategory.ContainsKey(_name))
          projectCategory.Add(_name, _xn);
        else
        {
          System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceError, "Update Project: two node has the same name id \"" + _name + "\"");
          currentProjectNode.RemoveChild(_xn); // remove second copy of node!!!
        }
      }

      // update/add project category and recursive
      XmlNodeList templateCategoryNode = currentTemplateNode.SelectNodes(subTag);

      // Template children are walked in order. Each one takes its project match out of the
      // dictionary, or creates a new element with its name appended at the end, which the
      // recursion then fills.
      foreach (XmlNode _xn in templateCategoryNode)
      {
        string _name = _xn.Attributes[csName].Value;
        // update or add node in project (must be existing according SchemaModel)
        XmlNode _targetedXN;
        if (projectCategory.ContainsKey(_name))
        {
          _targetedXN = projectCategory[_name];
          projectCategory.Remove(_name);
        }
        else
        {
          // add missing node
          System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceInfo, "Update Project: node missing " + _name);
          _targetedXN = ddProject.XmlDoc.CreateElement(subTag);
          XmlAttribute xatt = ddProject.XmlDoc.CreateAttribute(csName);
          xatt.Value = _name;
          _targetedXN.Attributes.Append(xatt);
          currentProjectNode.AppendChild(_targetedXN);
          // Items created here get the template's Default text as their value; other new nodes
          // start empty.
          if (subTag == csItem)
          {
            XmlNode xd = _xn.SelectSingleNode("Default");
            if (xd != null && xd.FirstChild != null)
              _targetedXN.AppendChild(ddProject.XmlDoc.CreateTextNode(xd.FirstChild.Value));
          }
          ddProject.IsModified = true;
        }

        // The address is threaded in template order, so slot base addresses depend on the order of
        // the template, not of the project.
        onboardslotsAddress = UpdateProjectVersionXmlNode(_targetedXN, _xn, onboardslotsAddress, ddProject);

      }

      // Remove nodes not part of template anymore.
      foreach (KeyValuePair<string, XmlNode> kvp in projectCategory)
      {
        System.Diagnostics.Trace.WriteLineIf(DevDocument.DevDocTraceSwitch.TraceInfo, "Update Project: find an unknown Category/Slot/Item in project named: " + kvp.Key);
        currentProjectNode.RemoveChild(kvp.Value); // remove unwillsome node
        ddProject.IsModified = true;
      }

      return onboardslotsAddress;
    }
    
		// 2.1 version modification of var justinserted
    //----------------------
    private static TypeUpdate ResetJustInsertedProperty(XmlNode xDeviceRoot, DevDocument ddProject)
    {
      TypeUpdate _te = TypeUpdate.Null;
      // Every general/justinserted Item anywhere in the document is matched. A value of '1'
      // becomes '0' and marks a minor update; other values stay as they are.
      XmlNodeList xplAll = xDeviceRoot.SelectNodes("//Category[@name='general']/Item[@name='justinserted']");
      foreach (XmlNode xnItemJustInserted in xplAll)
      {
        if (xnItemJustInserted.FirstChild.Value == "1")
        {
          xnItemJustInserted.FirstChild.Value = "0";
          ddProject.IsModified = true;
          _te = TypeUpdate.MinorUpdate;
        }
      }
      return _te;
    }

    //----------------------
    private static TypeUpdate PreMoveInitOpenDataMode(XmlNode xDeviceRoot, DevDocument ddProject)
    {
      // The flag is reset on each call, so Post does nothing unless this run found the tcpip
      // initopendatamode item.
      bMoveInitOpenDataMode = false;
      XmlNode xCategoryTcpip = xDeviceRoot.SelectSingleNode("//Slot[@name='ethernet']//Category[@name='tcpip']");
      if (xCategoryTcpip == null)
        return TypeUpdate.Null;
      xInitOpenDataMode = xCategoryTcpip.SelectSingleNode("./Item[@name='initopendatamode']");
      if (xInitOpenDataMode == null)
        return TypeUpdate.Null;
      xChannleToInit = xCategoryTcpip.SelectSingleNode("./Item[@name='channletoinit']");
      xTelegramReadingTimeout = xCategoryTcpip.SelectSingleNode("./Item[@name='telegramreadingtimeout']");
      // Finding the item is enough to report a minor update, even if Post later finds no target
      // category.
      bMoveInitOpenDataMode = true;
      return TypeUpdate.MinorUpdate;
    }

    //----------------------
    private static TypeUpdate PostMoveInitOpenDataMode(XmlNode xDeviceRoot, DevDocument ddProject)
    {
      if (!bMoveInitOpenDataMode)
        return TypeUpdate.Null;
      // The values stored before the walk are copied as text into the same-named items under the
      // http slot's opendatamode category. A missing category still reports a minor update.
      XmlNode xCategoryOpendatamode = xDeviceRoot.SelectSingleNode("//Slot[@name='http']//Category[@name='opendatamode']");
      if (xCategoryOpendatamode == null)
        return TypeUpdate.MinorUpdate;
      XmlNode xItemInitOpenDataMode = xCategoryOpendatamode.SelectSingleNode("./Item[@name='initopendatamode']");
      if (xInitOpenDataMode == null)
        return TypeUpdate.MinorUpdate;
      xItemInitOpenDataMode.FirstChild.Value = xInitOpenDataMode.FirstChild.Value;
      xItemInitOpenDataMode = xCategoryOpendatamode.SelectSingleNode("./Item[@name='channletoinit']");
      xItemInitOpenDataMode.FirstChild.Value = xChannleToInit.FirstChild.Value;
      xItemInitOpenDataMode = xCategoryOpendatamode.SelectSingleNode("./Item[@name='telegramreadingtimeout']");
      xItemInitOpenDataMode.FirstChild.Value = xTelegramReadingTimeout.FirstChild.Value;
      return TypeUpdate.MinorUpdate;
    }

    //----------------------
    private static TypeUpdate RenameRIOExpansionModule(XmlNode xDeviceRoot, DevDocument ddProject)
    {
      TypeUpdate _te = TypeUpdate.Null;
      // Selects the named Objects in the expansion slot of one controller type. The [@name!='']
      // filter is what later skips cleared modules.
      XmlNodeList xmlModule = xDeviceRoot.SelectNodes("//Object[@name='pcd3.controllerethernetrio.pcd3t660']//Slot[@name='expansion']/Object[@name!='']");
      for (int i = 0; i < xmlModule.Count; i++)
      {
        XmlNode slot = xmlModule[i];

        if (slot.OwnerDocument != null)
        {
          XmlAttribute modName = slot.Attributes[csName];
          string value = modName.Value;
          switch (value)
          {
            // Three names are renamed in place with their children kept, which raises at most a
            // minor update.
            case "pcd3.expansionmodule.pcd3c100":  // replace name attribut in Module Object

              modName.Value = "pcd3.rioexpansionmodule.pcd3c100";
              ddProject.IsModified = true;
              if (_te != TypeUpdate.MajorUpdate)
                _te = TypeUpdate.MinorUpdate;
              break;

            case "pcd3.expansionmodule.pcd3c110":  // replace name attribut in Module Object
              modName.Value = "pcd3.rioexpansionmodule.pcd3c110";
              ddProject.IsModified = true;
              if (_te != TypeUpdate.MajorUpdate)
                _te = TypeUpdate.MinorUpdate;
              break;

            case "pcd3.expansionmodule.pcd3c200":  // replace name attribut in Module Object
              modName.Value = "pcd3.rioexpansionmodule.pcd3c200";
              ddProject.IsModified = true;
              if (_te != TypeUpdate.MajorUpdate)
                _te = TypeUpdate.MinorUpdate;
              break;

            // These three are cleared: RemoveAll drops children and attributes, and the name
            // attribute is put back empty. This leaves an empty slot that the later walk may fill
            // from its Default, and counts as a major update.
            case "pcd2.expansionmodule.pcd2c2000":  // clean attributes out of Name, remove all children!
            case "pcd2.expansionmodule.pcd2c100":  // clean attributes out of Name, remove all children!
            case "pcd2.expansionmodule.pcd2c150":  // clean attributes out of Name, remove all children!
              slot.RemoveAll();
              modName.Value = string.Empty;
              slot.Attributes.Append(modName);
              ddProject.IsModified = true;
              _te = TypeUpdate.MajorUpdate;
              // The cleared Object no longer matches the query, so the list is rebuilt and i is
              // stepped back to read the item that moved into this index. With three matches and
              // index 0 cleared, the new list has two, and the next pass reads its index 0.
              xmlModule = xDeviceRoot.SelectNodes("//Object[@name='pcd3.controllerethernetrio.pcd3t660']//Slot[@name='expansion']/Object[@name!='']");
              i--;
              break;

            default:
              break;
          }
        }
      }
      return _te;
    }
  }//end of DevDocUpdate
}
