/*
 * Collects the string names and integer codes shared by the device configuration conversion code,
 * plus one trace switch for its diagnostics. The constants are grouped by the name prefixes sCAT_,
 * sKEY_, sCATPCD_, sKEYPCD_ and iPCDMODULE_. Code that reads or writes stored settings must match
 * the string values, not the identifier names. Every member except the switch is const, so its
 * value is copied into each assembly compiled against it, and a changed value takes effect there
 * only after that assembly is rebuilt.
 */
using System.Diagnostics;

namespace ElveRo.PG5.DeviceConfigurationConversion
{
  public sealed class DCC_Global
  {
  /// <summary>
  /// Values are fixed spellings with mixed case; some are shortened forms of their identifiers,
  /// such as "ProfiSbusGway" and "TcpipGway", so compare against the literal text.
  /// </summary>
  public const string sCAT_PCD = "Pcd";
  public const string sCAT_SBUSPGU = "SbusPgu";
  public const string sCAT_SBUSMODEM = "SbusModem";
  public const string sCAT_SBUSGATEWAY = "SbusGateway";
  public const string sCAT_PROFISBUSGATEWAY = "ProfiSbusGway";
  public const string sCAT_TCPIPGATEWAY = "TcpipGway";
  public const string sCAT_IPMODULE = "IPModule";
  /// <summary>
  /// IPModule2 and ProfiSbus1 to ProfiSbus3 are separate constants, each holding its own complete
  /// name.
  /// </summary>
  public const string sCAT_IPMODULE2 = "IPModule2";
  public const string sCAT_PROFISBUS1 = "ProfiSbus1";
  public const string sCAT_PROFISBUS2 = "ProfiSbus2";
  public const string sCAT_PROFISBUS3 = "ProfiSbus3";
  public const string sCAT_MEDIAASSIGNMENT = "MediaAssignment";
  public const string sCAT_PROGRAMNAMES = "ProgramNames";
  public const string sCAT_GOONLINE = "GoOnline";
  public const string sCAT_DEVCONFSETTINGS = "DevConfSettings";

  /// <summary>
  /// Several key values differ from their identifiers: sKEY_NUMBEROFCPU is "NumberOfCpus" and
  /// sKEY_FIRMWAREINFO is "ChkFwVer", so a search for identifier-like text misses them.
  /// </summary>
  public const string sKEY_PCDTYPE = "PcdType";
  public const string sKEY_SYSTEMID = "SystemID";
  public const string sKEY_SERIALNUMBER = "SerialNumber";
  public const string sKEY_NUMBEROFCPU = "NumberOfCpus";
  public const string sKEY_MANUALMEMALLOC = "ManualMemAlloc";
  public const string sKEY_CODETEXTMEMSIZE = "CodeTextMemSize";
  public const string sKEY_EXTENMEMSIZE = "ExtenMemSize";
  public const string sKEY_CODESIZES = "CodeSizes";
  public const string sKEY_TEXTSIZES = "TextSizes";
  public const string sKEY_EXTENSIZES = "ExtenSizes";
  public const string sKEY_PASSWORD = "Password";
  public const string sKEY_PASSWORDTIMEOUT = "PasswordTimeout";
  public const string sKEY_EXTENSIONINIT = "ExtensionInit";
  public const string sKEY_EPROMTYPE = "EpromType";
  public const string sKEY_EPROMSIZE = "EpromSize";
  public const string sKEY_DATAMEMBACKUPSIZE = "DataMemBackupSize";
  /// <summary>
  /// The three keys end in 1, 2 and 3 and equal "CommsModule" followed by that digit.
  /// </summary>
  public const string sKEY_COMMSMODULE1 = "CommsModule1";
  public const string sKEY_COMMSMODULE2 = "CommsModule2";
  public const string sKEY_COMMSMODULE3 = "CommsModule3";
  public const string sKEY_OPTIONS = "Options";
  public const string sKEY_FIRMWAREINFO = "ChkFwVer";

  public const string sKEY_SBUSUSED = "SbusUsed";
  public const string sKEY_STATION = "Station";
  public const string sKEY_SERIALUSED = "SerialUsed";
  /// <summary>
  /// This value "PguPorts" and sKEY_PGUPORT's "PguPort" further down differ only by the final s.
  /// </summary>
  public const string sKEY_PGUPORTS = "PguPorts";
  public const string sKEY_PGUISRS485 = "PguIsRS485";
  public const string sKEY_BAUDRATE = "BaudRate";
  public const string sKEY_MODE = "Mode";
  public const string sKEY_TSDELAY = "TsDelay";
  public const string sKEY_TNDELAY = "TnDelay";
  public const string sKEY_TIMEOUT = "Timeout";

  public const string sKEY_MODEMUSED = "ModemUsed";
  public const string sKEY_MODEMNAME = "ModemName";
  public const string sKEY_MODEMINIT = "ModemInit";
  public const string sKEY_MODEMRESET = "ModemReset";
  public const string sKEY_MODEMPORTS = "ModemPorts";

  public const string sKEY_GATEWAYUSED = "GatewayUsed";
  public const string sKEY_MASTERPORT = "MasterPort";
  public const string sKEY_PORTONCPU = "PortOnCpu";
  public const string sKEY_BREAKLENGTH = "BreakLength";
  public const string sKEY_FROMSTATION = "FromStn";
  public const string sKEY_TOSTATION = "ToStn";

  public const string sKEY_PROFISBUSGWAYUSED = "ProfiSbusGwayUsed";
  public const string sKEY_CPU = "Cpu";
  public const string sKEY_SLOTNUMBER = "SlotNumber";

  public const string sKEY_TCPIPGWAYUSED = "TcpipGwayUsed";

  public const string sKEY_IPMODIFIED = "IPModified";
  public const string sKEY_IPMODULEUSED = "IPModuleUsed";
  public const string sKEY_IPPGUPORT = "IPPguPort";
  public const string sKEY_IPDHCP = "IPDHCP";
  public const string sKEY_IPSLOT = "IPSlot";
  public const string sKEY_IPNODE = "IPNode";
  public const string sKEY_IPADDRESS = "IPAddress";
  public const string sKEY_IPSUBNETMASK = "IPSubnetMask";
	public const string sKEY_ETHERNETRIONETWORK = "EthernetRIO";
  public const string sKEY_IPGATEWAY = "IPGateway";
  public const string sKEY_IPCLIENTFLAGS = "IPClientFlags";
  public const string sKEY_IPSERVERFLAGS = "IPServerFlags";

  public const string sKEY_USESNET = "UseSnet";
  public const string sKEY_ENABLED = "Enabled";
  public const string sKEY_PGUPORT = "PguPort";
  public const string sKEY_SLAVE = "Slave";
  /// <summary>
  /// sKEY_FDLADDS is "FDLAdds", while sKEY_FDLADDRESS below is "FdlStation"; the two are distinct
  /// keys despite their similar identifiers.
  /// </summary>
  public const string sKEY_FDLADDS = "FDLAdds";
  public const string sKEY_PROFILE = "Profile";
  public const string sKEY_SLOTTIME = "SlotTime";
  public const string sKEY_MAXTSDR = "MaxTsdr";
  public const string sKEY_MINTSDR = "MinTsdr";
  public const string sKEY_QUIETTIME = "QuietTime";
  public const string sKEY_SETUPTIME = "SetupTime";
  public const string sKEY_GAP = "GAP";
  public const string sKEY_HSA = "HSA";
  public const string sKEY_RETRIES = "Retries";

  /// <summary>
  /// These first/last keys use short values in pairs that share a letter prefix and end in First or
  /// Last, for example RFirst/RLast, TFirst/TLast and VFFirst/VFLast.
  /// </summary>
  public const string sKEY_REGISTERSFIRST = "RFirst";
  public const string sKEY_REGISTERSLAST = "RLast";
  public const string sKEY_TEXTSFIRST = "XFirst";
  public const string sKEY_TEXTSLAST = "XLast";
  public const string sKEY_DBFIRST = "DBFirst";
  public const string sKEY_DBLAST = "DBLast";
  public const string sKEY_RAMTEXTSFIRST = "RAMXFirst";
  public const string sKEY_RAMTEXTSLAST = "RAMXLast";
  public const string sKEY_RAMDBFIRST = "RAMDBFirst";
  public const string sKEY_RAMDBLAST = "RAMDBLast";
  public const string sKEY_LASTTIMER = "LastTimer";
  public const string sKEY_TIMERTIMEBASE = "TimerTimebase";
  public const string sKEY_TIMERSFIRST = "TFirst";
  public const string sKEY_TIMERSLAST = "TLast";
  public const string sKEY_COUNTERSFIRST = "CFirst";
  public const string sKEY_COUNTERSLAST = "CLast";
  public const string sKEY_HASVOLATILEFLAGS = "HasVolFlags";
  public const string sKEY_LASTVOLATILEFLAG = "LastVolFlag";
  public const string sKEY_VOLATILEFLAGSFIRST = "VFFirst";
  public const string sKEY_VOLATILEFLAGSLAST = "VFLast";
  public const string sKEY_FLAGSFIRST = "FFirst";
	public const string sKEY_FLAGSLAST = "FLast";
  public const string sKEY_BUILDALLREQUIRED = "BuildAllRequired";

  /// <summary>
  /// Seven keys equal to sKEY_CPU ("Cpu") followed by a digit 0 to 6; for example, sKEY_CPU + 3
  /// equals sKEY_CPU3.
  /// </summary>
  public const string sKEY_CPU0 = "Cpu0";
  public const string sKEY_CPU1 = "Cpu1";
  public const string sKEY_CPU2 = "Cpu2";
  public const string sKEY_CPU3 = "Cpu3";
  public const string sKEY_CPU4 = "Cpu4";
  public const string sKEY_CPU5 = "Cpu5";
  public const string sKEY_CPU6 = "Cpu6";

  public const string sKEY_CHANNEL = "Channel";
  public const string sKEY_AUTOSTATION = "AutoStation";

  public const string sKEY_DEVICENAME = "DeviceName";

  public const string sKEY_FDLADDRESS = "FdlStation";

  public const string sKEY_PHONENUMBER = "PhoneNumber";

  public const string sKEY_PGUMODE = "PguMode";

  /// <summary>
  /// These three values carry a "devConf_" prefix and underscores, unlike the other keys.
  /// </summary>
  public const string sKEY_DEVCONFSBUSSTATION = "devConf_Sbus_Station";
  public const string sKEY_DEVCONFDEVNAME = "devConf_DeviceName";
  public const string sKEY_DEVCONFPROFISTATION = "devConf_Profi_Station";


  public const string sCATPCD_PPP = "PPP";
  /// <summary>
  /// A composite format string, not a plain name: string.Format(sCATPCD_BLUETOOTH, 2) yields
  /// "BT_CONFIG2".
  /// </summary>
  public const string sCATPCD_BLUETOOTH = "BT_CONFIG{0}";
  public const string sKEYPCD_PORTID = "PortID";

  /// <summary>
  /// Codes run consecutively from 0 to 13 with no duplicates, so 14 is the next unused value; 0 and
  /// 1 are the codes named UNKNOWN and NONE.
  /// </summary>
  public const int iPCDMODULE_UNKNOWN = 0;
  public const int iPCDMODULE_NONE = 1;
  public const int iPCDMODULE_PROFISNET = 2;
  public const int iPCDMODULE_TCPIP = 3;
  public const int iPCDMODULE_PCD2F5XX = 4;
  public const int iPCDMODULE_PCD7F75X = 5;
  public const int iPCDMODULE_PCD7F77X = 6;
  public const int iPCDMODULE_PCD7F65X = 7;
  public const int iPCDMODULE_PCD7F80X = 8;
  public const int iPCDMODULE_PCD7F70X = 9;
  public const int iPCDMODULE_PROFISNET2 = 10;
  public const int iPCDMODULE_CAN = 11;
  public const int iPCDMODULE_PROFIBUSDP = 12;
  public const int iPCDMODULE_PCD7F74 = 13;


  public const string sPASSWORD_EMPTY = "00000000";
  public const string sFIRMWAREVERSION_NOT_DEFINED = "0.0.0.1";


  /// <summary>
  /// A single static switch shared by all users of the class; its level can be set in the
  /// application configuration under the name "DevConfConvSwitch", and Trace.WriteLineIf callers
  /// test that level before writing.
  /// </summary>
  public static TraceSwitch ConfConvSwitch = new TraceSwitch( "DevConfConvSwitch", "Device Configuration converter trace switch" );
  } // DCC_Global
}
