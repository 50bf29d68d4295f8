/*
 * Four access modes for moving device settings to or from a device.
 */
namespace ElveRo.PG5.DeviceConfigurator
{
    public enum UpDownloadOptions { UploadAndDownload, UploadOnly, DownloadOnly, NoAccess };
}
