/*
 * Shares constants for the upload/download code: the loader executable's file name, its exit-delay
 * values, its result codes, and the result codes returned by upload. It also holds one trace
 * switch used by the up/download classes.
 */
using System.Diagnostics;

namespace ElveRo.PG5.UpDownloadManagement
{
    /// <summary>
    /// Summary description for UDL_Global.
    /// </summary>
    public static class UDL_Global
    {
        public const string sSLOAD5_FILENAME = "Sload52.exe";
        public const int iSLOAD5_DELAYEXIT = 30000;
        public const int iSLOAD5_WITHSCFG_DELAYEXIT = 30000;
        public const int iSLOAD5_WITHMODEM_DELAYEXIT = 120000;
        /// <summary>
        /// This positive code sits apart from the negative codes below, so a caller can tell a
        /// cancelled action from a launch or exit error.
        /// </summary>
        public const int iSLOAD5_ACTIONCANCELLED = 28;
        public const int iSLOAD5_EXEFILENOTFOUND = -1;
        public const int iSLOAD5_DEVICEFILENOTFOUND = -2;
        public const int iSLOAD5_ERRORONSTART = -3;
        public const int iSLOAD5_ERRORONEXIT = -4;

        // Upload return values
        public const int iUPLOAD_OK = 0;
        /// <summary>
        /// Has the same value as iSLOAD5_DEVICEFILENOTFOUND. Upload skips -1, -3 and -4, which the
        /// loader codes use, so one int can carry either kind of result without the two clashing.
        /// </summary>
        public const int iUPLOAD_DEVICEFILENOTFOUND = -2;    // Device file not found.
        public const int iUPLOAD_ERRORCOPYTEMP = -5;         // File copy in .tmp impossible
        public const int iUPLOAD_PCDTYPENOTSUPPORTED = -6;
        public const int iUPLOAD_ERRORONGENERATINGXMLDATAFILE = -7;
        public const int iUPLOAD_ERRORCREATINGBINFILENAME = -8;
        public const int iUPLOAD_NOCONFIGURATIONINDBX = -9;
        public const int iUPLOAD_DBXCONFNOTSUCCESSFULLYUPDATED = -10;
        public const int iUPLOAD_ERRORCREATINGSCFGPATH = -11;
        public const int iUPLOAD_CONFIGFILESNOTSUCCESSFULLYUPDATED= -12;
        /// <summary>
        /// Static and shared by every caller. The TraceSwitch reads its level from the
        /// configuration entry named "UpDownloaderSwitch".
        /// </summary>
        public static TraceSwitch UpDownloaderSwitch = new TraceSwitch("UpDownloaderSwitch", "Up/downloader trace switch");
    }
}
