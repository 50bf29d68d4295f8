using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml;

using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.ConfigurationConversion
{
    /// <summary>
    /// XML to SPM5hw conversion class.
    /// </summary>
    public class LanverexXmlToSPM5hw
    {
        #region Private attributes

        // Ini config structure.
        private IniStructure iniConfig;

        // XML data document.
        private XmlElement xDeviceRoot;

        // The PCD.
        private string sPCDType;

        // XML is converted by the device plug-in
        private LanverexObjectManager objectManager;

        #endregion

        #region Public functions


        /// <summary>
        /// A constructor
        /// </summary>
        public LanverexXmlToSPM5hw(LanverexObjectManager objectManager)
        {
            this.objectManager = objectManager;
        }

        /// <summary>
        /// Convert the XML file to INI file.
        /// </summary>
        /// <param name="sXmlDataFilePath">Input XML file path.</param>
        /// <param name="sIniDataFilePath">Output INI file path.</param>
        /// <returns>true if success.</returns>
        public bool XmlToIni(string sXmlDataFilePath, string sIniDataFilePath)
        {
            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceVerbose, "Verbose : XML to INI conversion : =>");

            iniConfig = OpenIniFile(sIniDataFilePath);
            xDeviceRoot = OpenXmlDeviceDocument(sXmlDataFilePath);

            if (xDeviceRoot is null)
            {
                return false;
            }

            DevTool.xDeviceRoot = xDeviceRoot;
            sPCDType = DevTool.GetDeviceName();
            if (string.IsNullOrEmpty(sPCDType))
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : Device name not found in XML file '{0}'.", sXmlDataFilePath));

                return false;
            }

            // Set version to 2
            iniConfig.ModifyValue("General", "Version", "2", true);

            // Convert
            bool bResult = objectManager.ScriptXmlToIniConversion(xDeviceRoot, iniConfig);
            if (!bResult)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : conversion error for '{0}'.", sXmlDataFilePath));
            }

            bResult &= SaveUpdatedIniFile(iniConfig, sIniDataFilePath);

            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceVerbose, "Verbose : XML to INI conversion : <=");

            return bResult;
        }

        #endregion

        #region Local functions

        /// <summary>
        /// Open a specified INI configuration file.
        /// </summary>
        /// <param name="sIniDataFilePath">The INI file.</param>
        /// <returns>The parameters block.</returns>
        private IniStructure OpenIniFile(string sIniDataFilePath)
        {
            IniStructure iniConfig = IniStructure.ReadIni(sIniDataFilePath);
            if (iniConfig is null)
            {
                // Create new...
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : unable to read settings in '{0}' file then creates new file.", sIniDataFilePath));
                iniConfig = new IniStructure();
            }

            return iniConfig;
        }

        /// <summary>
        /// Read XML document.
        /// </summary>
        /// <param name="sXmlDataFilePath">The path of XML file.</param>
        /// <returns>The XML element containing the device configuration or null if failed.</returns>
        private XmlElement OpenXmlDeviceDocument(string sXmlDataFilePath)
        {
            XmlDocument xConfig = new XmlDocument();
            xConfig.XmlResolver = null;

            try
            {
                xConfig.Load(sXmlDataFilePath);
            }
            catch (Exception exp)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : unable to open XML document '{0}' file ('{1}').", sXmlDataFilePath,
                    exp.Message));
                return null;
            }


            // Reading device configuration element.
            XmlElement xDeviceRoot;
            try
            {
                xDeviceRoot = (XmlElement)xConfig.SelectSingleNode("LanverexObjectData/Object");
            }
            catch
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : unable to get the device element in XML document '{0}'.", sXmlDataFilePath));

                return null;
            }
            return xDeviceRoot;
        }

        /// <summary>
        /// Save the INI configuration file.
        /// </summary>
        /// <param name="iniConfiguration">The configuration object to save.</param>
        /// <param name="sIniDataFilePath">The INI file.</param>
        /// <returns>Returns true if the file was successfully saved.</returns>
        private bool SaveUpdatedIniFile(IniStructure iniConfiguration, string sIniDataFilePath)
        {
            // Write ini to temp file
            string sIniTempFilePath = LanverexLib.ChangeFileExtension(sIniDataFilePath, ".5h$");
            IniStructure.WriteIni(iniConfig, sIniTempFilePath);
            bool bResult = true;
            if (!LanverexLib.FileCompare(sIniDataFilePath, sIniTempFilePath))
            {
                try
                {
                    File.Copy(sIniTempFilePath, sIniDataFilePath, true);
                }
                catch (Exception exp)
                {
                    bResult = false;

                    Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : unable to copy the file '{0}' into '{1}' ('{2}').", sIniTempFilePath,
                        sIniDataFilePath, exp.Message));
                }
            }

            // Remove temp file
            try
            {
                File.Delete(sIniTempFilePath);
            }
            catch (Exception exp)
            {
                bResult = false;
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : unable to delete the temp file '{0}' ('{1}').", sIniTempFilePath,
                    exp.Message));
            }

            return bResult;
        }

        #endregion

        #region Public functions

        public string GetOnlineChannel(string sIniDataFilePath)
        {
            IniStructure iniConfig = IniStructure.ReadIni(sIniDataFilePath);
            if (iniConfig is null)
            {
                return null;
            }

            return iniConfig.GetValue("GoOnline", "Channel");
        }
        #endregion
   }
}
