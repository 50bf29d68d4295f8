/*
 * Holds application-wide constants for configuration conversion: the configuration file extension
 * and its temporary variant, two message texts, and one static trace switch.
 */
using System.Diagnostics;

namespace ElveRo.PG5.ConfigurationConversion
{
    /// <summary>
    /// CC_Global class will be used to store global/static members accessible from any where in
    /// the application. Note that this class must be declared as sealed to ensure that this class
    /// is not subclassed.
    /// </summary>
    public sealed class CC_Global
    {
        #region Constructor
        public CC_Global()
        {
        }
        #endregion


        #region Global Constants

        public const string sPG5_INI_EXTENSION = ".5hw";
        public const string sPG5_INI_EXTENSIONTEMP = ".5h$";

        public const string s5HW_FILENOTFOUND = "5HW file not found!";
        public const string sUNKOWNTYPE = "unknow pcd type";

        #endregion

        #region Trace Switch
        /// <summary>
        /// Trace switch for the configuration conversion, it should be used to enable/disable this trace output.
        /// </summary>  
        public static TraceSwitch ConfConvSwitch = new TraceSwitch("ConfConvSwitch", "Configuration converter trace switch");
        #endregion
    }


}
