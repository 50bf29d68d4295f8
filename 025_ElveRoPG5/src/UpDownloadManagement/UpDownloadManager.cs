/*
 * Uploads device settings and I/O handling data into the system temp directory, turns them into a
 * DevDocument and patches that document, and forwards downloads to UpDownloader. The upload paths
 * copy the *.5hw file to the temp directory, let UpDownloader write the settings, DBx binary, SCFG
 * and onboard info files there, and convert the settings file to XML with SPM5hwToLanverexXml. The
 * document is then updated from the DBx module list and from the SCFG and info INI files. Each
 * step returns a UDL_Global code, and each helper that queries DevTool first sets
 * DevTool.xDeviceRoot to the document's device element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.ConfigurationConversion;
using ElveRo.PG5.IOHandlingDBxScript;

namespace ElveRo.PG5.UpDownloadManagement
{
	/// <summary>
	/// Holds no state of its own: every method works only on its arguments, temp files and the
	/// DevTool.xDeviceRoot root it sets before querying.
	/// </summary>
	public class UpDownloadManager
	{
		public UpDownloadManager()
		{
		}

        /// <summary>
        /// Download Device Settings
        /// </summary>
        /// <param name="sDeviceFilePath">Hardware Setting file path</param>
        /// <param name="downloadOptions">Download options</param>
        /// <returns>zero if no errors.</returns>
        public int DownloadDeviceSettings(string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions)
        {
            // Passes the call straight to the static UpDownloader and returns its code unchanged.
            return UpDownloader.DownloadDeviceSettings(sDeviceFilePath, downloadOptions);
        }
        /// <summary>
        /// Same download, plus lists of configuration files to download and to delete, all passed
        /// through unchanged.
        /// </summary>
        public int DownloadDeviceSettings(string sDeviceFilePath, UpDownloader.DownloadOptions downloadOptions, List<string>dwldConfigFiles,  List<string>delConfigFiles)
        {
            return UpDownloader.DownloadDeviceSettings(sDeviceFilePath, downloadOptions, dwldConfigFiles, delConfigFiles);
        }

        /// <summary>
		/// Upload Device settings and IO handling setting
		/// </summary>
        /// <param name="sDeviceFilePath">Hardware Setting file path</param>
        /// <param name="objectManager">Lanverex object manager</param>
        /// <param name="ownerForm">Owner form used for dispaying message if an error occures</param>
        /// <param name="helpManager">Help manager</param>
        /// <param name="deviceDocument">Device document containing the device under configration</param>
        /// <returns>zero if no errors.</returns>
        public int UploadDeviceSettingsAndIOHandlingDBx(string sDeviceFilePath, LanverexObjectManager objectManager, IWin32Window ownerForm, HelpManager helpManager, out DevDocument deviceDocument, string sSCFGPath, string sInfoDeviceFilePath)
    	{
            // Runs upload, convert, DBx update and config-file update in that order. Each later
            // step reads temp files written by the UpDownloader call, so the order cannot change.
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Upload device settings ({0}).", sDeviceFilePath));

            // The out parameter must be set before any return; null tells the caller no document
            // was built.
            deviceDocument = null;

            // Check if device file exists first
            if (!File.Exists(sDeviceFilePath))
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Device file does not exist ({0}).", sDeviceFilePath));
                // Returns before anything is copied, so there are no temp files to remove here.
                return UDL_Global.iUPLOAD_DEVICEFILENOTFOUND;
            }

            // Copy the Device File into a temp path
            String sTempIniDeviceFilePath = String.Empty;

            try
            {
                // Keeps the source file name in the temp directory: "D:\proj\Dev.5hw" becomes the
                // temp path plus "Dev.5hw". Overwrite is true, so a copy left by an earlier run is
                // replaced.
                sTempIniDeviceFilePath = Path.GetTempPath() + Path.GetFileName(sDeviceFilePath);
                File.Copy(sDeviceFilePath, sTempIniDeviceFilePath, true);

                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : *.5hw file copied into temporary directory '{0}'.", sTempIniDeviceFilePath));
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to copy the *5hw into temp directory ({0}).", e.Message));
                // The copy may have failed half way; no cleanup is tried on this path.
                return UDL_Global.iUPLOAD_ERRORCOPYTEMP;
            }

            // Create a temp DBx file name
            String sTempBinaryFilePath = String.Empty;

            try
            {
                sTempBinaryFilePath = Path.GetTempPath() + Path.GetFileName(sDeviceFilePath);
                // Same base name with a new extension: "Dev.5hw" in temp becomes "Dev.DBxbin".
                // UpDownloader fills this file and DBxReader reads it back.
                sTempBinaryFilePath = LanverexLib.ChangeFileExtension(sTempBinaryFilePath, ".DBxbin");//PCDx.binary requested: can be PCD1,2,3,4,6,7 or FB161

                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Binary file path for IO handling DBx is '{0}'.", sTempBinaryFilePath));
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to create the binary file name ({0}).", e.Message));
                return UDL_Global.iUPLOAD_ERRORCREATINGBINFILENAME;
            }

            #region create files paths
            // A null SCFG path means no SCFG file is requested, and the temp name stays null for
            // every later step. Otherwise any file already at the temp name is deleted, so a file
            // found there later can only come from this upload.
            String sSCFGPathTemp = null;
            if (sSCFGPath != null)
            {
                var scfgFileInfo = new FileInfo(sSCFGPath);
                sSCFGPathTemp = Path.GetTempPath() + scfgFileInfo.Name;
                scfgFileInfo = new FileInfo(sSCFGPathTemp);
                if (scfgFileInfo.Exists)
                    scfgFileInfo.Delete();

                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Binary SCFG file path is '{0}'.", sSCFGPathTemp));
            }

            // The onboard info file follows the same rule: null stays null, otherwise a stale temp
            // file of that name is deleted before the upload.
            var sInfoDeviceFilePathTemp = 
                sInfoDeviceFilePath == null ? 
                null : 
                Path.GetTempPath() + Path.GetFileName(sInfoDeviceFilePath);

            if (sInfoDeviceFilePath != null)
            {
                var fileInfo = new FileInfo(sInfoDeviceFilePath);
                sInfoDeviceFilePathTemp = Path.GetTempPath() + fileInfo.Name;
                fileInfo = new FileInfo(sInfoDeviceFilePathTemp);
                if (fileInfo.Exists)
                    fileInfo.Delete();
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Onboard information file path is '{0}'.", sInfoDeviceFilePathTemp));
            }
            #endregion

            // Upload the DBx and device settings into the temp directory
            var Err = UpDownloader.UploadDeviceSettingsDBxAndSCFG(sTempIniDeviceFilePath, SourceCodeCreater.SCC_Global.iDBX_IOCONFIGURATION, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);

            // One call writes the settings copy, the DBx binary and, when their paths are not
            // null, the SCFG and info files.
            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceVerbose, string.Format("Verbose : Upload device settings result is '{0}'.", Err));

            // Check result code from upload
            if (Err != UDL_Global.iUPLOAD_OK)
            {
                // A cancel is traced as info and any other code as an error, but both are returned
                // unchanged.
                if (Err == UDL_Global.iSLOAD5_ACTIONCANCELLED)
                {
                    // Because user can cancel by pressing cancel button, Err is a Usr Err (not a SPM Err)
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info : upload device settings and DBx cancelled by user (Error : {0}).", Err));
                }
                else
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to upload the DBx (Error : {0}).", Err));
                }

                // This return comes before CleanTempFile, so the temp files written so far stay in
                // the temp directory.
                return Err;
            }

            // Temporary device file and DBx(temp file) are uploaded without errors, so now let create Xml document device
            bool bIsError;
            SPM5hwToLanverexXml converter = new SPM5hwToLanverexXml(objectManager);
            // Reads the settings copy together with the SCFG temp path. When no document comes
            // back, bIsError tells a conversion error apart from a user cancel.
            deviceDocument = converter.GetXmlDocumentFromSettingsFile(sTempIniDeviceFilePath, sSCFGPathTemp, ownerForm, helpManager, out bIsError);
            if (deviceDocument == null)
            {
                // Delete the temporary files.
                CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);

                // A null document with bIsError set maps to the XML generation error code; without
                // it, to the cancel code.
                if (bIsError)
                {
                    // Xml is not valid
                    return UDL_Global.iUPLOAD_ERRORONGENERATINGXMLDATAFILE;
                }
                else
                {
                    return UDL_Global.iSLOAD5_ACTIONCANCELLED;
                }
            }

            // Update xmlDocument for I/O handling configuration from DBx 
            Err = UpdateXmlDocumentWithIOHandlingSettings(deviceDocument, sTempBinaryFilePath, objectManager);
            // An empty DBx is not fatal: its code is kept in Err and becomes the final result
            // unless the config-file step fails.
            if ((Err != UDL_Global.iUPLOAD_OK) && (Err != UDL_Global.iUPLOAD_NOCONFIGURATIONINDBX))
            {
                // Delete the temporary files.
                CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);

                // Temp files are already removed; only the trace level depends on whether the user
                // cancelled.
                if (Err == UDL_Global.iSLOAD5_ACTIONCANCELLED)
                {
                    // Because user can cancel by pressing cancel button, Err is a Usr Err (not a SPM Err)
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info : upload device settings and DBx cancelled by user (Error : {0}).", Err));
                }
                else
                {
                    Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to upload the DBx (Error : {0}).", Err));
                }

                return Err;
            }

#region UpdateXmlDocumentWithConfigFiles
            // Runs only when an SCFG file was requested, even if no SCFG file was written to the
            // temp path; the helper handles that case itself.
            if (sSCFGPathTemp != null) {
                // a failure of the configuration files counts; success keeps "no IO configuration" (-9)
                int iConfigFilesErr = UpdateXmlDocumentWithConfigFiles(deviceDocument, sSCFGPathTemp, sInfoDeviceFilePathTemp, objectManager);
                if (iConfigFilesErr != UDL_Global.iUPLOAD_OK)
                    Err = iConfigFilesErr;
            }
#endregion

            // Delete the temporary files.
            CleanTempFile(sTempIniDeviceFilePath, sTempBinaryFilePath, sSCFGPathTemp, sInfoDeviceFilePathTemp);

            // Err is now iUPLOAD_OK, iUPLOAD_NOCONFIGURATIONINDBX, or the failure code from the
            // config-file step.
            return Err;
        }


        //----- Delete the temporary files
        private void CleanTempFile(String sTempIniDeviceFilePath, String sTempBinaryFilePath, String sSCFGPathTemp, String sInfoDeviceFilePathTemp)
        {
            //----- Delete temporary ini file
            try
            {
                // Each delete has its own try block, so one failure does not stop the rest, and
                // null paths are skipped. File.Delete does not throw for a file that no longer
                // exists, so calling this after a partial upload is fine.
                if (sTempIniDeviceFilePath != null)
                {
                    File.Delete(sTempIniDeviceFilePath);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to delete the hardware settings file ('{0}').", e.Message));
            }

            //----- Delete temporary binary file
            try
            {
                if (sTempBinaryFilePath != null)
                {
                    File.Delete(sTempBinaryFilePath);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceWarning, string.Format("Warning : unable to delete the binary IO handling file ('{0}').", e.Message));
            }

            //----- Delete temporary SCFG file
            try
            {
                if (sSCFGPathTemp != null)
                {
                    File.Delete(sSCFGPathTemp);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to delete the Config Files directory ('{0}').", e.Message));
            }

            try
            {
                if (sInfoDeviceFilePathTemp != null)
                {
                    File.Delete(sInfoDeviceFilePathTemp);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to delete the Config Files directory ('{0}').", e.Message));
            }
        }

        /// <summary>
		/// Upload Device settings
		/// </summary>
        /// <param name="sDeviceFilePath">Hardware Setting file path</param>
        /// <param name="objectManager">Lanverex object manager</param>
        /// <param name="ownerForm">Owner form used for dispaying message if an error occures</param>
        /// <param name="helpManager">Help manager</param>
        /// <param name="deviceDocument">Device document containing the device under configration</param>
        /// <returns>zero if no errors.</returns>
        public int UploadDeviceSettings(String sDeviceFilePath, LanverexObjectManager objectManager, IWin32Window ownerForm, HelpManager helpManager, out DevDocument deviceDocument)
		{
			// Settings-only upload: the converter gets no SCFG path and no DBx data is read.
			deviceDocument = null;

			// Check if device file exists first
			if (!File.Exists(sDeviceFilePath))
			{
				// Unlike the combined upload, a missing file is not traced here.
				return UDL_Global.iUPLOAD_DEVICEFILENOTFOUND;
			}

			// Copy the Device File into a temp path
			String sTempIniDeviceFilePath = String.Empty;

			try
			{
				// Same temp-name rule as the combined upload: the source file name goes into the
				// temp directory, and an older copy is overwritten.
				sTempIniDeviceFilePath = Path.GetTempPath() + Path.GetFileName(sDeviceFilePath);
				File.Copy(sDeviceFilePath, sTempIniDeviceFilePath, true);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to copy the *5hw into temp directory ({0}).", e.Message));
				return UDL_Global.iUPLOAD_ERRORCOPYTEMP;
			}

			// Upload the device settings into the temp directory
			int Err = UpDownloader.UploadDeviceSettings(sTempIniDeviceFilePath);

			// Check result code from upload
			if (Err != UDL_Global.iUPLOAD_OK)
			{
				// A cancel from UpDownloader is traced as an error here and returned unchanged.
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to upload the device settings (Error : {0}).", Err));

				// No delete of temp file if upload fails
				return Err;
			}

			// Temporary device file is uploaded without errors, so now let create Xml document device
			bool bIsError;
			SPM5hwToLanverexXml converter = new SPM5hwToLanverexXml(objectManager);
			// An empty SCFG path tells the converter there is no SCFG file to merge.
			deviceDocument = converter.GetXmlDocumentFromSettingsFile(sTempIniDeviceFilePath, string.Empty, ownerForm, helpManager, out bIsError);
			if (deviceDocument == null)
			{
				// Clean up the temporary hardware setup
				try
				{
					// The temp copy is removed only when conversion gives no document; a failed
					// delete is traced and the result code still follows bIsError.
					File.Delete(sTempIniDeviceFilePath);
				}
				catch (Exception delErr)
				{
					Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : Unable to delete temporary Ini device file ({0}).", delErr.Message));
					// Ignore delete error here
				}
				// Same mapping as the combined upload: error flag gives the XML error code,
				// otherwise the cancel code.
				if (bIsError)
				{
					// Xml is not valid
					return UDL_Global.iUPLOAD_ERRORONGENERATINGXMLDATAFILE;
				}
				else
				{
					return UDL_Global.iSLOAD5_ACTIONCANCELLED;
				}
			}
			// On success the temp settings copy is left in the temp directory.
			return UDL_Global.iUPLOAD_OK; // Succeeded
		}


		/// <summary>
        /// Upload the I/O handling configuration (DBx) and update the device document with it
        /// </summary>
        /// <param name="deviceDocument">Device document containing the device under configration</param>
        /// <param name="sDeviceFilePath">Lanverex project *.5hw device file path</param>
        /// <param name="objectManager">Lanverex object manager</param>
        /// <returns>zero if no errors.</returns>
		public int UploadIOHandlingConfiguration(DevDocument deviceDocument, String sDeviceFilePath, LanverexObjectManager objectManager)
		{
			// Devices whose document has no "mediamapping" property category have no I/O handling
			// to upload, so this counts as success and nothing else runs.
			if (SupportIOHandling(deviceDocument) == false)
			{
				return UDL_Global.iUPLOAD_OK; ;
			}
			// Check if device file exists first
			if (!File.Exists(sDeviceFilePath))
			{
				// The file is only checked here; UploadDBx receives the project path itself, not a
				// temp copy.
				return UDL_Global.iUPLOAD_DEVICEFILENOTFOUND;
			}
			// Create a temp DBx file name
			String sTempBinaryFilePath = String.Empty;

			try
			{
				sTempBinaryFilePath = Path.GetTempPath() + Path.GetFileName(sDeviceFilePath);
				// The binary goes to the temp directory with the project file's base name and the
				// .DBxbin extension.
				sTempBinaryFilePath = LanverexLib.ChangeFileExtension(sTempBinaryFilePath, ".DBxbin");//PCDx.binary requested: can be PCD1,2,3,4,6,7 or FB161
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to create the binary file name ({0}).", e.Message));
				return UDL_Global.iUPLOAD_ERRORCREATINGBINFILENAME;
			}
			// Upload the DBx file into the I/O handling board
			int Err = UpDownloader.UploadDBx(SourceCodeCreater.SCC_Global.iDBX_IOCONFIGURATION, sTempBinaryFilePath, sDeviceFilePath);
			// Check result code from upload
			if (Err != UDL_Global.iUPLOAD_OK)
			{
				// A cancel is traced as info and other codes as errors; both return before the
				// document is touched.
				if (Err == UDL_Global.iSLOAD5_ACTIONCANCELLED)
				{
					// Because user can cancel by pressing cancel button, Err is a Usr Err (not a SPM Err)
					Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceInfo, string.Format("Info : upload DBx cancelled by user (Error : {0}).", Err));
				}
				else
				{
					Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to upload the DBx (Error : {0}).", Err));
				}
				return Err;
			}
			// Update xmlDocument for I/O handling configuration from DBx 
			Err = UpdateXmlDocumentWithIOHandlingSettings(deviceDocument, sTempBinaryFilePath, objectManager);
			// Delete DBx temp file --> IO Handling configuration is done.
			try
			{
				// The binary is deleted whatever the update returned, because the update has
				// already read it fully.
				File.Delete(sTempBinaryFilePath);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError, string.Format("Error : unable to delete the DBx binary  file ('{0}').", e.Message));
			}
			// Returns the update result, so iUPLOAD_NOCONFIGURATIONINDBX and the partial-update
			// code reach the caller as they are.
			return Err;
		}

		/// <summary>
		/// Sets DevTool's root to this document first, because the category check runs against
		/// DevTool.xDeviceRoot.
		/// </summary>
		private bool SupportIOHandling(DevDocument deviceDocument)
		{
			DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();
			return DevTool.IsPropertyCategoryDefined("this", "this", "mediamapping");
		}

        
        //----- UpdateXmlDocumentWithIOHandlingSettings : Update document from IO handling board user setting.
        private int UpdateXmlDocumentWithIOHandlingSettings(DevDocument deviceDocument, String sIOHandlingBinFilePath, LanverexObjectManager objectManager)
        {
            // Read from dbx
            DBxReader reader = new DBxReader();
            // A null or empty list means the DBx holds no module configuration, and the document
            // is left untouched.
            List<ModuleConfiguration> moduleConfigurationDef = reader.OpenAndRead(sIOHandlingBinFilePath);
            if (moduleConfigurationDef == null || moduleConfigurationDef.Count == 0)
            {
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, "Info : no IO handling data found in DBx");
                return UDL_Global.iUPLOAD_NOCONFIGURATIONINDBX;
            }

            // Here read from DBx : Init Devices object in document with user settings :
            // Select correct object in slot, update peripherial address and Slot object modules settings
            DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();
            // bOK collects failures across all modules. A missing slot object or a failed script
            // marks the result as partial, but the loop still goes on to the remaining modules.
            bool bOK = true;
            // The slot base path moves deeper each time an Expansion entry is met, so IOSlot
            // entries after it resolve inside the expansion. For slot 2: "onboardslots.slot2" at
            // first, "onboardslots.expansion.slots.slot2" after one expansion. The order of
            // entries in the DBx therefore matters.
            string sSlotBasePath = "onboardslots";
            string sOnboardIOBasePath = "onboardio";
            foreach (ModuleConfiguration modConfig in moduleConfigurationDef)
            {
                switch (modConfig.slotType)
                {
                    case SlotTypes.OnboardIO:
                        // Onboard I/O slots do not depend on expansions: board slot 0 is always
                        // "onboardio.slot0".
                        string sOnboardSlotPath = sOnboardIOBasePath + ".slot" + modConfig.usBoardSlotNumber.ToString();
                        XmlNode ObjNode = DevTool.GetSlotObject(sOnboardSlotPath);
                        if (ObjNode == null)
                        {
                            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Object node '{0}' not found.", sOnboardSlotPath));
                            bOK = false;
                        }
                        else
                        {
                            // The module object is replaced only when the slot holds a different
                            // module identifier than the DBx says.
                            if (DevTool.GetSlotContents(sOnboardSlotPath) != modConfig.sModuleIndentifier)
                            {
                                objectManager.SetObjectInSlotNode(ObjNode, modConfig.sModuleIndentifier);
                            }
                            // A new script manager per module loads the script source for that
                            // module identifier, then runs it against the device element, the slot
                            // object and the DBx values. Its bool result feeds bOK.
                            IOHandlingFromDBxScriptManager manager = new IOHandlingFromDBxScriptManager();
                            manager.SetIOHandlingFromDBxScript(objectManager.GetIOHandlingFromDBxScriptSource(modConfig.sModuleIndentifier));
                            bOK &= manager.Run(deviceDocument.GetDeviceElement(), (XmlElement)ObjNode, modConfig);
                        }
                        break;

                    case SlotTypes.IOSlot:
                    {
                        // Uses the current base path, which depends on how many Expansion entries
                        // came before this one.
                        string sIOSlotPath = sSlotBasePath + ".slot" + modConfig.usBoardSlotNumber.ToString();
                        ObjNode = DevTool.GetSlotObject(sIOSlotPath);
                        if (ObjNode == null)
                        {
                            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Object node '{0}' not found.", sIOSlotPath));
                            bOK = false;
                        }
                        else
                        {
                            // Same rule as onboard slots: the object is swapped only on a
                            // mismatch, and then the module's DBx script applies the settings.
                            if (DevTool.GetSlotContents(sIOSlotPath) != modConfig.sModuleIndentifier)
                            {
                                objectManager.SetObjectInSlotNode(ObjNode, modConfig.sModuleIndentifier);
                            }
                            IOHandlingFromDBxScriptManager manager = new IOHandlingFromDBxScriptManager();
                            manager.SetIOHandlingFromDBxScript(objectManager.GetIOHandlingFromDBxScriptSource(modConfig.sModuleIndentifier));
                            bOK &= manager.Run(deviceDocument.GetDeviceElement(), (XmlElement)ObjNode, modConfig);
                        }
                        break;
                    }

                    case SlotTypes.Expansion:
                        // The expansion slot is filled only when its current contents differ from
                        // the DBx module identifier.
                        string sExpansionSlotType = DevTool.GetSlotContents(sSlotBasePath + ".expansion");
                        if (sExpansionSlotType != modConfig.sModuleIndentifier)
                        {
                            var ExpansionObjNode = DevTool.GetSlotObject(sSlotBasePath + ".expansion");
                            if (ExpansionObjNode == null)
                            {
                                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceInfo, string.Format("Info : Expansion object node '{0}' not found.", sSlotBasePath + ".expansion"));
                                bOK = false;
                                // This break leaves the switch before the base path is extended,
                                // so later IOSlot entries stay at the current level.
                                break;
                            }
                            else
                            {
                                objectManager.SetObjectInSlotNode(ExpansionObjNode, modConfig.sModuleIndentifier);
                            }
                        }
                        // Extended even when no swap was needed, so each Expansion entry adds one
                        // level for the entries that follow it.
                        sSlotBasePath += ".expansion.slots";
                        break;
                }
            }

            // Set unit settings : AUTO or USER DEFINED
            if (reader.PeripheralAddressDefType == PeripheralAddressDefinitionType.auto)
            {
                DevTool.SetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition", "auto");
            }
            else
            {
                DevTool.SetStringProperty("this", "this", "iohandling", "peripheraladdressdefinition", "userdef");
            }

            // Update Base Address in document after update IO handling settings's modules
            deviceDocument.UpdateBaseAddresses(deviceDocument.GetDeviceElement(), 0);

            if (bOK)
            {
                return UDL_Global.iUPLOAD_OK;
            }

            // The document stays updated as far as it got, even when this partial-update code is
            // returned.
            return UDL_Global.iUPLOAD_DBXCONFNOTSUCCESSFULLYUPDATED; // Signal DBx is invalid
        }

        private int UpdateXmlDocumentWithConfigFiles(DevDocument deviceDocument, String sSCFGPathTemp, String sInfoDeviceFilePathTemp, LanverexObjectManager objectManager)
        {
            // Sets DevTool's root before any document query, matching the other helpers.
            DevTool.xDeviceRoot = deviceDocument.GetDeviceElement();
            // Without a firmware-version template for this device name, neither the info file nor
            // the SCFG file is read and the result is success.
            var pcdTypeTemplate = objectManager.GetTemplateNodeFirmwareVersion(deviceDocument.DeviceName);

            if (pcdTypeTemplate == null) {
                return UDL_Global.iUPLOAD_OK;
            }

            // The firmware version is updated before the SCFG file is checked, so it changes even
            // when no SCFG file was uploaded.
            UpdateFirmwareVersionFromOnboardInfo(sInfoDeviceFilePathTemp, pcdTypeTemplate, deviceDocument);

            FileInfo fileInfoDest = new FileInfo(sSCFGPathTemp);
            // A missing SCFG temp file is not an error; upload simply did not produce one.
            if (!fileInfoDest.Exists) {
                return UDL_Global.iUPLOAD_OK;
            }

            IniFile ini = new IniFile();
            ini.Read(fileInfoDest.FullName);
            // The INI text becomes an XML tree with an "ini" root, "section" elements carrying a
            // "name" child, and "entry" elements with a "name" attribute holding the value text.
            XmlDocument xmlFile = ini.IniFile2XML();

            // Structural fixes, such as placing the display module, come before values are copied
            // into Slot items.
            CorrectProjectWithSCFGFiles(xmlFile, deviceDocument, objectManager);

            int result = ImportSCFGFiles(xmlFile, deviceDocument);

            // After the import, the document's ConfigNT/PCDType item is reset to the template
            // default, so an SCFG value for it does not stay.
            var xItemPCDType = deviceDocument.XmlDoc.SelectSingleNode("//Slot//Item[@section='ConfigNT' and @attrib='PCDType']");
            var xDefaultPCDType = pcdTypeTemplate.SelectSingleNode("Item[@section='ConfigNT' and @attrib='PCDType']/Default");
            
            xItemPCDType.FirstChild.Value = xDefaultPCDType.FirstChild.Value;

            // Returns the import result, not the result of the PCDType reset.
            return result;
        }

        private void UpdateFirmwareVersionFromOnboardInfo(String sInfoDeviceFilePathTemp, XmlNode xTemplateFirmwareVersion, DevDocument deviceDocument) {
            IniFile infoDevice = new IniFile();
            // The szFWVersion entry of the onboard info INI gives the device's firmware version.
            infoDevice.Read(sInfoDeviceFilePathTemp);

            XmlNode xInfoDevice = infoDevice.IniFile2XML();
            xInfoDevice = xInfoDevice.SelectSingleNode("//entry[@name='szFWVersion']");

            String szFWVersion = null;
            if (xInfoDevice != null) {
                szFWVersion = xInfoDevice.FirstChild.Value;
            }

            Version fwVersion = new Version(szFWVersion);
            if (fwVersion == Version.MinVersion) {
                fwVersion = new Version(0, 0, 0, 1);
            }

            // The walk treats the StringList items as ascending. Current is the last item not
            // above the device version, and max is the item after it. With items 1.0, 1.2, 1.5:
            // device 1.3 gives current 1.2 and max 1.5; device 1.2 gives the same; device 2.0
            // gives current 1.5 and empty max; device 0.5 keeps current at the first item, 1.0,
            // with max 1.0.
            xInfoDevice = xTemplateFirmwareVersion.SelectSingleNode("Item/StringList");
            var nodes = xInfoDevice.SelectNodes("StringItem");
            string szCurrentVersion = nodes[0].Attributes["value"].Value;
            string szMaxVersion = String.Empty;
            for (int i = 0; i < nodes.Count; i++) {
                string szTemplateFW = nodes[i].Attributes["value"].Value;
                Version templateFW = new Version(szTemplateFW);
                if (fwVersion < templateFW) {
                    szMaxVersion = szTemplateFW;
                    break;
                }
                szCurrentVersion = szTemplateFW;
                // On an exact match, max is the next item when there is one, and stays empty when
                // the match is the last item.
                if (fwVersion == templateFW) {
                    if (i + 1 < nodes.Count) {
                        szMaxVersion = nodes[i + 1].Attributes["value"].Value;
                    }
                    break;
                }
            }

            // Looks only in the device's own this/this firmware category; if there is no
            // firmwareversion item, neither value is written.
            var xItemFirmwareVersion = deviceDocument.XmlDoc.SelectSingleNode("//Category[@name='this']/Slot[@name='this']//Category[@name='firmware']/Item[@name='firmwareversion']");
            if (xItemFirmwareVersion == null) {
                return;
            }
            xItemFirmwareVersion.FirstChild.Value = szCurrentVersion;
            
            // maxfirmwareversion is looked up next to the firmwareversion item, under the same
            // parent.
            xItemFirmwareVersion = xItemFirmwareVersion.ParentNode.SelectSingleNode("./Item[@name='maxfirmwareversion']");
            if (xItemFirmwareVersion == null) {
                return;
            }
            xItemFirmwareVersion.FirstChild.Value = szMaxVersion;
        }

        /**
         * Method used to correct the display.
         */
        private void CorrectProjectWithSCFGFiles(XmlDocument xConfigFile, DevDocument deviceDocument, LanverexObjectManager objectManager) {
            // Currently the display slot is the only structural fix.
            CorrectEDisplay(xConfigFile, deviceDocument, objectManager);
        }

        private void CorrectEDisplay(XmlDocument xConfigFile, DevDocument deviceDocument, LanverexObjectManager objectManager) {
            // The display module is placed only when the SCFG has an eDisplay section; the entries
            // in that section are left to the generic import.
            var xConfigFileEDisplay = xConfigFile.SelectSingleNode("/ini/section[name/.='eDisplay']");
            if (xConfigFileEDisplay == null) {
                return;
            }

            // The text of the template's first display Obj is used as the module identifier for
            // the document's displaySlot.
            var xTemplateDisplayObject = objectManager.GetTemplateNode(
                deviceDocument.DeviceName,
                ".//Slot[@name='displaySlot']/ObjList/Obj");

            if (xTemplateDisplayObject == null) {
                return;
            }

            var xDisplaySlot = deviceDocument.XmlDoc.SelectSingleNode(".//Slot[@name='displaySlot']");
            if (xDisplaySlot == null) {
                return;
            }

            // SetObjectInSlotNode is called even if the slot already holds that module.
            objectManager.SetObjectInSlotNode(xDisplaySlot, xTemplateDisplayObject.FirstChild.Value);
        }

        private int ImportSCFGFiles(XmlDocument xConfigFile, DevDocument deviceDocument) {
            // First pass handles only PPP sections. Each one is matched to the document's PPP
            // group with the same PortID and then removed from the INI tree, so the generic second
            // pass does not apply it again.
            var xSections = xConfigFile.SelectNodes("/ini/section[name/.='PPP']");

            foreach (XmlNode xSection in xSections) {
                var name = xSection.SelectSingleNode("name").FirstChild.Value;

                switch (name) {
                    case "PPP":
                        // The PortID value picks which port group in the document gets this
                        // section's entries.
                        var portID = xSection.SelectSingleNode("entry[@name='PortID']").FirstChild.Value;
                        var xItems = deviceDocument.XmlDoc.SelectNodes(String.Format("//Item[@section='PPP' and @attrib='PortID' and .='{0}']", portID));
                        // Two document items with the same PortID make the target unclear, so the
                        // whole import stops with the config-files error code.
                        if (xItems.Count > 1) {
                            Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError,
                                String.Format("Error into PCD.SCFG: PPP section define twice with same PortID"));
                            return UDL_Global.iUPLOAD_CONFIGFILESNOTSUCCESSFULLYUPDATED;//FORMAT_ERROR;
                        }
                        else if (xItems.Count == 0) {
                            // No port with that PortID: this break leaves the switch, and the
                            // section is still removed below.
                            break;
                        }

                        // The fourth ancestor of the PortID item is treated as the group that
                        // holds all items of that port.
                        var xCategory = xItems.Item(0).ParentNode.ParentNode.ParentNode.ParentNode;

                        var xEntries = xSection.SelectNodes("entry");
                        foreach (XmlNode xEntry in xEntries) {
                            var entryAttr = xEntry.Attributes["name"];

                            var entryAttrName = entryAttr.Value;
                            var entryAttrValue = xEntry.FirstChild.Value;

                            // Each SCFG entry is written only into the matching PPP item inside
                            // that port's group. Entries without a match are skipped; duplicates
                            // are traced and the first one is written.
                            var xItemsInPPP = xCategory.SelectNodes(String.Format(".//Item[@section='{0}' and @attrib='{1}']", name, entryAttrName));
                            if (xItemsInPPP.Count == 0) {
                                continue;
                            }
                            else if (xItemsInPPP.Count != 1) {
                                Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError,
                                    String.Format("Error into document when processing PCD.SCFG: 'PPP' section containe more than one attribut '{0}'",
                                    entryAttrName));
                            }

                            var xItemInPPP = xItemsInPPP.Item(0);
                            xItemInPPP.InnerText = entryAttrValue;
                        }
                        // disable another categories.
                        xItems = deviceDocument.XmlDoc.SelectNodes(String.Format("//Item[@section='PPP' and @attrib='PortID' and .!='{0}']", portID));
                        foreach (XmlNode xItem in xItems) {
                            xCategory = xItem.ParentNode.ParentNode.ParentNode.ParentNode;
                            var xNonEnableItem = xCategory.SelectSingleNode(".//Item[@section='PPP' and @attrib='Enable' and .!='0']");
                            if (xNonEnableItem != null) {
                                xNonEnableItem.InnerText = "0";
                            }
                        }

                        break;

                    default:
                        Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError,
                            String.Format("Error into PCD.SCFG: Unknow '{0}' section", name));
                        return UDL_Global.iUPLOAD_CONFIGFILESNOTSUCCESSFULLYUPDATED;//FORMAT_ERROR;
                }

                // Removes the processed section from the "ini" root so the next query no longer
                // returns it.
                xConfigFile.FirstChild.RemoveChild(xSection);
            }

            // Second pass: every remaining section, eDisplay included, is copied entry by entry
            // into Slot items matched by section name and attribute name.
            xSections = xConfigFile.SelectNodes("/ini/section");
            foreach (XmlNode xSection in xSections) {
                var name = xSection.SelectSingleNode("name").FirstChild.Value;
                var xEntries = xSection.SelectNodes("entry");
                foreach (XmlNode xEntry in xEntries) {
                    var entryAttr = xEntry.Attributes["name"];

                    var entryAttrName = entryAttr.Value;
                    var entryAttrValue = xEntry.FirstChild.Value;

                    var xItemsInPPP = deviceDocument.XmlDoc.SelectNodes(
                        String.Format("//Slot//Item[@section='{0}' and @attrib='{1}']", name, entryAttrName));

                    // Several matches are only traced; the first match is still written, and
                    // entries without a match are skipped.
                    if (xItemsInPPP.Count > 1) {
                        Trace.WriteLineIf(UDL_Global.UpDownloaderSwitch.TraceError,
                                    String.Format("Error into document when processing PCD.SCFG: '{0}' section containe more than one attribut '{1}'",
                                    name, entryAttrName));
                    }
                    else if (xItemsInPPP.Count == 0) {
                        continue;
                    }

                    var xItemInPPP = xItemsInPPP.Item(0);
                    xItemInPPP.InnerText = entryAttrValue;
                }
            }

            // Success is returned even when some entries found no matching item.
            return UDL_Global.iUPLOAD_OK;
        }
	}
}
