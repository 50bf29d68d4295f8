/*
 * Assembles one reply frame per request from bytes fed in one at a time, routing each byte by the
 * current phase to a handler that stores it, moves the phase on and returns whether reception
 * continues. InitDispatcher must run first for each request: it binds the PlgRequest, clears both
 * checksums and the buffer index, and marks the request pending. The length byte fixes how many
 * bytes the local buffer must hold, data bytes fill it, and the buffered bytes are then handed to
 * the request as its answer. Two checksum bytes follow and are compared with the CRC-16
 * accumulated over the length and data bytes. A match clears the request status; a mismatch sets
 * it to 2 and throws with the frame's bytes, while derived classes handle the phases before the
 * length byte.
 */
using System;
using ElveRo.CALLAREL;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil
{
    /// <summary>
    /// This class supports the dispatching (asynchronous reception) of protocol (ASCII and binarry) communication. It contains
    ///  a main method DispatchByte to fill the In Buffer (m_PlgRequest.RxData) of a plug-in.This is the main functionality
    ///  that is supported be all the dispatchers (m_PlgRequest.RxData must be used instead of StreamData.iData).Non supported
    ///  functionality has to be emulated in the InitDispatcher method using (for example):
    ///  m_PlgRequest.RxData[0] = (byte) 0;
    ///  m_PlgRequest.iRequest.RxCount = 0;
    /// </summary>
    public abstract class PlgDispatcher
    {
        /// <summary>
        /// Dispatcher-Phases-Typedef
        /// </summary>
        public enum EDispatchPhases
        {
            DISP_Initialization,
            DISP_ATByte,
            DISP_AckNak1Byte,
            DISP_AckNak2Byte,
            DISP_LengthByte,
            DISP_DataByte,
            DISP_CRCHighByte,
            DISP_CRCLowByte,
            DISP_DoneByte,

            // names used by 017, each the phase of the same place in the frame: after the AT
            // byte of a reply of unknown length comes its length byte, after the ACK/NAK code
            // the CRC's high byte
            DISP_AckNak1 = DISP_AckNak1Byte,
            DISP_AckNak2 = DISP_AckNak2Byte,
            DISP_CrcHighByte = DISP_LengthByte,
            DISP_MessageBytes = DISP_DataByte,
            DISP_CrcLowByte = DISP_CRCHighByte,
            DISP_EndMessage = DISP_DoneByte,
            // end of 017

            // names used by 010
            DISP_AT = DISP_ATByte,
            DISP_ACKNAK1 = DISP_AckNak1Byte,
            DISP_ACKNAK2 = DISP_AckNak2Byte,
            DISP_LENGTH = DISP_LengthByte,
            DISP_DATA = DISP_DataByte,
            DISP_CRCHIGH = DISP_CRCHighByte,
            DISP_CRCLOW = DISP_CRCLowByte,
            DISP_ANSWER = DISP_DoneByte,
            // end of 010
        }

        /// <summary>
        /// The phases by the names 018 uses, each the phase of the same place in the frame: after
        /// the ACK/NAK code comes the CRC's high byte.
        /// </summary>
        public enum EImDispatchPhases
        {
            DISPIm_AT = EDispatchPhases.DISP_ATByte,
            DISPIm_AckNak2 = EDispatchPhases.DISP_AckNak2Byte,
            DISPIm_CRCLow = EDispatchPhases.DISP_CRCHighByte,
            DISPIm_Error = EDispatchPhases.DISP_DoneByte,
        }

        public enum EOldDispatchPhases
        {
            DISPOld_Dev = EDispatchPhases.DISP_AckNak1Byte,
            DISPOld_40MRxCount = EDispatchPhases.DISP_LengthByte,
            DISPOld_40MLoop1 = EDispatchPhases.DISP_DataByte,
        }

        // Bytes of the serial S-Bus (010): frame sync, DLE and the codes after DLE that stand for
        // them (the line format of PlgTxDataModeBuffer); the attribute byte of a reply: secure
        // wrapper, data, ACK/NAK, the others invalid.
        protected const byte PLG_FS = PlgTxDataModeBuffer.FS;
        protected const byte PLG_DLE = PlgTxDataModeBuffer.DLE;
        protected const byte DLE_255 = PlgTxDataModeBuffer.DLE_FS;
        protected const byte DLE_1 = PlgTxDataModeBuffer.DLE_DLE;
        protected const byte SB_CONFIRMTELEGRAM = 0x10;
        protected const byte SB_POLLDATA = (byte)EPcdFrameTypes.PCD_REQUEST;
        protected const byte SB_ACK = (byte)EPcdFrameTypes.PCD_RESPONSE;
        protected const byte SB_NAK = 3;
        protected const byte SB_SERIALTIMEOUT = 4;

        // The attribute byte of a USB reply (018): data, ACK/NAK, or the invalid one a test flag
        // forces; the two ACK/NAK bytes: the first always 0, the second the ACK (0) or a NAK code.
        // A data reply leaves m_AckNak at 255 (InitDispatcher).
        protected const byte PCD_40M = (byte)EPcdFrameTypes.PCD_REQUEST;
        protected const byte PCD_EXP = (byte)EPcdFrameTypes.PCD_RESPONSE;
        protected const byte PCD_INF = (byte)EPcdFrameTypes.PCD_INVALID;
        protected const byte RESPONSE_NOT_CRC = 0;
        protected const byte RESPONSE_REQUEST_TIMED_OUT = (byte)EPcdAckNackCodes.PCD_ACK;
        protected const byte NAK_RX_ERROR = (byte)EPcdAckNackCodes.PCD_NAK;
        protected const byte NAK_CHECKSUM_ERROR = (byte)EPcdAckNackCodes.PCD_NAK_PWD;
        protected const byte NAK_INVALID_NON_PROTOCOL = (byte)EPcdAckNackCodes.PCD_NAK_ReduceProtocol;
        protected const byte NAK_INVALID_PROTOCOL = (byte)EPcdAckNackCodes.PCD_NAK_BADPGU;
        protected const byte RESPONSE_GOOD_REPLY = 255;


        /// <summary>
        /// Holds the length byte and data bytes of the current frame; they are used for the answer
        /// and for the CRC error text, and m_ByteBufferIndex is both the next write position and
        /// the count of bytes held.
        /// </summary>
        protected byte[]       m_ByteBuffer = new byte[500];
        protected int          m_ByteBufferIndex;
        /// <summary>
        /// Holds an EDispatchPhases value as int; InitDispatcher leaves it unchanged, so the
        /// handlers alone move it from phase to phase.
        /// </summary>
        protected int          m_DispatchPhase;
        protected PlgRequest   m_PlgRequest;
        /// <summary>
        /// m_Crc is the running CRC over the length and data bytes, while m_RxCrc is built from the
        /// two received checksum bytes, high byte first.
        /// </summary>
        protected ushort       m_Crc;
        protected ushort       m_RxCrc;
        /// <summary>
        /// Starts as the count passed to InitDispatcher and is replaced by LengthByte with the
        /// number of bytes the buffer must hold.
        /// </summary>
        protected int          m_RxCount;
        protected byte         m_AckNak;
        /// <summary>
        /// Shared by DispatchByte and InitDispatcher so a new request cannot be bound while a byte
        /// of the previous one is being handled.
        /// </summary>
        protected object       m_Lock = new object();



        /// <summary>
        /// constructs the Dispatcher.
        /// </summary>
        public PlgDispatcher()
        {
            
        }

        /// <summary>
        /// This method is called to dispatches on byte and pass it to the current dispatchting phase.
        /// </summary>
        /// <param name="b">The data.</param>
        /// <returns>true if all expected data are received.</returns>
        public virtual bool DispatchByte(Byte b)
        {
            // Stays false for a phase with no case, such as DISP_Initialization, in which the byte
            // is ignored.
            bool lExitRxLoop = false;
            lock (m_Lock)
            {
                // dispach phases
                switch (m_DispatchPhase)
                {
                    case (int)EDispatchPhases.DISP_ATByte:
                        lExitRxLoop = ATByte(b);
                        break;
                    case (int)EDispatchPhases.DISP_AckNak1Byte:
                        lExitRxLoop = AckNak1Byte(b);
                        break;
                    case (int)EDispatchPhases.DISP_AckNak2Byte:
                        lExitRxLoop = AckNak2Byte(b);
                        break;
                    case (int)EDispatchPhases.DISP_LengthByte:
                        lExitRxLoop = LengthByte(b);
                        break;
                    case (int)EDispatchPhases.DISP_DataByte:
                        lExitRxLoop = DataByte(b);
                        break;
                    case (int)EDispatchPhases.DISP_CRCHighByte:
                        lExitRxLoop = CRCHighByte(b);
                        break;
                    case (int)EDispatchPhases.DISP_CRCLowByte:
                        lExitRxLoop = CRCLowByte(b);
                        break;
                    case (int)EDispatchPhases.DISP_DoneByte:
                        lExitRxLoop = DoneByte(b);
                        break;
                }
            }
            // The length, data and CRC-high handlers return true and the CRC-low and done handlers
            // return false; a PcdException from CRCLowByte leaves this method and the lock
            // statement releases the lock.
            return lExitRxLoop;
        }

        /// <summary>
        /// This method is called to initialize the dispatcher.
        /// </summary>
        /// <param name="aPlgRequest">request</param>
        /// <param name="aRxCount">number of expected data</param>
        public virtual void InitDispatcher(ref PlgRequest aPlgRequest, Int32 aRxCount)
        {
            lock (m_Lock)
            {
                try
                {   
                    // entering critial section
                    m_PlgRequest     = aPlgRequest;
                    // Both checksums restart at 0 and writes restart at index 0; otherwise the new
                    // frame's bytes and CRC would be appended to the previous frame's.
                    m_Crc            = 0;
                    m_RxCrc          = 0;
                    m_AckNak         = RESPONSE_GOOD_REPLY;
                    m_RxCount        = aRxCount;
                    m_ByteBufferIndex = 0;
                    // The request stays pending until CRCLowByte sets 0 for a matching checksum or
                    // 2 for a mismatch.
                    m_PlgRequest.CommStatus = Globals.DRV_IOPENDING;
                }
                catch(Exception lException)
                {
                    // A failure here is only logged, so the caller carries on with a partly
                    // initialised dispatcher.
                    Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: InitDispatcher -> Error:{0}", lException.Message);
                }

            }
        }

        /// <summary>
        /// This method is called to on the last byte to copy data from the local buffer to the Rx buffer.
        /// </summary>
        protected void CopyToAnswer()
        {
            try
            {
                // Copies buffer positions 0 to m_ByteBufferIndex - 1, including the length byte.
                // DataByte calls this as soon as the last data byte arrives, before the checksum
                // is checked, so the answer is set even when the CRC later fails.
                m_PlgRequest.SetAnswer(m_ByteBuffer, 0, m_ByteBufferIndex);
            }
            catch (Exception lException)
            {
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: CopyToAnswer -> Error:{0}", lException.Message);
            }
        }

        virtual protected bool LengthByte(Byte b)
        {
            try
            {
                // The CRC is updated before the byte is stored, so the length byte is part of the
                // checked range.
                m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
                // Copy to local buffer
                m_ByteBuffer[m_ByteBufferIndex] = b;
                m_ByteBufferIndex++;
                // Example with the length byte first in the buffer: a length of 3 gives m_RxCount
                // 4, so reception leaves the data phase once the length byte plus three data bytes
                // are held. A length of 255 wraps to 0 and a length of 0 gives 1; both go straight
                // to the checksum phase, and CopyToAnswer is then never called.
                m_RxCount = (b + 1) % 256;
                m_PlgRequest.iRequest.RxCount = -1;
                if (m_RxCount > 1)
                {// not only 0xFF (check sum) has been received.
                    m_DispatchPhase = (int)EDispatchPhases.DISP_DataByte;
                }
                else
                {
                    m_DispatchPhase = (int)EDispatchPhases.DISP_CRCHighByte;
                }
            }
            catch (Exception lException)
            {
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: LengthByte -> Error:{0}", lException.Message);
            }
            return true;
        }

        virtual protected bool DataByte(Byte b)
        {
            try
            {
                // Each data byte feeds the CRC and the buffer in the same order as the length
                // byte.
                m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
                // Copy to local buffer
                m_ByteBuffer[m_ByteBufferIndex] = b;
                m_ByteBufferIndex++;
                // Example: after length 3 the index goes 1, 2, 3, 4, and at 4 the frame is
                // complete and copied to the answer.
                if (m_ByteBufferIndex == m_RxCount)
                {
                    Globals.Logger.Log(LogMessageType.TELEGRAM_DETAIL, "Dispatcher: DataByte -> all data received {0}", m_RxCount);
                    CopyToAnswer();
                    m_DispatchPhase = (int)EDispatchPhases.DISP_CRCHighByte;
                }
            }
            catch (Exception lException)
            {
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: DataByte -> Error:{0}", lException.Message);
            }
            return true;
        }

        virtual protected bool CRCHighByte(Byte b)
        {
            try
            {
                // The high byte comes first; bytes 0x12 then 0x34 give 0x1234. The cast is needed
                // because the shift yields an int.
                m_RxCrc = (ushort)(b << 8);
                m_DispatchPhase = (int)EDispatchPhases.DISP_CRCLowByte;
            }
            catch (Exception lException)
            {
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: CRCHighByte -> Error:{0}", lException.Message);
            } 
            return true;
        }

        virtual protected bool CRCLowByte(Byte b)
        {
            try
            {
                m_RxCrc |= b;
                if(m_RxCrc == m_Crc)
                {
                    m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_OK;
                }
                else   // CRC ERROR
                {
                    Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: CRCLowByte -> CRC ERROR!");
                    // Status 2 marks the failed request; the text below lists every buffered byte
                    // in hex without padding, so 0x0A shows as "A".
                    m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_ERROR;
                    // This will make sure that subsequent communication is aborted while still within the readbytes
                    // -> it is important not to respond on the i/f after a CRC error
                    string lByteString = "Frame bytes(" + m_ByteBufferIndex + "): ";
                    for (int cnt = 0; cnt < m_ByteBufferIndex; cnt++)
                    {
                        lByteString += m_ByteBuffer[cnt].ToString("X") + " ";
                    }
                    // The phase set on the next line is skipped, so the dispatcher stays in
                    // DISP_CRCLowByte.
                    throw new PcdException("CRCLowByte", ErrorCode.CrcCheckFailed, "Error: Invalid SBus Frame!\nCRC Received: " + m_RxCrc.ToString() + "\nCRC Expected: " + m_Crc.ToString() + "\n" + lByteString, "");
                }
                m_DispatchPhase = (int)EDispatchPhases.DISP_DoneByte;
            }
            catch (PcdException lpcdException)
            {
                // Only PcdException is passed on to the caller of DispatchByte; other exceptions
                // are logged and the method still returns false.
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: CRCLowByte -> Communication Error:{0}", lpcdException.Message);
                //rethrow to keep the communicatoin responsive
                throw lpcdException;
            }
            catch (Exception lException)
            {
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: CRCLowByte -> Error:{0}", lException.Message);
            }

            // False is returned after both a matching checksum and a logged failure.
            return false;
        }

        virtual protected bool DoneByte(Byte b)
        {
            try
            {
                // Any byte after a completed frame is logged as an error and turns the request
                // status to 2, even when the checksum had matched.
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: DoneByte -> byte:{0}, received bytes{1}", b, m_ByteBufferIndex);
                m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_ERROR;
            }
            catch (Exception lException)
            {
                Globals.Logger.Log(LogMessageType.ERROR, "Dispatcher: DoneByte -> Error:{0}", lException.Message);
            }
            // returns false in all cases - continue wait for next byte
            return false;
        }

        /// <summary>
        /// Derived classes handle the bytes before the length byte and must move m_DispatchPhase on
        /// themselves; nothing in this class sets these three phases.
        /// </summary>
        protected abstract bool ATByte(Byte b);
        protected abstract bool AckNak1Byte(Byte b);
        protected abstract bool AckNak2Byte(Byte b);
    }
}
