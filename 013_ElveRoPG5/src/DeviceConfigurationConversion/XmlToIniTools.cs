/*
 * Copies device settings, read through DevTool from an XML device description, into keys of one
 * shared INI structure. Each group of methods covers one area: password, device parameters,
 * firmware, memory, serial SBus and modem, gateways, IP and ProfiSBus. A device-specific entry
 * method reads properties and slot nodes and picks values or fixed defaults. It passes them to a
 * low-level writer that makes one ModifyValue call per key on the static iniConfig. Each writer
 * ANDs the write results into one flag, so the returned bool is true only if every write reported
 * success. iniConfig must be assigned before any method here is called.
 */
using System;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;
using System.Xml;


namespace ElveRo.PG5.DeviceConfigurationConversion
{
    /// <summary>
    /// Has no state of its own apart from iniConfig, so methods can be called in any order. A later
    /// call that writes the same section and key replaces the value written by an earlier one.
    /// SetSBus, SetSerialSbus and SetModem all write into the SbusPgu section but use different
    /// keys, so none of them undoes the others.
    /// </summary>
    public static class XmlToIniTools
    {
        /// <summary>
        /// Shared target of every write in this class. It starts as null and nothing here assigns
        /// it, so the caller must set it before the first call. Otherwise the first ModifyValue or
        /// GetValue call throws a NullReferenceException.
        /// </summary>
        public static IniStructure iniConfig = null;

        #region Password

        /// <summary>
        /// Set the PCD Password
        /// </summary>
        /// <returns>True if it goes well.</returns>
        public static bool SetPCDPassword()
        {
            // These defaults are written when the password is not enabled: the empty-password
            // constant and a timeout of "1". A disabled password therefore still rewrites both
            // keys, replacing any password left in the INI data.
            string sPassword = DCC_Global.sPASSWORD_EMPTY;
            string sPasswordTimeout = "1";

            // Only the exact string "1" counts as enabled. Any other value, such as "0", an empty
            // string or "true", keeps the defaults set above.
            if (DevTool.GetStringProperty("this", "this", "password", "passwordenabled") == "1")
            {
                sPassword = DevTool.GetStringProperty("this", "this", "password", "password");
                sPasswordTimeout = DevTool.GetStringProperty("this", "this", "password", "passwordtimeout");
            }

            // The &= on bool evaluates its right side even when bOk is already false. So
            // PasswordTimeout is still written if the Password write failed, and the result is
            // false if either write failed.
            bool bOk = iniConfig.ModifyValue("Pcd", "Password", sPassword, true);
            bOk &= iniConfig.ModifyValue("Pcd", "PasswordTimeout", sPasswordTimeout, true);

            return bOk;
        }

        #endregion Password

        #region PCD Parameters

        /// <summary>
        /// Set the PCD Parameters
        /// </summary>
        /// <param name="sPCDType">PCD Type</param>
        /// <param name="sPCDSystemID">PCD System ID</param>
        /// <param name="sCommsModule1">Comm Module Type Slot 1</param>
        /// <param name="sCommsModule2">Comm Module Type Slot 2</param>
        /// <param name="sCommsModule3">Comm Module Type Slot 3</param>
        /// <param name="sEnabledBusTermination">Enable Bus Termination</param>
        /// <param name="sFullRS232">Enable Full RS232</param>
        /// <param name="sRunHaltEnable">Run Halt Enable</param>
        /// <param name="sXOB1Enable">XOB1 Enable</param>
        /// <returns>True if OK</returns>
        public static bool SetPCDParameters(string sPCDType, string sPCDSystemID, string sSerialNumber, string sCommsModule1, string sCommsModule2,
                                            string sCommsModule3, string sEnabledBusTermination, string sFullRS232, string sRunHaltEnable,
                                            string sXOB1Enable, string ResetOutputEnable)
        {
            // Starts as true so that the first &= leaves it unchanged when the first write
            // succeeds.
            bool bOk = true;

            // This must run before PcdType is overwritten below. If the order were swapped, the
            // stored value would always equal sPCDType and the rebuild flag would never be set.
            if (sPCDType != iniConfig.GetKeyValueString("Pcd", "PcdType") )
            {
                // Only sets MediaAssignment/BuildAllRequired to "1" when the device type changes.
                // It never resets the flag to "0", so a flag set by an earlier run stays set.
                bOk &= iniConfig.ModifyValue("MediaAssignment", "BuildAllRequired", "1", true);
            }

            bOk &= iniConfig.ModifyValue("Pcd", "PcdType", sPCDType, true);
            bOk &= iniConfig.ModifyValue("Pcd", "SystemID", sPCDSystemID, true);
            bOk &= iniConfig.ModifyValue("Pcd", "SerialNumber", sSerialNumber, true);
            // NumberOfCpus is always "1" here, whatever the device type.
            bOk &= iniConfig.ModifyValue("Pcd", "NumberOfCpus", "1", true);
            bOk &= iniConfig.ModifyValue("Pcd", "CommsModule1", sCommsModule1, true);
            bOk &= iniConfig.ModifyValue("Pcd", "CommsModule2", sCommsModule2, true);
            bOk &= iniConfig.ModifyValue("Pcd", "CommsModule3", sCommsModule3, true);
            // Options is a fixed run of zeros followed by the five flag strings in parameter
            // order: bus termination, full RS232, run/halt, XOB1, reset output. Each flag is
            // expected to be one character. A longer or empty flag shifts every later flag and
            // changes the string length.
            bOk &= iniConfig.ModifyValue("Pcd", "Options", string.Format("000000000000000000000000000{0}{1}{2}{3}{4}", sEnabledBusTermination,
                                                                    sFullRS232, sRunHaltEnable, sXOB1Enable, ResetOutputEnable), true);
            return bOk;
        }

        /// <summary>
        /// Maps a comms-module identifier to the string form of a DCC_Global module constant. The
        /// match is exact and case-sensitive, so "PCD2.COMMSMODULE.PCD2F520" falls to the default.
        /// </summary>
        public static string GetSlotContent(string sCommModule)
        {
            switch (sCommModule)
            {
                case "pcd2.commsmodule.pcd2f520":
                // Both identifiers share one constant, so either module gives the same slot
                // content.
                case "pcd2.commsmodule.pcd2f522":
                    return DCC_Global.iPCDMODULE_PCD2F5XX.ToString();
                case "pcd7.commsmodule.pcd7f650":
                    return DCC_Global.iPCDMODULE_PCD7F65X.ToString();
                case "pcd7.commsmodule.pcd7f750":
                    return DCC_Global.iPCDMODULE_PCD7F75X.ToString();
                default:
                    // Any identifier not listed, including an empty string, is reported as the
                    // NONE module constant rather than failing.
                    return DCC_Global.iPCDMODULE_NONE.ToString();
            }
        }

        #endregion PCD Parameters

        #region Firmware Version

        /// <summary>
        /// Sets the Firmware Version Into the PCD Configuration File
        /// </summary>
        /// <returns></returns>
        public static bool SetFirmwareInfo()
        {
            // The minimum version comes from the firmware/firmwareversion property. A "not
            // defined" marker is turned into an empty string so that it is never written as a
            // version.
            string sMinFirmwareVersion = DevTool.GetStringProperty("this", "this", "firmware", "firmwareversion");

            if (sMinFirmwareVersion == DCC_Global.sFIRMWAREVERSION_NOT_DEFINED)
            {
                sMinFirmwareVersion = string.Empty;
            }

            string sMaxFirmwareVersion = DevTool.GetStringProperty("this", "this", "firmware", "maxfirmwareversion");

            // A non-empty maximum gets a leading comma so the two parts join as "min,max".
            if (sMaxFirmwareVersion != string.Empty)
            {
                sMaxFirmwareVersion = "," + sMaxFirmwareVersion;
            }

            // When both parts are empty, ChkFwVer is written as an empty string. The concatenation
            // below would give the same result, so this branch only makes that case explicit.
            if (string.IsNullOrEmpty(sMinFirmwareVersion) && string.IsNullOrEmpty(sMaxFirmwareVersion))
            {
                return SetFirmwareVersionInfo(string.Empty);
            }

            // Worked example: min "1.10", max "1.20" gives "1.10,1.20". Min not defined and max
            // "1.20" gives ",1.20". Min "1.10" and max empty gives "1.10".
            return SetFirmwareVersionInfo(sMinFirmwareVersion + sMaxFirmwareVersion);
        }

        /// <summary>
        /// Clears the firmware check by writing an empty ChkFwVer, the same as SetFirmwareInfo when
        /// neither version is set.
        /// </summary>
        public static bool SetFirmwareNoInfo()
        {
            return SetFirmwareVersionInfo(string.Empty);
        }

        /// <summary>
        /// Sets the Firmware Version Information
        /// </summary>
        /// <param name="sFirmwareInfo"></param>
        /// <returns></returns>
        public static bool SetFirmwareVersionInfo(string sFirmwareInfo)
        {
            // ChkFwVer is the only key the firmware methods write, so all three firmware methods
            // go through here.
            return iniConfig.ModifyValue("Pcd", "ChkFwVer", sFirmwareInfo, true);
        }
        #endregion Firmware Version

        #region Memory

        public static bool SetMemory_PCD1_PCD2()
        {
            // codetextmemory chooses the row of the table below. extensionmemory is passed through
            // unchanged as both the extension size and the first extension-size entry.
            string sTextMemory = DevTool.GetStringProperty("this", "this", "memory", "codetextmemory");
            string sDataMemory = DevTool.GetStringProperty("this", "this", "memory", "extensionmemory");
            string sCodeSize;
            string sTextSize;

            // Each known code/text memory value maps to a fixed code size and text size. For
            // example "64" gives code 12 and text 16, so CodeSizes becomes "12,0,0,0,0,0,0" and
            // TextSizes "16,0,0,0,0,0,0". The cases are exact string matches.
            switch (sTextMemory)
            {
                case "17":
                    sCodeSize = "3";
                    sTextSize = "5";
                    break;
                case "32":
                    sCodeSize = "6";
                    sTextSize = "8";
                    break;
                case "64":
                    sCodeSize = "12";
                    sTextSize = "16";
                    break;
                case "128":
                    sCodeSize = "24";
                    sTextSize = "32";
                    break;
                case "112":
                    sCodeSize = "21";
                    sTextSize = "28";
                    break;
                case "448":
                    sCodeSize = "84";
                    sTextSize = "112";
                    break;
                case "512":
                    sCodeSize = "96";
                    sTextSize = "128";
                    break;
                // Any value not listed falls back to the "17" row (code 3, text 5).
                // CodeTextMemSize is still written with the raw unmatched value, because
                // sTextMemory is passed on unchanged.
                default:
                    sCodeSize = "3";
                    sTextSize = "5";
                    break;
            }

            // Argument order matches SetPCDMemoryParameters: sizes, extension init, EpromType "0",
            // eprom size from the epromsize property, and DataMemBackupSize "0".
            return SetPCDMemoryParameters(sTextMemory, sDataMemory, sCodeSize, sTextSize, sDataMemory,
                                            DevTool.GetStringProperty("this", "this", "memory", "extensioninit"), "0",
                                            DevTool.GetStringProperty("this", "this", "memory", "epromsize"), "0");
        }

        public static bool SetMemory_PCD3M3230_PCD3M3330_PCD3M2xx0()
        {
            // Memory writer for the SetMemory_PCD3M3230_PCD3M3330_PCD3M2xx0 group. It uses fixed
            // layouts chosen first by codetextextensionmemory and then by extensionmemorybackup.
            // None of its values come straight from the XML.
            string sCodeTextMemory = DevTool.GetStringProperty("this", "this", "memory", "codetextextensionmemory");

            // A "256" total uses one fixed layout and ignores the backup setting entirely.
            if (sCodeTextMemory == "256")
            {
                return SetPCDMemoryParameters("256", "0", "40", "32", "64", "0", "0", "0", "128");
            }

            // The backup size is read only when the total is not "256".
            string sDataMemBackup = DevTool.GetStringProperty("this", "this", "memory", "extensionmemorybackup");

            // Backup "0" gives the layout with no data backup (DataMemBackupSize "0"). Backup "64"
            // gives a layout with backup size "128".
            if (sDataMemBackup == "0")
            {
                return SetPCDMemoryParameters("512", "0", "80", "64", "128", "0", "0", "0", "0");
            }
            else if (sDataMemBackup == "64")
            {
                return SetPCDMemoryParameters("512", "0", "72", "32", "64", "0", "0", "0", "128");
            }
            // Any other backup value, including an empty string, gets the last layout, with code
            // 28, text 16, extension 128 and backup 256.
            return SetPCDMemoryParameters("512", "0", "28", "16", "128", "0", "0", "0", "256");
        }

        public static bool SetMemory_PCD3M5xx0_PCD3M6xx0_PCD2M5xx0()
        {
            // Memory writer for the SetMemory_PCD3M5xx0_PCD3M6xx0_PCD2M5xx0 group. The total
            // memory is checked first, then the backup size.
            string sCodeTextMemory = DevTool.GetStringProperty("this", "this", "memory", "codetextextensionmemory");

            // The "256" layout is the same as in the method above, and the backup setting is not
            // read.
            if (sCodeTextMemory == "256")
            {
                return SetPCDMemoryParameters("256", "0", "40", "32", "64", "0", "0", "0", "128");
            }
            else if (sCodeTextMemory == "512")
            {
                // For a "512" total, the layouts differ only in DataMemBackupSize: "0" when backup
                // is "0", and "512" for any other backup value.
                if (DevTool.GetStringProperty("this", "this", "memory", "extensionmemorybackup") == "0")
                {
                    return SetPCDMemoryParameters("512", "0", "80", "64", "128", "0", "0", "0", "0");

                }
                return SetPCDMemoryParameters("512", "0", "80", "64", "128", "0", "0", "0", "512");
            }

            // Every total other than "256" or "512" ends up here and is written as CodeTextMemSize
            // "1024".
            string sDataMemBackup = DevTool.GetStringProperty("this", "this", "memory", "extensionmemorybackup");
            // Each known backup size selects one fixed split of code, text and extension sizes.
            // For example, "128" gives code 144, text 64, extension 128 and backup 256.
            switch (sDataMemBackup)
            {
                case "0":
                    return SetPCDMemoryParameters("1024", "0", "160", "128", "256", "0", "0", "0", "0");
                case "64":
                    return SetPCDMemoryParameters("1024", "0", "176", "128", "64", "0", "0", "0", "128");
                case "128":
                    return SetPCDMemoryParameters("1024", "0", "144", "64", "128", "0", "0", "0", "256");
                case "192":
                    return SetPCDMemoryParameters("1024", "0", "104", "32", "192", "0", "0", "0", "384");
                case "256":
                    return SetPCDMemoryParameters("1024", "0", "58", "24", "256", "0", "0", "0", "512");
                // An unlisted backup value leaves the switch without writing anything.
                default:
                    break;
            }
            // Reached only for an unlisted backup value. The method then returns true even though
            // no memory key was changed.
            return true;
        }

        public static bool SetMemory_PCS()
        {
            // Same inputs as SetMemory_PCD1_PCD2, but this method has only two layouts.
            string sTextMemory = DevTool.GetStringProperty("this", "this", "memory", "codetextmemory");//"M0=240KB";
            string sDataMemory = DevTool.GetStringProperty("this", "this", "memory", "extensionmemory");//"M1=128kB";
            string sCodeSize;
            string sTextSize;

            // Only "240" selects the smaller layout (code 45, text 60). Every other value,
            // including empty, gets code 189 and text 252.
            if (sTextMemory == "240")
            {
                sCodeSize = "45";
                sTextSize = "60";
            }
            else
            {
                sCodeSize = "189";
                sTextSize = "252";
            }

            // Unlike SetMemory_PCD1_PCD2, the eprom size is always written as "0" rather than read
            // from the epromsize property.
            return SetPCDMemoryParameters(sTextMemory, sDataMemory, sCodeSize, sTextSize, sDataMemory,
                                            DevTool.GetStringProperty("this", "this", "memory", "extensioninit"), "0",
                                            "0", "0");
        }

        public static bool SetPCDMemoryParameters(string sCodeTextMemSize, string sExtenMemSize, string sCodeSizes, string sTextSizes, string sExtenSizes, string sExtensionInit,
                                                    string sEpromType, string sEpromSize, string sDataMemBackupSize)
        {
            // ManualMemAlloc is always set to "0" before the sizes are written, whatever layout
            // the caller chose.
            bool bOk = iniConfig.ModifyValue("Pcd", "ManualMemAlloc", "0", true);
            bOk &= iniConfig.ModifyValue("Pcd", "CodeTextMemSize", sCodeTextMemSize, true);
            bOk &= iniConfig.ModifyValue("Pcd", "ExtenMemSize", sExtenMemSize, true);
            // Only the first of seven comma-separated entries is set. For example, sCodeSizes "96"
            // becomes "96,0,0,0,0,0,0". The same pattern applies to TextSizes and ExtenSizes.
            bOk &= iniConfig.ModifyValue("Pcd", "CodeSizes", string.Format("{0},0,0,0,0,0,0", sCodeSizes), true);
            bOk &= iniConfig.ModifyValue("Pcd", "TextSizes", string.Format("{0},0,0,0,0,0,0", sTextSizes), true);
            bOk &= iniConfig.ModifyValue("Pcd", "ExtenSizes", string.Format("{0},0,0,0,0,0,0", sExtenSizes), true);
            bOk &= iniConfig.ModifyValue("Pcd", "ExtensionInit", sExtensionInit, true);
            // EpromType, EpromSize and DataMemBackupSize are written as given, even when they are
            // "0".
            bOk &= iniConfig.ModifyValue("Pcd", "EpromType", sEpromType, true);
            bOk &= iniConfig.ModifyValue("Pcd", "EpromSize", sEpromSize, true);
            bOk &= iniConfig.ModifyValue("Pcd", "DataMemBackupSize", sDataMemBackupSize, true);
            return bOk;
        }

        #endregion Memory

        #region SBus

        public static bool SetSBus()
        {
            // SbusUsed takes the raw sbusenabled property string without checking it or mapping it
            // to another value.
            bool bOk = iniConfig.ModifyValue("SbusPgu", "SbusUsed", DevTool.GetStringProperty("this", "this", "sbus", "sbusenabled"), true);
            string sStation = DevTool.GetStringProperty("this", "this", "sbus", "sbusstation");
            bOk &= iniConfig.ModifyValue("SbusPgu", "Station", sStation, true);
            // The same station string is written both to SbusPgu/Station and to the
            // DevConfSettings section, so the two copies always match after this call.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Sbus_Station", sStation, true);

            return bOk;
        }

        public static bool SetSBusPGUAndModem_PCD1_PCD2()
        {
            bool bOk = true;
            // Serial SBus counts as used if either the first or the second serial SBus property is
            // enabled on any onboard comms slot.
            bool bSBusSerialUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "serialsbus", "enabledserialsbus") || DevTool.GetBoolPropertiesEx("onboardcomms", "", "serialsbus2", "enabledserialsbus2");
            bool bModemUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "modem", "enabledmodem");

            // When neither serial SBus nor modem is enabled, both groups of settings are reset
            // through DisableSerialAndModem. Otherwise the slot list is scanned.
            if (bSBusSerialUsed || bModemUsed)
            {
                // Slots are checked in the order GetSlotList returns them. The first slot that
                // matches one of the three branches ends the scan with break.
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardcomms");
                string sPGUIsRS485;
                string sModemName;
                string sModemInit;
                string sModemReset;
                foreach (XmlNode xmlSlot in lstSlots)
                {
                    // Within one slot, the checks run in order: first serial SBus, then second
                    // serial SBus, then modem. If a slot has more than one enabled, the earlier
                    // check wins.
                    if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus") == "1")
                    {
                        sPGUIsRS485 = "0";
                        // PguIsRS485 becomes "1" only when the port is exactly "0" and the port
                        // type is exactly "rs485". Any other port or type writes "0".
                        if ((DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port") == "0") &&
                            (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "porttype") == "rs485"))
                        {
                            sPGUIsRS485 = "1";
                        }

                        // The first argument "1" marks serial SBus as used. The baud rate and mode
                        // strings go through the lookup helpers, so an unknown baud rate becomes
                        // the 9600 code "7".
                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                    sPGUIsRS485,
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));
                        // When a serial SBus slot is found, the modem is always written as
                        // disabled, with port "-1" and default timing.
                        bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                        break;
                    }
                    else if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus2") == "1")
                    {
                        // The second serial port reads its values from the properties ending in
                        // "2" and always writes PguIsRS485 "0".
                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port2"),
                                    "0",
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus2")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode2")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay2"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay2"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus2"));
                        bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                        break;
                    }
                    else if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledmodem") == "1")
                    {
                        // In the modem branch, SerialUsed is "0", but the PGU port key still takes
                        // the modem port and the first channel's timing properties.
                        bOk &= SetSerialSbus("0",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                    "0",
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // Name, init and reset strings are passed to SetModem unchanged.
                        sModemName = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemname");
                        sModemInit = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modeminit");
                        sModemReset = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemreset");

                        // The modem section takes the same port, baud rate, mode and timing as the
                        // SerialSbus write just above it.
                        bOk &= SetModem("1", sModemName, sModemInit, sModemReset,
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));
                        // Ends the scan after the first modem slot, so any later slot is not read.
                        break;
                    }
                }
            }
            else
            {
                // Assigns rather than ANDs, since bOk is still true at this point.
                bOk = DisableSerialAndModem();
            }
            return bOk;
        }

        public static bool SetSBusPGUAndModem_PCD2M480()
        {
            bool bOk = true;
            // Same flags as the PCD1/PCD2 variant. The difference is that, when both serial and
            // modem are enabled, the scan goes on past the first match.
            bool bSBusSerialUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "serialsbus", "enabledserialsbus") || DevTool.GetBoolPropertiesEx("onboardcomms", "", "serialsbus2", "enabledserialsbus2");
            bool bModemUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "modem", "enabledmodem");

            if (bSBusSerialUsed || bModemUsed)
            {
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardcomms");
                string sPGUIsRS485;
                string sModemName;
                string sModemInit;
                string sModemReset;

                // If the enabled flags are true but no slot matches a branch, nothing is written
                // and the method returns true.
                foreach (XmlNode xmlSlot in lstSlots)
                {
                    // Each branch also checks its summary flag, so a slot property is acted on
                    // only when that group was found enabled.
                    if ((bSBusSerialUsed == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus") == "1"))
                    {
                        sPGUIsRS485 = "0";
                        if ((DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port") == "0") &&
                            (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "porttype") == "rs485"))
                        {
                            sPGUIsRS485 = "1";
                        }

                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                    sPGUIsRS485,
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // When a modem is also enabled, continue moves to the next slot without
                        // writing the modem. A later modem slot can then write the modem settings
                        // instead of them being disabled.
                        if (bModemUsed == true)
                        {
                            continue;
                        }

                        // Reached only when no modem is in use, so the modem is disabled and the
                        // scan stops.
                        bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                        break;
                    }
                    else if ((bSBusSerialUsed == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus2") == "1"))
                    {
                        // Second serial channel: properties ending in "2" are used, and PguIsRS485
                        // is always "0".
                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port2"),
                                    "0",
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus2")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode2")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay2"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay2"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus2"));
                        // Same as the first serial branch: with a modem in use, the scan goes on
                        // to look for the modem slot.
                        if (bModemUsed == true)
                        {
                            continue;
                        }
                        bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                        break;
                    }
                    else if ((bModemUsed == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledmodem") == "1"))
                    {
                        // Modem branch for this variant. The modem is written first, and the
                        // serial PGU settings are written only if no serial SBus is in use.
                        sModemName = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemname");
                        sModemInit = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modeminit");
                        sModemReset = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemreset");

                        bOk &= SetModem("1", sModemName, sModemInit, sModemReset,
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // With serial SBus in use, continue keeps scanning so that the serial
                        // slot, later in the list, writes the SerialSbus keys.
                        if (bSBusSerialUsed == true)
                        {
                            continue;
                        }
                        // Without serial SBus, SerialUsed is "0", but the PGU port and timing are
                        // taken from this modem slot's "port" property. This differs from the
                        // PCD1/PCD2 variant, which uses "portmodem".
                        bOk &= SetSerialSbus("0",
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                "0",
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));
                        break;
                    }
                }
            }
            else
            {
                // Writes the disabled defaults for both groups when neither feature is enabled.
                bOk = DisableSerialAndModem();
            }
            return bOk;
        }

        public static bool SetSBusPGUAndModem_PCD3M2xx0()
        {
            bool bOk = true;
            // Only the first serial SBus property is checked. This variant has no second serial
            // channel branch.
            bool bSBusSerialUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "serialsbus", "enabledserialsbus");
            bool bModemUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "modem", "enabledmodem");

            if (bSBusSerialUsed || bModemUsed)
            {
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardcomms");
                string sPGUIsRS485;
                string sModemName;
                string sModemInit;
                string sModemReset;

                foreach (XmlNode xmlSlot in lstSlots)
                {
                    // The branches match the PCD2M480 variant without the second serial channel.
                    // Both serial and modem can be taken from different slots in one scan.
                    if ((bSBusSerialUsed == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus") == "1"))
                    {
                        sPGUIsRS485 = "0";
                        if ((DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port") == "0") &&
                            (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "porttype") == "rs485"))
                        {
                            sPGUIsRS485 = "1";
                        }

                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                    sPGUIsRS485,
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // A modem in use means the scan goes on, so the modem is not disabled
                        // here.
                        if (bModemUsed == true)
                        {
                            continue;
                        }

                        bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                        break;
                    }
                    else if ((bModemUsed == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledmodem") == "1"))
                    {
                        sModemName = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemname");
                        sModemInit = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modeminit");
                        sModemReset = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemreset");

                        bOk &= SetModem("1", sModemName, sModemInit, sModemReset,
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // With serial SBus in use, the scan goes on to find the serial slot.
                        if (bSBusSerialUsed == true)
                        {
                            continue;
                        }
                        bOk &= SetSerialSbus("0",
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                "0",
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        break;
                    }
                }
            }
            else
            {
                // bOk is still true here, so &= gives the same result as assigning.
                bOk &= DisableSerialAndModem();
            }
            return bOk;
        }

        public static bool SetSBusPGUAndModem_PCS()
        {
            bool bOk = true;
            // Same flags as PCD3M2xx0, but in the loop below the first matching slot ends the
            // scan, as in the PCD1/PCD2 variant.
            bool bSBusSerialUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "serialsbus", "enabledserialsbus");
            bool bModemUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "modem", "enabledmodem");
            
            if (bSBusSerialUsed || bModemUsed)
            {
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardcomms");
                string sModemName;
                string sModemInit;
                string sModemReset;

                foreach (XmlNode xmlSlot in lstSlots)
                {
                    // Slot properties are checked without the summary flags. The serial check
                    // comes first within each slot.
                    if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus") == "1")
                    {
                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                    "0",//PCS has only RS485
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // A serial SBus slot disables the modem and stops the scan.
                        bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                        break;
                    }
                    else if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledmodem") == "1")
                    {
                        // In the modem branch, serial use is "0", and the PGU port takes the modem
                        // port and the shared timing properties.
                        bOk &= SetSerialSbus("0",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                    "0",
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        sModemName = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemname");
                        sModemInit = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modeminit");
                        sModemReset = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemreset");

                        // The modem settings mirror the SerialSbus write just above, then break
                        // ends the scan.
                        bOk &= SetModem("1", sModemName, sModemInit, sModemReset,
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        break;
                    }
                }
            }
            else
            {
                // Resets both groups when neither is enabled on the onboard comms.
                bOk &= DisableSerialAndModem();
            }
            return bOk;
        }

        public static bool SetSBusPGUAndModem_PCD3Mxxx0_PCD2M5xx0()
        {
            // Six flags: three SBus and three modem. They are split between the onboardcomms slots
            // and the onboardslots slots, and each group is scanned separately below.
            bool bSBusSerialUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "serialsbus", "enabledserialsbus");
            bool bSBusSerialUsed2 = DevTool.GetBoolPropertiesEx("onboardslots", "", "serialsbus", "enabledserialsbus");
            bool bSBusSerialUsed3 = DevTool.GetBoolPropertiesEx("onboardslots", "", "serialsbus2", "enabledserialsbus2");
            bool bModemUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "modem", "enabledmodem");
            bool bModemUsed2 = DevTool.GetBoolPropertiesEx("onboardslots", "", "modem", "enabledmodem");
            bool bModemUsed3 = DevTool.GetBoolPropertiesEx("onboardslots", "", "modem2", "enabledmodem2");

            // If all six flags are false, both groups are written as disabled and the method
            // returns at once.
            if ((bSBusSerialUsed == false) && (bSBusSerialUsed2 == false) && (bSBusSerialUsed3 == false) && 
                (bModemUsed == false) && (bModemUsed2 == false) && (bModemUsed3 == false))
            {
                return DisableSerialAndModem();
            }

            // The two scans below share this flag, so a failed write in either one makes the
            // result false.
            bool bOk = true;
            // First pass: only onboardcomms, and only when its own SBus or modem flag is set.
            if ((bSBusSerialUsed == true) || (bModemUsed == true))
            {
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardcomms");
                string sPGUIsRS485;
                string sModemName;
                string sModemInit;
                string sModemReset;

                foreach (XmlNode xmlSlot in lstSlots)
                {
                    // Same PguIsRS485 rule as the other variants: "1" only for port "0" with type
                    // "rs485".
                    if ((bSBusSerialUsed == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus") == "1"))
                    {
                        sPGUIsRS485 = "0";
                        if ((DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port") == "0") &&
                            (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "porttype") == "rs485"))
                        {
                            sPGUIsRS485 = "1";
                        }

                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                    sPGUIsRS485,
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // Any modem in use, on comms or on slots, keeps the scan going so the
                        // modem is not disabled here.
                        if (bModemUsed == true || bModemUsed2 == true || bModemUsed3 == true)
                        {
                            continue;
                        }

                        // Reached only when no modem is enabled anywhere, so the modem is disabled
                        // and the first pass ends.
                        bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                        break;
                    }
                    else if (bModemUsed && DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledmodem") == "1")
                    {
                        // A comms modem is written here, and the comms pass then goes on if any
                        // SBus is enabled, on comms or on slots.
                        sModemName = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemname");
                        sModemInit = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modeminit");
                        sModemReset = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemreset");

                        bOk &= SetModem("1", sModemName, sModemInit, sModemReset,
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // Checks all three SBus flags, so an SBus enabled on onboardslots also
                        // stops this pass from writing the serial defaults.
                        if (bSBusSerialUsed || bSBusSerialUsed2 || bSBusSerialUsed3)
                        {
                            continue;
                        }

                        // With no SBus anywhere, SerialUsed is "0", and the port and timing come
                        // from this comms modem slot.
                        bOk &= SetSerialSbus("0",
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                "0",
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        break;
                    }
                }
            }
            // Second pass, over onboardslots. It runs after the comms pass, so any key it writes
            // replaces the value from the comms pass.
            if ((bSBusSerialUsed2 == true) || (bSBusSerialUsed3 == true) || (bModemUsed2 == true) || (bModemUsed3 == true))
            {
                // In this pass a serial branch that finds a modem in use neither breaks nor
                // continues. Control falls through to the modem checks below for the same slot.
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardslots");
                string sModemName;
                string sModemInit;
                string sModemReset;

                foreach (XmlNode xmlSlot in lstSlots)
                {
                    // First slot channel: the properties without a suffix. PguIsRS485 follows the
                    // same port "0" and "rs485" rule.
                    if ((bSBusSerialUsed2 == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus") == "1"))//SBUS
                    {
                        string sPGUIsRS485 = "0";
                        if ((DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port") == "0") &&
                            (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "porttype") == "rs485"))
                        {
                            sPGUIsRS485 = "1";
                        }

                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                    sPGUIsRS485,
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // Only when no modem is enabled in either place is the modem disabled and
                        // the scan stopped. Otherwise the modem checks below still run for this
                        // slot.
                        if (bModemUsed == false && bModemUsed2 == false && bModemUsed3 == false)
                        {
                            bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                            break;
                        }
                    }
                    else if ((bSBusSerialUsed3 == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledserialsbus2") == "1"))//SBUS2
                    {
                        string sPGUIsRS485 = "0";
                        // The second channel uses port2 and porttype2 for the RS485 test, unlike
                        // the comms pass, which always writes "0" for its second channel.
                        if ((DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port2") == "0") &&
                            (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "porttype2") == "rs485"))
                        {
                            sPGUIsRS485 = "1";
                        }

                        // Second channel values come from the properties ending in "2".
                        bOk &= SetSerialSbus("1",
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port2"),
                                    sPGUIsRS485,
                                    GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus2")),
                                    GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode2")),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay2"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay2"),
                                    DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus2"));

                        // Same rule as the first channel: the modem is disabled only if no modem
                        // is enabled anywhere.
                        if (bModemUsed == false && bModemUsed2 == false && bModemUsed3 == false)
                        {
                            bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
                            break;
                        }
                    }

                    // A separate if, not else-if, so a slot that has just written SBus settings
                    // can also write its modem settings here.
                    if ((bModemUsed2 == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledmodem") == "1")) //Modem GPIO
                    {
                        sModemName = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemname");
                        sModemInit = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modeminit");
                        sModemReset = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemreset");

                        bOk &= SetModem("1", sModemName, sModemInit, sModemReset,
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem"),
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        // With any SBus enabled, the scan goes on so that the SerialSbus values
                        // written by an SBus branch are kept.
                        if (bSBusSerialUsed || bSBusSerialUsed2 || bSBusSerialUsed3)
                        {
                            continue;
                        }

                        // With no SBus at all, SerialUsed is "0", and the port and timing come
                        // from this slot modem.
                        bOk &= SetSerialSbus("0",
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port"),
                                "0",
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"));

                        break;
                    }
                    // Also a separate if: when the first modem on this slot does not match, the
                    // second modem on the same slot is checked.
                    if ((bModemUsed3 == true) && (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledmodem2") == "1")) //Modem Comm on SLot
                    {
                        // The second modem reads every property with the "2" suffix, including its
                        // port, baud rate and timing.
                        sModemName = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemname2");
                        sModemInit = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modeminit2");
                        sModemReset = DevTool.GetPropertyValueStringFromSlot(xmlSlot, "modemreset2");

                        bOk &= SetModem("1", sModemName, sModemInit, sModemReset,
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portmodem2"),
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus2")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode2")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay2"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay2"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus2"));

                        // Same continue rule as the first modem: serial settings are left alone
                        // when any SBus is enabled.
                        if (bSBusSerialUsed || bSBusSerialUsed2 || bSBusSerialUsed3)
                        {
                            continue;
                        }
                        // Without SBus, the serial keys take the second channel's port2 and timing
                        // values, with SerialUsed "0".
                        bOk &= SetSerialSbus("0",
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "port2"),
                                "0",
                                GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus2")),
                                GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode2")),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay2"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay2"),
                                DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus2"));

                        break;
                    }
                }
            }
            // Reports whether every write made in either pass succeeded. If no slot matched,
            // nothing is written and the result is true.
            return bOk;
        }

        public static bool DisableSerialAndModem()
        {
            // Disabled serial SBus: port "-1", PguIsRS485 "0", baud code "7" (GetBaudRateCodeSBus
            // maps "9600" to "7"), mode "2", and zero timing.
            bool bOk = SetSerialSbus("0", "-1", "0", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
            // The modem is disabled with the same defaults, so both sections of SBus settings are
            // left in a known off state.
            bOk &= SetModem("0", "", "", "", "-1", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0");
            return bOk;
        }

        public static bool SetSerialSbus(string sSerialUsed,
                                        string sPGUPort, string sPGUIsRS485, string sBaudRate,
                                        string sMode, string sTsDelay, string sTnDelay, string sTimeout)
        {
            bool bOk = iniConfig.ModifyValue("SbusPgu", "SerialUsed", sSerialUsed, true);
            // Only the first of seven port entries is set and the others are "-1". For example,
            // port "1" gives "1,-1,-1,-1,-1,-1,-1", and a disabled port "-1" gives seven "-1"
            // entries.
            bOk &= iniConfig.ModifyValue("SbusPgu", "PguPorts", string.Format("{0},-1,-1,-1,-1,-1,-1", sPGUPort), true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "PguIsRS485", sPGUIsRS485, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "BaudRate", sBaudRate, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "Mode", sMode, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "TsDelay", sTsDelay, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "TnDelay", sTnDelay, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "Timeout", sTimeout, true);
            return bOk;
        }

        public static bool SetModem(string sModemUsed, string sModemName, string sModemInit, string sModemReset,
                                    string sModemPort, string sBaudRate,
                                    string sMode, string sTsDelay, string sTnDelay, string sTimeout)
        {
            // The first four modem keys go into the SbusPgu section and the port and timing keys
            // into SbusModem, so one call updates two sections.
            bool bOk = iniConfig.ModifyValue("SbusPgu", "ModemUsed", sModemUsed, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "ModemName", sModemName, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "ModemInit", sModemInit, true);
            bOk &= iniConfig.ModifyValue("SbusPgu", "ModemReset", sModemReset, true);
            // Same seven-entry format as PguPorts, with only the first entry taken from the
            // argument.
            bOk &= iniConfig.ModifyValue("SbusModem", "ModemPorts", string.Format("{0},-1,-1,-1,-1,-1,-1", sModemPort), true);
            bOk &= iniConfig.ModifyValue("SbusModem", "BaudRate", sBaudRate, true);
            bOk &= iniConfig.ModifyValue("SbusModem", "Mode", sMode, true);
            bOk &= iniConfig.ModifyValue("SbusModem", "TsDelay", sTsDelay, true);
            bOk &= iniConfig.ModifyValue("SbusModem", "TnDelay", sTnDelay, true);
            bOk &= iniConfig.ModifyValue("SbusModem", "Timeout", sTimeout, true);
            
            return bOk;
        }

        public static bool SetSBusGateway(string sPCDType)
        {
            //exists on COMMS
            bool bSBusGatewaySerialUsed = DevTool.GetBoolPropertiesEx("onboardcomms", "", "gatewayserialsbus", "enabledgatewayserialsbus");
            // Gateway flags are read for two channels on onboardcomms and two on onboardslots. The
            // comms flags take priority over the slot flags.
            bool bSBusGatewaySerialUsed2 = DevTool.GetBoolPropertiesEx("onboardcomms", "", "gatewayserialsbus2", "enabledgatewayserialsbus2");
            //exists on SLOTS
            bool bSBusGatewaySerialUsed3 = DevTool.GetBoolPropertiesEx("onboardslots", "", "gatewayserialsbus", "enabledgatewayserialsbus");
            bool bSBusGatewaySerialUsed4 = DevTool.GetBoolPropertiesEx("onboardslots", "", "gatewayserialsbus2", "enabledgatewayserialsbus2");
            
            // If any comms gateway is enabled, only onboardcomms is scanned, even if a slot
            // gateway is enabled too.
            if (bSBusGatewaySerialUsed || bSBusGatewaySerialUsed2)
            {
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardcomms");
                foreach (XmlNode xmlSlot in lstSlots)
                {
                    // The first slot with either gateway channel enabled writes the settings and
                    // returns at once. Within a slot, the first channel is checked before the
                    // second.
                    if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledgatewayserialsbus") == "1")
                    {
                        // Break length is chosen by GetBreakLength from the device type. For this
                        // channel it reads the "breaklength" property, without a suffix.
                        return SetSBUSGatewayParameters("1",
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portgateway"),
                            GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                            GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"),
                            GetBreakLength(sPCDType, xmlSlot, false),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "firststnserialsbus"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "laststnserialsbus"));
                    }
                    else if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledgatewayserialsbus2") == "1")
                    {
                        // The second channel uses the properties ending in "2", and GetBreakLength
                        // reads "breaklength2".
                        return SetSBUSGatewayParameters("1",
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portgateway2"),
                            GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus2")),
                            GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode2")),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay2"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay2"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus2"),
                            GetBreakLength(sPCDType, xmlSlot, true),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "firststnserialsbus2"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "laststnserialsbus2"));
                    }
                }
            }
            else if (bSBusGatewaySerialUsed3 || bSBusGatewaySerialUsed4)
            {
                // Slot gateways are scanned in the same way, but the break length is always the
                // fixed "4".
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardslots");
                foreach (XmlNode xmlSlot in lstSlots)
                {
                    if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledgatewayserialsbus") == "1")
                    {
                        return SetSBUSGatewayParameters("1",
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portgateway"),
                            GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus")),
                            GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode")),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus"),
                            "4", // t1 Applies to pcd2
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "firststnserialsbus"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "laststnserialsbus"));
                    }
                    else if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledgatewayserialsbus2") == "1")
                    {
                        return SetSBUSGatewayParameters("1",
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "portgateway2"),
                            GetBaudRateCodeSBus(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "baudrateserialsbus2")),
                            GetSBusMode(DevTool.GetPropertyValueStringFromSlot(xmlSlot, "mode2")),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tsdelay2"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "tndelay2"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeoutserialsbus2"),
                            "4",//t1 Applies to pcd2
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "firststnserialsbus2"),
                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "laststnserialsbus2"));
                    }
                }
            }
            else
            {
                // With no gateway enabled anywhere, the gateway is written as off.
                return DisableSBusGateway();
            }
            // Reached when a flag was set but no slot matched in the scanned list. Nothing is
            // written and the result is true.
            return true;
        }

        public static bool DisableSBusGateway()
        {
            // Gateway off: master port "0", baud code for 9600, mode "2", zero timing, break
            // length "4", and station range "0" to "253".
            return SetSBUSGatewayParameters("0", "0", GetBaudRateCodeSBus("9600"), "2", "0", "0", "0", "4", "0", "253");
        }

        public static bool SetSBUSGatewayParameters(string sGatewayUsed, string sMasterPort, string sBaudRate, string sMode,
                                                    string sTsDelay, string sTnDelay, string sTimeout, string sBreakLength,
                                                    string sFromStation, string sToStation)
        {
            bool bOk = iniConfig.ModifyValue("SbusGateway", "GatewayUsed", sGatewayUsed, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "MasterPort", sMasterPort, true);
            // PortOnCpu is always "0", whatever the caller passes.
            bOk &= iniConfig.ModifyValue("SbusGateway", "PortOnCpu", "0", true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "BaudRate", sBaudRate, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "Mode", sMode, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "TsDelay", sTsDelay, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "TnDelay", sTnDelay, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "Timeout", sTimeout, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "BreakLength", sBreakLength, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "FromStn", sFromStation, true);
            bOk &= iniConfig.ModifyValue("SbusGateway", "ToStn", sToStation, true);

            return bOk;
        }
        
        private static string GetBreakLength(string sPCDType, XmlNode xSlotNode, bool bGateway2)
        {
            // Only the nine type strings listed take the break length from the slot node. The
            // match is exact, so any other type string, or one in another case, returns "4".
            if (sPCDType == "pcd1m110" || sPCDType == "pcd1m120" || sPCDType == "pcd1m125" || sPCDType == "pcd1m130" || sPCDType == "pcd1m135" ||
                sPCDType == "pcd2m110" || sPCDType == "pcd2m120" || sPCDType == "pcd2m150" || sPCDType == "pcd2m170")
            {
                if (bGateway2)
                {
                    return DevTool.GetPropertyValueStringFromSlot(xSlotNode, "breaklength2");
                }
                else
                {
                    return DevTool.GetPropertyValueStringFromSlot(xSlotNode, "breaklength");
                }

            }
            // Default break length, also used for every slot gateway in SetSBusGateway.
            return "4";
        }

        #endregion SBus

        #region SBusGateway

        public static bool SetProfiSBusGateway_PCD1M2xxx()
        {
            // This variant reads only the snet comms slot and writes the fixed slot number "128"
            // when its gateway is enabled.
            XmlNode xSnetSlot = DevTool.GetSlotObject("onboardcomms", "snet");
            if (DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "enabledgatewayprofisbus") == "1")
            {
                // Station range and timeout are copied from the slot properties unchanged.
                return SetProfiSBusGatewayParameters("1", "128",
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "firststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "laststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "timeoutprofisbus"));
            }
            else
            {
                return DisableProfiSBusGateway();
            }
        }

        public static bool SetProfiSBusGateway_PCD2M480()
        {
            // The summary flag is checked first, and the slot to use is then picked in order:
            // snet, then socketB1, then socketB2.
            if (DevTool.GetBoolPropertiesEx("onboardcomms", "", "gatewayprofisbus", "enabledgatewayprofisbus"))
            {
                XmlNode xSlotUsed;
                string sGatewaySlot;

                // snet gives slot number "2".
                if (DevTool.GetBoolProperty("onboardcomms", "snet", "gatewayprofisbus", "enabledgatewayprofisbus"))
                {
                    xSlotUsed = DevTool.GetSlotObject("onboardcomms", "snet");
                    sGatewaySlot = "2";
                }
                else if (DevTool.GetBoolProperty("onboardcomms", "socketB1", "gatewayprofisbus", "enabledgatewayprofisbus"))
                {
                    xSlotUsed = DevTool.GetSlotObject("onboardcomms", "socketB1");
                    sGatewaySlot = "0";
                }
                else
                {
                    // The last option is taken without checking its own flag, because the summary
                    // flag already showed that some comms slot has the gateway enabled.
                    xSlotUsed = DevTool.GetSlotObject("onboardcomms", "socketB2");
                    sGatewaySlot = "1";
                }

                // All three station and timeout values come from whichever slot node was picked
                // above.
                return SetProfiSBusGatewayParameters("1", sGatewaySlot,
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "firststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "laststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "timeoutprofisbus"));
            }
            else
            {
                return DisableProfiSBusGateway();
            }
        }

        public static bool SetProfiSBusGateway_PCD3M3xx0_PCD3M6340_PCD3M2xx0()
        {
            // Uses the rs485 comms slot and the fixed slot number "130".
            XmlNode xSnetSlot = DevTool.GetSlotObject("onboardcomms", "rs485");
            if (DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "enabledgatewayprofisbus") == "1")
            {
                return SetProfiSBusGatewayParameters("1", "130",
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "firststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "laststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "timeoutprofisbus"));
            }
            else
            {
                return DisableProfiSBusGateway();
            }
        }

        public static bool SetProfiSBusGateway_PCD3M5340()
        {
            // Same as the rs485 variant, but the slot is looked up by the name "rs485/snet". It
            // also writes slot number "130".
            XmlNode xSnetSlot = DevTool.GetSlotObject("onboardcomms", "rs485/snet");
            if (DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "enabledgatewayprofisbus") == "1")
            {
                return SetProfiSBusGatewayParameters("1", "130",
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "firststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "laststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "timeoutprofisbus"));
            }
            else
            {
                return DisableProfiSBusGateway();
            }
        }

        public static bool SetProfiSBusGateway_PCD3M5440_PCD3M5540()
        {
            XmlNode xSnetSlot = DevTool.GetSlotObject("onboardcomms", "snet");
            if (DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "enabledgatewayprofisbus") == "1")
            {
                // snet on this variant writes slot number "2", not the "128" used by
                // SetProfiSBusGateway_PCD1M2xxx.
                return SetProfiSBusGatewayParameters("1", "2",
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "firststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "laststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSnetSlot, "timeoutprofisbus"));
            }
            else
            {
                return DisableProfiSBusGateway();
            }
        }

        public static bool SetProfiSBusGateway_PCD2M5440_PCD2M5540()
        {
            // snet is checked before socketC. The chosen slot gives the port number "2" or "1".
            if (DevTool.GetBoolPropertiesEx("onboardcomms", "", "gatewayprofisbus", "enabledgatewayprofisbus"))
            {
                string sPortUsed = string.Empty;
                XmlNode xSlotUsed = null;

                if (DevTool.GetBoolProperty("onboardcomms", "snet", "gatewayprofisbus", "enabledgatewayprofisbus"))
                {
                    xSlotUsed = DevTool.GetSlotObject("onboardcomms", "snet");
                    sPortUsed = "2";
                }
                else if (DevTool.GetBoolProperty("onboardcomms", "socketC", "gatewayprofisbus", "enabledgatewayprofisbus"))
                {
                    xSlotUsed = DevTool.GetSlotObject("onboardcomms", "socketC");
                    sPortUsed = "1";
                }

                return SetProfiSBusGatewayParameters("1", sPortUsed,
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "firststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "laststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "timeoutprofisbus"));
            }
            else
            {
                return DisableProfiSBusGateway();
            }
        }

        public static bool SetProfiSBusGateway_PCD3M6440_PCD3M6540()
        {
            // rs485 is checked before profibusdp. rs485 gives "130" and profibusdp gives "2".
            if (DevTool.GetBoolPropertiesEx("onboardcomms", "", "gatewayprofisbus", "enabledgatewayprofisbus"))
            {
                string sPortUsed = string.Empty;
                XmlNode xSlotUsed = null;

                if (DevTool.GetBoolProperty("onboardcomms", "rs485", "gatewayprofisbus", "enabledgatewayprofisbus"))
                {
                    xSlotUsed = DevTool.GetSlotObject("onboardcomms", "rs485");
                    sPortUsed = "130";
                }
                else if (DevTool.GetBoolProperty("onboardcomms", "profibusdp", "gatewayprofisbus", "enabledgatewayprofisbus"))
                {
                    xSlotUsed = DevTool.GetSlotObject("onboardcomms", "profibusdp");
                    sPortUsed = "2";
                }

                return SetProfiSBusGatewayParameters("1", sPortUsed,
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "firststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "laststnprofisbus"),
                                            DevTool.GetPropertyValueStringFromSlot(xSlotUsed, "timeoutprofisbus"));
            }
            else
            {
                return DisableProfiSBusGateway();
            }
        }

        public static bool DisableProfiSBusGateway()
        {
            // Gateway off: slot "0" and station range "0" to "253" with timeout "0", the same
            // range used by the disabled serial gateway.
            return SetProfiSBusGatewayParameters("0", "0", "0", "253", "0");
        }

        public static bool SetProfiSBusGatewayParameters(string sGatewayUsed, string sSlotNumber,
                                string sFromStation, string sToStation, string sTimeOut)
        {
            // All five keys go to the ProfiSbusGway section. The argument order is used, slot,
            // from, to, timeout.
            bool bOk = iniConfig.ModifyValue("ProfiSbusGway", "ProfiSbusGwayUsed", sGatewayUsed, true);
            bOk &= iniConfig.ModifyValue("ProfiSbusGway", "SlotNumber", sSlotNumber, true);
            bOk &= iniConfig.ModifyValue("ProfiSbusGway", "FromStn", sFromStation, true);
            bOk &= iniConfig.ModifyValue("ProfiSbusGway", "ToStn", sToStation, true);
            bOk &= iniConfig.ModifyValue("ProfiSbusGway", "Timeout", sTimeOut, true);
            return bOk;
        }

        #endregion SBusGateway

        #region TCPIPGateway

        public static bool SetTCPIPGateway()
        {
            // The summary flag decides between scanning the comms slots and writing the disabled
            // defaults.
            if (DevTool.GetBoolPropertiesEx("onboardcomms", "", "gatewaytcpip", "enabledgatewaytcpip"))
            {
                XmlNodeList lstSlots = DevTool.GetSlotList("onboardcomms");
                string sCPUused;
                foreach (XmlNode xmlSlot in lstSlots)
                {
                    if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "enabledgatewaytcpip") == "1")
                    {
                        sCPUused = "0";
                        // A channel of exactly "8" selects slot number "1". Any other channel
                        // selects "0".
                        if (DevTool.GetPropertyValueStringFromSlot(xmlSlot, "channel") == "8")
                        {
                            sCPUused = "1";
                        }

                        // The first slot with the TCP/IP gateway enabled writes the settings and
                        // returns. Later slots are not read.
                        return SetTCPIPGatewayParameters("1", sCPUused,
                                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "firststntcpip"),
                                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "laststntcpip"),
                                            DevTool.GetPropertyValueStringFromSlot(xmlSlot, "timeouttcpip"));
                    }
                }
                // Reached when the flag was set but no slot matched. Nothing is written.
                return true;
            }
            else
            {
                return DisableTCPIPGateway();
            }
        }

        public static bool DisableTCPIPGateway()
        {
            // Disabled TCP/IP gateway: station range "0" to "253", timeout "0".
            return SetTCPIPGatewayParameters("0", "0", "0", "253", "0");
        }

        public static bool SetTCPIPGatewayParameters(string sTCPIPGatewayUsed, string sSlotNumber,
                                string sFromStation, string sToStation, string sTimeout)
        {
            bool bOk = iniConfig.ModifyValue("TcpipGway", "TcpipGwayUsed", sTCPIPGatewayUsed, true);
            // Cpu is always "0". The channel-based choice made by the caller is stored as
            // SlotNumber instead.
            bOk &= iniConfig.ModifyValue("TcpipGway", "Cpu", "0", true);
            bOk &= iniConfig.ModifyValue("TcpipGway", "SlotNumber", sSlotNumber, true);
            bOk &= iniConfig.ModifyValue("TcpipGway", "FromStn", sFromStation, true);
            bOk &= iniConfig.ModifyValue("TcpipGway", "ToStn", sToStation, true);
            bOk &= iniConfig.ModifyValue("TcpipGway", "Timeout", sTimeout, true);

            return bOk;
        }

        #endregion TCPIPGateway

        #region IP

        /// <summary>
        /// Copies the IP Data in the Ini Structure.
        /// </summary>
        /// <param name="xIPSlotNode">TCP/IP Slot.</param>
        public static bool SetIPData(XmlNode xIPSlotNode, string sIPModuleCategory)
        {
            // Only an enabledtcpip value of exactly "1" writes real IP data. Any other value goes
            // to SetIPNotUsed.
            if (DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "enabledtcpip") == "1")
            {
                string sI02Slot = "0";

                // Same channel rule as the TCP/IP gateway: channel "8" gives slot "1", anything
                // else gives "0".
                if (DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "channel") == "8")
                {
                    sI02Slot = "1";
                }

                string sIPAddress = DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "ipaddress");
                // The IP address is kept in a variable because it is used twice: as IPAddress and,
                // for the IPModule category, as the device name.
                bool bOk = SetIPParameters(sIPModuleCategory, "1",
                                            DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "pgutcpip"),
                                                sI02Slot,
                                                DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "ipnode"),
                                                DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "enableddhcp"),
                                                sIPAddress,
                                                DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "subnetmask"),
                                                DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "defaultrouter"),
                                                DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "networkgroups"),
                                                DevTool.GetPropertyValueStringFromSlot(xIPSlotNode, "ethernetrionetwork"));


                // The device name is written only for the "IPModule" category. Other category
                // names, given as section names, leave devConf_DeviceName unchanged.
                if (sIPModuleCategory == "IPModule")  // Also Used for RIO Selection
                {
                    bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_DeviceName", sIPAddress, true);
                }

                return bOk;
            }
            else
            {
                // The disabled IP defaults are written into the given category section.
                bool bOk = SetIPNotUsed(sIPModuleCategory);

                if (sIPModuleCategory == "IPModule")  // Also Used for RIO Selection
                {
                    // Clearing the device name keeps it from showing an IP address that is no
                    // longer in use.
                    bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_DeviceName", string.Empty, true);
                }

                return bOk;
            }
        }

        public static bool SetIPNotUsed(string sIPModuleCategory)
        {
            return SetIPParameters(sIPModuleCategory, "0", "0", "0", "0", "0", "0.0.0.0", "255.255.255.0", "0.0.0.0", "1;1", "0");
        }

        /// <summary>
        /// Modifies the IP Parameters
        /// </summary>
        /// <param name="sIPUsed">IP Used</param>
        /// <param name="sPGUPort">PGU/TCP-IP Flag. "0" =TCP-IP, otherwise is PGU</param>
        /// <param name="sSlot">Slot of the TCP/IP</param>
        /// <param name="sNode">Node address</param>
        /// <param name="sDHCP">DHCP Enabled</param>
        /// <param name="sAddress">IP Address</param>
        /// <param name="sSubnet">Subnet Mask</param>
        /// <param name="sGateway">Gateway</param>
        /// <returns>True if the process is OK</returns>
        public static bool SetIPParameters(string sIPModuleCategory, string sIPUsed, string sPGUPort, string sSlot, string sNode, string sDHCP, string sAddress, string sSubnet,
                                                string sGateway, string sNetworkGroupFlags, string sEthernetRIONetwork)
        {
            // Change detection compares the stored value before it is overwritten. Once a
            // difference is found, later comparisons are skipped because the flag can only become
            // true.
            bool bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "IPModuleUsed") != sIPUsed;

            bool bOk = iniConfig.ModifyValue(sIPModuleCategory, "IPModuleUsed", sIPUsed, true);
            // IPPguPort, IPDHCP and IPSlot are written but not compared, so a change to only these
            // three does not set IPModified.
            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPPguPort", sPGUPort, true);
            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPDHCP", sDHCP, true);
            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPSlot", sSlot, true);

            // Each comparison has to run before the ModifyValue for the same key. After the write,
            // GetValue would return the new value and no change would be seen.
            if (!bParameterDifferences)
            {
                bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "IPNode") != sNode;
            }
            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPNode", sNode, true);
            if (!bParameterDifferences)
            {
                bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "IPAddress") != sAddress;
            }
            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPAddress", sAddress, true);
            if (!bParameterDifferences)
            {
                bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "IPSubnetMask") != sSubnet;
            }
            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPSubnetMask", sSubnet, true);
            if (!bParameterDifferences)
            {
                bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "IPGateway") != sGateway;
            }
            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPGateway", sGateway, true);

            // Splits on the first ';' only. "3;5" gives client "3" and server "5". "3;5;7" gives
            // "3" and "5;7". A string with no ';' gives one element.
            string[] sNetworkGroupFlagsStr = sNetworkGroupFlags.Split(new char[] { ';' }, 2);
            // The flags are written only when there are two parts. Without a ';' both flag keys
            // keep their old values and are not compared.
            if (sNetworkGroupFlagsStr[0] != null && sNetworkGroupFlagsStr.Length > 1)
            {
                if (!bParameterDifferences)
                {
                    bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "IPClientFlags") != sNetworkGroupFlagsStr[0];
                }
                bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPClientFlags", sNetworkGroupFlagsStr[0], true);

                if (!bParameterDifferences)
                {
                    bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "IPServerFlags") != sNetworkGroupFlagsStr[1];
                }
                bOk &= iniConfig.ModifyValue(sIPModuleCategory, "IPServerFlags", sNetworkGroupFlagsStr[1], true);
            }

            // EthernetRIO is compared and written whether or not network group flags were given.
            if (!bParameterDifferences)
            {
                bParameterDifferences = iniConfig.GetValue(sIPModuleCategory, "EthernetRIO") != sEthernetRIONetwork;
            }

            bOk &= iniConfig.ModifyValue(sIPModuleCategory, "EthernetRIO", sEthernetRIONetwork, true);

            // IPModified is only ever set to "1" here, never cleared, so a change found by an
            // earlier call stays flagged.
            if (bParameterDifferences)
            {
                // set IPModified in common section and not in decentralisedFupRio2PctSection, or whichever
                bOk &= iniConfig.ModifyValue("IPModule", "IPModified", "1", true);
            }
            
            return bOk;
        }

        #endregion IP

        #region Profibus

        public static bool SetProfibus_PCD1M2xx0()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // Only the snet interface can be enabled on this variant. ProfiSbus2 and ProfiSbus3
            // below are always written as disabled.
            if (DevTool.GetStringProperty("onboardcomms", "snet", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "snet");
                // usesnetconfig decides both UseSnet and whether the snet file name is stored in
                // ProgramNames/Cpu4.
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                // The slave address is kept for the devConf_Profi_Station write at the end of the
                // method.
                sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                // Baud rate and profile go through the code lookups. For example, "187500" becomes
                // "3" and "DP" becomes "2". Unknown values become "5" and "0".
                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "128",          //Slot
                                //Serial Parameters
                                sSlaveAddress,                                                      //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);
            }
            else
            {
                // Disabled ProfiSbus1 defaults. The slot is "2" here, while the disabled
                // ProfiSbus2 and ProfiSbus3 writes below use "0". The file name is empty, so Cpu4
                // is cleared.
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }
            // File numbers 5 and 6 clear Cpu5 and Cpu6, so all three program name entries are
            // written on every call.
            bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);
            bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);

            // When snet is disabled, the station is written as an empty string.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;
        }

        public static bool SetProfibus_PCD2M480()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // Each of the three interfaces is handled on its own, and each writes either its slot
            // values or the disabled defaults for its section.
            if (DevTool.GetStringProperty("onboardcomms", "snet", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "snet");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "2",            //Slot
                                //Serial Parameters
                                sSlaveAddress,                                                      //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }

            // socketB1 fills ProfiSbus2 with slot "0" and file number 5.
            if (DevTool.GetStringProperty("onboardcomms", "socketB1", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "socketB1");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");

                // The station address comes from the first enabled interface, in the order snet,
                // socketB1, socketB2. A later interface only fills it if it is still empty.
                if (string.IsNullOrEmpty(sSlaveAddress))
                {
                    sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");
                }

                // FDLAdds is always this slot's own address, even when the station address came
                // from snet.
                bOk &= SetProfiSbusParameters("ProfiSbus2",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "0",            //Slot
                                //Serial Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "address"),   //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                5,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                // The disabled ProfiSbus2 for this variant uses slot "2", unlike the "0" used by
                // the ProfiSbus2 defaults elsewhere.
                bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);
            }

            // socketB2 fills ProfiSbus3 with slot "1" and file number 6.
            if (DevTool.GetStringProperty("onboardcomms", "socketB2", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "socketB2");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                if (string.IsNullOrEmpty(sSlaveAddress))
                {
                    sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");
                }

                bOk &= SetProfiSbusParameters("ProfiSbus3",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "1",            //Slot
                                //Serial Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "address"),   //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                6,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                // Disabled ProfiSbus3 defaults, clearing Cpu6.
                bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);
            }

            // If no interface is enabled, the station is written as empty.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;

        }

        public static bool SetProfibus_PCD2M5440_PCD2M5540()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // snet fills ProfiSbus1 with slot "2". ProfiSbus2 is always disabled, and socketC
            // fills ProfiSbus3.
            if (DevTool.GetStringProperty("onboardcomms", "snet", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "snet");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                sSlaveAddress= DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "2",            //Slot
                                //Serial Parameters
                                sSlaveAddress,  //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }


            // ProfiSbus2 has no interface on this variant, so it is always written as disabled
            // with file number 5.
            bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);

            // socketC fills ProfiSbus3 with slot "1". Its address becomes the station only when
            // snet is disabled.
            if (DevTool.GetStringProperty("onboardcomms", "socketC", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "socketC");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                if (string.IsNullOrEmpty(sSlaveAddress))
                {
                    sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");
                }

                bOk &= SetProfiSbusParameters("ProfiSbus3",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "1",            //Slot
                                //Serial Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "address"),   //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                6,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);
            }

            // Station is the snet address, else the socketC address, else empty.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;
        }

        public static bool SetProfibus_PCD3M2xx0_PCD3M3xx0()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // Only the rs485 comms slot is read, with slot number "130". The other two sections
            // are always disabled.
            if (DevTool.GetStringProperty("onboardcomms", "rs485", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "rs485");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "130",            //Slot
                                //Serial Parameters
                                sSlaveAddress,  //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }

            // ProfiSbus2 and ProfiSbus3 are written as disabled whether or not rs485 is enabled.
            bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);

            bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);

            // Station is the rs485 address, or empty when rs485 is disabled.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;

        }

        public static bool SetProfibus_PCD3M2xx0_PCD3M3xx0_PCDM6340()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // Makes the same reads and writes as SetProfibus_PCD3M2xx0_PCD3M3xx0: rs485 with slot
            // "130", and ProfiSbus2 and ProfiSbus3 disabled.
            if (DevTool.GetStringProperty("onboardcomms", "rs485", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "rs485");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "130",            //Slot
                                //Serial Parameters
                                sSlaveAddress,  //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }

            bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);

            bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);

            // Station is the rs485 address, or empty when rs485 is disabled.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;
        }

        public static bool SetProfibus_PCD3M6440_PCD3M6540()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // rs485 fills ProfiSbus1 with slot "130", profibusdp fills ProfiSbus2 with slot "2",
            // and ProfiSbus3 is always disabled.
            if (DevTool.GetStringProperty("onboardcomms", "rs485", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "rs485");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "130",            //Slot
                                //Serial Parameters
                                sSlaveAddress,  //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }
            // profibusdp sets the station only when rs485 was not enabled, since rs485 is read
            // first.
            if (DevTool.GetStringProperty("onboardcomms", "profibusdp", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "profibusdp");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                if (string.IsNullOrEmpty(sSlaveAddress))
                {
                    sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");
                }

                // FDLAdds is this slot's own address, even when the station came from rs485.
                bOk &= SetProfiSbusParameters("ProfiSbus2",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "2",            //Slot
                                //Serial Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "address"),   //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                5,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);
            }

            bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);

            // Station is the rs485 address, else the profibusdp address, else empty.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;
        }

        public static bool SetProfibus_PCD3M5340()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // Reads the slot named "rs485/snet" with slot number "130". The other two sections are
            // always disabled.
            if (DevTool.GetStringProperty("onboardcomms", "rs485/snet", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "rs485/snet");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "130",            //Slot
                                //Serial Parameters
                                sSlaveAddress,  //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }

            bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);

            bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);

            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;
        }

        public static bool SetProfibus_PCD3M5440_PCD3M5540()
        {
            bool bOk = true;
            string sSlaveAddress = string.Empty;
            // snet fills ProfiSbus1 with slot "2". ProfiSbus2 and ProfiSbus3 are always disabled.
            if (DevTool.GetStringProperty("onboardcomms", "snet", "profisbus", "enabledprofisbus") == "1")
            {
                XmlNode xSlot = DevTool.GetSlotObject("onboardcomms", "snet");
                string sUseSnet = DevTool.GetPropertyValueStringFromSlot(xSlot, "usesnetconfig");
                sSlaveAddress = DevTool.GetPropertyValueStringFromSlot(xSlot, "address");

                bOk &= SetProfiSbusParameters("ProfiSbus1",
                                //Common Part
                                sUseSnet,       //Use Snet File
                                "1",            //Is Enabled
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "pguprofisbus"),      //PGU Port
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slaveprofisbus"),    //Is Slave
                                "2",            //Slot
                                //Serial Parameters
                                sSlaveAddress,  //FDLAddress                                                                                                   
                                GetBaudRateCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "baudrateprofisbus")),   //Baudrate
                                GetProfileCodeProfiSBus(DevTool.GetPropertyValueStringFromSlot(xSlot, "busprofile")),           //Profile
                                //Advanced Parameters
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "slottime"),          //SlotTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "maxtsdr"),           //MaxTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "mintsdr"),           //MinTsdr
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "quiettime"),         //QuietTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "setuptime"),         //SetupTime
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "gap"),               //Gap
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "hsa"),               //Hsa
                                DevTool.GetPropertyValueStringFromSlot(xSlot, "retries"),           //Retries
                                //Utility
                                4,
                                sUseSnet == "1" ? DevTool.GetPropertyValueStringFromSlot(xSlot, "snetfilename") : string.Empty);   //Name of the External Profile File
            }
            else
            {
                bOk &= SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "2", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 4, string.Empty);
            }

            bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 5, string.Empty);

            bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                            "150", "0", "240", "50", "126", "1", 6, string.Empty);

            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", sSlaveAddress, true);

            return bOk;
        }

        public static bool DisableProfiSBus()
        {
            bool bOk;
            // Writes all three sections as disabled, with slot "0" in each. This differs from the
            // ProfiSbus1 defaults in the device methods, which use "2".
            bOk = SetProfiSbusParameters("ProfiSbus1", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                                "150", "0", "240", "50", "126", "1", 4, string.Empty);
            bOk &= SetProfiSbusParameters("ProfiSbus2", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                                "150", "0", "240", "50", "126", "1", 5, string.Empty);
            bOk &= SetProfiSbusParameters("ProfiSbus3", "0", "0", "0", "1", "0", "0", "5", "1", "3000", "980",
                                                "150", "0", "240", "50", "126", "1", 6, string.Empty);

            // Clears the station so that DevConfSettings does not keep the address of a disabled
            // interface.
            bOk &= iniConfig.ModifyValue("DevConfSettings", "devConf_Profi_Station", string.Empty, true);

            return bOk;
        }

        /// <summary>
        /// Sets the ProfiBus Parameters
        /// </summary>
        /// <param name="sCategory">Profi Bus Category</param>
        /// <param name="sEnabled">PG5 Enable</param>
        /// <param name="sPGUPort">PGU Port</param>
        /// <param name="sSlave">Is Slave</param>
        /// <param name="sSlaveAddress">Slave Address</param>
        /// <param name="sBaudRate">Baudrate</param>
        /// <param name="sProfile">Profile</param>
        /// <param name="sSlotTime">SlotTime</param>
        /// <param name="sMaxTsdr">MaxTsdr</param>
        /// <param name="sMinTsdr">MinTsdr</param>
        /// <param name="sQuietTime">QuietTime</param>
        /// <param name="sSetupTime">SetupTime</param>
        /// <param name="sGAP">GAP</param>
        /// <param name="sHSA">HSA</param>
        /// <param name="sRetries">Retries</param>
        /// <param name="iFileNumber">File number about which the information will be modified</param>
        /// <returns></returns>
        public static bool SetProfiSbusParameters(string sCategory, string sUseSnet,string sEnabled, string sPGUPort, string sSlave, string sSlotNumber, 
                            string sFDLAdds, string sBaudRate, string sProfile, string sSlotTime, string sMaxTsdr, string sMinTsdr, 
                            string sQuietTime,string sSetupTime, string sGAP, string sHSA, string sRetries, int iFileNumber, string sFileName)
        {
            // Every key goes into the section named by sCategory, so the same writer serves
            // ProfiSbus1, ProfiSbus2 and ProfiSbus3.
            bool bOk = iniConfig.ModifyValue(sCategory, "UseSnet", sUseSnet, true);
            bOk &= iniConfig.ModifyValue(sCategory, "Enabled", sEnabled, true);
            bOk &= iniConfig.ModifyValue(sCategory, "PguPort", sPGUPort, true);
            bOk &= iniConfig.ModifyValue(sCategory, "Slave", sSlave, true);
            bOk &= iniConfig.ModifyValue(sCategory, "SlotNumber", sSlotNumber, true);
            bOk &= iniConfig.ModifyValue(sCategory, "FDLAdds", sFDLAdds, true);
            bOk &= iniConfig.ModifyValue(sCategory, "BaudRate", sBaudRate, true);
            bOk &= iniConfig.ModifyValue(sCategory, "Profile", sProfile, true);

            //Advanced
            bOk &= iniConfig.ModifyValue(sCategory, "SlotTime", sSlotTime, true);
            // The advanced timing values are written as given, without checking their range.
            bOk &= iniConfig.ModifyValue(sCategory, "MaxTsdr", sMaxTsdr, true);
            bOk &= iniConfig.ModifyValue(sCategory, "MinTsdr", sMinTsdr, true);
            bOk &= iniConfig.ModifyValue(sCategory, "QuietTime", sQuietTime, true);
            bOk &= iniConfig.ModifyValue(sCategory, "SetupTime", sSetupTime, true);
            bOk &= iniConfig.ModifyValue(sCategory, "GAP", sGAP, true);
            bOk &= iniConfig.ModifyValue(sCategory, "HSA", sHSA, true);
            bOk &= iniConfig.ModifyValue(sCategory, "Retries", sRetries, true);

            //IBLib CP Code
            switch (iFileNumber)
            {
                // The file number picks which ProgramNames entry gets sFileName. An empty name
                // clears that entry.
                case 4:
                    bOk &= iniConfig.ModifyValue("ProgramNames", "Cpu4", sFileName, true);
                    break;
                case 5:
                    bOk &= iniConfig.ModifyValue("ProgramNames", "Cpu5", sFileName, true);
                    break;
                case 6:
                    bOk &= iniConfig.ModifyValue("ProgramNames", "Cpu6", sFileName, true);
                    break;
                default:
                    // Any other file number sets the result to false by assignment, not &=. The
                    // return is false even if every write above succeeded, and no program name is
                    // written.
                    bOk = false;
                    break;
            }

            return bOk;
        }
        #endregion Profibus

        #region Sbus Prtocols

        /// <summary>
        /// Turns a baud rate string into the code stored in the INI data. The match is exact, so
        /// "9600 " or "9.6k" falls to the default.
        /// </summary>
        private static string GetBaudRateCodeSBus(string sBaudRate)
        {
            switch (sBaudRate)
            {
                case "110": 
                    return "0";
                case "150": 
                    return "1";
                case "300": 
                    return "2";
                case "600": 
                    return "3";
                case "1200": 
                    return "4";
                case "2400": 
                    return "5";
                case "4800": 
                    return "6";
                case "9600": 
                    return "7";
                case "19200": 
                    return "8";
                case "38400": 
                    return "9";
                // The codes follow the order of the cases, not the rate order: "76800" gives "10"
                // and "57600" gives "11".
                case "76800": 
                    return "10";
                case "57600": 
                    return "11";
                case "115200": 
                    return "12";
                // Any unknown rate gives "7", the same code as "9600". That is also the code every
                // disabled default uses.
                default: 
                    return "7";
            }
        }

        /// <summary>
        /// Turns the mode name into its code. For example, "parity" gives "0". The match is
        /// case-sensitive.
        /// </summary>
        public static string GetSBusMode(string sMode)
        {
            switch (sMode)
            {
                case "data":
                    return "2";
                case "parity":
                    return "0";
                case "break":
                    return "1";
                // An unknown or empty mode gives "2", the same as "data". That is also the mode
                // every disabled default passes.
                default:
                    return "2";
            }
        }

        /// <summary>
        /// ProfiSBus rates have their own codes, 0 to 8 in ascending rate order. For example,
        /// "500000" gives "4".
        /// </summary>
        private static string GetBaudRateCodeProfiSBus(string sBaudRate)
        {
            switch (sBaudRate)
            {
                case "9600": 
                    return "0";
                case "19200":
                    return "1";
                case "93750":
                    return "2";
                case "187500":
                    return "3";
                case "500000":
                    return "4";
                case "1500000":
                    return "5";
                case "3000000":
                    return "6";
                case "6000000":
                    return "7";
                case "12000000":
                    return "8";
                // An unknown rate gives "5", the same as "1500000", so a missing property still
                // writes a valid code.
                default:
                    return "5";
            }
        }

        /// <summary>
        /// Turns the bus profile name into its code. "s-net" gives "1".
        /// </summary>
        private static string GetProfileCodeProfiSBus(string sProfile)
        {
            switch (sProfile)
            {
                case "userdef":
                    return "0";
                case "s-net":
                    return "1";
                // The match is case-sensitive, so "DP" must be upper case, while the other two
                // names are lower case. A "dp" value falls to the default.
                case "DP":
                    return "2";
                // Unknown profiles give "0", the same as "userdef".
                default:
                    return "0";
            }
        }
      
        #endregion Sbus Prtocols
    }
}
