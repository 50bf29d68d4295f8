using System;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SBMaster_SerialPlugin {

	public class SerialDispatcher : PlgDispatcher {

		public enum ESerialDispatchPhases {
			DISPSerial_FSByte = 100,
			DISPSerial_DLESize,
			DISPSerial_DLEByte,
			DISPSerial_CRCHighDleByte,
			DISPSerial_CRCLowDleByte,

			DISPSerial_SDM_TlgL = 150,
			DISPSerial_SDM_TlgLDleByte,
			DISPSerial_SDM_Seq,
			DISPSerial_SDM_SeqDleByte
		}


		protected byte m_SDM_Seq;
		protected byte m_SDM_TlgL;

		private SerialComm m_SerialComm;
		private bool m_bAckNak;
		private UInt16 m_AckNakCode;

		/// <summary   >
		///     Constructor </summary>
		/// <param name="aSerialComm">
		///     Pointer to SerialComm object </param>
		public SerialDispatcher(SerialComm aSerialComm) {
			try {
				m_PlgRequest = null;
				m_SerialComm = aSerialComm;
			}
			catch(Exception ex) {
				Globals.Logger.Log(LogMessageType.Error, "SerialDispatcher -> Error:{0}", ex.Message);
				throw ex;
			}
		}

		/// <summary>
		///     Dispatch  that handles the  serial -bus frame
		/// </summary>
		/// <param name="b">
		///     Current byte in the stream </param>
		public override bool DispatchByte(byte b) {

			bool bResult = false;
			switch(m_DispatchPhase) {
				case (int)ESerialDispatchPhases.DISPSerial_FSByte:
					bResult = FSByte(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_DLESize:
					bResult = DLESize(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_DLEByte:
					bResult = DLEByte(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_CRCHighDleByte:
					bResult = CRCHighDleByte(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_CRCLowDleByte:
					bResult = CRCLowDleByte(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_SDM_Seq:
					bResult = SeqByte(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_SDM_SeqDleByte:
					bResult = SeqDleByte(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_SDM_TlgL:
					bResult = TlgLByte(b);
					break;
				case (int)ESerialDispatchPhases.DISPSerial_SDM_TlgLDleByte:
					bResult = TlgLDleByte(b);
					break;
				default:
					bResult = base.DispatchByte(b);
					break;
			}
			return bResult;
		}

		/// <summary>
		///     Initialize the dispatcher </summary>
		/// <param name="aPlgRequest">
		///     Pointer to plugin request object </param>
		/// <param name="aRxCount">
		///     Number of expected data bytes </param>
		public override void InitDispatcher(ref PlgRequest aPlgRequest, int aRxCount) {
			try {
				Globals.Logger.Log(LogMessageType.DataIn, "InitDispatcher aRxCount={0}", aRxCount);
				base.InitDispatcher(ref aPlgRequest, aRxCount);
				m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_FSByte;
				m_bAckNak = false;
				m_AckNakCode = 0;
				m_SDM_Seq = 0;
				m_SDM_TlgL = 0;
			}
			catch(Exception ex) {
				Globals.Logger.Log(LogMessageType.Error, "InitDispatcher -> Error:{0}", ex.Message);
			}
		}

		/// <summary>
		///     Checks the CRC of a serial packet </summary>
		private void CheckCheckSum() {
			Globals.Logger.Log(LogMessageType.DataIn, "CheckCheckSum m_RxCrc={0:X4} m_Crc={1:X4}", m_RxCrc, m_Crc);
			if(m_RxCrc == m_Crc) {
				if(m_bAckNak && m_AckNakCode != 0) {
					m_PlgRequest.CommStatus = (int)ECOMM_STATUS.PCD_ACK_NAK_ERROR;
					PcdException exc = new PcdException("CRCLowByte", ErrorCode.NAK, "Error: Nak response!\nAckNack byte: " + m_AckNakCode.ToString(), "");
					throw exc;
				}
				else {
					m_PlgRequest.CommStatus = (int)ECOMM_STATUS.PCD_OK;
				}
			}
			else {
				PcdException exc = new PcdException("CheckCheckSum", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nReceived CRC: " + m_RxCrc.ToString() + "\nCalculated CRC: " + m_Crc.ToString(), "");
				throw exc;
			}
		}

		/// <summary>
		///     Tests for the start of the Serial Packet (0xB5) </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected virtual bool FSByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "FSByte b={0:X2}", b);
			try {
				switch(b) {
					case PLG_FS:
						m_Crc = 0;
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_DispatchPhase = (int)EDispatchPhases.DISP_AT;
						break;
				}
			}
			catch(Exception ex) {
				Globals.Logger.Log(LogMessageType.Error, "FSByte -> Error:{0}", ex.Message);
			}
			return true;

		}

		/// <summary>
		///     Tests for the Answer Type byte in the message packet</summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected override bool ATByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "ATByte b={0:X2}", b);
			try {

				if(((ulong)m_PlgRequest.iRequest.Flags & 0xF0000000UL) == (ulong)EPlgRequestFlags.PCD_REQUEST_REPEAT_MSG) {
					b = 0;
				}
				switch(b) {
					case SB_CONFIRMTELEGRAM:
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_SDM_TlgL;
						break;
					case SB_POLLDATA:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						switch(m_RxCount) {
							case -1: // No messages
								m_DispatchPhase = (int)EDispatchPhases.DISP_LENGTH;
								break;
							case 0:
								m_DispatchPhase = (int)EDispatchPhases.DISP_CRCHIGH;
								break;
							default:
								m_DispatchPhase = (int)EDispatchPhases.DISP_DATA;
								break;
						}
						break;
					case SB_ACK:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_DispatchPhase = (int)EDispatchPhases.DISP_ACKNAK1;
						break;
					case SB_NAK:
					case SB_SERIALTIMEOUT: // Serial Timeout
					default:
						Globals.Logger.Log(LogMessageType.Error, "ATByte -> PCD_INVALID");
						m_PlgRequest.CommStatus = (int)ECOMM_STATUS.PCD_PROT_ERROR;
						m_DispatchPhase = (int)EDispatchPhases.DISP_ANSWER;
						PcdException exc = new PcdException("ATByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nAT byte: " + b.ToString(), "");
						throw exc;
				}
			}
			catch(PcdException pe) {
				Globals.Logger.Log(LogMessageType.Error, "ATByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			catch(Exception ex) {
				Globals.Logger.Log(LogMessageType.Error, "ATByte -> Error:{0}", ex.Message);
			}
			return true;
		}

		/// <summary>
		///     Tests for the acknak 1 mask in the message packet </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected override bool AckNak1Byte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "AckNak1Byte b={0:X2}", b);
			try {
				m_Crc = PlgGlobals.SCCrc16(m_Crc, b);

				m_AckNakCode = (UInt16)b;
				m_AckNakCode <<= 8;
				m_DispatchPhase = (int)EDispatchPhases.DISP_ACKNAK2;
			}
			catch(Exception ex) {
				Globals.Logger.Log(LogMessageType.Error, "AckNak1Byte -> Error:{0}", ex.Message);
			}
			return true;
		}

		/// <summary>
		///     Tests for the acknak 2 mask in the message packet </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected override bool AckNak2Byte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "AckNak2Byte b={0:X2}", b);
			try {
				m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
				m_AckNakCode |= (UInt16)b;
				m_DispatchPhase = (int)EDispatchPhases.DISP_CRCHIGH;
				m_bAckNak = true;
			}
			catch(Exception ex) {
				Globals.Logger.Log(LogMessageType.Error, "AckNak2Byte -> Error:{0}", ex.Message);
			}
			return true;
		}

		/// <summary>
		///     Test for the length byte of the packet that indicates the number of bytes in the message </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected override bool LengthByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "LengthByte b={0:X2}", b);
			m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
			if(b == PLG_DLE) {
				m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_DLESize;
			}
			else {
				m_ByteBuffer[m_ByteBufferIndex++] = b;
				m_RxCount = ((b + 1) % 0x100);
				if(m_RxCount > 1) {
					m_DispatchPhase = (int)EDispatchPhases.DISP_DATA;
				}
				else {
					m_DispatchPhase = (int)EDispatchPhases.DISP_CRCHIGH;
				}
			}
			return true;
		}

		/// <summary>
		///     Determines the message size if the length byte was escaped </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected bool DLESize(byte b) {
			try {
				switch(b) {
					case DLE_255:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_ByteBuffer[m_ByteBufferIndex++] = PLG_FS;
						m_RxCount = (PLG_FS + 1);
						break;
					case DLE_1:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_ByteBuffer[m_ByteBufferIndex++] = PLG_DLE;
						m_RxCount = (PLG_DLE + 1);
						break;
					default:
						PcdException exc = new PcdException("DLESize", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nDLESize byte: " + b.ToString(), "");
						throw exc;
				}
				m_DispatchPhase = (int)EDispatchPhases.DISP_DATA;
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "DLESize -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     Saves the data in the answer and tests for the DLE character </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected override bool DataByte(byte b) {
			try {
				switch(b) {
					case PLG_FS:
						PcdException exc = new PcdException("DataByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nDataByte byte: " + b.ToString(), "");
						throw exc;
					case PLG_DLE:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_DLEByte;
						break;
					default:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_ByteBuffer[m_ByteBufferIndex++] = b;
						break;
				}

				if(m_ByteBufferIndex == m_RxCount) {
					m_DispatchPhase = (int)EDispatchPhases.DISP_CRCHIGH;
				}
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "DataByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     Tests for the  Data DLE Byte  </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected bool DLEByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "DLEByte b={0:X2}", b);
			try {
				switch(b) {
					case DLE_1:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_ByteBuffer[m_ByteBufferIndex++] = PLG_DLE;
						break;
					case DLE_255:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_ByteBuffer[m_ByteBufferIndex++] = PLG_FS;
						break;
					default:
						PcdException exc = new PcdException("DLEByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nDLEByte byte: " + b.ToString(), "");
						throw exc;
				}

				if(m_ByteBufferIndex == m_RxCount) {
					m_DispatchPhase = (int)EDispatchPhases.DISP_CRCHIGH;
				}
				else {
					m_DispatchPhase = (int)EDispatchPhases.DISP_DATA;
				}
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "DLEByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     The CRC High Byte  </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected override bool CRCHighByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "CRCHighByte b={0:X2}", b);
			try {
				switch(b) {
					case PLG_FS:
						PcdException exc = new PcdException("CRCHighByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nCRCHighByte byte: " + b.ToString(), "");
						throw exc;
					case PLG_DLE:
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_CRCHighDleByte;
						break;
					default:
						m_RxCrc = (UInt16)b;
						m_RxCrc <<= 8;
						m_DispatchPhase = (int)EDispatchPhases.DISP_CRCLOW;
						break;
				}
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "CRCHighByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     Tests for the CRC High Dle  Byte  </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected bool CRCHighDleByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "CRCHighDleByte b={0:X2}", b);
			try {
				switch(b) {
					case DLE_1:
						b = PLG_DLE;
						break;
					case DLE_255:
						b = PLG_FS;
						break;
					default:
						PcdException exc = new PcdException("CRCHighDleByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nCRCHighDleByte byte: " + b.ToString(), "");
						throw exc;
				}
				m_RxCrc = (UInt16)b;
				m_RxCrc <<= 8;
				m_DispatchPhase = (int)EDispatchPhases.DISP_CRCLOW;
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "CRCHighDleByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     Tests for the CRC Low byte that indicates the response ended </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected override bool CRCLowByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "CRCLowByte b={0:X2}", b);
			try {
				switch(b) {
					case PLG_FS:
						PcdException exc = new PcdException("CRCLowByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nCRCLowByte byte: " + b.ToString(), "");
						throw exc;
					case PLG_DLE:
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_CRCLowDleByte;
						return true;
					default:
						m_RxCrc |= (UInt16)b;
						CheckCheckSum();
						base.CopyToAnswer();
						m_DispatchPhase = (int)EDispatchPhases.DISP_ANSWER;
						break;
				}
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "CRCLowByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			catch(Exception ex) {
				Globals.Logger.Log(LogMessageType.Error, "CRCLowByte -> Error:{0}", ex.Message);
			}
			return false;
		}

		/// <summary>
		///     Tests for the  CRC Low Dle  Byte  </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected bool CRCLowDleByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "CRCLowDleByte b={0:X2}", b);
			try {
				switch(b) {
					case DLE_1:
						b = PLG_DLE;
						break;
					case DLE_255:
						b = PLG_FS;
						break;
					default:
						PcdException exc = new PcdException("CRCLowDleByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nCRCLowDleByte byte: " + b.ToString(), "");
						throw exc;
				}
				m_RxCrc |= (UInt16)b;
				CheckCheckSum();
				base.CopyToAnswer();
				m_DispatchPhase = (int)EDispatchPhases.DISP_ANSWER;
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "CRCLowByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return false;
		}

		/// <summary>
		///     Hanlde the Serial Sequence and Length Bytes
		/// </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected virtual bool TlgLByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "TlgL b={0:X2}", b);
			try {
				switch(b) {
					case PLG_FS:
						PcdException exc = new PcdException("TlgLByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nTlgLByte byte: " + b.ToString(), "");
						throw exc;
					case PLG_DLE:
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_SDM_TlgLDleByte;
						break;
					default:
						m_SDM_TlgL = b;
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_SDM_Seq;
						break;
				}
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "TlgLByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     Hanlde the Serial Sequence and Length Bytes
		/// </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected bool TlgLDleByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "TlgLDleByte b={0:X2}", b);
			try {
				switch(b) {
					case DLE_1:
						m_SDM_TlgL = PLG_DLE;
						break;
					case DLE_255:
						m_SDM_TlgL = PLG_FS;
						break;
					default:
						PcdException exc = new PcdException("TlgLDleByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nTlgLDleByte byte: " + b.ToString(), "");
						throw exc;
				}
				m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_SDM_Seq;
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "TlgLDleByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     Added for subclassing so that the seq bytes can be handled different for serial cable, and the serial card on the PCD  </summary>
		/// <param name="b">
		///     The received sequence byte </param>
		protected virtual void HandleSequenceByte(byte b) {
			if(DataMode.Binary == m_PlgRequest.iPcdOpenData.DataMode) {
				byte uiExpectedSequenceNumber;

				uiExpectedSequenceNumber = m_SerialComm.GetSequence(false);
				if(((ulong)m_PlgRequest.iRequest.Flags & 0xF0000000UL) == (ulong)EPlgRequestFlags.PCD_REQUEST_DUPLICATE_MSG) {
					uiExpectedSequenceNumber++;
				}

				if(b != uiExpectedSequenceNumber) {
					Globals.Logger.Log(LogMessageType.Error, "SerialDispatcher: HeaderBytes -> Sequence mismatch:Snd:{0}:Rcv:{1}", uiExpectedSequenceNumber, b);
					m_DispatchPhase = (int)EDispatchPhases.DISP_ANSWER;
					m_PlgRequest.CommStatus = (int)ECOMM_STATUS.PCD_PROT_ERROR;
					PcdException exc = new PcdException("HeaderBytes", ErrorCode.InvalidFrame, "Sequence number mismatch!\nReceived:" + b.ToString() + "\nExpected:" + uiExpectedSequenceNumber.ToString(), "");
					throw exc;
				}
			}
			m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_FSByte;

		}

		/// <summary>
		///     Hanlde the Serial Sequence and Length Bytes
		/// </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected virtual bool SeqByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "Seq b={0:X2}", b);
			try {
				switch(b) {
					case PLG_FS:
						PcdException exc = new PcdException("SeqByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nSeqByte byte: " + b.ToString(), "");
						throw exc;
					case PLG_DLE:
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_SDM_SeqDleByte;
						break;
					default:
						m_SDM_Seq = b;
						HandleSequenceByte(m_SDM_Seq);
						m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_FSByte;
						break;
				}
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "SeqByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}

		/// <summary>
		///     Hanlde the Sequence Byte Dle Byte
		/// </summary>
		/// <param name="b">
		///     The byte in the stream </param>
		protected bool SeqDleByte(byte b) {
			Globals.Logger.Log(LogMessageType.DataIn, "SeqDle b={0:X2}", b);
			try {
				switch(b) {
					case DLE_1:
						m_SDM_Seq = PLG_DLE;
						HandleSequenceByte(m_SDM_Seq);
						break;
					case DLE_255:
						m_SDM_Seq = PLG_FS;
						HandleSequenceByte(m_SDM_Seq);
						break;
					default:
						PcdException exc = new PcdException("SeqDleByte", ErrorCode.InvalidFrame, "Invalid SBus Frame!\nSeqDleByte byte: " + b.ToString(), "");
						throw exc;
				}
				m_DispatchPhase = (int)ESerialDispatchPhases.DISPSerial_FSByte;
			}
			catch(PcdException pe) { 
				Globals.Logger.Log(LogMessageType.Error, "SeqDleByte -> Communication Error:{0}", pe.Message);
				throw pe;
			}
			return true;
		}
	}
}
