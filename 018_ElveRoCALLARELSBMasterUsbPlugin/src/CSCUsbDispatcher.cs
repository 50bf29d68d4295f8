/*
 * Parses a response one byte at a time by extending PlgDispatcher's phase state machine with a
 * leading socket-header phase. InitDispatcher must run first: it resets the header buffer and sets
 * the phase so that DispatchByte routes bytes to HeaderBytes. Once the header is complete and its
 * sequence number matches, parsing moves to the AT phase. Bytes in every other phase go to the
 * base dispatcher, whose AT, ack/nak and CRC-low handlers are overridden here. Every accepted byte
 * is folded into m_Crc. Protocol errors set the error phase and a communication status, then throw
 * a PcdException, which is logged and rethrown. Any other exception is logged and swallowed.
 */
using System;

using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Serialize;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SB_PluginUtils;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
	public class CSCUsbDispatcher : PlgDispatcher
	{
		/// <summary>
		/// This phase value is handled only by this class. DispatchByte intercepts it before
		/// falling back to the base switch.
		/// </summary>
		public enum EUsbDispatchPhases
		{
			DISPUsb_HeaderBytes = 100
		};

		/// <summary>
		/// m_nHeader counts the header bytes received so far and is the next write index into
		/// m_SocketHeaderBytes.
		/// </summary>
		int m_nHeader;
		byte[] m_SocketHeaderBytes;
		PCDSocketHeader m_SocketHeader;
		CSCUsbComm m_UsbComm;

		public CSCUsbDispatcher(CSCUsbComm aUsbComm)
		{
			// A failure here is logged but not rethrown, so construction still completes.
			try
			{
				m_SocketHeaderBytes = new byte[Globals.PCDSOCKETHEADER_SIZE];
				m_PlgRequest = null;
				m_UsbComm = aUsbComm;
			}
			catch (Exception ex)
			{
				Globals.Logger.Log( LogMessageType.Error, "CSCUsbDispatcher -> Error:{0}", ex.Message);
			}
		}

		#region override DispatchByte
		/// <summary>
		/// Returns whatever the phase handler returns. The handlers in this class return true
		/// except CRCLowByte, which returns false.
		/// </summary>
		public override bool DispatchByte(byte b)
		{
			bool bResponseCompleted = false;
			
			switch(m_DispatchPhase)
			{
				case (int)EUsbDispatchPhases.DISPUsb_HeaderBytes:
					bResponseCompleted = HeaderBytes(b);
					break;
				default:
					bResponseCompleted = base.DispatchByte(b);
					break;
			}

			return bResponseCompleted;
		}
		#endregion

		#region override InitDispatcher
		public override void InitDispatcher(ref PlgRequest aPlgRequest, int aRxCount)
		{
			try
			{
				// The base reset runs first, and then the phase is overwritten so that the socket
				// header is parsed before the AT byte.
				base.InitDispatcher(ref aPlgRequest, aRxCount);
				
				m_SocketHeader = new PCDSocketHeader();
				m_nHeader = 0;

				m_DispatchPhase = (int)EUsbDispatchPhases.DISPUsb_HeaderBytes;
			}
			catch (Exception ex)
			{
				Globals.Logger.Log( LogMessageType.Error, "InitDispatcher -> Error:{0}", ex.Message);
				throw ex;
			}
		}
		#endregion

		#region private handler functions
		/// <summary>
		/// Header bytes count toward the CRC like every later byte. Until PCDSOCKETHEADER_SIZE
		/// bytes have arrived, the phase does not change.
		/// </summary>
		protected virtual bool HeaderBytes(byte b)
		{
			try
			{
				m_Crc = PlgGlobals.SCCrc16(m_Crc, b);

				m_SocketHeaderBytes[m_nHeader] = b;
				m_nHeader++;

				if (m_nHeader >= Globals.PCDSOCKETHEADER_SIZE)
				{
					m_SocketHeader = (PCDSocketHeader)CSerialize.FromByteArray(m_SocketHeaderBytes, typeof(PCDSocketHeader));
					// Both the size and the sequence fields are byte-swapped after
					// deserialization, before the sequence is compared.
					m_SocketHeader.dwSize = Globals.SwapDw(m_SocketHeader.dwSize);
					m_SocketHeader.Sequence = Globals.SwapW(m_SocketHeader.Sequence);
                    // For SCADA communication requests the header must carry the comm's sequence
                    // plus one. For example, 7 expects 8, and 65535 wraps to 0 because the value
                    // is a ushort.
                    ushort expectedSequence = m_UsbComm.GetSequence(false);
                    if ((m_PlgRequest.iRequest.Flags & PlgRequest.FLAG_TYPE_BUS_MASK) == PlgRequest.FLAG_TYPE_SCADA_COMM)
                    {
                        expectedSequence++;
                    }
					// On a mismatch the rest of the frame is not parsed. The error phase and
					// status are set before the throw, so the caller sees them even though the
					// exception propagates.
					if (m_SocketHeader.Sequence != expectedSequence)
					{ // ERROR, skip rest
                        Globals.Logger.Log( LogMessageType.Error, 
                            "HeaderBytes -> Sequence mismatch:Snd:{0}:Rcv:{1}", 
                            expectedSequence, m_SocketHeader.Sequence);
						m_DispatchPhase = (int)EImDispatchPhases.DISPIm_Error;
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_ERROR;
						throw new PcdException ("HeaderBytes", 
							ErrorCode.ERR_PLUGIN_COMMUNICATION,
                            "Sequence number mismatch!\nReceived:" +
                            m_SocketHeader.Sequence.ToString() + "\nExpected:" +
                            expectedSequence.ToString(), "");
					}
					else
					{ // Good, drop through to PCD_AT next time
						m_DispatchPhase = (int)EImDispatchPhases.DISPIm_AT;
					}
				}
			}
			catch (PcdException pcdex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"HeaderBytes -> Communication Error:{0}", pcdex.Message);
				throw pcdex;
			}
			catch (Exception ex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"HeaderBytes -> Error:{0}", ex.Message);
			}
			
			// no exceptions received, call next phase..
			return true;
		}

		/// <summary>
		/// For information-type requests the received byte is ignored and PCD_INF decides the
		/// branch instead. Any byte other than PCD_40M or PCD_EXP is treated as an invalid frame.
		/// </summary>
		protected override bool ATByte (byte b)
		{
			try
			{
				if ((m_PlgRequest.iRequest.Flags & PlgRequest.FLAG_TYPE_BUS_MASK) == 
					PlgRequest.FLAG_TYPE_INFORMATION)
				{
					b = PCD_INF;
				}
			
				switch(b)
				{
					case PCD_40M:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);

						// An m_RxCount of -1 means variable length, so the count is read next. A
						// count of 0 is an error because data was expected. A positive count goes
						// straight to the data loop.
						if (m_RxCount == - 1)	// PCD_EXP variable length
						{
							m_DispatchPhase = (int)EOldDispatchPhases.DISPOld_40MRxCount;
						}
						else
						{
							if (m_RxCount == 0)
							{
								m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_ERROR;
								m_DispatchPhase = (int)EImDispatchPhases.DISPIm_Error;
								throw new PcdException ("ATByte", 
									ErrorCode.ERR_PLUGIN_COMMUNICATION,
									"Data expected but RxCount == 0!\n" + "AT byte: " + b.ToString(),
									"");
							}
							m_DispatchPhase = (int)EOldDispatchPhases.DISPOld_40MLoop1;
						}
						break;
					// Here the CRC is updated and parsing continues with the device phase.
					case PCD_EXP:
						m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
						m_DispatchPhase = (int)EOldDispatchPhases.DISPOld_Dev;
						break;

					// An invalid AT byte is not added to the CRC, because the frame is abandoned.
					default:
						Globals.Logger.Log( LogMessageType.Debug, "ATByte -> PCD_INVALID");
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_ERROR;
						m_DispatchPhase = (int)EImDispatchPhases.DISPIm_Error;
						throw new PcdException ("ATByte", 
							ErrorCode.ERR_PLUGIN_COMMUNICATION,
							"Invalid SBus Frame!\n" +
							"AT byte: " + b.ToString(),
							"");
				}
			}
			catch (PcdException pcdex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"ATByte -> Communication Error:{0}", pcdex.Message);
				throw pcdex;
			}
			catch (Exception ex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"ATByte -> Error:{0}", ex.Message);
			}
			
			// no exceptions received, call next phase..
			return true;
		}


		protected override bool AckNak1Byte (byte b)
		{
			try
			{
				m_Crc = PlgGlobals.SCCrc16(m_Crc, b);

				// Only RESPONSE_NOT_CRC is accepted as the first ack/nak byte. Any other value
				// ends parsing with a communication error.
				if (b != RESPONSE_NOT_CRC)
				{
					Globals.Logger.Log( LogMessageType.Error, "AckNak1Byte -> Invalid byte!");
					
					m_DispatchPhase = (int)EImDispatchPhases.DISPIm_Error;
					m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_ERROR;
					throw new PcdException ("AckNak1Byte", 
						ErrorCode.ERR_PLUGIN_COMMUNICATION,
						"Invalid SBus Frame!\n" +
						"AckNak1 byte: " + b.ToString() +
						"", "");
				}
				else
				{ 
					m_DispatchPhase = (int)EImDispatchPhases.DISPIm_AckNak2;
				}

			}
			catch (PcdException pcdex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"AckNak1Byte -> Communication Error:{0}", pcdex.Message);
				throw pcdex;
			}
			catch (Exception ex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"AckNak1Byte -> Error:{0}", ex.Message);
			}

			// no exceptions received call next phase
			return true;
		}


		protected override bool AckNak2Byte (byte b)
		{
			try
			{
				// store ack/nak to include it in answer
				byte[] bArray;
				// The byte is stored as a one-byte Answer before it is validated, so even a
				// rejected code is left in the request.
				bArray = new byte[1] {b};
				m_PlgRequest.Answer = bArray;

				m_Crc = PlgGlobals.SCCrc16(m_Crc, b);
				switch(b)
				{
					case RESPONSE_REQUEST_TIMED_OUT:
					case NAK_RX_ERROR:
					case NAK_CHECKSUM_ERROR:
					case NAK_INVALID_NON_PROTOCOL:
					case NAK_INVALID_PROTOCOL:
						// An accepted code is kept in m_AckNak so that CRCLowByte can decide the
						// final status once the CRC has been checked.
						m_AckNak = b;
						break;
					default:
						Globals.Logger.Log( LogMessageType.Error, "AckNak2Byte -> Invalid Byte!");

						m_DispatchPhase = (int)EImDispatchPhases.DISPIm_Error;
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_ERROR;
						throw new PcdException ("AckNak2Byte", 
							ErrorCode.ERR_PLUGIN_COMMUNICATION,
							"Invalid SBus Frame!\n" +
							"AckNak2 byte: " + b.ToString() +
							"", "");
				}

				m_DispatchPhase = (int)EImDispatchPhases.DISPIm_CRCLow;
			}
			catch (PcdException pcdex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"AckNak2Byte -> Communication Error:{0}", pcdex.Message);
				throw pcdex;
			}
			catch (Exception ex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"AckNak2Byte -> Error:{0}", ex.Message);
			}
			
			// no exceptions received call next phase
			return true;
		}

		protected override bool CRCLowByte(byte b)
		{
			try
			{
				// The base handler sets CommStatus from the CRC check. Anything other than
				// COMMUNICATION_OK then becomes a thrown communication error.
				base.CRCLowByte(b);

				if (m_PlgRequest.CommStatus != PlgRequest.COMMUNICATION_OK)
				{
					throw new PcdException ("CRCLowByte", 
						ErrorCode.ERR_PLUGIN_COMMUNICATION,
						"Invalid SBus Frame!\n" +
						"CRCLow byte: " + b.ToString() +
						"", "");
				}
				// A timed-out response sets COMMUNICATION_NAK without throwing. The four NAK codes
				// set COMMUNICATION_FAIL and throw ERR_PLUGIN_FAIL. A good reply sets OK, and any
				// other value leaves the status the base handler set.
				switch(m_AckNak)
				{
						case RESPONSE_REQUEST_TIMED_OUT:
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_NAK;
						break;

					case NAK_RX_ERROR:
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_FAIL;
						throw new PcdException ("CRCLowByte", 
							ErrorCode.ERR_PLUGIN_FAIL,
							"Error: Nak response!\n" +
							"AckNack byte: " + m_AckNak.ToString() +
							"", "");
					case NAK_CHECKSUM_ERROR:
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_FAIL;
						throw new PcdException ("CRCLowByte", 
							ErrorCode.ERR_PLUGIN_FAIL,
							"Error: Nak response (Password)!\n" +
							"AckNack byte: " + m_AckNak.ToString() +
							"", "");
					case NAK_INVALID_NON_PROTOCOL:
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_FAIL;
						throw new PcdException ("CRCLowByte", 
							ErrorCode.ERR_PLUGIN_FAIL,
							"Error: Nak response (Reduce Protocol)!\n" +
							"AckNack byte: " + m_AckNak.ToString() +
							"", "");
					case NAK_INVALID_PROTOCOL:
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_FAIL;
						throw new PcdException ("CRCLowByte", 
							ErrorCode.ERR_PLUGIN_FAIL,
							"Error: Nak response (PGU active)!\n" +
							"AckNack byte: " + m_AckNak.ToString() +
							"", "");
					case RESPONSE_GOOD_REPLY:
						m_PlgRequest.CommStatus = PlgRequest.COMMUNICATION_OK;
						break;
				}
			}
			catch (PcdException pcdex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"CRCLowByte -> Communication Error:{0}", pcdex.Message);
				throw pcdex;
			}
			catch (Exception ex)
			{
				Globals.Logger.Log( LogMessageType.Error, 
					"CRCLowByte -> Error:{0}", ex.Message);
			}

			// Every path that does not throw returns false, including a logged non-PcdException
			// failure.
			return false;
		}
		#endregion
	}
}
