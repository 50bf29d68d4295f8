/*
 * Produces the IO handling DBx source text for one device, along with the symbols declared with
 * it. GeneratesData first checks the device's iohandlingsupported and iohandlingenabled
 * properties, then makes two passes. The onboardio and onboardslots slots, limited to objects that
 * support IO handling, feed cpuFlsGen.CreateOutput. The onboardcomms and this slots, taking
 * objects regardless of that support, feed CreateOutputCDB, whose text is appended.
 * GetIOHandlingDataFromSlotList walks slots recursively, runs each object's script through a
 * per-pass IOHandlingDBxScriptManager and collects the segments into shared lists; DBxString,
 * DBxSize and SymbolList expose the results.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;

using ElveRo.PG5.IOHandlingDBxScript;
using ElveRo.PG5.SymbolDefinitionBuilder;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.DBBuilder;

namespace ElveRo.PG5.SourceCodeCreater
{
    public class IOHandlingDBxBuilder
    {
        /// <summary>
        /// Set by reference inside the output generators. DBxSize reads its Size, so it reflects
        /// whichever builder the last output call left there, and it is 0 until then.
        /// </summary>
        private DBSourceBuilder dbBuilder;
        private string sDBxString;
        /// <summary>
        /// Copied from the first pass's symbols; the second pass's symbols do not reach it.
        /// </summary>
        private List<SymbolDefinition> symbolDefinitionList;

        public IOHandlingDBxBuilder()
        {
            
        }

        /// <summary>
        /// Returns false with an empty DBxString when the device is null or IO handling is
        /// unsupported or disabled; otherwise it returns true, even when neither pass found data.
        /// </summary>
        public bool GeneratesData(XmlElement xDevice, LanverexObjectManager objectManager, CpuFilesGenerator cpuFlsGen)
        {
            if (xDevice == null)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : Device not found in XML data file.");
                sDBxString = string.Empty;
                return false;
            }
            // DevTool works on this static root, so it must be set before any DevTool call below.
            DevTool.xDeviceRoot = xDevice;
            if (DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingsupported") == false)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : IO handling not supported by this device type.");
                sDBxString = string.Empty;
                return false;
            }
            if (DevTool.GetBoolProperty("this", "this", "iohandling", "iohandlingenabled") == false)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : IO handling not enabled.");
                sDBxString = string.Empty;
                return false;
            }

            IOHandlingDBxScriptManager ioHandlingScriptManager = new IOHandlingDBxScriptManager();
            DBConfVersion configuratorVersion = new DBConfVersion();
            List<DBSourceBuilder> onboardConfigurationList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> slotsConfigurationsList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> inputTransferDefinitionsList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> outputTransferDefinitionsList = new List<DBSourceBuilder>();
            List<DBSourceBuilder> slotsDescriptionsList = new List<DBSourceBuilder>();
            List<SymbolDefinition> symbolList = new List<SymbolDefinition>();
            int iSlotNumber = -1;

            XmlNodeList xSlotList = DevTool.GetSlotList("onboardio");
            // iSlotNumber is reset to -1 before each slot list, so the first IO slot of every list
            // is numbered 0.
            iSlotNumber = -1;
            // The last argument, true, restricts both onboard lists to objects that support IO
            // handling.
            GetIOHandlingDataFromSlotList(xDevice, xSlotList, objectManager, ref iSlotNumber,  ioHandlingScriptManager, configuratorVersion, 
                onboardConfigurationList, slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, slotsDescriptionsList, 
                symbolList, true);
            xSlotList = DevTool.GetSlotList("onboardslots");
            iSlotNumber = -1;
            GetIOHandlingDataFromSlotList(xDevice, xSlotList, objectManager, ref iSlotNumber, ioHandlingScriptManager, configuratorVersion, 
                onboardConfigurationList, slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, slotsDescriptionsList, 
                symbolList, true);

            // No output is produced when neither configuration list got an entry; transfer
            // definitions and descriptions alone do not count.
            if (onboardConfigurationList.Count == 0 && slotsConfigurationsList.Count == 0)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no IO handling data found.");
            }
            else
            {
                // A CRLF ends the block so the second pass's output starts on its own line.
                sDBxString = cpuFlsGen.CreateOutput(configuratorVersion, slotsDescriptionsList, onboardConfigurationList, 
                    slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, xDevice, ref dbBuilder) + "\r\n";
            }

            // The list is copied because symbolList is cleared right after for the second pass.
            symbolDefinitionList = new List<SymbolDefinition>(symbolList);

            // CAN DataBus config //

            ioHandlingScriptManager = new IOHandlingDBxScriptManager();
            // A fresh manager, a fresh version and cleared lists keep the first pass's data out of
            // the CAN DataBus output.
            configuratorVersion = new DBConfVersion();
            slotsConfigurationsList.Clear();
            onboardConfigurationList.Clear();
            outputTransferDefinitionsList.Clear();
            inputTransferDefinitionsList.Clear();
            slotsDescriptionsList.Clear();
            symbolList.Clear();

            xSlotList = DevTool.GetSlotList("onboardcomms");
            iSlotNumber = -1;
            GetIOHandlingDataFromSlotList(xDevice, xSlotList, objectManager, ref iSlotNumber, ioHandlingScriptManager, configuratorVersion,
                onboardConfigurationList, slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, slotsDescriptionsList,
                symbolList, false);
            xSlotList = DevTool.GetSlotList("this");
            iSlotNumber = -1;
            // false lets every object without expansion slots run its script, whether or not it
            // declares IO handling support.
            GetIOHandlingDataFromSlotList(xDevice, xSlotList, objectManager, ref iSlotNumber, ioHandlingScriptManager, configuratorVersion, 
                onboardConfigurationList, slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, slotsDescriptionsList,
                symbolList, false);

            if (slotsConfigurationsList.Count > 0 || onboardConfigurationList.Count > 0)
            {
                // CreateOutputCDB is called through XX7CpuFilesGenerator, and its text is appended
                // after the first block.
                sDBxString += (cpuFlsGen as XX7CpuFilesGenerator).CreateOutputCDB(slotsDescriptionsList, onboardConfigurationList,
                    slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, xDevice, ref dbBuilder) + "\r\n";
            }

            return true;
        }
        /// <summary>
        /// Walks one slot list depth first and appends into the caller's lists; iSlotNumber is
        /// shared by reference, so slots inside expansion modules continue the same numbering.
        /// </summary>
        private void GetIOHandlingDataFromSlotList(XmlElement xDevice, XmlNodeList xSlotList, LanverexObjectManager objectManager, ref int iSlotNumber, IOHandlingDBxScriptManager ioHandlingScriptManager, 
            DBConfVersion configuratorVersion, List<DBSourceBuilder> onboardConfigurationList,  List<DBSourceBuilder> slotsConfigurationsList, 
            List<DBSourceBuilder> inputTransferDefinitionsList,  List<DBSourceBuilder> outputTransferDefinitionsList, 
            List<DBSourceBuilder> slotsDescriptionsList, List<SymbolDefinition> symbolDefinitionList, bool bSupportIOHandling)
        {
            DBSourceBuilder onboardConfiguration, slotConfiguration, slotDescription;
            List<DBSourceBuilder> inputTransferDefinitions, outputTransferDefinitions;
            List<SymbolDefinition> symbols;
            string sObjectName;
            int iNrOfInputTransferFunction;
            XmlNodeList xExpansionSlotList;
            DBConfVersion objectConfVersion;

            foreach(XmlNode xSlot in xSlotList)
            {
                if (DevTool.IsIOSlot(xSlot, out iNrOfInputTransferFunction) == true)
                {
                    // Only slots that DevTool.IsIOSlot accepts advance the counter. Other slots
                    // run with the current number, so a non-IO slot before any IO slot is passed
                    // -1, which the ushort cast turns into 65535.
                    iSlotNumber++;
                }
                sObjectName = DevTool.GetObjectNameFromSlot(xSlot);
                if (string.IsNullOrEmpty(sObjectName) == false)
                {
                    if (objectManager.HasSlots(sObjectName) == true)
                    {
                        // An object with its own slots gets an expansion description first, then
                        // its slots/Slot children are processed recursively with the same
                        // settings.
                        slotsDescriptionsList.Add(CreateIOExpansionSlotDescription(sObjectName));
                        xExpansionSlotList = xSlot.SelectNodes("Object/SlotList/Category[@name='slots']/Slot");
                        GetIOHandlingDataFromSlotList(xDevice, xExpansionSlotList, objectManager, ref iSlotNumber, ioHandlingScriptManager, configuratorVersion, 
                            onboardConfigurationList, slotsConfigurationsList, inputTransferDefinitionsList, outputTransferDefinitionsList, slotsDescriptionsList, 
                            symbolDefinitionList, bSupportIOHandling);
                    }
                    else if ((objectManager.SupportIOHandling(sObjectName) == true) || (bSupportIOHandling == false))
                    {
                        // ObjectName is set before the object's script source is loaded into the
                        // shared manager.
                        ioHandlingScriptManager.ObjectName = sObjectName;
                        ioHandlingScriptManager.SetIOHandlingToDBxScript(objectManager.GetIOHandlingToDBxScriptSource(sObjectName));

                        // Per-object builders and lists are created anew each time, so a failed or
                        // empty run leaves nothing in the shared lists.
                        onboardConfiguration = new DBSourceBuilder(0, false);
                        slotConfiguration = new DBSourceBuilder(0, false);
                        inputTransferDefinitions = new List<DBSourceBuilder>();
                        outputTransferDefinitions = new List<DBSourceBuilder>();
                        slotDescription = new DBSourceBuilder(0, false);
                        symbols = new List<SymbolDefinition>();
                        objectConfVersion = new DBConfVersion();

                        if (ioHandlingScriptManager.Run(xDevice, (XmlElement)xSlot, (ushort)iSlotNumber, objectConfVersion, onboardConfiguration, 
                            slotConfiguration, inputTransferDefinitions, outputTransferDefinitions, slotDescription, symbols) == true)
                        {
                            // Results are kept only when the script produced onboard or slot
                            // configuration elements. In that case each non-empty configuration,
                            // all transfer definitions, the description and the symbols are added.
                            if (onboardConfiguration.dbElementsList.Count > 0 || slotConfiguration.dbElementsList.Count > 0)
                            {
                                if (onboardConfiguration.dbElementsList.Count > 0)
                                {
                                    onboardConfigurationList.Add(onboardConfiguration);
                                }
                                if (slotConfiguration.dbElementsList.Count > 0)
                                {
                                    slotsConfigurationsList.Add(slotConfiguration);
                                }
                                inputTransferDefinitionsList.AddRange(inputTransferDefinitions);
                                outputTransferDefinitionsList.AddRange(outputTransferDefinitions);
                                slotsDescriptionsList.Add(slotDescription);
                                symbolDefinitionList.AddRange(symbols);
                                // Only a positive utility version is taken, and a later object
                                // overwrites an earlier one.
                                if (objectConfVersion.CfgUtilityVersion > 0) configuratorVersion.CfgUtilityVersion = objectConfVersion.CfgUtilityVersion;
                            }
                        }
                        else
                        {
                            Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning, string.Format("Warning : the IO handling script do not return the IO handling DBx segments for '{0}'.", sObjectName));
                        }
                    }
                }
            }
        }
        public string DBxString
        {
            get
            {
                return sDBxString;
            }
        }

        public int DBxSize
        {
            get
            {
                if (dbBuilder == null) return 0;
                return dbBuilder.Size;
            }
        }

        /// <summary>
        /// Null until GeneratesData gets past the IO handling checks.
        /// </summary>
        public List<SymbolDefinition> SymbolList
        {
            get
            {
                return symbolDefinitionList;
            }
        }

        /// <summary>
        /// Builds the fixed description record for an expansion module, with zero slot numbers and
        /// no transfer functions.
        /// </summary>
        private DBSourceBuilder CreateIOExpansionSlotDescription(string sExpansionModuleName)
        {
            DBSourceBuilder slotDescription = new DBSourceBuilder(0, false);

            slotDescription.AddComment("IO Slots Description (only used by the device configurator)");
            // Struct size counts the identifier field (length + 1) plus the ten bytes of word and
            // byte fields added here (2+2+1+1+1+1+1+1); for a 5-character name this gives 16.
            slotDescription.AddWord((ushort)(sExpansionModuleName.Length + 1 + 10), "Struct size");
            slotDescription.AddWord((ushort)12, "Struct type");
            slotDescription.AddByte((byte)1, "Is expansion");
            slotDescription.AddByte((byte)0, "Global Slot number");
            slotDescription.AddByte((byte)0, "Board Slot number");
            // The same length + 1 is stored as the identifier size, which is 6 for a 5-character
            // name.
            slotDescription.AddByte((byte)(sExpansionModuleName.Length + 1), "Size of IO module indentifier");
            slotDescription.AddString(sExpansionModuleName, "IO module indentifier");
            slotDescription.AddByte((byte)0, "Number of input transfer function");
            slotDescription.AddByte((byte)0, "Number of output transfer function");
            slotDescription.AddComment("End of IO Slots Description");
            slotDescription.AddComment(string.Empty);

            return slotDescription;
        }
    }
}
