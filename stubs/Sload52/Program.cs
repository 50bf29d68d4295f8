/*
 * Stand-in for Sload52.exe, the loader program that carries device settings between the PC and a controller
 * (not available here). It takes the switches the Device Configurator's UpDownloader passes and keeps what
 * is downloaded in a folder that stands for the controller: the folder named by the environment variable
 * SLOAD52_CONTROLLER, else "Controller" beside this program. It also stands for the build of the user program
 * (outside the Device Configurator) that brings the I/O configuration block (DBX 13) to the controller: see /DNHW.
 *   Sload52 "<settings file .5hw>" /ONLINE=5HW [switches]
 *   /DNHW[=MEM,SBUS,PWRD]   download the settings file (kept whole as Hardware.5hw; the parts are only listed),
 *                           with the user program built from the DB source the configurator saved beside it
 *                           (__<name>.src): its data blocks "DBX n" (the I/O configuration is DBX 13) are kept as
 *                           DBX<n>.bin, values in source order, each "@<size>: <value>" as <size> bytes, high byte
 *                           first (a string with its closing 0, a media "F 1000" as its number); the blocks of
 *                           the program before go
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
using System.Globalization;
using System.IO;
using System.Text;

namespace Sload52
{
    static class Program
    {
        const int iOK = 0;
        const int iBADCOMMAND = 1;       // no settings file or an unknown switch
        const int iNOSETTINGS = 2;       // upload: no settings were downloaded to the controller
        const int iFIRMWARE = 3;         // the controller's firmware is outside /CHKFWVER
        const int iFILEERROR = 4;        // a file could not be read or written
        const int iBUILDERROR = 5;       // a value of the DB source beside the settings file does not build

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
                    return BuildDataBlocks(sSettingsFile, sController);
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

        /// <summary>The data blocks of the user program built from the DB source beside the settings file.</summary>
        static int BuildDataBlocks(string sSettingsFile, string sController)
        {
            foreach (string sOld in Directory.GetFiles(sController, "DBX*.bin"))
                File.Delete(sOld);
            string sSource = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sSettingsFile)),
                "__" + Path.GetFileNameWithoutExtension(sSettingsFile) + ".src");
            if (!File.Exists(sSource))
                return iOK;
            MemoryStream block = null;
            string sBlock = null;
            foreach (string sSourceLine in File.ReadAllLines(sSource))
            {
                string sLine = sSourceLine.Trim();
                if (sLine.StartsWith("DBX "))
                {
                    sBlock = "DBX" + sLine.Substring(4).Trim();
                    block = new MemoryStream();
                }
                else if (sLine == "EDBX" && block != null)
                {
                    File.WriteAllBytes(Path.Combine(sController, sBlock + ".bin"), block.ToArray());
                    Console.WriteLine("Sload52: {0} of {1} downloaded ({2} bytes)", sBlock, Path.GetFileName(sSource), block.Length);
                    block = null;
                }
                else if (block != null && sLine.StartsWith("@") && !WriteValue(block, sLine))
                {
                    Console.Error.WriteLine("Sload52: {0} does not build: {1}", Path.GetFileName(sSource), sLine);
                    return iBUILDERROR;
                }
            }
            return iOK;
        }

        /// <summary>"@&lt;size&gt;: &lt;value&gt; [; comment]" as size bytes, high byte first.</summary>
        static bool WriteValue(Stream block, string sLine)
        {
            int iColon = sLine.IndexOf(':');
            int iSize;
            if (iColon < 0 || !int.TryParse(sLine.Substring(1, iColon - 1), out iSize))
                return false;
            string sValue = sLine.Substring(iColon + 1).Trim();
            if (sValue.StartsWith("\""))
            {
                byte[] text = Encoding.ASCII.GetBytes(sValue.Substring(1, Math.Max(sValue.IndexOf('"', 1) - 1, 0)));
                block.Write(text, 0, text.Length);
                block.WriteByte(0);
                return text.Length + 1 == iSize;
            }
            string[] words = sValue.Split(';')[0].Trim().Split(' ');
            string sNumber = words[words.Length - 1];
            long lValue;
            if (sNumber.EndsWith("H"))
            {
                if (!long.TryParse(sNumber.TrimEnd('H'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lValue))
                    return false;
            }
            else if (!long.TryParse(sNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
                return false;
            for (int i = iSize - 1; i >= 0; i--)
                block.WriteByte((byte)(lValue >> (8 * i)));
            return true;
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
