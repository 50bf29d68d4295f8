using System;
using System.Xml;
using System.IO;
using System.Text;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.ObjectScript
{
	internal class ObjectScriptSourceBuilder
	{
		#region Fields
		private string sName;
		#endregion

		#region Constructors
		public ObjectScriptSourceBuilder()
		{
			sName = String.Empty;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Build c# class source code using template scripts define in XML
		/// </summary>
		public string GetClassSourceCode(string sInsertionScriptCode, string sValidationScriptCode, string sXMLToIniConversionScriptCode, string sIniToXMLConversionScriptCode)
		{
			// Nothing to build if none of scripts found
			if ( String.IsNullOrEmpty(sInsertionScriptCode) && String.IsNullOrEmpty(sValidationScriptCode) && String.IsNullOrEmpty(sXMLToIniConversionScriptCode) && String.IsNullOrEmpty(sIniToXMLConversionScriptCode) )
				return String.Empty;

			// Now construct the c# class code
			StringBuilder scriptSource = new StringBuilder();
			scriptSource.Append("using System;\r\nusing System.Xml;\r\nusing System.Collections;\r\nusing System.Collections.Generic;\r\nusing ElveRo.PG5;\r\nusing ElveRo.PG5.XMLTools;\r\nusing ElveRo.PG5.Messages;\r\nusing ElveRo.PG5.DynamicMediaAllocation;\r\nusing ElveRo.PG5.IniHandler;\r\nusing ElveRo.PG5.XmlTemplateManager;\r\nusing ElveRo.PG5.DeviceConfigurationConversion;\r\n");
			scriptSource.Append("namespace Script\r\n{\r\n");

			scriptSource.Append("public class ObjectScript\r\n{\r\n");

			// Insertion function
			scriptSource.Append("public static bool IsObjectAllowedInSlot(string sObject, string sDestinationSlotFullPath, XmlElement xDeviceRoot, XmlElement xObjectToInsert)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\n");
			scriptSource.Append("\r\n#line 1 \"Template File -> Object Insertion Script\"\r\n");
			scriptSource.Append(sInsertionScriptCode);
			scriptSource.Append("\r\nreturn true;\r\n}\r\n");

			// Validation function
			scriptSource.Append("public static MessageList ObjectValidation(XmlElement xDeviceRoot)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nMessageList messageList = new MessageList();\r\n");
			scriptSource.Append("\r\nElveRo.PG5.Version firmwareVersion = new ElveRo.PG5.Version();\r\nif ( DevTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n\tfirmwareVersion = new ElveRo.PG5.Version( DevTool.GetStringProperty( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n");
			scriptSource.Append("\r\n#line 1 \"Template File -> Object Validation Script\"\r\n");
			scriptSource.Append(sValidationScriptCode);
			scriptSource.Append("\r\nreturn messageList;\r\n}\r\n");

			// XMLToIni function
			scriptSource.Append("public static bool XMLToIniConversion(XmlElement xDeviceRoot, IniStructure iniConfig)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nXmlToIniTools.iniConfig = iniConfig;\r\nbool bResult = true;\r\n");
			scriptSource.Append("\r\n#line 1 \"Template File -> Object XML To Ini Conversion Script\"\r\n");
			scriptSource.Append(sXMLToIniConversionScriptCode);
			scriptSource.Append("\r\nreturn bResult;\r\n}\r\n");
			
			// IniToXML function
			scriptSource.Append("public static bool IniToXMLConversion(IniStructure iniConfig, IniStructure pcdConfig, XmlElement xDeviceRoot, LanverexObjectManager objectManager)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nIniToXmlTools.iniConfig = iniConfig;\r\nIniToXmlTools.pcdConfig = pcdConfig;\r\nIniToXmlTools.objectManager = objectManager;\r\nbool bResult = true;\r\n");
			scriptSource.Append("\r\n#line 1 \"Template File -> Object Ini To XML Conversion Script\"\r\n");
			scriptSource.Append(sIniToXMLConversionScriptCode);
			scriptSource.Append("\r\nreturn bResult;\r\n}\r\n");
			

			scriptSource.Append("\r\n}\r\n}");
			return scriptSource.ToString();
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
