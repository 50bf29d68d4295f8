/*
 * Codes of the Ether-S-Bus frames and of a request's state, as the master plug-ins (017) name
 * them. A state is stored in PlgRequest.CommStatus and read as an ErrorCode, so success is 0 and
 * the error states are the ErrorCode values of the same meaning.
 */
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SB_PluginUtils
{
    public enum EState
    {
        e_PlgComplete = (int)ErrorCode.PCD_OK,
        e_PlgAcknowledged = (int)ErrorCode.PCD_OK,
        e_PlgFailed = (int)ErrorCode.PCD_NAK,
        e_PlgSbusSyntaxErr = (int)ErrorCode.PCD_COMMERR,
        e_PlgInvalidTelegramSize = (int)ErrorCode.PCD_BADPARM,
    }

    /// <summary>
    /// The attribute byte after the header: a reply with data, or an ACK/NAK reply.
    /// </summary>
    public enum EPcdFrameTypes : byte
    {
        PCD_REQUEST = 1,
        PCD_RESPONSE = 2,
        PCD_INVALID = 0xFF,
    }

    /// <summary>
    /// The attribute byte of a request.
    /// </summary>
    public enum EProtocolFlags : byte
    {
        PROT_NORMAL = 0,
    }

    /// <summary>
    /// The header's protocol byte.
    /// </summary>
    public enum PCDSocketTypes : byte
    {
        PROT_REQUESTREPLY = 0,
    }

    public enum EPcdAckNackCodes : byte
    {
        PCD_ACK = (byte)SbusAckNak.cACK,
        PCD_NAK = (byte)SbusAckNak.cNAK,
        PCD_NAK_PWD = (byte)SbusAckNak.cNAK_PASSWORD,
        PCD_NAK_ReduceProtocol = (byte)SbusAckNak.cNAK_REDUCED,
        PCD_NAK_BADPGU = (byte)SbusAckNak.cNAK_PGU_ACTIVE,
    }

    /// <summary>
    /// Test codes in a request's top flag bits (RequestFlags.FD_MASK): expect the next sequence
    /// number, force a bad attribute byte, send without waiting for a reply.
    /// </summary>
    public enum ERequestFlags : uint
    {
        REQ_Retry = (uint)RequestFlags.FD_BADSEQU,
        REQ_ForceError = (uint)RequestFlags.FD_BADAT,
        REQ_SendOnly = (uint)RequestFlags.FD_NORESP,
    }
}

namespace ElveRo.CALLAREL.SB_PluginUtils
{
    // used by 010: a serial frame's state in PlgRequest.CommStatus, read as an ErrorCode (a NAK is
    // not tried again, a bad frame is)
    public enum ECOMM_STATUS
    {
        PCD_OK = (int)ErrorCode.PCD_OK,
        PCD_ACK_NAK_ERROR = (int)ErrorCode.PCD_NAK,
        PCD_PROT_ERROR = (int)ErrorCode.PCD_COMMERR,
    }

    /// <summary>
    /// used by 010: the test codes of RequestFlags.FD_MASK that the serial dispatcher reads
    /// </summary>
    public enum EPlgRequestFlags : ulong
    {
        PCD_REQUEST_DUPLICATE_MSG = (ulong)RequestFlags.FD_BADSEQU,
        PCD_REQUEST_REPEAT_MSG = (ulong)RequestFlags.FD_BADAT,
    }

    // used by 016: the state of a Profi-S-Bus exchange, read as an ErrorCode (a missing data frame
    // counts as no response)
    public enum ECommunicationStatus : byte
    {
        COMM_NOERROR = (byte)ErrorCode.PCD_OK,
        COMM_NAK_ERROR = (byte)ErrorCode.PCD_NAK,
        COMM_COMMUNICATION_ERROR = (byte)ErrorCode.PCD_COMMERR,
        COMM_NODATAFRAME_ERROR = (byte)ErrorCode.PCD_NORESPONSE,
    }

    /// <summary>
    /// used by 016: the answer code of a gateway message that confirms a close (the Ether-S-Bus
    /// protocol byte of the close, 6)
    /// </summary>
    public enum EOpcode : byte
    {
        OPCODE_CLOSE = 6,
    }
}
