/*
 * Produces PG5 source text for an Ethernet remote I/O device from the device's XML element.
 * GenerateFiles first has ioHandlingDBxBuilder compute the I/O handling data. It then fills two
 * DBSourceBuilder instances, one with a fixed code block and one with the RIO configuration block.
 * Header comments, the configuration, the I/O handling data and the code are written, in that
 * order, to a temporary file, and UpdateFile is then given both paths. CreateOutput separately
 * assembles a configuration block from prepared slot and transfer lists, and the Get helpers read
 * device properties through DevTool after pointing its xDeviceRoot at the device.
 */
using System.Xml;
using ElveRo.PG5.DBBuilder;
using System.Collections.Generic;
using System.IO;
using ElveRo.PG5.XmlTemplateManager;
using System.Diagnostics;
using System;
using System.Net;
using ElveRo.PG5.XMLTools;
using System.Text;

namespace ElveRo.PG5.SourceCodeCreater 
{
    /// <summary>
    /// Overrides the CpuFilesGenerator entry points with Ethernet RIO layouts and keeps all its
    /// block builders private.
    /// </summary>
    public class EthernetRIOCpuFilesGenerator : CpuFilesGenerator
    {
        #region  " Methods "

        /// <summary>
        /// Constructor
        /// </summary>
        public EthernetRIOCpuFilesGenerator()
        {

        }

        /// <summary>
        /// Generates the files required for the Ethernet base version of device... 
        /// </summary>
        /// <param name="sXmlDataFilePath"></param>
        /// <param name="xDevice"></param>
        public override void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
        {
            // Both output paths sit in the XML file's directory, and their names are the XML file
            // name with two leading underscores and its extension replaced. Output is written to
            // the ".srcri$" name first, and UpdateFile receives both names afterwards.
            FileInfo fi = new FileInfo(sXmlDataFilePath);
            string sFileName = fi.Name;
            string sPath = fi.DirectoryName;
            string sPathName = sPath + "\\" + LanverexLib.ChangeFileExtension("__" + sFileName, ".srcrio");
            string sTmpPathName = sPath + "\\" + LanverexLib.ChangeFileExtension("__" + sFileName, ".srcri$");

            
            // Must run before BuildRIOConfigurationData, which reads ioHandlingDBxBuilder.DBxSize
            // into the configuration header. The boolean this call returns is not checked here, so
            // generation goes on even if it reports failure.
            ioHandlingDBxBuilder.GeneratesData(xDevice, objectManager, this);

            // The code builder is filled before the header builder because
            // BuildRIOConfigurationData takes it as an argument. Its three blocks add up to the
            // fixed 36 recorded there.
            DBSourceBuilder dbxCodeBuilder = new DBSourceBuilder();
            BuildProgramHeader(dbxCodeBuilder);
            BuildProgramVersion(dbxCodeBuilder);
            BuildProgramCode(dbxCodeBuilder);

            DBSourceBuilder dbxHeaderBuilder = new DBSourceBuilder();
            BuildRIOConfigurationHeader(dbxHeaderBuilder);
            BuildRIOConfigurationVersion(dbxHeaderBuilder);
            BuildRIOConfigurationData(xDevice, string.Empty, dbxHeaderBuilder, dbxCodeBuilder);
  
            // The writer is stored in the shared fileWriter field, which the Write helpers use, so
            // it must be assigned before they are called. Encoding.Default is the platform's
            // default text encoding.
            fileWriter = new StreamWriter(sTmpPathName, false, Encoding.Default);
            WriteStartingComments();
            WriteRIOConfiguration(dbxHeaderBuilder);
            WriteIOHandlingDBx(ioHandlingDBxBuilder);
            WriteCode(dbxCodeBuilder);
            fileWriter.Close();

            // UpdateFile is called only after the writer is closed, so the temporary file is
            // complete when it is handed over.
            UpdateFile(sPathName, sTmpPathName);
        }

        /// <summary>
        /// Builds a fresh builder, hands it back through the ref parameter and returns its text, so
        /// the caller gets both the builder and its text. The sections are appended in a fixed
        /// order, and CreateIOAreaDefinition depends on that order because it computes offsets from
        /// the builder's current size.
        /// </summary>
        public override string CreateOutput
        (
            DBConfVersion configuratorVersion,
            List<DBSourceBuilder> slotsDescriptionsList,
            List<DBSourceBuilder> onboardConfigurationsList,
            List<DBSourceBuilder> slotsConfigurationsList,
            List<DBSourceBuilder> inputTransferDefinitionsList,
            List<DBSourceBuilder> outputTransferDefinitionsList,
            XmlElement xDevice,
            ref DBSourceBuilder dbBuilder
        )
        {
            dbBuilder = new DBSourceBuilder();
            CreateHeader(dbBuilder);
            CreateConfiguratorVersion(dbBuilder);
            CreateIOSlotConfiguration(dbBuilder, slotsConfigurationsList);
            CreateIOAreaDefinition(dbBuilder, inputTransferDefinitionsList, outputTransferDefinitionsList);
            CreateIOTransferDefinition(dbBuilder, inputTransferDefinitionsList, outputTransferDefinitionsList);
            CreateConfiguratorSettings(dbBuilder, xDevice);
            CreateIOSlotDescrition(dbBuilder, slotsDescriptionsList);

            return dbBuilder.GetDb();
        }

        /// <summary>
        /// Runs the same I/O handling generation as GenerateFiles but returns the result in memory
        /// instead of writing a file. The out values are read from the builder even when the call
        /// returns false.
        /// </summary>
        public bool GeneratesConfigurationString(XmlElement xDevice, LanverexObjectManager objectManager, out string sDBx, out int iDBxSize)
        {
            bool bResult = ioHandlingDBxBuilder.GeneratesData(xDevice, objectManager, this);

            sDBx = ioHandlingDBxBuilder.DBxString;
            iDBxSize = ioHandlingDBxBuilder.DBxSize;

            return bResult;
        }

        /// <summary>
        /// Creates the header for the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void CreateHeader(DBSourceBuilder stringBuilder)
        {
            // The declared struct size of 22 is a fixed value and is not computed from the string
            // written below.
            stringBuilder.AddComment("DBx Header");
            stringBuilder.AddWord(22, "Struct size");
            stringBuilder.AddWord(0, "Struct type");
            stringBuilder.AddString("PIO.CONFIGURATION");

            stringBuilder.AddComment("End of DBx Header");
            stringBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Creates the configurator version for the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void CreateConfiguratorVersion(DBSourceBuilder stringBuilder)
        {
            stringBuilder.AddComment("Configurator version");
            // The declared size of 12 matches the six words written, at two bytes per word.
            stringBuilder.AddWord(12, "Struct size");
            stringBuilder.AddWord(1, "Struct type");
            stringBuilder.AddWord(0  , "DBX structure version 0");
            stringBuilder.AddWord(0  , "Cfg utility version 0");
            stringBuilder.AddWord(0, "Reserved");
            stringBuilder.AddWord(0, "Reserved");

            stringBuilder.AddComment("End of Configurator version");
            stringBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Creates the onboard and slot configurations for the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void CreateIOSlotConfiguration(DBSourceBuilder stringBuilder, List<DBSourceBuilder> slotsConfigurationsList)
        {
            // The total is the sum of every slot configuration's Size, plus 4 for this struct's
            // own size and type words. For example, slots of 10 and 14 give 10 + 14 + 4 = 28. The
            // sum is held in a ushort, so totals over 65535 wrap around.
            ushort DBxSize = 0;
            foreach (DBSourceBuilder slotConfigStringBuilder in slotsConfigurationsList)
            {
                DBxSize += (ushort)slotConfigStringBuilder.Size ;
            }

            DBxSize = (ushort)(DBxSize + 4);

            stringBuilder.AddComment("IO slot configuration");
            stringBuilder.AddWord(DBxSize, "Struct size");
            stringBuilder.AddWord(2, "Struct type");

            foreach (DBSourceBuilder slotConfigurationBuilder in slotsConfigurationsList)
            {
                stringBuilder.AddRange(slotConfigurationBuilder);
            }

            stringBuilder.AddComment("End of IO slot configuration");
            stringBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Creates the IO area defintion for the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void CreateIOAreaDefinition(DBSourceBuilder stringBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
        {
            // Offsets are measured from the builder's current size plus the 12 bytes of this area
            // definition, so they point to the first transfer definition, which
            // CreateIOTransferDefinition appends right after. For example, with Size 62, In_Offset
            // is 74, and with three inputs at the assumed 14 bytes each, Out_Offset is 74 + 42 =
            // 116.
            ushort inputTransferOffset = (ushort)(stringBuilder.Size + 12);

            ushort outputTransferOffset = (ushort)(inputTransferOffset + (inputTransferDefinitionsList.Count * 14));

            stringBuilder.AddComment("Input / Output Area Definition");
            stringBuilder.AddWord(12, "Struct size");
            stringBuilder.AddWord(8, "Struct type");
            stringBuilder.AddWord(inputTransferOffset, "In_Offset");
            stringBuilder.AddWord((ushort)inputTransferDefinitionsList.Count, "In_Number");
            stringBuilder.AddWord(outputTransferOffset, "Out_Offset");
            stringBuilder.AddWord((ushort)outputTransferDefinitionsList.Count, "Out_Number");

            stringBuilder.AddComment("End of Input / Output Area Definition");
            stringBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Creates the IO transfer defintion for the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void CreateIOTransferDefinition(DBSourceBuilder stringBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
        {
            // Inputs must be appended before outputs and in list order, because the offsets
            // written by CreateIOAreaDefinition assume that sequence.
            foreach (DBSourceBuilder transferDefinition in inputTransferDefinitionsList)
            {
                stringBuilder.AddRange(transferDefinition);
            }

            foreach (DBSourceBuilder transferDefinition in outputTransferDefinitionsList)
            {
                stringBuilder.AddRange(transferDefinition);
            }
        }

        /// <summary>
        /// Creates the configuration parameters for the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="xDevice"></param>
        private void CreateConfiguratorSettings(DBSourceBuilder stringBuilder, XmlElement xDevice)
        {
            stringBuilder.AddComment("Configuration parameters (only used by the DeviceConfigurator)");
            // The size of 8 covers two words, two bytes and a trailing word.
            stringBuilder.AddWord(8, "Struct size");
            stringBuilder.AddWord(11, "Struct type");

            // is the address assignment is configured to automatic or manual
            byte AutoPeripheralAddressDef;
            // This lookup does not set DevTool.xDeviceRoot itself, so it reads from whatever root
            // was set last. The comparison is case-sensitive, so only the exact text "auto" yields
            // 1, and any other value or null yields 0.
            string strAutoAssign = DevTool.GetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition");
            AutoPeripheralAddressDef = (byte)((strAutoAssign == "auto") ? 1 : 0);
            stringBuilder.AddByte(AutoPeripheralAddressDef, "AutoPeripheralAddressDef");
            stringBuilder.AddByte(0, "Reserve");
            stringBuilder.AddWord(0, "Reserve");

            stringBuilder.AddComment("End of Configuration parameters");
            stringBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Creates the IO slot descriptions that are contained in the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void CreateIOSlotDescrition(DBSourceBuilder stringBuilder, List<DBSourceBuilder> slotsDescriptionsList)
        {
            foreach (DBSourceBuilder descriptionStringBuilder in slotsDescriptionsList)
            {
                stringBuilder.AddRange(descriptionStringBuilder);
            }
        }

        private void BuildRIOConfigurationHeader(DBSourceBuilder dbxHeaderBuilder)
        {
            // Code.DBX Header
            dbxHeaderBuilder.AddComment("RIO Header");
            // The RIO header uses the same size and type values as the PIO header, with a
            // different identifying string.
            dbxHeaderBuilder.AddWord(22, "Struct size");
            dbxHeaderBuilder.AddWord(0, "Struct type");
            dbxHeaderBuilder.AddString("RIO.SLAVE.CONFIG ");

            dbxHeaderBuilder.AddComment("End of RIO Header");
            dbxHeaderBuilder.AddComment(string.Empty);
        }
        private void BuildRIOConfigurationVersion(DBSourceBuilder dbxHeaderBuilder)
        {
            //DBX version
            dbxHeaderBuilder.AddComment("RIO Version");
            // The six words give the declared 12 bytes.
            dbxHeaderBuilder.AddWord(12, "Struct size");
            dbxHeaderBuilder.AddWord(1, "Struct type");
            dbxHeaderBuilder.AddWord(0, "RIO Config DBX Version");
            dbxHeaderBuilder.AddWord(0, "Configuration utility version");
            dbxHeaderBuilder.AddWord(0, "Reserved");
            dbxHeaderBuilder.AddWord(0, "Reserved");

            dbxHeaderBuilder.AddComment("End of RIO Version");
            dbxHeaderBuilder.AddComment(string.Empty);
        }
        /// <summary>
        /// The declared size of 22 matches the layout that follows, assuming words are 2 bytes and
        /// dwords and LInts are 4: 2 + 2 + 4 address bytes + 4 timeout + 1 + 1 + 4 + 4. The
        /// sRIODeviceName argument is not read in the body.
        /// </summary>
        private void BuildRIOConfigurationData(XmlElement xDevice, string sRIODeviceName, DBSourceBuilder dbxHeaderBuilder, DBSourceBuilder dbxCodeBuilder)
        {
            dbxHeaderBuilder.AddComment("RIO Configuration Data");
            dbxHeaderBuilder.AddWord(22, "Struct size");
            dbxHeaderBuilder.AddWord(4097, "Struct type");
            // Add the IP Address.  This is a array of 4 bytes.
            byte[] ipaddres = GetIPAddress(xDevice);
            // Exactly four bytes are emitted, which GetIPAddress guarantees by returning four zero
            // bytes for anything other than a valid IPv4 address.
            for (int i = 0; i < 4; i++)
            {
                dbxHeaderBuilder.AddByte(ipaddres[i], "RIO IP address");
            }
            
            // Time out.  
            uint timeout = GetTimeout(xDevice);
            dbxHeaderBuilder.AddDWord(timeout, "Timeout");
            // Reserved.
            dbxHeaderBuilder.AddByte(0, "Reserved");
            // Reset outputs enable.
            byte resetOutputEnable = GetResetOutputEnable(xDevice);
            dbxHeaderBuilder.AddByte(resetOutputEnable, "Reset outputs enable");
            //Configuration and program sizes.
            int configDbSize = ioHandlingDBxBuilder.DBxSize;
            dbxHeaderBuilder.AddLInt(configDbSize, "Configuration DBX Size");
            // 36 is the sum of the declared sizes of the three code blocks built before this call:
            // 12 for the header, 4 for the version and 20 for the five program dwords. Changing
            // BuildProgramCode or its header blocks means this value must change too.
            dbxHeaderBuilder.AddLInt(36, "Code DBX size");// Always a fixed size. 
            dbxHeaderBuilder.AddComment("End of RIO Configuration Data");
            dbxHeaderBuilder.AddComment(string.Empty);
        }

        private void WriteRIOConfiguration(DBSourceBuilder dbxHeaderBuilder)
        {
            // An empty result only produces a trace message, and nothing is written to the file
            // for this section. Otherwise a blank line separates it from the previous section.
            string strRIOConfiguration = dbxHeaderBuilder.GetDb() ;

            if (!string.IsNullOrEmpty(strRIOConfiguration ))
            {
                fileWriter.WriteLine();
                fileWriter.Write(strRIOConfiguration);
            }
            else
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no RIO header created.");
            }
        }

        /// <summary>
        /// Creates the DBx header for the program NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void BuildProgramHeader(DBSourceBuilder dbxCodeBuilder)
        {
            // Code.DBX Header
            dbxCodeBuilder.AddComment("Code.DBX Header");
            // The struct type is written as a single byte, unlike the word-sized type fields in
            // the configuration blocks.
            dbxCodeBuilder.AddWord(12, "Struct size");
            dbxCodeBuilder.AddByte(0, "Struct type");
            dbxCodeBuilder.AddString("Code.DBX");

            dbxCodeBuilder.AddComment("End of Code.DBX Header");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Creates the program version blocks for the NET file
        /// </summary>
        /// <param name="stringBuilder"></param>
        private void BuildProgramVersion(DBSourceBuilder dbxCodeBuilder)
        {
            //DBX version
            dbxCodeBuilder.AddComment("Code.DBX version");
            // The declared size of 4 matches one word and two bytes.
            dbxCodeBuilder.AddWord(4, "Struct size");
            dbxCodeBuilder.AddByte(1, "Struct type");
            dbxCodeBuilder.AddByte(0, "Code DBX Version");

            dbxCodeBuilder.AddComment("End of Code.DBX version");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        /// <summary>
        /// Creates the program code for the NET file
        /// </summary>
        /// <param name="dbxCodeBuilder"></param>
        private void BuildProgramCode(DBSourceBuilder dbxCodeBuilder)
        {
            //Program code
            dbxCodeBuilder.AddComment("Program code");
            // The five dwords are fixed values written verbatim and take 20 bytes, which is the
            // size that the code DBX total relies on.
            dbxCodeBuilder.AddDWord(0x0EC00000u);
            dbxCodeBuilder.AddDWord(0x1F400000u);
            dbxCodeBuilder.AddDWord(0x1F400000u);
            dbxCodeBuilder.AddDWord(0x01600000u);
            dbxCodeBuilder.AddDWord(0x0E000000u);
            dbxCodeBuilder.AddComment("End of program code");
            dbxCodeBuilder.AddComment(string.Empty);
        }

        private void WriteCode(DBSourceBuilder dbxCodeBuilder)
        {
            // The text is written after a blank line, or only traced when empty, following the
            // same pattern as WriteRIOConfiguration.
            string strCode = dbxCodeBuilder.GetDb();

            if (!string.IsNullOrEmpty (strCode))
            {
                fileWriter.WriteLine();
                fileWriter.Write(strCode );
            }
            else
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo , "Info : no RIO code created.");
            }
        }

        private void BuildRIOProgramHeader(DBSourceBuilder dbxCodeBuilder)
        {
            // Code.DBX Header
            dbxCodeBuilder.AddComment("RIO.PROGRAM Header");
            // This header's type is a byte, and a reserved byte follows the "RIO.PROGRAM" string.
            dbxCodeBuilder.AddWord(14, "Struct size");
            dbxCodeBuilder.AddByte(0, "Struct type");
            dbxCodeBuilder.AddString("RIO.PROGRAM");
            dbxCodeBuilder.AddByte(0, "Reserved");
            dbxCodeBuilder.AddComment("End of RIO.PROGRAM Header");
            dbxCodeBuilder.AddComment(string.Empty);
        }
        private void BuildRIOProgramVersion(DBSourceBuilder dbxCodeBuilder)
        {
            //DBX version
            dbxCodeBuilder.AddComment("RIO.PROGRAM version");
            // The declared 12 bytes are four words plus one dword.
            dbxCodeBuilder.AddWord(12, "Struct size");
            dbxCodeBuilder.AddWord(1, "Struct type");
            dbxCodeBuilder.AddWord(0, "RIO Program DBX Version");
            dbxCodeBuilder.AddWord(0, "Configuration utility version");
            dbxCodeBuilder.AddDWord(0, "Reserved");

            dbxCodeBuilder.AddComment("End of RIO.POGRAM version");
            dbxCodeBuilder.AddComment(string.Empty);
        }
        void BuildRIOProgramCode(DBSourceBuilder dbxCodeBuilder)
        {
            //Program code
            dbxCodeBuilder.AddComment("RIO.PROGRAM code");
            // The declared size of 26 equals the 4-byte size dword, the 2-byte type word and the
            // five 4-byte code dwords. The dword values are the same as in BuildProgramCode.
            dbxCodeBuilder.AddDWord(26, "Struct size");  
            dbxCodeBuilder.AddWord(4098, "Struct type");   //struct type identifier for the p-code 
            dbxCodeBuilder.AddDWord(0x0EC00000u);
            dbxCodeBuilder.AddDWord(0x1F400000u);
            dbxCodeBuilder.AddDWord(0x1F400000u);
            dbxCodeBuilder.AddDWord(0x01600000u);
            dbxCodeBuilder.AddDWord(0x0E000000u);
            dbxCodeBuilder.AddComment("End of RIO.POGRAM code");
            dbxCodeBuilder.AddComment(string.Empty);
        }
        void BuildRIOText(DBSourceBuilder dbxCodeBuilder)
        {
            //Program code
            dbxCodeBuilder.AddComment("RIO.PROGRAM text");
            // The declared size of 6 equals the 4-byte size dword plus the 2-byte type word, so
            // the struct has no payload.
            dbxCodeBuilder.AddDWord(6, "Struct size");  
            dbxCodeBuilder.AddWord(4099, "Struct type");
            dbxCodeBuilder.AddComment("End of RIO.POGRAM code");
            dbxCodeBuilder.AddComment(string.Empty);
        }
        void BuildRIOExtendedMemory(DBSourceBuilder dbxCodeBuilder)
        {
            //Program code
            dbxCodeBuilder.AddComment("RIO.PROGRAM extended memory");
            // The layout matches BuildRIOText: a 6-byte struct with no payload and its own type
            // number.
            dbxCodeBuilder.AddDWord(6, "Struct size");  
            dbxCodeBuilder.AddWord(4100, "Struct type");
            dbxCodeBuilder.AddComment("RIO.PROGRAM extended memory");
            dbxCodeBuilder.AddComment(string.Empty);
        }
        byte[] GetIPAddress(XmlElement xDevice )
        {
            
            // This assignment must come before GetStringProperty, because the lookup is resolved
            // against xDeviceRoot.
            DevTool.xDeviceRoot = xDevice;   // This is needed in order to retrieved some properties. 
            // IP address
            string strIP = DevTool.GetStringProperty("onboardcomms", "ethernet", "tcpip", "ipaddress");
            IPAddress ipAddress ;
            byte[] retVal;
            if (!IPAddress.TryParse(strIP, out ipAddress))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : IP address of RIO is not valid.");
                retVal = new byte[4];
                return retVal ;
            }
            else
            {
                retVal = ipAddress.GetAddressBytes();
                if (retVal.Length != 4)
                {
                    Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : IP address of RIO is not valid.");
                    retVal = new byte[4];
                    return retVal;
                }
            }
            return retVal;
           
        }
        uint  GetTimeout (XmlElement xDevice )
        {
            DevTool.xDeviceRoot = xDevice;   // This is needed in order to retrieved some properties. 
            // Timeout
            string strTimeout = DevTool.GetStringProperty("this", "this", "options", "mastercommunicationtimeout");
            uint retVal ;
            // Empty, negative, fractional or out-of-range text fails uint.TryParse, and in that
            // case the timeout defaults to 1000 after an error trace.
            if (!uint.TryParse(strTimeout, out retVal))
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : Communication timeout with master is not valid.");
                retVal = 1000;
            }
            return retVal;
        }

        byte GetResetOutputEnable (XmlElement xDevice)
        {
            DevTool.xDeviceRoot = xDevice;   // This is needed in order to retrieved some properties. 
            // Reset Output Enable 
            string resetOutputEnable = DevTool.GetStringProperty("this", "this", "options", "resetoutputenable");
            // Only the exact string "1" enables the reset of outputs. Any other value, including
            // null or "true", gives 0.
            return (resetOutputEnable == "1") ? (byte)1 : (byte)0; 
        }
        #endregion

    }
}
