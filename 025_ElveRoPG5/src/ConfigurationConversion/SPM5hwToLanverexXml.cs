using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.SourceCodeCreater;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.PG5.ConfigurationConversion
{
    /// <summary>
    /// SPM5hw to XML conversion class: the device of a settings file (.5hw), the inverse of LanverexXmlToSPM5hw.
    /// The controller type comes from the PCD type of the file, the settings are converted by the template script
    /// of the controller (IniToXmlConversionScript).
    /// </summary>
    public class SPM5hwToLanverexXml
    {
        #region Private attributes

        // Settings file read by GetPCDType.
        private IniStructure iniConfig;

        // Set when the user cancelled the choice of the controller type.
        private bool bCancelled;

        private LanverexObjectManager objectManager;

        #endregion

        #region Public functions

        public SPM5hwToLanverexXml(LanverexObjectManager objectManager)
        {
            this.objectManager = objectManager;
        }

        /// <summary>
        /// Controller type (template object name) of a settings file, from the PCD type of its [Pcd] section. When
        /// several controllers have that type, the user picks one (if there is an owner window) or the first is taken.
        /// </summary>
        /// <returns>The object name; CC_Global.s5HW_FILENOTFOUND or CC_Global.sUNKOWNTYPE when the file or its PCD
        /// type is missing; null if no controller has the type or the user cancelled.</returns>
        public string GetPCDType(string sIniDataFilePath, IWin32Window ownerForm, HelpManager helpManager)
        {
            bCancelled = false;
            if (!File.Exists(sIniDataFilePath))
            {
                return CC_Global.s5HW_FILENOTFOUND;
            }
            iniConfig = IniStructure.ReadIni(sIniDataFilePath);
            string sPCDType = iniConfig == null ? null : iniConfig.GetValue("Pcd", "PcdType");
            if (string.IsNullOrEmpty(sPCDType))
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : no PCD type in '{0}'.", sIniDataFilePath));
                return CC_Global.sUNKOWNTYPE;
            }

            List<string> devices = new List<string>();
            foreach (string sCategory in new string[] { SCC_Global.sCONTROLLER_CLASSIC, SCC_Global.sCONTROLLER_ETHERNETRIO,
                LanverexLib.IsBUESEnabled() ? SCC_Global.sCONTROLLER_BUES : null })
            {
                if (sCategory == null)
                    continue;
                foreach (LanverexObjectData objectData in objectManager.GetMultipleObjectsData(null, sCategory))
                {
                    string sTypeConstant = objectManager.controllerTypeList.GetPCDTypeConstantFromXml(objectData.Name);
                    if (SameType(sTypeConstant, sPCDType))
                        devices.Add(objectData.Name);
                }
            }
            if (devices.Count == 0)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : PCD type '{0}' not supported.", sPCDType));
                return null;
            }
            if (devices.Count == 1 || ownerForm == null)
            {
                return devices[0];
            }
            DeviceSelectionForm selectionForm = new DeviceSelectionForm(objectManager, devices);
            selectionForm.HelpManager = helpManager;
            selectionForm.DeviceName = devices[0];
            if (selectionForm.ShowDialog(ownerForm) != DialogResult.OK || string.IsNullOrEmpty(selectionForm.DeviceName))
            {
                bCancelled = true;
                return null;
            }
            return selectionForm.DeviceName;
        }

        /// <summary>
        /// Sets the objects and properties of the device from the settings file read by GetPCDType, and from the
        /// configuration file of the PCD (PCD.SCFG) if there is one.
        /// </summary>
        public bool SetDeviceConfiguration(XmlElement xDevice, string sSCFGFilePath)
        {
            if (iniConfig == null)
            {
                return false;
            }
            IniStructure pcdConfig = null;
            if (!string.IsNullOrEmpty(sSCFGFilePath) && File.Exists(sSCFGFilePath))
            {
                pcdConfig = IniStructure.ReadIni(sSCFGFilePath);
            }
            bool bResult = objectManager.ScriptIniToXmlConversion(iniConfig, pcdConfig ?? new IniStructure(), xDevice);
            if (!bResult)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceError, string.Format("Error : INI to XML conversion error for '{0}'.", xDevice.GetAttribute("name")));
            }
            return bResult;
        }

        /// <summary>
        /// The device of a settings file uploaded from the PCD (with its configuration file).
        /// </summary>
        /// <param name="bIsError">True if the device could not be made; false with a null result: the user
        /// cancelled.</param>
        public DevDocument GetXmlDocumentFromSettingsFile(string sIniDataFilePath, string sSCFGFilePath, IWin32Window ownerForm, HelpManager helpManager, out bool bIsError)
        {
            bIsError = false;
            string sDeviceName = GetPCDType(sIniDataFilePath, ownerForm, helpManager);
            if (bCancelled)
            {
                return null;
            }
            bIsError = true;
            if (sDeviceName == null || sDeviceName == CC_Global.s5HW_FILENOTFOUND || sDeviceName == CC_Global.sUNKOWNTYPE)
            {
                return null;
            }
            DevDocument deviceDocument = new DevDocument(objectManager);
            if (!deviceDocument.New(sDeviceName) || !SetDeviceConfiguration(deviceDocument.GetDeviceElement(), sSCFGFilePath))
            {
                return null;
            }
            bIsError = false;
            return deviceDocument;
        }

        #endregion

        #region Local functions

        /// <summary>PCD type constants are written with '_' or '.' between their parts ("PCD3_M5540", "PCD3.M5540").</summary>
        private static bool SameType(string sTypeConstant, string sPCDType)
        {
            if (string.IsNullOrEmpty(sTypeConstant))
                return false;
            return string.Compare(sTypeConstant.Replace('.', '_'), sPCDType.Trim().Replace('.', '_'), StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion
    }
}
