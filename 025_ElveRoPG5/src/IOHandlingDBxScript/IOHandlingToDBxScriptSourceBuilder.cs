/*
 * Wraps a fragment of script code in a complete C# source text. The result is a class
 * Script.IOHandlingScript with one static GenerateDBx method, and the fragment becomes the method
 * body, able to use its parameters directly. DevTool.xDeviceRoot is set from the first argument
 * before the fragment runs. The method returns true unless the fragment returns first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using ElveRo.PG5;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.Messages;
using ElveRo.PG5.SymbolDefinitionBuilder;
using ElveRo.PG5.DBBuilder;

namespace ElveRo.PG5.IOHandlingDBxScript
{
	internal class IOHandlingToDBxScriptSourceBuilder
	{
		private string sName;

		public IOHandlingToDBxScriptSourceBuilder()
		{
			sName = string.Empty;
		}

		public string GetClassSourceCode(string sScriptCode)
		{
			// A null or empty script gives an empty string, not a class with an empty method.
			if (String.IsNullOrEmpty(sScriptCode))
				return string.Empty;

			StringBuilder sb = new StringBuilder();

			sb.Append("using System;\r\nusing System.Xml;\r\nusing System.Collections.Generic;\r\nusing ElveRo.PG5;\r\nusing ElveRo.PG5.XMLTools;\r\nusing ElveRo.PG5.Messages;\r\nusing ElveRo.PG5.SymbolDefinitionBuilder;\r\nusing ElveRo.PG5.DBBuilder;\r\n");

			sb.Append("namespace Script\r\n{\r\n");
			sb.Append("public class IOHandlingScript\r\n{\r\n");
			sb.Append("public static bool GenerateDBx(XmlElement xDeviceRoot, XmlElement xSlot, ushort usSlotNumber, DBConfVersion configuratorVersion, DBSourceBuilder onboardConfiguration, DBSourceBuilder slotConfiguration, List<DBSourceBuilder> inputTransferDefinitionList, List<DBSourceBuilder> outputTransferDefinitionList, DBSourceBuilder slotDescription, List<SymbolDefinition> symbolDefinitionList)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\n");
			// Restarts line numbering at the fragment's first line, so errors are reported against
			// the script's own lines.
			sb.Append("#line 1\r\n");

			sb.Append(sScriptCode);

			sb.Append("\r\nreturn true;\r\n}\r\n");
			sb.Append("\r\n}\r\n}");

			return sb.ToString();
		}

		public string Name
		{
			get { return sName; }
			set { sName = value; }
		}
	}
}
