using System;
using System.Runtime.InteropServices;

namespace ElveRo.CALLAREL.SCommUtil
{
    /// <summary>Where SCommClient looks for the SComm driver first: the PG5 AppsDir or the driver's install key.</summary>
    public enum ESCommNativeClientSearchPriority
    {
        ScommDllFirst,
        RegistryFirst
    }

    /// <summary>Status of a native SComm call (the driver's codes, as 024 enumComStatus).</summary>
    public enum SCommComStatus
    {
        ComNoError = 0,
        SCOMM_COM_OK = ComNoError,
        /// <summary>The native driver could not be called.</summary>
        DRV_SCOMMDLL_NOTAVAILABLE = -1,
        PCD_NAK = 1,
        PCD_BCCERR = 3,
        PCD_INVALID = 4,
        PCD_P8CONN = 5,
        PCD_NORESP = 6,
        PCD_NORESP2 = 7,
        PCD_NODCD = 8,
        PCD_INUSE = 9,
        PCD_BADPARM = 10,
        PCD_VERIFERR = 11,
        PCD_OUTOFMEM = 12,
        PCD_WRONGCPU = 13,
        PCD_NOCPU = 14,
        PCD_TOFLASH = 15,
        PCD_DIFF = 16,
        PCD_CANTOPEN = 17,
        PCD_WRERROR = 18,
        PCD_RDERROR = 19,
        PCD_BADFILE = 20,
        PCD_CSERROR = 21,
        PCD_BADHDR = 22,
        PCD_CODESIZE = 23,
        PCD_TEXTSIZE = 24,
        PCD_EXTSIZE = 25,
        PCD_NOTINIT = 26,
        PCD_EPROM = 27,
        PCD_CANCEL = 28,
        PCD_NOTDEF = 29,
        PCD_RUNNING = 30,
        PCD_NOTPROG = 31,
        PCD_SPECIAL = 32,
        PCD_NOCHGEXT = 34,
        PCD_NOTOPEN = 35,
        PCD_TXERROR = 36,
        PCD_COMBUSY = 37,
        PCD_LOCKED = 40,
        PCD_BUG = 44,
        PCD_NOTSUP = 45,
        PCD_ALRDYDEF = 46,
        PCD_EXTHDR = 47,
        PCD_BADPWRD = 48,
        PCD_EXTHDRCS = 49,
        PCD_WRONGSTN = 50,
        PCD_WRONGFW = 51,
        PCD_NOPARITY = 52,
        PCD_NORTSCTS = 54,
        PCD_WRONGPCDTYPE = 55,
        PCD_SQLERR = 56,
        PCD_INTDATA = 63,
        PCD_EXCEPTION = 64,
        PCD_ASKPWRD = 65,
        PCD_NOTIMEOUT = 67,
        PCD_NODRIVER = 68,
        PCD_BUES_E = 69,
        PCD_BUES_A = 70,
        PCD_FDL_SAP = 71,
        PCD_BLKXSUM = 72,
        PCD_BLKABORT = 73,
        PCD_BLKSEQ = 74,
        PCD_OVRFLOW = 75,
        PCD_SYNTAX = 76,
        DRV_RETRY = 100,
        DRV_IOPENDING = 101,
        DRV_CALLBACK = 102,
        DRV_NOIMP = 103,
        DRV_PASSWORD = 104,
        DRV_DISCONNECT = 105,
        DRV_ENQUERY = 106,
        DRV_SEQNUM = 107
    }

    /// <summary>State of the controller (as 024 enumPCDStatus).</summary>
    public enum SCommPCDStatus
    {
        PCD_OFFLINE = 0,
        PCD_DISCONN = 1,
        PCD_RUN = 2,
        PCD_STOP = 3,
        PCD_HALT = 4,
        PCD_CRUN = 5,
        PCD_BADSTAT = 6,
        PCD_CSTOP = 7,
        PCD_TRACE = 8,
        PCD_FWBOOT = 9
    }

    /// <summary>The controller clock, laid out as the driver's PCDCLOCK (024 tagPCDCLOCK).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SCommPcdClock
    {
        public UInt16 WeekOfYear;
        public UInt16 DayOfWeek;
        public UInt16 Year;
        public UInt16 Month;
        public UInt16 Day;
        public UInt16 Hour;
        public UInt16 Minute;
        public UInt16 Second;
    }

    /// <summary>Port kinds (as 024 enumComPort); 16 bits like the driver's Port field.</summary>
    public enum SCommComPort : short
    {
        PCD_COM = 0,
        PCD_TAPI = 1,
        PCD_RAS = 2,
        PCD_PC104 = 3,
        PCD_BUES = 4,
        PCD_SOCKET = 5,
        PCD_SBUS_USB = 6,
        PCD_PROFI_SBUS = 7
    }

    /// <summary>S-Bus modes (as 024 enumSBusModes).</summary>
    public enum SCommSBusModes
    {
        PCD_PARITY = 0,
        PCD_BREAK = 1,
        PCD_DATA = 2,
        PCD_SDATA = 3
    }

    /// <summary>Protocols (as 024 enumProtocol).</summary>
    public enum SCommProtocol
    {
        PCD_P800 = 0,
        PCD_SBUS = 1
    }

    /// <summary>Baud rates (as 024 enumBaudRate).</summary>
    public enum SCommBaudRate
    {
        PCD_110 = 0,
        PCD_150,
        PCD_300,
        PCD_600,
        PCD_1200,
        PCD_2400,
        PCD_4800,
        PCD_9600,
        PCD_19200,
        PCD_38400,
        PCD_76800,
        PCD_57600,
        PCD_115200
    }

    /// <summary>Channel types (as 024 ChannelTypesTag).</summary>
    public enum SCommChannelTypesTag
    {
        CHANNEL_PGU = 1,
        CHANNEL_SBUS,
        CHANNEL_PC104,
        CHANNEL_BUES,
        CHANNEL_SBUS_MODEM,
        CHANNEL_SOCKET,
        CHANNEL_SBUS_USB,
        CHANNEL_PROFI_SBUS
    }

    /// <summary>S-Bus modes tried while connecting (as 024 enumSBusModesToTry).</summary>
    [Flags]
    public enum SCommSBusModesToTry
    {
        PCD_MODEDATA = 0x0001,
        PCD_MODEBREAK = 0x0002,
        PCD_MODEPARITY = 0x0004,
        PCD_MODESDATA = 0x0008
    }

    /// <summary>A station requested while opening (as 024 tagREQSTATION).</summary>
    public struct SCommReqStation
    {
        public UInt16 SbusStation;
        public UInt16 FdlStation;
        public UInt16 TcpPort;
        public UInt32 IpAddress;
    }

    /// <summary>
    /// The channel settings a connection is opened with, and the state the driver gives back (bPortOpen,
    /// bConnected); 023 INTPcdOpenData marshals it field by field.
    /// </summary>
    public struct SCommPcdOpenData
    {
        public SCommComPort Port;
        public Int16 Device;
        public bool bPguMode;
        public SCommSBusModes SbusMode;
        public SCommProtocol Protocol;
        public SCommBaudRate BaudRate;
        public UInt32 TsDelay;
        public UInt32 TnDelay;
        public UInt32 Timeout;
        public UInt32 BreakLen;
        public UInt32 UartFifoLen;
        public bool bDontClose;
        public bool bPortOpen;
        public bool bConnected;
        public SCommChannelTypesTag dwType;
        public String Channel;
        public String Section;
        public SCommSBusModesToTry ModeToTry;
        public UInt32 Cpu;
        public bool bAutoStn;
        public UInt32 Retry;
        public String DeviceName;
        public bool bUseModem;
        public bool bAutoAnswer;
        public String PhoneNumber;
        public UInt32 CountryCode;
        public UInt32 AreaCode;
        public String Location;
        public bool bUseDialing;
        public UInt32 DialRetry;
        public bool bBues;
        public IntPtr hPWDlgParentWnd;
        public SCommReqStation ReqestedStation;
        public Int16 SrcSap;
        public Int16 DstSap;
        public Int16 BDstSap;
    }
}
