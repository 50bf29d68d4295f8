/*
 * Writes the generated assembler source and include files for a classic CPU, and builds the text
 * of the IO configuration DBx. GenerateFiles derives both output paths from the XML data file name
 * and lets ioHandlingDBxBuilder collect the device data. It then writes the source file, whose DBx
 * comes from that builder, and then the include file, whose IO symbols come from the same
 * builder's SymbolList. Each file is written to a temporary path through the shared fileWriter
 * field, closed, and passed to UpdateFile together with the final path. Every Write* helper
 * assumes fileWriter is currently open on the file being produced, so the two file generations
 * must run one after the other.
 */
using System.Collections.Generic;
using ElveRo.PG5.DBBuilder;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.DeviceConfigurationConversion;

namespace ElveRo.PG5.SourceCodeCreater
{
///
/// Summary description for ClassicCpuFilesGenerator.
///
public class ClassicCpuFilesGenerator:CpuFilesGenerator
{
public ClassicCpuFilesGenerator()
{
}
/// <summary>
/// Output names are built from the data file name with "__" prefixed, and the temporary names
/// replace the last extension character with '$'. The include file is generated after the source
/// file, and both rely on the builder data gathered below.
/// </summary>
public override void GenerateFiles(string sXmlDataFilePath,System.Xml.XmlElement xDevice,
ElveRo.PG5.XmlTemplateManager.LanverexObjectManager objectManager)
{
System.IO.FileInfo fileInfo=new System.IO.FileInfo(sXmlDataFilePath);
string sFileName=fileInfo.Name;
string sPath=fileInfo.DirectoryName;
// File paths
//////////////////////////////////////////////////////////////////
// Source file
string sSourceFilePath=sPath+"\\"+LanverexLib.ChangeFileExtension("__"+sFileName,".src");
string sSourceFilePathTemp=sPath+"\\"+LanverexLib.ChangeFileExtension("__"+sFileName,".sr$");
// Must run before either file is generated: GenerateSourceFile writes the DBx this builder holds,
// and WriteSystemSymbolsFromIODefinition reads its SymbolList. The builder receives this
// generator, which can call back into it, for example through CreateOutput.
ioHandlingDBxBuilder.GeneratesData(xDevice,objectManager,this);
// Generate the source file
GenerateSourceFile(xDevice,sSourceFilePath,sSourceFilePathTemp,ioHandlingDBxBuilder);
// Include file
sSourceFilePath=sPath+"\\"+LanverexLib.ChangeFileExtension("__"+sFileName,".inc");
sSourceFilePathTemp=sPath+"\\"+LanverexLib.ChangeFileExtension("__"+sFileName,".in$");
// CPU name is the file name up to its first dot, with spaces turned into underscores. For example,
// "My Cpu.v2.xml" gives "My Cpu" and then "My_Cpu". A name with no dot makes IndexOf return -1,
// and Remove then throws ArgumentOutOfRangeException.
string sCPUName=sFileName.Remove(sFileName.IndexOf('.'));
sCPUName=sCPUName.Replace(' ','_');
// Generate the include file
GenerateIncludeFile(objectManager,xDevice,sCPUName,sSourceFilePath,sSourceFilePathTemp);
}
/// <summary>
/// Creates the DBx which contains all information needed by IOHandlingDBx for entering configured mode
/// </summary>
/// <param name="configuratorVersion"></param>
/// <param name="slotsDescriptionsList"></param>
/// <param name="onboardConfigurationsList"></param>
/// <param name="slotsConfigurationsList"></param>
/// <param name="inputTransferDefinitionsList"></param>
/// <param name="outputTransferDefinitionsList"></param>
/// <param name="xDevice"></param>
/// <param name="dbBuilder"></param>
/// <returns>The text of the DBx</returns>
public override string CreateOutput(DBConfVersion configuratorVersion,
List<DBSourceBuilder> slotsDescriptionsList,
List<DBSourceBuilder> onboardConfigurationsList,
List<DBSourceBuilder> slotsConfigurationsList,
List<DBSourceBuilder> inputTransferDefinitionsList,
List<DBSourceBuilder> outputTransferDefinitionsList,
System.Xml.XmlElement xDevice,
ref DBSourceBuilder dbBuilder)
{
// The incoming dbBuilder is replaced, and through ref the caller receives this new builder. The
// sections below are appended in a fixed order: header, version, onboard configurations, slot
// configurations, area definitions, transfer definitions, configurator settings and slot
// descriptions. Reordering the calls changes the layout of the DBx text.
dbBuilder=new DBSourceBuilder
((uint)SpecialEventParameter.SPEC_EVENT_PARAMETER_RTE_IO_CONFIGURATION_DATA,true,
"IOHandling configuration DBx");
// Creates the DBx header
CreateHeader(dbBuilder);
// Creates the version part
CreateConfiguratorVersion(dbBuilder,configuratorVersion);
// Creates the onboard configurations part
CreateIOOnboardConfiguration(dbBuilder,onboardConfigurationsList);
// Creates the slots configurations part
CreateIOSlotConfiguration(dbBuilder,slotsConfigurationsList);
// Creates the area definition part
CreateIOAreaDefinition(dbBuilder,inputTransferDefinitionsList,outputTransferDefinitionsList);
// Creates the transfer definition part
CreateIOTransferDefinition(dbBuilder,inputTransferDefinitionsList,outputTransferDefinitionsList);
// Creates the settings for the configurator
CreateConfiguratorSettings(dbBuilder,xDevice);
// Creates the slot description
CreateIOSlotDescrition(dbBuilder,slotsDescriptionsList);
// The returned text is whatever the builder has accumulated from the section calls above.
return dbBuilder.GetDb();
}
#region File generation functions
/// <summary>
/// The writer opens the temporary path with append set to false, so any earlier temporary file is
/// overwritten. It must be closed before UpdateFile so that all buffered text is on disk when the
/// final file is compared or replaced.
/// </summary>
private void GenerateSourceFile(System.Xml.XmlElement xDevice,
string sSourceFilePath,string sSourceFilePathTemp,
IOHandlingDBxBuilder ioHandlingDBxBuilder)
{
// Creates the file
fileWriter=new System.IO.StreamWriter(sSourceFilePathTemp,false,
System.Text.Encoding.Default);
// Writes the file header
WriteStartingComments();
// Writes the IOHandlingDBx user variable
WriteIOHandlingDBx(ioHandlingDBxBuilder);
// Writes Open Data Mode initialization
WriteOpenDataModeInitializationInSource();
// Closes the file
fileWriter.Close();
// Modifies the file if it has changed
UpdateFile(sSourceFilePath,sSourceFilePathTemp);
}
/// <summary>
/// The media allocation string is read from DevTool after setting DevTool.xDeviceRoot to xDevice,
/// because DevTool queries run against that shared root. The parsed allocation is then written as
/// public EQU symbols and $AUTO reservations inside a $group __DYNAMICS__ block.
/// </summary>
private void WriteDynamicMediaAllocation(System.Xml.XmlElement xDevice)
{
fileWriter.WriteLine();
// Parses the media allocation
DevTool.xDeviceRoot=xDevice;
string sMediaAllocation=DevTool.GetStringProperty("this","this","mediaallocation","dynamicspace");
ElveRo.PG5.DynamicMediaAllocation.MediasAllocation mediasAllocation=
ElveRo.PG5.DynamicMediaAllocation.MediasAllocation.Parse(sMediaAllocation);
// Writes volatiles partition definition
if(mediasAllocation.HasVolatileFlags.Value)
{
// With LastVolatileFlag 999, this writes __LAST_VOLATILE_FLAG__ EQU 999, and the next statement
// writes __FIRST_NON_VOLATILE_FLAG__ EQU 1000. The upper bound 8191 appears only in the comment
// text.
fileWriter.WriteLine("__LAST_VOLATILE_FLAG__ EQU "+
mediasAllocation.LastVolatileFlag.Value.ToString()+
"\t\t;Flags between 0 and "+mediasAllocation.LastVolatileFlag.Value.ToString()+" are volatile");
fileWriter.WriteLine("PUBL __LAST_VOLATILE_FLAG__");
fileWriter.WriteLine("__FIRST_NON_VOLATILE_FLAG__ EQU "+
(mediasAllocation.LastVolatileFlag.Value+1).ToString()+
"\t;Flags between "+(mediasAllocation.LastVolatileFlag.Value+1).ToString()+
" and 8191 are nonvolatile");
}
else
{
// Without volatile flags the last volatile flag is -1 and the first nonvolatile flag is 0, so code
// using the pair still sees first = last + 1.
fileWriter.WriteLine("__LAST_VOLATILE_FLAG__ EQU -1\t\t;There are no volatile flags");
fileWriter.WriteLine("PUBL __LAST_VOLATILE_FLAG__");
fileWriter.WriteLine("__FIRST_NON_VOLATILE_FLAG__ EQU 0"+
"\t\t;Flags between 0 and 8191 are nonvolatile");
}
// Both flag symbols are made public in either branch; only __LAST_VOLATILE_FLAG__ is published
// inside the branches.
fileWriter.WriteLine("PUBL __FIRST_NON_VOLATILE_FLAG__");
// Writes the $GROUP for dynamic partition
fileWriter.WriteLine("\r\n$group __DYNAMICS__");
// Non volatile areas
WriteDynamicAutoParameter("C","COUNTER",mediasAllocation.Counters.Values);
WriteDynamicAutoParameter("T","TIMER",mediasAllocation.Timers.Values);
WriteDynamicAutoParameter("R","REGISTER",mediasAllocation.Registers.Values);
WriteDynamicAutoParameter("F","FLAG",mediasAllocation.Flags.Values);
WriteDynamicAutoParameter("TEXT","TEXT",mediasAllocation.Texts.Values);
WriteDynamicAutoParameter("DB","DB",mediasAllocation.DataBlocks.Values);
// RAM areas
WriteDynamicAutoParameter("TEXT","RAM_TEXT",mediasAllocation.RAMTexts.Values,true);
WriteDynamicAutoParameter("DB","RAM_DB",mediasAllocation.RAMDataBlocks.Values,true);
fileWriter.WriteLine("$endgroup ;__DYNAMICS__");
}
/// <summary>
/// Shorthand for a non-RAM reservation.
/// </summary>
private void WriteDynamicAutoParameter(string sMediaType,string sMediaName,ElveRo.PG5.DynamicMediaAllocation.Range mediaRange) { WriteDynamicAutoParameter(sMediaType,sMediaName,mediaRange,false); }
private void WriteDynamicAutoParameter(string sMediaType,string sMediaName,
ElveRo.PG5.DynamicMediaAllocation.Range mediaRange,bool bRAM)
{
// The count in brackets is inclusive. A range of 100..199 for "R" writes "$AUTO R 100[100]", and
// with bRAM it writes "$AUTO RAM R 100[100]". The range is then published as __FIRST_REGISTER__
// EQU 100 and __LAST_REGISTER__ EQU 199.
if(bRAM) fileWriter.WriteLine("$AUTO RAM "+sMediaType+" "+mediaRange.FirstValue.ToString()+"["+
(mediaRange.LastValue-mediaRange.FirstValue+1).ToString()+"]");
else fileWriter.WriteLine("$AUTO "+sMediaType+" "+mediaRange.FirstValue.ToString()+"["+
(mediaRange.LastValue-mediaRange.FirstValue+1).ToString()+"]");
fileWriter.WriteLine("__FIRST_"+sMediaName+"__ EQU "+
mediaRange.FirstValue.ToString());
fileWriter.WriteLine("__LAST_"+sMediaName+"__ EQU "+
mediaRange.LastValue.ToString());
fileWriter.WriteLine("PUBL __FIRST_"+sMediaName+"__, __LAST_"+sMediaName+"__");
}
/// <summary>
/// Nothing is written when GetOpenDataModeInfo returns false. Otherwise a $use line pulling in
/// InitODM.src is added for each port whose init is enabled. The timeouts are read but are written
/// only by WriteOpenDataModeInit in the include file.
/// </summary>
private void WriteOpenDataModeInitializationInSource()
{
bool bInit,bInit2;
uint uiTimeout,uiTimeout2;
if(DevTool.GetOpenDataModeInfo(out bInit,out uiTimeout,out bInit2,out uiTimeout2))
{
fileWriter.WriteLine();
fileWriter.WriteLine(";Open Data Mode initialization");
// Port 0
if(bInit) fileWriter.WriteLine("$use _sodm_use, "+"InitODM.src ");
// Port 1
if(bInit2) fileWriter.WriteLine("$use _sodm_use1, "+"InitODM.src ");
fileWriter.WriteLine();
}
}
/// <summary>
/// The write order sets the layout of the include file: header, PCD types, hardware system symbols,
/// IO symbols and Open Data Mode groups. The same temporary-then-UpdateFile pattern as for the
/// source file applies.
/// </summary>
private void GenerateIncludeFile(ElveRo.PG5.XmlTemplateManager.LanverexObjectManager objectManager,
System.Xml.XmlElement xDevice,string sCPUName,string sIncludeFilePath,string sIncludeFilePathTemp)
{
// Creates the file
fileWriter=new System.IO.StreamWriter(sIncludeFilePathTemp,false,
System.Text.Encoding.Default);
// Writes the file header
WriteStartingComments();
// Writes the PCD types
WritePCDTypes(objectManager,fileWriter);
// Writes System symbols from the hardware settings
WriteSystemSymbolsFromHardwareSettings(objectManager,sCPUName);
// Writes System symbols from the IO configuration
WriteSystemSymbolsFromIODefinition();
// Writes the Open Data Mode symbols
WriteOpenDataModeInit();
// Closes the file
fileWriter.Close();
// Modifies the file if it has changed
UpdateFile(sIncludeFilePath,sIncludeFilePathTemp);
}
/// <summary>
/// Writes the timer timebase and the last timer number as plain EQU values.
/// </summary>
private void WriteTimerSettings(ElveRo.PG5.DynamicMediaAllocation.MediasAllocation mediasAllocation)
{
// Timers
fileWriter.WriteLine("__TIME_BASE__\tEQU "+mediasAllocation.TimerTimebase.Value.ToString()+"\t;Timer timebase in ms");
fileWriter.WriteLine("__LAST_TIMER__\tEQU "+mediasAllocation.LastTimer.Value.ToString()+"\t;Last timer number");
}
/// <summary>
/// The project-level S.PRJ.&lt;cpu&gt;.SbusStation line is written before $GROUP S.CPU, so it stays
/// outside that group. Every symbol after it, up to $ENDGROUP, belongs to S.CPU.
/// </summary>
private void WriteSystemSymbolsFromHardwareSettings(ElveRo.PG5.XmlTemplateManager.LanverexObjectManager objectManager,
string sCPUName)
{
// Writes System symbols from the hardware and software settings
fileWriter.WriteLine("\r\n;System symbols");
fileWriter.WriteLine(";from Hardware Settings");
//Write session parameters
// SBusStation
string sSBusStation=DevTool.GetStringProperty("this","this","sbus","sbusstation");
fileWriter.WriteLine("S.PRJ."+GetCPUSymbolName(sCPUName)+
".SbusStation EQU "+sSBusStation+"\t\t;S-Bus station number");
fileWriter.WriteLine("$GROUP S.CPU");
// Process symbols
string sPCDTypeConstant=objectManager.controllerTypeList.GetPCDTypeConstantFromXml(DevTool.GetDeviceName());
// A missing constant is only traced, and no PcdType line is written. The value is reset to an
// empty string so that the StartsWith checks further down do not fail on null.
if(string.IsNullOrEmpty(sPCDTypeConstant))
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceError,
"Error : PcdType constant not set.");
sPCDTypeConstant=string.Empty;
}
else
{
// PcdType refers to another symbol, so a constant "X" produces PcdType EQU __X__.
fileWriter.WriteLine("PcdType EQU __"+sPCDTypeConstant+"__"+
"\t\t;PCD types, see __PCDx_Mxxx__ symbols");
}
//our txt xmls do not have the appropriate optin "new pcd types"
//We'll default it to 0 or 1 depending on the controller type.
string strNtSystemValue = DevTool.GetStringProperty("this","this","system","ntsystem");
// An empty ntsystem property is given a default based on the PCD type constant. Any constant
// starting with "PCD3" or "PCD2_M5", or equal to "PCD2_M480", gives 1. Any other constant,
// including the empty one, gives 0.
if(string.IsNullOrEmpty(strNtSystemValue))
{
//For PCDX3, PCD1.M2 and PCD2.M5 the default is 1. For all others its 0.
if(sPCDTypeConstant.StartsWith("PCD3") || sPCDTypeConstant.StartsWith("PCD2_M5") || sPCDTypeConstant=="PCD2_M480")
{
strNtSystemValue = "1";
}
else
{
strNtSystemValue = "0";
}
}
fileWriter.WriteLine("NT_System EQU "+strNtSystemValue+"\t\t\t\t;1 for new PCD types, 0 for old");
// The CPU number is always written as 0.
fileWriter.WriteLine(@"Cpu EQU 0"+"\t\t\t\t;CPU number");
// PCD3
string sPCDType="0";
// PCD3_System holds the PCD type symbol only for constants starting with "PCD3", and 0 for all
// others. PCD2M5_System below follows the same rule for the "PCD2_M5" prefix.
if(sPCDTypeConstant.StartsWith("PCD3")) sPCDType=@"__"+sPCDTypeConstant+@"__";
fileWriter.WriteLine(@"PCD3_System EQU "+sPCDType+"\t\t\t;PCD3 type, or 0 if not PCD3");
// PCD2M5
string sPCD2M5Type="0";
if(sPCDTypeConstant.StartsWith("PCD2_M5")) sPCD2M5Type=@"__"+sPCDTypeConstant+@"__";
fileWriter.WriteLine(@"PCD2M5_System EQU "+sPCD2M5Type+"\t\t\t;PCD2_M5 type, or 0 if not PCD2_M5");
// This prefix test is case-sensitive against the device name. Only such devices get the port 0
// handshake and XOB 1 symbols.
if(DevTool.GetDeviceName().StartsWith("pcd3m"))
{
fileWriter.WriteLine(@"FullHandshakeOnPort0 EQU "+
DevTool.GetIntProperty("onboardcomms","rs232","serialsbus","fullhandshake").ToString()+
"\t\t;Full RS-232 handshaking on Port 0");
fileWriter.WriteLine(@"Xob1Enable EQU "+DevTool.GetIntProperty("this","this","options","xob1enable").ToString()+
"\t\t\t\t;XOB 1 enabled");
}
// SBus Configurations
if(DevTool.GetBoolProperty("this","this","sbus","sbusenabled"))
{
fileWriter.WriteLine(@"SbusStation EQU "+sSBusStation+"\t\t\t;S-Bus station number");
int iSbusPguPort;
uint uiSbusBaudrate;
string sSbusMode;
// A failed lookup only produces a trace warning. The out values are written anyway, with whatever
// GetSBusInfo assigned to them.
if(!DevTool.GetSBusInfo(out iSbusPguPort,out uiSbusBaudrate,out sSbusMode))
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning,
"Warning : S-Bus info not found.");
}
fileWriter.WriteLine(@"SbusPguPort EQU "+iSbusPguPort.ToString()+"\t\t\t;Serial PGU port number, -1=none");
fileWriter.WriteLine(@"SbusBaudRate EQU "+uiSbusBaudrate.ToString()+"\t\t\t;Serial port baud rate");
fileWriter.WriteLine(@"SbusMode EQU "+XmlToIniTools.GetSBusMode(sSbusMode)+"\t\t\t\t;Serial port mode, 0=Break, 1=Parity, 2=Data");
// The S-Bus locals are reused for the modem port, baud rate and mode, and the return value of this
// call is ignored.
DevTool.GetModemInfo(out iSbusPguPort,out uiSbusBaudrate,out sSbusMode);
fileWriter.WriteLine(@"SbusModemPort EQU "+iSbusPguPort.ToString()+"\t\t\t;Modem port number, -1=none");
fileWriter.WriteLine(@"SbusModemBaudRate EQU "+uiSbusBaudrate.ToString()+"\t\t;Modem baud rate");
fileWriter.WriteLine(@"SbusModemMode EQU "+XmlToIniTools.GetSBusMode(sSbusMode)+"\t\t\t;0=Break, 1=Parity, 2=Data");
}
// The IP symbols are written only when TCP/IP is enabled on the onboard communications.
if(DevTool.GetBoolPropertiesEx("onboardcomms",string.Empty,"tcpip","enabledtcpip"))
{
uint nodeNumber;
uint numChannel;
string IPAddress;
string subNetMask;
string defaultRouter;
bool isSecondIPModuleEnabled;
uint nodeNumber2;
uint numChannel2;
string IPAddress2;
string subNetMask2;
string defaultRouter2;
DevTool.GetIPInfo(out nodeNumber,out numChannel,out IPAddress,out subNetMask,out defaultRouter,
out isSecondIPModuleEnabled,out nodeNumber2,out numChannel2,out IPAddress2,out subNetMask2,out defaultRouter2);
// The node and channel are written before any parsing, so they appear even when the address
// strings are invalid.
fileWriter.WriteLine(@"IPNode EQU "+nodeNumber.ToString()+"\t\t\t\t;IP node number");
fileWriter.WriteLine(@"IPChannel EQU "+numChannel.ToString()+"\t\t\t\t;IP channel number");
System.Net.IPAddress ipAddress;
// The subnet mask and default router are only tried when the IP address parses. Each value that
// fails to parse produces a trace warning, and its EQU line is left out. The ipAddress variable is
// reused for each parse.
if(System.Net.IPAddress.TryParse(IPAddress,out ipAddress))
{
fileWriter.WriteLine(@"IPAddress EQU "+IPAddressToIntHex(ipAddress)+"\t\t;IP address : "+ipAddress.ToString());
if(System.Net.IPAddress.TryParse(subNetMask,out ipAddress))
{
fileWriter.WriteLine(@"IPSubnetMask EQU "+IPAddressToIntHex(ipAddress)+"\t\t;Subnet mask : "+ipAddress.ToString());
}
else
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning,
"Warning : Invalid subnet mask for node "+nodeNumber.ToString()+" : "+subNetMask+".");
}
if(System.Net.IPAddress.TryParse(defaultRouter,out ipAddress))
{
fileWriter.WriteLine(@"IPDefaultRouter EQU "+IPAddressToIntHex(ipAddress)+"\t\t;Default router : "+ipAddress.ToString());
}
else
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning,
"Warning : Invalid default router for node "+nodeNumber.ToString()+" : "+defaultRouter+".");
}
}
else
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning,
"Warning : Unvalid IP address for node "+nodeNumber.ToString()+" : "+IPAddress+".");
}
// The second IP module follows the same pattern with the ...2 symbols: node and channel are always
// written, and the address lines only when they parse.
if(isSecondIPModuleEnabled)
{
fileWriter.WriteLine(@"IPNode2 EQU "+nodeNumber2.ToString()+"\t\t\t\t;IP node number, IP module 2");
fileWriter.WriteLine(@"IPChannel2 EQU "+numChannel2.ToString()+"\t\t\t;IP channel number, IP module 2");
if(System.Net.IPAddress.TryParse(IPAddress2,out ipAddress))
{
fileWriter.WriteLine(@"IPAddress2 EQU "+IPAddressToIntHex(ipAddress)+"\t\t;IP address 2: "+ipAddress.ToString());
if(System.Net.IPAddress.TryParse(subNetMask2,out ipAddress))
{
fileWriter.WriteLine(@"IPSubnetMask2 EQU "+IPAddressToIntHex(ipAddress)+"\t\t;Subnet mask 2: "+ipAddress.ToString());
}
else
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning,
"Warning : Invalid subnet mask for node "+nodeNumber2.ToString()+" : "+subNetMask2+".");
}
if(System.Net.IPAddress.TryParse(defaultRouter2,out ipAddress))
{
fileWriter.WriteLine(@"IPDefaultRouter2 EQU "+IPAddressToIntHex(ipAddress)+"\t\t;Default router 2: "+ipAddress.ToString());
}
else
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning,
"Warning : Invalid default router for node "+nodeNumber2.ToString()+" : "+defaultRouter2+".");
}
}
else
{
System.Diagnostics.Trace.
WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceWarning,
"Warning : Invalid IP address for node "+nodeNumber2.ToString()+" : "+IPAddress2+".");
}
}
}
// End of the global group
fileWriter.WriteLine("$ENDGROUP\t;S.CPU");
}
/// <summary>
/// Symbols carry their media prefix. For example, counters 1000..1599 give FirstDynCounter EQU C
/// 1000 and LastDynCounter EQU C 1599. The volatile flag symbols follow the same -1/0 convention as
/// the source file: with LastVolatileFlag 999, FirstNonvolatileFlag becomes F 1000.
/// </summary>
private void WriteSystemSymbolsFromMediaAllocation(ElveRo.PG5.DynamicMediaAllocation.MediasAllocation
mediasAllocation)
{
fileWriter.WriteLine(";from Software Settings");
// Timers
fileWriter.WriteLine("LastTimer EQU T "+mediasAllocation.LastTimer.Value.ToString()+
"\t\t\t\t\t;Last timer number");
fileWriter.WriteLine("TimerTimebase EQU "+mediasAllocation.TimerTimebase.Value.ToString()+
"\t\t\t\t;Timer timebase in ms");
// Volatiles partition definition
bool bVolatiles=mediasAllocation.HasVolatileFlags.Value;
fileWriter.WriteLine("HasVolatileFlags EQU "+(bVolatiles?"1":"0")+
"\t\t\t\t;1=has volatile Flags");
if(bVolatiles)
{
fileWriter.WriteLine("LastVolatileFlag EQU F "+
mediasAllocation.LastVolatileFlag.Value.ToString()+
"\t\t\t;Flags between 0 and "+mediasAllocation.LastVolatileFlag.Value.ToString()+" are volatile");
fileWriter.WriteLine("FirstNonvolatileFlag EQU F "+
(mediasAllocation.LastVolatileFlag.Value+1).ToString()+
"\t\t;Flags between "+(mediasAllocation.LastVolatileFlag.Value+1).ToString()+
" and 8191 are volatile");
}
else
{
// With no volatile flags, LastVolatileFlag is a bare -1 with no F prefix, while
// FirstNonvolatileFlag is F 0.
fileWriter.WriteLine("LastVolatileFlag EQU -1"+
"\t\t\t\t;There are no volatile Flags");
fileWriter.WriteLine("FirstNonvolatileFlag EQU F 0"+
"\t\t;Flags between 0 and 8191 are nonvolatile");
}
// Non volatile areas
fileWriter.WriteLine("FirstDynCounter EQU C "+
mediasAllocation.Counters.Values.FirstValue.ToString()+
"\t\t\t;First dynamic Counter address");
fileWriter.WriteLine("LastDynCounter EQU C "+
mediasAllocation.Counters.Values.LastValue.ToString()+
"\t\t\t;Last dynamic Counter address");
fileWriter.WriteLine("FirstDynTimer EQU T "+
mediasAllocation.Timers.Values.FirstValue.ToString()+
"\t\t\t\t;First dynamic Timer address");
fileWriter.WriteLine("LastDynTimer EQU T "+
mediasAllocation.Timers.Values.LastValue.ToString()+
"\t\t\t\t;Last dynamic Timer address");
fileWriter.WriteLine("FirstDynRegister EQU R "+
mediasAllocation.Registers.Values.FirstValue.ToString()+
"\t\t\t;First dynamic Register address");
fileWriter.WriteLine("LastDynRegister EQU R "+
mediasAllocation.Registers.Values.LastValue.ToString()+
"\t\t\t;Last dynamic Register address");
fileWriter.WriteLine("FirstDynFlag EQU F "+
mediasAllocation.Flags.Values.FirstValue.ToString()+
"\t\t\t\t;First dynamic Flag address");
fileWriter.WriteLine("LastDynFlag EQU F "+
mediasAllocation.Flags.Values.LastValue.ToString()+
"\t\t\t\t;Last dynamic Flag address");
fileWriter.WriteLine("FirstDynText EQU TEXT "+
mediasAllocation.Texts.Values.FirstValue.ToString()+
"\t\t\t;First dynamic Text address");
fileWriter.WriteLine("LastDynText EQU TEXT "+
mediasAllocation.Texts.Values.LastValue.ToString()+
"\t\t\t;Last dynamic Text address");
fileWriter.WriteLine("FirstDynDB EQU DB "+
mediasAllocation.DataBlocks.Values.FirstValue.ToString()+
"\t\t\t\t;First dynamic DB address");
fileWriter.WriteLine("LastDynDB EQU DB "+
mediasAllocation.DataBlocks.Values.LastValue.ToString()+
"\t\t\t\t;Last dynamic DB address");
// RAM areas
fileWriter.WriteLine("FirstDynRamText EQU RAM TEXT "+
mediasAllocation.RAMTexts.Values.FirstValue.ToString()+
"\t;First dynamic RAM Text address");
fileWriter.WriteLine("LastDynRamText EQU RAM TEXT "+
mediasAllocation.RAMTexts.Values.LastValue.ToString()+
"\t;Last dynamic RAM Text address");
fileWriter.WriteLine("FirstDynRamDB EQU RAM DB "+
mediasAllocation.RAMDataBlocks.Values.FirstValue.ToString()+
"\t\t;First dynamic RAM DB address");
fileWriter.WriteLine("LastDynRamDB EQU RAM DB "+
mediasAllocation.RAMDataBlocks.Values.LastValue.ToString()+
"\t\t;Last dynamic RAM DB address");
}
/// <summary>
/// A null or empty symbol list only produces an info trace, and nothing is written, not even the
/// section comment.
/// </summary>
private void WriteSystemSymbolsFromIODefinition()
{
// Writes the symbol declaration
System.Collections.Generic.List<ElveRo.PG5.SymbolDefinitionBuilder.SymbolDefinition> symbolList=
ioHandlingDBxBuilder.SymbolList;
if(symbolList==null || symbolList.Count==0)
{
System.Diagnostics.Trace.WriteLineIf(SCC_Global.SourceCodeCreaterSwitch.TraceInfo,
"Info : IO symbol list not defined or empty.");
return;
}
fileWriter.WriteLine();
fileWriter.WriteLine(";System symbols from IO definition");
foreach(ElveRo.PG5.SymbolDefinitionBuilder.SymbolDefinition symbolDefinition in symbolList)
{
// A $ATTR TAGS line is written directly before a declaration only when that symbol has tags.
if(symbolDefinition.Tags!=null)
{
fileWriter.WriteLine("$ATTR TAGS="+symbolDefinition.Tags);
}
fileWriter.WriteLine(symbolDefinition.GetSymbolDeclaration());
}
}
/// <summary>
/// The S.ODM group is written whenever Open Data Mode info is available, with Initialized set to 1
/// or 0 for port 0. ReadTimeout is written only when initialization is enabled. The S.ODM1 group
/// for the second port is written only when its init is enabled. Both groups use the same symbol
/// names and are told apart by the group name.
/// </summary>
private void WriteOpenDataModeInit()
{
bool bInit,bInit2;
uint uiTimeout,uiTimeout2;
if(DevTool.GetOpenDataModeInfo(out bInit,out uiTimeout,out bInit2,out uiTimeout2))
{
fileWriter.WriteLine();
fileWriter.WriteLine(";System symbols for Open Data Mode");
fileWriter.WriteLine("$GROUP S.ODM");
// Port 0
if(bInit)
{
fileWriter.WriteLine(@"Initialized EQU 1 "+
"   ;ODM Init has been activated in SPM");
fileWriter.WriteLine(@"ReadTimeout EQU "+uiTimeout.ToString()+
"  ;Telegram reading timeout");
}
else
{
fileWriter.WriteLine(@"Initialized EQU 0"+
"    ;ODM Init has not been activated in SPM");
}
fileWriter.WriteLine("$ENDGROUP"+
"        ;S.ODM");
// Port 1
if(bInit2)
{
fileWriter.WriteLine();
fileWriter.WriteLine(";System symbols for Open Data Mode on slot B1");
fileWriter.WriteLine("$GROUP S.ODM1");
fileWriter.WriteLine(@"Initialized EQU 1 "+
"   ;ODM Init has been activated in SPM");
fileWriter.WriteLine(@"ReadTimeout EQU "+uiTimeout2.ToString()+
"  ;Telegram reading timeout");
fileWriter.WriteLine("$ENDGROUP"+
"        ;S.ODM1");
fileWriter.WriteLine();
}
}
}
#endregion
}
}
