/*
 * Holds the trace switch and the text pieces from which the C# source of an IO handling script is
 * assembled: using lines, a namespace, a class header, and a GenerateDBx method header that first
 * stores its xDeviceRoot argument in DevTool, plus a closing that returns true.
 */
namespace ElveRo.PG5.IOHandlingDBxScript
{
    public sealed class IOToDBx_Global
    {
		/// <summary>
		/// Its level is read from the configuration entry named IOToDBx_Switch and stays off when
		/// none is set.
		/// </summary>
		public static System.Diagnostics.TraceSwitch IOToDBx_Switch = new System.Diagnostics.TraceSwitch("IOToDBx_Switch", "DBx to IO handling script handler trace switch");

		// Script generation process
		public const string sSCRIPT_REFERENCES = 
			"using System;\r\n" +
			"using System.Xml;\r\n" +
			"using System.Collections.Generic;\r\n" +
			"using ElveRo.PG5;\r\n" +
			"using ElveRo.PG5.XMLTools;\r\n" +
			"using ElveRo.PG5.Messages;\r\n" +
			"using ElveRo.PG5.SymbolDefinitionBuilder;\r\n" +
			"using ElveRo.PG5.DBBuilder;\r\n";

		/// <summary>
		/// The namespace, class and method pieces each open a brace, but the return piece closes
		/// only the method's.
		/// </summary>
		public const string sSCRIPT_NAMESPACE  =			
			"namespace Script\r\n{\r\n";
		
		public const string sSCRIPT_CLASSHEADER = 
			"public class IOHandlingScript\r\n{\r\n";
		
		public const string sSCRIPT_GENERATION = 
			"public static bool GenerateDBx(XmlElement xDeviceRoot, XmlElement xSlot, ushort usSlotNumber, DBConfVersion configuratorVersion, DBSourceBuilder onboardConfiguration, DBSourceBuilder slotConfiguration, List<DBSourceBuilder> inputTransferDefinitionList, List<DBSourceBuilder> outputTransferDefinitionList, DBSourceBuilder slotDescription, List<SymbolDefinition> symbolDefinitionList)\r\n" +
			"{\r\n" +
			"DevTool.xDeviceRoot = xDeviceRoot;\r\n";

		public const string sSCRIPT_GENERATION_RET = 
			"\r\nreturn true;\r\n}\r\n";

		// Script class and method used by the IO handling DBx builder
		public const string sTYPE_SCRIPT  = "Script.IOHandlingScript";
		/// <summary>
		/// sTYPE_SCRIPT joins the namespace and class names above, and this matches the method name
		/// in sSCRIPT_GENERATION, so renaming a piece needs these updated.
		/// </summary>
		public const string sMETHOD_GENERATION = "GenerateDBx";
	}
}
