/*
 * Parses a Profi-SBus reply one byte at a time as a state machine on top of PlgDispatcher. After
 * InitDispatcher, a message header arrives first, and its msg_ln gives the length of the status
 * block that follows. For a data reply, a second message header comes next, then an FDL header, a
 * socket header and the payload, which goes into the base class's m_ByteBuffer. The flag bits from
 * SetFlag change this path: bit 0 copies the status block raw as the answer, and bit 1 stops right
 * after it. At the end, the reply sequence is checked against CSCProfiComm, the AT byte is checked
 * or stripped, and CopyToAnswer hands on the result; failures set m_PlgRequest.CommStatus and
 * often throw PcdException.
 */
#region Using directives

using System;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.NorviLix.Serialize;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

#endregion
namespace ElveRo.CALLAREL.SBMaster_ProfiPlugin
{
    public class CSCProfiDispatcher : PlgDispatcher
    {
        #region Private Data
        /// <summary>
        /// Position within the header currently being filled; the message header, status block,
        /// data header and FDL header phases all share it, and InitDispatcher and the header phases
        /// set it back to 0.
        /// </summary>
        private int m_Index = 0;
        /// <summary>
        /// Separate counter for the socket header, because m_Index stays at the end of the FDL
        /// bytes while the socket header is filled; it is cleared only in NetlinkHeaderBytes.
        /// </summary>
        private int m_SocketHeaderIndex = 0;
        private PCDSocketHeader m_SocketHeader;
        private byte[] m_SocketHeaderBytes;
        private MessageHeader m_NetlinkHeader;
        private byte[] m_NetlinkHeaderBytes;
        /// <summary>
        /// Mode bits from SetFlag. Value 1 makes FdlHeaderBytes copy the status block into
        /// m_ByteBuffer and finish there. Value 2 finishes right after a valid data-reply status.
        /// </summary>
        private UInt16 m_bFlag = 0;
        /// <summary>
        /// Supplies the expected sequence, receives the reply's bSsap, and has its message emptied
        /// when a data reply starts.
        /// </summary>
        private CSCProfiComm m_ProfiComm;
        private FDL_Data_Reply_Ind m_FdlHeader;
        private byte[] m_FdlHeaderBytes;
        #endregion

        #region Ctors
        /// <summary>
        /// Only allocates the fixed-size header buffers, and logs instead of throwing on error;
        /// InitDispatcher has to run before any byte is dispatched, since it sets the first phase
        /// and the header phases write through m_PlgRequest.
        /// </summary>
        public CSCProfiDispatcher(CSCProfiComm aProfiComm)
        {
            try
            {
                m_ProfiComm = aProfiComm;
                m_SocketHeaderBytes = new byte[Globals.PCDSOCKETHEADER_SIZE];
                m_NetlinkHeaderBytes = new byte[Globals.MESSAGEHEADER_SIZE];
                m_FdlHeaderBytes = new byte[Globals.FDL_DATA_REPLY_IND_SIZE];
                m_PlgRequest = null;
            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Exception, "CSCProfiDispatcher -> Error:{0}", ex.Message);
            }

        }
        #endregion

        #region Public Members
        /// <summary>
        /// During error frames and confirmations
        /// </summary>
        public enum EProfiDispatchPhases
        {
            /// <summary>
            /// Phase values start at 100; DispatchByte passes any other phase value to the base
            /// class, which is where the base phases set later in this class, DISP_DataByte and
            /// DISP_DoneByte, are handled.
            /// </summary>
            DISPProfi_NetlinkHeaderBytes = 100,
            DISPProfi_FdlHeaderBytes = 101,
            DISPProfi_NetlinkHeaderDataBytes = 102
        };

        /// <summary>
        /// Read byte per byte the answer.
        /// </summary>
        /// <param name="b">Byte read</param>
        /// <returns>Need more bytes</returns>
        public override bool DispatchByte(byte b)
        {
            bool iRetVal = false;

            // Routes the byte by m_DispatchPhase; true means more bytes are needed, and false
            // means the reply is complete or was abandoned.
            switch (m_DispatchPhase)
            {
                case (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes:
                    iRetVal = NetlinkHeaderBytes(b);
                    break;

                case (int)EProfiDispatchPhases.DISPProfi_FdlHeaderBytes:
                    iRetVal = FdlHeaderBytes(b);
                    break;

                case (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderDataBytes:
                    iRetVal = NetlinkHeaderDataBytes(b);
                    break;

                default:
                    iRetVal = base.DispatchByte(b);
                    break;
            }

            return iRetVal;

        }
        #endregion

        #region Public Functions

        /// <summary>
        /// InitDispatcher
        /// </summary>
        public override void InitDispatcher(ref PlgRequest aPlgRequest, int aRxCount)
        {
            // Resets the parsed headers and m_Index and starts at the message header phase;
            // m_SocketHeaderIndex and the flag bits are left as they are.
            try
            {
                // Initialize
                base.InitDispatcher(ref aPlgRequest, aRxCount);

                // reset the headers
                m_SocketHeader = new PCDSocketHeader();
                m_NetlinkHeader = new MessageHeader();
                m_FdlHeader = new FDL_Data_Reply_Ind();
                m_Index = 0;

                // set the phase to NetlinkHeaderBytes
                m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes;

            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Exception, "InitDispatcher -> Error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Only bit 0 and bit 1 are read, both in FdlHeaderBytes; other bits have no effect in this
        /// class.
        /// </summary>
        public void SetFlag(UInt16 aFlag)
        {
            m_bFlag = aFlag;
        }

        public UInt16 GetFlag()
        {
            return (m_bFlag);
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Read the netlink header bytes
        /// </summary>
        protected virtual bool NetlinkHeaderBytes(byte b)
        {
            try
            {
                // Collects MESSAGEHEADER_SIZE bytes and then deserializes them; the resulting
                // msg_ln is the count of status bytes that FdlHeaderBytes reads next.
                m_NetlinkHeaderBytes[m_Index++] = b;

                if (m_Index < Globals.MESSAGEHEADER_SIZE)
                    return (true);

                m_NetlinkHeader = (MessageHeader)CSerialize.FromByteArray(m_NetlinkHeaderBytes, typeof(MessageHeader));
                m_RxCount = m_NetlinkHeader.msg_ln;
                // The length is also stored on the request itself, unlike the second header's
                // length in NetlinkHeaderDataBytes.
                m_PlgRequest.iRequest.RxCount = m_RxCount;
                m_Index = 0;
                m_SocketHeaderIndex = 0;
                m_NetlinkHeaderBytes.Initialize();   // reset the data

                // set the phase
                m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_FdlHeaderBytes;

            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Exception, "NetlinkHeaderBytes -> Error:{0}", ex.Message);
            }

            // Returns true even after a logged exception, so the caller keeps feeding bytes.
            return (true);
        }

        /// <summary>
        /// Counts msg_ln status bytes, and only the last one is judged. For example, with msg_ln 3
        /// the first two bytes return true and the third decides the outcome.
        /// </summary>
        protected virtual bool FdlHeaderBytes(byte b)
        {
            // Copy all raw Bytes if Flag is on
            if ((m_bFlag & 1) != 0)
            {
                // Bounds check before the raw copy: on overflow it resets the phase and m_Index so
                // the next byte starts a new header, then throws.
                if (m_ByteBufferIndex < 0 || m_ByteBufferIndex >= m_ByteBuffer.Length)
                {
                    Globals.Logger.Log(LogMessageType.Exception, "FdlHeaderBytes -> Frame length exceeds buffer:{0}", m_RxCount);
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_COMMUNICATION_ERROR;
                    m_Index = 0;
                    m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes;
                    throw new PcdException("FdlHeaderBytes", ErrorCode.PCD_INVALID, "Frame length exceeds buffer: " + m_RxCount, "");
                }
                m_ByteBuffer[m_ByteBufferIndex++] = b;
            }

            // check if all header bytes are read
            if (++m_Index < m_RxCount)
                return (true);

            // done with header
            m_Index = 0;

            // Check if a copy all is needed
            if ((m_bFlag & 1) != 0)
            {
                // It could be that we have a confirmation for open close.
                if (b == 0)
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NOERROR;
                else
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_COMMUNICATION_ERROR;

                // In raw-copy mode a last byte of 0 is success and anything else is a
                // communication error; the copied bytes are passed to the answer either way,
                // before the exception is thrown.
                CopyToAnswer();

                m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes;

                if (b != 0)
                    throw new PcdException("FdlHeaderBytes", ErrorCode.PCD_INVALID, "Wrong header byte, expected status = 0 got: " + b, "");

                return (false);
            }

            // confirmation of a close
            if (m_NetlinkHeader.msg_a == (byte)EOpcode.OPCODE_CLOSE)
            {
                // Close confirmation follows the same rule as raw mode, but a nonzero status maps
                // to COMM_NODATAFRAME_ERROR.
                if (b == 0)
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NOERROR;
                else
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NODATAFRAME_ERROR;

                CopyToAnswer();

                // wait for frame
                m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes;

                if (b != 0)
                    throw new PcdException("FdlHeaderBytes", ErrorCode.PCD_INVALID, "Wrong header byte, expected status = 0 got: " + b, "");

                return (false);
            }

            // FDL_DATA_REPLY_IND: 09
            if (b != 9)
            {
                // Any other request must end its status block with 9; otherwise the phase is reset
                // and a PcdException is thrown.
                Globals.Logger.Log(LogMessageType.Exception, "FdlHeaderBytes -> PCD_NORESPONSE: Byte={0}", b);
                m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NODATAFRAME_ERROR;
                m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes;
                throw new PcdException("FdlHeaderBytes", ErrorCode.PCD_INVALID, "Wrong header byte, expected status = 9 got: " + b, "");

            }

            // check if all data is to be purged
            if ((m_bFlag & 2) != 0)
            {
                // Purge mode ends the dispatch with success here and returns false, although the
                // phase is left at the data header.
                m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NOERROR;
                m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderDataBytes;
                return false;
            }

            // reset the header buffer
            m_NetlinkHeaderBytes.Initialize();
            // A data reply follows: the second message header is read next, and
            // m_ProfiComm.EmptyMessage is called before it arrives.
            m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderDataBytes;

            m_ProfiComm.EmptyMessage();

            return (true);
        }

        protected virtual bool NetlinkHeaderDataBytes(byte b)
        {
            try
            {
                // Reuses m_Index, which is 0 after FdlHeaderBytes, to fill the second message
                // header; its msg_ln becomes m_RxCount, the byte total that DataByte counts down
                // across the FDL header, socket header and payload.
                m_NetlinkHeaderBytes[m_Index++] = b;

                if (m_Index < Globals.MESSAGEHEADER_SIZE)
                    return (true);

                m_NetlinkHeader = (MessageHeader)CSerialize.FromByteArray(m_NetlinkHeaderBytes, typeof(MessageHeader));
                m_RxCount = m_NetlinkHeader.msg_ln;
                m_Index = 0;

                // set the phase
                m_DispatchPhase = (int)EDispatchPhases.DISP_DataByte;    // reuse DataBytes from base function
            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Exception, "NetlinkHeaderDataBytes -> Error:{0}", ex.Message);
            }

            return (true);
        }

        protected override bool DataByte(byte b)
        {
            try
            {
                // get the fdl data
                if (m_Index < Globals.FDL_DATA_REPLY_IND_SIZE - 1)
                {
                    // The first FDL_DATA_REPLY_IND_SIZE - 1 bytes go into m_FdlHeaderBytes, each
                    // one reducing m_RxCount.
                    m_FdlHeaderBytes[m_Index++] = b;
                    m_RxCount--;
                    return (true);
                }

                // m_SocketHeaderIndex counts the socket header bytes up to PCDSOCKETHEADER_SIZE,
                // also reducing m_RxCount.
                if (m_SocketHeaderIndex == 0)
                {
                    m_SocketHeaderBytes.Initialize();   // First byte
                }

                if (m_SocketHeaderIndex < Globals.PCDSOCKETHEADER_SIZE)
                {
                    m_SocketHeaderBytes[m_SocketHeaderIndex++] = b;
                    m_RxCount--;
                    return (true);
                }

                // Remaining bytes are payload for m_ByteBuffer. For example, if msg_ln is the FDL
                // part plus the socket header plus 4, the last 4 bytes land in m_ByteBuffer and
                // the fourth brings m_RxCount to 0, which falls through to the checks.
                if (m_RxCount != 0)
                {
                    // Overflow here ends the reply with a communication error and returns false
                    // instead of throwing, unlike FdlHeaderBytes.
                    if (m_ByteBufferIndex < 0 || m_ByteBufferIndex >= m_ByteBuffer.Length)
                    {
                        Globals.Logger.Log(LogMessageType.Exception, "DataBytes -> Frame length exceeds buffer:{0}", m_RxCount);
                        m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_COMMUNICATION_ERROR;
                        m_Index = 0;
                        m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes;
                        return false;
                    }
                    m_ByteBuffer[m_ByteBufferIndex++] = b;
                    m_RxCount--;
                    if (m_RxCount != 0)
                        return (true);
                }

                // The phase is reset before the checks, so after any return below the next byte is
                // treated as a message header, except on the invalid AT path, which sets
                // DISP_DoneByte.
                m_DispatchPhase = (int)EProfiDispatchPhases.DISPProfi_NetlinkHeaderBytes;
                m_FdlHeader = (FDL_Data_Reply_Ind)CSerialize.FromByteArray(m_FdlHeaderBytes, typeof(FDL_Data_Reply_Ind));
                m_SocketHeader = (PCDSocketHeader)CSerialize.FromByteArray(m_SocketHeaderBytes, typeof(PCDSocketHeader));
                // The sequence field passes through Globals.SwapW before it is compared.
                m_SocketHeader.Sequence = Globals.SwapW(m_SocketHeader.Sequence);

                // assert to the right sequence if open fdl was sent
                UInt16 lSequence = m_ProfiComm.GetSequence(false);
                // With a Flags top nibble of 1, the expected sequence is one past what
                // GetSequence(false) returns; for example, 7 becomes 8.
                if (((ulong)m_PlgRequest.iRequest.Flags & 0xF0000000) == 0x10000000)
                    lSequence++;

                // A mismatch returns false with COMM_COMMUNICATION_ERROR, and nothing is copied to
                // the answer.
                if (m_SocketHeader.Sequence != lSequence)
                {
                    Globals.Logger.Log(LogMessageType.Exception, "DataBytes -> Sequence mismatch:Snd:{0}:Rcv:{1}", lSequence, m_SocketHeader.Sequence);
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_COMMUNICATION_ERROR;
                    return false;
                }

                // Protocol 5 in the socket header is logged as FDL_OPEN_ERROR and ends the reply
                // in the same way.
                if (m_SocketHeader.Protocol == 5)
                {
                    Globals.Logger.Log(LogMessageType.Exception, "DataBytes -> FDL_OPEN_ERROR:{0}", m_SocketHeader.Protocol);
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_COMMUNICATION_ERROR;
                    return false;
                }

                // Every reply that passes both checks hands its bSsap to m_ProfiComm.SetFdlDSap.
                m_ProfiComm.SetFdlDSap(m_FdlHeader.bSsap);

                // Check if the flag is to check if an Open FDL ?
                if (((ulong)m_PlgRequest.iRequest.Flags & 0xF0000000) == 0x20000000)
                {
                    // A top nibble of 2 sets the first payload byte to 0 before the AT check.
                    m_ByteBuffer[0] = 0;
                }

                // Check for a Open/Close answer?
                if (((ulong)m_PlgRequest.iRequest.Flags & 0xF0000000) == 0x40000000)
                {
                    // A top nibble of 4 writes 2 and 1 into bytes 0 and 2, so the AT check below
                    // sees an AT byte of 2 with a nonzero ack/nack byte.
                    m_ByteBuffer[0] = 2;
                    m_ByteBuffer[2] = 1;

                }

                // First or second AT byte
                if (m_ByteBuffer[0] == 2)
                {
                    // Ack or Nack response
                    if (m_ByteBuffer[2] == 0)
                        m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NOERROR;
                    else
                    {
                        // A nonzero third byte is a NAK: it sets COMM_NAK_ERROR and throws
                        // PCD_NAKERROR, whose text shows the base class's m_AckNak.
                        m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NAK_ERROR;
                        PcdException lPcd = new PcdException("DataBytes", ErrorCode.PCD_NAKERROR, "Error: Nak response!" + "\nAckNack byte: " + m_AckNak.ToString(), "");
                        throw (lPcd);
                    }
                }
                else if (m_ByteBuffer[0] == 1)
                {
                    // With an AT byte of 1, ATByte removes that byte so the payload starts at
                    // index 0.
                    ATByte((byte)0);
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_NOERROR;
                }
                else
                {
                    // Any other AT byte moves the phase to DISP_DoneByte and throws PCD_INVALID.
                    Globals.Logger.Log(LogMessageType.Exception, "DataBytes -> PCD_INVALID");
                    m_PlgRequest.CommStatus = (byte)ECommunicationStatus.COMM_COMMUNICATION_ERROR;
                    m_DispatchPhase = (int)EDispatchPhases.DISP_DoneByte;
                    PcdException lPcd = new PcdException("DataBytes", ErrorCode.PCD_INVALID, "Invalid SBus Frame!" + "\nAT byte: " + m_ByteBuffer[0].ToString(), "");
                    throw (lPcd);
                }

                // Only reached when the AT check passed.
                CopyToAnswer();
            }
            catch (PcdException ex)
            {
                // PcdException is logged and rethrown to the caller; any other exception is only
                // logged, and the method then returns false.
                Globals.Logger.Log(LogMessageType.Exception, "DataBytes -> Communication Error:{0}", ex.Message);
                throw ex;
            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Exception, "DataBytes -> Error:{0}", ex.Message);
            }
            return (false);
        }

        /// <summary>
        /// Ignores its argument and shifts m_ByteBuffer left by one into a new array of the same
        /// length. For example, [1, a, b, c] becomes [a, b, c, 0], and m_ByteBufferIndex drops from
        /// 4 to 3.
        /// </summary>
        protected override bool ATByte(byte b)
        {
            try
            {
                // Compress the ByteBuffer, remove AT
                Byte[] NewBuffer = new Byte[m_ByteBuffer.Length];
                Array.Copy(m_ByteBuffer, 1, NewBuffer, 0, m_ByteBuffer.Length - 1);

                NewBuffer[NewBuffer.Length - 1] = 0;
                m_ByteBuffer = NewBuffer;

                m_ByteBufferIndex--;

            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Exception, "ATByte -> Error:{0}", ex.Message);
            }

            return (true);
        }

        /// <summary>
        /// Ack/nack bytes are accepted without any check and return true.
        /// </summary>
        protected override bool AckNak1Byte(byte b)
        {
            return (true);
        }

        /// <summary>
        /// Same as AckNak1Byte.
        /// </summary>
        protected override bool AckNak2Byte(byte b)
        {
            return (true);
        }

        #endregion

    }
}
