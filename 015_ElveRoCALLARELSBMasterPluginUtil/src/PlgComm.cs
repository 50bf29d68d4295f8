/*
 * Base for a controller link that a derived class completes with telegram formatting, byte
 * parsing, receiving and cleanup. Received chunks enter OnReceive, which feeds bytes to
 * DispatchByte until it reports the end of a telegram and then marks the shared m_PlgRequest
 * ready. Timeouts and link errors go through OnNoResponse, which stores an error answer and a
 * ResponseTimeout status instead. Every path works on m_PlgRequest, so it must hold the request in
 * flight before any receive or error callback runs.
 */
using System;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil
{
	/// <summary>
	/// Summary description for PlgComm.
	/// </summary>
	public abstract class PlgComm : IDisposable 
	{	
		protected const int m_RxBufferSize = 1024;		// default RxBufferSize

		protected PlgRequest  m_PlgRequest = null;
		protected byte[]      m_Frame      = null;

		protected bool        m_Disposed;

		# region constructors
		public PlgComm()
		{
		}

		/// <summary>
		/// Runs Dispose(false), which skips CleanUp and only sets the disposed flag; any exception
		/// is logged because one escaping a finalizer would end the process.
		/// </summary>
		~PlgComm()
		{
			try
			{
				Dispose(false);

			}	
			catch(Exception ex)
			{
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"~CSCCommManager -> Error:{0}",ex.Message);    
			}
		}
		#endregion

		#region IDisposable Members
		public void Dispose()    
		{
			Dispose(true);
			GC.SuppressFinalize(this); 
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				// CleanUp runs at most once and only on an explicit Dispose; a failure in it is
				// logged and swallowed, so Dispose does not throw from here.
				if(disposing)
				{ 
					
					// Dispose of resources held by this instance
					// Ensure 'Close' is called on the session 
					try
					{
						CleanUp();
					}
					catch
					{
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"Socket Error: Fail to Close!");        
					}

				}
			
			}

      // Set on both the disposing and finalizer paths, so any later Dispose call does nothing.
      m_Disposed = true;
		}
		#endregion

		#region abstract methods

		protected abstract void CleanUp();

		protected abstract byte[] FormatTelegram(PlgRequest aPlgRequest);

		/// <summary>
		/// Dispatch a byte of data
		/// </summary>
		/// <param name="b">The byte to dispatch</param>
		/// <returns>true: telegram dispatched
		///          false: dispatching failed
		/// </returns>
        protected abstract bool DispatchByte(byte b);

		/// <summary>
		/// Dispatch the data to the registered frame handler
		/// </summary>
        protected abstract void DispatchTerminated();

		/// <summary>
		/// Receoive callin
		/// </summary>
		/// <param name="aBufferSize">Length of the message to  receive</param>
		/// <param name="aTimeout">Timeout of this receive</param>
        protected abstract void  Receive(int aBufferSize, int aTimeout);

		/// <summary>
		/// Cleanup and maybe re-connect
		/// </summary>
        protected abstract void DeviceErrorHandling();
		#endregion
    
		#region events
		/// <summary>
		/// Receive interupt set by BaseComm
		/// </summary>
		/// <param name="aBytes"></param>
		/// <param name="aCount"></param>
        protected virtual void OnReceive(byte[] aBytes, int aCount) 
		{
            
			// Bytes are dispatched in order until DispatchByte returns false; that byte ends the
			// telegram and the rest of the chunk is dropped. For aCount 5 with false at index 2,
			// bytes 3 and 4 are never dispatched. If every byte returns true, the request stays
			// not ready for the next chunk.
			bool keepDispathing = true;
			try
			{
					
				Globals.Logger.Log( Core.Interfaces.Logging.LogMessageType.Communication, "< {0}", new Core.Util.HexFormater(aBytes, aCount) ); 

				int i=0;
				while(i < aCount)
				{
					//Handling of the telegram
					if (!DispatchByte(aBytes[i]))
					{
						DispatchTerminated();
						keepDispathing = false;
						break;
					}
					i++;
				}
                
				if (!keepDispathing)
				{
					try
					{
						#region CheckForDownloadRights
						// Only the top four bits of Flags are compared: 0x40000002 matches,
						// 0xC0000002 does not. On a match the finally block marks the request
						// ready first. The catch below then runs DispatchTerminated again,
						// replaces the one-byte answer with the serialized exception and calls
						// SetReady again, keeping the DeviceError status.
						if(((long)m_PlgRequest.iRequest.Flags & 0xF0000000L) == 0x40000000L)
						{
							m_PlgRequest.CommStatus = (int) NorviLix.ErrorCode.DeviceError;
							m_PlgRequest.Answer = new byte[]{0x00};
							throw new PcdException("CRCLowByte", NorviLix.ErrorCode.DeviceError,"Nak response (Password)!\nAckNack byte: 0x01", "");
						}
						#endregion
					}
					finally
					{
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.CommunicationDetail, "Releasing the Current Request");
						m_PlgRequest.SetReady();	
					}
				}
				else
				{
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.CommunicationDetail,"Data splitted");
				}
            
			}
			catch (PcdException ex)
			{
				DispatchTerminated();
				keepDispathing=false;

				CExceptionData pcdDataException = new CExceptionData(ex);
				byte[] rslt = pcdDataException.ToByteArray();
				m_PlgRequest.Answer = rslt;
				m_PlgRequest.SetReady();
			}    
			catch (Exception ex)
			{
				// Any other failure leaves Answer and CommStatus unchanged and only releases the
				// request.
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"OnReceive -> Error:{0}",ex.Message);				
                keepDispathing = false;					
				m_PlgRequest.SetReady();
			}    
            
		}

		/// <summary>
		/// 
		/// </summary>
        protected virtual void OnNoResponse() 
		{
			try
			{
				// The answer carries a BadProtocol exception while CommStatus is ResponseTimeout;
				// that status is one PlgCommManager resends on.
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.COMDATA, "OnNoResponse");

				//--- error to application ---
				//------------------------------------------------------------------
				CExceptionData pcdDataException = new CExceptionData("OnNoResponse",NorviLix.ErrorCode.BadProtocol, "No responses  from PCD!");
				byte[] rslt = pcdDataException.ToByteArray();
				m_PlgRequest.Answer = rslt;
				m_PlgRequest.CommStatus = (int) NorviLix.ErrorCode.ResponseTimeout; 
				//------------------------------------------------------------------
				m_PlgRequest.SetReady();
			}
			catch(Exception ex)
			{
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"OnNoResponse -> Error:{0}",ex.Message);				
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="aErrorCode"></param>
		/// <param name="aErrorMsg"></param>
        protected virtual void OnError(int aErrorCode, string aErrorMsg) 
		{
			try
			{
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.COMDATA,"OnError -> Error:{0}", aErrorMsg);
				// Device cleanup runs before the request is finished, and the failure reaches the
				// request as a missing response, so it gets the ResponseTimeout status.
				DeviceErrorHandling();
				OnNoResponse();
			}
			catch(Exception ex)
			{
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"OnError -> Error:{0}",ex.Message);				
			}
		}

		#endregion
	}
}
