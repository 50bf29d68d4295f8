/*
 * Generates the controller source file for a device. GenerateFiles derives two paths next to the
 * device data file, lets the inherited ioHandlingDBxBuilder collect data from the device XML, then
 * writes the output to a temporary file and passes it to UpdateFile. CreateOutput and
 * CreateOutputCDB turn the onboard and slot configuration lists into data-block source text. Each
 * builds a declaration part and a BEGIN part of initial values side by side from the same entries.
 */
using System.IO;
using System.Text;
using System.Xml;
using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.DBBuilder;
using System.Collections.Generic;

namespace ElveRo.PG5.SourceCodeCreater
{
	public class XX7CpuFilesGenerator : CpuFilesGenerator
	{
		#region "Constructeur"

		public XX7CpuFilesGenerator()
		{
		}

		#endregion
	
		#region "CpuFilesGenerator overwrites"

		public override void GenerateFiles(string sXmlDataFilePath, XmlElement xDevice, LanverexObjectManager objectManager)
		{
			FileInfo fileInfo = new FileInfo(sXmlDataFilePath);
			string sDevice = fileInfo.Name;
			string sDirectory = fileInfo.DirectoryName;
			// For a data file "C:\proj\dev.xml", both names start from "__dev.xml", and
			// ChangeFileExtension yields the final .awl file and the .aw$ temporary file in the
			// same folder.
			string sSourceFilePath = sDirectory + "\\" + LanverexLib.ChangeFileExtension("__"+sDevice, ".awl");
			string sSourceFilePathTemp = sDirectory + "\\" + LanverexLib.ChangeFileExtension("__" + sDevice, ".aw$");
			// The builder must be filled before GenerateSourceFile writes its content.
			ioHandlingDBxBuilder.GeneratesData(xDevice, objectManager, this);
			GenerateSourceFile(xDevice, sSourceFilePath, sSourceFilePathTemp, ioHandlingDBxBuilder);
		}

        public override string CreateOutput(DBConfVersion configuratorVersion, List<DBSourceBuilder> slotsDescriptionsList, List<DBSourceBuilder> onboardConfigurationsList, List<DBSourceBuilder> slotsConfigurationsList, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList, XmlElement xDevice, ref DBSourceBuilder dbBuilder)
        {
            StringBuilder sbDBOutput = new StringBuilder();
            StringBuilder sbDBInitValues = new StringBuilder();
            // The block name comes from the device's "epd" string property, read through DevTool.
            sbDBOutput.Append("DATA_BLOCK " + DevTool.GetStringProperty("this", "this", "system", "epd") + "\r\n");
            sbDBOutput.Append("  STRUCT\r\n\r\n");
            sbDBOutput.Append("    Identificator : STRING  [8] := 'LANVEREX EPD';\r\n\r\n");
            sbDBInitValues.Append("    Identificator := 'LANVEREX EPD';\r\n");

            // One running index numbers the entries across both lists, with onboard configurations
            // first and slots after them.
            int iConfIndex = 0;
            foreach (DBSourceBuilder data in onboardConfigurationsList)
            {
                // GetDbXX7 advances the index passed by ref, so the declaration pass works on a
                // copy and only the initial-value pass moves iConfIndex. Both passes therefore
                // start each entry from the same number.
                int iOutputIndex = iConfIndex;
                // In the declaration, each entry is wrapped in a "Modul" struct built from the
                // header and footer strings, and the initial values address its members as
                // Modul{3}.{0}.
                sbDBOutput.AppendFormat(data.GetDbXX7("      {0} : {1} := {2};", ref iOutputIndex,
                    "    Modul{0} : STRUCT", "    END_STRUCT;\r\n"));
                sbDBInitValues.AppendFormat(data.GetDbXX7("    Modul{3}.{0} := {2};", ref iConfIndex, null, null));
                // After each entry, the index is advanced once more before the next entry.
                ++iConfIndex;
            }
            foreach (DBSourceBuilder data in slotsConfigurationsList)
            {
                int iOutputIndex = iConfIndex;
                sbDBOutput.AppendFormat(data.GetDbXX7("      {0} : {1} := {2};", ref iOutputIndex,
                    "    Modul{0} : STRUCT", "    END_STRUCT;\r\n"));
                sbDBInitValues.AppendFormat(data.GetDbXX7("    Modul{3}.{0} := {2};", ref iConfIndex, null, null));
                ++iConfIndex;
            }

            sbDBOutput.Append("  END_STRUCT;\r\n\r\n");
            sbDBOutput.Append("  BEGIN\r\n\r\n");
            sbDBOutput.Append(sbDBInitValues);
            sbDBOutput.Append("\r\nEND_DATA_BLOCK\r\n\r\n");

            return sbDBOutput.ToString();
        }

		public string CreateOutputCDB(List<DBSourceBuilder> slotsDescriptionsList, List<DBSourceBuilder> onboardConfigurationsList, List<DBSourceBuilder> slotsConfigurationsList, List<DBSourceBuilder> inputTransferDefinitionsList, List<DBSourceBuilder> outputTransferDefinitionsList, XmlElement xDevice, ref DBSourceBuilder dbBuilder)
		{
            StringBuilder sbDBOutput = new StringBuilder();
            StringBuilder sbDBInitValues = new StringBuilder();
            // The leading blank lines separate this block from any text before it, and the block
            // name comes from the device's "cdb" property.
            sbDBOutput.Append("\r\n\r\nDATA_BLOCK " + DevTool.GetStringProperty("this", "this", "system", "cdb") + "\r\n");
            sbDBOutput.Append("  STRUCT\r\n");
            sbDBOutput.Append("    Identificator : STRING  [12] := 'LANVEREX xx7 CDB';\r\n");
            sbDBInitValues.Append("    Identificator := 'LANVEREX xx7 CDB';\r\n");

            int iConfIndex = 0;
            foreach (DBSourceBuilder data in onboardConfigurationsList)
            {
                int iOutputIndex = iConfIndex;
                // No header or footer is passed, so entries become plain members of the top-level
                // struct, with unqualified names in the BEGIN part.
                sbDBOutput.AppendFormat(data.GetDbXX7("    {0} : {1} := {2};", ref iOutputIndex, null, null));
                sbDBInitValues.AppendFormat(data.GetDbXX7("    {0} := {2};", ref iConfIndex, null, null));
                ++iConfIndex;
            }
            foreach (DBSourceBuilder data in slotsConfigurationsList)
            {
                int iOutputIndex = iConfIndex;
                sbDBOutput.AppendFormat(data.GetDbXX7("    {0} : {1} := {2};", ref iOutputIndex, null, null));
                sbDBInitValues.AppendFormat(data.GetDbXX7("    {0} := {2};", ref iConfIndex, null, null));
                ++iConfIndex;
            }

            sbDBOutput.Append("\r\n  END_STRUCT;\r\n\r\n");
            sbDBOutput.Append("  BEGIN\r\n");
            sbDBOutput.Append(sbDBInitValues);
            sbDBOutput.Append("\r\nEND_DATA_BLOCK\r\n\r\n");

            return sbDBOutput.ToString();
		}
        #endregion

		#region "Internal functions"

		private void GenerateSourceFile(XmlElement xDevice, string sSourceFilePath, string sSourceFilePathTemp, IOHandlingDBxBuilder ioHandlingDBxBuilder)
		{
			// File with temporary extention
			fileWriter = new StreamWriter(sSourceFilePathTemp, false, Encoding.Default);
			WriteIOHandlingDBx(ioHandlingDBxBuilder);
			// The writer is closed before UpdateFile so that the temporary file is complete when
			// it is compared with the existing one.
			fileWriter.Close();
			// If old file with same name exist, delete it if file have changed
			UpdateFile(sSourceFilePath, sSourceFilePathTemp);
		}
		#endregion
	}
}
