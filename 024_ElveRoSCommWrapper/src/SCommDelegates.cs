using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ElveRo.SCommWrapper
{
    // Function types of the SCommDll52/SCommUsr52 exports that CSComm looks up and that no other file declares;
    // each has the parameters its CSComm wrapper passes.
    public delegate uint LP_PcdAToFFP([MarshalAs(UnmanagedType.LPStr)] string lpAscii, ref int lpStatus);
    public delegate int LP_PcdBuesDownload(uint PcdConn, uint Flags, [MarshalAs(UnmanagedType.LPStr)] string lpPcdInfo, uint PcdInfoVs, [MarshalAs(UnmanagedType.LPStr)] string lpszPcdFileName, uint PcdFileNameVs, [MarshalAs(UnmanagedType.LPStr)] string lpszFwBuFileName, uint FwBuFileVs, [MarshalAs(UnmanagedType.LPStr)] string lpszFwIsFileName, uint FwIsFileNameVs, [MarshalAs(UnmanagedType.LPStr)] string lpszOutputFileName, ref uint ErrorCode, StringBuilder lpszError, uint ErrorSize, IntPtr hCallbackWnd);
    public delegate int LP_PcdBuesExecSql(uint PcdConn, [MarshalAs(UnmanagedType.LPStr)] string lpszSqlCmd, ref IntPtr pSqlResult, ref uint lpSqlResultSize, ref uint lpErrorCode, ref IntPtr pError, ref uint lpErrorSize);
    public delegate int LP_PcdBuesSendFrame(uint PcdConn, uint Flags, uint SrcCnt, [MarshalAs(UnmanagedType.LPStr)] string lpSrc, ref uint DstCnt, ref byte lpDst);
    public delegate int LP_PcdChannelListEx(IntPtr hParentWnd, [MarshalAs(UnmanagedType.LPStr)] string chanIniFileName, uint dwFlags, ref tagPCDOPENDATA lpOpenData);
    public delegate int LP_PcdCompare(uint PcdConn, uint Cpu, [MarshalAs(UnmanagedType.LPStr)] string lpszFileName);
    public delegate int LP_PcdConnectEx(uint PcdConn, uint Cpu, uint Station, [MarshalAs(UnmanagedType.LPStr)] string ExtraStation, [MarshalAs(UnmanagedType.Bool)] bool bGetPassword);
    public delegate int LP_PcdConnectionDialogEx(IntPtr hParentWnd, [MarshalAs(UnmanagedType.LPStr)] string chanIniFileName, uint dwFlags, ref tagPCDOPENDATA lpOpenData);
    public delegate int LP_PcdConnectionDialogEx2(IntPtr hParentWnd, [MarshalAs(UnmanagedType.LPStr)] string persIniFileName, [MarshalAs(UnmanagedType.LPStr)] string chanIniFileName, uint dwFlags, ref tagPCDOPENDATA lpOpenData);
    public delegate int LP_PcdDownload(uint PcdConn, [MarshalAs(UnmanagedType.LPStr)] string lpszFileName, uint Cpu, uint Control, IntPtr hCallbackWnd);
    public delegate int LP_PcdDownloadBlock(uint PcdConn, [MarshalAs(UnmanagedType.LPStr)] string lpszFileName, uint BlockType, uint BlockNumber, uint Control, IntPtr hCallbackWnd);
    public delegate int LP_PcdEnterPassword(uint PcdConn, [MarshalAs(UnmanagedType.LPStr)] string lpszPassword);
    public delegate int LP_PcdFBDataDelete(uint PcdConn, uint blockType, [MarshalAs(UnmanagedType.LPStr)] string blockName, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
    public delegate int LP_PcdFBDataSize(uint PcdConn, uint blockType, [MarshalAs(UnmanagedType.LPStr)] string blockName, ref uint lpSize, ref uint lpCrc32);
    public delegate int LP_PcdFwDownload(uint PcdConn, uint Code, uint Count, [MarshalAs(UnmanagedType.LPStr)] string lpData);
    public delegate int LP_PcdFwDownloadData(uint PcdConn, uint Address, uint Count, [MarshalAs(UnmanagedType.LPStr)] string lpData);
    public delegate int LP_PcdGetDiagnostics(uint PcdConn, uint Code, uint Count, [MarshalAs(UnmanagedType.LPStr)] string lpParams, ref uint lpRresult);
    public delegate ushort LP_PcdGetFwFeatures([MarshalAs(UnmanagedType.LPStr)] string lpszVersion);
    public delegate int LP_PcdMultiMedia(uint PcdConn, [MarshalAs(UnmanagedType.LPStr)] string lpcRequest, ref uint ResponseMaxSize, StringBuilder lpResponse);
    public delegate int LP_PcdRDFBData(uint PcdConn, uint blockType, [MarshalAs(UnmanagedType.LPStr)] string blockName, uint blockAddress, ref uint lpDataSize, ref byte lpData, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
    public delegate int LP_PcdRDFBDataStream(uint PcdConn, uint blockType, [MarshalAs(UnmanagedType.LPStr)] string blockName, ref uint dataSize, ref byte lpData, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
    public delegate int LP_PcdRWBlock(uint PcdConn, uint FunType, uint SrcCnt, [MarshalAs(UnmanagedType.LPStr)] string lpSrc, ref uint lpDstCnt, ref byte lpDst);
    public delegate int LP_PcdRawXmit(uint PcdConn, uint SrcCnt, [MarshalAs(UnmanagedType.LPStr)] string lpSrc, ref uint DstCnt, ref byte lpDst);
    public delegate int LP_PcdRdChanSetupFromIni([MarshalAs(UnmanagedType.LPStr)] string lpszIniFile, [MarshalAs(UnmanagedType.LPStr)] string lpszAppName, ref tagPCDOPENDATA lpOpenData);
    public delegate int LP_PcdRdChanSetupFromIniEx([MarshalAs(UnmanagedType.LPStr)] string lpszChanIniFile, [MarshalAs(UnmanagedType.LPStr)] string lpszIniFile, [MarshalAs(UnmanagedType.LPStr)] string lpszAppName, ref tagPCDOPENDATA lpOpenData);
    public delegate int LP_PcdReadOpendata(ref tagPCDOPENDATA lpOpenData, [MarshalAs(UnmanagedType.LPStr)] string lpFileName, [MarshalAs(UnmanagedType.LPStr)] string lpSectionName, uint Flags);
    public delegate int LP_PcdSetStationEx(uint PcdConn, uint Station, [MarshalAs(UnmanagedType.LPStr)] string ExtraStation);
    public delegate int LP_PcdUpload(uint PcdConn, uint Cpu, [MarshalAs(UnmanagedType.LPStr)] string lpszFilename, uint Control, IntPtr hCallbackWnd);
    public delegate int LP_PcdWRBData(uint PcdConn, uint blockType, uint blockNumber, uint blockAddress, uint dataSize, [MarshalAs(UnmanagedType.LPStr)] string lpData, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
    public delegate int LP_PcdWRBDataStream(uint PcdConn, uint blockType, uint blockNumber, uint blockSize, [MarshalAs(UnmanagedType.LPStr)] string lpData, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
    public delegate int LP_PcdWRFBData(uint PcdConn, uint blockType, [MarshalAs(UnmanagedType.LPStr)] string blockName, uint blockAddress, uint dataSize, [MarshalAs(UnmanagedType.LPStr)] string lpData, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
    public delegate int LP_PcdWRFBDataStream(uint PcdConn, uint blockType, [MarshalAs(UnmanagedType.LPStr)] string blockName, uint blockSize, [MarshalAs(UnmanagedType.LPStr)] string lpData, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
    public delegate int LP_PcdWebServerSComm(uint PcdConn, uint RidNumber, uint PackN, [MarshalAs(UnmanagedType.LPStr)] string lpSrcData, uint SrcSize, ref uint lpAidNumber, ref byte lpDestData, ref uint lpDestSize);
    public delegate int LP_PcdWrByte(uint PcdConn, uint Adds, uint Count, [MarshalAs(UnmanagedType.LPStr)] string lpData);
    public delegate int LP_PcdWrChanSetupToIni([MarshalAs(UnmanagedType.LPStr)] string lpszIniFile, [MarshalAs(UnmanagedType.LPStr)] string lpszAppName, ref tagPCDOPENDATA lpOpenData);
    public delegate int LP_PcdWrDBBytes(uint PcdConn, uint Number, uint Offset, uint nBytes, [MarshalAs(UnmanagedType.LPStr)] string lpData);
    public delegate int LP_PcdWrOF(uint PcdConn, uint Type, uint Address, uint Count, [MarshalAs(UnmanagedType.LPStr)] string lpData);
    public delegate int LP_PcdWrP1Password(uint PcdConn, [MarshalAs(UnmanagedType.LPStr)] string Password, uint Access);
    public delegate int LP_PcdWrPassword(uint PcdConn, [MarshalAs(UnmanagedType.LPStr)] string lpszPassword, uint Timeout);
    public delegate int LP_PcdWrTaskData(uint PcdConn, uint Type, uint TaskId, uint Address, uint Count, [MarshalAs(UnmanagedType.LPStr)] string lpData);
    public delegate int LP_PcdWrTempFlag(uint PcdConn, uint Address, uint Count, [MarshalAs(UnmanagedType.LPStr)] string lpData);
    public delegate int LP_PcdWrText(uint PcdConn, uint Number, uint Size, [MarshalAs(UnmanagedType.LPStr)] string lpszText);
    public delegate int LP_PcdWrTextChar(uint PcdConn, uint Number, uint Offset, uint Length, [MarshalAs(UnmanagedType.LPStr)] string lpszText);
    public delegate int LP_PcdWriteOpendata(ref tagPCDOPENDATA lpOpenData, [MarshalAs(UnmanagedType.LPStr)] string lpFileName, [MarshalAs(UnmanagedType.LPStr)] string lpSectionName, uint Flags);

    // Structures the functions above take by reference (layout of the native declarations' neighbours).
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDEXTHDR
    {
        public byte bHasModem;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
        public string ModemName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string PCDReset;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string PCDInit;
        public byte bHasGway;
        public byte GwayPort;
        public byte GwayBaud;
        public byte GwayCpu;
        public byte GwayMode;
        public UInt16 GwayTout;
        public UInt16 GwayTSDel;
        public UInt16 GwayTNDel;
        public UInt16 Spare;
        public UInt16 GwayBreakLen;
    }

    // Program header of one CPU
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDHEADER
    {
        public UInt32 CodeSize;
        public UInt32 TextSize;
        public UInt32 ExtSize;
        public UInt32 Checksum;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)enumCountValues.PCD_PROGNAMESIZE + 1)]
        public string ProgName;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagPCDPHONEBOOK
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string PhoneNumber;
        public UInt32 CountryCode;
        public UInt32 AreaCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Location;
    }

    // One Profi-S-Bus interface of the extended header (PCD_EXTHDR_PROFISBUS0..2)
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDPROFISBUSDATA
    {
        public byte bHasProfiSbus;
        public byte Cpu;
        public byte Slot;
        public byte Station;
        public byte Baudrate;
    }

    // shell32 SHGetFileInfo result
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
