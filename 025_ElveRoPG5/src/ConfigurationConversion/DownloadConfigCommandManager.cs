using System.Windows.Forms;

using ElveRo.PG5.DevConfAuto;

namespace ElveRo.PG5.ConfigurationConversion
{
    class DownloadConfigCommandManager
    {
        #region Public functions

        public bool DownloadConfiguration(string sDeviceFilePath)
        {
            IDevConfAuto devConfAuto = new DevConfAuto.DevConfAuto();

            // Download configuration
            return devConfAuto.DownloadDeviceSettingsWithDialog(sDeviceFilePath);
        }

        /// <summary>
        /// Check if the command line parameters correspond to the download device configuration command.
        /// </summary>
        /// <param name="commandArguments">Command line arguments.</param>
        /// <returns>true if it's the command.</returns>
        public static bool IsDownloadConfigCommand(string[] commandArguments)
        {
            return commandArguments.Length == 2 && commandArguments[1] == "/downloadconfig";
        }

        #endregion
    }
}
