namespace ElveRo.PG5.UpDownloadManagement
{
	using System;
	using System.IO;
	using System.Text;
	using System.Diagnostics;
	using System.Collections.Generic;

	/// <summary>
	/// Downloads and uploads the device settings, DBx and configuration files to and from the CPU.
	/// </summary>
	public static class UpDownloader
	{
		/// <summary>
		/// Possible values for the download options.
		/// </summary>
        [Flags]
		public enum DownloadOptions
		{
			None = 0,
			MemoryAllocation = 1,
			CommunicationSettings = 2,
			PasswordSettings = 4,
			All = MemoryAllocation | CommunicationSettings | PasswordSettings
		}

		/// <summary>
		/// Download the device project to the CPU.
		/// </summary>
		/// <param name="sDeviceFilePath">The path to the device config file.</param>
		/// <param name="downloadOptions">The download options.</param>
		/// <returns>The status code for the download process.</returns>
		public static int DownloadDeviceSettings(string sDeviceFilePath, DownloadOptions downloadOptions)
		{
			return DownloadDeviceSettings(sDeviceFilePath, downloadOptions, null, null);
		}

		/// <summary>
		/// Download the device project to the CPU.
		/// </summary>
		/// <param name="sDeviceFilePath">The path to the device config file.</param>
		/// <param name="downloadOptions">The download options.</param>
		/// <param name="dwldConfigFiles">A list of the CPU config files to download (null if servais configuration).</param>
		/// <param name="delConfigFiles">A list of the CPU config files to delete first (null if servais configuration).</param>
		/// <returns>The status code for the download process.</returns>
		public static int DownloadDeviceSettings(string sDeviceFilePath, DownloadOptions downloadOptions, List<string> dwldConfigFiles, List<string> delConfigFiles)
		{
			// Sload52 path determination
			string sDownload83Path;
			sDownload83Path = LanverexLib.GetLanverexPG5ApplicationDirectory() + "\\Sload52.exe";
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Sload5 path for download is '{0}'.", sDownload83Path));
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : the path of the device file to download is '{0}'", sDeviceFilePath));
			FileInfo dw5FileInfo = new FileInfo(sDownload83Path);
			if (!dw5FileInfo.Exists)
			{
				return UDL_Global.iSLOAD5_EXEFILENOTFOUND;
			}

			// Check that the device file exists
			FileInfo deviceFileInfo = new FileInfo(sDeviceFilePath);
			if (!deviceFileInfo.Exists)
			{
				return UDL_Global.iSLOAD5_DEVICEFILENOTFOUND;
			}

			// Create the download command process
			Process downloadProcess = new Process();
			downloadProcess.StartInfo.FileName = sDownload83Path;
			StringBuilder downloadArguments = new StringBuilder("\"" + sDeviceFilePath + "\" /ONLINE=5HW");
			bool bDownloadSCFG = false;

			// If Download all, don't give the options else give the options
			if (downloadOptions != DownloadOptions.None)
			{
				downloadArguments.Append(" /DNHW");
				if (downloadOptions != DownloadOptions.All)
				{
					downloadArguments.Append("=");
					bool bNoPref = true;
					if ((downloadOptions & DownloadOptions.MemoryAllocation) != 0)
					{
						bNoPref = false;
						downloadArguments.Append("MEM");
					}
					if ((downloadOptions & DownloadOptions.CommunicationSettings) != 0)
					{
						if (!bNoPref)
						{
							downloadArguments.Append(",");
						}
						else
						{
							bNoPref = false;
						}
						downloadArguments.Append("SBUS");
						bDownloadSCFG = true;
					}
					if ((downloadOptions & DownloadOptions.PasswordSettings) != 0)
					{
						if (!bNoPref)
						{
							downloadArguments.Append(",");
						}
						else
						{
							bNoPref = false;
						}
						downloadArguments.Append("PWRD");
					}
				}
			}

			// Read the firmware version of the controller
            System.Xml.XmlNode slotElement = ElveRo.PG5.XMLTools.DevTool.GetSlotObject("this", "this");
			string firmwareVersionString = ElveRo.PG5.XMLTools.DevTool.GetPropertyValueStringFromSlot(slotElement, "firmwareversion");
			if (firmwareVersionString == "0.0.0.1")
			{
				firmwareVersionString = string.Empty;
			}

			int iMaxSeconde = UDL_Global.iSLOAD5_DELAYEXIT;
			if (bDownloadSCFG)
			{
				if (string.IsNullOrEmpty(firmwareVersionString))
				{
					// Delete the previous servais configuration
					downloadArguments.Append(" /DELSCFG=\"*.*\"");
				}
				iMaxSeconde = iMaxSeconde + UDL_Global.iSLOAD5_WITHSCFG_DELAYEXIT;
			}
			
			// Add extra files of the servais configuration to download if required
			if (bDownloadSCFG && (dwldConfigFiles != null))
			{
				foreach (string sDwldConfigFile in dwldConfigFiles)
				{
					downloadArguments.Append(" /DNSCFG=\"" + sDwldConfigFile + "\"");
				}
			}

			string strMaxFirmwareVersion = ElveRo.PG5.XMLTools.DevTool.GetPropertyValueStringFromSlot(slotElement, "maxfirmwareversion");

			// Add the check firmware version parameters if required
			if (!string.IsNullOrEmpty(firmwareVersionString) || !string.IsNullOrEmpty(strMaxFirmwareVersion))
			{
				downloadArguments.Append(" /CHKFWVER=");
				if (!string.IsNullOrEmpty(firmwareVersionString))
				{
					downloadArguments.Append(firmwareVersionString);
				}
				if (!string.IsNullOrEmpty(strMaxFirmwareVersion))
				{
					downloadArguments.Append("," + strMaxFirmwareVersion);
				}
			}

			downloadArguments.Append(" /PASSWORD=ASK");
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Download command argument is '{0}'.", downloadArguments.ToString()));
			downloadProcess.StartInfo.Arguments = downloadArguments.ToString();

            iMaxSeconde = iMaxSeconde + ConnectionType(sDeviceFilePath);

			// run the download process
			try
			{
				downloadProcess.Start();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to start download ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONSTART;
			}
			int iReturn;
			// Wait for eod or return code
			try
			{
				iReturn = WaitForLoader(downloadProcess, iMaxSeconde);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : End with WaitForExit ({0}).", e.Message));
				iReturn = UDL_Global.iSLOAD5_ERRORONEXIT;
			}
			return iReturn;
		}

		/// <summary>
		/// Upload the device project and a given DBx from the CPU.
		/// </summary>
		/// <param name="sDeviceFilePath">The path to the device config file.</param>
		/// <param name="iDBxNumber">The DBx number.</param>
		/// <param name="sDBxBinaryFilePath">The path to the DBx binary file.</param>
		/// <returns>The return code of the process.</returns>
		public static int UploadDeviceSettingsAndDBx(string sDeviceFilePath, int iDBxNumber, string sDBxBinaryFilePath)
		{
			return UploadDeviceSettingsDBxAndSCFG(sDeviceFilePath, iDBxNumber, sDBxBinaryFilePath, null, null);
		}

		/// <summary>
		/// Upload the device project and a given DBx from the CPU.
		/// </summary>
		/// <param name="sDeviceFilePath">The path to the device config file.</param>
		/// <param name="iDBxNumber">The DBx number.</param>
		/// <param name="sDBxBinaryFilePath">The path to the DBx binary file.</param>
		/// <param name="sSCFGFilePath">The path to the servais config binary file.</param>
		/// <param name="sOnBoardInfoFilePath">The path to store the onboard info</param>
		/// <returns>The return code of the process.</returns>
		public static int UploadDeviceSettingsDBxAndSCFG(string sDeviceFilePath, int iDBxNumber, string sDBxBinaryFilePath, string sSCFGFilePath, string sOnBoardInfoFilePath)
		{
			// Path determination
			string sCopy83Path;
			sCopy83Path = LanverexLib.GetLanverexPG5ApplicationDirectory() + "\\Sload52.exe";
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Sload5 path for upload device settings and DBx {0} is '{1}'.", iDBxNumber.ToString(), sCopy83Path));
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : upload device config into '{0}'.", sDeviceFilePath));
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : upload DBx {0} into '{1}'.", iDBxNumber.ToString(), sDBxBinaryFilePath));
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : upload DBx {0} with online settings from '{1}'.", iDBxNumber.ToString(), sDeviceFilePath));

			FileInfo tr5FileInfo = new FileInfo(sCopy83Path);
			if (!tr5FileInfo.Exists)
			{
				return UDL_Global.iSLOAD5_EXEFILENOTFOUND;
			}

			// Create the command process
			Process copyProcess = new Process();
			copyProcess.StartInfo.FileName = sCopy83Path;
			StringBuilder copyArguments = new StringBuilder("\"" + sDeviceFilePath + "\"");
			copyArguments.Append(" /ONLINE=5HW ");
			copyArguments.Append("/UPHW ");
			copyArguments.Append("/UPLDBLK=DBX" + iDBxNumber.ToString() + ",");
			copyArguments.Append("\"" + sDBxBinaryFilePath + "\"");
			copyArguments.Append(" /SILENT");
			copyArguments.Append(" /PASSWORD=ASK");

			int iMaxSeconde = UDL_Global.iSLOAD5_DELAYEXIT;
			if (sSCFGFilePath != null)
			{
				FileInfo scfgFileInfo = new FileInfo(sSCFGFilePath);
				copyArguments.AppendFormat(" /UPSCFG=\"{0}\",\"{1}\"", scfgFileInfo.Name, scfgFileInfo.DirectoryName);
				iMaxSeconde = iMaxSeconde + UDL_Global.iSLOAD5_WITHSCFG_DELAYEXIT;
			}
			if (sOnBoardInfoFilePath != null)
			{
				copyArguments.AppendFormat(" /RDONBOARDINFO=\"{0}\"", sOnBoardInfoFilePath);
			}

            iMaxSeconde = iMaxSeconde + ConnectionType(sDeviceFilePath);

			copyProcess.StartInfo.Arguments = copyArguments.ToString();

			// run the process
			try
			{
				copyProcess.Start();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to start DBx upload ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONSTART;
			}
			// Wait for eod or return code
			try
			{
				return WaitForLoader(copyProcess, iMaxSeconde);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Wait for exit ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONEXIT;
			}
		}
        
        /// <summary>
        /// Waits for the loader to end and gives its exit code. A loader still running after the wait is stopped
        /// and the result is iSLOAD5_ERRORONEXIT.
        /// </summary>
        private static int WaitForLoader(Process loader, int iMilliseconds)
        {
            if (loader.WaitForExit(iMilliseconds))
            {
                return loader.ExitCode;
            }
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : the loader did not end within {0} ms.", iMilliseconds));
            loader.Kill();
            return UDL_Global.iSLOAD5_ERRORONEXIT;
        }

        /// <summary>
        /// Gets the connection type (short time for ethernet, long time for a modem).
        /// </summary>
        /// <param name="sDeviceFilePath">The device file path.</param>
        /// <returns>2 minutes if the connection type is a modem, 0 otherwise.</returns>
        public static int ConnectionType(string sDeviceFilePath)
        {
            try       
            {
                IniFile ini = new IniFile();
                ini.Read(sDeviceFilePath);

                int go = ini.GetSectionIndex("GoOnline");
                int chan = ini.GetEntryIndex(go, "Channel");
                string chanTyp = ini.GetEntryValue(go, chan);
                if (chanTyp.Trim() == "S-Bus Modem")
                {
                    // 2 min for a slow modem connection
                    return UDL_Global.iSLOAD5_WITHMODEM_DELAYEXIT;
                }
            }
            catch
            {
                // usually device file not found
                return UDL_Global.iSLOAD5_WITHMODEM_DELAYEXIT;
            }
            // 0 for a fast connection
            return 0;
        }

		/// <summary>
		/// Upload the device project from the CPU.
		/// </summary>
		/// <param name="sDeviceFilePath">The path to the device config file.</param>
		/// <returns>The return code of the process.</returns>
		public static int UploadDeviceSettings(string sDeviceFilePath)
		{
			// Path determination
			string sCopy83Path;
			sCopy83Path = LanverexLib.GetLanverexPG5ApplicationDirectory() + "\\Sload52.exe";
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Sload5 path for upload is '{0}'.", sCopy83Path));
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : upload device config into '{0}'.", sDeviceFilePath));
			FileInfo tr5FileInfo = new FileInfo(sCopy83Path);
			if (!tr5FileInfo.Exists)
			{
				return UDL_Global.iSLOAD5_EXEFILENOTFOUND;
			}

			// Check that the file to upload into exists
			FileInfo deviceFileInfo = new FileInfo(sDeviceFilePath);
			if (!deviceFileInfo.Exists)
			{
				return UDL_Global.iSLOAD5_DEVICEFILENOTFOUND;
			}

			// Create the upload command process
			Process copyProcess = new Process();
			copyProcess.StartInfo.FileName = sCopy83Path;
			StringBuilder copyArguments = new StringBuilder("\"" + sDeviceFilePath + "\" /ONLINE=5HW /UPHW");
			copyArguments.Append(" /SILENT");
			copyProcess.StartInfo.Arguments = copyArguments.ToString();

			// Start the process
			try
			{
				copyProcess.Start();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to start upload ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONSTART;
			}

			// Wait 30 sec for eod or return code
			try
			{
				return WaitForLoader(copyProcess, UDL_Global.iSLOAD5_DELAYEXIT);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Wait for exit ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONEXIT;
			}
		}
        
		/// <summary>
		/// Upload a DBx from the CPU.
		/// </summary>
		/// <param name="iDBxNumber">The DBx number.</param>
		/// <param name="sDBxBinaryFilePath">The path to the DBx binary file.</param>
		/// <param name="sDeviceFilePath">The path to the device config file.</param>
		/// <returns>The return code of the process.</returns>
		public static int UploadDBx(int iDBxNumber, string sDBxBinaryFilePath, string sDeviceFilePath)
		{
			// Path determination
			string sCopy52Path;
			sCopy52Path = LanverexLib.GetLanverexPG5ApplicationDirectory() + "\\Sload52.exe";
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Sload5 path for upload IO handling DBx {0} is '{1}'.", iDBxNumber.ToString(), sCopy52Path));
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : upload DBx {0} into '{1}'.", iDBxNumber.ToString(), sDBxBinaryFilePath));
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : upload DBx {0} with online settings from '{1}'.", iDBxNumber.ToString(), sDeviceFilePath));

			FileInfo tr5FileInfo = new FileInfo(sCopy52Path);
			if (!tr5FileInfo.Exists)
			{
				return UDL_Global.iSLOAD5_EXEFILENOTFOUND;
			}

			// Create the command process
			Process copyProcess = new Process();
			copyProcess.StartInfo.FileName = sCopy52Path;
			StringBuilder copyArguments = new StringBuilder("\"" + sDeviceFilePath + "\"");
			copyArguments.Append(" /ONLINE=5HW ");
			copyArguments.Append("/UPHW ");
			copyArguments.Append("/UPLDBLK=DBX" + iDBxNumber.ToString() + ",");
			copyArguments.Append("\"" + sDBxBinaryFilePath + "\"");
			copyArguments.Append(" /SILENT");
			copyProcess.StartInfo.Arguments = copyArguments.ToString();

			// run the process
			try
			{
				copyProcess.Start();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to start DBx upload ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONSTART;
			}
			// Wait 30 sec for eod or return code
			try
			{
				return WaitForLoader(copyProcess, UDL_Global.iSLOAD5_DELAYEXIT);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Wait for exit ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONEXIT;
			}
		}

		/// <summary>
		/// Upload the configuration files from the CPU.
		/// </summary>
		/// <param name="sDeviceFilePath">The path to the device config file.</param>
		/// <param name="sTempConfigFilesPath">The path to upload the configuration files into.</param>
		/// <param name="sConfigFileName">The name of the configuration file(s) to upload (ex : *.* for all).</param>
		/// <returns>The return code of the process.</returns>
		public static int UploadConfigFiles(string sDeviceFilePath, string sTempConfigFilesPath, string sConfigFileName)
		{
			// Path determination
			string sCopy83Path;
			sCopy83Path = LanverexLib.GetLanverexPG5ApplicationDirectory() + "\\Sload52.exe";
			Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : upload configuration files {0} into {1}.", sConfigFileName, sTempConfigFilesPath));
			FileInfo tr5FileInfo = new FileInfo(sCopy83Path);
			if (!tr5FileInfo.Exists)
			{
				return UDL_Global.iSLOAD5_EXEFILENOTFOUND;
			}

			// Create the upload command process
			Process cmdProcess = new Process();
			cmdProcess.StartInfo.FileName = sCopy83Path;
			StringBuilder cmdArguments = new StringBuilder("\"" + sDeviceFilePath + "\"");
			cmdArguments.Append(" /ONLINE=5HW");
			cmdArguments.Append(" /UPSCFG=\"" + sConfigFileName + "\",\"" + sTempConfigFilesPath);
			cmdArguments.Append("\" /SILENT");
			cmdArguments.Append(" /PASSWORD=ASK");
			
			cmdProcess.StartInfo.Arguments = cmdArguments.ToString();

			// run the process
			try
			{
				cmdProcess.Start();
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to start {0} upload ({1}).", sConfigFileName, e.Message));
				return UDL_Global.iSLOAD5_ERRORONSTART;
			}
			// Wait 30 sec for eod or return code
			try
			{
				return WaitForLoader(cmdProcess, UDL_Global.iSLOAD5_DELAYEXIT);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Wait for exit ({0}).", e.Message));
				return UDL_Global.iSLOAD5_ERRORONEXIT;
			}
		}
	}
}
