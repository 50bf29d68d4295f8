/*
 * Sends one S-Bus request over UDP and waits for its reply. The explicit IComm.FormatTelegram
 * stores the request in m_PlgRequest and builds the frame: socket header, protocol flag, station
 * byte, telegram and CRC. IComm.Send then connects the socket to the request's address and port,
 * primes the dispatcher, sends the frame, starts a receive and blocks on the request. The socket
 * gets the base class's receive, no-response and error handlers, and the DispatchByte override
 * passes each byte to the dispatcher. The dispatcher reads the same sequence counter through
 * GetSequence, and Send relies on FormatTelegram having set m_PlgRequest first.
 */
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Logging;
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace ElveRo.CALLAREL.SBMaster_UdpPlugin
{
	public class CSCUdpComm : PlgComm, IComm
	{
		#region Co/Destructors

		public CSCUdpComm ()
		{
			try
			{
				// A failure while building the socket or dispatcher is only logged, so the object
				// can still be created with these fields left null.
				m_CommSocket					= new PlgSocketClient(false, new PlgSocketClient.OnReceiveDelegate(this.OnReceive), new PlgSocketClient.OnNoResponseDelegate(this.OnNoResponse), new PlgSocketClient.OnSocketErrorDelegate(this.OnError));
				m_Dispatcher					= new CSCUdpDispatcher(this);
			}

			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"CSCUdpComm -> Error:{0}",ex.Message);
			}
		}

		/// <summary>
		/// Errors from Dispose(false) are logged here so that none escape the finalizer.
		/// </summary>
		~CSCUdpComm()
		{
			try
			{
				Dispose(false);
			}

			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"~CSCUdpComm -> Error:{0}",ex.Message);
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Selects the top four bits of the request flags, which hold the request type that Send
		/// compares with REQ_SendOnly.
		/// </summary>
		private const uint					REQ_TypeMask = 0xF0000000;

		IPEndPoint							m_RemoteIPPoint;
		PlgSocketClient						m_CommSocket;
		CSCUdpDispatcher					m_Dispatcher;
		/// <summary>
		/// Counter shared with the dispatcher through GetSequence; in the default unchecked context
		/// it wraps from 65535 to 0.
		/// </summary>
		ushort								m_SbusSequence;
		#endregion
	
		#region Private Methods

		protected override void Receive(int aBufferSize, int aTimeout) { m_CommSocket.Receive(aBufferSize, aTimeout); }
		protected override void DeviceErrorHandling() { }
		protected override bool DispatchByte(byte b) { return m_Dispatcher.DispatchByte(b);	}
		/// <summary>
		/// Clears the socket's IsDispatching flag once the dispatcher has finished a message.
		/// </summary>
		protected override void DispatchTerminated() { m_CommSocket.IsDispatching = false; }
		protected override void CleanUp()
		{		
			try
			{
				m_CommSocket.Dispose();
			}
			catch
			{
				Globals.Logger.Log(LogMessageType.LOG_TYPE_ERRORS, "Socket Error: Fail to Close!");
			}		
		}

		protected override byte[] FormatTelegram(PlgRequest aRequest)
		{
			byte[]							Bytes				= null;
			PlgTxBuffer						TxBuffer			= null;
			UInt32							TeSize				= (UInt32)(aRequest.TelegramSize);

			try
			{
				PCDSocketHeader				Header				= new PCDSocketHeader();
				// The size is 10 fixed bytes plus the telegram plus one UInt16. A 5-byte telegram
				// gives 10 + 5 + 2 = 17, which is then byte-swapped by SwapDw like the sequence
				// below.
				Header.dwSize				= Globals.SwapDw((UInt32)(10 + TeSize + (UInt32)Marshal.SizeOf(typeof(UInt16))));
				Header.Version				= Globals.PCD_SOCKET_VERSION;
				Header.Protocol				= (byte)PCDSocketTypes.PROT_REQUESTREPLY;
				// The counter advances only on the first attempt (RetryCnt 0). If it holds 7, the
				// first send uses 8, and every retry of that request also uses 8.
				Header.Sequence				= Globals.SwapW(GetSequence((aRequest.RetryCnt == 0)));

				TxBuffer					= new PlgTxBuffer();
				TxBuffer.Push(Header.dwSize);
				TxBuffer.Push(Header.Version);
				TxBuffer.Push(Header.Protocol);
				TxBuffer.Push(Header.Sequence);
				TxBuffer.Push((byte)EProtocolFlags.PROT_NORMAL);
				// The station is read from m_PlgRequest rather than aRequest, so calling this
				// override directly needs that field set beforehand.
				TxBuffer.Push((byte)(m_PlgRequest.iPcdOpenData.SBusStation));
				TxBuffer.Push(aRequest.Telegram);
				TxBuffer.CRC();
				Bytes						= TxBuffer.GetBytes();
			}

			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"FormatTelegram -> Error:{0}",ex.Message);

				throw ex;
			}

			return Bytes;
		}

		/// <summary>
		/// Returns the current number when bIncrement is false, which is how the dispatcher gets
		/// the value to compare a reply against; true pre-increments first.
		/// </summary>
		public ushort GetSequence(bool bIncrement)
		{
			ushort uRet	=  (!bIncrement)? m_SbusSequence : ++m_SbusSequence;

			Globals.Logger.Log (LogMessageType.LOG_TYPE_OPERATION, "GetSequence -> Seq.Nr:{0}", uRet);
			return uRet;
		}
		#endregion

		#region IComm Members

		byte[] IComm.FormatTelegram(PlgRequest aRequest)
		{
			byte[]							aFrame				= null;

			try
			{
				// Make it available to inherited classes
				m_PlgRequest				= aRequest;

				// Format the telegram
				aFrame						= FormatTelegram(m_PlgRequest);
			}

			catch(Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"FormatTelegram -> Error:{0}",ex.Message);

				// Every failure, whatever its cause, is reported as e_PlgInvalidTelegramSize.
				PcdException pcdEx			= new PcdException ("FormatTelegram", (ErrorCode) EState.e_PlgInvalidTelegramSize, "Cannot Format the Telegram",ex);
				throw pcdEx;
			}
			return aFrame;
		}

		void IComm.Send(byte[] aFrame)
		{
			// Once disposed, Send returns at once without sending or waiting.
			if(m_Disposed)
				return;

			try
			{
				// Make it available to inherited classes
				m_Frame						= aFrame;

				// Create new remote point
				m_RemoteIPPoint				= new IPEndPoint(IPAddress.Parse(m_PlgRequest.iPcdOpenData.IpAddress), (int)m_PlgRequest.iPcdOpenData.TcpPort);
				m_CommSocket.Connect(m_RemoteIPPoint);

				Globals.Logger.Log(LogMessageType.LOG_TYPE_TELEGRAMS, "Send to -> IpAddr:{0}:{1}, SBusStn:{2} RetryCnt: {3}",
					m_RemoteIPPoint.Address.ToString(),
					m_RemoteIPPoint.Port,
					m_PlgRequest.iPcdOpenData.SBusStation,
					m_PlgRequest.RetryCnt);

				Globals.Logger.Log(LogMessageType.LOG_TYPE_TELEGRAMS, "> {0}",new Core.Util.HexFormater(m_Frame));

				// Start Dispatching
				m_Dispatcher.InitDispatcher(ref m_PlgRequest, m_PlgRequest.iRequest.RxCount);
				
				try
				{
					// A send failure is only logged, and execution still goes on to Receive and
					// WaitOne.
					m_CommSocket.Send(m_Frame, true);
				}
				catch
				{
					Globals.Logger.Log(LogMessageType.LOG_TYPE_ERRORS, "Socket Error: Fail to Send (timeout :{0})!",m_PlgRequest.iPcdOpenData.NoResponseTimeout);
				}		

				// Send-only requests get a receive timeout of 0; all other request types wait up
				// to NoResponseTimeout. Both use a 1024-byte buffer.
				if(((ulong)m_PlgRequest.iRequest.Flags & REQ_TypeMask) != (uint)ERequestFlags.REQ_SendOnly)
					m_CommSocket.Receive(1024, m_PlgRequest.iPcdOpenData.NoResponseTimeout);
				else
					m_CommSocket.Receive(1024, 0);

				// Blocks the calling thread on the request until it is signalled.
				m_PlgRequest.WaitOne();
			}

			catch (Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"Send -> Error:{0}",ex.Message);

				PcdException pcdEx			= new PcdException ("Send", (ErrorCode) EState.e_PlgInvalidTelegramSize, "Cannot Send the Telegram",ex);
				throw pcdEx;
			}
		}

		/// <summary>
		/// Does nothing once disposed; otherwise disposes through the base class, and any failure
		/// is rethrown as a PcdException.
		/// </summary>
		void IComm.Unload()
		{
			if(m_Disposed)
				return;

			try
			{
				base.Dispose();
			}

			catch (Exception ex)
			{
				Globals.Logger.Log (LogMessageType.LOG_TYPE_ERRORS,
					"Close -> Error:{0}",ex.Message);

				PcdException pcdEx			= new PcdException ("Unload", (ErrorCode) EState.e_PlgInvalidTelegramSize, "Cannot Unload the plugin",ex);
				throw pcdEx;
			}
		}

		// A UDP port stays unbound between requests: nothing to close.
		void IComm.ClosePort(SBMasterUtils.Interfaces.IPcdOpenData aIPcdOpenData)
		{
		}

		/// <summary>
		/// The plugin reports no ports: both outputs are null.
		/// </summary>
		void IComm.GetPluginPorts(out int[] oPorts, out string[] oPortNames)
		{
			oPorts							= null;
			oPortNames						= null;
		}
		#endregion
	}
}
