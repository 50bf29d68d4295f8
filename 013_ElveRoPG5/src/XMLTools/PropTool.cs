#define TRACE

using System;
using System.Diagnostics;
using System.Xml;

namespace ElveRo.PG5.XMLTools
{
	#region ----- class PropTool -------
	/// <summary>Property tools.</summary>
	///
	/// <remarks>This class contains tools to extract value, range, name or description 
	/// from the loaded property list.</remarks>
	public sealed class PropTool
	{
		#region ----- Attributs -----
		/// <summary>Trace switch</summary>
		public static TraceSwitch PropToolSwitch = new TraceSwitch(
			"PropToolSwitch", "XML Property tools trace switch");
		#endregion
		#region ----- Global variable -----
		/// <summary>The property list root</summary>
		public static XmlElement xPropertiesRoot;
		#endregion
		#region ----- Event -----
		/// <summary>Declare an EventHandler specific to PropTool events, 
		/// so we can pass the custom EventArgs when raising an event.</summary>
		public delegate void PropToolEventHandler(object sender, PropToolEventArgs e);

		/// <summary>PropToolEventArgs argumnet constructor</summary>
		public class PropToolEventArgs : EventArgs
		{
			/// <summary>Creates a new PropToolEventArgs argument</summary>
			/// <param name="xPropertyListRoot">the property list root</param>
			/// <param name="sModifiedPropertyName">the modified property name</param>
			/// <param name="xDeviceRoot">the current device root</param>
			/// <param name="sCurrentSlotCat">the current slot category name</param>
			/// <param name="sCurrentSlot">the current slot name</param>
			/// <param name="sCurrentSlotFullPath">the full path of the current slot name</param>
			public PropToolEventArgs(XmlElement xPropertyListRoot, string sModifiedPropertyName, XmlElement xDeviceRoot, string sCurrentSlotCat, string sCurrentSlot, string sCurrentSlotFullPath)
			{
				this.xPropertyListRoot		= xPropertyListRoot;
				this.sModifiedPropertyName	= sModifiedPropertyName;
				this.xDeviceRoot			= xDeviceRoot; 
				this.sCurrentSlotCat		= sCurrentSlotCat;	
				this.sCurrentSlot			= sCurrentSlot;		
				this.sCurrentSlotFullPath	= sCurrentSlotFullPath;
			}
			
			public XmlElement xPropertyListRoot;
			public string sModifiedPropertyName;
			public XmlElement	xDeviceRoot;
			public string		sCurrentSlotCat;	
			public string		sCurrentSlot;
			public string		sCurrentSlotFullPath;
			public object		eventSpecific;
			public object		value;
		}
		#endregion
		#region ----- XPath helper ----
		/// <summary>Build a quoted XPath string literal from a value</summary>
		/// <param name="sValue">the value</param>
		/// <returns>the XPath literal</returns>
		private static string XPathLiteral(string sValue)
		{
			if (sValue == null) return "''";
			if (sValue.IndexOf('\'') < 0) return "'" + sValue + "'";
			if (sValue.IndexOf('"') < 0) return "\"" + sValue + "\"";
			return "concat('" + sValue.Replace("'", "',\"'\",'") + "')";
		}
		#endregion
		#region ----- Slot name/index functions ----
		/// <summary>Get category name from its description
		/// <param name="sCategoryDesc">category description</param> 
		/// <returns>category name</returns>
		/// </summary>		
		public static string GetCategoryNameFromDescription(string sCategoryDesc)
		{

			string sXPath = string.Format("Category[child::Desc={0}]",XPathLiteral(sCategoryDesc));
			XmlNodeList xnodelist = xPropertiesRoot.SelectNodes(sXPath);
			if (xnodelist.Count == 0)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceError,
					string.Format("Error: no category found with '{0}' as description.",sCategoryDesc));
				return string.Empty;
			}
			if (!((XmlElement)xnodelist[0]).HasAttribute("name"))
			{
				Trace.WriteLineIf(PropToolSwitch.TraceError,
					string.Format("Error: category name not found with '{0}' as description.",sCategoryDesc));
				return string.Empty;
			}
			return xnodelist[0].Attributes["name"].Value;
		}

        /// <summary>Get category name from a property name</summary>
        /// <param name="sPropertyName">property name</param> 
        /// <returns>category name</returns>
        public static string GetCategoryNameFromPropertyName(string sPropertyName)
        {
            XmlNode xPropNode = GetPropertyNode(sPropertyName);
            
            // Property not found
            if (xPropNode == null)
            {
                Trace.WriteLineIf(PropToolSwitch.TraceInfo,
                    string.Format("Info: '{0}' property not found.", sPropertyName));
                return string.Empty;
            }

            XmlNode xCategory = xPropNode.ParentNode;

            // Category not found
            if (xCategory == null)
            {
                Trace.WriteLineIf(PropToolSwitch.TraceInfo,
                    string.Format("Info: category item for '{0}' property not found.", sPropertyName));
                return string.Empty;
            }
            
            // Name not found
            if (!((XmlElement)xCategory).HasAttribute("name"))
            {
                Trace.WriteLineIf(PropToolSwitch.TraceInfo,
                    string.Format("Info: category name for '{0}' property not found.", sPropertyName));
                return string.Empty;
            }
            return xCategory.Attributes["name"].Value;
        }

		/// <summary>Get property node from property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>the property node, or null if not found</returns>
		public static XmlNode GetPropertyNode(string sPropertyName)
		{
			string sXPath = string.Format("Category/Item[@name={0}]",XPathLiteral(sPropertyName));
			XmlNodeList xnodelist = xPropertiesRoot.SelectNodes(sXPath);

            if (xnodelist.Count == 0)
            {
                Trace.WriteLineIf(PropToolSwitch.TraceWarning,
                    string.Format("Warning: property node with the name '{0}' not found.", sPropertyName));
                return null;
            }
            return xnodelist[0];
        }

		/// <summary>Get property string from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="sNodeName">node name</param>
		/// <returns>property string</returns>
		public static string GetPropertyString(string sPropertyName, string sNodeName)
		{
			// Get property node
			XmlNode xPropNode = GetPropertyNode(sPropertyName);

			// Node not found ?
			if (xPropNode == null)
			{
                Trace.WriteLineIf(PropToolSwitch.TraceWarning,
                    string.Format("Warning: property string not found (property node with the name '{0}' not found).", sPropertyName));
				return string.Empty;
			}
			
			// Get property value
			XmlNode xValue = xPropNode.SelectSingleNode(sNodeName);
            if (xValue == null)
            {
                Trace.WriteLineIf(PropToolSwitch.TraceWarning,
                    string.Format("Warning: property string not found (node with the name '{0}' not found).", sNodeName));
                return string.Empty;
            }

            return xValue.InnerText;
        }

        /// <summary>Get the property name for property node</summary>
        /// <param name="xProperty">property node</param> 
        /// <returns>the property name</returns>
        public static string GetPropertyName(XmlNode xProperty)
        {
            if (!((XmlElement)xProperty).HasAttribute("name"))
            {
                Trace.WriteLineIf(PropToolSwitch.TraceWarning,
                    string.Format("Warning: property name not found (attribute not defined)."));
                return string.Empty;
            }
            return xProperty.Attributes["name"].Value;		
        }

		/// <summary>Get property description from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property description</returns>
		public static string GetPropertyDescription(string sPropertyName)
		{
			return GetPropertyString(sPropertyName,"Desc");
		}

		/// <summary>Get property name from its description (without language, only the first!)
		/// <param name="sPropertyDesc">property description</param> 
		/// <returns>property name</returns>
		/// </summary>
		public static string GetPropertyNameFromDescription(string sPropertyDesc)
		{
			XmlNodeList xnodelist = xPropertiesRoot.SelectNodes("Category/Item");

			foreach(XmlNode xnode in xnodelist)
			{
				XmlNode xdesc = xnode.SelectSingleNode("Desc");
				if (xdesc != null && xdesc.InnerText == sPropertyDesc)
				{
					return GetPropertyName(xnode);
				}
			}
            return string.Empty;
		}

        #endregion
        #region ----- Value functions -----

        /// <summary>Get the property value node from a property name</summary>
        /// <param name="sPropertyName">property name</param> 
        /// <returns>Property value node</returns>
        public static XmlNode GetPropertyValueNode(string sPropertyName)
        {
            XmlNode xProperty = GetPropertyNode(sPropertyName);
            if (xProperty == null)
            {
                Trace.WriteLineIf(PropToolSwitch.TraceWarning,
                    string.Format("Warning: property node with the name '{0}' not found.", sPropertyName));
                return null;
            }
            return xProperty.SelectSingleNode("Value");
        }

        /// <summary>Get all properties information string from a property name</summary>
        /// <param name="sPropertyName">property name</param> 
        /// <returns>property informations</returns>
        public static string GetPropertyInfo(string sPropertyName)
        {
            return GetPropertyString(sPropertyName, "Info");
        }

        /// <summary>Check if the property name exist</summary>
        /// <param name="sPropertyName">property name</param> 
        /// <returns>true if property is defined otherwise false</returns>
        public static bool IsPropertyDefined(string sPropertyName)
        {
            string sXPath = string.Format("Category/Item[@name={0}]", XPathLiteral(sPropertyName));
            XmlNode xPropName = xPropertiesRoot.SelectSingleNode(sXPath);
            if (xPropName == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>Check if the property category name exist</summary>
        /// <param name="sPropertyCategoryName">property category name</param> 
        /// <returns>true if property is defined otherwise false</returns>
        public static bool IsPropertyCategoryDefined(string sPropertyCategoryName)
        {
            string sXPath = string.Format("Category[@name={0}]", XPathLiteral(sPropertyCategoryName));
            XmlNode xPropName = xPropertiesRoot.SelectSingleNode(sXPath);
            if (xPropName == null)
            {
                return false;
            }
            return true;
        }


		/// <summary>Get property default string from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property string</returns>
		public static string GetPropertyDefaultString(string sPropertyName)
		{
			return GetPropertyString(sPropertyName,"Default");
		}

		/// <summary>Get property value string from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property string</returns>
        public static string GetPropertyValueString(string sPropertyName)
		{
			return GetPropertyString(sPropertyName,"Value");
		}

		/// <summary>Get property value int from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property int</returns>
		public static int GetPropertyValueInt(string sPropertyName)
		{
			try
			{
				return Convert.ToInt32(GetPropertyValueString(sPropertyName));
			}
			catch
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: int value of property '{0}' not found.", sPropertyName));
			}
			return 0;
		}

		/// <summary>Get property value uint from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property uint</returns>
		public static uint GetPropertyValueUint(string sPropertyName)
		{
			try
			{
				return Convert.ToUInt32(GetPropertyValueString(sPropertyName));
			}
			catch
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: uint value of property '{0}' not found.", sPropertyName));
			}
			return 0;
		}

		/// <summary>Get property value bool from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property bool</returns>
		public static bool GetPropertyValueBool(string sPropertyName)
		{
			string sVal = GetPropertyValueString(sPropertyName);
			return sVal.Length > 0 && sVal != "0";
		}

		/// <summary>Get property value float from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property float</returns>
		public static float GetPropertyValueFloat(string sPropertyName)
		{
			try
			{
				return Convert.ToSingle(GetPropertyValueString(sPropertyName),LanverexLib.CultureInfoGB);
			}
			catch
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: float value of property '{0}' not found.", sPropertyName));
			}
			return 0;
		}

		/// <summary>Get property value uint pair from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property uint pair</returns>
		public static uint [] GetPropertyValueUintPair(string sPropertyName)
		{
			char [] cSeparator = null;
			string sVal = GetPropertyValueString(sPropertyName);

			// Search Uint pair definition
			string sXPath = string.Format("Category/Item[@name={0}]/Settings",XPathLiteral(sPropertyName));
			XmlNode xnode = xPropertiesRoot.SelectSingleNode(sXPath);
			if (xnode == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: uint pair value of property '{0}' not found (settings not found).", sPropertyName));
				return null;
			}

			if (!((XmlElement)xnode).HasAttribute("separator"))
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: uint pair value of property '{0}' not found (separator not found).", sPropertyName));
				return null;
			}

			cSeparator = xnode.Attributes["separator"].Value.ToCharArray();

			// Get values from a string
			CustomDataType.UintPair upValue;
            if (!string.IsNullOrEmpty(sVal) && cSeparator != null)
			{
				upValue = new CustomDataType.UintPair(cSeparator);
				try 
				{
					return upValue.GetValuesFromString(sVal); 
				} 
				catch
				{
					Trace.WriteLineIf(PropToolSwitch.TraceWarning,
						string.Format("Warning: uint pair value of property '{0}' not found (get value from string).", sPropertyName));
					return null;
				}
			}
			Trace.WriteLineIf(PropToolSwitch.TraceWarning,
				string.Format("Warning: uint pair value of property '{0}' not found (value or separator not found).", sPropertyName));
			return null;
		}

		/// <summary>Get a property float array from property name.
		/// Values are separated with semicolon.</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property values</returns>
		public static float[] GetPropertyValuesFloatArray(string sPropertyName)
		{
			string[] sValues;
			try
			{
				sValues = GetPropertyValueString(sPropertyName).Split(';');
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: Unable to get the float array '{0}' ({1}).",sPropertyName,e.ToString()));
				return null;
			}

			System.Collections.Generic.List<float> fValues = new System.Collections.Generic.List<float>();

			float fVal;
			for (int i = 0; i < sValues.Length; i++)
			{
				try
				{
					fVal = Convert.ToSingle(sValues[i], LanverexLib.CultureInfoGB);
					fValues.Add(fVal);
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(PropToolSwitch.TraceWarning,
						string.Format("Warning: Unable to get the float array '{0}' ({1}).",sPropertyName,e.ToString()));
					return null;
				}
			}
			return fValues.ToArray();
		}

		/// <summary>Get a string list values from a property name</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <returns>property value list</returns>
		public static string[] GetStringListValues(string sPropertyName)
		{
			System.Collections.Generic.List<string> sValues = new System.Collections.Generic.List<string>();

			string sXpath = string.Format("Category/Item[@name={0}]/StringList/StringItem",XPathLiteral(sPropertyName));
			XmlNodeList xlist = xPropertiesRoot.SelectNodes(sXpath);
			
			foreach (XmlNode xnode in xlist)
			{
				if (!((XmlElement)xnode).HasAttribute("value"))
				{
					Trace.WriteLineIf(PropToolSwitch.TraceWarning,
						string.Format("Warning: string list item value not found for '{0}'.",sPropertyName));
					continue;
				}
				sValues.Add(xnode.Attributes["value"].Value);
			}
			return sValues.ToArray();
		}

		/// <summary>Get a description of a string list value</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="sValue">value</param> 
		/// <returns>the description, or null if the value is not found</returns>
		public static string GetStringListedValue(string sPropertyName, string sValue)
		{
			string sXpath = string.Format("Category/Item[@name={0}]/StringList/StringItem[@value={1}]",
				XPathLiteral(sPropertyName), XPathLiteral(sValue));
			XmlNode xnode = xPropertiesRoot.SelectSingleNode(sXpath);
			if (xnode == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: string list item not found for '{0}' -> '{1}'.",sPropertyName,sValue));
				return null;
			}
			return xnode.FirstChild.InnerText;
		}

		/// <summary>Check if the value is in string liste of the property</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="sValue">value</param> 
		/// <returns>true if value is OK otherwise false</returns>
		public static bool IsInStringListValues(string sPropertyName, string sValue)
		{
			string[] sValues = GetStringListValues(sPropertyName);
			foreach (string sVal in sValues)
			{
				if (sVal == sValue) return true;
			}
			return false;
		}

		/// <summary>Check if the value is in the range of the property</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="iValue">value</param> 
		/// <returns>true if value is OK otherwise false</returns>
		public static bool IsIntValueInRange(string sPropertyName, int iValue)
		{
			// Search Int range definition
			string sXPath = string.Format("Category/Item[@name={0}]/Range",XPathLiteral(sPropertyName));
			XmlNode xnode = xPropertiesRoot.SelectSingleNode(sXPath);
			if (xnode == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceInfo,
					string.Format("Info : range not found for property '{0}'.", sPropertyName));
				return true;
			}
			int iminrange = 0;
			bool bminok = false;
			try
			{
				iminrange = int.Parse(xnode.Attributes["min"].Value);
				bminok = true;
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceInfo, string.Format(
					"Info : minimum value not available for property '{0}' ({1}).", sPropertyName,e.Message));
			}
			int imaxrange = 0;
			bool bmaxok = false;
			try
			{
				imaxrange = int.Parse(xnode.Attributes["max"].Value);
				bmaxok = true;
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceInfo, string.Format(
					"Info : maximum value not available for property '{0}' ({1}).", sPropertyName,e.Message));
			}

			bool bInRange = true;
			if (bminok)
			{
				bInRange = iValue >= iminrange;
			}
			if (bmaxok)
			{
				bInRange &= iValue <= imaxrange;
			}
			return bInRange;
		}

		/// <summary>Check if the value is in the range of the property</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="iValue">value</param> 
		/// <returns>true if value is OK otherwise false</returns>
		public static bool IsUintValueInRange(string sPropertyName, uint iValue) 
		{
			return IsIntValueInRange(sPropertyName, (int)iValue);
		}

        #endregion
        #region ----- Compare functions -----

		/// <summary>Compare the value of property with a specific string</summary>
		/// <param name="sPropertyName">property name</param>
		/// <param name="sValue">the string value</param>
		/// <returns>0=same,-1=property value is lower than the string value,+1=property value is higher than the string value</returns>
        public static int CompareProperty(string sPropertyName, string sValue)
        {
            return GetPropertyValueString(sPropertyName).CompareTo(sValue);
        }
        
		/// <summary>Compare the value of property with a specific value</summary>
		/// <param name="sPropertyName">property name</param>
		/// <param name="iValue">the integer value</param>
		/// <returns>difference between the int value and the property value</returns>
        public static int CompareProperty(string sPropertyName, int iValue)
        {
            return iValue - GetPropertyValueInt(sPropertyName);
        }

		/// <summary>Compare the value of property with a specific value</summary>
		/// <param name="sPropertyName">property name</param>
		/// <param name="uValue">the unsigned value</param>
		/// <returns>0=same,-1=property value is lower than the uint value,+1=property value is higher than the uint value</returns>
        public static int CompareProperty(string sPropertyName, uint uValue)
        {
            uint uint_val = GetPropertyValueUint(sPropertyName);

            if (uint_val < uValue) return -1;
            if (uint_val > uValue) return 1;
            return 0;
        }

		/// <summary>Compare the value of property with a specific value</summary>
		/// <param name="sPropertyName">property name</param>
		/// <param name="fValue">the float value</param>
		/// <returns>0=same,-1=property value is lower than the float value,+1=property value is higher than the float value</returns>
        public static int CompareProperty(string sPropertyName, float fValue)
        {
            float float_val = GetPropertyValueFloat(sPropertyName);

            if (float_val < fValue) return -1;
            if (float_val > fValue) return 1;
            return 0;
        }

        #endregion
		#region ----- Readonly functions -----
		
		/// <summary>Get if a read only attribute is defined for the property</summary>
		/// <param name="sPropertyName">property name</param>
		/// <returns>true if read only is defined for the property</returns>
		public static bool GetReadOnlyProperty(string sPropertyName)
		{
			// Get property node
			XmlNode xPropNode = GetPropertyNode(sPropertyName);

			// Node not found ?
			if (xPropNode == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: readonly attribute for the property '{0}' not found (property node not found).", sPropertyName));
					return false;
			}

			if (!((XmlElement)xPropNode).HasAttribute("ro"))
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: readonly attribute for the property '{0}' not found (attribute not defined).", sPropertyName));
				return false;
			}

			return xPropNode.Attributes["ro"].Value == "true";
		}

		/// <summary>Get if a read only attribute is defined for the property</summary>
		/// <param name="propNode">property node</param>
		/// <returns>true if read only is defined for the property</returns>
		public static bool GetReadOnlyProperty(XmlNode propNode)
		{
			// Node not found ?
			if (propNode != null)
			{
				if (!((XmlElement)propNode).HasAttribute("ro"))
				{
					Trace.WriteLineIf(PropToolSwitch.TraceWarning,
						string.Format("Warning: readonly attribute for specified property node not found (attribute not defined)."));
					return false;
				}

				return propNode.Attributes["ro"].Value == "true";
			}
			return false;
		}
		
		/// <summary>Get if a read only attribute is defined for a category</summary>
		/// <param name="sCategoryName">property category name</param>
		/// <returns>true if read only attribute is defined for the category</returns>
		public static bool GetReadOnlyPopertyCategory(string sCategoryName)
		{
			string sXPath = string.Format("Category[@name={0}]", XPathLiteral(sCategoryName));
			XmlNode xNode = xPropertiesRoot.SelectSingleNode(sXPath);

			if (xNode == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: readonly attribute for the category '{0}' not found (category not found).",sCategoryName));
				return false;
			}

			if (!((XmlElement)xNode).HasAttribute("ro"))
			{
				Trace.WriteLineIf(PropToolSwitch.TraceInfo,
					string.Format("Info: readonly attribute for the category '{0}' not found (attribute not defined).",sCategoryName));
				return false;
			}

			return xNode.Attributes["ro"].Value == "true";
		}

		/// <summary>Get if a read only attribute is defined for the property 
		/// defined by its description.</summary>
		/// <param name="sPropertyDesc">property description</param>
		/// <returns>true if read the property or the category are readonly otherwise false</returns>
		public static bool GetReadOnlyPropertyFromDescription(string sPropertyDesc)
		{
			// Get property name
			string sPropertyName = GetPropertyNameFromDescription(sPropertyDesc);

			if (string.IsNullOrEmpty(sPropertyName)) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: Readonly attribute for the property description '{0}' not found (property node not found).", sPropertyDesc));
				return true;
			}

			// Get category name
			string sCategoryName = GetCategoryNameFromPropertyName(sPropertyName);
			if (string.IsNullOrEmpty(sCategoryName)) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: Readonly attribute for the property description '{0}' not found (category not found).", sPropertyDesc));
				return true;
			}

			// Check if one of both is readonly
			if (GetReadOnlyPopertyCategory(sCategoryName)) return true;
			return GetReadOnlyProperty(sPropertyName);
		}

		/// <summary>Get if a read only attribute is defined for the category 
		/// defined by its description.</summary>
		/// <param name="sCategoryDesc">category description</param>
		/// <returns>true if read only is defined for the category otherwise false</returns>
		public static bool GetReadOnlyCategoryFromDescription(string sCategoryDesc)
		{
			bool bReadOnly = true;

			// Get category name
			string sCategoryName = GetCategoryNameFromDescription(sCategoryDesc);
			if (!string.IsNullOrEmpty(sCategoryName)) 
			{
				// Check category readonly
				bReadOnly = GetReadOnlyPopertyCategory(sCategoryName);
				if (!bReadOnly)
				{
					// Check all property of the category readonly
					bReadOnly = GetReadOnlyAllPropertiesOfCategory(sCategoryName);
				}
			}
			return bReadOnly;
		}

		/// <summary>Get if all properties from a category are read only.
		/// In fact, a category can be modified only if at least one property in the category
		/// is editable.</summary>
		/// <param name="sCategoryName">propertiy category name</param>
		/// <returns>true if all properties of the category are readonly otherwise false</returns>
		public static bool GetReadOnlyAllPropertiesOfCategory(string sCategoryName)
		{
			string sXPath = string.Format("Category[@name={0}]/Item", XPathLiteral(sCategoryName));
			XmlNodeList propNodeList = xPropertiesRoot.SelectNodes(sXPath);

			if (propNodeList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: Readonly of all property of the '{0}' category not possible (node list is empty).",sCategoryName));
				return false;
			}

			foreach (XmlNode propNode in propNodeList)
			{
				if (!GetReadOnlyProperty(propNode)) return false;
			}
			return true;
		}

		/// <summary>Set read only attribute for a property</summary>
		/// <param name="sPropertyName">propertiy category name</param>
		/// <param name="bReadOnly">true = readonly</param>
		public static void SetReadOnlyProperty(string sPropertyName, bool bReadOnly)
		{
			XmlNode xPropNode = GetPropertyNode(sPropertyName);

			if (xPropNode != null)
			{
				SetReadOnly(xPropNode,bReadOnly);
				return;
			} 
			Trace.WriteLineIf(PropToolSwitch.TraceWarning,
				string.Format("Warning: readonly attribute for the '{0}' property not set (property node not found).", sPropertyName));
		}

		/// <summary>Set read only attribute</summary>
		/// <param name="propNode">property node</param>
		/// <param name="bReadOnly">true = readonly</param>
		private static void SetReadOnly(XmlNode propNode, bool bReadOnly)
		{
			((XmlElement)propNode).SetAttribute("ro",bReadOnly ? "true" : "false");
		}
		
		/// <summary>Set read only attribute for a properties category</summary>
		/// <param name="sCategoryName">category name</param>
		/// <param name="bReadOnly">true = readonly</param>
		public static void SetReadOnlyPropertyCategory(string sCategoryName, bool bReadOnly)
		{
			string sXPath = string.Format("Category[@name={0}]", XPathLiteral(sCategoryName));
			XmlNode xPropertyCategoryNode = xPropertiesRoot.SelectSingleNode(sXPath);

			if (xPropertyCategoryNode == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
					"Warning: set readonly of the '{0}' category not possible (category not found).",sCategoryName));
				return;
			}

			SetReadOnly(xPropertyCategoryNode, bReadOnly);
		}

		/// <summary>Set read only attribute of all properties for a properties category</summary>
		/// <param name="sCategoryName">category name</param>
		/// <param name="bReadOnly">true = readonly</param>
		public static void SetReadOnlyAllPropertiesOfCategory(string sCategoryName, bool bReadOnly)
		{
			// Set category readonly
			SetReadOnlyPropertyCategory(sCategoryName,bReadOnly);

			// Set all properties
			string sXPath = string.Format("Category[@name={0}]/Item", XPathLiteral(sCategoryName));
			XmlNodeList propNodeList = xPropertiesRoot.SelectNodes(sXPath);

			if (propNodeList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
					"Warning: set readonly of all the properties of the '{0}' category not possible (node list is empty).", sCategoryName));
				return;
			}

			foreach (XmlNode propNode in propNodeList)
			{
				SetReadOnly(propNode, bReadOnly);
			}
		}

		/// <summary>Set read only attribute for all properties</summary>
		/// <param name="bReadOnly">true = readonly</param>
		public static void SetReadOnlyPropertyList(bool bReadOnly)
		{
			XmlNodeList propNodeList = xPropertiesRoot.SelectNodes("Category/Item");

			if (propNodeList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					"Warning: set readonly of all the properties not possible (node list is empty).");
				return;
			}

			foreach (XmlNode propNode in propNodeList)
			{
				SetReadOnly(propNode, bReadOnly);
			}
		}

		/// <summary>Set read only attribute for all categories</summary>
		/// <param name="bReadOnly">true = readonly</param>
		public static void SetReadOnlyCategoryList(bool bReadOnly)
		{
			XmlNodeList xCatList = xPropertiesRoot.SelectNodes("Category");

			if (xCatList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					"Warning: set readonly of all the categories not possible (node list is empty).");
				return;
			}

			foreach (XmlNode xCat in xCatList)
			{
				SetReadOnly(xCat, bReadOnly);
			}
		}
		#endregion
		#region ----- Visible functions -----

		/// <summary>Get if a visible attribute is defined for the property</summary>
		/// <param name="sPropertyName">property name</param>
		/// <returns>true if visible is defined for the property</returns>
		public static bool GetVisibleProperty(string sPropertyName)
		{
			// Get property node
			XmlNode xPropNode = GetPropertyNode(sPropertyName);

			// Node not found ?
			if (xPropNode == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: visible attribute for the '{0}' property not found (property node not found).", sPropertyName));
				return true;
			}

			if (!((XmlElement)xPropNode).HasAttribute("visible"))
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: visible attribute for the '{0}' property not found (attribute not defined).",sPropertyName));
				return true;
			}

			return xPropNode.Attributes["visible"].Value == "true" ||
                   xPropNode.Attributes["visible"].Value == "True";
        }

		/// <summary>Get if a visible attribute is defined for a category</summary>
		/// <param name="sCategoryName">property category name</param>
		/// <returns>true if visible attribute is defined for the category</returns>
		public static bool GetVisiblePopertyCategory(string sCategoryName)
		{
			string sXPath = string.Format("Category[@name={0}]", XPathLiteral(sCategoryName));
			XmlNode xNode = xPropertiesRoot.SelectSingleNode(sXPath);

			if (xNode == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: visible attribute for the category '{0}' not found (node not found).",sCategoryName));
				return true;
			}

			if (!((XmlElement)xNode).HasAttribute("visible"))
			{
				Trace.WriteLineIf(PropToolSwitch.TraceInfo,
					string.Format("Info: visible attribute for the category '{0}' not found (attribute not defined).",sCategoryName));
				return true;
			}

			return xNode.Attributes["visible"].Value == "true" ||
                   xNode.Attributes["visible"].Value == "True";
        }

		/// <summary>Set visible attribute for a property</summary>
		/// <param name="sPropertyName">propertiy category name</param>
		/// <param name="bVisible">true = visible</param>
		public static void SetVisibleProperty(string sPropertyName, bool bVisible)
		{
			XmlNode xPropNode = GetPropertyNode(sPropertyName);

			if (xPropNode != null)
			{
				SetVisible(xPropNode,bVisible);
				return;
			} 
			Trace.WriteLineIf(PropToolSwitch.TraceWarning,
				string.Format("Warning: visible attribute for the property '{0}' not set (property node not found).", sPropertyName));
		}

		/// <summary>Set visible attribute</summary>
		/// <param name="xPropNode">property node</param>
		/// <param name="bVisible">true = visible</param>
		private static void SetVisible(XmlNode xPropNode, bool bVisible)
		{
			((XmlElement)xPropNode).SetAttribute("visible",bVisible ? "true" : "false");
		}
		
		/// <summary>Set visible attribute for a properties category</summary>
		/// <param name="sCategoryName">category name</param>
		/// <param name="bVisible">true = visible</param>
		public static void SetVisiblePropertyCategory(string sCategoryName, bool bVisible)
		{
			string sXPath = string.Format("Category[@name={0}]", XPathLiteral(sCategoryName));
			XmlNode xCat = xPropertiesRoot.SelectSingleNode(sXPath);

			if (xCat == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
					"Warning: visible attribute for the category '{0}' not set (category node not found).",sCategoryName));
				return;
			}
			SetVisible(xCat, bVisible);
		}

		/// <summary>Set visible attribute of all properties for a properties category</summary>
		/// <param name="sCategoryName">category name</param>
		/// <param name="bVisible">true = visible</param>
		public static void SetVisibleAllPropertiesOfCategory(string sCategoryName, bool bVisible)
		{
			SetVisiblePropertyCategory(sCategoryName,bVisible);

			string sXPath = string.Format("Category[@name={0}]/Item", XPathLiteral(sCategoryName));
			XmlNodeList propNodeList = xPropertiesRoot.SelectNodes(sXPath);

			if (propNodeList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
					"Warning: visible attribute for the category '{0}' not set (node list is empty).", sCategoryName));
				return;
			}

			foreach (XmlNode propNode in propNodeList)
			{
				SetVisible(propNode, bVisible);
			}
		}

		/// <summary>Set visible attribute for list of categories</summary>
		/// <param name="bVisible">true = visible</param>
		public static void SetVisibleCategoryList(bool bVisible)
		{
			XmlNodeList xCatList = xPropertiesRoot.SelectNodes("Category");

			if (xCatList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					"Warning: visible attribute for all categories not set (category list is empty).");
				return;
			}

			foreach (XmlNode xCat in xCatList)
			{
				SetVisible(xCat, bVisible);
			}
		}

		/// <summary>Set visible attribute of a string list item</summary>
		/// <param name="sPropertyName">property item name</param>
		/// <param name="sItemValue">string item value</param>
		/// <param name="bVisible">true = visible</param>
		public static void SetVisibleListItem(string sPropertyName, string sItemValue, bool bVisible)
		{
			XmlNode xProp = GetPropertyNode(sPropertyName);
			if (xProp == null) return;

			string sXPath = string.Format("StringList/StringItem[@value={0}]", XPathLiteral(sItemValue));
			XmlNode xItem = xProp.SelectSingleNode(sXPath);

			if (xItem == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					"Warning: visible attribute for string list item not set (property \"" + sPropertyName + "\"item \"" + sItemValue + "\" not found).");
				return;
			}
			((XmlElement)xItem).SetAttribute("visible",bVisible ? "true" : "false");
		}


		/// <summary>Set visible attribute for all properties</summary>
		/// <param name="bVisible">true = visible</param>
		public static void SetVisiblePropertyList(bool bVisible)
		{
			SetVisibleCategoryList(bVisible);

			XmlNodeList xPropList = xPropertiesRoot.SelectNodes("Category/Item");

			if (xPropList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					"Warning: visible attribute for all properties not set (property list is empty).");
				return;
			}

			foreach (XmlNode xProp in xPropList)
			{
				SetVisible(xProp, bVisible);
			}
		}
		#endregion
		#region ----- Setting functions  -----
		
		/// <summary>Set property value</summary>
		/// <param name="sPropertyName">property name</param>
		/// <param name="sValue">value</param>
		/// <returns>true if the value has been set otherwise false</returns>
		public static bool SetPropertyValueString(string sPropertyName, string sValue)
		{
			XmlNode xProp = GetPropertyNode(sPropertyName);
			if (xProp == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: '{0}' property value value not set (property node not found).", 
					sPropertyName));
				return false;
			}
			return SetPropertyValueString(xProp, sValue);
		}
		
		/// <summary>Check and set a string value for a property node</summary>
		/// <param name="xProperty">the property node</param>
		/// <param name="sValue">value</param>
		/// <returns>true if the value has been set otherwise false</returns>
		public static bool SetPropertyValueString(XmlNode xProperty, string sValue)
		{
			// property node is not found ?
			if (xProperty == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					"Warning: property value value not set (property node is null)." );
				return false;
			}

			// Check and set value
			XmlNode xValue = xProperty.SelectSingleNode("Value");
			if (xValue == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					"Warning: property value value not set (value node not found).");
				return false;
			}

			if (xValue.InnerText != sValue)
			{
				xValue.InnerText = sValue;
				return true;
			}
			return false;
		}
		/// <summary>Set the property value with the default value</summary>
		/// <param name="sPropertyName">property name</param>
		/// <param name="bNoChangeIfReadonly">true = if readonly no change is done</param>
		/// <returns>true if the value has been set otherwise false</returns>
		public static bool SetDefaultPropertyValue(string sPropertyName, 
			bool bNoChangeIfReadonly) 
		{
			XmlNode xProp = GetPropertyNode(sPropertyName);
			return SetDefaultPropertyValue(xProp, bNoChangeIfReadonly);
		}

		/// <summary>Set the property node value with the default value</summary>
		/// <param name="xProperty">the property node</param>
		/// <param name="bNoChangeIfReadonly">true = if readonly no change is done</param>
		/// <returns>true if the value has been set otherwise false</returns>
		public static bool SetDefaultPropertyValue(XmlNode xProperty, bool bNoChangeIfReadonly)
		{
			if (xProperty != null) 
			{
				if (bNoChangeIfReadonly && GetReadOnlyProperty(xProperty)) return false;
				XmlNode xDefaultValue = xProperty.SelectSingleNode("Default");
				return SetPropertyValueString(xProperty, xDefaultValue == null ? "" : xDefaultValue.InnerText);
			}
			return false;
		}

		/// <summary>Set the property value of a category with the default value</summary>
		/// <param name="sCategoryName">category name</param>
		/// <param name="bNoChangeIfReadonly">true = if readonly no change is done</param>
		/// <returns>true if the value has been set otherwise false</returns>
		public static bool SetDefaultPropertyValueToCategory(string sCategoryName, bool bNoChangeIfReadonly) 
		{
			string sXPath = string.Format("Category[@name={0}]/Item", XPathLiteral(sCategoryName));
			XmlNodeList xPropList = xPropertiesRoot.SelectNodes(sXPath);

			if (xPropList == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
					"Warning: default value can not be set for the '{0}' category (node list is empty).",sCategoryName));
				return false;
			}

			foreach(XmlNode xProp in xPropList)
			{
				SetDefaultPropertyValue(xProp, bNoChangeIfReadonly);
			}
			return true;
		}

		/// <summary>Set the property description</summary>
		/// <param name="sPropertyName">property name</param>
		/// <param name="sDesc">property description</param>
        public static void SetPropertyDescription(string sPropertyName, string sDesc) 
		{
			XmlNode xProp = GetPropertyNode(sPropertyName);
			if (xProp == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
					"Warning: property description of '{0}' not set (property node not found).",sPropertyName));
				return;
			}
			XmlNode xDesc = xProp.SelectSingleNode("Desc");
			if (xDesc == null)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
					"Warning: property description of '{0}' not set (description node not found).",sPropertyName));
				return;
			}
			// Same property description in the list ?
			string sXPath = string.Format("Category/Item[child::Desc={0}]",XPathLiteral(sDesc));
			XmlNodeList xList = xPropertiesRoot.SelectNodes(sXPath);
			if (xList != null && xList.Count > 0)
			{
				if (xList.Count > 1 || xList[0].SelectSingleNode("Desc") != xDesc)
				{
					Trace.WriteLineIf(PropToolSwitch.TraceWarning, string.Format(
						"Warning: property description of '{0}' not set (multi-defined description '{1}').",sPropertyName,sDesc));
					return;
				}
				if (xList[0].SelectSingleNode("Desc") == xDesc) return;
			}
			xDesc.InnerText = sDesc;	

		}

		/// <summary>Set the property default value</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="sDefaultValue">defaut value</param> 
		public static void SetPropertyDefaultValue(string sPropertyName, string sDefaultValue)
		{
			XmlNode xProp = GetPropertyNode(sPropertyName);
			if (xProp == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: default value can not be modified for the '{0}' property (property not found).", 
					sPropertyName));
				return;
			}
			XmlNode xDefault = xProp.SelectSingleNode("Default");
			if (xDefault == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: default value can not be modified for the '{0}' property (default node not found).", 
					sPropertyName));
				return;
			}

			xDefault.InnerText = sDefaultValue;			
		}

		/// <summary>Set the property minimum range value</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="iMinRange">minimum range value</param> 
		public static void SetMinRange(string sPropertyName, int iMinRange)
		{
			SetPropertyRange(sPropertyName, true, iMinRange.ToString());
		}
		/// <summary>Set the property maximum range value</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="iMaxRange">maximum range value</param> 
		public static void SetMaxRange(string sPropertyName, int iMaxRange)
		{
			SetPropertyRange(sPropertyName, false, iMaxRange.ToString());
		}
		/// <summary>Set the property minimum range value</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="iMinRange">minimum range value</param> 
		public static void SetMinRange(string sPropertyName, uint iMinRange)
		{
			SetPropertyRange(sPropertyName, true, iMinRange.ToString());
		}
		/// <summary>Set the property maximum range value</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="iMaxRange">maximum range value</param> 
		public static void SetMaxRange(string sPropertyName, uint iMaxRange)
		{
			SetPropertyRange(sPropertyName, false, iMaxRange.ToString());
		}
		/// <summary>Set the property range value</summary>
		/// <param name="sPropertyName">property name</param> 
		/// <param name="bSetMinRange">set the minimum range value ?</param> 
		/// <param name="sRangeValue">range value</param> 
		private static void SetPropertyRange(
			string sPropertyName, bool bSetMinRange, string sRangeValue)
		{
			XmlNode xProp = GetPropertyNode(sPropertyName);
			if (xProp == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: range can not be modified for the '{0}' property (property not found).", 
					sPropertyName));
				return;
			}
			XmlNode xRange = xProp.SelectSingleNode("Range");
			if (xRange == null) 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: range can not be modified for the '{0}' property (range node not found).", 
					sPropertyName));
				return;
			}

			string sAttrib;
			if (bSetMinRange) sAttrib = "min"; else sAttrib = "max";

			try
			{
				xRange.Attributes[sAttrib].Value = sRangeValue;
			}
			catch 
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,
					string.Format("Warning: range can not be modified for the '{0}' property (min or max range attribute not found).", 
					sPropertyName));
			}
		}
		#endregion
		#region ----- Special functions ------

		/// <summary>Update the EPROM size property from the 
		/// the code memory address size property</summary>
		public static bool UpdateEPROMSize()
		{
			int iCTM = GetPropertyValueInt("codetextmemory");
			switch (iCTM)
			{
				case 17: 
				case 32:
					return SetPropertyValueString("epromsize","0");

				case 64: 
					return SetPropertyValueString("epromsize","64");

                case 112: 
                case 128:
					return SetPropertyValueString("epromsize","128");

                case 448: 
                case 512:
					return SetPropertyValueString("epromsize","512");
			}
			Trace.WriteLineIf(PropToolSwitch.TraceWarning,"Warning: Code text memory size not found.");
			SetPropertyValueString("epromsize","0");
			return false;
		}

		private readonly static int[][] iTIMING_DP = new int[][]
			{
				new int[] {  100,   60,  11,   1,   0,  10,  1,  35 },		//  0   9600
				new int[] {  100,   60,  11,   1,   0,  10,  1,  20 },		//  1  19200
				new int[] {  100,   60,  11,   1,   0,  10,  1,  15 },		//  2  93750
				new int[] {  100,   60,  11,   1,   0,  10,  1,  10 },		//  3 187500
				new int[] {  200,  100,  11,   1,   0,  10,  1,   5 },		//  4 500000
				new int[] {  300,  150,  11,   1,   0,  10,  1,   2 },		//  5 1500000
				new int[] {  400,  250,  11,   4,   3,  10,  2,   1 },		//  6 3000000
				new int[] {  600,  450,  11,   8,   6,  10,  3,   1 },		//  7 6000000
				new int[] { 1000,  800,  11,  16,   9,  10,  4,   1 }		//  8 12000000
			};

		private readonly static int[][] iTIMING_SNET = new int[][]
			{
				new int[] {  100,   55,  11,     10,    0,     2,      1,    200 },
				new int[] {  120,   65,  15,     15,    0,     4,      1,    143 },
				new int[] {  240,  200,  45,     45,    0,     20,     1,    123 },
				new int[] {  400,  360,  80,     80,    0,     20,     1,     75 },
				new int[] { 1000,  360,  80,     80,    0,     30,     1,     46 },
				new int[] { 3000,  980, 150,    240,    0,     50,     1,     37 },
				new int[] { 5000, 1600, 200,    240,    3,    100,     2,     30 },
				new int[] { 8000, 3000, 300,    240,    6,    100,     3,     20 },
				new int[] {12000, 5000, 500,    240,    9,    100,     4,     15 }
			};

        /// <summary>List of available baudrates.</summary>
        private readonly static int[] iBAUDRATES = new int[]
			{
				9600, 19200, 93750, 187500, 500000, 1500000, 3000000, 6000000, 12000000
			};

		/// <summary>Update the Profibus parameters from the 
		/// the different profi parameters properties</summary>
		public static bool UpdateProfiParameters()
		{
			int iPBR = GetPropertyValueInt("baudrateprofisbus");
			int iPB = 0;
			bool bBaudrate = false;

			for (; iPB < iBAUDRATES.Length; iPB++)
			{
				if (iPBR == iBAUDRATES[iPB])
				{
					bBaudrate = true;
					break;
				}
			}
			if (!bBaudrate)
			{
				Trace.WriteLineIf(PropToolSwitch.TraceWarning,"Warning: Baudrate index not found.");
				return false;
			}

			string sPBP = GetPropertyValueString("busprofile");
			int iT = 0;
			int[][] iTiming = iTIMING_SNET;
			switch (sPBP)
			{
				case "s-net":
					iT = 1;
					iTiming = iTIMING_SNET;
					break;
				case "DP":
					iT = 2;
					iTiming = iTIMING_DP;
					break;
			}

			SetPropertyDefaultValue("slottime",iTiming[iPB][0].ToString());
			SetPropertyDefaultValue("maxtsdr",iTiming[iPB][1].ToString());
			SetPropertyDefaultValue("mintsdr",iTiming[iPB][2].ToString());
			SetPropertyDefaultValue("setuptime",iTiming[iPB][3].ToString());
			SetPropertyDefaultValue("quiettime",iTiming[iPB][4].ToString());
			SetPropertyDefaultValue("gap",iTiming[iPB][5].ToString());
			SetPropertyDefaultValue("retries",iTiming[iPB][6].ToString());

			if (iT != 0) 
			{
				SetPropertyValueString("slottime",iTiming[iPB][0].ToString());
				SetPropertyValueString("maxtsdr",iTiming[iPB][1].ToString());
				SetPropertyValueString("mintsdr",iTiming[iPB][2].ToString());
				SetPropertyValueString("setuptime",iTiming[iPB][3].ToString());
				SetPropertyValueString("quiettime",iTiming[iPB][4].ToString());
				SetPropertyValueString("gap",iTiming[iPB][5].ToString());
				SetPropertyValueString("retries",iTiming[iPB][6].ToString());
				return true;
			}
			return false;
		}


		/// <summary>Check the Mediamapping and peripheral (input/output) interface range in the memory image.
		/// Note: iThresholdValue is added only to the address and does not touch the range size validation.</summary>
		/// <param name="iThresholdValue">Address threshold</param>
		/// <param name="bWarning">Warning! Use Mediamapping instead of IO interface</param>
		/// <returns>result: true = OK, false = Error!</returns>
		public static bool MemoryImageRangeFittsWithMediaMappingState(
            int iThresholdValue, out bool bWarning)
		{
			bool bPeripTOMedia;
			int i, iPerAdr, iPerLen, iOPerAdr, iOPerLen;

			iOPerLen = 0;
			iOPerAdr = 0;
			bWarning = false;
        
			for (i = 0; i < 4; i++)
			{
				// Is a MM body defined ?
				if (!IsPropertyCategoryDefined("mediamapping" + i.ToString()))
				{
					break;
				}

				// Get IO parameters
                bPeripTOMedia = GetPropertyValueString(
					"directionmediamapping" + i.ToString()) == "peripheraltomedia";
				if (bPeripTOMedia)
				{
					iPerAdr = GetPropertyValueInt(
						"addressinputperipheral" + i.ToString());
					iPerLen = GetPropertyValueInt(
						"rangeinputperipheral" + i.ToString());
					if (IsPropertyDefined(
						"addressoutputperipheral" + i.ToString()))
					{
						iOPerAdr = GetPropertyValueInt(
							"addressoutputperipheral" + i.ToString());
						iOPerLen = GetPropertyValueInt(
							"rangeoutputperipheral" + i.ToString());
					}
				}
				else
				{
					iPerAdr = GetPropertyValueInt(
						"addressoutputperipheral" + i.ToString());
					iPerLen = GetPropertyValueInt(
						"rangeoutputperipheral" + i.ToString());
					if (IsPropertyDefined(
						"addressinputperipheral" + i.ToString()))
					{
						iOPerAdr = GetPropertyValueInt(
							"addressinputperipheral" + i.ToString());
						iOPerLen = GetPropertyValueInt(
							"rangeinputperipheral" + i.ToString());
					}
				}

				// Is the Mediamapping entry enabled ?
                bool bEnabled = GetPropertyValueString(
					"enabledmediamapping" + i.ToString()) == "1";

				// Check end address of enabled entries
				if (bEnabled && (iPerAdr + iPerLen >= iThresholdValue))
				{
					// Range reaches the threshold
					return false;					
				}
				
				// Check IO addresses
				if (iOPerLen != 0
					&& (iOPerAdr < iThresholdValue))
				{
					// Area used by both MM and IO -> Switch to priority
					bPeripTOMedia = !bPeripTOMedia;
					return false;
				}

				// Is a disabled MM entry below the threshold ?
				if (!bEnabled && (iPerAdr < iThresholdValue))
				{
					bWarning = true;
				}
			}
			return true;
		}

		/// <summary>Check a memory image range overlapping 
		/// (used also for Peripheral access ranges).</summary>
		/// <param name="iFirstAddress">start of first block</param>
		/// <param name="iFirstRange">size of first block</param>
		/// <param name="iSecondAddress">start of second block</param>
		/// <param name="iSecondRange">size of second block</param>
		/// <returns>true if block overlaps!</returns>
		public static bool MemoryImageRangeOverlap(
            int iFirstAddress, int iFirstRange, int iSecondAddress, int iSecondRange)
		{
			return (iFirstRange != 0) 
				&& (iSecondRange != 0) 
				&& iSecondAddress < (iFirstAddress + iFirstRange) 
				&& iFirstAddress < (iSecondAddress + iSecondRange);
		}

		/// <summary>Remove nodes from other language</summary>
		/// <param name="node">the node</param>
		/// <param name="lang">current language</param>
		public static void RemoveForeignNodes(XmlNode node, string lang)
		{
			XmlNode foreignNode;
			while(node != null)
			{
				string nodeLang = GetLang(node);
                if (nodeLang != null && nodeLang != lang)
				{
					XmlNode parent = node.ParentNode;

					XmlNode nodeToLang = null;
					XmlNode nodeToEN = null;
					for (foreignNode=parent.FirstChild; 
						foreignNode != null; foreignNode = foreignNode.NextSibling)
					{
						if (foreignNode.Name == node.Name)
						{
							string foreignLang = GetLang(foreignNode);
                            if (foreignLang != null)
							{
                                if (foreignLang == lang) nodeToLang = foreignNode;
                                if (foreignLang == "en") nodeToEN = foreignNode;
							}
						}
					}
                    // Remove node only if there is another language node
                    // otherwise keep English
                    if (nodeToLang != null || (nodeToLang == null && node != nodeToEN))
                    {
                        parent.RemoveChild(node);
                        node = parent;
                    }
                }
				foreignNode = node.FirstChild;
				if (foreignNode != null)
					RemoveForeignNodes(foreignNode, lang);
				node = node.NextSibling;
			}
		}


		/// <summary>Get the language from node</summary>
		/// <param name="node">the node</param>
		/// <returns>the value of the language</returns>
		public static string GetLang(XmlNode node)
		{
            if (node.Attributes == null || node.Attributes.Count == 0) return null;
			XmlAttribute xLang = node.Attributes["lang"];
			if (xLang == null) return null;
			if (xLang.Value != null && xLang.Value.Length == 2) return xLang.Value;
			return null;
		}

		#endregion
        #region ----- Notifications functions ----

        #region ----- Notify Media type change event ------
        public static event EventHandler MediaTypeChange;
		public static void OnTypeMediaChange(PropToolEventArgs propToolEventArgs)
		{
			if (MediaTypeChange != null)
				MediaTypeChange(propToolEventArgs.eventSpecific, propToolEventArgs);
		}
		#endregion
		#region ----- Notify Media mapping enable change event ------
		public static event EventHandler MediaMappingEnableChange;
		public static void OnMediaMappingEnableChange(PropToolEventArgs propToolEventArgs)
		{
			if (MediaMappingEnableChange != null)
				MediaMappingEnableChange(propToolEventArgs.eventSpecific, propToolEventArgs);
        }
        #endregion
        #region ----- Notify IO handling change event ------
        public static event EventHandler IOHandlingEnableChange;
        public static void OnIOHandlingEnableChange(PropToolEventArgs propToolEventArgs)
        {
            if (IOHandlingEnableChange != null)
                IOHandlingEnableChange(propToolEventArgs.eventSpecific, propToolEventArgs);
        }
		#endregion

		/// <summary>Language check hook, called only in debug builds.</summary>
		/// <param name="lang">current language</param>
		[Conditional("DEBUG")]
		public static void CheckLang(string lang)
		{
        }
        #endregion
	}
	#endregion
}
