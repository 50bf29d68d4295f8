using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace ElveRo.SCommWrapper
{
    /// <summary>
    /// The CSComm class provides a wrapper for SCommDll
    /// </summary>
    [ProgId ("Lanverex.SComm.Api")]
    [Guid("1e9e632c-56d2-4348-aa6a-0f4a90f506c9")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CSComm : ISComm
    {   
        readonly static int DLL = 0;
        readonly static int USR = 1;

        readonly static int CSIDL_COMMON_APPDATA    = 0x0023;
        readonly static int CSIDL_COMMON_DOCUMENTS = 0x002e;
        readonly static int CSIDL_LOCAL_APPDATA    = 0x001c;
        readonly static int SHGFP_TYPE_CURRENT  = 0;

        private LP_Pcd68000ToUser m_Pcd68000ToUser;
        private LP_PcdAToFFP m_PcdAToFFP;
        private LP_PcdBDataDelete m_PcdBDataDelete;
        private LP_PcdBDataSize m_PcdBDataSize;
        private LP_PcdBDnld m_PcdBDnld;
        private LP_PcdBDnldChgEnd m_PcdBDnldChgEnd;
        private LP_PcdBreakpoint m_PcdBreakpoint;
        private LP_PcdBuesDownload m_PcdBuesDownload;
        private LP_PcdBuesExecSql m_PcdBuesExecSql;
        private LP_PcdBuesFreeSql m_PcdBuesFreeSql;
        private LP_PcdBuesSendFrame m_PcdBuesSendFrame;
        private LP_PcdBuesSpecial m_PcdBuesSpecial;
        private LP_PcdBuesSqlCmd m_PcdBuesSqlCmd;
        private LP_PcdChangeBlock m_PcdChangeBlock;
        private LP_PcdChangeBlockEx m_PcdChangeBlockEx;
        private LP_PcdChannelList m_PcdChannelList;
        private LP_PcdChannelListEx m_PcdChannelListEx;
        private LP_PcdCheckInternalData m_PcdCheckInternalData;
        private LP_PcdCheckRun m_PcdCheckRun;
        private LP_PcdClear m_PcdClear;
        private LP_PcdClearDB m_PcdClearDB;
        private LP_PcdClearText m_PcdClearText;
        private LP_PcdCloseStatusWindow m_PcdCloseStatusWindow;
        private LP_PcdComClose m_PcdComClose;
        private LP_PcdComLock m_PcdComLock;
        private LP_PcdComOpen m_PcdComOpen;
        private LP_PcdComUnloadDrv m_PcdComUnloadDrv;
        private LP_PcdComUnlock m_PcdComUnlock;
        private LP_PcdCompare m_PcdCompare;
        private LP_PcdConnect m_PcdConnect;
        private LP_PcdConnectChannel m_PcdConnectChannel;
        private LP_PcdConnectEx m_PcdConnectEx;
        private LP_PcdConnectionDialog m_PcdConnectionDialog;
        private LP_PcdConnectionDialogEx m_PcdConnectionDialogEx;
        private LP_PcdConnectionDialogEx2 m_PcdConnectionDialogEx2;
        private LP_PcdDelete m_PcdDelete;
        private LP_PcdDeleteLine m_PcdDeleteLine;
        private LP_PcdDialDialog m_PcdDialDialog;
        private LP_PcdDisconnectChannel m_PcdDisconnectChannel;
        private LP_PcdDllVersion m_PcdDllVersion;
        private LP_PcdCopyToFlash m_PcdCopyToFlash;
        private LP_PcdDownload m_PcdDownload;
        private LP_PcdDownloadBlock m_PcdDownloadBlock;
        private LP_PcdDrvVersion m_PcdDrvVersion;
        private LP_PcdEnterPassword m_PcdEnterPassword;
        private LP_PcdExecute m_PcdExecute;
        private LP_PcdExecuteXob m_PcdExecuteXob;
        private LP_PcdExitInterface m_PcdExitInterface;
        private LP_PcdExtHdrOk m_PcdExtHdrOk;
        private LP_PcdFBDataDelete m_PcdFBDataDelete;
        private LP_PcdFBDataSize m_PcdFBDataSize;
        private LP_PcdFFPToA m_PcdFFPToA;
        private LP_PcdFFPToIEEE m_PcdFFPToIEEE;
        private LP_PcdFlashErase m_PcdFlashErase;
        private LP_PcdFlashcard m_PcdFlashcard;
        private LP_PcdFwDownload m_PcdFwDownload;
        private LP_PcdFwDownloadData m_PcdFwDownloadData;
        private LP_PcdGetBaudrateName m_PcdGetBaudrateName;
        private LP_PcdGetChannel m_PcdGetChannel;
        private LP_PcdGetChannelList m_PcdGetChannelList;
        private LP_PcdGetChannelSetup m_PcdGetChannelSetup;
        private LP_PcdGetChannelSetupEx m_PcdGetChannelSetupEx;
        private LP_PcdGetComStatistics m_PcdGetComStatistics;
        private LP_PcdGetComStatus m_PcdGetComStatus;
        private LP_PcdGetComStatusString m_PcdGetComStatusString;
        private LP_PcdGetDiagnostics m_PcdGetDiagnostics;
        private LP_PcdGetFwFeatures m_PcdGetFwFeatures;
        private LP_PcdGetInternalData m_PcdGetInternalData;
        private LP_PcdGetOpenData m_PcdGetOpenData;
        private LP_PcdGetPassword m_PcdGetPassword;
        private LP_PcdGetPortName m_PcdGetPortName;
        private LP_PcdGetProtocolName m_PcdGetProtocolName;
        private LP_PcdHangup m_PcdHangup;
        private LP_PcdIEEEToFFP m_PcdIEEEToFFP;
        private LP_PcdInitInterface m_PcdInitInterface;
        private LP_PcdInsertLine m_PcdInsertLine;
        private LP_PcdMakeDB m_PcdMakeDB;
        private LP_PcdMakeText m_PcdMakeText;
        private LP_PcdMessage m_PcdMessage;
        private LP_PcdMessageBox m_PcdMessageBox;
        private LP_PcdModified m_PcdModified;
        private LP_PcdMultiMedia m_PcdMultiMedia;
        private LP_PcdPhonebookDialog m_PcdPhonebookDialog;
        private LP_PcdPoll m_PcdPoll;
        private LP_PcdRDBData m_PcdRDBData;
        private LP_PcdRDBDataStream m_PcdRDBDataStream;
        private LP_PcdRDFBData m_PcdRDFBData;
        private LP_PcdRDFBDataStream m_PcdRDFBDataStream;
        private LP_PcdRWBlock m_PcdRWBlock;
        private LP_PcdRawXmit m_PcdRawXmit;
        private LP_PcdRdAccu m_PcdRdAccu;
        private LP_PcdRdActiveTRs m_PcdRdActiveTRs;
        private LP_PcdRdBlockAddress m_PcdRdBlockAddress;
        private LP_PcdRdBlockSize m_PcdRdBlockSize;
        private LP_PcdRdByte m_PcdRdByte;
        private LP_PcdRdCallStack m_PcdRdCallStack;
        private LP_PcdRdChanSetupFromIni m_PcdRdChanSetupFromIni;
        private LP_PcdRdChanSetupFromIniEx m_PcdRdChanSetupFromIniEx;
        private LP_PcdRdClock m_PcdRdClock;
        private LP_PcdRdConnectedCpu m_PcdRdConnectedCpu;
        private LP_PcdRdCurrentBlock m_PcdRdCurrentBlock;
        private LP_PcdRdDB m_PcdRdDB;
        private LP_PcdRdDBBytes m_PcdRdDBBytes;
        private LP_PcdRdDBItem m_PcdRdDBItem;
        private LP_PcdRdDBX m_PcdRdDBX;
        private LP_PcdRdDispReg m_PcdRdDispReg;
        private LP_PcdRdEEPROM m_PcdRdEEPROM;
        private LP_PcdRdExtHeader m_PcdRdExtHeader;
        private LP_PcdRdExtHeader2 m_PcdRdExtHeader2;
        private LP_PcdRdExtMap m_PcdRdExtMap;
        private LP_PcdRdFWVersions m_PcdRdFWVersions;
        private LP_PcdRdHalt m_PcdRdHalt;
        private LP_PcdRdHeader m_PcdRdHeader;
        private LP_PcdRdHistory m_PcdRdHistory;
        private LP_PcdRdIOF m_PcdRdIOF;
        private LP_PcdRdIP m_PcdRdIP;
        private LP_PcdRdIndex m_PcdRdIndex;
        private LP_PcdRdLAN m_PcdRdLAN;
        private LP_PcdRdMemory m_PcdRdMemory;
        private LP_PcdRdMemoryMap m_PcdRdMemoryMap;
        private LP_PcdRdP1Password m_PcdRdP1Password;
        private LP_PcdRdP8Version m_PcdRdP8Version;
        private LP_PcdRdParameter m_PcdRdParameter;
        private LP_PcdRdProgram m_PcdRdProgram;
        private LP_PcdRdRTC m_PcdRdRTC;
        private LP_PcdRdSbusData m_PcdRdSbusData;
        private LP_PcdRdStation m_PcdRdStation;
        private LP_PcdRdStatus m_PcdRdStatus;
        private LP_PcdRdSystemBuffer m_PcdRdSystemBuffer;
        private LP_PcdRdSystemInfo m_PcdRdSystemInfo;
        private LP_PcdRdTaskData m_PcdRdTaskData;
        private LP_PcdRdTempFlag m_PcdRdTempFlag;
        private LP_PcdRdTempReg m_PcdRdTempReg;
        private LP_PcdRdText m_PcdRdText;
        private LP_PcdRdTextChar m_PcdRdTextChar;
        private LP_PcdRdTextType m_PcdRdTextType;
        private LP_PcdRdVersion m_PcdRdVersion;
        private LP_PcdReadOpendata m_PcdReadOpendata;
        private LP_PcdRestart m_PcdRestart;
        private LP_PcdRun m_PcdRun;
        private LP_PcdSelectCpu m_PcdSelectCpu;
        private LP_PcdSetChannel m_PcdSetChannel;
        private LP_PcdSetClockDialog m_PcdSetClockDialog;
        private LP_PcdSetNoClearOutputs m_PcdSetNoClearOutputs;
        private LP_PcdSetParentWnd m_PcdSetParentWnd;
        private LP_PcdSetStation m_PcdSetStation;
        private LP_PcdSetStationEx m_PcdSetStationEx;
        private LP_PcdSetStepMode m_PcdSetStepMode;
        private LP_PcdSingleStep m_PcdSingleStep;
        private LP_PcdStatusDialog m_PcdStatusDialog;
        private LP_PcdStop m_PcdStop;
        private LP_PcdSyncTrace m_PcdSyncTrace;
        private LP_PcdTestP800 m_PcdTestP800;
        private LP_PcdUpload m_PcdUpload;
        private LP_PcdWRBData m_PcdWRBData;
        private LP_PcdWRBDataStream m_PcdWRBDataStream;
        private LP_PcdWRFBData m_PcdWRFBData;
        private LP_PcdWRFBDataStream m_PcdWRFBDataStream;
        private LP_PcdWebServerSComm m_PcdWebServerSComm;
        private LP_PcdWrAccu m_PcdWrAccu;
        private LP_PcdWrAllocation m_PcdWrAllocation;
        private LP_PcdWrByte m_PcdWrByte;
        private LP_PcdWrChanSetupToIni m_PcdWrChanSetupToIni;
        private LP_PcdWrClock m_PcdWrClock;
        private LP_PcdWrDB m_PcdWrDB;
        private LP_PcdWrDBBytes m_PcdWrDBBytes;
        private LP_PcdWrDBItem m_PcdWrDBItem;
        private LP_PcdWrEEPROM m_PcdWrEEPROM;
        private LP_PcdWrExtHeader m_PcdWrExtHeader;
        private LP_PcdWrExtHeader2 m_PcdWrExtHeader2;
        private LP_PcdWrExtMap m_PcdWrExtMap;
        private LP_PcdWrHeader m_PcdWrHeader;
        private LP_PcdWrIP m_PcdWrIP;
        private LP_PcdWrIndex m_PcdWrIndex;
        private LP_PcdWrMemory m_PcdWrMemory;
        private LP_PcdWrOF m_PcdWrOF;
        private LP_PcdWrP1Password m_PcdWrP1Password;
        private LP_PcdWrPassword m_PcdWrPassword;
        private LP_PcdWrPasswordDw m_PcdWrPasswordDw;
        private LP_PcdWrProgram m_PcdWrProgram;
        private LP_PcdWrRTC m_PcdWrRTC;
        private LP_PcdWrSbusData m_PcdWrSbusData;
        private LP_PcdWrStation m_PcdWrStation;
        private LP_PcdWrSystemBuffer m_PcdWrSystemBuffer;
        private LP_PcdWrTaskData m_PcdWrTaskData;
        private LP_PcdWrTempFlag m_PcdWrTempFlag;
        private LP_PcdWrTempReg m_PcdWrTempReg;
        private LP_PcdWrText m_PcdWrText;
        private LP_PcdWrTextChar m_PcdWrTextChar;
        private LP_PcdWriteOpendata m_PcdWriteOpendata;
        private LP_RWPCDBLOCK_NOTIFY m_RWPCDBLOCK_NOTIFY;

        private static IntPtr[] m_hModule;
        private static string[] dllNames;
        private static string dllPath;
        private string m_currentFunctionName;

        [DllImport("shell32.dll")]
        static extern uint SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);

        [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true)]
        static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, [Out] StringBuilder lpReturnString, int nSize, string lpFilename); 

        [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError=true)]
        static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]        
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PathIsRoot(String path);

        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]        
        public static extern bool PathCombine(StringBuilder outPath, String file1, String file2);

        /// <summary>
        /// The Pcd68000ToUser function converts from a linear Motorola 68000 address to a Lanverex PCD address.
        /// </summary>
        public string Pcd68000ToUser(uint PcdConn, uint Address)
        {
            StringBuilder lpS = new StringBuilder(11);
            PStatus( "Pcd68000ToUser", Helper<LP_Pcd68000ToUser>("Pcd68000ToUser", ref m_Pcd68000ToUser, DLL).Invoke(PcdConn,Address,lpS));
            return lpS.ToString();
        }


        /// <summary>
        /// The PcdAToFFP function converts a string representing a floating-point number into a Lanverex four-byte internal floating-point format.
        /// </summary>
        public uint PcdAToFFP(string lpAscii,ref int lpStatus)
        {
            return Helper<LP_PcdAToFFP>("PcdAToFFP", ref m_PcdAToFFP, DLL).Invoke(lpAscii,ref lpStatus);
        }


        /// <summary>
        /// The PcdBDataDelete function deletes a block.
        /// </summary>
        public void PcdBDataDelete(uint PcdConn,uint blockType,uint blockNumber,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdBDataDelete", Helper<LP_PcdBDataDelete>("PcdBDataDelete", ref m_PcdBDataDelete, USR).Invoke(PcdConn,blockType,blockNumber,cookie,notify));
        }


        /// <summary>
        /// The PcdBDataSize function retrieves the size and CRC of a specific block.
        /// </summary>
        public void PcdBDataSize(uint PcdConn,uint blockType,uint blockNumber,ref uint lpSize,ref uint lpCrc32)
        {
            PStatus( "PcdBDataSize", Helper<LP_PcdBDataSize>("PcdBDataSize", ref m_PcdBDataSize, USR).Invoke(PcdConn,blockType,blockNumber,ref lpSize,ref lpCrc32));
        }


        /// <summary>
        /// The PcdBDnld function retrieves the download progress for the specified download command. This function is typically called from a general poll-thread when the user does not need to block while a function is being executed.
        /// </summary>
        public void PcdBDnld(uint PcdConn,uint command,uint option,ref uint status,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdBDnld", Helper<LP_PcdBDnld>("PcdBDnld", ref m_PcdBDnld, USR).Invoke(PcdConn,command,option,ref status,cookie,notify));
        }


        /// <summary>
        /// Changes multiple blocks at a time
        /// </summary>
        public void PcdBDnldChgEnd(uint PcdConn,uint count,ref tagDNLDBLOCKINFO lpBlockInfo,ref uint status,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdBDnldChgEnd", Helper<LP_PcdBDnldChgEnd>("PcdBDnldChgEnd", ref m_PcdBDnldChgEnd, USR).Invoke(PcdConn,count,ref lpBlockInfo,ref status,cookie,notify));
        }


        /// <summary>
        /// This function is used to create a user defined dialog for the PcdStatusDialog call-back function. When the PCD is stopp
        /// </summary>
        public void PcdBreakpoint(uint PcdConn,ref tagPCDBREAKPOINT lpBkpt)
        {
            PStatus( "PcdBreakpoint", Helper<LP_PcdBreakpoint>("PcdBreakpoint", ref m_PcdBreakpoint, DLL).Invoke(PcdConn,ref lpBkpt));
        }


        /// <summary>
        /// Downloads PG5, firmware or library modules to a station
        /// </summary>
        public void PcdBuesDownload(uint PcdConn,uint Flags,string lpPcdInfo,uint PcdInfoVs,string lpszPcdFileName,uint PcdFileNameVs,string lpszFwBuFileName,uint FwBuFileVs,string lpszFwIsFileName,uint FwIsFileNameVs,string lpszOutputFileName,ref uint ErrorCode,StringBuilder lpszError,uint ErrorSize,IntPtr hCallbackWnd)
        {
            PStatus( "PcdBuesDownload", Helper<LP_PcdBuesDownload>("PcdBuesDownload", ref m_PcdBuesDownload, USR).Invoke(PcdConn,Flags,lpPcdInfo,PcdInfoVs,lpszPcdFileName,PcdFileNameVs,lpszFwBuFileName,FwBuFileVs,lpszFwIsFileName,FwIsFileNameVs,lpszOutputFileName,ref ErrorCode,lpszError,ErrorSize,hCallbackWnd));
        }


        /// <summary>
        /// The PcdBuesExecSql function executes a SQL command on the PCD if Sql has been initialized
        /// </summary>
        public void PcdBuesExecSql(uint PcdConn,string lpszSqlCmd,ref IntPtr pSqlResult,ref uint lpSqlResultSize,ref uint lpErrorCode,ref IntPtr pError,ref uint lpErrorSize)
        {
            PStatus( "PcdBuesExecSql", Helper<LP_PcdBuesExecSql>("PcdBuesExecSql", ref m_PcdBuesExecSql, USR).Invoke(PcdConn,lpszSqlCmd,ref pSqlResult,ref lpSqlResultSize,ref lpErrorCode,ref pError,ref lpErrorSize));
        }


        /// <summary>
        /// The PcdBuesFreeSql function frees resources allocated by the PcdBuesExecSql function.
        /// </summary>
        public void PcdBuesFreeSql(StringBuilder lpszSqlResult,StringBuilder lpszError)
        {
            PStatus( "PcdBuesFreeSql", Helper<LP_PcdBuesFreeSql>("PcdBuesFreeSql", ref m_PcdBuesFreeSql, USR).Invoke(lpszSqlResult,lpszError));
        }


        /// <summary>
        /// The PcdBuesSendFrame function sends a frame to the PCD and waits for the response.
        /// </summary>
        public void PcdBuesSendFrame(uint PcdConn,uint Flags,uint SrcCnt,string lpSrc,ref uint DstCnt,ref byte lpDst)
        {
            PStatus( "PcdBuesSendFrame", Helper<LP_PcdBuesSendFrame>("PcdBuesSendFrame", ref m_PcdBuesSendFrame, USR).Invoke(PcdConn,Flags,SrcCnt,lpSrc,ref DstCnt,ref lpDst));
        }


        /// <summary>
        /// The PcdBuesSpecial function sends special commands to the PCD (threaded version)
        /// </summary>
        public void PcdBuesSpecial(uint PcdConn,uint Command)
        {
            PStatus( "PcdBuesSpecial", Helper<LP_PcdBuesSpecial>("PcdBuesSpecial", ref m_PcdBuesSpecial, USR).Invoke(PcdConn,Command));
        }


        /// <summary>
        /// Issues a database or system command on behalf of a foreign connection
        /// </summary>
        public void PcdBuesSqlCmd(uint PcdConn,uint Command)
        {
            PStatus( "PcdBuesSqlCmd", Helper<LP_PcdBuesSqlCmd>("PcdBuesSqlCmd", ref m_PcdBuesSqlCmd, USR).Invoke(PcdConn,Command));
        }


        /// <summary>
        /// The PcdChangeBlock function changes the instruction pointer to a specified block-type and -number and to a specified address.
        /// </summary>
        public void PcdChangeBlock(uint PcdConn,uint BlockType,uint BlockNumber,uint Address)
        {
            PStatus( "PcdChangeBlock", Helper<LP_PcdChangeBlock>("PcdChangeBlock", ref m_PcdChangeBlock, DLL).Invoke(PcdConn,BlockType,BlockNumber,Address));
        }


        /// <summary>
        /// changes multiple blocks at a time
        /// </summary>
        public void PcdChangeBlockEx(uint PcdConn,uint command,uint timeout,uint blockCount,ref tagPCDMULTIBLOCKADDRESS block,ref uint lpResult)
        {
            PStatus( "PcdChangeBlockEx", Helper<LP_PcdChangeBlockEx>("PcdChangeBlockEx", ref m_PcdChangeBlockEx, DLL).Invoke(PcdConn,command,timeout,blockCount,ref block,ref lpResult));
        }


        /// <summary>
        /// This function is used to list the baudrate or protocol attribute for a communication device.
        /// </summary>
        public void PcdChannelList(IntPtr hParentWnd,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdChannelList", Helper<LP_PcdChannelList>("PcdChannelList", ref m_PcdChannelList, USR).Invoke(hParentWnd,ref lpOpenData));
        }


        /// <summary>
        /// This function is used to list the baudrate or protocol attribute for a communication device.
        /// </summary>
        public void PcdChannelListEx(IntPtr hParentWnd,string chanIniFileName,uint dwFlags,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdChannelListEx", Helper<LP_PcdChannelListEx>("PcdChannelListEx", ref m_PcdChannelListEx, USR).Invoke(hParentWnd,chanIniFileName,dwFlags,ref lpOpenData));
        }


        /// <summary>
        /// This function retrieves 12 bytes of CPU status information from the CPU. This information is part of an interval which starts with the un-defined flags and ends with the cycle-time.
        /// </summary>
        public void PcdCheckInternalData(uint PcdConn,uint nLevel,ref tagPCDINTERNALDATA lpInternalData)
        {
            PStatus( "PcdCheckInternalData", Helper<LP_PcdCheckInternalData>("PcdCheckInternalData", ref m_PcdCheckInternalData, DLL).Invoke(PcdConn,nLevel,ref lpInternalData));
        }


        /// <summary>
        /// The PcdCheckRun function determines whether a PCD is running.
        /// </summary>
        public void PcdCheckRun(uint PcdConn,ref int lpCpuRun)
        {
            PStatus( "PcdCheckRun", Helper<LP_PcdCheckRun>("PcdCheckRun", ref m_PcdCheckRun, DLL).Invoke(PcdConn,ref lpCpuRun));
        }
        public bool PcdCheckRun (uint PcdConn)
        {
            int cpuRun = 0;
            this.PcdCheckRun(PcdConn, ref cpuRun);
            return Convert.ToBoolean(cpuRun);
        }

        /// <summary>
        /// The PcdClear function clears data blocks from the PCD.
        /// </summary>
        public void PcdClear(uint PcdConn,uint Type)
        {
            PStatus( "PcdClear", Helper<LP_PcdClear>("PcdClear", ref m_PcdClear, DLL).Invoke(PcdConn,Type));
        }


        /// <summary>
        /// The PcdClearDB function clears the specified data block from PCD.
        /// </summary>
        public void PcdClearDB(uint PcdConn,uint Number)
        {
            PStatus( "PcdClearDB", Helper<LP_PcdClearDB>("PcdClearDB", ref m_PcdClearDB, DLL).Invoke(PcdConn,Number));
        }


        /// <summary>
        /// The PcdClearText function clears and frees the specified text from PCD memory
        /// </summary>
        public void PcdClearText(uint PcdConn,uint Number)
        {
            PStatus( "PcdClearText", Helper<LP_PcdClearText>("PcdClearText", ref m_PcdClearText, DLL).Invoke(PcdConn,Number));
        }


        /// <summary>
        /// The PcdCloseStatusWindow closes the status dialog.
        /// </summary>
        public void PcdCloseStatusWindow(IntPtr hStatusWnd)
        {
            Helper<LP_PcdCloseStatusWindow>("PcdCloseStatusWindow", ref m_PcdCloseStatusWindow, USR).Invoke(hStatusWnd);
        }


        /// <summary>
        /// The PcdComClose function closes the currently open communications device.
        /// </summary>
        public void PcdComClose(uint PcdConn,uint wFlags,IntPtr hCallbackWnd)
        {
            PStatus( "PcdComClose", Helper<LP_PcdComClose>("PcdComClose", ref m_PcdComClose, DLL).Invoke(PcdConn,wFlags,hCallbackWnd));
        }


        /// <summary>
        /// The PcdComLock function locks the connection so that only the caller can access the PCD.
        /// </summary>
        public void PcdComLock(uint PcdConn)
        {
            PStatus( "PcdComLock", Helper<LP_PcdComLock>("PcdComLock", ref m_PcdComLock, DLL).Invoke(PcdConn));
        }


        /// <summary>
        /// The PcdComOpen function opens a communications port and initializes it according to the specified parameters.
        /// </summary>
        public void PcdComOpen(ref uint lpPcdConn,ref tagPCDOPENDATA lpOpenData,uint wFlags,IntPtr hCallbackWnd)
        {
            PStatus( "PcdComOpen", Helper<LP_PcdComOpen>("PcdComOpen", ref m_PcdComOpen, DLL).Invoke(ref lpPcdConn,ref lpOpenData,wFlags,hCallbackWnd));
        }


        /// <summary>
        /// This function unloads the RAS device driver.
        /// </summary>
        public void PcdComUnloadDrv(bool bUnloadOnLastClose)
        {
            Helper<LP_PcdComUnloadDrv>("PcdComUnloadDrv", ref m_PcdComUnloadDrv, DLL).Invoke(bUnloadOnLastClose);
        }


        /// <summary>
        /// The PcdComUnlock function unlocks the current connection.
        /// </summary>
        public void PcdComUnlock(uint PcdConn)
        {
            PStatus( "PcdComUnlock", Helper<LP_PcdComUnlock>("PcdComUnlock", ref m_PcdComUnlock, DLL).Invoke(PcdConn));
        }


        /// <summary>
        /// The PcdCompare function compares the specified file with the image in PCD.
        /// </summary>
        public void PcdCompare(uint PcdConn,uint Cpu,string lpszFileName)
        {
            PStatus( "PcdCompare", Helper<LP_PcdCompare>("PcdCompare", ref m_PcdCompare, USR).Invoke(PcdConn,Cpu,lpszFileName));
        }


        /// <summary>
        /// The PcdConnect function is used to connect to a specified PCD station.
        /// </summary>
        public void PcdConnect(uint PcdConn,uint Cpu,uint Station,bool bGetPassword)
        {
            PStatus( "PcdConnect", Helper<LP_PcdConnect>("PcdConnect", ref m_PcdConnect, DLL).Invoke(PcdConn,Cpu,Station,bGetPassword));
        }


        /// <summary>
        /// This function connects to a communication device (channel) and initializes it according to the specified parameters
        /// </summary>
        public void PcdConnectChannel(ref uint lpPcdConn,ref tagPCDOPENDATA lpOpenData,uint dwFlags,IntPtr hCallbackWnd)
        {
            PStatus( "PcdConnectChannel", Helper<LP_PcdConnectChannel>("PcdConnectChannel", ref m_PcdConnectChannel, DLL).Invoke(ref lpPcdConn,ref lpOpenData,dwFlags,hCallbackWnd));
        }


        /// <summary>
        /// The PcdConnectEx function is used to connect to a pair of specified PCD stations.
        /// </summary>
        public void PcdConnectEx(uint PcdConn,uint Cpu,uint Station,string ExtraStation,bool bGetPassword)
        {
            PStatus( "PcdConnectEx", Helper<LP_PcdConnectEx>("PcdConnectEx", ref m_PcdConnectEx, DLL).Invoke(PcdConn,Cpu,Station,ExtraStation,bGetPassword));
        }


        /// <summary>
        /// The PcdConnectionDialog function displays a modal dialog box in which the user enters information to initialize and connect to a Lanverex PCD controller.
        /// </summary>
        public int PcdConnectionDialog(IntPtr hParentWnd,ref tagPCDOPENDATA lpOpenData)
        {
            return Helper<LP_PcdConnectionDialog>("PcdConnectionDialog", ref m_PcdConnectionDialog, USR).Invoke(hParentWnd,ref lpOpenData);
        }


        /// <summary>
        /// The PcdConnectionDialogEx function displays a modal dialog box in which the user enters information to initialize and connect to a Lanverex PCD controller.
        /// </summary>
        public int PcdConnectionDialogEx(IntPtr hParentWnd,string chanIniFileName,uint dwFlags,ref tagPCDOPENDATA lpOpenData)
        {
            return Helper<LP_PcdConnectionDialogEx>("PcdConnectionDialogEx", ref m_PcdConnectionDialogEx, USR).Invoke(hParentWnd,chanIniFileName,dwFlags,ref lpOpenData);
        }


        /// <summary>
        /// The PcdConnectionDialogEx function displays a modal dialog box in which the user enters information to initialize and connect to a Lanverex PCD controller.
        /// </summary>
        public int PcdConnectionDialogEx2(IntPtr hParentWnd,string persIniFileName,string chanIniFileName,uint dwFlags,ref tagPCDOPENDATA lpOpenData)
        {
            return Helper<LP_PcdConnectionDialogEx2>("PcdConnectionDialogEx2", ref m_PcdConnectionDialogEx2, USR).Invoke(hParentWnd,persIniFileName,chanIniFileName,dwFlags,ref lpOpenData);
        }


        /// <summary>
        /// The PcdDelete function deletes a program and its associated macro database.
        /// </summary>
        public void PcdDelete(uint PcdConn,uint Cpu,uint Control)
        {
            PStatus( "PcdDelete", Helper<LP_PcdDelete>("PcdDelete", ref m_PcdDelete, DLL).Invoke(PcdConn,Cpu,Control));
        }


        /// <summary>
        /// The PcdDeleteLine function deletes a line from program memory within a PCD.
        /// </summary>
        public void PcdDeleteLine(uint PcdConn,uint Address)
        {
            PStatus( "PcdDeleteLine", Helper<LP_PcdDeleteLine>("PcdDeleteLine", ref m_PcdDeleteLine, DLL).Invoke(PcdConn,Address));
        }


        /// <summary>
        /// The PcdDialDialog function displays a modal dialog box in which the user can modify communications parameters to connect to a PCD controller. This function is typically called after PcdComOpen to modify the parameters passed in the PCDOPENDATA structure.
        /// </summary>
        public void PcdDialDialog(IntPtr hParentWnd,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdDialDialog", Helper<LP_PcdDialDialog>("PcdDialDialog", ref m_PcdDialDialog, DLL).Invoke(hParentWnd,ref lpOpenData));
        }


        /// <summary>
        /// This function disconnects all users from a RAS server.
        /// </summary>
        public void PcdDisconnectChannel(uint PcdConn,uint dwFlags,IntPtr hCallbackWnd)
        {
            PStatus( "PcdDisconnectChannel", Helper<LP_PcdDisconnectChannel>("PcdDisconnectChannel", ref m_PcdDisconnectChannel, DLL).Invoke(PcdConn,dwFlags,hCallbackWnd));
        }


        /// <summary>
        /// The PcdDllVersion function returns the version number of the Lanverex PCD Communications Port DLL.
        /// </summary>
        public int PcdDllVersion()
        {
            return Helper<LP_PcdDllVersion>("PcdDllVersion", ref m_PcdDllVersion, DLL).Invoke();
        }


        /// <summary>
        /// The PcdCopyToFlash function copies the boot project from execution memory to the PG5 project and to FLASH memory (not M1 CPU)
        /// </summary>
        public void PcdCopyToFlash(uint PcdConn,uint dwFlags,IntPtr hCallbackWnd)
        {
            PStatus( "PcdCopyToFlash", Helper<LP_PcdCopyToFlash>("PcdCopyToFlash", ref m_PcdCopyToFlash, USR).Invoke(PcdConn,dwFlags,hCallbackWnd));
        }


        /// <summary>
        /// The PcdDownload function downloads a file to the specified CPU.
        /// </summary>
        public void PcdDownload(uint PcdConn,string lpszFileName,uint Cpu,uint Control,IntPtr hCallbackWnd)
        {
            PStatus( "PcdDownload", Helper<LP_PcdDownload>("PcdDownload", ref m_PcdDownload, USR).Invoke(PcdConn,lpszFileName,Cpu,Control,hCallbackWnd));
        }


        /// <summary>
        /// The PcdDownloadBlock function unconditionally downloads a particular block to the specified PCD or CPU.
        /// </summary>
        public void PcdDownloadBlock(uint PcdConn,string lpszFileName,uint BlockType,uint BlockNumber,uint Control,IntPtr hCallbackWnd)
        {
            PStatus( "PcdDownloadBlock", Helper<LP_PcdDownloadBlock>("PcdDownloadBlock", ref m_PcdDownloadBlock, USR).Invoke(PcdConn,lpszFileName,BlockType,BlockNumber,Control,hCallbackWnd));
        }


        /// <summary>
        /// The PcdDrvVersion function returns the version M0.n1.n2 number of the Lanverex PCD Communications Device Driver.
        /// </summary>
        public int PcdDrvVersion()
        {
            return Helper<LP_PcdDrvVersion>("PcdDrvVersion", ref m_PcdDrvVersion, DLL).Invoke();
        }


        /// <summary>
        /// The PcdEnterPassword function transmits an access level 1 password to a PCD.
        /// </summary>
        public void PcdEnterPassword(uint PcdConn,string lpszPassword)
        {
            PStatus( "PcdEnterPassword", Helper<LP_PcdEnterPassword>("PcdEnterPassword", ref m_PcdEnterPassword, DLL).Invoke(PcdConn,lpszPassword));
        }


        /// <summary>
        /// The PcdExecute function downloads a program to the temporary program area within a PCD for execution.
        /// </summary>
        public void PcdExecute(uint PcdConn,ref int lpInst,uint Length)
        {
            PStatus( "PcdExecute", Helper<LP_PcdExecute>("PcdExecute", ref m_PcdExecute, DLL).Invoke(PcdConn,ref lpInst,Length));
        }
        public void PcdExecute(uint PcdConn, int[] lpInst)
        {
            uint uiLength = Convert.ToUInt32(lpInst.Length);
            PcdExecute(PcdConn,ref lpInst[0],uiLength);
        }
        

        /// <summary>
        /// The PcdExecuteXob function executes a function code block from within the PG4/PG5 Debugger command window.
        /// </summary>
        public void PcdExecuteXob(uint PcdConn,uint Xob)
        {
            PStatus( "PcdExecuteXob", Helper<LP_PcdExecuteXob>("PcdExecuteXob", ref m_PcdExecuteXob, DLL).Invoke(PcdConn,Xob));
        }


        /// <summary>
        /// The PcdExitInterface function closes a communications interface or driver that was loaded or created by PcdInitInterface.
        /// </summary>
        public void PcdExitInterface()
        {
            Helper<LP_PcdExitInterface>("PcdExitInterface", ref m_PcdExitInterface, DLL).Invoke();
        }


        /// <summary>
        /// The PcdExtHdrOk function determines if a valid function code list has been initialized.
        /// </summary>
        public void PcdExtHdrOk(uint PcdConn,ref int lpExtHdrOk)
        {
            PStatus( "PcdExtHdrOk", Helper<LP_PcdExtHdrOk>("PcdExtHdrOk", ref m_PcdExtHdrOk, DLL).Invoke(PcdConn,ref lpExtHdrOk));
        }
        public bool PcdExtHdrOk (uint PcdConn)
        {
            int ExtHdrOk = 0;
            this.PcdExtHdrOk(PcdConn, ref ExtHdrOk);
            return Convert.ToBoolean(ExtHdrOk);
        }

        /// <summary>
        /// The PcdFBDataDelete function deletes a function block.
        /// </summary>
        public void PcdFBDataDelete(uint PcdConn,uint blockType,string blockName,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdFBDataDelete", Helper<LP_PcdFBDataDelete>("PcdFBDataDelete", ref m_PcdFBDataDelete, USR).Invoke(PcdConn,blockType,blockName,cookie,notify));
        }


        /// <summary>
        /// The PcdFBDataSize function retrieves the size and CRC of a specific function block.
        /// </summary>
        public void PcdFBDataSize(uint PcdConn,uint blockType,string blockName,ref uint lpSize,ref uint lpCrc32)
        {
            PStatus( "PcdFBDataSize", Helper<LP_PcdFBDataSize>("PcdFBDataSize", ref m_PcdFBDataSize, USR).Invoke(PcdConn,blockType,blockName,ref lpSize,ref lpCrc32));
        }


        /// <summary>
        /// The PcdFFPToA function converts a Lanverex four-byte internal floating-point number to a string.
        /// </summary>
        public string PcdFFPToA(uint ffp)
        {
            StringBuilder lpBuffer = new StringBuilder(16);
            IntPtr retVal = Helper<LP_PcdFFPToA>("PcdFFPToA", ref m_PcdFFPToA, DLL).Invoke(ffp, lpBuffer);
            return Marshal.PtrToStringAnsi(retVal);
        }


        /// <summary>
        /// The PcdFFPToIEEE function converts a Lanverex PCD four-byte internal floating-point number into a IEEE floating-point number.
        /// </summary>
        public float PcdFFPToIEEE(uint ffp)
        {
            return Helper<LP_PcdFFPToIEEE>("PcdFFPToIEEE", ref m_PcdFFPToIEEE, DLL).Invoke(ffp);
        }


        /// <summary>
        /// The PcdFlashErase function sends a command to the M90,M91 CPU board to erase part or all of the FLASH program memory.
        /// </summary>
        public void PcdFlashErase(uint PcdConn,uint EraseType)
        {
            PStatus( "PcdFlashErase", Helper<LP_PcdFlashErase>("PcdFlashErase", ref m_PcdFlashErase, DLL).Invoke(PcdConn,EraseType));
        }


        /// <summary>
        /// The PcdFlashcard function issues a command to the M90,M91 CPU board to handle the communication with the FLASH bulk flash card.
        /// </summary>
        public void PcdFlashcard(uint PcdConn,uint Type,ref byte lpDataSrc,uint cDataSrc,ref byte lpDataDst,ref uint lpcDataDst)
        {
            PStatus( "PcdFlashcard", Helper<LP_PcdFlashcard>("PcdFlashcard", ref m_PcdFlashcard, DLL).Invoke(PcdConn,Type,ref lpDataSrc,cDataSrc,ref lpDataDst,ref lpcDataDst));
        }


        /// <summary>
        /// The PcdFwDownload function uploads firmware into PCD memory.
        /// </summary>
        public void PcdFwDownload(uint PcdConn,uint Code,uint Count,string lpData)
        {
            PStatus( "PcdFwDownload", Helper<LP_PcdFwDownload>("PcdFwDownload", ref m_PcdFwDownload, DLL).Invoke(PcdConn,Code,Count,lpData));
        }


        /// <summary>
        /// The PcdFwDownloadData function uploads firmware datablocks into PCD memory.
        /// </summary>
        public void PcdFwDownloadData(uint PcdConn,uint Address,uint Count,string lpData)
        {
            PStatus( "PcdFwDownloadData", Helper<LP_PcdFwDownloadData>("PcdFwDownloadData", ref m_PcdFwDownloadData, DLL).Invoke(PcdConn,Address,Count,lpData));
        }


        /// <summary>
        /// This function finds the baudrate name to the specified baudrate value.
        /// </summary>
        public void PcdGetBaudrateName(ref tagPCDOPENDATA lpcOpenData,StringBuilder lpszName,uint MaxNameSize)
        {
            PStatus( "PcdGetBaudrateName", Helper<LP_PcdGetBaudrateName>("PcdGetBaudrateName", ref m_PcdGetBaudrateName, DLL).Invoke(ref lpcOpenData,lpszName,MaxNameSize));
        }


        /// <summary>
        /// This function is used to get a complete definition of a communications channel by reading the channel data from the PG5Channels.INI file
        /// </summary>
        public void PcdGetChannel(string lpszIniFile,string lpszChannelName,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdGetChannel", Helper<LP_PcdGetChannel>("PcdGetChannel", ref m_PcdGetChannel, DLL).Invoke(lpszIniFile,lpszChannelName,ref lpOpenData));
        }


        /// <summary>
        /// This function returns a list of all communications channels
        /// </summary>
        public void PcdGetChannelList(string lpszIniFile,ref byte lpChannelList,uint maxSize)
        {
            PStatus( "PcdGetChannelList", Helper<LP_PcdGetChannelList>("PcdGetChannelList", ref m_PcdGetChannelList, DLL).Invoke(lpszIniFile,ref lpChannelList,maxSize));
        }


        /// <summary>
        /// This function is used to get a complete definition of a communications channel
        /// </summary>
        public int PcdGetChannelSetup(string lpszChannel,ref tagPCDOPENDATA lpOpenData)
        {
             return Helper<LP_PcdGetChannelSetup>("PcdGetChannelSetup", ref m_PcdGetChannelSetup, DLL).Invoke(lpszChannel,ref lpOpenData);
        }


        /// <summary>
        /// This function is used to get a complete definition of a communications channel
        /// </summary>
        public int PcdGetChannelSetupEx(string chanIniFileName,string lpszChannel,ref tagPCDOPENDATA lpOpenData)
        {
             return Helper<LP_PcdGetChannelSetupEx>("PcdGetChannelSetupEx", ref m_PcdGetChannelSetupEx, DLL).Invoke(chanIniFileName,lpszChannel,ref lpOpenData);
        }


        /// <summary>
        /// This function allows the user to access the communications statistics for the currently open connection. It contains information relating to the serial or network communications port.
        /// </summary>
        public void PcdGetComStatistics(uint PcdConn,ref tagPCDCOMSTATISTICS lpComStatistics,bool bClear)
        {
            PStatus( "PcdGetComStatistics", Helper<LP_PcdGetComStatistics>("PcdGetComStatistics", ref m_PcdGetComStatistics, DLL).Invoke(PcdConn,ref lpComStatistics,bClear));
        }


        /// <summary>
        /// The PcdGetComStatus function returns information about the PCD connection.
        /// </summary>
        public void PcdGetComStatus(uint PcdConn)
        {
            PStatus( "PcdGetComStatus", Helper<LP_PcdGetComStatus>("PcdGetComStatus", ref m_PcdGetComStatus, DLL).Invoke(PcdConn));
        }


        /// <summary>
        /// The PcdGetComStatusString function returns a string containing the connection status.
        /// </summary>
        public string PcdGetComStatusString(uint PcdConn)
        {
            IntPtr result = Helper<LP_PcdGetComStatusString>("PcdGetComStatusString", ref m_PcdGetComStatusString, DLL).Invoke(PcdConn);
            return Marshal.PtrToStringAnsi(result);
        }


        /// <summary>
        /// This function sends diagnostic commands to the PCD. Commands 1-9 are reserved for the PCD hardware diagnostic module.
        /// </summary>
        public void PcdGetDiagnostics(uint PcdConn,uint Code,uint Count,string lpParams,ref uint lpRresult)
        {
            PStatus( "PcdGetDiagnostics", Helper<LP_PcdGetDiagnostics>("PcdGetDiagnostics", ref m_PcdGetDiagnostics, DLL).Invoke(PcdConn,Code,Count,lpParams,ref lpRresult));
        }


        /// <summary>
        /// This function extracts the firmware feature word from the firmware version string.
        /// </summary>
        public ushort PcdGetFwFeatures(string lpszVersion)
        {
            return Helper<LP_PcdGetFwFeatures>("PcdGetFwFeatures", ref m_PcdGetFwFeatures, DLL).Invoke(lpszVersion);
        }


        /// <summary>
        /// The PcdGetInternalData function retrieves 12 bytes of CPU status information from the CPU.
        /// </summary>
        public void PcdGetInternalData(uint PcdConn,ref tagPCDINTERNALDATA lpInternalData)
        {
            PStatus( "PcdGetInternalData", Helper<LP_PcdGetInternalData>("PcdGetInternalData", ref m_PcdGetInternalData, DLL).Invoke(PcdConn,ref lpInternalData));
        }
        public tagPCDINTERNALDATA PcdGetInternalData(uint PcdConn)
        {
            tagPCDINTERNALDATA internalData = new tagPCDINTERNALDATA();
            PcdGetInternalData(PcdConn, ref internalData);
            return internalData;
        }

        /// <summary>
        /// This function gets the open data associated with an active connection.
        /// </summary>
        public void PcdGetOpenData(uint PcdConn,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdGetOpenData", Helper<LP_PcdGetOpenData>("PcdGetOpenData", ref m_PcdGetOpenData, DLL).Invoke(PcdConn,ref lpOpenData));
        }
        public tagPCDOPENDATA PcdGetOpenData(uint PcdConn)
        {
            tagPCDOPENDATA openData = new tagPCDOPENDATA();
            PcdGetOpenData(PcdConn, ref openData);
            return openData;
        }


        /// <summary>
        /// The PcdGetPassword function displays a dialog box that prompts the user for a password.
        /// </summary>
        public void PcdGetPassword(uint PcdConn,IntPtr hPWDlgParentWnd)
        {
            PStatus( "PcdGetPassword", Helper<LP_PcdGetPassword>("PcdGetPassword", ref m_PcdGetPassword, DLL).Invoke(PcdConn,hPWDlgParentWnd));
        }


        /// <summary>
        /// This function finds the port name to the specified baudrate value.
        /// </summary>
        public void PcdGetPortName(ref tagPCDOPENDATA lpcOpenData,StringBuilder lpszName,uint MaxNameSize)
        {
            PStatus( "PcdGetPortName", Helper<LP_PcdGetPortName>("PcdGetPortName", ref m_PcdGetPortName, DLL).Invoke(ref lpcOpenData,lpszName,MaxNameSize));
        }
        public string PcdGetPortName(ref tagPCDOPENDATA lpcOpenData)
        {
            StringBuilder sb = new StringBuilder(512);
            this.PcdGetPortName(ref lpcOpenData, sb, 512);
            return sb.ToString();
        }

        /// <summary>
        /// This function returns a protocol name for a PCDOPENDATA structure.
        /// </summary>
        public void PcdGetProtocolName(ref tagPCDOPENDATA lpcOpenData,StringBuilder lpName,uint MaxNameSize)
        {
            PStatus( "PcdGetProtocolName", Helper<LP_PcdGetProtocolName>("PcdGetProtocolName", ref m_PcdGetProtocolName, DLL).Invoke(ref lpcOpenData,lpName,MaxNameSize));
        }
        public string PcdGetProtocolName(ref tagPCDOPENDATA lpcOpenData)
        {
            StringBuilder sb = new StringBuilder(512);
            this.PcdGetProtocolName(ref lpcOpenData, sb, 512);
            return sb.ToString();
        }


        /// <summary>
        /// This function hangs up a communications device (channel) according ti the device type
        /// </summary>
        public void PcdHangup(ref tagPCDOPENDATA lpOpenData,uint dwFlags,IntPtr hParentWnd)
        {
            Helper<LP_PcdHangup>("PcdHangup", ref m_PcdHangup, DLL).Invoke(ref lpOpenData,dwFlags,hParentWnd);
        }


        /// <summary>
        /// The PcdIEEEToFFP function converts a IEEE floating-point number into a Lanverex PCD four-byte internal floating-point number.
        /// </summary>
        public uint PcdIEEEToFFP(float f)
        {
            return Helper<LP_PcdIEEEToFFP>("PcdIEEEToFFP", ref m_PcdIEEEToFFP, DLL).Invoke(f);
        }


        /// <summary>
        /// The PcdInitInterface function dynamically initializes a communications interface or driver.
        /// </summary>
        public void PcdInitInterface()
        {
            Helper<LP_PcdInitInterface>("PcdInitInterface", ref m_PcdInitInterface, DLL).Invoke();
        }


        /// <summary>
        /// The PcdInsertLine function inserts a blank text or instruction line in program memory within a PCD at the specified address.
        /// </summary>
        public void PcdInsertLine(uint PcdConn,uint Address)
        {
            PStatus( "PcdInsertLine", Helper<LP_PcdInsertLine>("PcdInsertLine", ref m_PcdInsertLine, DLL).Invoke(PcdConn,Address));
        }


        /// <summary>
        /// The PcdMakeDB function is used to allocate space for a database within the PCD. It allocates memory to store the specified number and types of data items. The database must be empty before calling PcdMakeDB
        /// </summary>
        public void PcdMakeDB(uint PcdConn,uint Number,uint Size)
        {
            PStatus( "PcdMakeDB", Helper<LP_PcdMakeDB>("PcdMakeDB", ref m_PcdMakeDB, DLL).Invoke(PcdConn,Number,Size));
        }


        /// <summary>
        /// The PcdMakeText function allocates space for a block of text characters in PCD memory.
        /// </summary>
        public void PcdMakeText(uint PcdConn,uint Number,uint Size)
        {
            PStatus( "PcdMakeText", Helper<LP_PcdMakeText>("PcdMakeText", ref m_PcdMakeText, DLL).Invoke(PcdConn,Number,Size));
        }


        /// <summary>
        /// The PcdMessage function returns a character string description of the specified communication status code.
        /// </summary>
        public string PcdMessage(uint Status)
        {
            IntPtr retVal = Helper<LP_PcdMessage>("PcdMessage", ref m_PcdMessage, DLL).Invoke(Status);
            return Marshal.PtrToStringAnsi(retVal);
        }


        /// <summary>
        /// This function issues a Windows dependent message box.
        /// </summary>
        public void PcdMessageBox(string lpszTitle,string lpszText,ushort nType)
        {
            Helper<LP_PcdMessageBox>("PcdMessageBox", ref m_PcdMessageBox, USR).Invoke(lpszTitle,lpszText,nType);
        }


        /// <summary>
        /// The PcdModified function verifies if the In-line program has been modified since the last download or upload.
        /// </summary>
        public void PcdModified(uint PcdConn,uint Cpu)
        {
            PStatus( "PcdModified", Helper<LP_PcdModified>("PcdModified", ref m_PcdModified, DLL).Invoke(PcdConn,Cpu));
        }


        /// <summary>
        /// The PcdMultiMedia function issues a command to a multimedia station.
        /// </summary>
        public void PcdMultiMedia(uint PcdConn,string lpcRequest,ref uint ResponseMaxSize,StringBuilder lpResponse)
        {
            PStatus( "PcdMultiMedia", Helper<LP_PcdMultiMedia>("PcdMultiMedia", ref m_PcdMultiMedia, DLL).Invoke(PcdConn,lpcRequest,ref ResponseMaxSize,lpResponse));
        }


        /// <summary>
        /// The PcdPhonebookDialog function displays a modal dialog box in which the user enters information to initialize and connect to a Lanverex PCD controller.
        /// </summary>
        public void PcdPhonebookDialog(IntPtr hParentWnd,uint Flags,ref tagPCDPHONEBOOK lpPhonebook)
        {
            PStatus( "PcdPhonebookDialog", Helper<LP_PcdPhonebookDialog>("PcdPhonebookDialog", ref m_PcdPhonebookDialog, USR).Invoke(hParentWnd,Flags,ref lpPhonebook));
        }


        /// <summary>
        /// The PcdPoll function is called to respond to keystroke or window messages so that the system does not feel “locked up” during communications.
        /// </summary>
        public void PcdPoll(uint PcdConn)
        {
            PStatus( "PcdPoll", Helper<LP_PcdPoll>("PcdPoll", ref m_PcdPoll, DLL).Invoke(PcdConn));
        }


        /// <summary>
        /// The PcdRDBData function reads a block of data from the specified location and stores it in the internal PCD controller memory.
        /// </summary>
        public void PcdRDBData(uint PcdConn,uint blockType,uint blockNumber,uint blockAddress,ref uint lpDataSize,ref byte lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdRDBData", Helper<LP_PcdRDBData>("PcdRDBData", ref m_PcdRDBData, USR).Invoke(PcdConn,blockType,blockNumber,blockAddress,ref lpDataSize,ref lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdRDBDataStream function reads a block data by stream.
        /// </summary>
        public void PcdRDBDataStream(uint PcdConn,uint blockType,uint blockNumber,ref uint dataSize,ref byte lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdRDBDataStream", Helper<LP_PcdRDBDataStream>("PcdRDBDataStream", ref m_PcdRDBDataStream, USR).Invoke(PcdConn,blockType,blockNumber,ref dataSize,ref lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdRDFBData function reads a block of data from the specified location and stores it in the internal PCD controller memory.
        /// </summary>
        public void PcdRDFBData(uint PcdConn,uint blockType,string blockName,uint blockAddress,ref uint lpDataSize,ref byte lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdRDFBData", Helper<LP_PcdRDFBData>("PcdRDFBData", ref m_PcdRDFBData, USR).Invoke(PcdConn,blockType,blockName,blockAddress,ref lpDataSize,ref lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdRDFBDataStream function reads a function block data by stream.
        /// </summary>
        public void PcdRDFBDataStream(uint PcdConn,uint blockType,string blockName,ref uint dataSize,ref byte lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdRDFBDataStream", Helper<LP_PcdRDFBDataStream>("PcdRDFBDataStream", ref m_PcdRDFBDataStream, USR).Invoke(PcdConn,blockType,blockName,ref dataSize,ref lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdRWBlock function is used to read or write a data block.
        /// </summary>
        public void PcdRWBlock(uint PcdConn,uint FunType,uint SrcCnt,string lpSrc,ref uint lpDstCnt,ref byte lpDst)
        {
            PStatus( "PcdRWBlock", Helper<LP_PcdRWBlock>("PcdRWBlock", ref m_PcdRWBlock, DLL).Invoke(PcdConn,FunType,SrcCnt,lpSrc,ref lpDstCnt,ref lpDst));
        }


        /// <summary>
        /// The PcdRawXmit function sends a frame to the PCD and waits for the response.
        /// </summary>
        public void PcdRawXmit(uint PcdConn,uint SrcCnt,string lpSrc,ref uint DstCnt,ref byte lpDst)
        {
            PStatus( "PcdRawXmit", Helper<LP_PcdRawXmit>("PcdRawXmit", ref m_PcdRawXmit, DLL).Invoke(PcdConn,SrcCnt,lpSrc,ref DstCnt,ref lpDst));
        }


        /// <summary>
        /// The PcdRdAccu function reads the value of the accu flags in register 0.
        /// </summary>
        public void PcdRdAccu(uint PcdConn,ref uint lpFlags)
        {
            PStatus("PcdRdAccu", Helper<LP_PcdRdAccu>("PcdRdAccu", ref m_PcdRdAccu, DLL).Invoke(PcdConn,ref lpFlags));
        }


        /// <summary>
        /// The PcdRdActiveTRs function returns a list of the active communication modul= that are available under the specified station address (function on downloadn slave node's TRs)
        /// </summary>
        public void PcdRdActiveTRs(uint PcdConn,uint nSB,ref ushort ActiveTRs,ref uint lpLength)
        {
            PStatus( "PcdRdActiveTRs", Helper<LP_PcdRdActiveTRs>("PcdRdActiveTRs", ref m_PcdRdActiveTRs, DLL).Invoke(PcdConn,nSB,ref ActiveTRs,ref lpLength));
        }


        /// <summary>
        /// The PcdRdBlockAddress function reads the PCD block addresses of the PCD blocks.
        /// </summary>
        public void PcdRdBlockAddress(uint PcdConn,uint BlockType,uint BlockNumber,uint Count,ref uint lpAddress)
        {
            PStatus( "PcdRdBlockAddress", Helper<LP_PcdRdBlockAddress>("PcdRdBlockAddress", ref m_PcdRdBlockAddress, DLL).Invoke(PcdConn,BlockType,BlockNumber,Count,ref lpAddress));
        }


        /// <summary>
        /// The PcdRdBlockSize function reads the size of the PCD blocks.
        /// </summary>
        public void PcdRdBlockSize(uint PcdConn,uint BlockType,uint BlockNumber,uint Count,ref uint lpSize)
        {
            PStatus( "PcdRdBlockSize", Helper<LP_PcdRdBlockSize>("PcdRdBlockSize", ref m_PcdRdBlockSize, DLL).Invoke(PcdConn,BlockType,BlockNumber,Count,ref lpSize));
        }


        /// <summary>
        /// The PcdRdByte function reads a series of bytes from a given address in hexadecimal notation.
        /// </summary>
        public void PcdRdByte(uint PcdConn,uint Adds,uint Count,ref byte lpData)
        {
            PStatus( "PcdRdByte", Helper<LP_PcdRdByte>("PcdRdByte", ref m_PcdRdByte, DLL).Invoke(PcdConn,Adds,Count,ref lpData));
        }


        /// <summary>
        /// The PcdRdCallStack function displays the contents of the current call stack.
        /// </summary>
        public void PcdRdCallStack(uint PcdConn,ref uint lpDepth,ref tagPCDCALLSTACK lpCallStack)
        {
            PStatus( "PcdRdCallStack", Helper<LP_PcdRdCallStack>("PcdRdCallStack", ref m_PcdRdCallStack, DLL).Invoke(PcdConn,ref lpDepth,ref lpCallStack));
        }


        /// <summary>
        /// This function is used to initialize the elements of the PCDOPENDATA structure from the PG5Channels.ini file.
        /// </summary>
        public void PcdRdChanSetupFromIni(string lpszIniFile,string lpszAppName,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdRdChanSetupFromIni", Helper<LP_PcdRdChanSetupFromIni>("PcdRdChanSetupFromIni", ref m_PcdRdChanSetupFromIni, DLL).Invoke(lpszIniFile,lpszAppName,ref lpOpenData));
        }


        /// <summary>
        /// This function is used to initialize the elements of the PCDOPENDATA structure from the PG5Channels.ini file.
        /// </summary>
        public void PcdRdChanSetupFromIniEx(string lpszChanIniFile,string lpszIniFile,string lpszAppName,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdRdChanSetupFromIniEx", Helper<LP_PcdRdChanSetupFromIniEx>("PcdRdChanSetupFromIniEx", ref m_PcdRdChanSetupFromIniEx, DLL).Invoke(lpszChanIniFile,lpszIniFile,lpszAppName,ref lpOpenData));
        }


        /// <summary>
        /// The PcdRdClock function reads the real-time clock that is contained in the PCD.
        /// </summary>
        public void PcdRdClock(uint PcdConn,ref tagPCDCLOCK lpClock)
        {
            PStatus( "PcdRdClock", Helper<LP_PcdRdClock>("PcdRdClock", ref m_PcdRdClock, DLL).Invoke(PcdConn,ref lpClock));
        }
        public tagPCDCLOCK PcdRdClock (uint PcdConn)
        {
            tagPCDCLOCK clock = new tagPCDCLOCK();
            PcdRdClock(PcdConn, ref clock);
            return clock;
        }


        /// <summary>
        /// The PcdRdConnectedCpu function reads the contents of the general purpose flag (GPF) area which tells which CPU has been selected from within the PG4/PG5 debugger VT100 emulator interface.
        /// </summary>
        public void PcdRdConnectedCpu(uint PcdConn,ref uint lpCpu,ref uint lpCpuType)
        {
            PStatus( "PcdRdConnectedCpu", Helper<LP_PcdRdConnectedCpu>("PcdRdConnectedCpu", ref m_PcdRdConnectedCpu, DLL).Invoke(PcdConn,ref lpCpu,ref lpCpuType));
        }


        /// <summary>
        /// This function returns the current block type and block number of the executing block that is being used.
        /// </summary>
        public void PcdRdCurrentBlock(uint PcdConn,ref uint lpBlockType,ref uint lpBlockNumber)
        {
            PStatus( "PcdRdCurrentBlock", Helper<LP_PcdRdCurrentBlock>("PcdRdCurrentBlock", ref m_PcdRdCurrentBlock, DLL).Invoke(PcdConn,ref lpBlockType,ref lpBlockNumber));
        }


        /// <summary>
        /// The PcdRdDB function reads a complete database from the PCD.
        /// </summary>
        public void PcdRdDB(uint PcdConn,uint Number,ref uint lpItems,ref uint lpData)
        {
            PStatus( "PcdRdDB", Helper<LP_PcdRdDB>("PcdRdDB", ref m_PcdRdDB, DLL).Invoke(PcdConn,Number,ref lpItems,ref lpData));
        }


        /// <summary>
        /// The PcdRdDBBytes function reads a database as a sequence of one byte items from the PCD.
        /// </summary>
        public void PcdRdDBBytes(uint PcdConn,uint Number,uint Offset,uint nBytes,ref byte lpData)
        {
            PStatus( "PcdRdDBBytes", Helper<LP_PcdRdDBBytes>("PcdRdDBBytes", ref m_PcdRdDBBytes, DLL).Invoke(PcdConn,Number,Offset,nBytes,ref lpData));
        }


        /// <summary>
        /// The PcdRdDBItem function reads one or more items from a PCD database.
        /// </summary>
        public void PcdRdDBItem(uint PcdConn,uint Number,uint Item,ref uint lpItems,ref uint lpData)
        {
            PStatus( "PcdRdDBItem", Helper<LP_PcdRdDBItem>("PcdRdDBItem", ref m_PcdRdDBItem, DLL).Invoke(PcdConn,Number,Item,ref lpItems,ref lpData));
        }


        /// <summary>
        /// The PcdRdDBX function reads a database as a sequence of Byte, Word or Dword items from the PCD.
        /// </summary>
        public void PcdRdDBX(uint PcdConn,uint Number,uint Offset,uint nBytes,ref byte lpData)
        {
            PStatus( "PcdRdDBX", Helper<LP_PcdRdDBX>("PcdRdDBX", ref m_PcdRdDBX, DLL).Invoke(PcdConn,Number,Offset,nBytes,ref lpData));
        }


        /// <summary>
        /// The PcdRdDispReg function reads the value of general purpose long word display register.
        /// </summary>
        public void PcdRdDispReg(uint PcdConn,ref uint lpDispReg)
        {
            PStatus( "PcdRdDispReg", Helper<LP_PcdRdDispReg>("PcdRdDispReg", ref m_PcdRdDispReg, DLL).Invoke(PcdConn,ref lpDispReg));
        }


        /// <summary>
        /// The PcdRdEEPROM function reads a series of bytes from the PCD EEBD RPOM in hexadecimal notation.
        /// </summary>
        public void PcdRdEEPROM(uint PcdConn,uint Address,uint Count,ref uint lpData)
        {
            PStatus( "PcdRdEEPROM", Helper<LP_PcdRdEEPROM>("PcdRdEEPROM", ref m_PcdRdEEPROM, DLL).Invoke(PcdConn,Address,Count,ref lpData));
        }


        /// <summary>
        /// The PcdRdExtHeader function retrieves the function code header.
        /// </summary>
        public void PcdRdExtHeader(uint PcdConn,ref tagPCDEXTHDR lpExtHdr)
        {
            PStatus( "PcdRdExtHeader", Helper<LP_PcdRdExtHeader>("PcdRdExtHeader", ref m_PcdRdExtHeader, DLL).Invoke(PcdConn,ref lpExtHdr));
        }


        /// <summary>
        /// The PcdRdExtHeader2 function retrieves the header of a function code block.
        /// </summary>
        public void PcdRdExtHeader2(uint PcdConn,ref tagPCDEXTHDR2 lpExtHdr)
        {
            PStatus( "PcdRdExtHeader2", Helper<LP_PcdRdExtHeader2>("PcdRdExtHeader2", ref m_PcdRdExtHeader2, DLL).Invoke(PcdConn,ref lpExtHdr));
        }


        /// <summary>
        /// The PcdRdExtMap function retrieves the External Memory allocation table.
        /// </summary>
        public void PcdRdExtMap(uint PcdConn,ref tagPCDEXTMAP lpExtMap)
        {
            PStatus( "PcdRdExtMap", Helper<LP_PcdRdExtMap>("PcdRdExtMap", ref m_PcdRdExtMap, DLL).Invoke(PcdConn,ref lpExtMap));
        }


        /// <summary>
        /// The PcdRdFWVersions function returns a pointer to all firmware versions till now
        /// </summary>
        public void PcdRdFWVersions(uint PcdConn,ref IntPtr pFWVers)
        {
            PStatus( "PcdRdFWVersions", Helper<LP_PcdRdFWVersions>("PcdRdFWVersions", ref m_PcdRdFWVersions, DLL).Invoke(PcdConn,ref pFWVers));
        }


        /// <summary>
        /// The PcdRdHalt function returns the halt registers.
        /// </summary>
        public void PcdRdHalt(uint PcdConn,ref tagPCDHALTREG lpHalt)
        {
            PStatus( "PcdRdHalt", Helper<LP_PcdRdHalt>("PcdRdHalt", ref m_PcdRdHalt, DLL).Invoke(PcdConn,ref lpHalt));
        }


        /// <summary>
        /// The PcdRdHeader function retrieves the PCD header.
        /// </summary>
        public void PcdRdHeader(uint PcdConn,uint Cpu,ref tagPCDHEADER lpHeader)
        {
            PStatus( "PcdRdHeader", Helper<LP_PcdRdHeader>("PcdRdHeader", ref m_PcdRdHeader, DLL).Invoke(PcdConn,Cpu,ref lpHeader));
        }


        /// <summary>
        /// The PcdRdHistory function returns the history buffer.
        /// </summary>
        public void PcdRdHistory(uint PcdConn,ref tagPCDHISTORY lpHist,ref uint lpEntries,ref uint lpLast)
        {
            PStatus( "PcdRdHistory", Helper<LP_PcdRdHistory>("PcdRdHistory", ref m_PcdRdHistory, DLL).Invoke(PcdConn,ref lpHist,ref lpEntries,ref lpLast));
        }


        /// <summary>
        /// Reads the value of I/O or flags.
        /// </summary>
        public void PcdRdIOF(uint PcdConn,uint Type,uint Address,uint Count,StringBuilder lpData)
        {
            PStatus( "PcdRdIOF", Helper<LP_PcdRdIOF>("PcdRdIOF", ref m_PcdRdIOF, DLL).Invoke(PcdConn,Type,Address,Count,lpData));
        }
        public string PcdRdIOF(uint PcdConn, uint Typ, uint Address, uint Count)
        {
            StringBuilder sb = new StringBuilder((int) Count);
            this.PcdRdIOF(PcdConn, Typ, Address, Count, sb);
            return sb.ToString();
        }


        /// <summary>
        /// The PcdRdIP function reads the value of the instruction pointer.
        /// </summary>
        public void PcdRdIP(uint PcdConn,ref uint lpIP)
        {
            PStatus( "PcdRdIP", Helper<LP_PcdRdIP>("PcdRdIP", ref m_PcdRdIP, DLL).Invoke(PcdConn,ref lpIP));
        }


        /// <summary>
        /// The PcdRdIndex function reads the value of the index flags in register 1.
        /// </summary>
        public void PcdRdIndex(uint PcdConn,ref uint lpIndex)
        {
            PStatus( "PcdRdIndex", Helper<LP_PcdRdIndex>("PcdRdIndex", ref m_PcdRdIndex, DLL).Invoke(PcdConn,ref lpIndex));
        }


        /// <summary>
        /// Reads LAN info
        /// </summary>
        public void PcdRdLAN(uint PcdConn,StringBuilder lpszInfo)
        {
            PStatus( "PcdRdLAN", Helper<LP_PcdRdLAN>("PcdRdLAN", ref m_PcdRdLAN, DLL).Invoke(PcdConn,lpszInfo));
        }


        /// <summary>
        /// The PcdRdMemory function reads a series of bytes from a given address in hexadecimal notation.
        /// </summary>
        public void PcdRdMemory(uint PcdConn,uint Address,uint Count,ref uint lpData)
        {
            PStatus( "PcdRdMemory", Helper<LP_PcdRdMemory>("PcdRdMemory", ref m_PcdRdMemory, DLL).Invoke(PcdConn,Address,Count,ref lpData));
        }


        /// <summary>
        /// The PcdRdMemoryMap function reads the map of the memory blocks.
        /// </summary>
        public void PcdRdMemoryMap(uint PcdConn,ref uint lpMemSize,ref uint lpExtSize,ref tagPCDMEMALLOC lpMemAlloc,ref IntPtr lpszProgNames)
        {
            PStatus( "PcdRdMemoryMap", Helper<LP_PcdRdMemoryMap>("PcdRdMemoryMap", ref m_PcdRdMemoryMap, USR).Invoke(PcdConn,ref lpMemSize,ref lpExtSize,ref lpMemAlloc,ref lpszProgNames));
        }


        /// <summary>
        /// The PcdRdP1Password function reads a password on access level P1 from a PCD.
        /// </summary>
        public void PcdRdP1Password(uint PcdConn,StringBuilder lpszPassword,ref uint lpAccess)
        {
            PStatus( "PcdRdP1Password", Helper<LP_PcdRdP1Password>("PcdRdP1Password", ref m_PcdRdP1Password, DLL).Invoke(PcdConn,lpszPassword,ref lpAccess));
        }


        /// <summary>
        /// Reads the P8 monitor's version
        /// </summary>
        public void PcdRdP8Version(uint PcdConn,StringBuilder lpszVersion)
        {
            PStatus( "PcdRdP8Version", Helper<LP_PcdRdP8Version>("PcdRdP8Version", ref m_PcdRdP8Version, DLL).Invoke(PcdConn,lpszVersion));
        }


        /// <summary>
        /// The PcdRdParameter function returns a parameter from PCD memory.
        /// </summary>
        public void PcdRdParameter(uint PcdConn,uint ParmNum,StringBuilder lpszParm,bool bInit)
        {
            PStatus( "PcdRdParameter", Helper<LP_PcdRdParameter>("PcdRdParameter", ref m_PcdRdParameter, DLL).Invoke(PcdConn,ParmNum,lpszParm,bInit));
        }


        /// <summary>
        /// The PcdRdProgram function returns one or more lines of the user program.
        /// </summary>
        public void PcdRdProgram(uint PcdConn,uint LineNo,uint nLines,ref uint lpProg)
        {
            PStatus( "PcdRdProgram", Helper<LP_PcdRdProgram>("PcdRdProgram", ref m_PcdRdProgram, DLL).Invoke(PcdConn,LineNo,nLines,ref lpProg));
        }


        /// <summary>
        /// The PcdRdRTC function reads the values in the Real Time Clock or Year month register.
        /// </summary>
        public void PcdRdRTC(uint PcdConn,uint Type,uint Address,uint Count,ref uint lpData)
        {
            PStatus( "PcdRdRTC", Helper<LP_PcdRdRTC>("PcdRdRTC", ref m_PcdRdRTC, DLL).Invoke(PcdConn,Type,Address,Count,ref lpData));
        }
        public uint[] PcdRdRTC(uint PcdConn, uint Type, uint Address, uint Count)
        {
            uint[] lpData = new uint[Count];
            this.PcdRdRTC(PcdConn, Type, Address, Count, ref lpData[0]);
            return lpData;
        }

        /// <summary>
        /// The PcdRdSbusData function returns the SBUS assembly latches.
        /// </summary>
        public void PcdRdSbusData(uint PcdConn,ref tagPCDSBUSDATA lpSbusData)
        {
            PStatus( "PcdRdSbusData", Helper<LP_PcdRdSbusData>("PcdRdSbusData", ref m_PcdRdSbusData, DLL).Invoke(PcdConn,ref lpSbusData));
        }


        /// <summary>
        /// The PcdRdStation function returns the currently connected PCD station.
        /// </summary>
        public void PcdRdStation(uint PcdConn,ref uint lpStation)
        {
            PStatus( "PcdRdStation", Helper<LP_PcdRdStation>("PcdRdStation", ref m_PcdRdStation, DLL).Invoke(PcdConn,ref lpStation));
        }
        public uint PcdRdStation (uint PcdConn)
        {
            uint station = 0;
            this.PcdRdStation(PcdConn, ref station);
            return station;
        }

        /// <summary>
        /// The PcdRdStatus function returns the operating status of a CPU.
        /// </summary>
        public void PcdRdStatus(uint PcdConn,uint Cpu,ref uint lpStatus)
        {
            PStatus( "PcdRdStatus", Helper<LP_PcdRdStatus>("PcdRdStatus", ref m_PcdRdStatus, DLL).Invoke(PcdConn,Cpu,ref lpStatus));
        }
        public uint PcdRdStatus (uint PcdConn, uint Cpu)
        {
            uint status = 0;
            this.PcdRdStatus(PcdConn, Cpu, ref status);
            return status;
        }

        /// <summary>
        /// The PcdRdSystemBuffer function reads the values of system buffers.
        /// </summary>
        public void PcdRdSystemBuffer(uint PcdConn,uint Type,uint Address,uint Count,ref uint lpData)
        {
            PStatus( "PcdRdSystemBuffer", Helper<LP_PcdRdSystemBuffer>("PcdRdSystemBuffer", ref m_PcdRdSystemBuffer, DLL).Invoke(PcdConn,Type,Address,Count,ref lpData));
        }


        /// <summary>
        /// The PcdRdSystemInfo function returns Pcd system information.
        /// </summary>
        public void PcdRdSystemInfo(uint PcdConn,uint Type,ref byte lpDataSrc,uint cDataSrc,ref byte lpDataDst,ref uint lpcDataDst)
        {
            PStatus( "PcdRdSystemInfo", Helper<LP_PcdRdSystemInfo>("PcdRdSystemInfo", ref m_PcdRdSystemInfo, DLL).Invoke(PcdConn,Type,ref lpDataSrc,cDataSrc,ref lpDataDst,ref lpcDataDst));
        }
        public byte[] PcdRdSystemInfo(uint PcdConn, uint Type, byte[] lpDataSrc)
        {
            uint cDataSrc = Convert.ToUInt32(lpDataSrc.Length);
            uint cDataDst = 256;
            byte[] lpDataDst = new byte[cDataDst];
            this.PcdRdSystemInfo(PcdConn, Type, ref lpDataSrc[0], cDataSrc, ref lpDataDst[0], ref cDataDst);
            Array.Resize(ref lpDataDst, Convert.ToInt32(cDataDst));
            return lpDataDst;
        }


        /// <summary>
        /// The PcdRdTaskData function reads a task data location.
        /// </summary>
        public void PcdRdTaskData(uint PcdConn,uint Type,uint TaskId,uint Address,uint Count,ref byte lpData)
        {
            PStatus( "PcdRdTaskData", Helper<LP_PcdRdTaskData>("PcdRdTaskData", ref m_PcdRdTaskData, DLL).Invoke(PcdConn,Type,TaskId,Address,Count,ref lpData));
        }


        /// <summary>
        /// The PcdRdTempFlag function reads the value of the common temporary flags.
        /// </summary>
        public void PcdRdTempFlag(uint PcdConn,uint Address,uint Count,StringBuilder lpData)
        {
            PStatus( "PcdRdTempFlag", Helper<LP_PcdRdTempFlag>("PcdRdTempFlag", ref m_PcdRdTempFlag, DLL).Invoke(PcdConn,Address,Count,lpData));
        }


        /// <summary>
        /// The PcdRdTempReg function reads the value of the common temporary registers.
        /// </summary>
        public void PcdRdTempReg(uint PcdConn,uint Address,uint Count,ref uint lpData)
        {
            PStatus( "PcdRdTempReg", Helper<LP_PcdRdTempReg>("PcdRdTempReg", ref m_PcdRdTempReg, DLL).Invoke(PcdConn,Address,Count,ref lpData));
        }


        /// <summary>
        /// The PcdRdText function retrieves the contents of a text.
        /// </summary>
        public void PcdRdText(uint PcdConn,uint Number,ref uint lpLength,StringBuilder lpszText)
        {
            PStatus( "PcdRdText", Helper<LP_PcdRdText>("PcdRdText", ref m_PcdRdText, DLL).Invoke(PcdConn,Number,ref lpLength,lpszText));
        }


        /// <summary>
        /// The PcdRdTextChar function retrieves the contents at a given offset of a text.
        /// </summary>
        public void PcdRdTextChar(uint PcdConn,uint Number,uint Offset,ref uint lpLength,StringBuilder lpszText)
        {
            PStatus( "PcdRdTextChar", Helper<LP_PcdRdTextChar>("PcdRdTextChar", ref m_PcdRdTextChar, DLL).Invoke(PcdConn,Number,Offset,ref lpLength,lpszText));
        }


        /// <summary>
        /// The PcdRdTextType function reads the text type.
        /// </summary>
        public void PcdRdTextType(uint PcdConn,uint Number,ref uint lpType)
        {
            PStatus( "PcdRdTextType", Helper<LP_PcdRdTextType>("PcdRdTextType", ref m_PcdRdTextType, DLL).Invoke(PcdConn,Number,ref lpType));
        }


        /// <summary>
        /// The PcdRdVersion function reads the firmware version information from A.S.4 (M1) or monitor (M2 +).
        /// </summary>
        public void PcdRdVersion(uint PcdConn,StringBuilder lpszVersion)
        {
            PStatus( "PcdRdVersion", Helper<LP_PcdRdVersion>("PcdRdVersion", ref m_PcdRdVersion, DLL).Invoke(PcdConn,lpszVersion));
        }
        public string PcdRdVersion(uint PcdConn)
        {
            StringBuilder version = new StringBuilder(16);
            this.PcdRdVersion(PcdConn, version);
            return version.ToString();
        }


        /// <summary>
        /// This function is used to initialize the elements of the PCDOPENDATA structure from a central .INI file.
        /// </summary>
        public void PcdReadOpendata(ref tagPCDOPENDATA lpOpenData,string lpFileName,string lpSectionName,uint Flags)
        {
            PStatus( "PcdReadOpendata", Helper<LP_PcdReadOpendata>("PcdReadOpendata", ref m_PcdReadOpendata, DLL).Invoke(ref lpOpenData,lpFileName,lpSectionName,Flags));
        }


        /// <summary>
        /// The PcdRestart function sends a command to a PCD to perform a specified restart depending on parameter passed.
        /// </summary>
        public void PcdRestart(uint PcdConn,uint Cpu,uint Type)
        {
            PStatus( "PcdRestart", Helper<LP_PcdRestart>("PcdRestart", ref m_PcdRestart, DLL).Invoke(PcdConn,Cpu,Type));
        }


        /// <summary>
        /// The PcdRun function executes a downloaded program.
        /// </summary>
        public void PcdRun(uint PcdConn,uint Cpu)
        {
            PStatus( "PcdRun", Helper<LP_PcdRun>("PcdRun", ref m_PcdRun, DLL).Invoke(PcdConn,Cpu));
        }


        /// <summary>
        /// The PcdSelectCpu function is used to select the default CPU for program transfer and remote CPU communication.
        /// </summary>
        public void PcdSelectCpu(uint PcdConn,uint Cpu)
        {
            PStatus( "PcdSelectCpu", Helper<LP_PcdSelectCpu>("PcdSelectCpu", ref m_PcdSelectCpu, DLL).Invoke(PcdConn,Cpu));
        }


        /// <summary>
        /// This function downloads a communcations device (channel) to the PG5Channels.INI central file
        /// </summary>
        public void PcdSetChannel(string lpszIniFile,string lpszChannelName,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdSetChannel", Helper<LP_PcdSetChannel>("PcdSetChannel", ref m_PcdSetChannel, DLL).Invoke(lpszIniFile,lpszChannelName,ref lpOpenData));
        }


        /// <summary>
        /// The PcdSetClockDialog function displays a modal dialog box in which the user can configure the clock.
        /// </summary>
        public void PcdSetClockDialog(uint PcdConn,IntPtr hParentWnd)
        {
            PStatus( "PcdSetClockDialog", Helper<LP_PcdSetClockDialog>("PcdSetClockDialog", ref m_PcdSetClockDialog, USR).Invoke(PcdConn,hParentWnd));
        }


        /// <summary>
        /// Sets attribut to the ASCIIServer to not clear Outputs at tasking transition is
        /// </summary>
        public void PcdSetNoClearOutputs(uint PcdConn,bool bNoClearOutputs)
        {
            PStatus( "PcdSetNoClearOutputs", Helper<LP_PcdSetNoClearOutputs>("PcdSetNoClearOutputs", ref m_PcdSetNoClearOutputs, DLL).Invoke(PcdConn,bNoClearOutputs));
        }


        /// <summary>
        /// The PcdSetParentWnd function sets the API function, many of which bring up dialog boxes, with the window handle of a parent window.
        /// </summary>
        public void PcdSetParentWnd(uint PcdConn,IntPtr hPWDlgParentWnd)
        {
            PStatus( "PcdSetParentWnd", Helper<LP_PcdSetParentWnd>("PcdSetParentWnd", ref m_PcdSetParentWnd, DLL).Invoke(PcdConn,hPWDlgParentWnd));
        }


        /// <summary>
        /// The PcdSetStation function changes the connected station to a specified Station. The controller must be run and connected before issuing PcdSetStation
        /// </summary>
        public void PcdSetStation(uint PcdConn,uint Station)
        {
            PStatus( "PcdSetStation", Helper<LP_PcdSetStation>("PcdSetStation", ref m_PcdSetStation, DLL).Invoke(PcdConn,Station));
        }


        /// <summary>
        /// The PcdSetStation function changes the connected station to a specified Station. The controller must be run and connected before issuing PcdSetStation
        /// </summary>
        public void PcdSetStationEx(uint PcdConn,uint Station,string ExtraStation)
        {
            PStatus( "PcdSetStationEx", Helper<LP_PcdSetStationEx>("PcdSetStationEx", ref m_PcdSetStationEx, DLL).Invoke(PcdConn,Station,ExtraStation));
        }


        /// <summary>
        /// Toggles between step by step and step out mode
        /// </summary>
        public void PcdSetStepMode(uint PcdConn,uint StepMode)
        {
            PStatus( "PcdSetStepMode", Helper<LP_PcdSetStepMode>("PcdSetStepMode", ref m_PcdSetStepMode, DLL).Invoke(PcdConn,StepMode));
        }


        /// <summary>
        /// The PcdSingleStep function executes a single instruction within a PCD controller.. If the instruction is a call type instruction, a complete subroutine is executed.
        /// </summary>
        public void PcdSingleStep(uint PcdConn)
        {
            PStatus( "PcdSingleStep", Helper<LP_PcdSingleStep>("PcdSingleStep", ref m_PcdSingleStep, DLL).Invoke(PcdConn));
        }


        /// <summary>
        /// The PcdStatusDialog function displays a modeless dialog box that displays status messages.
        /// </summary>
        public IntPtr PcdStatusDialog(IntPtr hParentWnd,ref tagPCDOPENDATA lpOpenData)
        {
            return Helper<LP_PcdStatusDialog>("PcdStatusDialog", ref m_PcdStatusDialog, USR).Invoke(hParentWnd,ref lpOpenData);
        }


        /// <summary>
        /// The PcdStop function halts program execution within a PCD.
        /// </summary>
        public void PcdStop(uint PcdConn,uint Cpu)
        {
            PStatus( "PcdStop", Helper<LP_PcdStop>("PcdStop", ref m_PcdStop, DLL).Invoke(PcdConn,Cpu));
        }


        /// <summary>
        /// Defines a synchronous trace
        /// </summary>
        public void PcdSyncTrace(uint PcdConn,uint condition,uint address,uint size)
        {
            PStatus( "PcdSyncTrace", Helper<LP_PcdSyncTrace>("PcdSyncTrace", ref m_PcdSyncTrace, DLL).Invoke(PcdConn,condition,address,size));
        }


        /// <summary>
        /// The PcdTestP800 function tests whether a PCD9 / P800 is connected to the PCD port.
        /// </summary>
        public void PcdTestP800(uint PcdConn)
        {
            PStatus( "PcdTestP800", Helper<LP_PcdTestP800>("PcdTestP800", ref m_PcdTestP800, DLL).Invoke(PcdConn));
        }


        /// <summary>
        /// The PcdUpload function uploads a program to a specified file path.
        /// </summary>
        public void PcdUpload(uint PcdConn,uint Cpu,string lpszFilename,uint Control,IntPtr hCallbackWnd)
        {
            PStatus( "PcdUpload", Helper<LP_PcdUpload>("PcdUpload", ref m_PcdUpload, USR).Invoke(PcdConn,Cpu,lpszFilename,Control,hCallbackWnd));
        }


        /// <summary>
        /// The PcdWRBData function writes data to a block.
        /// </summary>
        public void PcdWRBData(uint PcdConn,uint blockType,uint blockNumber,uint blockAddress,uint dataSize,string lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdWRBData", Helper<LP_PcdWRBData>("PcdWRBData", ref m_PcdWRBData, USR).Invoke(PcdConn,blockType,blockNumber,blockAddress,dataSize,lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdWRBDataStream function writes data in stream mode to a block.
        /// </summary>
        public void PcdWRBDataStream(uint PcdConn,uint blockType,uint blockNumber,uint blockSize,string lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdWRBDataStream", Helper<LP_PcdWRBDataStream>("PcdWRBDataStream", ref m_PcdWRBDataStream, USR).Invoke(PcdConn,blockType,blockNumber,blockSize,lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdWRFBData function writes data to a function block.
        /// </summary>
        public void PcdWRFBData(uint PcdConn,uint blockType,string blockName,uint blockAddress,uint dataSize,string lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdWRFBData", Helper<LP_PcdWRFBData>("PcdWRFBData", ref m_PcdWRFBData, USR).Invoke(PcdConn,blockType,blockName,blockAddress,dataSize,lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdWRFBDataStream function writes data in stream mode to a function block.
        /// </summary>
        public void PcdWRFBDataStream(uint PcdConn,uint blockType,string blockName,uint blockSize,string lpData,uint cookie,LP_RWPCDBLOCK_NOTIFY notify)
        {
            PStatus( "PcdWRFBDataStream", Helper<LP_PcdWRFBDataStream>("PcdWRFBDataStream", ref m_PcdWRFBDataStream, USR).Invoke(PcdConn,blockType,blockName,blockSize,lpData,cookie,notify));
        }


        /// <summary>
        /// The PcdWebServerSComm function sends data to the PCD webserver
        /// </summary>
        public void PcdWebServerSComm(uint PcdConn,uint RidNumber,uint PackN,string lpSrcData,uint SrcSize,ref uint lpAidNumber,ref byte lpDestData,ref uint lpDestSize)
        {
            PStatus( "PcdWebServerSComm", Helper<LP_PcdWebServerSComm>("PcdWebServerSComm", ref m_PcdWebServerSComm, DLL).Invoke(PcdConn,RidNumber,PackN,lpSrcData,SrcSize,ref lpAidNumber,ref lpDestData,ref lpDestSize));
        }


        /// <summary>
        /// The PcdWrAccu function sets the accu flags to the value specified.
        /// </summary>
        public void PcdWrAccu(uint PcdConn,uint Flags)
        {
            PStatus( "PcdWrAccu", Helper<LP_PcdWrAccu>("PcdWrAccu", ref m_PcdWrAccu, DLL).Invoke(PcdConn,Flags));
        }


        /// <summary>
        /// The PcdWrAllocation function downloads a memory allocation table to a PCD.
        /// </summary>
        public void PcdWrAllocation(uint PcdConn,ref tagPCDMEMALLOC lpMemAlloc,ref tagPCDSBUSDATA lpSbusData,ref tagPCDEXTHDR2 lpExtHeader,uint Control)
        {
            PStatus( "PcdWrAllocation", Helper<LP_PcdWrAllocation>("PcdWrAllocation", ref m_PcdWrAllocation, USR).Invoke(PcdConn,ref lpMemAlloc,ref lpSbusData,ref lpExtHeader,Control));
        }


        /// <summary>
        /// The PcdWrByte function writes a series of bytes starting at the specified address.
        /// </summary>
        public void PcdWrByte(uint PcdConn,uint Adds,uint Count,string lpData)
        {
            PStatus( "PcdWrByte", Helper<LP_PcdWrByte>("PcdWrByte", ref m_PcdWrByte, DLL).Invoke(PcdConn,Adds,Count,lpData));
        }


        /// <summary>
        /// This function is used to save the PCDOPENDATA structure members to the communications Window application .INI file
        /// </summary>
        public void PcdWrChanSetupToIni(string lpszIniFile,string lpszAppName,ref tagPCDOPENDATA lpOpenData)
        {
            PStatus( "PcdWrChanSetupToIni", Helper<LP_PcdWrChanSetupToIni>("PcdWrChanSetupToIni", ref m_PcdWrChanSetupToIni, DLL).Invoke(lpszIniFile,lpszAppName,ref lpOpenData));
        }


        /// <summary>
        /// The PcdWrClock function writes the real-time clock.
        /// </summary>
        public void PcdWrClock(uint PcdConn,ref tagPCDCLOCK lpClock)
        {
            PStatus( "PcdWrClock", Helper<LP_PcdWrClock>("PcdWrClock", ref m_PcdWrClock, DLL).Invoke(PcdConn,ref lpClock));
        }


        /// <summary>
        /// The PcdWrDB function writes a data block to a slave PCD.
        /// </summary>
        public void PcdWrDB(uint PcdConn,uint Number,uint Size,ref int lpData)
        {
            PStatus( "PcdWrDB", Helper<LP_PcdWrDB>("PcdWrDB", ref m_PcdWrDB, DLL).Invoke(PcdConn,Number,Size,ref lpData));
        }


        /// <summary>
        /// The PcdWrDBBytes function writes a database as a sequence of one byte items from the PCD.
        /// </summary>
        public void PcdWrDBBytes(uint PcdConn,uint Number,uint Offset,uint nBytes,string lpData)
        {
            PStatus( "PcdWrDBBytes", Helper<LP_PcdWrDBBytes>("PcdWrDBBytes", ref m_PcdWrDBBytes, DLL).Invoke(PcdConn,Number,Offset,nBytes,lpData));
        }


        /// <summary>
        /// The PcdWrDBItem function writes one or more items into a PCD data block.
        /// </summary>
        public void PcdWrDBItem(uint PcdConn,uint Number,uint Item,uint nItems,ref int lpData)
        {
            PStatus( "PcdWrDBItem", Helper<LP_PcdWrDBItem>("PcdWrDBItem", ref m_PcdWrDBItem, DLL).Invoke(PcdConn,Number,Item,nItems,ref lpData));
        }


        /// <summary>
        /// The PcdWrEEPROM function writes into the PCD EEPROM .
        /// </summary>
        public void PcdWrEEPROM(uint PcdConn,uint Address,uint Data)
        {
            PStatus( "PcdWrEEPROM", Helper<LP_PcdWrEEPROM>("PcdWrEEPROM", ref m_PcdWrEEPROM, DLL).Invoke(PcdConn,Address,Data));
        }


        /// <summary>
        /// The PcdWrExtHeader function uploads a new function code header.
        /// </summary>
        public void PcdWrExtHeader(uint PcdConn,ref tagPCDEXTHDR lpExtHdr)
        {
            PStatus( "PcdWrExtHeader", Helper<LP_PcdWrExtHeader>("PcdWrExtHeader", ref m_PcdWrExtHeader, DLL).Invoke(PcdConn,ref lpExtHdr));
        }


        /// <summary>
        /// The PcdWrExtHeader2 function uploads a new function code block header.
        /// </summary>
        public void PcdWrExtHeader2(uint PcdConn,ref tagPCDEXTHDR2 lpExtHdr)
        {
            PStatus( "PcdWrExtHeader2", Helper<LP_PcdWrExtHeader2>("PcdWrExtHeader2", ref m_PcdWrExtHeader2, DLL).Invoke(PcdConn,ref lpExtHdr));
        }


        /// <summary>
        /// The PcdWrExtMap function downloads an external memory allocation table.
        /// </summary>
        public void PcdWrExtMap(uint PcdConn,ref tagPCDEXTMAP lpExtMap)
        {
            PStatus( "PcdWrExtMap", Helper<LP_PcdWrExtMap>("PcdWrExtMap", ref m_PcdWrExtMap, DLL).Invoke(PcdConn,ref lpExtMap));
        }


        /// <summary>
        /// The PcdWrHeader function sets the PCD header.
        /// </summary>
        public void PcdWrHeader(uint PcdConn,uint Cpu,ref tagPCDHEADER lpHeader)
        {
            PStatus( "PcdWrHeader", Helper<LP_PcdWrHeader>("PcdWrHeader", ref m_PcdWrHeader, DLL).Invoke(PcdConn,Cpu,ref lpHeader));
        }


        /// <summary>
        /// The PcdWrIP function sets the value of the instruction pointer in Register 2.
        /// </summary>
        public void PcdWrIP(uint PcdConn,uint IP)
        {
            PStatus( "PcdWrIP", Helper<LP_PcdWrIP>("PcdWrIP", ref m_PcdWrIP, DLL).Invoke(PcdConn,IP));
        }


        /// <summary>
        /// The PcdWrIndex function sets the index flags to the value specified.
        /// </summary>
        public void PcdWrIndex(uint PcdConn,uint Index)
        {
            PStatus( "PcdWrIndex", Helper<LP_PcdWrIndex>("PcdWrIndex", ref m_PcdWrIndex, DLL).Invoke(PcdConn,Index));
        }


        /// <summary>
        /// The PcdWrMemory function writes a series of bytes starting at the specified address.
        /// </summary>
        public void PcdWrMemory(uint PcdConn,uint Address,uint Count,ref int lpData)
        {
            PStatus( "PcdWrMemory", Helper<LP_PcdWrMemory>("PcdWrMemory", ref m_PcdWrMemory, DLL).Invoke(PcdConn,Address,Count,ref lpData));
        }


        /// <summary>
        /// Writes the value of I/O or flags.
        /// </summary>
        public void PcdWrOF(uint PcdConn,uint Type,uint Address,uint Count,string lpData)
        {
            PStatus( "PcdWrOF", Helper<LP_PcdWrOF>("PcdWrOF", ref m_PcdWrOF, DLL).Invoke(PcdConn,Type,Address,Count,lpData));
        }
        public void PcdWrOF(uint PcdConn, uint Type, uint Address, string lpData)
        {
            this.PcdWrOF(PcdConn, Type, Address, (uint)lpData.Length, lpData);
        }

        /// <summary>
        /// Writes a level 1 or 2 password
        /// </summary>
        public void PcdWrP1Password(uint PcdConn,string Password,uint Access)
        {
            PStatus( "PcdWrP1Password", Helper<LP_PcdWrP1Password>("PcdWrP1Password", ref m_PcdWrP1Password, DLL).Invoke(PcdConn,Password,Access));
        }


        /// <summary>
        /// Writes a password to permit an access test.
        /// </summary>
        public void PcdWrPassword(uint PcdConn,string lpszPassword,uint Timeout)
        {
            PStatus( "PcdWrPassword", Helper<LP_PcdWrPassword>("PcdWrPassword", ref m_PcdWrPassword, DLL).Invoke(PcdConn,lpszPassword,Timeout));
        }


        /// <summary>
        /// Writes the password in dw format.
        /// </summary>
        public void PcdWrPasswordDw(uint PcdConn,uint dwPassword,uint Timeout)
        {
            PStatus( "PcdWrPasswordDw", Helper<LP_PcdWrPasswordDw>("PcdWrPasswordDw", ref m_PcdWrPasswordDw, DLL).Invoke(PcdConn,dwPassword,Timeout));
        }


        /// <summary>
        /// The PcdWrProgram function downloars one or more lines of a user program.
        /// </summary>
        public void PcdWrProgram(uint PcdConn,uint LineNo,uint nLines,ref int lpProg)
        {
            PStatus( "PcdWrProgram", Helper<LP_PcdWrProgram>("PcdWrProgram", ref m_PcdWrProgram, DLL).Invoke(PcdConn,LineNo,nLines,ref lpProg));
        }


        /// <summary>
        /// The PcdWrRTC function sets the values in the RTC or Year month register.
        /// </summary>
        public void PcdWrRTC(uint PcdConn,uint Type,uint Address,uint Count,ref int lpData)
        {
            PStatus( "PcdWrRTC", Helper<LP_PcdWrRTC>("PcdWrRTC", ref m_PcdWrRTC, DLL).Invoke(PcdConn,Type,Address,Count,ref lpData));
        }
        public void PcdWrRTC(uint PcdConn, uint Type, uint Address, int[] lpData)
        {
            this.PcdWrRTC(PcdConn, Type, Address, (uint)lpData.Length, ref lpData[0]);
        }

        /// <summary>
        /// The PcdWrSbusData function writes the SBUS assembly latches into the PCD.
        /// </summary>
        public void PcdWrSbusData(uint PcdConn,ref tagPCDSBUSDATA lpSbusData)
        {
            PStatus( "PcdWrSbusData", Helper<LP_PcdWrSbusData>("PcdWrSbusData", ref m_PcdWrSbusData, DLL).Invoke(PcdConn,ref lpSbusData));
        }


        /// <summary>
        /// The PcdWrStation function changes the station number of the PCD connected to the specified device port.
        /// </summary>
        public void PcdWrStation(uint PcdConn,uint Station)
        {
            PStatus( "PcdWrStation", Helper<LP_PcdWrStation>("PcdWrStation", ref m_PcdWrStation, DLL).Invoke(PcdConn,Station));
        }


        /// <summary>
        /// Writes the contents of a System Buffer. This buffer can hold the softkey menus that appear in the text-lines of the PCD11/12 serial LCD (number = SBUF_SERIAL_TEXTLINE)
        /// </summary>
        public void PcdWrSystemBuffer(uint PcdConn,uint Type,uint Address,uint Count,ref int lpData)
        {
            PStatus( "PcdWrSystemBuffer", Helper<LP_PcdWrSystemBuffer>("PcdWrSystemBuffer", ref m_PcdWrSystemBuffer, DLL).Invoke(PcdConn,Type,Address,Count,ref lpData));
        }


        /// <summary>
        /// The PcdWrTaskData function writes a task data location.
        /// </summary>
        public void PcdWrTaskData(uint PcdConn,uint Type,uint TaskId,uint Address,uint Count,string lpData)
        {
            PStatus( "PcdWrTaskData", Helper<LP_PcdWrTaskData>("PcdWrTaskData", ref m_PcdWrTaskData, DLL).Invoke(PcdConn,Type,TaskId,Address,Count,lpData));
        }


        /// <summary>
        /// The PcdWrTempFlag function writes the value of the common temporary flags.
        /// </summary>
        public void PcdWrTempFlag(uint PcdConn,uint Address,uint Count,string lpData)
        {
            PStatus( "PcdWrTempFlag", Helper<LP_PcdWrTempFlag>("PcdWrTempFlag", ref m_PcdWrTempFlag, DLL).Invoke(PcdConn,Address,Count,lpData));
        }


        /// <summary>
        /// The PcdWrTempReg function writes the value of the common temporary registers.
        /// </summary>
        public void PcdWrTempReg(uint PcdConn,uint Address,uint Count,ref int lpData)
        {
            PStatus( "PcdWrTempReg", Helper<LP_PcdWrTempReg>("PcdWrTempReg", ref m_PcdWrTempReg, DLL).Invoke(PcdConn,Address,Count,ref lpData));
        }


        /// <summary>
        /// The PcdWrText function writes a text body.
        /// </summary>
        public void PcdWrText(uint PcdConn,uint Number,uint Size,string lpszText)
        {
            PStatus( "PcdWrText", Helper<LP_PcdWrText>("PcdWrText", ref m_PcdWrText, DLL).Invoke(PcdConn,Number,Size,lpszText));
        }


        /// <summary>
        /// The PcdWrTextChar function writes a series of ASCII text characters to a specific offset within the specified text. If the specified text does not exist within PCD memory the PcdMakeText function should be called first to allocate space for the text.
        /// </summary>
        public void PcdWrTextChar(uint PcdConn,uint Number,uint Offset,uint Length,string lpszText)
        {
            PStatus( "PcdWrTextChar", Helper<LP_PcdWrTextChar>("PcdWrTextChar", ref m_PcdWrTextChar, DLL).Invoke(PcdConn,Number,Offset,Length,lpszText));
        }


        /// <summary>
        /// This function is used to save the PCDOPENDATA structure members to a central .INI file
        /// </summary>
        public void PcdWriteOpendata(ref tagPCDOPENDATA lpOpenData,string lpFileName,string lpSectionName,uint Flags)
        {
            PStatus( "PcdWriteOpendata", Helper<LP_PcdWriteOpendata>("PcdWriteOpendata", ref m_PcdWriteOpendata, DLL).Invoke(ref lpOpenData,lpFileName,lpSectionName,Flags));
        }
        public void RWPCDBLOCK_NOTIFY(ref byte lpData, uint sizeData, uint cookie, uint lParam)
        {
            PStatus( "RWPCDBLOCK_NOTIFY", Helper<LP_RWPCDBLOCK_NOTIFY>("RWPCDBLOCK_NOTIFY", ref m_RWPCDBLOCK_NOTIFY, DLL).Invoke(ref lpData, sizeData, cookie, lParam));
        }

        /// <summary>
        /// Creates a wrapper instance once the communication DLLs have been located.
        /// </summary>
        [ComVisible(false)]
        public static ISComm CreateObject(string pathName)
        {
            if (dllNames == null)
            {
                dllNames = new string[2];
            }
            if (m_hModule == null)
            {
                m_hModule = new IntPtr[] { IntPtr.Zero, IntPtr.Zero };
            }
            if (!getDllPath(pathName))
            {
                return null;
            }
            return new CSComm();
        }

        public string this[int index]
        {
            get { return dllNames[index]; }
            set { dllNames[index] = value; }
        }

        public string DllPath
        {
            get { return dllPath; }
        }

        private void PStatus(string functionName, int status)
        {
            if (status != 0)
            {
                throw new SCommErrorException(this, functionName, status);
            }
        }

        private T Helper<T>(string functionName, ref T functionDelegate, int dllIndex) where T : class
        {
            if (functionDelegate == null)
            {
                functionDelegate = Load(functionName, typeof(T), dllIndex) as T;
                if (functionDelegate == null)
                {
                    throw new FunctionNotFoundException(this, dllIndex);
                }
            }
            return functionDelegate;
        }

        [ComVisible(false)]
        public string CurrentFunctionName
        {
            get { return m_currentFunctionName; }
        }

        [ComVisible(false)]
        private Delegate Load(string functionName, Type functionType, int dllIndex)
        {
            Delegate function = null;
            m_currentFunctionName = functionName;
            try
            {
                if (m_hModule[dllIndex] == IntPtr.Zero)
                {
                    string currentDirectory = Directory.GetCurrentDirectory();
                    Directory.SetCurrentDirectory(Path.GetDirectoryName(this[dllIndex]));
                    m_hModule[dllIndex] = Win32.LoadLibrary(this[dllIndex]);
                    Directory.SetCurrentDirectory(currentDirectory);
                }
                if (m_hModule[dllIndex] != IntPtr.Zero)
                {
                    IntPtr procAddress = Win32.GetProcAddress(m_hModule[dllIndex], functionName);
                    if (procAddress != IntPtr.Zero)
                    {
                        function = Marshal.GetDelegateForFunctionPointer(procAddress, functionType);
                    }
                }
            }
            catch
            {
            }
            return function;
        }

        private static bool getDllPath(string defaultPath)
        {
            bool found = false;
            char separator = Path.DirectorySeparatorChar;
            if (string.IsNullOrEmpty(defaultPath))
            {
                StringBuilder folder = new StringBuilder(260);
                StringBuilder combined = new StringBuilder(260);
                SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, folder);
                PathCombine(combined, folder.ToString(), ".");
                string iniPath = combined.ToString();
                if (!PathIsRoot(iniPath))
                {
                    PathCombine(folder, iniPath, "..");
                    iniPath = folder.ToString();
                }
                iniPath = iniPath + separator + "ElveRo" + separator + "PG5_20" + separator + "LocalDir" + separator + "PG5Global.ini";
                GetPrivateProfileString("Global", "AppsDir", "", folder, 260, iniPath);
                dllPath = folder.ToString();
                if (dllPath == string.Empty)
                {
                    dllPath = Path.GetFullPath(".");
                }
            }
            else
            {
                dllPath = defaultPath;
            }

            if (File.Exists(dllPath + separator + "SCommDll52.dll"))
            {
                dllNames[DLL] = dllPath + separator + "SCommDll52.dll";
                dllNames[USR] = dllPath + separator + "SCommUsr52.dll";
                found = true;
            }
            else if (File.Exists(dllPath + separator + "SCommDll52D.dll"))
            {
                dllNames[DLL] = dllPath + separator + "SCommDll52D.dll";
                dllNames[USR] = dllPath + separator + "SCommUsr52D.dll";
                found = true;
            }
            return found;
        }
    }
}
