using System;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Text;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.PropertyScript
{
	internal class PropertyScriptSourceBuilder
	{
		#region Fields
		private string sName;
		#endregion

		#region Constructors
		public PropertyScriptSourceBuilder()
		{
			sName = String.Empty;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Build c# class source code using template scripts define in XML
		/// </summary>
		public string GetSourceCodeFromXmlProperty(XmlElement xPropertyRoot)
		{
			string strNotificationScript = String.Empty;
			string strValidationScript = String.Empty;

			// Retrieve notification script
			strNotificationScript = SourceCodeVersionManagment(xPropertyRoot.SelectNodes("PropertyNotificationScript"), "Notification");
			if ( String.IsNullOrEmpty(strNotificationScript) )
				Trace.WriteLineIf(PS_Global.PS_Switch.TraceInfo,String.Format("Info: '{0}' notification script not found in XML.", sName));

			// Retrieve validation script
			strValidationScript = SourceCodeVersionManagment(xPropertyRoot.SelectNodes("PropertyValidationScript"), "Validation");
			if ( String.IsNullOrEmpty(strValidationScript) )
				Trace.WriteLineIf(PS_Global.PS_Switch.TraceInfo,String.Format("Info: '{0}' validation script not found in XML.", sName));

			// Raise a warning if none of scripts found
			if ( String.IsNullOrEmpty(strNotificationScript) && String.IsNullOrEmpty(strValidationScript) )
			{
				Trace.WriteLineIf(PS_Global.PS_Switch.TraceInfo,String.Format("Info: '{0}' no validation and no notification found in XML.", sName));
				return String.Empty;
			}

			// Now construct the c# class code
			StringBuilder scriptSource = new StringBuilder();
			scriptSource.Append("using System;\r\nusing System.Xml;\r\nusing System.Collections;\r\nusing ElveRo.PG5;\r\nusing ElveRo.PG5.XMLTools;\r\nusing ElveRo.PG5.Messages;\r\nusing ElveRo.PG5.DynamicMediaAllocation;\r\n");
			scriptSource.Append("namespace Script\r\n{\r\n");

			scriptSource.Append("public class PropertyScript\r\n{\r\n");

			// Notification fonction
			scriptSource.Append("public static bool PropertyNotification(XmlElement xPropertyListRoot, string sModifiedPropertyName, XmlElement xDeviceRoot, string sCurrentSlotCat, string sCurrentSlot, string sCurrentSlotFullPath)\r\n{\r\nPropTool.xPropertiesRoot = xPropertyListRoot;\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nbool bPropertyModified = false;\r\n");
			scriptSource.Append("\r\nElveRo.PG5.Version firmwareVersion = new ElveRo.PG5.Version();\r\nif ( PropTool.IsPropertyCategoryDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE ) && PropTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n{\r\n\tfirmwareVersion = new ElveRo.PG5.Version( PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n//\tif ( sModifiedPropertyName == \"firmwareversion\" )\r\n//\t{\r\n\t\tPropTool.SetPropertyValueString( \"configntmajor\", PropTool.GetStringListedValue( \"scfgstructvermajor\", PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) ) );\r\n\t\tPropTool.SetPropertyValueString( \"configntminor\", PropTool.GetStringListedValue( \"scfgstructverminor\", PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) ) );\r\n//\t}\r\n}\r\nelse if ( DevTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n{\r\n\tfirmwareVersion = new ElveRo.PG5.Version( DevTool.GetStringProperty( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n}\r\n");
			scriptSource.Append(strNotificationScript);
			scriptSource.Append("\r\nreturn bPropertyModified;\r\n");
			scriptSource.Append("\r\n}\r\n");

			// Validation function
			scriptSource.Append("public static MessageList PropertyValidation(XmlElement xPropertyListRoot, string sItem, string sItemLocation, string sCurrentSlotFullPath)\r\n{\r\nPropTool.xPropertiesRoot = xPropertyListRoot;\r\nMessageList messageList = new MessageList();\r\n");
			scriptSource.Append("\r\nElveRo.PG5.Version firmwareVersion = new ElveRo.PG5.Version();\r\nif ( PropTool.IsPropertyCategoryDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE ) && PropTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n{\r\n\tfirmwareVersion = new ElveRo.PG5.Version( PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n//\tif ( sModifiedPropertyName == \"firmwareversion\" )\r\n//\t{\r\n\t\tPropTool.SetPropertyValueString( \"configntmajor\", PropTool.GetStringListedValue( \"scfgstructvermajor\", PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) ) );\r\n\t\tPropTool.SetPropertyValueString( \"configntminor\", PropTool.GetStringListedValue( \"scfgstructverminor\", PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) ) );\r\n//\t}\r\n}\r\nelse if ( DevTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n{\r\n\tfirmwareVersion = new ElveRo.PG5.Version( DevTool.GetStringProperty( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n}\r\n");
			scriptSource.Append(strValidationScript);
			scriptSource.Append("\r\nif (messageList.Count == 0)\r\nmessageList.AddMessage(\"OK_0000\", sItem, sItemLocation);\r\nreturn messageList;\r\n");
			scriptSource.Append("}\r\n");

			scriptSource.Append("}\r\n");

			scriptSource.Append("}\r\n");
			return scriptSource.ToString();
		}

		private string SourceCodeVersionManagment(XmlNodeList sourceNodeList, string sectionName)
		{
			bool bHasCode = false;
			int iScriptCount = 0;
			StringBuilder sb = new StringBuilder();

			foreach ( XmlNode node in sourceNodeList )
			{
				if ( node.FirstChild != null && node.FirstChild.Value.Length != 0 )
				{
					bHasCode = true;
					XmlAttribute minVersionAttribute = node.Attributes["minfwver"];
					XmlAttribute maxVersionAttribute = node.Attributes["maxfwver"];
					int iAttribute = 0;

					// Prepare version check
					Version minVersion = new Version();
					if ( minVersionAttribute != null )
					{
						minVersion = new Version(minVersionAttribute.Value);
						iAttribute += 1;
					}
					Version maxVersion = Version.MaxVersion;
					if ( maxVersionAttribute != null )
					{
						maxVersion = new Version(maxVersionAttribute.Value);
						iAttribute += 2;
					}

					switch ( iAttribute )
					{
						case 0 :
							{
								// No version attribute
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1}\"\r\n", sectionName, iScriptCount);
								sb.Append(node.FirstChild.Value);
							}
							break;

						case 1 :
							{
								// No max version, just check min version
								sb.AppendFormat("\r\nif ( new ElveRo.PG5.Version({0}) <= firmwareVersion ) {{\r\n", minVersion.ToString(','));
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1} minfwver={2}\"\r\n", sectionName, iScriptCount, minVersion.ToString());
								sb.Append(node.FirstChild.Value);
								sb.AppendFormat("}}\r\n");
							}
							break;

						case 2 :
							{
								// No min version, just check max version
								sb.AppendFormat("\r\nif ( firmwareVersion < new ElveRo.PG5.Version({0}) ) {{\r\n", maxVersion.ToString(','));
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1} maxfwver={2}\"\r\n", sectionName, iScriptCount, maxVersion.ToString());
								sb.Append(node.FirstChild.Value);
								sb.AppendFormat("}}\r\n");
							}
							break;

						case 3 :
							{
								// Check both min and max version
								sb.AppendFormat("\r\nif ( (new ElveRo.PG5.Version({0}) <= firmwareVersion) && (firmwareVersion < new ElveRo.PG5.Version({1})) ) {{\r\n", minVersion.ToString(','), maxVersion.ToString(','));
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1} minfwver={2} maxfwver={3}\"\r\n", sectionName, iScriptCount, minVersion, maxVersion);
								sb.Append(node.FirstChild.Value);
								sb.AppendFormat("}}\r\n");
							}
							break;
					}

					// Increment script count
					++iScriptCount;
				}
			}

			if ( bHasCode )
				return sb.ToString();
			
			return String.Empty;
		}
		#endregion

		#region Properties
		public string Name
		{
			get
			{
				return sName;
			}
			set
			{
				sName = value;
			}
		}
		#endregion
	}
}
