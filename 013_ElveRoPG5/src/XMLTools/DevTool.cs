using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using ElveRo.PG5.IOMap;
using ElveRo.PG5.Messages;
using ElveRo.PG5.SymbolDefinitionBuilder;

namespace ElveRo.PG5.XMLTools
{
	/// <summary>
	/// Reads and writes the device tree of a device configuration (the &lt;Object&gt; element under
	/// &lt;LanverexObjectData&gt;), set in xDeviceRoot before use:
	/// <code>
	/// Object name="family.category.object" [idobject]
	///   SlotList / Category name / Slot name [baseaddress] [visible]
	///     Object name (empty when the slot is empty) [idobject]
	///       PropertyList / Category name / Item name = value
	///       Label / PropertyList
	///       SlotList ...
	/// </code>
	/// A slot is named by its slot category and its name ("onboardslots", "slot0"), or by its full path
	/// "onboardslots.slot0" that goes on through the slots of the objects in it ("onboardslots.slot0.slots.slot1").
	/// The device's own properties are those of the object in the slot "this.this".
	/// </summary>
	public static class DevTool
	{
		public static TraceSwitch DevToolSwitch = new TraceSwitch("DevToolSwitch", "XML device tools trace switch");

		/// <summary>Device element the methods work on.</summary>
		public static XmlElement xDeviceRoot;

		/// <summary>Message given by CheckPowerConsumption for a slot past the power the device supplies.</summary>
		private const string sMSG_POWERCONSUMPTION = "ER_0100";

		private const string sSLOTCAT_EXPANSION = "slots";
		private const string sSLOT_EXPANSION = "expansion";
		private const string sATTRIBUTE_OBJECTID = "idobject";

		#region XPath and value helpers

		private static string Literal(string sValue)
		{
			if (sValue == null) return "''";
			if (sValue.IndexOf('\'') < 0) return "'" + sValue + "'";
			if (sValue.IndexOf('"') < 0) return "\"" + sValue + "\"";
			return "concat('" + sValue.Replace("'", "',\"'\",'") + "')";
		}

		private static string NameOf(XmlNode node)
		{
			XmlAttribute attribute = node?.Attributes?["name"];
			return attribute == null ? string.Empty : attribute.Value;
		}

		private static bool IsTrue(string sValue)
		{
			return sValue == "1" || string.Equals(sValue, "true", StringComparison.OrdinalIgnoreCase);
		}

		private static int ToInt(string sValue)
		{
			int iValue;
			return int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : 0;
		}

		private static uint ToUInt(string sValue)
		{
			uint uiValue;
			return uint.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out uiValue) ? uiValue : 0;
		}

		private static XmlNode FindSlot(XmlNode xObject, string sSlotCategory, string sSlot)
		{
			if (xObject == null)
				return null;
			return xObject.SelectSingleNode(string.Format("SlotList/Category[@name={0}]/Slot[@name={1}]", Literal(sSlotCategory), Literal(sSlot)));
		}

		/// <summary>Object reached by the first iCount parts (pairs of category and slot) of a full path.</summary>
		private static XmlNode FindObject(string[] parts, int iCount)
		{
			XmlNode xObject = xDeviceRoot;
			for (int i = 0; i + 1 < iCount && xObject != null; i += 2)
				xObject = GetObjectFromSlot(FindSlot(xObject, parts[i], parts[i + 1]));
			return xObject;
		}

		/// <summary>Property item of the object in a slot; "category.property" or a property name of any category.</summary>
		private static XmlNode FindItemInSlot(XmlNode xSlot, string sProperty)
		{
			XmlNode xPropertyList = GetPropertyListFromSlot(xSlot);
			if (xPropertyList == null || string.IsNullOrEmpty(sProperty))
				return null;
			int iDot = sProperty.IndexOf('.');
			if (iDot > 0)
				return xPropertyList.SelectSingleNode(string.Format("Category[@name={0}]/Item[@name={1}]",
					Literal(sProperty.Substring(0, iDot)), Literal(sProperty.Substring(iDot + 1))));
			return xPropertyList.SelectSingleNode(string.Format("Category/Item[@name={0}]", Literal(sProperty)));
		}

		private static XmlNode FindItem(string sSlotCategory, string sSlot, string sCategory, string sProperty)
		{
			return FindItemInSlot(GetSlotObject(sSlotCategory, sSlot), sCategory + "." + sProperty);
		}

		/// <summary>The slots of the device and of the objects in them, depth first.</summary>
		private static IEnumerable<XmlNode> AllSlots(XmlNode xObject)
		{
			if (xObject == null)
				yield break;
			foreach (XmlNode xSlot in xObject.SelectNodes("SlotList/Category/Slot"))
			{
				yield return xSlot;
				foreach (XmlNode xSubSlot in AllSlots(GetObjectFromSlot(xSlot)))
					yield return xSubSlot;
			}
		}

		#endregion

		#region Slots

		/// <summary>Slot node of the device, by slot category and slot name.</summary>
		public static XmlNode GetSlotObject(string sSlotCategory, string sSlot)
		{
			return FindSlot(xDeviceRoot, sSlotCategory, sSlot);
		}

		/// <summary>Slot node by full path ("onboardslots.slot0.slots.slot1").</summary>
		public static XmlNode GetSlotObject(string sSlotFullPath)
		{
			if (string.IsNullOrEmpty(sSlotFullPath))
				return null;
			string[] parts = sSlotFullPath.Split('.');
			if (parts.Length % 2 != 0)
				return null;
			return FindSlot(FindObject(parts, parts.Length - 2), parts[parts.Length - 2], parts[parts.Length - 1]);
		}

		/// <summary>Slots of a slot category, by its full path ("onboardslots", "onboardslots.slot0.slots").</summary>
		public static XmlNodeList GetSlotList(string sSlotCategoryFullPath)
		{
			string[] parts = (sSlotCategoryFullPath ?? string.Empty).Split('.');
			XmlNode xObject = parts.Length % 2 == 1 ? FindObject(parts, parts.Length - 1) : null;
			if (xObject == null)
				return new XmlDocument().ChildNodes;
			return xObject.SelectNodes(string.Format("SlotList/Category[@name={0}]/Slot", Literal(parts[parts.Length - 1])));
		}

		/// <summary>Name of the object in a slot: "" when the slot is empty, null when there is no such slot.</summary>
		public static string GetSlotContents(string sSlotFullPath)
		{
			XmlNode xSlot = GetSlotObject(sSlotFullPath);
			return xSlot == null ? null : GetObjectNameFromSlot(xSlot);
		}

		public static XmlNodeList GetSlotCategoryList()
		{
			return xDeviceRoot.SelectNodes("SlotList/Category");
		}

		public static string GetSlotCategoryNameFromSlotCategory(XmlNode xSlotCategory)
		{
			return NameOf(xSlotCategory);
		}

		public static string GetSlotNameFromSlot(XmlNode xSlot)
		{
			return NameOf(xSlot);
		}

		/// <summary>Name of the object in the slot, "" when empty.</summary>
		public static string GetObjectNameFromSlot(XmlNode xSlot)
		{
			return NameOf(GetObjectFromSlot(xSlot));
		}

		public static XmlNode GetObjectFromSlot(XmlNode xSlot)
		{
			return xSlot?.SelectSingleNode("Object");
		}

		public static XmlNode GetPropertyListFromSlot(XmlNode xSlot)
		{
			return xSlot?.SelectSingleNode("Object/PropertyList");
		}

		/// <summary>Label node of the object in a slot of the device.</summary>
		public static XmlNode GetLabelNode(string sSlotCategory, string sSlot)
		{
			return GetSlotObject(sSlotCategory, sSlot)?.SelectSingleNode("Object/Label");
		}

		/// <summary>Name of the object whose slot list holds the slot.</summary>
		public static string GetObjectThatContainsSlotFromSlot(XmlNode xSlot)
		{
			return NameOf(xSlot?.ParentNode?.ParentNode?.ParentNode);
		}

		/// <summary>Full path of a slot node, from the device down.</summary>
		public static string GetSlotFullPathFromSlotNode(XmlNode xSlot)
		{
			List<string> parts = new List<string>();
			while (xSlot != null && xSlot.Name == "Slot")
			{
				parts.Insert(0, NameOf(xSlot));
				parts.Insert(0, NameOf(xSlot.ParentNode));
				XmlNode xObject = xSlot.ParentNode?.ParentNode?.ParentNode;
				if (xObject == null || xObject == xDeviceRoot)
					break;
				xSlot = xObject.ParentNode;
			}
			return string.Join(".", parts.ToArray());
		}

		/// <summary>"category.slot" of the slot within the object that holds it: the last two parts of a full path.</summary>
		public static string GetSlotPathFromSlotFullPath(string sSlotFullPath)
		{
			string[] parts = sSlotFullPath.Split('.');
			return parts.Length < 2 ? string.Empty : parts[parts.Length - 2] + "." + parts[parts.Length - 1];
		}

		public static string GetSlotCategoryFromSlotFullPath(string sSlotFullPath)
		{
			string[] parts = (sSlotFullPath ?? string.Empty).Split('.');
			return parts.Length < 2 ? string.Empty : parts[parts.Length - 2];
		}

		public static string GetSlotFromSlotFullPath(string sSlotFullPath)
		{
			string[] parts = (sSlotFullPath ?? string.Empty).Split('.');
			return parts.Length < 2 ? string.Empty : parts[parts.Length - 1];
		}

		/// <summary>
		/// Follows the chain of expansion slots ("slots.expansion") from the device to the last one that exists,
		/// the slot of the last expansion module that has no expansion slot itself, or the first empty one.
		/// </summary>
		public static string GetLastExpansionSlotFullPath()
		{
			string sPath = sSLOTCAT_EXPANSION + "." + sSLOT_EXPANSION;
			XmlNode xSlot = GetSlotObject(sPath);
			if (xSlot == null)
				return string.Empty;
			while (true)
			{
				XmlNode xNext = FindSlot(GetObjectFromSlot(xSlot), sSLOTCAT_EXPANSION, sSLOT_EXPANSION);
				if (string.IsNullOrEmpty(GetObjectNameFromSlot(xSlot)) || xNext == null)
					return sPath;
				sPath += "." + sSLOTCAT_EXPANSION + "." + sSLOT_EXPANSION;
				xSlot = xNext;
			}
		}

		/// <summary>Adds the names of the expansion modules plugged in the expansion slots under an object.</summary>
		public static void GetExpansionInExpansion(XmlNode xObject, ref ArrayList objectNames)
		{
			XmlNode xSlot = FindSlot(xObject, sSLOTCAT_EXPANSION, sSLOT_EXPANSION);
			string sName = GetObjectNameFromSlot(xSlot);
			if (string.IsNullOrEmpty(sName))
				return;
			objectNames.Add(sName);
			GetExpansionInExpansion(GetObjectFromSlot(xSlot), ref objectNames);
		}

		#endregion

		#region Properties of a slot given by category and name

		/// <returns>The value, or "" when the property is not defined.</returns>
		public static string GetStringProperty(string sSlotCategory, string sSlot, string sCategory, string sProperty)
		{
			XmlNode xItem = FindItem(sSlotCategory, sSlot, sCategory, sProperty);
			if (xItem == null)
			{
				Trace.WriteLineIf(DevToolSwitch.TraceInfo, string.Format("Info : property '{0}.{1}' not found in slot '{2}.{3}'.", sCategory, sProperty, sSlotCategory, sSlot));
				return string.Empty;
			}
			return xItem.InnerText;
		}

		/// <returns>False when the property is not defined.</returns>
		public static bool SetStringProperty(string sSlotCategory, string sSlot, string sCategory, string sProperty, string sValue)
		{
			XmlNode xItem = FindItem(sSlotCategory, sSlot, sCategory, sProperty);
			if (xItem == null)
			{
				Trace.WriteLineIf(DevToolSwitch.TraceWarning, string.Format("Warning : property '{0}.{1}' not found in slot '{2}.{3}'.", sCategory, sProperty, sSlotCategory, sSlot));
				return false;
			}
			xItem.InnerText = sValue ?? string.Empty;
			return true;
		}

		public static bool GetBoolProperty(string sSlotCategory, string sSlot, string sCategory, string sProperty)
		{
			return IsTrue(GetStringProperty(sSlotCategory, sSlot, sCategory, sProperty));
		}

		public static bool SetBoolProperty(string sSlotCategory, string sSlot, string sCategory, string sProperty, bool bValue)
		{
			return SetStringProperty(sSlotCategory, sSlot, sCategory, sProperty, bValue ? "1" : "0");
		}

		public static int GetIntProperty(string sSlotCategory, string sSlot, string sCategory, string sProperty)
		{
			return ToInt(GetStringProperty(sSlotCategory, sSlot, sCategory, sProperty));
		}

		/// <summary>As GetBoolProperty; with an empty slot name, true if the property is set in any slot of the category.</summary>
		public static bool GetBoolPropertiesEx(string sSlotCategory, string sSlot, string sCategory, string sProperty)
		{
			if (!string.IsNullOrEmpty(sSlot))
				return GetBoolProperty(sSlotCategory, sSlot, sCategory, sProperty);
			foreach (XmlNode xSlot in GetSlotList(sSlotCategory))
				if (IsTrue(FindItemInSlot(xSlot, sCategory + "." + sProperty)?.InnerText))
					return true;
			return false;
		}

		public static bool IsPropertyDefined(string sSlotCategory, string sSlot, string sCategory, string sProperty)
		{
			return FindItem(sSlotCategory, sSlot, sCategory, sProperty) != null;
		}

		public static bool IsPropertyCategoryDefined(string sSlotCategory, string sSlot, string sCategory)
		{
			XmlNode xPropertyList = GetPropertyListFromSlot(GetSlotObject(sSlotCategory, sSlot));
			return xPropertyList?.SelectSingleNode(string.Format("Category[@name={0}]", Literal(sCategory))) != null;
		}

		#endregion

		#region Properties of a slot node

		/// <returns>The value of "category.property" or of a property name, "" when not defined.</returns>
		public static string GetPropertyValueStringFromSlot(XmlNode xSlot, string sProperty)
		{
			XmlNode xItem = FindItemInSlot(xSlot, sProperty);
			return xItem == null ? string.Empty : xItem.InnerText;
		}

		public static bool GetPropertyValueBoolFromSlot(XmlNode xSlot, string sProperty)
		{
			return IsTrue(GetPropertyValueStringFromSlot(xSlot, sProperty));
		}

		public static int GetPropertyValueIntFromSlot(XmlNode xSlot, string sProperty)
		{
			return ToInt(GetPropertyValueStringFromSlot(xSlot, sProperty));
		}

		public static bool SetPropertyValueStringOfSlot(XmlNode xSlot, string sProperty, string sValue)
		{
			XmlNode xItem = FindItemInSlot(xSlot, sProperty);
			if (xItem == null)
				return false;
			xItem.InnerText = sValue ?? string.Empty;
			return true;
		}

		public static bool SetPropertyValueIntOfSlot(XmlNode xSlot, string sProperty, int iValue)
		{
			return SetPropertyValueStringOfSlot(xSlot, sProperty, iValue.ToString(CultureInfo.InvariantCulture));
		}

		public static bool IsPropertyDefinedInSlot(XmlNode xSlot, string sProperty)
		{
			return FindItemInSlot(xSlot, sProperty) != null;
		}

		#endregion

		#region Device

		/// <summary>Full object name of the device ("pcd3.controller.pcd3m5540").</summary>
		public static string GetFullDeviceName()
		{
			return NameOf(xDeviceRoot);
		}

		/// <summary>Type of the device, the last part of its name ("pcd3m5540").</summary>
		public static string GetDeviceName()
		{
			string[] parts = GetFullDeviceName().Split('.');
			return parts[parts.Length - 1];
		}

		/// <summary>Category of the device, the middle part of its name ("controller").</summary>
		public static string GetDeviceCategory()
		{
			string[] parts = GetFullDeviceName().Split('.');
			return parts.Length == 3 ? parts[1] : string.Empty;
		}

		public static bool DeviceHasIOModuleDefinedOnboard()
		{
			foreach (XmlNode xSlot in GetSlotList("onboardslots"))
			{
				string sName = GetObjectNameFromSlot(xSlot);
				if (sName.Length > 0 && sName != "reserved")
					return true;
			}
			return false;
		}

		public static bool DeviceHasExpansionModuleDefined()
		{
			return !string.IsNullOrEmpty(GetSlotContents(sSLOTCAT_EXPANSION + "." + sSLOT_EXPANSION));
		}

		/// <summary>
		/// Label types of the device: the families ("pcd2", "pcd3") of the modules that have a label, separated by ';'.
		/// </summary>
		public static string GetLabelTypes()
		{
			List<string> types = new List<string>();
			foreach (XmlNode xSlot in AllSlots(xDeviceRoot))
			{
				XmlNode xObject = GetObjectFromSlot(xSlot);
				if (xObject?.SelectSingleNode("Label") == null)
					continue;
				string sFamily = NameOf(xObject).Split('.')[0];
				if (sFamily.Length > 0 && !types.Contains(sFamily))
					types.Add(sFamily);
			}
			// a PCD1's label heads the labels of its PCD2 modules: the two are one type ("pcd1__pcd2")
			if (types.Remove("pcd1"))
			{
				int iPCD2 = types.IndexOf("pcd2");
				if (iPCD2 < 0)
					types.Insert(0, "pcd1__pcd2");
				else
					types[iPCD2] = "pcd1__pcd2";
			}
			return string.Join(";", types.ToArray());
		}

		/// <summary>The first communication slot with serial S-Bus PGU enabled: port, baud rate and mode; port -1 when none.</summary>
		public static bool GetSBusInfo(out int iPort, out uint uiBaudRate, out string sMode)
		{
			return GetFirstEnabledPort("enabledserialsbus", "port", out iPort, out uiBaudRate, out sMode);
		}

		/// <summary>The first communication slot with a modem enabled: port, baud rate and mode; port -1 when none.</summary>
		public static bool GetModemInfo(out int iPort, out uint uiBaudRate, out string sMode)
		{
			return GetFirstEnabledPort("enabledmodem", "portmodem", out iPort, out uiBaudRate, out sMode);
		}

		private static bool GetFirstEnabledPort(string sEnabledProperty, string sPortProperty, out int iPort, out uint uiBaudRate, out string sMode)
		{
			foreach (XmlNode xSlot in GetSlotList("onboardcomms"))
			{
				if (GetPropertyValueBoolFromSlot(xSlot, sEnabledProperty))
				{
					iPort = GetPropertyValueIntFromSlot(xSlot, sPortProperty);
					uiBaudRate = ToUInt(GetPropertyValueStringFromSlot(xSlot, "baudrateserialsbus"));
					sMode = GetPropertyValueStringFromSlot(xSlot, "mode");
					return true;
				}
			}
			iPort = -1;
			uiBaudRate = 0;
			sMode = string.Empty;
			return false;
		}

		/// <summary>Settings of the first and second communication slots with TCP/IP enabled.</summary>
		public static void GetIPInfo(out uint uiNode, out uint uiChannel, out string sIPAddress, out string sSubnetMask, out string sDefaultRouter,
			out bool bSecondIPModuleEnabled, out uint uiNode2, out uint uiChannel2, out string sIPAddress2, out string sSubnetMask2, out string sDefaultRouter2)
		{
			List<XmlNode> ipSlots = new List<XmlNode>();
			foreach (XmlNode xSlot in GetSlotList("onboardcomms"))
				if (GetPropertyValueBoolFromSlot(xSlot, "enabledtcpip"))
					ipSlots.Add(xSlot);
			XmlNode xFirst = ipSlots.Count > 0 ? ipSlots[0] : null;
			XmlNode xSecond = ipSlots.Count > 1 ? ipSlots[1] : null;
			uiNode = ToUInt(GetPropertyValueStringFromSlot(xFirst, "ipnode"));
			uiChannel = ToUInt(GetPropertyValueStringFromSlot(xFirst, "channel"));
			sIPAddress = GetPropertyValueStringFromSlot(xFirst, "ipaddress");
			sSubnetMask = GetPropertyValueStringFromSlot(xFirst, "subnetmask");
			sDefaultRouter = GetPropertyValueStringFromSlot(xFirst, "defaultrouter");
			bSecondIPModuleEnabled = xSecond != null;
			uiNode2 = ToUInt(GetPropertyValueStringFromSlot(xSecond, "ipnode"));
			uiChannel2 = ToUInt(GetPropertyValueStringFromSlot(xSecond, "channel"));
			sIPAddress2 = GetPropertyValueStringFromSlot(xSecond, "ipaddress");
			sSubnetMask2 = GetPropertyValueStringFromSlot(xSecond, "subnetmask");
			sDefaultRouter2 = GetPropertyValueStringFromSlot(xSecond, "defaultrouter");
		}

		/// <summary>
		/// Open Data Mode of the serial ports 0 and 1 (properties "initopendatamode"/"timeoutopendatamode" of the
		/// communication slot of the port); false when the device has none.
		/// </summary>
		public static bool GetOpenDataModeInfo(out bool bInit, out uint uiTimeout, out bool bInit2, out uint uiTimeout2)
		{
			bInit = bInit2 = false;
			uiTimeout = uiTimeout2 = 0;
			bool bDefined = false;
			foreach (XmlNode xSlot in GetSlotList("onboardcomms"))
			{
				if (!IsPropertyDefinedInSlot(xSlot, "initopendatamode"))
					continue;
				bDefined = true;
				bool bSlotInit = GetPropertyValueBoolFromSlot(xSlot, "initopendatamode");
				uint uiSlotTimeout = ToUInt(GetPropertyValueStringFromSlot(xSlot, "timeoutopendatamode"));
				if (GetPropertyValueIntFromSlot(xSlot, "port") == 1)
				{
					bInit2 = bSlotInit;
					uiTimeout2 = uiSlotTimeout;
				}
				else
				{
					bInit = bSlotInit;
					uiTimeout = uiSlotTimeout;
				}
			}
			return bDefined;
		}

		#endregion

		#region Object IDs

		/// <summary>Next free object ID of a device file: one more than the highest "idobject" under the node.</summary>
		public static string GetNextObjectID(XmlNode xLanverexObjectData)
		{
			int iMax = 0;
			if (xLanverexObjectData != null)
				foreach (XmlNode xObject in xLanverexObjectData.SelectNodes("descendant-or-self::Object[@" + sATTRIBUTE_OBJECTID + "]"))
					iMax = Math.Max(iMax, ToInt(xObject.Attributes[sATTRIBUTE_OBJECTID].Value));
			return (iMax + 1).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Object ID of an object node; if it has none and bCreate is set, it gets the next free ID of
		/// xRoot (by default its whole document).
		/// </summary>
		public static string GetObjectId(XmlNode xRoot, XmlNode xObject, bool bCreate)
		{
			XmlElement xElement = xObject as XmlElement;
			if (xElement == null)
				return null;
			if (xElement.HasAttribute(sATTRIBUTE_OBJECTID))
				return xElement.GetAttribute(sATTRIBUTE_OBJECTID);
			if (!bCreate)
				return null;
			string sID = GetNextObjectID(xRoot ?? xElement.OwnerDocument.DocumentElement);
			xElement.SetAttribute(sATTRIBUTE_OBJECTID, sID);
			return sID;
		}

		public static string GetObjectIdFromSlot(XmlNode xRoot, XmlNode xSlot, bool bCreate)
		{
			return GetObjectId(xRoot, GetObjectFromSlot(xSlot), bCreate);
		}

		/// <summary>Sets (or with a null ID removes) the object ID of an object node.</summary>
		public static void SetObjectId(XmlNode xRoot, XmlNode xObject, string sObjectID)
		{
			XmlElement xElement = xObject as XmlElement;
			if (xElement == null)
				return;
			if (sObjectID == null)
				xElement.RemoveAttribute(sATTRIBUTE_OBJECTID);
			else
				xElement.SetAttribute(sATTRIBUTE_OBJECTID, sObjectID);
		}

		public static XmlNode GetObjectFromObjectId(XmlNode xRoot, string sObjectID)
		{
			if (xRoot == null || sObjectID == null)
				return null;
			return xRoot.SelectSingleNode(string.Format("descendant-or-self::Object[@{0}={1}]", sATTRIBUTE_OBJECTID, Literal(sObjectID)));
		}

		#endregion

		#region I/O

		/// <summary>
		/// An I/O slot is one with a base address. The count is that of the enabled media mappings of its module
		/// that carry inputs into the media ("peripheraltomedia").
		/// </summary>
		public static bool IsIOSlot(XmlNode xSlot, out int iNrOfInputTransferFunction)
		{
			iNrOfInputTransferFunction = 0;
			XmlElement xSlotElement = xSlot as XmlElement;
			if (xSlotElement == null || !xSlotElement.HasAttribute("baseaddress"))
				return false;
			for (int i = 0; IsPropertyDefinedInSlot(xSlot, "enabledmediamapping" + i); i++)
				if (GetPropertyValueBoolFromSlot(xSlot, "enabledmediamapping" + i) &&
					GetPropertyValueStringFromSlot(xSlot, "directionmediamapping" + i) == "peripheraltomedia")
					iNrOfInputTransferFunction++;
			return true;
		}

		/// <summary>
		/// Symbols of a symbol list property: name, address and comment separated by tabs, three by three.
		/// </summary>
		private static string[] SymbolNames(string sSymbols)
		{
			string[] fields = (sSymbols ?? string.Empty).Split('\t');
			if (fields.Length % 3 != 0)
				return new string[0];
			string[] names = new string[fields.Length / 3];
			for (int i = 0; i < names.Length; i++)
				names[i] = fields[i * 3];
			return names;
		}

		/// <summary>Puts the slot number in the "SlotN" part of the names of the slot's I/O symbols.</summary>
		public static void UpdateIOSymbolNames(XmlNode xSlot, int iSlotNumber)
		{
			XmlNode xPropertyList = GetPropertyListFromSlot(xSlot);
			if (xPropertyList == null)
				return;
			foreach (XmlNode xItem in xPropertyList.SelectNodes("Category/Item[starts-with(@name,'registersymbols') or starts-with(@name,'flagsymbols')]"))
			{
				string[] fields = xItem.InnerText.Split('\t');
				if (fields.Length % 3 != 0)
					continue;
				for (int i = 0; i < fields.Length; i += 3)
					fields[i] = Regex.Replace(fields[i], @"Slot\d+", "Slot" + iSlotNumber.ToString(CultureInfo.InvariantCulture));
				xItem.InnerText = string.Join("\t", fields);
			}
		}

		/// <summary>Full path of the slot whose symbol list properties (names starting with one of sPropertyNames) hold the symbol.</summary>
		public static string GetSlotWhereIOSymbolIsDefined(string sIOSymbolName, string[] sPropertyNames)
		{
			foreach (XmlNode xSlot in AllSlots(xDeviceRoot))
			{
				XmlNode xPropertyList = GetPropertyListFromSlot(xSlot);
				if (xPropertyList == null)
					continue;
				foreach (XmlNode xItem in xPropertyList.SelectNodes("Category/Item"))
				{
					string sName = NameOf(xItem);
					foreach (string sPropertyName in sPropertyNames)
						if (sName.StartsWith(sPropertyName) && Array.IndexOf(SymbolNames(xItem.InnerText), sIOSymbolName) >= 0)
							return GetSlotFullPathFromSlotNode(xSlot);
				}
			}
			return null;
		}

		/// <summary>
		/// The enabled media mappings of the modules of the device: for each i, the properties
		/// enabledmediamapping{i}, directionmediamapping{i} ("peripheraltomedia" for inputs), typemedia{i},
		/// addressmedia{i}, numbermedia{i}, rangemedia{i}, addressslavemedia{i} and updateintervalmedia{i}.
		/// </summary>
		public static List<IOMapping> GetIOMappings()
		{
			List<IOMapping> mappings = new List<IOMapping>();
			foreach (XmlNode xSlot in AllSlots(xDeviceRoot))
			{
				for (int i = 0; IsPropertyDefinedInSlot(xSlot, "enabledmediamapping" + i); i++)
				{
					if (!GetPropertyValueBoolFromSlot(xSlot, "enabledmediamapping" + i))
						continue;
					IOMapping mapping = new IOMapping();
					mapping.SlotPath = GetSlotFullPathFromSlotNode(xSlot);
					mapping.ModuleName = GetObjectNameFromSlot(xSlot);
					mapping.ModuleID = GetObjectIdFromSlot(null, xSlot, false);
					mapping.IsInput = GetPropertyValueStringFromSlot(xSlot, "directionmediamapping" + i) == "peripheraltomedia";
					mapping.MediaType = GetPropertyValueStringFromSlot(xSlot, "typemedia" + i) == "flag" ? SymbolType.Flag : SymbolType.Register;
					mapping.NumberOfMedia = (ushort)GetPropertyValueIntFromSlot(xSlot, "numbermedia" + i);
					mapping.MediaAddressMaster = GetPropertyValueIntFromSlot(xSlot, "addressmedia" + i);
					mapping.MediaAddressSlave = GetPropertyValueIntFromSlot(xSlot, "addressslavemedia" + i);
					mapping.Range = GetPropertyValueIntFromSlot(xSlot, "rangemedia" + i);
					mapping.UpdateInterval = GetPropertyValueIntFromSlot(xSlot, "updateintervalmedia" + i);
					mappings.Add(mapping);
				}
			}
			return mappings;
		}

		/// <summary>
		/// Adds up the current the modules draw (properties "load5v" and "load24v", mA) slot after slot and
		/// gives an error message for each slot where the sum passes what the device supplies ("supply5v" and
		/// "supply24v" of the device's "this.this" object). The message item is "object/slotcategory.slot" and its
		/// tag the slot node. No supply defined: no check.
		/// </summary>
		public static MessageList CheckPowerConsumption(XmlElement xDevice)
		{
			xDeviceRoot = xDevice;
			MessageList messageList = new MessageList();
			XmlNode xThis = GetSlotObject("this", "this");
			if (!IsPropertyDefinedInSlot(xThis, "supply5v"))
				return messageList;
			CurrentLoad supply = new CurrentLoad(GetPropertyValueIntFromSlot(xThis, "supply5v"), GetPropertyValueIntFromSlot(xThis, "supply24v"));
			CurrentLoad load = new CurrentLoad(0, 0);
			foreach (XmlNode xSlot in AllSlots(xDevice))
			{
				if (xSlot == xThis || string.IsNullOrEmpty(GetObjectNameFromSlot(xSlot)))
					continue;
				load += new CurrentLoad(GetPropertyValueIntFromSlot(xSlot, "load5v"), GetPropertyValueIntFromSlot(xSlot, "load24v"));
				if (load > supply)
					messageList.AddMessage(sMSG_POWERCONSUMPTION,
						string.Format("{0}/{1}.{2}", GetObjectThatContainsSlotFromSlot(xSlot), NameOf(xSlot.ParentNode), NameOf(xSlot)), xSlot);
			}
			return messageList;
		}

		#endregion
	}
}
