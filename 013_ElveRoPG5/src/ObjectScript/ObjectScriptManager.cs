using System;

using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using ElveRo.PG5;

using ElveRo.PG5.IniHandler;
using ElveRo.PG5.Messages;

namespace ElveRo.PG5.ObjectScript
{
    /// <summary>
    /// Global variables and methods usefull for object script management.
    /// </summary>
    public sealed class OS_Global
    {
        // Define the trace level
        public static TraceSwitch OS_Switch = new TraceSwitch("OS_Switch", "Object script handler trace switch");
        public OS_Global()
        {
        }

        public const string sSCRIPT_REFERENCES = 
            "using System;\r\n"+
            "using System.Xml;\r\n" +
            "using System.Collections;\r\n" +
            "using System.Collections.Generic;\r\n" +
            "" +
            "using ElveRo.PG5;\r\n" +
            "using ElveRo.PG5.XMLTools;\r\n" +
            "using ElveRo.PG5.Messages;\r\n" +
            "using ElveRo.PG5.DynamicMediaAllocation;\r\n" +
            "using ElveRo.PG5.IniHandler;\r\n" +
            "using ElveRo.PG5.XmlTemplateManager;\r\n" +
            "using ElveRo.PG5.DeviceConfigurationConversion;\r\n";
        public const string sSCRIPT_NAMESPACE = "namespace Script\r\n{\r\n";
        public const string sSCRIPT_CLASSHEADER = "public class ObjectScript\r\n{\r\n";
        public const string sSCRIPT_INSERTION = "public static bool IsObjectAllowedInSlot(string sObject, string sDestinationSlotFullPath, XmlElement xDeviceRoot, XmlElement xObjectToInsert)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\n";
        public const string sSCRIPT_INSERTION_RET = "\r\nreturn true;\r\n}\r\n";
        public const string sSCRIPT_VALIDATION = "public static MessageList ObjectValidation(XmlElement xDeviceRoot)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nMessageList messageList = new MessageList();\r\n";
        public const string sSCRIPT_VALIDATION_RET = "\r\nreturn messageList;\r\n}\r\n";
        public const string sSCRIPT_VERSIONLOAD =
            "\r\n" +"ElveRo.PG5.Version firmwareVersion = new ElveRo.PG5.Version();\r\n" +
            "if ( DevTool.IsPropertyDefined( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) )\r\n" +
            "\tfirmwareVersion = new ElveRo.PG5.Version( DevTool.GetStringProperty( ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_THIS, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWARE, ElveRo.PG5.XmlPropertyGrid.XPG_Global.sPROP_FIRMWAREVERSION ) );\r\n";
        public const string sSCRIPT_XMLTOINICONVERSION = "public static bool XMLToIniConversion(XmlElement xDeviceRoot, IniStructure iniConfig)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nXmlToIniTools.iniConfig = iniConfig;\r\nbool bResult = true;\r\n";
        public const string sSCRIPT_XMLTOINICONVERSION_RET = "\r\nreturn bResult;\r\n}\r\n";
        public const string sSCRIPT_INITOXMLCONVERSION = "public static bool IniToXMLConversion(IniStructure iniConfig, IniStructure pcdConfig, XmlElement xDeviceRoot, LanverexObjectManager objectManager)\r\n{\r\nDevTool.xDeviceRoot = xDeviceRoot;\r\nIniToXmlTools.iniConfig = iniConfig;\r\nIniToXmlTools.pcdConfig = pcdConfig;\r\nIniToXmlTools.objectManager = objectManager;\r\nbool bResult = true;\r\n";
        public const string sSCRIPT_INITOXMLCONVERSION_RET = "\r\nreturn bResult;\r\n}\r\n";

        public const string sTYPE_SCRIPT = "Script.ObjectScript";
        public const string sMETHOD_INSERTION = "IsObjectAllowedInSlot";
        public const string sMETHOD_VALIDATION = "ObjectValidation";
        public const string sMETHOD_XMLTOINICONVERSION = "XMLToIniConversion";
        public const string sMETHOD_INITOXMLCONVERSION = "IniToXMLConversion";
    }

    /// <summary>
    /// Manage every object script
    /// </summary>
    public class ObjectScriptManager
    {
        private bool bReadyToRun;
        private bool bInsertionScriptDefined;
        private bool bValidationScriptDefined;
        private bool bXmlToIniConvertionScriptDefined;
        private bool bIniToXmlConvertionScriptDefined;
        private ObjectScritpRunner runner;
        private string sObjectName;

        /// <summary>
        /// Constructor of the ObjectScriptManager.
        /// </summary>
        public ObjectScriptManager()
        {
            runner = new ObjectScritpRunner();
            sObjectName = string.Empty;
        }

        /// <summary>
        /// Check the scripts given as parameter. NB : Used to test the scripts in the ObjectScriptEditor.
        /// </summary>
        /// <param name="sInsertionScriptSource">Insertion script.</param>
        /// <param name="sValidationScriptSource">Validation script.</param>
        /// <param name="sXmlToIniConversion">XML to INI conversion script.</param>
        /// <param name="sIniToXmlConversion">INI to XML convertion script.</param>
        public void CheckScripts(string sInsertionScriptSource, string sValidationScriptSource, string sXmlToIniConversion, string sIniToXmlConversion)
        {
            SetScripts(sInsertionScriptSource, sValidationScriptSource, sXmlToIniConversion, sIniToXmlConversion, true);
        }

        /// <summary>
        /// Setup the scripts given as parameter.
        /// </summary>
        /// <param name="sInsertionScriptSource">Insertion script.</param>
        /// <param name="sValidationScriptSource">Validation script.</param>
        /// <param name="sXmlToIniConversion">XML to INI conversion script.</param>
        /// <param name="sIniToXmlConversion">INI to XML convertion script.</param>
        public void SetScripts(string sInsertionScriptSource, string sValidationScriptSource, string sXmlToIniConversion, string sIniToXmlConversion)
        {
            SetScripts(sInsertionScriptSource, sValidationScriptSource, sXmlToIniConversion, sIniToXmlConversion, false);
        }

        /// <summary>
        /// Setup the scripts given as parameter.
        /// </summary>
        /// <param name="sInsertionScriptSource">Insertion script.</param>
        /// <param name="sValidationScriptSource">Validation script.</param>
        /// <param name="sXmlToIniConversion">XML to INI conversion script.</param>
        /// <param name="sIniToXmlConversion">INI to XML convertion script.</param>
        /// <param name="check">Define if it's a check. we need to know it to know if we need to use Check (do not check integrity) or Compile (check integrity) method in ObjectScriptCompiler.</param>
        private void SetScripts(string sInsertionScriptSource, string sValidationScriptSource, string sXmlToIniConversion, string sIniToXmlConversion, bool check)
        {
            //
            // were is the script
            //
            bInsertionScriptDefined = !string.IsNullOrEmpty(sInsertionScriptSource);
            bValidationScriptDefined = !string.IsNullOrEmpty(sValidationScriptSource);
            bXmlToIniConvertionScriptDefined = !string.IsNullOrEmpty(sXmlToIniConversion);
            bIniToXmlConvertionScriptDefined = !string.IsNullOrEmpty(sIniToXmlConversion);

            if (!bInsertionScriptDefined && !bValidationScriptDefined && !bXmlToIniConvertionScriptDefined && !bIniToXmlConvertionScriptDefined)
            {
                bReadyToRun = true;
                System.Diagnostics.Trace.WriteLineIf(OS_Global.OS_Switch.TraceInfo, string.Format("Info: no script define for {0}.", sObjectName));
                return;
            }

            ObjectScriptSourceBuilder objectScripSourceBuilder = new ObjectScriptSourceBuilder();
            ObjectScriptCompiler objectScriptCompiler = new ObjectScriptCompiler();

            //
            // extract script
            //
            string sScriptClassSource = objectScripSourceBuilder.GetClassSourceCode(sInsertionScriptSource, sValidationScriptSource, sXmlToIniConversion, sIniToXmlConversion);

            //
            // compile script and get resulting assembly
            //
            try
            {
                Assembly objectScriptClassAssembly;
                if (check)
                    objectScriptClassAssembly = objectScriptCompiler.Check(sScriptClassSource);
                else
                    objectScriptClassAssembly = objectScriptCompiler.Compile(sScriptClassSource);

                //
                // extract method
                //
                if (objectScriptClassAssembly != null)
                {
                    runner.SetClassAssembly(objectScriptClassAssembly);

                    bReadyToRun = true;
                }
                else
                    bReadyToRun = false;
            }
            catch (Exception e)
            {
                if (check)
                    throw new Exception(string.Format("Error: assembly setup fail for '{0}' ({1}).", sObjectName, e.Message), e);

                System.Diagnostics.Trace.WriteLineIf(OS_Global.OS_Switch.TraceError, string.Format("Error: assembly setup fail for '{0}' ({1}).", sObjectName, e.Message));
                bReadyToRun = false;
            }
        }

        /// <summary>
        /// Allow to slot check if the object to instert is allow to be inserted in the destination slot (defined by the object script).
        /// </summary>
        /// <param name="sObject">Name of the object to add.</param>
        /// <param name="sDestinationSlotFullPath">Where the object will be inserted (ex: $root/Communication/Modem_DGES001/slot#0).</param>
        /// <param name="xDeviceRoot">Xml root node element of the device (in case the insertion need to check other part of the device to be done ex: free media).</param>
        /// <param name="xObjectToInsert">Node element of the object to be inserted (can be null if object did not exist in the device).</param>
        /// <returns>True if the object is allowed to be inserted in the slot.</returns>
        public bool IsAllowedInSlot(string sObject, string sDestinationSlotFullPath, XmlElement xDeviceRoot, XmlElement xObjectToInsert)
        {
            if (!bInsertionScriptDefined)
                return true;

            if (!bReadyToRun)
                return true;

            object[] parameters = new object[] { sObject, sDestinationSlotFullPath, xDeviceRoot, xObjectToInsert };
            return runner.RunInsertion(parameters);
        }

        /// <summary>
        /// Run the current object validation (defined by the object script).
        /// </summary>
        /// <param name="xDeviceRoot">Xml root node element of the device.</param>
        /// <returns>A MessageList with all the messages resulting from the validation.</returns>
        public MessageList RunValidation(XmlElement xDeviceRoot)
        {
            if (bReadyToRun && bValidationScriptDefined)
            {
                object[] parameters = new object[] { xDeviceRoot };
                return runner.RunValidation(parameters);
            }
            else
                return null;
        }

        /// <summary>
        /// Run the current object XML to INI conversion (defined by the object script).
        /// </summary>
        /// <param name="xDeviceRoot">Xml root node element of the device.</param>
        /// <param name="iniConfig">Contains the loaded PCP with all value.</param>
        /// <returns>True if the execution succeed.</returns>
        public bool RunXmlToIniConvertion(XmlElement xDeviceRoot, IniStructure iniConfig)
        {
            if (bReadyToRun && bXmlToIniConvertionScriptDefined)
            {
                object[] parameters = new object[] { xDeviceRoot, iniConfig };
                return runner.RunXmlToIniConversion(parameters);
            }
            else
                return false;
        }

        /// <summary>
        /// Run the current object INI to XML conversion (defined by the object script).
        /// </summary>
        /// <param name="iniConfig">Contains the loaded PCP with all value.</param>
        /// <param name="xDeviceRoot">Xml root node element of the device.</param>
        /// <returns>True if the execution succeed.</returns>
        public bool RunIniToXmlConvertion(IniStructure iniConfig, IniStructure pcdConfig, XmlElement xDeviceRoot, object xmlObjectManager)
        {
            if (bReadyToRun && bIniToXmlConvertionScriptDefined)
            {
                object[] parameters = new object[] { iniConfig, pcdConfig, xDeviceRoot, xmlObjectManager };
                return runner.RunIniToXmlConversion(parameters);
            }
            else
                return false;
        }

        #region Public properties
        /// <summary>
        /// Says if the script is valid and ready to be run (it compiled without error).
        /// </summary>
        public bool ReadyToRun
        {
            get
            {
                return bReadyToRun;
            }
        }

        /// <summary>
        /// The name of the object.
        /// </summary>
        public string ObjectName
        {
            set
            {
                sObjectName = value;
            }
            get
            {
                return sObjectName;
            }
        }
        #endregion
    }
}
