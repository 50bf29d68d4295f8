using System;
using System.Runtime.InteropServices;

namespace ElveRo.SCommWrapper
{
    public enum enumTraceBuffer
    {
        PCD_TRACEBUFFER = 0                          /* request trace buffer data */
    }

    public enum enumSysImplementation
    {
        PCD_SYSIMP_UNKNOWN1 = 0x0001,                  // Internal use
        PCD_SYSIMP_MEMORYSIZE = 0x0002,                // PCD0.M256 or PCD0.M512 are PCD0.Mxxx 
        PCD_SYSIMP_TRACEBUFFER = 0x0004,               // //PCD0.M141
        PCD_SYSIMP_EEPROMINFO = 0x0008,                // PCD0.M188 or higher
        PCD_SYSIMP_EEPROMINFOB2 = 0x0010,              // PCD0.M238 or higher
    }

    public enum enumSystemInformation
    {
        PCD_SYSIIMPLEMENTATION = 0,                   // returns enumSysImplementations
        PCD_SYSIMEMORYSIZE = 1,                       // returns the installed memesize in bytes
        PCD_SYSITRACEBUFSIZE = 2,                     // if the enum is valid the trace buffer is supported. If (pcd 20.. and fw 141..)
        PCD_SYSIEEPROMINFO = 3,                       // ptr to the tag.. from  Fw 150.x vf 
        PCD_SYSIEEPROMINFOB2 = 4,                     // ptr to the tag
        PCD_SYSICHGPGUSPEED = 5,                      // is the PGU speed changed?
        PCD_SYSIONBOARDINFO = 6,                      // ptr to the Tag
        PCD_SYSISAIANTINFO = 7,                       // is the Antenna info installed?
        PCD_SYSISLOTINFO = 8,                         // ptr to the tag
    }
    public enum enumComPort
    {
        PCD_COM = 0,                        // serial COM port
        PCD_TAPI = 1,                       // Win 2000/98
        PCD_RAS = 2,                        // NT
        PCD_PC104 = 3,                      // used by embedded PCDs
        PCD_BUES = 4,                       // PCD controll PC
        PCD_SOCKET = 5,                     // only a constant not implemented
        PCD_SBUS_USB = 6,                   // sbus directly to the serial port..
        PCD_PROFI_SBUS = 7,                 // profi sbus channel
        PCD_FIRST_PORT = PCD_COM,
        PCD_LAST_PORT = PCD_PROFI_SBUS

    };

    public enum enumComStatus
    {
        PCD_OK = 0,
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
        DRV_SEQNUM = 107,
    }

    public enum enumSBusModesToTry
    {
        PCD_MODEDATA = 0x0001,
        PCD_MODEBREAK = 0x0002,
        PCD_MODEPARITY = 0x0004,
        PCD_MODESDATA = 0x0008
    }
    public enum enumCountValues
    {
        PCD_VERSIONSIZE = 9,
        PCD_P800VERSSIZE = 8,
        PCD_MAXBAUDRATE = 12,
        PCD_MAXPROTOCOL = 2,
        PCD_MAXRETRY = 5,
        PCD_LANSIZE = 9,
        PCD_PROGNAMESIZE = 8
    };

    public enum enumCodeFwDownload
    {
        PCD_FWDNLD_START = 0,                       // load new FW, enter RAM mode
        PCD_FWDNLD_DATA = 0x01,                     // PCD1.M120.F0.5r FW
        PCD_FWDNLD_END = 0x02,                      // load new FW, enter FLASH mode
        PCD_FWDNLD_BAUDRATE = 0x03,                 // only during  PCD_FWDNLD_DATA
        PCD_FWDNLD_ERASE = 0x04,                    // only during  PCD_FWDNLD_DATA
        PCD_FWDNLD_FLASHCRD = 0x06,                 // only during  PCD_FWDNLD_DATA

        PCD_FWDNLD_STARTNEW = 0x010,                              // PCD4/6.Mx20
        PCD_FWDNLD_DATANEW = 0x011,                 // only during  PCD_FWDNLD_DATA
        PCD_FWDNLD_ENDNEW = 0x012,                              // PCD4/6.Mx20
        PCD_FWDNLD_HEADER = 0x020,                              // PCD4/6.Mx20
        PCD_FWDNLD_CHKDNLDHEADER = 0x021,                         // Download header-info..can be called at any time 
        PCD_FWDNLD_KEY = 0x083,                                 //  PCD4/6.Mx30
        PCD_FWDNLD_ABORT = 0x0ff
    };


    public enum enumSbusTypeToChange
    {
        PCD_CHG_SBUS_BAUDRATE = 0x0001,
        PCD_CHG_SBUS_DATALEN = 0x00002,
        PCD_CHG_SBUS_STOP = 0x0004,
        PCD_CHG_SBUS_PARITY = 0x0008,
        PCD_CHG_SBUS_MODE = 0x0010,
    }
    public enum enumCodeSysChange
    {
        PCD_SYSCHG_SBUS = 0                           // the param is the baudrate, stopbits, parity, mode
    }

    // Type of config items
    public enum enumPcdBlockType
    {
        PCD_BLOCK_COB = 0,              // relay outputs
        PCD_BLOCK_XOB = 0x001,          // relay inputs
        PCD_BLOCK_PB = 0x002,           // Flags
        PCD_BLOCK_FB = 0x003,         // extended Flags
        PCD_BLOCK_ST = 0x004,         // Registers
        PCD_BLOCK_TR = 0x005,         // extended Register
        PCD_BLOCK_TEXT = 0x006,         // Text
        PCD_BLOCK_DB = 0x007,         // Internal data
        PCD_BLOCK_SB = 0x008,         // Text  variables
        PCD_BLOCK_DBX = 10             // Data from extended memory
    }

    public enum enumPCDTASKDATAMEDIATYPE
    {
        PCD_TASK_FLAG = 0,            // the loaded location shows the flag
        PCD_TASK_REGISTER = 0x01,     // the loaded  location shows the reg
    }

    // Type of downloadable blocks for the bus
    public enum enumPCDBLOCKRWTYPES
    {
        PCDBLOCK_COB = 0,                    // not yet implemented
        PCDBLOCK_XOB = 0x001,                // not yet implemented
        PCDBLOCK_PB = 0x002,                 // Flags
        PCDBLOCK_FB = 0x003,                 // extended Flags
        PCDBLOCK_ST = 0x004,                 // Registers
        PCDBLOCK_TR = 0x005,                 // extended Register
        PCDBLOCK_TEXT = 0x006,                // Text
        PCDBLOCK_DB = 0x007,                // Internal data
        PCDBLOCK_SB = 0x008,               // Text variables
        PCDBLOCK_DBX = 9,           // Data from extended memory
        PCDBLOCK_BAC = 0x010,                // Data from the BAC intern  
        PCDBLOCK_CAN = 0x011,                // Data from the local CAN network 
        PCDBLOCK_LON = 0x012,                // Data from the local LON network 
        PCDBLOCK_CONF = 0x020,                          // Configuration memory (Fw148)
    }

    public enum enumPCDFUNRWTYPES
    {
        PCDWRITEBLOCKSTARTSTREAM = 0x0,             // starts a block download
        PCDWRITEBLOCKDATASTREAM = 0x001,            // sends this type multiple time a block
        PCDWRITEBLOCKENDSTREAM = 0x002,             // ends the paket
        PCDWRITEABORT = 0x07,
        PCDWRITEBLOCKDATA = 8,
        PCDREADBLOCKSTARTSTREAM = 0x010,            // starts a data upload
        PCDREADBLOCKDATASTREAM = 0x011,             // sends this type multiple time a block
        PCDREADABORT = 23,          //0x017,
        PCDREADBLOCKDATA = 24,           //0x018,
        PCDDELETEBLOCK = 32,             //0x020,
        PCDSIZEBLOCK = 33,           //0x021,

        PCDDNLDSTARTINHLT = 0x040,                // in case of a new fw
        PCDDNLDSTARTINRUN = 0x041,                // in case of a new fw
        PCDDNLDSTARTCHG = 0x042,                  // only to chang old fw data        
        PCDDNLDENDRUN = 0x048,             // in case of a new fw
        PCDDNLDENDSTOP = 0x049,            //in case of a new fw
        PCDDNLDENDCHG = 0x4A,              // only to close old fw data        
        PCDDNLDABORT = 0x04e,
        PCDDNLDPOLL = 0x04f,

    }

    public enum enumPCDBLOCKRWSTATUS
    {
        PCDBLOCKSTATUSACK = 0,                             // the block is aknowledge (OK)
        PCDBLOCKSTATUSDATA = 0x001,                            // the data sram or more data completed
        PCDBLOCKSTATUSBUSY = 0x002,                            // the block is busy and we need to try again
        PCDBLOCKSTATUSEND = 0x003,                             // the data sram is completed
        PCDBLOCKSTATUSEOF = 0x004,                             // the data textblock is completed, no data to read!

        PCDBLOCKSTATUSNAK = 0x080,                              // the block is rejected by the PCD
        PCDBLOCKSTATUSABORT = 0x0ff                             // general abort
    }

    public enum enumPcdConnectFlags
    {
        PCD_CHAN_NOFAILDLG = 0x001,         // no fail dialog
        PCD_CHAN_NOHANGUPONFAIL = 0x002,    // in case of connect fail, no hangup
        PCD_CHAN_NOPASSWORD = 0x004,        // no system password activation from the library
        PCD_CHAN_PUMPMSG = 0x008,           // special flags for the bues protocol
        PCD_CHAN_FORCEPGU9600 = 0x0010,     // force the PGU speed to 9600
        PCD_CHAN_STRICT = 0x0020,           // performs vithe serial port a version check before running
        PCD_CHAN_SKIPNOISE = 0x0040,        // skips noise characters on the serial port while synchronising
        PCD_CHAN_USECALLBACK = 0x010000,    // special flag for called in the callback to avoid recursive callbacks
    }

    public enum enumPCDCONNFLAG
    {
        PCD_FL_ISBUESPP = 0x001,
        PCD_FL_ISBUESUP = 0x002,
        PCD_FL_NOAUTODIAL = 0x004,
        PCD_FL_NOHANGUP = 0x008,
    }

    // set the mode for the sbus
    public enum enumSBusModes
    {
        PCD_PARITY = 0,         // sets the parity  mode
        PCD_BREAK = 0x001,        // sets the break
        PCD_DATA = 0x002,         // sets the normal data mode,
        PCD_SDATA = 0x003,        // sets the slow data mode
    }

    // the connection type
    public enum enumProtocol
    {
        PCD_P800 = 0,             // P800 protocol
        PCD_SBUS = 0x001,           // SBUS protocol
    }

    // connection level
    public enum enumProtocolLevel
    {
        PCD_LEVEL_INVALID = 0,          // reserved for internal use
        PCD_LEVEL_REDUCED = 0x001,        // in case of a close session
        PCD_LEVEL_FULL = 0x002,           // the full connectionis installed for all other opperation (synch..

        PCD_LEVEL_FORCE = unchecked((int)0x80000000),          // if this flag is set, a an existing connction will closed and a new connection is installed
    }

    public enum enumComCallback
    {
        PCD_CALLBACK_OPEN = 0,          // open progress window
        PCD_CALLBACK_TEXT = 0x001,          // open progress window, and show text
        PCD_CALLBACK_PROGRESS = 0x002,      // open progress window len is set here 
        PCD_CALLBACK_ASKCANCEL = 0x003,     // still active?
        PCD_CALLBACK_CLOSE = 0x004,         // no further callbacks! close prog window
        PCD_CALLBACK_ENABLESTOP = 0x005,    // special callback to enable a stop button
        PCD_CALLBACK_MSGOK = 0x006,         // presents a message box with only OK button
        PCD_CALLBACK_MSGOKCANCEL = 0x007,   // presents a message box with OK and cancel button
        PCD_CALLBACK_MSGBUTTON = 0x008,     //  presents a message box with user defined buttons
        PCD_CALLBACK_MSGYESNO = 0x009,      // presents a message box with Yes and No button
        PCD_CALLBACK_PROGRESS_TXT = 10,     // presents a progress with user defined text
        PCD_CALLBACK_CHOICEOPEN = 11,     // open the presents a progress with user defined text
        PCD_CALLBACK_TEXTCHOICE = 12,    // Progress with text and a combobox acording defined id
        PCD_CALLBACK_MSGCHOICEID = 13
    }


    // download flag, which parts should be downloaded
    public enum enumPcdDownLoadFlags
    {
        PCD_CODE = 0x001,               // the code
        PCD_TEXT = 0x002,               // the text segment
        PCD_EXTMEM = 0x004,             // the extended memory
        PCD_IB = 0x008,                 // the initialized flags and register
        PCD_VERIFY = 0x010,             // automatic verification
        PCD_ERRDLG = 0x020,             // Error Dialogs
        PCD_STOPDLG = 0x040,            // Allow the user to stop the download
        PCD_OKEND = 0x080,              // Present an ok dialog befor restarting the PCD
        PCD_OVRDLG = 0x0100,            // message box if the source file has a heigher memory usage
        PCD_NOSTOP = 0x0200,            // do not stop the pcd or checks the PCD stop state
        PCD_NORUN = 0x0400,             // after download do not restart the pcd((app only)
        PCD_EMISEG_NONE = 0x0800,           // only used if the application needs a legcy feature
        PCD_EMISEG_COMPACT = 0x01000,   // only used for the new P5.Z36x proto controller
        PCD_AUTOMEMALLOC = 0x02000,     // in case the PCD controller is not the same configuration, tries a new memory allocations
        PCD_NOCLROUTPUTS = 0x04000,     // clears the PCD outputs before download (ExecStop is normaly executed before)
        PCD_WARMSTART = 0x08000,        // initiate a warm start after download
        PCD_USECALLBACK = 0x010000,     // special flag for called in the callback to avoid recursive callbacks

        PCD_BACKUPEXTENMEMTOFLASH = 0x0020000,  // Backup the external memory to flash card before a new program download
        PCD_COPYTOFLASH = 0x040000,             // {PCDnDown) copy existing program to flash

        PCD_ALLSEGS = 0x0 + PCD_CODE + PCD_TEXT + PCD_EXTMEM,                              // download all segments
        PCD_DEFAULT = 0x0 + PCD_CODE + PCD_TEXT + PCD_EXTMEM + PCD_ERRDLG + PCD_STOPDLG +
                                    PCD_OKEND + PCD_OVRDLG, // default flags
        PCD_FL_KEEPSUBSYS = 0x010000000

    }

    public enum enumMaxValues
    {
        PCD_MAXCPU = 6,              // number of avaliable CPUs
        PCD_MAXREG = 0xfff,                   // number of available  PCD registers
        PCD_MAXREGEX = 0x3fff,                 // number of available  extended register
        PCD_MAXIO = 0x1fff,
        PCD_MAXFLAG = 0x1fff,
        PCD_MAXFLAGEX = 0x37ff,
        PCD_MAXTMR = 0x063f,
        PCD_MAXCTR = 0x063f,
        PCD_MAXTC = 0x063f,
        PCD_MAXM = 0x01,
        PCD_MAXK = 0x3fff,
        PCD_MAXFB = 0x07cf,
        PCD_MAXPB = 0x03e7,
        PCD_MAXSTR = 0x176f,
        PCD_MAXSB = 0x5f,                   //  number of extended text variables
        PCD_MAXPARM = 0xff,
        PCD_MAXCOB = 0x1f,
        PCD_MAXXOB = 0x3f,
        PCD_MAXSEMA = 0x063,
        PCD_MAXTEST = 0x0309,
        PCD_MAXADDS = 999999,               // address of break
        PCD_MAXDB1 = 3999,            // old fw 
        PCD_MAXDB = 0x01fff,           // number of bytes 
        PCD_MAXDBLEN1 = 192 * 2 - 1,            // old fw 
        PCD_MAXDBLEN = 0x04000,           // number of bytes 
        PCD_MAXTEXT1 = 3999,           // old fw  
        PCD_MAXTEXT = 0x01FFF,            //  number of bytes
        PCD_MAXTEXTLEN = 65534,           // newer FW 
        PCD_MAXTEXTLEN1 = 1536 * 2,               //  number of bytes  old fw
        PCD_MAXDEPTH = 32                   // history
    };

    public enum enumInitValues
    {
        PCD_INIT_RAM = 0xa55a,                       // start PCD after control transfer in RAM mode
        PCD_INIT_RAMPW = 0xa956,                      // start PCD after control transfer in RAM mode
        PCD_INIT_EPROM = 0x5aa5,                      // start PCD after control transfer in FLASH mode
        PCD_INIT_EPROMPW = 0x56a9,                            // start PCD after control transfer in FLASH mode
        PCD_INIT_FLASH = 0x0a5a5,                      // start PCD after control transfer in FLASH mode
        PCD_INIT_FLASHPW = 0x0659a,                            // start PCD after control transfer in FLASH mode
    };

    public enum enumPCDStatus
    {
        PCD_OFFLINE = 0,
        PCD_DISCONN = 1,    //Phone line is disconnected
        PCD_RUN = 2,        //PCD is runnning
        PCD_STOP = 3,       //Program stopped at "end" instruction
        PCD_HALT = 4,       //Program stopped at Stop instruction
        PCD_CRUN = 5,       //PCD is start with FLASH (dangerous alert)
        PCD_BADSTAT = 6,    //PCD is defective
        PCD_CSTOP = 7,      //,PCD is start with FLASH
        PCD_TRACE = 8,      // Trace Mode Active
        PCD_FWBOOT = 9      //,The firmware kernel is not verified --> update the firmware if possible

    };



    public enum enumProgressAction
    {
        PCD_CALLBACK_ACTION_INIT = 0,       // pops up the init dialog (autodetection)
        PCD_CALLBACK_ACTION_CODE = 1,       // pops up the code download dialog
        PCD_CALLBACK_ACTION_TEXT = 2,       // pops up the text download dialog 
        PCD_CALLBACK_ACTION_EXT = 3,        // Map ext memory
        PCD_CALLBACK_ACTION_EMI = 4,
        PCD_CALLBACK_ACTION_REST = 5,       // resrart of pcd
        PCD_CALLBACK_ACTION_FLASH = 6,      //Flash card access
        PCD_CALLBACK_ACTION_NONE = 7,       // no callbacks
        PCD_CALLBACK_ACTION_SQL = 8,        // update file
        PCD_CALLBACK_ACTION_FLASHERASE = 9  // Flashcard progress

    };

    public enum enumFwFeature
    {
        PCD_FEATURE_EXTENDEDHEADER = 0x0001,
        PCD_FEATURE_BREAKPARITY = 0x0002,
        PCD_FEATURE_DATAMODE = 0x0004,
        PCD_FEATURE_WARMSTART = 0x0008,
        PCD_FEATURE_GATEWAY = 0x0010,
        PCD_FEATURE_SYSTEMINFO = 0x0020,
        PCD_FEATURE_EXTENDEDSFC = 0x0040,
        PCD_FEATURE_EXTENDEDREGS = 0x0080,
    }

    public enum enumTextType
    {
        PCD_TEXTTYPE_UNDEF = 0x0
       ,PCD_TEXTTYPE_TEXT = 0x001
       ,PCD_TEXTTYPE_LAN = 0x002
       ,PCD_TEXTTYPE_ILAN = 0x003
       ,PCD_TEXTTYPE_DB = 0x004
    }

    public enum enumPcdRestart
    {
        PCD_COLD = 0
       ,PCD_WARM = 0x001
    }

    public enum enumFlashcardType
    {
        PCD_FLAHCARD_TORAM = 0,
        PCD_FLAHCARD_TOFLASH = 0x01,
        PCD_FLAHCARD_READLINE = 0x02,
        PCD_FLAHCARD_FWTOFLASH = 0x04,
        PCD_FLAHCARD_POLL = 0x0ff
    }

    public enum enumFlashErase
    {
        PCD_FLASH_ERASE_ALL = 0,
        PCD_FLASH_ERASE_HEADER = 0x01,        // erases the header of the user program
        PCD_FLASH_ERASE_CPUPROG = 0x02,       // erases the chunck of the user program corrsponding the cpu
        PCD_FLASH_ERASE_ALLPROGS = 0x09,   // erases all User program parts
        
        PCD_FLASH_SET_READ_MODE = 0x0A,
        PCD_FLASH_LAST = PCD_FLASH_SET_READ_MODE
   }

    public enum enumPcdPasswordState
    {
        PCD_PASSWORD_NONE = 0,    //PCD has no password    
        PCD_PASSWORD_ENABLE = 0x01,    //PCD is password protected   
        PCD_PASSWORD_DISABLE = 0x02     //PCD has no password but trys to set/change/disable   
    }


    public enum enumPcdExtHdrFeatureType
    {
        PCD_EXTHDR_MODEM_NAME = 0x001,
        PCD_EXTHDR_MODEM_RESET = 0x002,
        PCD_EXTHDR_MODEM_INIT = 0x003,
        PCD_EXTHDR_MODEM = 0x004,
        PCD_EXTHDR_GATEWAY = 0x0a,
        PCD_EXTHDR_TCPIPGWAY = 0x0b,
        PCD_EXTHDR_PROFISBUSGWAY = 0x0c,
        PCD_EXTHDR_GWAYSTNRANGE = 0x0d,
        PCD_EXTHDR_IP = 0x014,
        PCD_EXTHDR_IP2 = 0x015,
        PCD_EXTHDR_PROFISBUS0 = 0x01e,
        PCD_EXTHDR_PROFISBUS1 = 0x01f,
        PCD_EXTHDR_PROFISBUS2 = 0x020,
        PCD_EXTHDR_PCDOPTFLAGS = 0x028,
        PCD_EXTHDR_IPDHCP1 = 0x032,
        PCD_EXTHDR_IPDHCP2 = 0x033
    }

    public enum enumPCDOPTFLAGS
    {
        PCDOPTFLAG_RESETOUTPUTENABLE = 0x0001,  //Resetting the Outputs before Program starts
        PCDOPTFLAG_XOB1ENABLE = 0x0002,          //Activate device input XOB1 to stop and trace the program in FREE RUN mode
        PCDOPTFLAG_RUNHALTENABLE = 0x04,         //Run/Halt switch enable
        PCDOPTFLAG_FULLRS232 = 0x8,             //The RS232 channel on the PCD control output terminal block uses the DTR and RTS lines in addition to TXD, RXD, CTS and DCD.
        PCDOPTFLAG_TERMINATION = 0x010,          //Last station of the PCD network enables the built-in terminating resistors
        PCDOPTFLAG_ETHERNETRIO = 0x020,          // Indicates that it is an RIO with ethernet (disable the port.. in flash mode)
    }

    public enum enumSyncTraceCondition
    {
        PCD_SYNCTRACE_IL = 0x00,                          // stops at a instruction with that line number
        PCD_SYNCTRACE_FUP = 0x01                         // stops at a network
    }

    // Structures
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDBPITEM
    {
        public byte Type;
        public byte Condition;
        public UInt32 Param1;
        public UInt32 Param2;
    }

    // Breakpoint definition
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDBREAKPOINT
    {
        public tagPCDBPITEM A;
        public tagPCDBPITEM B;
    }

    // call stack item
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDCALLSTACK
    {
        public byte BlockType;     // type of the block where the call was executed
        public UInt16 BlockNumber; // number of the block where the call was executed
        public UInt32 ReturnAdds;  // return address on the stack
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDEXT
    {
        public UInt32 ExtStart;    // start of segment
        public UInt32 ExtUsed;     // amount of used memory
        public UInt32 ExtFree;     // amount of avaliable memory
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDEXTHDR2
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
        public byte bHasGwayStnRange;
        public byte GwayFromStn;
        public byte GwayToStn;

        public byte bHasIP;
        public byte IPVersion;
        public byte IPCpu;
        public byte IPSlot;
        public UInt16 IPNode;
        public byte IPType;
        public byte bIPDHCP;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] IPAddress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] IPSubnetMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] IPGateway;
        public tagPCDIPMODULEDATA IPModule2;

        public tagPCDPROFISBUSDATA ProfiSbus1;
        public tagPCDPROFISBUSDATA ProfiSbus2;
        public tagPCDPROFISBUSDATA ProfiSbus3;
        public byte bHasSbusModem;
        public byte ModemPort;
        public byte ModemCpu;
        public byte ModemBaudRate;
        public byte ModemSbusMode;
        public UInt16 ModemTsDelay;
        public UInt16 ModemTnDelay;
        public UInt16 ModemTimeout;
        public byte bHasProfiSbusGway;
        public byte ProfiSbusGwayCpu;
        public byte ProfiSbusGwaySlot;
        public byte ProfiSbusGwayFromStn;
        public byte ProfiSbusGwayToStn;
        public UInt16 ProfiSbusGwayTimeout;
        public byte ProfiSbusGwaySAP;
        public byte ProfiSbusGwaySlaveSAP;
        public byte ProfiSbusGwayBCSAP;
        public byte bHasTcpipGway;
        public byte TcpipGwayCpu;
        public byte TcpipGwaySlot;
        public byte TcpipGwayFromStn;
        public byte TcpipGwayToStn;
        public UInt16 TcpipGwayTimeout;

        public UInt16 nUnknownRecords;
        public UInt32 dwPcdOptFlags;
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDEXTMAP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)enumMaxValues.PCD_MAXCPU)]
        public tagPCDEXT[] Map;
        public UInt32 Checksum;
    }

    // Halt registers
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDHALTREG
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string Text;
        public UInt32 Adds;
        public tagDateTime DateTime;
    }

    // FW history record
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDHISTORY
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string Message;
        public UInt32 Location; 
        public tagPCDCLOCK Date;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagPCDINTERNALDATA
    {
        public UInt32 nLevel;
        public UInt32 Cpu;
        public UInt32 CpuType;
        public UInt32 CpuSubType;
        public UInt32 CpuStatus;
        public UInt32 BaseAdds;
        public UInt32 CodeStart;
        public UInt32 CodeEnd;
        public UInt32 CodeLast;
        public UInt32 UserEnd;
        public UInt32 UserLast;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bP800OldFW;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEPROM;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bFlashEPROM;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bHasExt;
        public UInt32 MaxCpu;
        public UInt32 CpuCount;
        public UInt32 PasswordState;
        // Flags from the project 
        public UInt32 BuesFlags;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDCALLBACK
    {
        public UInt32 dwSize;
        public UInt32 dwID;
        public UInt32 dwData;       // anything the programm need as a call data
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDIPMODULEDATA
    {
        public byte bIPModuleUsed;
        public byte Version;
        public byte bIPPguPort;
        public byte IPCpu;
        public Int32 IPSlot;
        public Int32 IPNode;
        public byte bIPDHCP;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szIPAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szIPSubnetMask;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szIPGateway;
        public UInt32 dwIPServerFlags;
        public UInt32 dwIPClientFlags;
    }



    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDMEMALLOC
    {
        public UInt32 CodeSeg; // amount of memory for the program code
        public UInt32 TextSeg;    //amount of memory for the texts
        public UInt32 ExtSeg;     // amount of memory for the variable memory
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagPCDCOMSTATISTICS
    {
        public UInt32 retryCount;
        public UInt32 errorCount;
        public UInt32 requestCount;
        public UInt32 lastStatusCode;
    }


    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagDateTime
    {
        public UInt16 Year;
        public UInt16 Month;
        public UInt16 Day;
        public UInt16 Hour;
        public UInt16 Minute;
        public UInt16 Second;
    }

    // PCD Clock
    [StructLayout(LayoutKind.Sequential)]
    public struct tagPCDCLOCK
    {
        // week of year
        public UInt16 WeekOfYear;
        // 0..7 Day
        public UInt16 DayOfWeek;
        // structure of higher clock format
        public tagDateTime DateTime;

    }

    // general open structure
    // new structure to simplify the handling
    [StructLayout(LayoutKind.Sequential)]
    public struct tagPCDOPENDATA
    {
        public Int16 Port;
        public Int16 Device;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bPguMode;
        public UInt32 SbusMode;
        public UInt32 Protocol;
        public UInt32 BaudRate;
        public UInt32 TsDelay;
        public UInt32 TnDelay;
        public UInt32 Timeout;
        public UInt32 BreakLen;
        public UInt32 UartFifoLen;

        [MarshalAs(UnmanagedType.Bool)]
        public bool bDontClose;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bPortOpen;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bConnected;
        public UInt32 dwType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Channel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Section;
        public UInt32 ModeToTry;
        public UInt32 Cpu;
        public Int32 bAutoStn;
        public UInt32 Retry;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string DeviceName;
        public Int32 bUseModem;
        public Int32 bAutoAnswer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string PhoneNumber;
        public UInt32 CountryCode;
        public UInt32 AreaCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Location;
        public Int32 bUseDialing;
        public UInt32 DialRetry;
        public Int32 bBues;
        public IntPtr hPWDlgParentWnd;
        public tagREQSTATION ReqStation;
        public Int16 SrcSap; // ip module port
        public Int16 DstSap;// source port farther protocols
        public Int16 BDstSap;// destination port farther protocols
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 70)]
        public byte[] Reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagPCDMULTIBLOCKADDRESS
    {
        public byte blockType;
        public UInt16 blockNumber;
        public UInt32 blockAddress;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tagDNLDBLOCKINFO
    {
        public byte blockType;
        public UInt16 blockNumber;
    }
}
