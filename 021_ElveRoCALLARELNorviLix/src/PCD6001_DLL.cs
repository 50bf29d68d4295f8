/*
 * Declares the protocol's numeric codes: port kinds, acknowledgement kinds, size and range limits,
 * command numbers, special commands, driver message types, error codes, request flags and
 * controller states. A member without an explicit value takes the previous value plus one, so
 * inserting or reordering a member shifts every later code. Each enum's underlying type bounds the
 * values it can hold.
 */
namespace ElveRo.CALLAREL.NorviLix
{
    public enum PCDPort : byte
    {
        /// <summary>
        /// Numbering starts at 1, so PCD_XX7_3964 is 6 and no member has the value 0.
        /// </summary>
        PCD_ETHER_SBUS = 1,
        PCD_PROFI_SBUS,
        PCD_SERIAL_SBUS,
        PCD_USB_SBUS,
        PCD_MODEM_SBUS,
        PCD_XX7_3964,

        // names used by 006
        TcpIpPort = PCD_ETHER_SBUS,
        FdlPort = PCD_PROFI_SBUS,
        SerialPort = PCD_SERIAL_SBUS,
        UsbPort = PCD_USB_SBUS,
        // end of 006
    }

    public enum SbusAckNak : ushort
    {
        cACK = 0, /**< The PCD answered with an ACK */
        cNAK, /**< Nak */
        cNAK_PASSWORD, /**< Nak because of wrong password */
        cNAK_REDUCED, /**< Nak because this PCD doesn't support the given request */
        cNAK_PGU_ACTIVE,
    }

    /// <summary>
    /// The ACK/NAK codes that a slave answers with (the SbusAckNak values).
    /// </summary>
    public enum eError : ushort
    {
        ACK = (ushort)SbusAckNak.cACK,
        NAK = (ushort)SbusAckNak.cNAK,
        NakReduced = (ushort)SbusAckNak.cNAK_REDUCED,
    }

    public enum SbusSizes : ushort
    {
        PCD_VERSIONSIZE = 9,
    }

    /// <summary>
    /// Backed by int rather than ushort because PCD_MAXADDS, at 999999, exceeds the 16-bit range.
    /// </summary>
    public enum MediaMaxSize : int
    {
        PCD_MAXCPU    =  6,
        PCD_MAXREG    =  4095,
        PCD_MAXREGEX  =  16383,
        PCD_MAXIO     =  8191,
        PCD_MAXFLAG   =  8191,
        PCD_MAXTMR    =  1599,
        PCD_MAXCTR    =  1599,
        PCD_MAXTC     =  1599,
        PCD_MAXM      =  1,
        PCD_MAXK      =  16383,
        PCD_MAXFB     =  999,
        PCD_MAXPB     =  299,
        PCD_MAXSTR    =  5999,
        PCD_MAXSB     =  95,
        PCD_MAXPARM   =  255,
        PCD_MAXCOB    =  15,
        PCD_MAXXOB    =  31,
        PCD_MAXSEMA   =  99,
        PCD_MAXTEST   =  777,
        PCD_MAXADDS   =  999999,
        PCD_MAXDB1    =  3999,
        PCD_MAXDB     =  8191,
        PCD_MAXDBLEN1 =  383,
        PCD_MAXDBLEN  =  16384,
        PCD_MAXTEXT1  =  3999,
        PCD_MAXTEXT   =  8191,
        PCD_MAXTEXTLEN = 3072,
        PCD_MAXDEPTH    = 8,
    }

    public enum SbusNumbers : byte
    {
        /// <summary>
        /// Each group opens with an explicit value and the members after it count upward, so cRC is
        /// 0 and cRT is 7. Gaps such as 8 and 9 belong to no member.
        /// </summary>
        cRC = 0, cRD, cRF, cRI, cRK, cRO, cRR, cRT,
        cWC = 10, cWF, cWK, cWO, cWR, cWT,
        /// <summary>
        /// cRS and cRS0 share the value 20, so converting 20 back to a name cannot tell them apart.
        /// cRS1 through cRS7 are 21 to 27.
        /// </summary>
        cRS = 20, cRS0 = 20, cRS1, cRS2, cRS3, cRS4, cRS5, cRS6, cRS7,
        cBRS = 29,
        cRM = 30, cRP, cRV, cRX, cTA,
        cWM = 35, cWP, cWX,
        cGP = 40, cSC = 50, cSP = 60, cCC = 69,
        cRA = 70, cRB, cRH, cRN, cRU, cFH,
        cWA = 80, cWB, cWN, cWU,
        cCA = 90, cCF, cCO, cCR, cCT,
        cSW = 100,
        cCB = 110, cCH, cDP, cGC, cIP, cLC, cAC, cMX, cSI, cSS,
        /// <summary>
        /// cCX is 154, so the next group continues directly from 155 without a gap.
        /// </summary>
        cHU = 145, cRZ = 150, cWZ, cMZ, cCZ, cCX,

        // for flash reading storing 1 page = 256kByte
        cR1 = 155, cR2 = 156, cR3 = 157, cR4 = 158, cR5 = 159,

        /// <summary>
        /// From here the values are written in hex, where 0xa1 is 161. The highest value, cWBB at
        /// 0xc1, still fits the byte base type.
        /// </summary>
        cREE = 0xa1,
        cWEE = 0xa3,
        cFE = 0xa5, cWQ = 0xa6, cWSB = 0xa7, cRSB = 0xa8, cZZ = 0xaa,
        cAB = 0xab, cCMB = 0xac, cFLA = 0xad, cWFW = 0xae, cWEB = 0xaf,
        cRBB = 0xc0, cWBB = 0xc1,
    }

    public enum SpecialCommands : ushort
    {
        SCMD_PLUGINS = 0,  /**< Return a list of installed plugins */
        SCMD_PLUGIN_PORTS,

        // names used by 020
        PCD_GET_PCD_LIST = SCMD_PLUGINS,
        PCD_GET_PCD_PRT = SCMD_PLUGIN_PORTS,
        // end of 020
    }

    public enum RequestType : ushort
    {
        // these are the codes that DLL sends to the driver
        DRV_OPEN = 0,
        /// <summary>
        /// DRV_CLOSE is 1. The driver replies start at DRV_RSP, which is 4, and the codes run up to
        /// DLL_ERSP at 10.
        /// </summary>
        DRV_CLOSE,
        DRV_MSG,
        DRV_UNLOAD,

        // these are the codes that the driver sends back to the DLL
        // for a successful S-Bus response
        DRV_RSP,
        // for an error response from the driver
        DRV_ERSP,
        // error response denoting
        // that our resource is already in use by another process
        DRV_BUSY,

        // specify a SPECIAL command
        DRV_SCMD,

        // as above, but for communication between a requesting DLL
        // some colleague DLL running in the same process (not valid for driver)
        DLL_MSG,
        DLL_RSP,
        DLL_ERSP,

        // The other folders call these codes by their own names: the aliases below share the
        // values above, in one block per folder (each name once, in the block of the
        // lowest-numbered folder that uses it). A request from a plug-in to a client is DLL_MSG,
        // a client's data answer DLL_RSP and its ACK/NAK answer DLL_ERSP.

        // names used by 004
        OPEN_REQ = DRV_OPEN,
        CLOSE_REQ = DRV_CLOSE,
        ePARAMETERERROR_ANSWER = DRV_ERSP,
        ePDACCESSLOCKED_ANSWER = DRV_BUSY,
        SBUS_REQ = DLL_MSG,
        ePLUGIN_FWD = DLL_MSG,
        SBUS_RESP = DLL_RSP,
        DATA_REQUEST = DLL_RSP,
        eANSWER = DLL_RSP,
        telegramResponse = DLL_RSP,
        // end of 004

        // names used by 019
        Read = DLL_MSG,
        Write = DLL_ERSP,
        // end of 019

        // names used by 020
        PCD_OPEN = DRV_OPEN,
        PCD_CLOSE = DRV_CLOSE,
        ACK = DRV_RSP,
        NAC = DRV_ERSP,
        SCMD = DRV_SCMD,
        ACK_MSG = DLL_RSP,
        NAC_MSG = DLL_ERSP,
        // end of 020

        // names used by 021
        AckNak = DLL_ERSP,
        // end of 021

        // names used by 006: the driver's answers to a master client are DRV_RSP (data or ACK),
        // DRV_ERSP (error or NAK, with the error data) and DRV_BUSY (no answer yet, wait on)
        RT_INIT = DRV_OPEN,
        RT_EXIT = DRV_CLOSE,
        RT_GET_IO_INFO = DRV_SCMD,
        ServerAccess = DRV_MSG,
        REQ_DATA = DRV_MSG,
        ExchangePCD = DRV_MSG,
        RQ = DRV_MSG,
        Acknowledge = DRV_MSG,
        typeWrByteo = DRV_MSG,
        NdP = DRV_ERSP,
        PcdError = DRV_ERSP,
        RSP_NAK = DRV_ERSP,
        AcknowledgeNegative = DRV_ERSP,
        ENq = DRV_BUSY,
        MessageWait = DRV_BUSY,
        // end of 006

        // names used by 015
        Answer = DRV_RSP,
        Error = DRV_ERSP,
        // end of 015
    }

    /// <summary>
    /// Subset of the General.ErrorCode enum with codes that can be
    /// used in the CRequest.SetError() method.
    /// </summary>
    public enum ErrorCode : int
    {
        PCD_OK = 0,             /**< Everything went fine */
        PCD_NAK,                /**< The PCD answered with a NAK */
        PCD_COMMERR,            /**< Cannot communciate with the driver */
        PCD_NORESPONSE,         /**< Timeout waiting for PCD response */
        PCD_NOTOPEN,            /**< A PCD was not succesfully opened */
        PCD_ALREADYOPEN,        /**< Can't open new PCD, previous one not yet closed */
        PCD_NOPORT,             /**< Attempt to open unconfigured PCD port */
        PCD_NOPLUGIN,           /**< A required plugin could not be load or found */
        PCD_BADPARM,            /**< One or more function parameters are invalid */
        PCD_NOPCDCONN,          /**< No PCD connection available */
        PCD_NODRIVER,           /**< No PCD USB/Ethernet driver installed on this PC */
        /// <summary>
        /// DRV_ACK follows the PCD codes with the value 11, and the last member is 15.
        /// </summary>
        DRV_ACK,                /**< Driver protocol errors */
        DRV_PLGINERR,           /**< Error in plugin DLL */
        DRV_UNKNOWNSCMD,        /**< Invalid or unknown special command */
        DRV_INVALIDRESPONSE,    /**< Received wrong response type from driver */
        DRV_REQUEST_TYPE_NOTSUPPORTED,

        // Aliases used by the other folders, in one block per folder as in RequestType.

        // names used by 004
        ePcdNotResponding = PCD_NORESPONSE,
        ERR_ALREADY_OPEN = PCD_ALREADYOPEN,
        ERR_CLOSED = PCD_NOTOPEN,
        // end of 004

        // names used by 011
        AccessDevice = DRV_PLGINERR,
        General = DRV_PLGINERR,
        NoAccess = PCD_NOTOPEN,
        // end of 011

        // names used by 020
        ConnectionAlreadyOpen = PCD_ALREADYOPEN,
        ConnectionNotOpen = PCD_NOTOPEN,
        GeneralErrorAtHost = DRV_PLGINERR,
        UnknownRequest = DRV_REQUEST_TYPE_NOTSUPPORTED,
        UnknownSCMDCommand = DRV_UNKNOWNSCMD,
        // end of 020

        // names used by 006
        ClntParam = PCD_BADPARM,
        ConnectionLost = PCD_COMMERR,
        InvalidParameter = PCD_BADPARM,
        PcdRdMBx = PCD_COMMERR,
        PcdRdRTC = PCD_BADPARM,
        PcdWrRTC = PCD_BADPARM,
        SBU_PCD_IS_ALREADY_CONNECTED = PCD_ALREADYOPEN,
        SBU_PCD_IS_NOT_CONNECTED = PCD_NOTOPEN,
        SBU_RANGE_ERROR = PCD_BADPARM,
        typErrPcdParam = PCD_BADPARM,
        // end of 006

        // names used by 015: PlgCommManager tries a request again on ResponseTimeout, BadProtocol
        // (also the status 2 a dispatcher sets on a bad frame) and DeviceError
        BadCommand = DRV_UNKNOWNSCMD,
        BadProtocol = PCD_COMMERR,
        CrcCheckFailed = PCD_COMMERR,
        DeviceError = DRV_PLGINERR,
        ExConnection = PCD_COMMERR,
        PluginFailure = DRV_PLGINERR,
        ResponseTimeout = PCD_NORESPONSE,
        S_Connect_Failed = PCD_NOPORT,
        S_Receive_Failed = PCD_COMMERR,
        Timeout = PCD_NORESPONSE,
        // end of 015

        // names used by 010: a port that cannot be opened, a bad frame (tried again), a NAK
        CannotLoadplugin = PCD_NOPLUGIN,
        InvalidFrame = PCD_COMMERR,
        NAK = PCD_NAK,
        // end of 010

        // names used by 016
        PCD_INVALID = PCD_COMMERR,
        PCD_NAKERROR = PCD_NAK,
        UnknownError = DRV_PLGINERR,
        // end of 016

        // names used by 018
        ERR_PLUGIN_COMMUNICATION = PCD_COMMERR,
        ERR_PLUGIN_FAIL = PCD_NAK,
        GENERAL_ERROR = DRV_PLGINERR,
        // end of 018
    }

    public enum RequestFlags : ulong
    {
        F_NONE = 0,         /**< Clears flag values */
        F_RDSTATION = 1,    /**< Read PCD state after data access request */
        F_NORETRY = 2,      /**< Inhibit communication driver retry loop */
        FD_MASK = 0xf0000000L,  /**< Mask for driver errors, always cleared at BeginRequest() */
        /// <summary>
        /// F_RDSTATION and F_NORETRY are independent low bits, but the FD values are codes inside
        /// FD_MASK. FD_NORESP, 0x30000000, has the same bits as FD_BADSEQU and FD_BADAT together.
        /// Test a driver error with (flags &amp; FD_MASK) == code rather than with HasFlag.
        /// </summary>
        FD_BADSEQU = 0x10000000L, /**< Bad S-Bus sequence and FCS field response */
        FD_BADAT = 0x20000000L, /**< Bit errors in S-Bus protocol */
        FD_NORESP = 0x30000000L, /**< Time-out error */
        FD_NAKRESP = 0x40000000L, /**< NAK from PCD */

        // names used by 006
        NONE = F_NONE,
        // end of 006

        // names used by 016
        TypeMask = FD_MASK,
        PcdIdRead = FD_NORESP,
        // end of 016
    }

    public enum PCDStatus : byte
    {
        /// <summary>
        /// Values run in declaration order from 0 for PCD_OFFLINE to 9 for PCD_FWBOOT.
        /// </summary>
        PCD_OFFLINE = 0,   /**< Not online */
        PCD_DISCONN,       /**< DISCONNECTED mode */
        PCD_RUN,           /**< RUN mode */
        PCD_STOP,          /**< STOP mode */
        PCD_HALT,          /**< HALT mode */
        PCD_CRUN,          /**< Memory analysis with control loads in RUN mode */
        PCD_BADSTAT,       /**< Fatal error (e.g. RAMERR) */
        PCD_CSTOP,         /**< Memory analysis with control loads in STOP mode */
        PCD_TRACE,         /**< C: stepping mode */
        PCD_FWBOOT, /**< Firmware boot */

        // names used by 006: the states a status read tells apart; Compiling, Download and Backup
        // have no code above and get their own
        Run = PCD_RUN,
        Stop = PCD_STOP,
        Halt = PCD_HALT,
        NoConnection = PCD_DISCONN,
        NotResponding = PCD_OFFLINE,
        Compiling = 10,
        Download,
        Backup,
        // end of 006
    }
}
