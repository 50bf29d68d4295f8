/*
 * Holds the trace switch for DBx script handling and the source text pieces of a generated C#
 * script. The pieces fit together in order: references, namespace, class header, method start,
 * generated body, method end. The namespace and class braces they open are not closed by these
 * constants. The type and method names name the generated code for later lookup.
 */
using System.Diagnostics;

namespace ElveRo.PG5.IOHandlingDBxScript
{
    public sealed class IOFromDBx_Global
    {

        #region Public constants

        public static TraceSwitch IOFromDBx_Switch = new TraceSwitch("IOFromDBx_Switch",  "IO handling from DBx script handler trace switch");

        public const string sSCRIPT_REFERENCES =
            "using System;\r\n" +
            "using System.Xml;\r\n" +
            "using System.Collections.Generic;\r\n" +
            "using ElveRo.PG5.XMLTools;\r\n" +
            "using ElveRo.PG5.DBxBinaryReaders;\r\n" +
            "using ElveRo.PG5.ConfigurationConversion;\r\n";

        public const string sSCRIPT_NAMESPACE =
            "namespace Script\r\n" +
            "{\r\n";

        public const string sSCRIPT_CLASSHEADER =
            "public class IOHandlingScript\r\n" +
            "{\r\n";

        /// <summary>
        /// Opens the method and sets bResult to true; the generated body may clear it, and
        /// sSCRIPT_GENERATION_RET returns it and closes the method.
        /// </summary>
        public const string sSCRIPT_GENERATION =
            "public static bool GenerateIOHandlingFromDBx(XmlElement xDeviceRoot, XmlElement xSlot, ModuleConfiguration moduleConfiguration)\r\n" +
            "{\r\n" +
            "DevTool.xDeviceRoot = xDeviceRoot;\r\n" +
            "bool bResult = true;\r\n";

        public const string sSCRIPT_GENERATION_RET =
            "\r\n" +
            "return bResult;\r\n" +
            "}\r\n";

        /// <summary>
        /// Must match the namespace, class and method names written in the fragments above.
        /// </summary>
        public const string sTYPE_SCRIPT = "Script.IOHandlingScript";
        public const string sMETHOD_GENERATION = "GenerateIOHandlingFromDBx";

        #endregion
    }
}
