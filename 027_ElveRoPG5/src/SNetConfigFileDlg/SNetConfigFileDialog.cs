/*
 * Lets the user pick an S-Net configuration file and copies bus parameters, the device address and
 * its master or slave role from that file into a device's XML property node. The caller sets
 * PropertyNode, DeviceFilePath and optionally RelativeFileName, calls ShowDialog, then reads
 * XmlPropertiesModified and RelativeFileName. After the user accepts, SNetSettingsUpdater reads
 * the file, looks up the device among the master and slaves, and writes the values through the
 * shared static XMLTools.PropTool root. On failure an error message appears and the stored file
 * name is cleared. Names are kept relative to the device directory, while browsing starts one
 * directory above it.
 */
using System;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using ElveRo.PG5.LanguageManagement;
using System.Xml;
using ElveRo.PG5.SNetConfigReading;

namespace ElveRo.PG5.SNetConfigFileDlg
{
    public class SNetSettingsUpdater
    {
        /// <summary>
        /// Assigned in UpdateXmlSettingsFromSNet; the private helpers read it, so they only work
        /// after that method has loaded a file.
        /// </summary>
        SNetConfigReader configReader;

        public SNetSettingsUpdater()
        {
        }

        /// <summary>
        /// Sets the busparameters and the device address from the bus configuration file 
        /// </summary>
        /// <param name="sSNetConfigFilePath"></param>
        /// <param name="xPropertyNode">the property node from the device file that gets the property value</param>
        /// <param name="bXmlModified">whether a property value was changed with the new value</param>
        /// <returns>whether the device is included in the bus configuration</returns>
        public bool UpdateXmlSettingsFromSNet(string sSNetConfigFilePath, XmlNode xPropertyNode, string sDeviceFile, out bool bXmlModified)
        {
            // Set before any early return, so every false result also reports no modification.
            bXmlModified = false;
            configReader = new SNetConfigReader();
            configReader.Read(sSNetConfigFilePath);
            // An invalid config file returns false without touching the XML node.
            if (!configReader.ConfigValid)
            {
                return false;
            }

            bool bMaster;
            int iAddress;
            // The device's address and role come from the matching master or slave entry.
            if (!IsDeviceInProject(sDeviceFile, out bMaster, out iAddress))
            {
                return false;
            }

            // Both calls always run, because |= on bool evaluates its right side; the result is
            // true if either step changed a value.
            bXmlModified = UpdateBusSettings(xPropertyNode);
            bXmlModified |= UpdateAddressAndDeviceType(xPropertyNode, iAddress, bMaster);
            return true;
        }

        private bool IsDeviceInProject(string sDeviceFilePath, out bool bMaster, out int iAddress)
        {
            // Not-found defaults; the caller never uses them when false is returned.
            bMaster = true;
            iAddress = -1;

            // The config lists devices by their .lanverex5pc path, so the device file's extension
            // is swapped before an exact, case-sensitive string comparison.
            string sLanverex5pcFileName = LanverexLib.ChangeFileExtension(sDeviceFilePath, ".lanverex5pc");

            // The master is checked first, so if the same path is also listed as a slave it is
            // treated as master.
            if (configReader.Master.sPath == sLanverex5pcFileName)
            {
                iAddress = configReader.Master.iAddress;
                return true;
            }
            else
            {
                // The first slave with a matching path decides the address.
                foreach (SNetConfigReader.Device slave in configReader.SlaveList)
                {
                    if (slave.sPath == sLanverex5pcFileName)
                    {
                        bMaster = false;
                        iAddress = slave.iAddress;
                        return true;
                    }
                }
                return false;
            }
        }

        private bool UpdateBusSettings(XmlNode xPropertyNode)
        {
            // PropTool works on a static root, so it is pointed at this node before any set; the
            // cast throws if the node is not an XmlElement.
            XMLTools.PropTool.xPropertiesRoot = (XmlElement)xPropertyNode;

            // Profile and baud rate are stored as codes in the config and converted by
            // IniToXmlTools; the timing values below are written as plain decimal strings.
            bool bValueModified = XMLTools.PropTool.SetPropertyValueString(
                "busprofile",
                DeviceConfigurationConversion.IniToXmlTools.GetProfileFromProfileID(configReader.BusSettings.iProfile.ToString()));

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "baudrateprofisbus",
                DeviceConfigurationConversion.IniToXmlTools.GetBaudRateProfiSBusFromCode(configReader.BusSettings.iBaudRate.ToString()));

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "slottime",
                configReader.BusSettings.iSlotTime.ToString());

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "mintsdr",
                configReader.BusSettings.iMinTsdr.ToString());

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "maxtsdr",
                configReader.BusSettings.iMaxTsdr.ToString());

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "quiettime",
                configReader.BusSettings.iQuietTime.ToString());

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "setuptime",
                configReader.BusSettings.iSetupTime.ToString());

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "gap",
                configReader.BusSettings.iGAP.ToString());

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "hsa",
                configReader.BusSettings.iHSA.ToString());

            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "retries",
                configReader.BusSettings.iRetries.ToString());

            // True if any one of the ten properties reported a change.
            return bValueModified;
        }

        private bool UpdateAddressAndDeviceType(XmlNode xPropertyNode, int iAddress, bool bMaster)
        {
            // The root is set again so this method does not depend on UpdateBusSettings having run
            // first.
            XMLTools.PropTool.xPropertiesRoot = (XmlElement)xPropertyNode;
            bool bValueModified = XMLTools.PropTool.SetPropertyValueString(
                "address",
                iAddress.ToString());

            // The role is written as a slave flag: master gives "0", slave gives "1".
            bValueModified |= XMLTools.PropTool.SetPropertyValueString(
                "slaveprofisbus",
                bMaster? "0" : "1");

            return bValueModified;
        }
    }

    /// <summary>
    /// Specialized OpenFileDialog for choosing a S-Net configuration file and updating bus settings.
    /// </summary>
    public class SNetConfigFileDialog
    {
        LanguageManager languageManager;
        string sRelativeFileName;       // refers to the file name which should be shown (and saved in the device file)

        // for updating bus settings after the dialoga was closed with OK
        XmlNode xPopertyNode;
        string sDeviceFilePath;
        /// <summary>
        /// Only written inside ShowDialog; a cancelled dialog leaves the previous value.
        /// </summary>
        bool bXmlPropertiesModified;

        public SNetConfigFileDialog()
        {
            // Resolves the dialog texts and error message keys used below.
            languageManager = new LanguageManager(this);
        }

        public void ShowDialog(IWin32Window parentForm)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // show dialog at the project lecel
            string sBaseDirPath = GetProjectDirectoryPathFromDeviceFilePath(sDeviceFilePath);
            // With no usable project directory, the dialog keeps its own initial directory.
            if(!string.IsNullOrEmpty(sBaseDirPath))
            {
                openFileDialog.InitialDirectory = sBaseDirPath;
            }

            string sDeviceDirPath = GetDeviceDirectoryPathFromDeviceFilePath(sDeviceFilePath);
            // setting the absolute initial value for the FileName
            if (!string.IsNullOrEmpty(sRelativeFileName))
            {
                // The stored name is relative to the device directory, so it is made absolute to
                // preselect the previous file.
                openFileDialog.FileName = LanverexLib.GetFullPath(sDeviceDirPath, RelativeFileName);
            }

            // customize the dialog
            openFileDialog.Title = languageManager.GetMessage("@S-NetOpenFileDialogTitle");
            openFileDialog.DefaultExt = languageManager.GetMessage("@S-NetOpenFileDialogDefaultExtension");
            // Filter and default extension come from language resources, so the allowed file types
            // are defined there.
            openFileDialog.Filter = languageManager.GetMessage("@S-NetOpenFileDialogFilter");

            if (openFileDialog.ShowDialog(parentForm) == DialogResult.OK)
            {
                // A new updater per selection, so no reader state carries over between files.
                SNetSettingsUpdater settingsUpdater = new SNetSettingsUpdater();
                bool bModifiedXml;
                // The absolute chosen path is read; only after success is it turned into a
                // relative name.
                if (settingsUpdater.UpdateXmlSettingsFromSNet(openFileDialog.FileName, xPopertyNode, sDeviceFilePath, out bModifiedXml))
                {
                    bXmlPropertiesModified = bModifiedXml;
                    // only if the update is successfull the file name can be changed
                    sRelativeFileName = LanverexLib.GetRelativePath(sDeviceDirPath, openFileDialog.FileName);
                }
                else
                {
                    // Shown both for an invalid config file and for a device missing from a valid
                    // one, since both return false.
                    languageManager.Show(parentForm, "@S_NetOpenFileDialogDeviceNotInNetwork",
                        "@S_NetOpenFileDialogDeviceNotInNetworkTitle",
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error, 
                        MessageBoxDefaultButton.Button1);
                    bXmlPropertiesModified = false;
                    // A failed choice also drops any earlier selection, leaving the name empty.
                    RelativeFileName = string.Empty;
                }
            }
            // Disposed on every path, whether the user accepted or cancelled.
            openFileDialog.Dispose();
        }

        /// <summary>
        /// gets or sets the current name of the loaded config
        /// </summary>
        public string RelativeFileName
        {
            get
            {
                return sRelativeFileName;
            }

            set
            {
                sRelativeFileName = value;
            }
        }

        /// <summary>
        /// Must be set before ShowDialog; it is the node the updater writes into.
        /// </summary>
        public XmlNode PropertyNode
        {
            set
            {
                xPopertyNode = value;
            }
        }

        /// <summary>
        /// Used to find the initial directories and to match the device inside the config.
        /// </summary>
        public string DeviceFilePath
        {
            set
            {
                sDeviceFilePath = value;
            }
        }

        /// <summary>
        /// Reflects the last accepted selection: false after a failure, unchanged after a cancel.
        /// </summary>
        public bool XmlPropertiesModified
        {
            get
            {
                return bXmlPropertiesModified;
            }
        }

        /// <returns>null if failure occured</returns>
        private string GetProjectDirectoryPathFromDeviceFilePath(string sDeviceFilePath)
        {
            // No device path gives null, which ShowDialog treats as no initial directory.
            if (string.IsNullOrEmpty(sDeviceFilePath))
            {
                return null;
            }
            try
            {
                // remove the last directory
                string sProjectDir = LanverexLib.GetParentDir(sDeviceFilePath);
                // Cuts at the last separator to drop one more level, for example "C:\Proj\Dev"
                // becomes "C:\Proj"; with no separator LastIndexOf gives -1 and Remove throws,
                // which returns null.
                return sProjectDir.Remove(sProjectDir.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <returns>null if failure occured</returns>
        private string GetDeviceDirectoryPathFromDeviceFilePath(string sDeviceFilePath)
        {
            if (string.IsNullOrEmpty(sDeviceFilePath))
            {
                return null;
            }
            try
            {
                // This directory is the base for turning the chosen file into a relative name and
                // back.
                return LanverexLib.GetParentDir(sDeviceFilePath);
            }
            catch (Exception)
            {
                // Any failure resolving the directory gives null rather than an exception.
                return null;
            }
        }
    }
}
