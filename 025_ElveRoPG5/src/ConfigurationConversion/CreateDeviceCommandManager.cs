/*
 * Makes sure a device configuration file exists and is rewritten at a given path. Create loads its
 * document from the first source that exists: the file itself, then a ".5hw" initialisation file
 * with the same name, then the default device configuration file. Whichever document loads is
 * saved to the requested path, so a missing file gets created from the ini or default source.
 * Every failure is traced as a warning and reported as false. IsCreateCommand recognises the
 * command-line form that asks for this.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using ElveRo.PG5.DevConfAuto;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.CommunicationWithSPM;

namespace ElveRo.PG5.ConfigurationConversion
{
    class CreateDeviceCommandManager
    {
        #region Private Members

        private CommClient commClient;

        #endregion

        #region Public functions

        public CreateDeviceCommandManager(CommClient commClient)
        {
            this.commClient = commClient;
        }

        /// <summary>
        /// Returns true only when a document was loaded and the save succeeded.
        /// </summary>
        public bool Create(string sDeviceFilePath)
        {
            IDevConfAuto devConfAuto = new DevConfAuto.DevConfAuto();

            // Create device...
            DevDocument devDoc = null;
            FileInfo fileInfo = new FileInfo(sDeviceFilePath);

            // An existing file that fails to open makes Create return false; the ini and default
            // sources are not tried.
            if (fileInfo.Exists)
            {
                devDoc = devConfAuto.Open(sDeviceFilePath);
                if (devDoc == null)
                {
                    Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format("Warning : unable to open device '{0}'.", sDeviceFilePath));

                    return false;
                }
            }
            else
            {
                // Search an available initialisation file with same name.
                string sIniFile = Path.ChangeExtension(sDeviceFilePath, ".5hw");

                // ChangeExtension swaps only the last extension, e.g. "C:\p\dev.5dev" becomes
                // "C:\p\dev.5hw".
                fileInfo = new FileInfo(sIniFile);
                if (fileInfo.Exists)
                {
                    bool isPCDTypeNotSupported;
                    // The out flag only chooses which warning is traced; both cases return false.
                    devDoc = devConfAuto.OpenFromDeviceIni(sIniFile, out isPCDTypeNotSupported);
                    if (devDoc == null)
                    {
                        if (isPCDTypeNotSupported)
                        {
                            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format("Warning : unable to open device from ini file '{0}' (PCD type not supported).",
                                sIniFile));
                        }
                        else
                        {
                            Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format("Warning : unable to open device from ini file '{0}'.",
                                sIniFile));
                        }

                        return false;
                    }
                }
                else
                {
                    // Using default device file
                    string sDefaultDeviceFile = LanverexLib.GetDefaultDeviceConfigurationFilePath();

                    // The default file is used only when neither the device file nor its ".5hw"
                    // file exists.
                    fileInfo = new FileInfo(sDefaultDeviceFile);
                    if (!fileInfo.Exists)
                    {
                        Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format("Warning : default device file '{0}' is not defined.", sDefaultDeviceFile));

                        return false;
                    }

                    // Open default device file
                    devDoc = devConfAuto.Open(sDefaultDeviceFile);
                    if (devDoc == null)
                    {
                        Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format("Warning : unable to open default device file '{0}'.", sDefaultDeviceFile));

                        return false;
                    }
                }
            }

            // Save file
            if (!devConfAuto.Save(devDoc, sDeviceFilePath, true, true))
            {
                // A failed save returns false even though a document was loaded.
                Trace.WriteLineIf(CC_Global.ConfConvSwitch.TraceWarning, string.Format("Warning : unable to save file '{0}'.", sDeviceFilePath));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires exactly two arguments with a case-sensitive "/create" second, e.g.
        /// {"dev.5dev","/create"} is true and {"dev.5dev","/create","x"} is false.
        /// </summary>
        public static bool IsCreateCommand(string[] commandArguments)
        {
            return commandArguments.Length == 2 && commandArguments[1] == "/create";
        }

        #endregion
    }
}
