/*
 * Parses a UDP S-Bus reply one byte at a time as a phase state machine. CSCUdpComm.Send calls
 * InitDispatcher before each send, which resets the state and starts in the socket-header phase.
 * DispatchByte runs each byte under m_Lock and sends it either to HeaderBytes or to the base
 * DispatchByte, whose phase handlers ATByte, AckNak1Byte, AckNak2Byte and CRCLowByte are
 * overridden here. The header's sequence number is checked against CSCUdpComm's counter. The AT
 * byte then picks either a data path or an ack/nak path, and the ack/nak code is judged once the
 * CRC low byte arrives. Detected errors set CommStatus, move to DISP_EndMessage and throw
 * PcdException; other exceptions are logged and swallowed.
 */
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.NorviLix.Serialize;
using System;

namespace ElveRo.CALLAREL.SBMaster_UdpPlugin
{
	public class CSCUdpDispatcher : PlgDispatcher 
	{
		#region Enums
		public enum EUdpDispatchPhases : int
		{
			/// <summary>
			/// This phase value is stored in the same int m_DispatchPhase as the base
			/// EDispatchPhases values, and DispatchByte checks for it before falling back to the
			/// base class.
			/// </summary>
			DISPUdp_HeaderBytes = 100,
		}
		#endregion

		#region Fields
		/// <summary>
		/// Same request-type mask as in CSCUdpComm; it is compared here with REQ_Retry and
		/// REQ_ForceError.
		/// </summary>
		private const uint				REQ_TypeMask = 0xF0000000;

		/// <summary>
		/// Number of socket-header bytes collected so far; InitDispatcher resets it to 0.
		/// </summary>
		private int						m_nHeader;
		private PCDSocketHeader			m_SocketHeader;
		private byte[]					m_SocketHeaderBytes;
		private CSCUdpComm				m_UdpComm;
		#endregion

		#region Co/Destructor
		public CSCUdpDispatcher(CSCUdpComm aUdpComm)
		{
			try
			{
				m_SocketHeaderBytes	= new byte[Globals.PCDSOCKETHEADER_SIZE];
				m_PlgRequest		= null;
				m_UdpComm			= aUdpComm;
			
			}
			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: CSCUdpDispatcher -> Error:{0}",ex.Message);				
			}
		}
		#endregion

		#region Methods
		public override bool DispatchByte(byte b) 
		{
			bool bRet = false;

			// The lock keeps byte dispatch from interleaving with InitDispatcher resetting the
			// state.
			lock (m_Lock)
			{
				switch (m_DispatchPhase)
				{
					case (int)EUdpDispatchPhases.DISPUdp_HeaderBytes	: bRet = HeaderBytes(b);  break;
					default												: bRet = base.DispatchByte(b); break;
				}
			}

			return bRet;			
		}

		public override void InitDispatcher(ref PlgRequest aPlgRequest, int aRxCount)
		{
			lock(m_Lock)
			{
				try
				{
					// The base reset runs first, and the phase is set last so that the header
					// phase overrides whatever phase the base reset chose.
					base.InitDispatcher (ref aPlgRequest, aRxCount);

					m_SocketHeader	= new PCDSocketHeader();
					m_nHeader		= 0;

					m_DispatchPhase	= (int)EUdpDispatchPhases.DISPUdp_HeaderBytes;
				}

				catch(Exception ex)
				{
					Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
						"UdpDispatcher: InitDispatcher -> Error:{0}",ex.Message);

					throw ex; 
				}
			}
		}

		/// <summary>
		/// Header bytes are fed into m_Crc as well, so the running CRC covers the socket header.
		/// The method returns early until PCDSOCKETHEADER_SIZE bytes are held, then parses them
		/// into m_SocketHeader.
		/// </summary>
		protected virtual bool HeaderBytes(byte b)
		{
			try
			{
				m_Crc						= PlgGlobals.SCCrc16(m_Crc, b);

				m_SocketHeaderBytes[m_nHeader]	= b;
				m_nHeader++;

				if(m_nHeader < Globals.PCDSOCKETHEADER_SIZE)
					return true;

				m_SocketHeader				= (PCDSocketHeader)CSerialize.FromByteArray(m_SocketHeaderBytes, typeof(PCDSocketHeader));

				// Swaps the byte order back, mirroring the SwapDw and SwapW calls FormatTelegram
				// applies when sending.
				m_SocketHeader.dwSize		= Globals.SwapDw(m_SocketHeader.dwSize);
				m_SocketHeader.Sequence		= Globals.SwapW(m_SocketHeader.Sequence);

				// The expected number is the counter's current value, plus one for REQ_Retry
				// requests. For example, a counter of 8 expects 8 normally and 9 for a retry.
				ushort SndSequence			= m_UdpComm.GetSequence(false);

				if(((ulong)m_PlgRequest.iRequest.Flags & REQ_TypeMask) == (uint)ERequestFlags.REQ_Retry)
					SndSequence++;

				if(m_SocketHeader.Sequence != SndSequence)
				{
					Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
						"UdpDispatcher: HeaderBytes -> Sequence mismatch:Snd:{0}:Rcv:{1}",
						SndSequence,
						m_SocketHeader.Sequence);

					// On a mismatch, dispatch jumps to the end phase with a syntax error before
					// throwing, so the reply body is not parsed.
					m_DispatchPhase				= (int)EDispatchPhases.DISP_EndMessage;
					m_PlgRequest.CommStatus		= (int)EState.e_PlgSbusSyntaxErr;

					PcdException ex				= new PcdException("HeaderBytes", 
						(ErrorCode)EState.e_PlgSbusSyntaxErr,
						"Sequence number mismatch!\nReceived:" + m_SocketHeader.Sequence.ToString() + "\nExpected:" + SndSequence.ToString(),
						"");
					
					throw ex;
				}

				m_DispatchPhase				= (int)EDispatchPhases.DISP_ATByte;
			}

			catch(PcdException ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: HeaderBytes -> Communication Error:{0}",ex.Message);

				throw ex;
			}

			catch(Exception ex)
			{
				// Exceptions other than PcdException are only logged, and the method still returns
				// true.
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: HeaderBytes -> Error:{0}",ex.Message);
			}

			return true;
		}

		protected override bool ATByte(byte b)
		{
			try
			{
				// REQ_ForceError replaces the received AT byte with PCD_INVALID, which drives the
				// default branch below and its syntax error.
				if(((ulong)m_PlgRequest.iRequest.Flags & REQ_TypeMask) == (uint)ERequestFlags.REQ_ForceError)
					b = (byte)EPcdFrameTypes.PCD_INVALID;
				
				switch(b)
				{
					case (byte)EPcdFrameTypes.PCD_REQUEST :
					{
						m_Crc						= PlgGlobals.SCCrc16(m_Crc, b);

						// With m_RxCount at -1, no data bytes are expected and parsing goes
						// straight to the CRC high byte. A count of 0 is rejected, and a positive
						// count moves on to the message bytes.
						if(m_RxCount == -1)
						{
							m_DispatchPhase = (int)EDispatchPhases.DISP_CrcHighByte;
							break;
						}

						if(m_RxCount == 0)
						{
							m_PlgRequest.CommStatus			= (int)EState.e_PlgSbusSyntaxErr;
							m_DispatchPhase					= (int)EDispatchPhases.DISP_EndMessage;

							PcdException ex					= new PcdException("ATByte",
								(ErrorCode)EState.e_PlgSbusSyntaxErr,
								"Data expected but RxCount == 0!\nAT byte: " + b.ToString(),
								"");
							throw ex;
						}

						m_DispatchPhase					= (int)EDispatchPhases.DISP_MessageBytes;
						break;
					}

					// A response frame is followed by two ack/nak bytes, and the first of them
					// must be zero.
					case (byte) EPcdFrameTypes.PCD_RESPONSE : 
					{
						m_Crc						= PlgGlobals.SCCrc16(m_Crc, b);
						m_DispatchPhase				= (int)EDispatchPhases.DISP_AckNak1;
						break;
					}

					default :
					{
						Globals.Logger.Log (LogMessageType.LOG_TYPE_OPERATION,
							"UdpDispatcher: ATByte -> PCD_INVALID");

						m_PlgRequest.CommStatus		= (int)EState.e_PlgSbusSyntaxErr;
						m_DispatchPhase				= (int)EDispatchPhases.DISP_EndMessage;

						PcdException ex				= new PcdException("ATByte",
							(ErrorCode)EState.e_PlgSbusSyntaxErr,
							"Invalid SBus Frame!\nAT byte: " + b.ToString(),
							"");
						throw ex;
					}
				}
			}
			catch (PcdException ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: ATByte -> Communication Error:{0}",ex.Message);

				throw ex;
			}
			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: ATByte -> Error:{0}",ex.Message);		
			}
			
			return true;
		}

		protected override bool AckNak1Byte(byte b)
		{
			try
			{
				m_Crc						= PlgGlobals.SCCrc16(m_Crc, b);

				if(b != 0)
				{
					Globals.Logger.Log (LogMessageType.LOG_TYPE_OPERATION,
						"UdpDispatcher: AckNak1Byte -> Invalid byte!");

					m_DispatchPhase			= (int)EDispatchPhases.DISP_EndMessage;
					m_PlgRequest.CommStatus	= (int)EState.e_PlgSbusSyntaxErr;

					PcdException ex			= new PcdException("AckNak1Byte",
						(ErrorCode)EState.e_PlgSbusSyntaxErr,
						"Invalid SBus Frame!\nAckNak1 byte: " + b.ToString(),
						"");
					throw ex;
				}

				m_DispatchPhase				= (int)EDispatchPhases.DISP_AckNak2;
			}

			catch(PcdException ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: AckNak1Byte -> Communication Error:{0}",ex.Message);

				throw ex;
			}

			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: AckNak1Byte -> Error:{0}",ex.Message);
			}

			return true;
		}

		protected override bool AckNak2Byte(byte b)			
		{
			try
			{
				// The byte is stored as the request's one-byte Answer before it is validated, so
				// an invalid code still ends up in Answer.
				byte[] ByteBuffer			= new byte[]{b};
				m_PlgRequest.Answer			= ByteBuffer;

				m_Crc						= PlgGlobals.SCCrc16(m_Crc, b);

				switch(b)
				{
					// Only these five codes are accepted; the byte is kept in m_AckNak for
					// CRCLowByte to judge after the CRC.
					case ((byte)EPcdAckNackCodes.PCD_ACK)				:			// Ok no error
					case ((byte)EPcdAckNackCodes.PCD_NAK_PWD)			:			// Nack Password needed
					case ((byte)EPcdAckNackCodes.PCD_NAK_ReduceProtocol):			// Nack Reduce Protocol
					case ((byte)EPcdAckNackCodes.PCD_NAK)				:			// Nack Error
					case ((byte)EPcdAckNackCodes.PCD_NAK_BADPGU)		:			// Nack PGU is active
					{
						m_AckNak					= b;
						Globals.Logger.Log (LogMessageType.LOG_TYPE_OPERATION,
							"Dispatcher: AckNak2Byte -> ack/nak received {0}",b);
						break;
					}

					default :
					{
						Globals.Logger.Log (LogMessageType.LOG_TYPE_OPERATION,
							"UdpDispatcher: AckNak2Byte -> Invalid Byte!");

						m_DispatchPhase			= (int)EDispatchPhases.DISP_EndMessage;
						m_PlgRequest.CommStatus	= (int)EState.e_PlgSbusSyntaxErr;

						PcdException ex			= new PcdException("AckNak2Byte",
							(ErrorCode)EState.e_PlgSbusSyntaxErr,
							"Invalid SBus Frame!\nAckNak2 byte: " + b.ToString(),
							"");
						throw ex;
					}
				}

				m_DispatchPhase				= (int)EDispatchPhases.DISP_CrcLowByte;
			}

			catch(PcdException ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: AckNak2Byte -> Communication Error:{0}",ex.Message);

				throw ex;
			}

			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: AckNak2Byte -> Error:{0}",ex.Message);
			}

			return true;
		}
		
		protected override bool CRCLowByte(byte b)
		{
			try
			{
				// Whatever status the base handler leaves other than e_PlgComplete is treated as a
				// bad frame.
				base.CRCLowByte(b);

				if(m_PlgRequest.CommStatus != (uint)EState.e_PlgComplete)
				{
					PcdException ex				= new PcdException("CRCLowByte",
						(ErrorCode) EState.e_PlgSbusSyntaxErr,
						"Invalid SBus Frame!\nCRCLow byte: " + b.ToString(),
						"");

					throw ex;
				}
			
				// ACK becomes e_PlgAcknowledged, and each NAK variant becomes e_PlgFailed with a
				// PcdException. A value of 255 confirms e_PlgComplete, and any other value leaves
				// the status as the base handler set it.
				switch (m_AckNak)
				{
					case ((int)EPcdAckNackCodes.PCD_ACK) :
					{
						m_PlgRequest.CommStatus		= (int)EState.e_PlgAcknowledged;
						break;
					}

					case ((int)EPcdAckNackCodes.PCD_NAK) :
					{
						m_PlgRequest.CommStatus		= (int)EState.e_PlgFailed;
						PcdException ex				= new PcdException(
							"CRCLowByte",	
							(ErrorCode)EState.e_PlgFailed,
							"Error: Nak response!\nAckNack byte: " + m_AckNak.ToString(),
							"");

						throw ex;
					}

					case ((int)EPcdAckNackCodes.PCD_NAK_PWD) :
					{
						m_PlgRequest.CommStatus		= (int)EState.e_PlgFailed;
						PcdException ex				= new PcdException(
							"CRCLowByte",	
							(ErrorCode)EState.e_PlgFailed,
							"Error: Nak response (Password)!\nAckNack byte: " + m_AckNak.ToString(),
							"");

						throw ex;
					}

					case ((int)EPcdAckNackCodes.PCD_NAK_ReduceProtocol) :
					{
						m_PlgRequest.CommStatus		= (int)EState.e_PlgFailed;
						PcdException ex				= new PcdException(
							"CRCLowByte",	
							(ErrorCode)EState.e_PlgFailed,
							"Error: Nak response (Reduce Protocol)!\nAckNack byte: " + m_AckNak.ToString(),
							"");

						throw ex;
					}

					case ((int)EPcdAckNackCodes.PCD_NAK_BADPGU) :
					{
						m_PlgRequest.CommStatus		= (int)EState.e_PlgFailed;
						PcdException ex				= new PcdException(
							"CRCLowByte",	
							(ErrorCode)EState.e_PlgFailed,
							"Error: Nak response (PGU active)!\nAckNack byte: " + m_AckNak.ToString(),
							"");

						throw ex;
					}

					case byte.MaxValue: m_PlgRequest.CommStatus	= (int)EState.e_PlgComplete; break;
				}
			}

			catch(PcdException ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: CRCLowByte -> Communication Error:{0}",ex.Message);

				throw ex;
			}

			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"UdpDispatcher: CRCLowByte -> Error:{0}",ex.Message);
			}

			// Returns false on every path, including after a swallowed exception, whereas the
			// other handlers return true; DispatchByte hands this value back to its caller.
			return false;
		}
		#endregion
	}
}
