/*
 * Holds the C# source fragments from which property validation and notification scripts are built,
 * the names used to find the compiled type and methods, and a trace switch. The fragments go
 * together in this order: references, namespace, class header, one method header, an optional
 * version-load block, version tests around the body code, then the matching return fragment. None
 * of the fragments closes the method, class or namespace braces. The version-test fragments
 * contain {0} and doubled braces, so they must pass through String.Format. The other fragments are
 * plain text.
 */
using System;
using System.Diagnostics;

namespace ElveRo.PG5.PropertyScript
{
	public sealed class PS_Global
	{
		/// <summary>
		/// A TraceSwitch takes its level from the application configuration entry named
		/// "PS_Switch".
		/// </summary>
		public static TraceSwitch PS_Switch = new TraceSwitch ( "PS_Switch" , "Property script handler trace switch" );

		public const string sTAG_VALIDATIONSCRIPT          = "PropertyValidationScript";
		public const string sTAG_NOTIFICATIONSCRIPT        = "PropertyNotificationScript";
		/// <summary>
		/// Every generated script starts with these using directives. Other namespaces must be
		/// written out in full, as the version-load block does with ElveRo.PG5.XmlPropertyGrid.
		/// </summary>
		public const string sSCRIPT_REFERENCES             = "using System;\r\n"
			+                                                  "using System.Xml;\r\n"
			+                                                  "using System.Collections;\r\n"
			+                                                  "using ElveRo.PG5;\r\n"
			+                                                  "using ElveRo.PG5.XMLTools;\r\n"
			+                                                  "using ElveRo.PG5.Messages;\r\n"
			+                                                  "using ElveRo.PG5.DynamicMediaAllocation;\r\n";
		/// <summary>
		/// Opens namespace Script and class PropertyScript, which together give the name in
		/// sTYPE_SCRIPT.
		/// </summary>
		public const string sSCRIPT_NAMESPACE              = "namespace Script\r\n{\r\n";
		public const string sSCRIPT_CLASSHEADER            = "public class PropertyScript\r\n{\r\n";
		/// <summary>
		/// The header assigns the property and device roots to PropTool and DevTool before any body
		/// code runs. It also declares bPropertyModified as false; the body may set it, and
		/// sSCRIPT_NOTIFICATION_RET returns it.
		/// </summary>
		public const string sSCRIPT_NOTIFICATION           = "public static bool PropertyNotification("
			+                                                  "XmlElement xPropertyListRoot, "
			+                                                  "string sModifiedPropertyName, "
			+                                                  "XmlElement xDeviceRoot, "
			+                                                  "string sCurrentSlotCat, "
			+                                                  "string sCurrentSlot, "
			+                                                  "string sCurrentSlotFullPath)\r\n"
			+                                                  "{\r\n"
			+                                                  "PropTool.xPropertiesRoot = xPropertyListRoot;\r\n"
			+                                                  "DevTool.xDeviceRoot = xDeviceRoot;\r\n"
			+                                                  "bool bPropertyModified = false;\r\n";
		/// <summary>
		/// Returns only the flag. The method's closing brace comes after this fragment.
		/// </summary>
		public const string sSCRIPT_NOTIFICATION_RET       = "\r\n"
			+                                                  "return bPropertyModified;\r\n";
		/// <summary>
		/// Declares firmwareVersion with the default Version. It is then read from the property
		/// list when the firmware category and version property are defined there, or else from the
		/// device tree. It keeps the default when neither is defined. The two
		/// SetPropertyValueString lines sit outside the generated comment lines, so they run
		/// whenever the property-list branch is taken. This block must follow a method header,
		/// because it uses PropTool's root set there, and it must come before any version test.
		/// </summary>
		public const string sSCRIPT_VERSIONLOAD            = "\r\n"
			+                                                  "ElveRo.PG5.Version firmwareVersion = new ElveRo.PG5.Version();\r\n"
			+                                                  "if ( PropTool.IsPropertyCategoryDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE ) "
			+                                                  "&& PropTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n"
			+                                                  "{\r\n"
			+                                                    "\tfirmwareVersion = new ElveRo.PG5.Version( PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n"
			+                                                    "//\tif ( sModifiedPropertyName == \"firmwareversion\" )\r\n"
			+                                                    "//\t{\r\n"
			+                                                      "\t\tPropTool.SetPropertyValueString( \"configntmajor\", PropTool.GetStringListedValue( \"scfgstructvermajor\", PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) ) );\r\n"
			+                                                      "\t\tPropTool.SetPropertyValueString( \"configntminor\", PropTool.GetStringListedValue( \"scfgstructverminor\", PropTool.GetPropertyValueString( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) ) );\r\n"
			+                                                    "//\t}\r\n"
			+                                                    "}\r\n"
			+                                                  "else if ( DevTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n"
			+                                                  "{\r\n"
			+                                                  "\tfirmwareVersion = new ElveRo.PG5.Version( DevTool.GetStringProperty( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n"
			+                                                  "}\r\n";
		/// <summary>
		/// A format string in which {{ becomes a single opening brace that starts a block;
		/// sSCRIPT_VERSIONTEST_RET closes that block. {0} is the lower bound and {1} the upper bound.
		/// Each argument is inserted as source text, so a string must arrive already quoted.
		/// </summary>
		public const string sSCRIPT_VERSIONTESTMINMAX      = "\r\n"
			+                                                  "if ( (new ElveRo.PG5.Version({0}) <= firmwareVersion) && (firmwareVersion < new ElveRo.PG5.Version({1})) ) {{\r\n";
		/// <summary>
		/// The lower bound is inclusive: a firmware version equal to the argument passes.
		/// </summary>
		public const string sSCRIPT_VERSIONTESTMIN         = "\r\n"
			+                                                  "if ( new ElveRo.PG5.Version({0}) <= firmwareVersion ) {{\r\n";
		/// <summary>
		/// The upper bound is exclusive: a firmware version equal to the argument fails.
		/// </summary>
		public const string sSCRIPT_VERSIONTESTMAX         = "\r\n"
			+                                                  "if ( firmwareVersion < new ElveRo.PG5.Version({0}) ) {{\r\n";
		/// <summary>
		/// Becomes a single closing brace only through String.Format. Appended as plain text, it
		/// would emit two braces.
		/// </summary>
		public const string sSCRIPT_VERSIONTEST_RET        = "}}\r\n";
		/// <summary>
		/// The header returns a MessageList. The item name and location are kept for the OK message
		/// added by sSCRIPT_VALIDATION_RET.
		/// </summary>
		public const string sSCRIPT_VALIDATION             = "public static MessageList PropertyValidation("
			+                                                  "XmlElement xPropertyListRoot, "
			+                                                  "string sItem, "
			+                                                  "string sItemLocation, "
			+                                                  "string sCurrentSlotFullPath"
			+                                                  ")\r\n"
			+                                                  "{\r\n"
			+                                                  "PropTool.xPropertiesRoot = xPropertyListRoot;\r\n"
			+                                                  "MessageList messageList = new MessageList();\r\n";
		/// <summary>
		/// If the body added no message, an "OK_0000" entry for the item is added, so the result is
		/// never empty.
		/// </summary>
		public const string sSCRIPT_VALIDATION_RET         = "\r\n"
			+                                                  "if (messageList.Count == 0)\r\n"
			+                                                  "messageList.AddMessage(\"OK_0000\", sItem, sItemLocation);\r\n"
			+                                                  "return messageList;\r\n";
		/// <summary>
		/// These names must match the namespace, class and method names written in the fragments
		/// above, or the lookup of the compiled script finds nothing.
		/// </summary>
		public const string sTYPE_SCRIPT                   = "Script.PropertyScript";
		public const string sMETHOD_VALIDATION             = "PropertyValidation";
		public const string sMETHOD_NOTIFICATION           = "PropertyNotification";


		public PS_Global()
		{
		}
	}
}
