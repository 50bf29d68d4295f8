namespace ElveRo.PG5.SourceCodeCreater
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Diagnostics;
	using System.Collections.Generic;
	using System.Globalization;
    using System.Net;

    using ElveRo.PG5.DBBuilder;
    using ElveRo.PG5.Messages;
    using ElveRo.PG5.XMLTools;
    using ElveRo.PG5.XmlTemplateManager;

	/// <summary>
	/// Base class for the generators of the CPU files and the IO handling DBx.
	/// </summary>
	public abstract class CpuFilesGenerator
	{
		public enum ControllerCategory
		{
			Classic,
			EthernetRIO,
			XX7,
			BuES,
			NotDefined
		}
		
		// Members
		protected StreamWriter		 		fileWriter;
		protected IOHandlingDBxBuilder		ioHandlingDBxBuilder;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CpuFilesGenerator()
		{
			ioHandlingDBxBuilder = new IOHandlingDBxBuilder();
		}

		/// <summary>
		/// Generates the files of the device.
		/// </summary>
		/// <param name="sXmlDataFilePath">The path to the produced XML file.</param>
		/// <param name="xDevice">The device.</param>
		public abstract void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager);

		/// <summary>
		/// Creates the output of the device builder.
		/// </summary>
		public abstract string CreateOutput(DBConfVersion configuratorVersion, List<DBSourceBuilder> slotsDescriptionsList, List<DBSourceBuilder> onboardConfigurationsList, List<DBSourceBuilder> slotsConfigurationsList, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList, XmlElement xDevice, ref DBSourceBuilder dbBuilder);

		/// <summary>
		/// Create the header of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
		protected void CreateHeader(DBSourceBuilder dbBuilder)
		{
			dbBuilder.AddComment("DBx Header");
			dbBuilder.AddWord(22, "Struct size");
			dbBuilder.AddWord(0, "Struct type");
			dbBuilder.AddString("PIO.CONFIGURATION");
			dbBuilder.AddComment("End of DBx Header");
			dbBuilder.AddComment(string.Empty);
		}

		/// <summary>
		/// Create the configurator version of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
		/// <param name="configuratorVersion">The configurator version.</param>
		protected void CreateConfiguratorVersion(DBSourceBuilder dbBuilder, DBConfVersion configuratorVersion)
		{
			dbBuilder.AddComment("Configurator version");
			dbBuilder.AddWord(12, "Struct size");
			dbBuilder.AddWord(1, "Struct type");
			dbBuilder.AddWord(configuratorVersion.DBXStructureVersion, "DBX structure version 0");
			dbBuilder.AddWord(configuratorVersion.CfgUtilityVersion, "Cfg utility version");
			dbBuilder.AddWord(0, "Reserved");
			dbBuilder.AddWord(0, "Reserved");
			dbBuilder.AddComment("End of Configurator version");
			dbBuilder.AddComment(string.Empty);
		}

		/// <summary>
		/// Create the onboard IO configuration of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
        /// <param name="onboardIOConfigurationsList">The onboard IO configuration list.</param>
        protected void CreateIOOnboardConfiguration(DBSourceBuilder dbBuilder, List<DBSourceBuilder> onboardIOConfigurationsList)
		{
            if (onboardIOConfigurationsList == null || onboardIOConfigurationsList.Count == 0)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no onboard IO configuration.");
                return;
            }

            ushort usStructSize = 0;
            foreach (DBSourceBuilder onboardIOConfigurationBuilder in onboardIOConfigurationsList)
            {
                usStructSize = (ushort)(usStructSize + onboardIOConfigurationBuilder.Size);
            }
            usStructSize = (ushort)(usStructSize + 4);


			dbBuilder.AddComment("Onboard IO configuration");
			dbBuilder.AddWord(usStructSize, "Struct size");
			dbBuilder.AddWord(3, "Struct type");
            foreach (DBSourceBuilder onboardIOConfigurationBuilder in onboardIOConfigurationsList)
            {
                dbBuilder.AddRange(onboardIOConfigurationBuilder);
            }
			dbBuilder.AddComment("End of Onboard IO configuration");
			dbBuilder.AddComment(string.Empty);
		}

		/// <summary>
		/// Create the IO slot configuration of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
        /// <param name="slotsConfigurationsList">The slot IO configuration list.</param>
        protected void CreateIOSlotConfiguration(DBSourceBuilder dbBuilder, List<DBSourceBuilder> slotsConfigurationsList)
		{
            if (slotsConfigurationsList == null || slotsConfigurationsList.Count == 0)
            {
                Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no IO slot configuration.");
                return;
            }

            ushort usStructSize = 0;
            foreach (DBSourceBuilder slotConfigurationBuilder in slotsConfigurationsList)
            {
                usStructSize = (ushort)(usStructSize + slotConfigurationBuilder.Size);
            }
            usStructSize = (ushort)(usStructSize + 4);

            dbBuilder.AddComment("IO slot configuration");
			dbBuilder.AddWord(usStructSize, "Struct size");
			dbBuilder.AddWord(2, "Struct type");
            foreach (DBSourceBuilder slotConfigurationBuilder in slotsConfigurationsList)
            {
                dbBuilder.AddRange(slotConfigurationBuilder);
            }
			dbBuilder.AddComment("End of IO slot configuration");
			dbBuilder.AddComment(string.Empty);
		}

		/// <summary>
		/// Create the IO area definition header of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
		/// <param name="inputTransferDefinitionsList">The input transfer definition list.</param>
		/// <param name="outputTransferDefinitionsList">The output transfer definition list.</param>
		protected void CreateIOAreaDefinition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
		{
			ushort usFirstInputTransferOffset = (ushort)(dbBuilder.Size + 12);
			ushort usFirstOutputTransferOffset = (ushort)(usFirstInputTransferOffset + (inputTransferDefinitionsList.Count * 14));
			dbBuilder.AddComment("Input / Output Area Definition");
			dbBuilder.AddWord(12, "Struct size");
			dbBuilder.AddWord(8, "Struct type");
			dbBuilder.AddWord(usFirstInputTransferOffset, "In_Offset");
			dbBuilder.AddWord((ushort)inputTransferDefinitionsList.Count, "In_Number");
			dbBuilder.AddWord(usFirstOutputTransferOffset, "Out_Offset");
			dbBuilder.AddWord((ushort)outputTransferDefinitionsList.Count, "Out_Number");
			dbBuilder.AddComment("End of Input / Output Area Definition");
			dbBuilder.AddComment(string.Empty);
		}

		/// <summary>
		/// Create the IO transfer definition of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
		/// <param name="inputTransferDefinitionsList">The input transfer definition list.</param>
		/// <param name="outputTransferDefinitionsList">The output transfer definition list.</param>
        protected void CreateIOTransferDefinition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList)
		{
            foreach (DBSourceBuilder inputTransferDefinitionBuilder in inputTransferDefinitionsList)
            {
                dbBuilder.AddRange(inputTransferDefinitionBuilder);
            }
            foreach (DBSourceBuilder outputTransferDefinitionBuilder in outputTransferDefinitionsList)
            {
                dbBuilder.AddRange(outputTransferDefinitionBuilder);
            }
		}

		/// <summary>
		/// Create the configurator settings of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
		/// <param name="xDevice">The device.</param>
		protected void CreateConfiguratorSettings(DBSourceBuilder dbBuilder, XmlElement xDevice)
		{
			dbBuilder.AddComment("Configuration parameters (only used by the DeviceConfigurator)");
			dbBuilder.AddWord(8, "Struct size");
            dbBuilder.AddWord(11, "Struct type");

            // AutoPeripheralAddressDef (1 : auto, 0 : custom)
            string sPeripheralAddressDefinition = DevTool.GetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition");
			dbBuilder.AddByte((sPeripheralAddressDefinition == "auto") ? (byte)1 : (byte)0, "AutoPeripheralAddressDef");
			dbBuilder.AddByte(0, "Reserve");
			dbBuilder.AddWord(0, "Reserve");
			dbBuilder.AddComment("End of Configuration parameters");
			dbBuilder.AddComment(string.Empty);
		}

		/// <summary>
		/// Create the slot description of the device builder.
		/// </summary>
		/// <param name="dbBuilder">The device builder.</param>
		/// <param name="slotsDescriptionsList">The slot description list.</param>
        protected void CreateIOSlotDescrition(DBSourceBuilder dbBuilder, List<DBSourceBuilder> slotsDescriptionsList)
		{
            foreach (DBSourceBuilder slotDescriptionBuilder in slotsDescriptionsList)
            {
                dbBuilder.AddRange(slotDescriptionBuilder);
            }
		}
		
		/// <summary>
		/// Writes the preambulation comments to the assembly file.
		/// </summary>
		protected void WriteStartingComments()
		{
			fileWriter.WriteLine("; Generated by the Device Configurator");
		}

		/// <summary>
		/// Write the IO handling DBx to the file.
		/// </summary>
		/// <param name="ioHandlingDBxBuilder">The IO handling DBx builder.</param>
		protected void WriteIOHandlingDBx(IOHandlingDBxBuilder ioHandlingDBxBuilder)
		{
			string sIOHandlingDBxbuilder = ioHandlingDBxBuilder.DBxString;
			if (string.IsNullOrEmpty(sIOHandlingDBxbuilder))
			{
				Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo, "Info : no IO handling DBx created.");
				return;
			}

			fileWriter.Write(sIOHandlingDBxbuilder);
		}
		
		/// <summary>
		/// Update the file. If different is replaced by the new file.
		/// </summary>
		/// <param name="sExistingFile">The path to the existing file in the project settings.</param>
		/// <param name="sNewFile">The path to the new file in the plugin settings.</param>
		protected void UpdateFile(string sExistingFile, string sNewFile)
		{
			if (!LanverexLib.FileCompare(sExistingFile, sNewFile))
			{
				try
				{
					File.Copy(sNewFile, sExistingFile, true);
				}
				catch (Exception ex)
				{
					Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : unable to copy the file '{0}' into '{1}' ('{2}').", sNewFile, sExistingFile, ex.Message));
					throw;
				}
			}
	
			// Delete the temp file
			try
			{
				File.Delete(sNewFile);
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : unable to delete the temp file '{0}' ('{1}').", sNewFile, ex.Message));
			}
		}

		/// <summary>
		/// Gets the CPU symbol name.
		/// </summary>
		/// <param name="sCPUName">The device name.</param>
		/// <returns>The CPU symbol name.</returns>
		protected string GetCPUSymbolName(string sCPUName)
		{
			char [] symbolCPUName = sCPUName.ToCharArray();

			const string sUnallowLetter =  " $%'-@~`´~!()^#&+,=[].";
			for (int unallowLetterIndex = 0; unallowLetterIndex < symbolCPUName.Length; unallowLetterIndex++)
			{
				if (sUnallowLetter.IndexOf(symbolCPUName[unallowLetterIndex]) >= 0)
				{
					symbolCPUName[unallowLetterIndex] = '_';
				}
			}

			symbolCPUName[0] = Char.ToUpper(symbolCPUName[0]);

			return new string(symbolCPUName);
		}

        /// <summary>
        /// Converts an IP address into an hexadecimal integer value.
        /// </summary>
        /// <param name="ipaddress">The IP address.</param>
        /// <returns>The IP address value, hexadecimal format.</returns>
        protected string IPAddressToIntHex(IPAddress ipaddress)
        {
             byte[] adrBytes = ipaddress.GetAddressBytes();
             int adrValue = 0;
             for (int index = 0; index < adrBytes.Length; index++)
             {
                adrValue = (adrValue << 8) ^ adrBytes[index];
             }
             return string.Format(CultureInfo.InvariantCulture, "0{0:x}H", adrValue);
        }

		/// <summary>
		/// Write the PCD types to file.
		/// </summary>
        /// <param name="objectManager">The lanverex object manager.</param>
		/// <param name="fileWriter">The file stream writer.</param>
        protected void WritePCDTypes(LanverexObjectManager objectManager, StreamWriter fileWriter)
		{
			fileWriter.WriteLine("\r\n;PCD Types, values for S.CPU.PcdType");
            string sLabel;
            string sComment;
            int iPCDTypeCount = objectManager.controllerTypeList.GetPCDTypeCount();
            for (int pcdTypesNumber = 1; pcdTypesNumber < iPCDTypeCount ; pcdTypesNumber++)
            {
                if (objectManager.controllerTypeList.GetPCDTypeConstantAndCommentFromNumber(pcdTypesNumber, out sLabel, out sComment) && !string.IsNullOrEmpty(sLabel))
                {
                    fileWriter.Write(string.Format(CultureInfo.InvariantCulture, "__" + sLabel + "__ EQU {0}", pcdTypesNumber.ToString()));
                    if (!string.IsNullOrEmpty(sComment))
                        fileWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "\t\t;{0}", sComment));
                    else
                        fileWriter.WriteLine();
                }
            }
		}

		/// <summary>
		/// Gets the controller category.
		/// </summary>
		/// <param name="xDevice">The device.</param>
		/// <returns>The controller category.</returns>
		public static ControllerCategory GetControllerCategory(XmlElement xDevice)
		{
			if (xDevice == null)
			{
				Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, "Error : Xml device element is null.");
				return ControllerCategory.NotDefined;
			}

			// Set the xml device element as a root of the device builder
			DevTool.xDeviceRoot = xDevice;

			// Determine if it's a classic PLC or an XX7
			string sDeviceCategory = DevTool.GetDeviceCategory();
			switch (sDeviceCategory)
			{
				case "controller":
					return ControllerCategory.Classic;
				case "controllerethernetrio":
					return ControllerCategory.EthernetRIO;
				case "controllerxx7":
					return ControllerCategory.XX7;
				case "controllerbues":
					return ControllerCategory.BuES;
			}

			Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError, string.Format("Error : Controller category not supported : '{0}'.", sDeviceCategory));
			return ControllerCategory.NotDefined;
		}
	}
}
