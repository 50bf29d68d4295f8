/*
 * Reads an S-Net configuration file with SNetConfigReader and pushes its bus settings into each
 * listed device. Each device is the master or a slave that has a configuration path. UpdateInFiles
 * edits the .saiadev device files through DevConfAuto. UpdateInViewOrFiles first looks for an open
 * ViewForm showing that device and, when it finds one, edits the form's in-memory XML through
 * DevTool instead. A device slot is changed only if its Profi-S-Bus is enabled, it takes its
 * configuration from a file, and that file, resolved against the device's directory, equals the
 * given S-Net file name. Per-device results are combined with logical AND.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.SNetConfigReading;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.DeviceConfigurationConversion;

namespace ElveRo.PG5.SNetConfigUpdater
{
    class UpdateSNetCommandManager
    {
        /// <summary>
        /// Shared by every method here: Info level reports skipped or failed devices, Warning
        /// reports malformed slot names and update problems, and Verbose reports successes.
        /// </summary>
        public static TraceSwitch SNetUpdaterSwitch = new TraceSwitch("SNetUpdaterSwitch", "S-Net updater trace switch");

        public UpdateSNetCommandManager()
        {
        }

        /// <summary>
        /// Returns false at once if the S-Net file cannot be read. Otherwise it returns true only
        /// if every device with a path was updated. A device without a path is traced but does not
        /// turn the result false.
        /// </summary>
        public bool UpdateInFiles(string sSNetFileName)
        {
            SNetConfigReader snetConfigReader = new SNetConfigReader();
            if (!snetConfigReader.Read(sSNetFileName))
            {
                Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info: Unable to get S-Net infos in '{0}'.", sSNetFileName));
                return (false);
            }

            // Starts true, so a network in which no device has a path still reports success.
            bool bRetour = true;
            if (!String.IsNullOrEmpty(snetConfigReader.Master.sPath))
            {
                bRetour = UpdateDeviceInFile(snetConfigReader.Master, snetConfigReader.BusSettings, sSNetFileName);
            }
            else
            {
                Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info : no device definition for S-Net device '{0}'.", snetConfigReader.Master.sName));
            }
            foreach (SNetConfigReader.Device slave in snetConfigReader.SlaveList)
            {
                if (!String.IsNullOrEmpty(slave.sPath))
                {
                    // The compound assignment always evaluates its right side, so after one slave
                    // fails the remaining slaves are still updated and only the final result
                    // records the failure.
                    bRetour &= UpdateDeviceInFile(slave, snetConfigReader.BusSettings, sSNetFileName);
                }
                else
                {
                    Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info : no device definition for S-Net device '{0}'.", slave.sName));
                }

            }
            return (bRetour);
        }

        /// <summary>
        /// Same flow as UpdateInFiles, but an open device document takes priority over its file.
        /// The form path edits the in-memory document and does not save it to disk.
        /// </summary>
        public bool UpdateInViewOrFiles(string sSNetFileName, Form[] forms)
        {
            SNetConfigReader snetConfigReader = new SNetConfigReader();
            if (!snetConfigReader.Read(sSNetFileName))
            {
                Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info: Unable to get S-Net infos in '{0}'.", sSNetFileName));
                return (false);
            }

            bool bRetour = true;
            if (!String.IsNullOrEmpty(snetConfigReader.Master.sPath))
            {
                // The extension is changed to .saiadev before the lookup so that the path matches
                // the one UpdateDeviceInFile would open and the path stored on an open form's
                // document.
                string sDevicePath = LanverexLib.ChangeFileExtension(snetConfigReader.Master.sPath, ".saiadev");
                ViewForm viewForm = GetViewFormFromDevicePath(forms, sDevicePath);
                if (viewForm != null)
                {
                    bRetour = UpdateDeviceInForm(viewForm, snetConfigReader.Master, snetConfigReader.BusSettings, sSNetFileName);
                }
                else
                {
                    bRetour = UpdateDeviceInFile(snetConfigReader.Master, snetConfigReader.BusSettings, sSNetFileName);
                }
            }
            else
            {
                Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info : no device definition for S-Net device '{0}'.", snetConfigReader.Master.sName));
            }
            foreach (SNetConfigReader.Device slave in snetConfigReader.SlaveList)
            {
                if (!String.IsNullOrEmpty(slave.sPath))
                {
                    string sDevicePath = LanverexLib.ChangeFileExtension(slave.sPath, ".saiadev");
                    ViewForm viewForm = GetViewFormFromDevicePath(forms, sDevicePath);
                    if (viewForm != null)
                    {
                        bRetour &= UpdateDeviceInForm(viewForm, slave, snetConfigReader.BusSettings, sSNetFileName);
                    }
                    else
                    {
                        bRetour &= UpdateDeviceInFile(slave, snetConfigReader.BusSettings, sSNetFileName);
                    }
                }
                else
                {
                    Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info : no device definition for S-Net device '{0}'.", slave.sName));
                }

            }
            return (bRetour);
        }

        /// <summary>
        /// Update the device configuration in the device file corresping to the config path in the device S-Net config
        /// </summary>
        /// <param name="snetDeviceCfg">the S-Net configuration infos of the device</param>
        /// <param name="snetBusSettings">the S-Net bus setting (id same for all device in a S-Net)</param>
        /// <param name="sSNetFileName">the S-Net with the configuration for all devices connected in the S-Net</param>
        private bool UpdateDeviceInFile(SNetConfigReader.Device snetDeviceCfg, SNetConfigReader.SNetBusSetting snetBusSettings, string sSNetFileName)
        {
            // The device file is opened under the .saiadev extension whatever extension the S-Net
            // file gave for the device path.
            string sDevicePath = LanverexLib.ChangeFileExtension(snetDeviceCfg.sPath, ".saiadev");
            string sDeviceDirPath = UpdateSNetCommandManager.GetDeviceDirectoryPathFromDeviceFilePath(sDevicePath);

            IDevConfAuto devConfAuto = new DevConfAuto.DevConfAuto();
            DevDocument document = devConfAuto.Open(sDevicePath);
            if (document == null)
            {
                Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info : Unable to open Xml device document '{0}'.", sDevicePath));
                return (false);
            }
            // Each slot name is expected in two dot-separated parts, which are passed separately
            // to GetProfiSBus and SetProfiSBus. For example, "a.b" gives "a" and "b", while "a" or
            // "a.b.c" is skipped with a warning.
            string[] sSlots = devConfAuto.GetProfiSBusSlotsName(document);
            foreach (string sName in sSlots)
            {
                string[] sValue = sName.Split(new char[] { '.' });
                if (sValue.Length != 2)
                {
                    Trace.WriteLineIf(SNetUpdaterSwitch.TraceWarning, String.Format("Warning : slot name not valid : '{0}'.", sName));
                    continue;
                }
                bool bEnable, bSlave;
                uint iAddress;bool bEnableConfigFromFile;
                string sConfigFilePath;int iBaudRate;string sProfile;
                devConfAuto.GetProfiSBus(document, sValue[0], sValue[1], out bEnable, out bSlave, out iAddress, out bEnableConfigFromFile, out sConfigFilePath, out iBaudRate, out sProfile);
                // The path test uses ordinal, case-sensitive string equality. This differs from
                // the case-insensitive comparison used to find an open form.
                if (bEnable && (bEnableConfigFromFile == true) && (LanverexLib.GetFullPath(sDeviceDirPath,sConfigFilePath) == sSNetFileName))
                {
                    // The enable, slave, config-from-file and file-path values read from the slot
                    // are written back unchanged. Only the address, baud rate and profile come
                    // from the S-Net settings. Int32.Parse throws FormatException if the converted
                    // baud rate text is not a number.
                    bool bRetour = devConfAuto.SetProfiSBus(document, sValue[0], sValue[1], bEnable, bSlave, (uint)snetDeviceCfg.iAddress, bEnableConfigFromFile, sConfigFilePath, Int32.Parse(IniToXmlTools.GetBaudRateProfiSBusFromCode(snetBusSettings.iBaudRate.ToString())), IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()));
                    // Timing values are written only when the profile maps to "userdef". Other
                    // profiles keep the device's existing timing.
                    if (IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()) == "userdef")
                    {
                        bRetour &= devConfAuto.SetProfiSBusTiming(document, sValue[0], sValue[1], (uint)snetBusSettings.iSlotTime, (uint)snetBusSettings.iMinTsdr, (uint)snetBusSettings.iMaxTsdr, (uint)snetBusSettings.iQuietTime, (uint)snetBusSettings.iSetupTime, (uint)snetBusSettings.iGAP, (uint)snetBusSettings.iHSA, (uint)snetBusSettings.iRetries);
                    }
                    // Save runs even when a setter returned false, because the right side of the
                    // compound assignment is always evaluated.
                    bRetour &= devConfAuto.Save(document,sDevicePath);
                    if (bRetour)
                    {
                        Trace.WriteLineIf(SNetUpdaterSwitch.TraceVerbose, String.Format("Verbose : Successfully update Profi-S-Bus parameter for the device '{0}'.", snetDeviceCfg.sPath));
                    }
                    else
                    {
                        Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info : Profi-S-Bus parameter of device '{0}' not updated.", snetDeviceCfg.sPath));
                    }
                    // Only the first matching slot is updated. Any later slot that points to the
                    // same S-Net file is left unchanged.
                    return (bRetour);
                }        
            }
            // Reached when no slot is enabled, file-configured and pointing at this S-Net file.
            // Returning false makes the caller's overall result false.
            Trace.WriteLineIf(SNetUpdaterSwitch.TraceInfo, String.Format("Info : No Profi-S-Bus update done for the device '{0}'", snetDeviceCfg.sPath));
            return (false);
        }

        /// <summary>
        /// Returns true as soon as a matching slot has been handled, even if a setter failed,
        /// because such failures are only traced as a warning. Returns false when no slot in
        /// "onboardcomms" matches. Unlike the file path, all timing values are compared and written
        /// whatever the profile.
        /// </summary>
        private bool UpdateDeviceInForm(ViewForm viewForm, SNetConfigReader.Device snetDeviceCfg, SNetConfigReader.SNetBusSetting snetBusSettings, string sSNetFileName)
        {
            string sDeviceDirPath = UpdateSNetCommandManager.GetDeviceDirectoryPathFromDeviceFilePath(viewForm.Document.FilePath);
            // DevTool works on a static root element. It must point at this form's device before
            // the slots are queried, and it keeps this value after the method returns.
            DevTool.xDeviceRoot = viewForm.Document.GetDeviceElement();
            XmlNodeList xSlotList = DevTool.GetSlotList("onboardcomms");
            foreach (XmlNode xSlot in xSlotList)
            {
                // The && short-circuits, so a slot that lacks the "enabledprofisbus" property is
                // skipped before its value is read.
                if (DevTool.IsPropertyDefinedInSlot(xSlot, "enabledprofisbus") && DevTool.GetPropertyValueBoolFromSlot(xSlot, "enabledprofisbus"))
                {
                    if (DevTool.GetPropertyValueBoolFromSlot(xSlot, "usesnetconfig"))
                    {
                        string sConfigFileName = DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename");
                        if (LanverexLib.GetFullPath(sDeviceDirPath,sConfigFileName) == sSNetFileName)
                        {
                            // Each property is written only when it differs from the S-Net value.
                            // bChange records whether any write happened, so the form is refreshed
                            // only once and only when something changed.
                            bool bRetour = true;bool bChange = false;
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "address") != snetDeviceCfg.iAddress)
                            {
                                // Plain assignment is enough for the first setter because bRetour
                                // is still true here. Every later setter combines its result with
                                // &=.
                                bRetour = DevTool.SetPropertyValueIntOfSlot(xSlot, "address", snetDeviceCfg.iAddress);bChange = true;
                            }
                            if (DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus") != IniToXmlTools.GetBaudRateProfiSBusFromCode(snetBusSettings.iBaudRate.ToString()))
                            {
                                bRetour &= DevTool.SetPropertyValueStringOfSlot(xSlot, "baudrateprofisbus", IniToXmlTools.GetBaudRateProfiSBusFromCode(snetBusSettings.iBaudRate.ToString()));bChange = true;
                            }
                            if (DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile") != IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()))
                            {
                                bRetour &= DevTool.SetPropertyValueStringOfSlot(xSlot, "busprofile", IniToXmlTools.GetProfileFromProfileID(snetBusSettings.iProfile.ToString()));bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "slottime") != snetBusSettings.iSlotTime)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "slottime", snetBusSettings.iSlotTime);bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "mintsdr") != snetBusSettings.iMinTsdr)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "mintsdr", snetBusSettings.iMinTsdr);bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "maxtsdr") != snetBusSettings.iMaxTsdr)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "maxtsdr", snetBusSettings.iMaxTsdr);bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "quiettime") != snetBusSettings.iQuietTime)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "quiettime", snetBusSettings.iQuietTime);bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "setuptime") != snetBusSettings.iSetupTime)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "setuptime", snetBusSettings.iSetupTime);bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "gap") != snetBusSettings.iGAP)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "gap", snetBusSettings.iGAP);bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "hsa") != snetBusSettings.iHSA)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "hsa", snetBusSettings.iHSA);bChange = true;
                            }
                            if (DevTool.GetPropertyValueIntFromSlot(xSlot, "retries") != snetBusSettings.iRetries)
                            {
                                bRetour &= DevTool.SetPropertyValueIntOfSlot(xSlot, "retries", snetBusSettings.iRetries);bChange = true;
                            }
                            if (bChange)
                            {
                                // Called once after all properties are written, so the view
                                // reflects the new values together.
                                viewForm.UpdateAfterPropertiesChange();
                            }
                            if (!bRetour)
                            {
                                Trace.WriteLineIf(SNetUpdaterSwitch.TraceWarning, String.Format("Warning : Problem in updating Profi-S-Bus parameter for the device '{0}'.", viewForm.Document.FilePath));
                            }
                            else
                            {
                                Trace.WriteLineIf(SNetUpdaterSwitch.TraceVerbose, String.Format("Verbose : Successfully update Profi-S-Bus parameter for the device '{0}'.", viewForm.Document.FilePath));                            
                            }
                            // This is success in the sense that a matching slot was found and
                            // processed.
                            return (true);
                        }
                    }
                }
            }
            return (false);
        }
         
 
        /// <summary>
        /// Returns null for a null or empty path, or when GetParentDir throws. In the throwing case
        /// the exception message is traced as a warning.
        /// </summary>
        static private string GetDeviceDirectoryPathFromDeviceFilePath(string sDeviceFilePath)
        {
            if (String.IsNullOrEmpty(sDeviceFilePath))
                return (null);
            try
            {
                return (LanverexLib.GetParentDir(sDeviceFilePath));
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(SNetUpdaterSwitch.TraceWarning, String.Format("Warning : Unable to get Device directory : {0}", e.Message));
                return (null);
            }
        }

        /// <summary>
        /// Get the forms corresponding to the devicePath
        /// </summary>
        /// <param name="forms">the actually opened forms</param>
        /// <param name="sDevicePath">the device file path corresponding to the form</param>
        private ViewForm GetViewFormFromDevicePath(Form[] forms, string sDevicePath)
        {
            // Entries that are not ViewForm instances are ignored. File paths are compared
            // case-insensitively, and the first matching form is returned.
            foreach (Form TempForm in forms)
            { 
                if (TempForm is ViewForm)
                {
                    ViewForm viewForm = TempForm as ViewForm;
                    if (String.Compare(viewForm.Document.FilePath, sDevicePath,true) == 0)
                    {
                        return (viewForm);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// True only for exactly two arguments where the second is the literal "/snetupdate",
        /// compared case-sensitively. For example, {"x", "/snetupdate"} gives true, while
        /// "/SNETUPDATE" or a third argument gives false. A null array throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsUpdateSNetConfigCommand(string[] commandArguments)
        {
            return (commandArguments.Length == 2) && (commandArguments[1] == "/snetupdate");
        }
    }
}
