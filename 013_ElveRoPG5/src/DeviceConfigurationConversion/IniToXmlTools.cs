/*
 * Copies settings read from an INI-style hardware configuration into a device definition, one
 * property group at a time. The static fields iniConfig and objectManager must be assigned before
 * these methods run. Every method reads through iniConfig.GetValue and writes either through
 * DevTool property setters or, for comms modules, through objectManager slot assignments. Most Set
 * methods return a success flag built by AND-ing each write's result, so one failed write makes
 * the call return false while the remaining writes still run. Several methods treat a missing key
 * as nothing to do: they emit a trace line when DCC_Global.ConfConvSwitch.TraceInfo is on and
 * return true. The Get methods gather S-Bus and modem values into structures or out parameters,
 * which the serial-timing and modem setters then write into a chosen slot.
 */
using System;
using System.Diagnostics;

using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
    #region Ini To Xml Tools
    /// <summary>
    /// Functions used to set the Device Definition
    /// </summary>
    public static partial class IniToXmlTools
    {
        #region Fields
        /// <summary>
        /// Source of every value read in this class; each method dereferences it, so it must be set
        /// before the first call.
        /// </summary>
        public static IniStructure iniConfig;
        public static IniStructure pcdConfig;
        /// <summary>
        /// Receives module placements from the comms-module setters through SetObjectInSlotNode, so
        /// it must be set before SetCommsModule_PCD2M480 or SetCommsModule_PCD2M5xx0 runs.
        /// </summary>
        public static LanverexObjectManager objectManager;
        #endregion

        /// <summary>
        /// Set XML System Information from INI file
        /// </summary>
        /// <returns>true if all values set successfully, else false</returns>
        public static Boolean SetSystemInformation()
        {
            // Despite its name this holds success: true means every write went through and both
            // keys were present.
            Boolean bErrorMessage;

            // Only a null result counts as missing here; an empty SystemID is still passed on and
            // written.
            String sSystemID = iniConfig.GetValue("Pcd", "SystemID");
            if (sSystemID == null)
                bErrorMessage = false;
            else
            {
                // Passes "this" as both slot category and slot, the positions SetModem takes as
                // parameters, so the value goes into the "system" group addressed by "this".
                bErrorMessage = DevTool.SetStringProperty("this", "this", "system", "systemid", sSystemID);
            }

            String sSerialNumber = iniConfig.GetValue("Pcd", "SerialNumber");
            // A null serial number forces false by plain assignment, discarding whatever the
            // SystemID step produced; when present, its write is AND-ed in so either failure
            // yields false.
            if (sSerialNumber == null)
                bErrorMessage = false; 
            else
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "system", "serialnumber", sSerialNumber);
            // Example: SystemID present and written, SerialNumber null, gives false; both present
            // and both writes succeeding gives true.
            return bErrorMessage;

        }

        /// <summary>
        /// Set the xml password information from INI file. 
        /// </summary>
        /// <returns>true if values set successfuly</returns>
        public static Boolean SetPassword()
        {
            // Success flag; true only when all three password properties on the chosen path were
            // written.
            Boolean bErrorMessage;

            String sPassword = iniConfig.GetValue("Pcd", "Password");
            // The timeout is read up front but used only on the enabled path, where it is written
            // exactly as read, null included.
            String sPasswordTimeout = iniConfig.GetValue("Pcd", "PasswordTimeout");

            // The password counts as enabled only when it is non-empty and differs from
            // DCC_Global.sPASSWORD_EMPTY; anything else, a missing key included, takes the
            // disabled path.
            if (!string.IsNullOrEmpty(sPassword) && (sPassword != DCC_Global.sPASSWORD_EMPTY)) //When password is Enabled it is always 8 chars
            {               
                // Assignment starts the success chain, so the later &= steps can only turn it to
                // false.
                bErrorMessage = DevTool.SetBoolProperty("this", "this", "password", "passwordenabled", true);
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "password", "password", sPassword);
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "password", "passwordtimeout", sPasswordTimeout);
            }
            else
            {
                // The disabled path ignores the INI values completely: it clears the flag, writes
                // an empty password and a fixed timeout of "1".
                bErrorMessage = DevTool.SetBoolProperty("this", "this", "password", "passwordenabled", false);
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "password", "password", String.Empty);
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "password", "passwordtimeout", "1");
            }
            // Example: password missing gives passwordenabled false, password empty,
            // passwordtimeout "1", and true if those three writes succeed.
            return bErrorMessage;
        }

        /// <summary>
        /// Set the xml S-Bus information from INI file. 
        /// Inputs : None
        /// </summary>
        public static Boolean SetSBus()
        {
            String sSBusUsed = iniConfig.GetValue("SbusPgu", "SbusUsed");
            // A missing or empty SbusUsed is not an error: it is traced and replaced by "1", so
            // S-Bus ends up enabled by default.
            if (string.IsNullOrEmpty(sSBusUsed))
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : SBusUsed value not found in 5hw, enabled by default");
                sSBusUsed = "1";
            }
            // The string is written unchanged, so any non-empty INI value, not only "0" or "1",
            // reaches the sbusenabled property.
            Boolean bErrorMessage = DevTool.SetStringProperty("this", "this", "sbus", "sbusenabled", sSBusUsed);

            String sSBusStation = iniConfig.GetValue("SbusPgu", "Station");
            // An absent or empty station is likewise traced and defaults to "0", so this method
            // can fail only through a failed write.
            if (string.IsNullOrEmpty(sSBusStation))
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : SBus station value not found in 5hw, set to 0 by default.");
                sSBusStation = "0";
            }

            bErrorMessage &= DevTool.SetStringProperty("this", "this", "sbus", "sbusstation", sSBusStation);
            // true only when both the enabled flag and the station were written.
            return bErrorMessage;
        }
        
        /// <summary>
        /// Set the memory in the xml from the the information in the INI file.
        /// Inputs : None
        /// </summary>
        public static Boolean SetMemory_PCD1M1xx_PCD2M1xx()
        {
            // Starts true so that, if all four keys are absent, the method reports success without
            // writing anything.
            Boolean bErrorMessage = true;
            
            // Each of the four memory keys is optional and handled the same way: written when
            // non-empty, otherwise traced and skipped without touching the result.
            String sCodeTextExtensionMemSize = iniConfig.GetValue("Pcd", "CodeTextMemSize");
            if (!string.IsNullOrEmpty(sCodeTextExtensionMemSize))
            {
                // Plain assignment is equivalent to &= here because the flag is still true at this
                // point.
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "codetextmemory", sCodeTextExtensionMemSize);
            }
            else
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : Code Text Memory Size not found.");
            }

            String sExtensionMemSize = iniConfig.GetValue("Pcd", "ExtenMemSize");
            if (!string.IsNullOrEmpty(sExtensionMemSize))
            {
                // AND-ed so a failed code-text write earlier is not hidden by a later success.
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemory", sExtensionMemSize);
            }
            else
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : Extension Memory not found.");
            }

            String sEPROMSize= iniConfig.GetValue("Pcd", "EpromSize");
            if (!string.IsNullOrEmpty(sEPROMSize))
            {
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "epromsize", sEPROMSize);
            }
            else
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : EPROM size not found.");
            }

            String sExtensionInit= iniConfig.GetValue("Pcd", "ExtensionInit");
            if (!string.IsNullOrEmpty(sExtensionInit))
            {
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensioninit", sExtensionInit);
            }
            else
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : Extension Init not found.");
            }
            // Example: only EpromSize present and written gives true; CodeTextMemSize present but
            // its write failing gives false whatever follows.
            return bErrorMessage;
        }

        /// <summary>
        /// Set the memory in the xml from the the information in the INI file.
        /// Inputs : None
        /// </summary>
        public static Boolean SetMemory_PCD2M170_PCD2M480()
        {
            //Argument name is missleading, it is actually memory split value!
            String sDataMemBackupSize = iniConfig.GetValue("Pcd", "DataMemBackupSize");
            // A missing or empty value means nothing is written and the call still succeeds.
            if (string.IsNullOrEmpty(sDataMemBackupSize))
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : Data Memory Backup Size not found.");
                return true;
            }

            Boolean bErrorMessage = true;
            // Only the exact string "0" selects the first split; every other non-empty value, such
            // as "128" or "1", selects the second.
            if (sDataMemBackupSize == "0")
            {
                // Example: DataMemBackupSize "0" writes extensionmemorybackup 0 and
                // userprogrammemorybackup 1024.
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "0");
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "1024");
            }
            else
            {
                // Example: DataMemBackupSize "64", or any other non-empty value besides "0",
                // writes 64 and 896.
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "64");
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "896");
            }

            return bErrorMessage;
        }
       

        /// <summary>
        /// Set the memory in the xml from the the information in the INI file.
        /// Inputs : None
        /// </summary>
        public static Boolean SetMemory_PCD3M2xx0_PCD3M3230_PCD3M3330()
        {
            // Success flag, started by the first write of whichever branch runs.
            Boolean bErrorMessage;
            
            String sCodeTextExtensionMemSize = iniConfig.GetValue("Pcd", "CodeTextMemSize");
            // Without CodeTextMemSize nothing is written and true is returned; DataMemBackupSize
            // is not read in that case.
            if (string.IsNullOrEmpty(sCodeTextExtensionMemSize))
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : Code Text Memory Size not found.");
                return true;
            }

            // Only the exact string "256" selects this layout, whose backup sizes are fixed
            // regardless of DataMemBackupSize.
            if (sCodeTextExtensionMemSize == "256")
            {
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "codetextextensionmemory", "256");
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "64");
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "256");
            }
            else
            {
                // Any other CodeTextMemSize, an unexpected one such as "1024" included, writes 512
                // here and then chooses the backup split from DataMemBackupSize.
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "codetextextensionmemory", "512");

                // Read only on this path; a null result matches neither literal and falls to the
                // last branch.
                String sDataMemBackupSize = iniConfig.GetValue("Pcd", "DataMemBackupSize");
                if (sDataMemBackupSize == "0")
                {
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "0");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "512");
                }
                else if (sDataMemBackupSize == "128")
                {
                    // Example: CodeTextMemSize "512" with DataMemBackupSize "128" writes 512, then
                    // 64 and 384.
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "64");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "384");
                }
                else
                {
                    // Every other value, null and "256" included, writes 128 extension backup and
                    // 256 user program backup.
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "128");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "256");
                }
            }

            // true only if every write on the branch taken succeeded.
            return bErrorMessage;
        }


        /// <summary>
        /// Set the memory in the xml from the the information in the INI file.
        /// Inputs : None
        /// </summary>
        public static Boolean SetMemory_PCD3M5xx0_PCD3M6xx0_PCD2M5xx0()
        {
            // Success flag, started by the first write of whichever of the three layouts runs.
            Boolean bErrorMessage;

            String sCodeTextExtensionMemSize = iniConfig.GetValue("Pcd", "CodeTextMemSize");
            if (string.IsNullOrEmpty(sCodeTextExtensionMemSize))
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : Code Text Memory Size not found.");
                // A missing code-text size skips every memory write and still reports success.
                return true;
            }
                    
            // Three layouts are chosen from CodeTextMemSize: exactly "256", exactly "512", and
            // every other value, which is treated like 1024.
            if (sCodeTextExtensionMemSize == "256")
            {
                // The "256" layout ignores DataMemBackupSize and writes fixed values 256, 64 and
                // 256.
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "codetextextensionmemory", "256");
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "64");
                bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "256");
            }
            else if (sCodeTextExtensionMemSize == "512")
            {
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "codetextextensionmemory", "512");

                // Read on this path only; with 512, only "0" changes the split, and every other
                // value, null included, gives 256 extension and 512 user program backup.
                String sDataMemBackupSize = iniConfig.GetValue("Pcd", "DataMemBackupSize");
                if (sDataMemBackupSize == "0")
                {
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "0");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "512");
                }
                else
                {
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "256");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "512");
                }
            }
            else
            {
                // Any CodeTextMemSize other than "256" and "512" lands here, so an unexpected
                // value still produces the 1024 layout.
                bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "codetextextensionmemory", "1024");

                // DataMemBackupSize picks one of five splits; values other than "0", "128", "256"
                // and "384", null included, take the last one.
                String sDataMemBackupSize = iniConfig.GetValue("Pcd", "DataMemBackupSize");
                if (sDataMemBackupSize == "0")
                {
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "0");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "1024");
                }
                else if (sDataMemBackupSize == "128")
                {
                    // Example: CodeTextMemSize "1024" with DataMemBackupSize "128" writes
                    // codetextextensionmemory 1024, extensionmemorybackup 64 and
                    // userprogrammemorybackup 896.
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "64");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "896");
                }
                else if (sDataMemBackupSize == "256")
                {
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "128");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "768");
                }
                else if (sDataMemBackupSize == "384")
                {
                    // Example: DataMemBackupSize "384" on the 1024 layout writes 192 and 640.
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "192");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "640");
                }
                else
                {
                    // Fallback for unmatched or missing DataMemBackupSize on the 1024 layout: 256
                    // and 512.
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemorybackup", "256");
                    bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "userprogrammemorybackup", "512");
                }
            }

            return bErrorMessage;
        }


        /// <summary>
        /// Set the memory in the xml from the the information in the INI file.
        /// Inputs : None
        /// </summary>
        public static Boolean SetMemory_PCS()
        {
            // Success flag, started by the code-text write.
            Boolean bErrorMessage;
            
            String sCodeTextExtensionMemSize = iniConfig.GetValue("Pcd", "CodeTextMemSize");
            // Only CodeTextMemSize guards the method; when it is absent nothing is written and
            // true is returned.
            if (string.IsNullOrEmpty(sCodeTextExtensionMemSize))
            {
                System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, "Info : Code Text Memory Size not found.");
                return true;
            }
           
            // Unlike the PCD3 variants, the raw INI value is written into codetextmemory rather
            // than chosen from a table.
            bErrorMessage = DevTool.SetStringProperty("this", "this", "memory", "codetextmemory", sCodeTextExtensionMemSize);

            String sExtensionMemSize = iniConfig.GetValue("Pcd", "ExtenMemSize");
            // Unlike SetMemory_PCD1M1xx_PCD2M1xx, ExtenMemSize and ExtensionInit are not checked
            // for presence, so a null or empty value read here is passed straight to
            // SetStringProperty.
            bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensionmemory", sExtensionMemSize);

            String sExtensionInit = iniConfig.GetValue("Pcd", "ExtensionInit");
            bErrorMessage &= DevTool.SetStringProperty("this", "this", "memory", "extensioninit", sExtensionInit);

            return bErrorMessage;
        }

       
        /// <summary>
        /// Set the xml communication module information from INI file. 
        /// Inputs : None
        /// </summary>
        public static Boolean SetCommsModule_PCD2M480()
        {
            // Module codes "4", "5" and "7" each map to one fixed template identifier placed into
            // onboard comms socket B1.
            String sCommsModule2 = iniConfig.GetValue("Pcd", "CommsModule2");            
            // A null value matches no case label and goes to the default branch.
            switch (sCommsModule2)
            {
                case "4":
                    // GetSlotObject resolves the socket within the "onboardcomms" category; the
                    // outcome of SetObjectInSlotNode is not checked.
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd2.commsmodule.pcd2f522");
                    break;
                case "5":
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd7.commsmodule.pcd7f750");
                    break;
                case "7":
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB1"), "pcd7.commsmodule.pcd7f650");
                    break;
                default:
                    // Unknown or missing codes only produce a trace line and leave socket B1 as it
                    // was.
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Unknow communication module 2  '{0}'", sCommsModule2));
                    break;
            }

            // Module 3 uses the same code table but targets socketB2, so the two sockets are
            // filled independently of each other.
            String sCommsModule3 = iniConfig.GetValue("Pcd", "CommsModule3");            
            switch (sCommsModule3)
            {
                case "4":
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd2.commsmodule.pcd2f522");
                    break;
                case "5":
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd7.commsmodule.pcd7f750");
                    break;
                case "7":
                    objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketB2"), "pcd7.commsmodule.pcd7f650");
                    break;
                default:
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Unknow communication module 3  '{0}'", sCommsModule3));
                    break;
            }
            // Returns true on every path, so callers cannot detect an unknown module code from the
            // result.
            return true;
        }

        /// <summary>
        /// Set the xml communication module information from INI file. 
        /// Inputs : None
        /// </summary>
        public static Boolean SetCommsModule_PCD2M5xx0()
        {
            //PCD2M5xx0 combines the two pcd2m570 comms modules into one command module #7500 with slots comm2/3
            String sCommsModule3 = iniConfig.GetValue("Pcd", "CommsModule3");
            // Compares the INI string with the decimal text of DCC_Global.iPCDMODULE_PCD7F75X, so
            // only an exact textual match counts; a value with spaces or a leading zero would not
            // match.
            if (sCommsModule3 == DCC_Global.iPCDMODULE_PCD7F75X.ToString())
            {
                // A match places one module into socketC and returns at once, so the second check
                // never runs.
                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketC"), "pcd7.commsmodule.pcd7f7500");
                return true;
            }
            if (sCommsModule3 == DCC_Global.iPCDMODULE_PCD7F74.ToString())
            {
                // The second known code places a different module into the same socketC.
                objectManager.SetObjectInSlotNode(DevTool.GetSlotObject("onboardcomms", "socketC"), "pcd7.commsmodule.pcd7f7400");
                return true;
            }
            // No match, a missing key included, leaves socketC unchanged and still reports
            // success.
            return true;
        }
    

        /// <summary>
        /// Retreiev the Serial SBUS parameters from SBUSPGU
        /// </summary>
        public static SerialSBusParameters GetSerialSBUSParameters()
        {
            SerialSBusParameters sbus = new SerialSBusParameters();
            // Each flag is true only when the value is exactly "1"; "0", other text or a missing
            // key give false.
            sbus.bSerialUsed =  iniConfig.GetValue("SbusPgu", "SerialUsed") == "1";
            // Supplies the port number that SetSBUSPGUAndModem_PCD1M110 switches on to pick rs232
            // or rs485.
            sbus.iPort =        GetSBUSPGUPort();
            sbus.bPGUIsRS485 =  iniConfig.GetValue("SbusPgu", "PguIsRS485") == "1";
            // Timing values stay raw INI strings, possibly null; mode and baud rate are translated
            // later, in SetSerialTiming.
            sbus.timing.sBaudRate = iniConfig.GetValue("SbusPgu", "BaudRate");
            sbus.timing.sMode =     iniConfig.GetValue("SbusPgu", "Mode");
            sbus.timing.sTsDelay =  iniConfig.GetValue("SbusPgu", "TsDelay");
            sbus.timing.sTnDelay =  iniConfig.GetValue("SbusPgu", "TnDelay");
            sbus.timing.sTimeout =  iniConfig.GetValue("SbusPgu", "Timeout");
            return sbus;
        }



        /// <summary>
        /// Retreiev the Serial SBUS parameters from SBUSPGU
        /// </summary>
        /// <param name="bSerialUsed"></param>
        /// <param name="iPort"></param>
        /// <param name="bPGUIsRS485"></param>
        /// <param name="sBaudRate"></param>
        /// <param name="sMode"></param>
        /// <param name="sTsDelay"></param>
        /// <param name="sTnDelay"></param>
        /// <param name="sTimeout"></param>
        public static void GetSerialSBusParameters(out Boolean bSerialUsed, out int iPort, out Boolean bPGUIsRS485,
            out string sBaudRate, out string sMode, out string sTsDelay, out string sTnDelay, out string sTimeout)
        {
             // Same keys and same "1" test as GetSerialSBUSParameters, delivered through out
             // parameters instead of a structure; the two must be changed together when keys
             // change.
             bSerialUsed =  iniConfig.GetValue("SbusPgu", "SerialUsed") == "1";
             iPort =        GetSBUSPGUPort();
             bPGUIsRS485 =  iniConfig.GetValue("SbusPgu", "PguIsRS485") == "1";
             sBaudRate =    iniConfig.GetValue("SbusPgu", "BaudRate");
             sMode =        iniConfig.GetValue("SbusPgu", "Mode");
             sTsDelay =     iniConfig.GetValue("SbusPgu", "TsDelay");
             sTnDelay =     iniConfig.GetValue("SbusPgu", "TnDelay");
             sTimeout =     iniConfig.GetValue("SbusPgu", "Timeout");
        }

        /// <summary>
        /// Structure containing the modem parameters read from the 5HW file
        /// </summary>
        /// <returns></returns>
        public static ModemParameters GetModemParameters()
        {
            ModemParameters modem = new ModemParameters();
            // Use flag, name, init and reset come from the SbusPgu section, whereas the modem's
            // timing values below come from the separate SbusModem section.
            modem.bModemUsed = iniConfig.GetValue("SbusPgu", "ModemUsed") == "1";
            modem.sModemName = iniConfig.GetValue("SbusPgu", "ModemName");
            modem.sModemInit = iniConfig.GetValue("SbusPgu", "ModemInit");
            modem.sModemReset = iniConfig.GetValue("SbusPgu", "ModemReset");
            // Port number comes from GetModemPort rather than from a direct key read in this
            // method.
            modem.iModemPort = GetModemPort();
            // Timing strings are kept raw, ready to be passed to SetSerialTiming or
            // SetSerialTiming2.
            modem.timing.sBaudRate = iniConfig.GetValue("SbusModem", "BaudRate");
            modem.timing.sMode = iniConfig.GetValue("SbusModem", "Mode");   
            modem.timing.sTsDelay = iniConfig.GetValue("SbusModem", "TsDelay");
            modem.timing.sTnDelay = iniConfig.GetValue("SbusModem", "TnDelay");
            modem.timing.sTimeout = iniConfig.GetValue("SbusModem", "Timeout");
            return modem;
        }

        /// <summary>
        /// Modem parameters read from the 5HW file
        /// </summary>
        /// <param name="bModemUsed"></param>
        /// <param name="sModemName"></param>
        /// <param name="sModemInit"></param>
        /// <param name="sModemReset"></param>
        public static void GetModemParameters(out Boolean bModemUsed, out string sModemName, out string sModemInit, out string sModemReset, out int iModemPort,
            out string sBaudRate, out string sMode, out string sTsDelay, out string sTnDelay, out string sTimeout)
        {
            // Mirrors GetModemParameters field for field, including the split between the SbusPgu
            // and SbusModem sections.
            bModemUsed =    iniConfig.GetValue("SbusPgu", "ModemUsed") == "1";
            sModemName =    iniConfig.GetValue("SbusPgu", "ModemName");
            sModemInit =    iniConfig.GetValue("SbusPgu", "ModemInit");
            sModemReset =   iniConfig.GetValue("SbusPgu", "ModemReset");
            iModemPort =    GetModemPort();
            sBaudRate =     iniConfig.GetValue("SbusModem", "BaudRate");
            sMode =         iniConfig.GetValue("SbusModem", "Mode");
            sTsDelay =      iniConfig.GetValue("SbusModem", "TsDelay");
            sTnDelay =      iniConfig.GetValue("SbusModem", "TnDelay");
            sTimeout =      iniConfig.GetValue("SbusModem", "Timeout"); 
        }
        
        /// <summary>
        /// Set the xml modem information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        public static Boolean SetModem(String sSlotCat, String sSlot, ModemParameters modemParameters)
        {
            // Writes enabledmodem as "1" unconditionally; bModemUsed is not consulted, so the
            // caller decides whether to call this at all.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "enabledmodem", "1");
            // Name, init and reset strings are copied exactly as read, null included.
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "modemname", modemParameters.sModemName);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "modeminit", modemParameters.sModemInit);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "modemreset", modemParameters.sModemReset);
            // true only when all four modem properties were written.
            return bReturn;
        }

        /// <summary>
        /// Set the xml modem information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        public static Boolean SetModem(String sSlotCat, String sSlot, String sModemName, String sModemInit, String sModemReset)
        {
            // Overload taking the three strings directly; writes the same four properties in the
            // same order as the ModemParameters version.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "enabledmodem", "1");
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "modemname", sModemName);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "modeminit", sModemInit);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem", "modemreset", sModemReset);
            return bReturn;
        }


        /// <summary>
        /// Set the xml modem2 information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        public static Boolean SetModem2(String sSlotCat, String sSlot, ModemParameters modemParameters)
        {
            // Same four writes as SetModem, aimed at the "modem2" group with unchanged property
            // names.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "enabledmodem", "1");
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemname", modemParameters.sModemName);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modeminit", modemParameters.sModemInit);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemreset", modemParameters.sModemReset);
            return bReturn;
        }

        /// <summary>
        /// Set the xml modem2 information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        public static Boolean SetModem2(String sSlotCat, String sSlot, String sModemName, String sModemInit, String sModemReset)
        {
            // String overload of SetModem2, writing the same four "modem2" properties.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "enabledmodem", "1");
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemname", sModemName);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modeminit", sModemInit);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemreset", sModemReset);
            return bReturn;
        }


        /// <summary>
        /// Sets the modem parameters into the second set of modem2 properties
        /// </summary>
        /// <param name="sSlotCat"></param>
        /// <param name="sSlot"></param>
        /// <param name="modemParameters"></param>
        /// <returns></returns>
        public static Boolean SetModem22(String sSlotCat, String sSlot, ModemParameters modemParameters)
        {
            // Also targets the "modem2" group, but the property names carry a "2" suffix, so this
            // fills a second set of fields next to those SetModem2 writes.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "enabledmodem2", "1");
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemname2", modemParameters.sModemName);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modeminit2", modemParameters.sModemInit);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemreset2", modemParameters.sModemReset);
            return bReturn;
        }

        /// <summary>
        /// Sets the modem parameters into the second set of modem2 properties
        /// </summary>
        /// <param name="sSlotCat"></param>
        /// <param name="sSlot"></param>
        /// <param name="sModemName"></param>
        /// <param name="sModemInit"></param>
        /// <param name="sModemReset"></param>
        /// <returns></returns>
        public static Boolean SetModem22(String sSlotCat, String sSlot, String sModemName, String sModemInit, String sModemReset)
        {
            // String overload of SetModem22 with the same suffixed property names.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "enabledmodem2", "1");
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemname2", sModemName);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modeminit2", sModemInit);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "modem2", "modemreset2", sModemReset);
            return bReturn;
        }
       
        /// <summary>
        /// Set the xml S-Bus timing information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        public static Boolean SetSerialTiming(String sSlotCat, String sSlot, SBusTiming sbusTiming)
        {
            // Mode and baud rate pass through GetMode and GetBaudRateFromCode before writing,
            // while timeout and the two delays are written as the raw INI strings.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "mode", GetMode(sbusTiming.sMode));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "baudrateserialsbus", GetBaudRateFromCode(sbusTiming.sBaudRate));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "timeoutserialsbus", sbusTiming.sTimeout);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "tsdelay", sbusTiming.sTsDelay);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "tndelay", sbusTiming.sTnDelay);
            // true only when all five timing writes succeeded.
            return bReturn;
        }

        /// <summary>
        /// Set the xml S-Bus timing information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        public static Boolean SetSerialTiming(String sSlotCat, String sSlot, String sMode, String sBaudRate, String sTimeout, String sTsDelay, String sTnDelay)
        {
            // Same five writes and conversions as the SBusTiming overload, for callers holding the
            // values as separate strings.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "mode", GetMode(sMode));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "baudrateserialsbus", GetBaudRateFromCode(sBaudRate));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "timeoutserialsbus", sTimeout);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "tsdelay", sTsDelay);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus", "tndelay", sTnDelay);
            return bReturn;
        }
        /// <summary>
        /// Set the xml S-Bus timing information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        private static Boolean SetSerialTiming2(String sSlotCat, String sSlot, SBusTiming sbusTiming)
        {
            // Writes into the "timingserialsbus2" group with "2"-suffixed property names, applying
            // the same mode and baud rate conversions as SetSerialTiming.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "mode2", GetMode(sbusTiming.sMode));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "baudrateserialsbus2", GetBaudRateFromCode(sbusTiming.sBaudRate));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "timeoutserialsbus2", sbusTiming.sTimeout);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "tsdelay2", sbusTiming.sTsDelay);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "tndelay2", sbusTiming.sTnDelay);
            return bReturn;
        }
        /// <summary>
        /// Set the xml S-Bus timing information from INI file. 
        /// Inputs : Slot category, slot
        /// </summary>
        private static Boolean SetSerialTiming2(String sSlotCat, String sSlot, String sMode, String sBaudRate, String sTimeout, String sTsDelay, String sTnDelay)
        {
            // String overload of SetSerialTiming2 with the same group, names and conversions.
            Boolean bReturn = DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "mode2", GetMode(sMode));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "baudrateserialsbus2", GetBaudRateFromCode(sBaudRate));
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "timeoutserialsbus2", sTimeout);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "tsdelay2", sTsDelay);
            bReturn &= DevTool.SetStringProperty(sSlotCat, sSlot, "timingserialsbus2", "tndelay2", sTnDelay);
            return bReturn;
        }


        /// <summary>
        /// The SBUS communication parameters are stored in two different private sections (modem, serial sbus) of the hw file and in the xml file.
        /// The PCD1.M110 has a RS232 and RS485 port.
        /// If the port number is 0, the RS232 port is enabled for serial S-Bus and its timing is set.
        /// If the port number is 1, the RS485 port is enabled for serial S-Bus and its timing is set.
        /// Inputs : None
        /// </summary>
        public static Boolean SetSBUSPGUAndModem_PCD1M110()
        {
            // Reads all serial S-Bus values at once; only bSerialUsed, iPort and timing are used
            // below.
            IniToXmlTools.SerialSBusParameters sbus = GetSerialSBUSParameters();
            // When serial S-Bus is off, nothing is written and success is reported, whatever the
            // port value.
            if (!sbus.bSerialUsed)
            {
                return true;
            }

            Boolean bReturn;
            switch (sbus.iPort)
            {
                case 0: //RS232 port
                    // Port 0 enables serial S-Bus on the onboard rs232 slot, then writes its
                    // timing into that same slot.
                    bReturn = DevTool.SetStringProperty("onboardcomms", "rs232", "serialsbus", "enabledserialsbus", "1");
                    bReturn &= SetSerialTiming("onboardcomms", "rs232", sbus.timing);
                    break;
                case 1:
                    // Port 1 does the same for the onboard rs485 slot.
                    bReturn = DevTool.SetStringProperty("onboardcomms", "rs485", "serialsbus", "enabledserialsbus", "1");
                    bReturn &= SetSerialTiming("onboardcomms", "rs485", sbus.timing);
                    break;
                default:
                    // Any other port number is traced and makes the method return false without
                    // writing anything.
                    System.Diagnostics.Trace.WriteLineIf(DCC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Invalid S-Bus port number '{0}'", sbus.iPort.ToString()));
                    bReturn = false;
                    break;
            }
            // Example: SerialUsed "1" and port 1 enable S-Bus on rs485 and return true if all six
            // writes succeed.
            return bReturn;       
        }
    }
    #endregion
}
