/*
 * Stand-in for Sload52.exe, the loader program that carries device settings between the PC and a controller
 * (not available here). It takes the switches the Device Configurator's UpDownloader passes and keeps what
 * is downloaded in a folder that stands for the controller: the folder named by the environment variable
 * SLOAD52_CONTROLLER, else "Controller" beside this program.
 *   Sload52 "<settings file .5hw>" /ONLINE=5HW [switches]
 *   /DNHW[=MEM,SBUS,PWRD]   download the settings file (kept whole as Hardware.5hw; the parts are only listed)
 *   /DELSCFG="<pattern>"    delete the configuration files of the controller that match
 *   /DNSCFG="<file>"        download a configuration file (kept in SCFG/)
 *   /CHKFWVER=<min>[,<max>] firmware of the controller (OnboardSysInfo.ini, szFWVersion) from min, below max
 *   /UPHW                   upload the settings into the settings file
 *   /UPLDBLK=DBX<n>,"<file>" upload data block n (DBX<n>.bin of the controller; none there: no file written)
 *   /UPSCFG="<pattern>","<folder>" upload the configuration files that match into the folder
 *   /RDONBOARDINFO="<file>" upload the onboard information (OnboardSysInfo.ini, when the controller has one)
 *   /PASSWORD=ASK, /SILENT  accepted; the stand-in asks nothing
 * Exit codes: 0 done (UDL_Global.iUPLOAD_OK); failures are the positive codes below (28 stays for a cancel,
 * UDL_Global.iSLOAD5_ACTIONCANCELLED, which the stand-in never asks for), shown by the configurator as message
 * "@UpDownload_Error_<code>".
 */
using System;
using System.IO;

namespace Sload52
{
    static class Program
    {
        const int iOK = 0;
        const int iBADCOMMAND = 1;       // no settings file or an unknown switch
        const int iNOSETTINGS = 2;       // upload: no settings were downloaded to the controller
        const int iFIRMWARE = 3;         // the controller's firmware is outside /CHKFWVER
        const int iFILEERROR = 4;        // a file could not be read or written

        const string sSETTINGS = "Hardware.5hw";
        const string sINFO = "OnboardSysInfo.ini";
        const string sSCFG = "SCFG";
        static readonly string[] sSWITCHES = { "/ONLINE", "/PASSWORD", "/SILENT", "/DNHW", "/DELSCFG", "/DNSCFG", "/CHKFWVER",
            "/UPHW", "/UPLDBLK", "/UPSCFG", "/RDONBOARDINFO" };

        static int Main(string[] args)
        {
            if (args.Length == 0 || Array.IndexOf(sSWITCHES, args[0].Split('=')[0].ToUpperInvariant()) >= 0)
            {
                Console.Error.WriteLine("Sload52: no settings file");
                return iBADCOMMAND;
            }
            string sController = Environment.GetEnvironmentVariable("SLOAD52_CONTROLLER");
            if (string.IsNullOrEmpty(sController))
                sController = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Controller");
            string sSettingsFile = args[0];
            try
            {
                Directory.CreateDirectory(Path.Combine(sController, sSCFG));
                for (int i = 1; i < args.Length; i++)
                {
                    string sSwitch = args[i], sValue = string.Empty;
                    int iEqual = sSwitch.IndexOf('=');
                    if (iEqual > 0)
                    {
                        sValue = sSwitch.Substring(iEqual + 1);
                        sSwitch = sSwitch.Substring(0, iEqual);
                    }
                    int iResult = Run(sSwitch.ToUpperInvariant(), sValue, sSettingsFile, sController);
                    if (iResult != iOK)
                        return iResult;
                }
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("Sload52: " + e.Message);
                return iFILEERROR;
            }
            catch (UnauthorizedAccessException e)
            {
                Console.Error.WriteLine("Sload52: " + e.Message);
                return iFILEERROR;
            }
            return iOK;
        }

        static int Run(string sSwitch, string sValue, string sSettingsFile, string sController)
        {
            string[] values = sValue.Split(new char[] { ',' }, 2);
            string sSCFGFolder = Path.Combine(sController, sSCFG);
            switch (sSwitch)
            {
                case "/ONLINE":
                case "/PASSWORD":
                case "/SILENT":
                    return iOK;
                case "/DNHW":
                    if (!File.Exists(sSettingsFile))
                        return iBADCOMMAND;
                    File.Copy(sSettingsFile, Path.Combine(sController, sSETTINGS), true);
                    Console.WriteLine("Sload52: settings downloaded ({0})", sValue.Length == 0 ? "all" : sValue);
                    return iOK;
                case "/DELSCFG":
                    foreach (string sFile in Directory.GetFiles(sSCFGFolder, sValue))
                        File.Delete(sFile);
                    return iOK;
                case "/DNSCFG":
                    File.Copy(sValue, Path.Combine(sSCFGFolder, Path.GetFileName(sValue)), true);
                    Console.WriteLine("Sload52: {0} downloaded", Path.GetFileName(sValue));
                    return iOK;
                case "/CHKFWVER":
                    return CheckFirmware(values, sController);
                case "/UPHW":
                    string sStored = Path.Combine(sController, sSETTINGS);
                    if (!File.Exists(sStored))
                    {
                        Console.Error.WriteLine("Sload52: no settings on the controller");
                        return iNOSETTINGS;
                    }
                    File.Copy(sStored, sSettingsFile, true);
                    Console.WriteLine("Sload52: settings uploaded");
                    return iOK;
                case "/UPLDBLK":
                    if (values.Length < 2)
                        return iBADCOMMAND;
                    string sBlock = Path.Combine(sController, values[0].ToUpperInvariant() + ".bin");
                    if (File.Exists(sBlock))
                        File.Copy(sBlock, values[1], true);
                    return iOK;
                case "/UPSCFG":
                    if (values.Length < 2)
                        return iBADCOMMAND;
                    Directory.CreateDirectory(values[1]);
                    foreach (string sFile in Directory.GetFiles(sSCFGFolder, values[0]))
                        File.Copy(sFile, Path.Combine(values[1], Path.GetFileName(sFile)), true);
                    return iOK;
                case "/RDONBOARDINFO":
                    string sInfo = Path.Combine(sController, sINFO);
                    if (File.Exists(sInfo))
                        File.Copy(sInfo, sValue, true);
                    return iOK;
                default:
                    Console.Error.WriteLine("Sload52: unknown switch " + sSwitch);
                    return iBADCOMMAND;
            }
        }

        /// <summary>The firmware of the controller is from the first version on and below the second (if given).</summary>
        static int CheckFirmware(string[] versions, string sController)
        {
            string sInfo = Path.Combine(sController, sINFO);
            if (!File.Exists(sInfo))
                return iOK;
            Version firmware = null;
            foreach (string sLine in File.ReadAllLines(sInfo))
            {
                string[] entry = sLine.Split(new char[] { '=' }, 2);
                if (entry.Length == 2 && entry[0].Trim() == "szFWVersion")
                    Version.TryParse(entry[1].Trim(), out firmware);
            }
            if (firmware == null)
                return iOK;
            Version min, max;
            if ((versions[0].Length > 0 && Version.TryParse(versions[0], out min) && firmware < min) ||
                (versions.Length > 1 && Version.TryParse(versions[1], out max) && firmware >= max))
            {
                Console.Error.WriteLine("Sload52: firmware {0} of the controller outside {1}", firmware, string.Join(",", versions));
                return iFIRMWARE;
            }
            return iOK;
        }
    }
}
