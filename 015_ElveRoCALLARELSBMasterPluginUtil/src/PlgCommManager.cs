/*
 * Serializes requests to one device through a single worker thread that the constructor starts.
 * AddTelegram queues a request and signals a manual-reset event. The worker wakes, dequeues under
 * the queue's SyncRoot, formats and sends through IComm, and resends while CommStatus shows a
 * timeout, protocol or device error and attempts remain. It then wraps the answer or error with
 * CRequestBuilder and forwards it to the host. Dispose sets Terminate, which wakes the worker to
 * fail every still-queued request with ResponseTimeout and close the event.
 */
using System;
using System.Collections;
using System.Threading;

using ElveRo.CALLAREL.Core.Util;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil
{
	/// <summary>
	/// Summary description for PlgCommManager.
	/// </summary>
	public class PlgCommManager: IDisposable
	{
		#region Data Members

		private  bool m_Terminate;

		/// <summary>
		/// stores all PlgRequeste objects
		/// </summary>
		private Queue m_Requests = null;

		/// <summary>
		/// references the current PlgRequst object
		/// </summary>
		private PlgRequest m_CurrentRequest = null;

		/// <summary>
		/// Thread  running this object
		/// </summary>
		private Thread m_CommManagerThread = null;

		/// <summary>
		/// Waiting handler  object
		/// </summary>
		private ManualResetEvent m_WaitRequest = null;

		/// <summary>
		/// Physical communication 
		/// </summary>
		private IComm m_IComm = null;

		private int  m_RetryCnt;					// 1.3.0.0: store number of retries (CLSID_OT)

		private bool m_Disposed;

		/// <summary>
		/// Guarded by lock(this), which SendResponse also takes, so the host cannot change during a
		/// forward.
		/// </summary>
		private ICommPluginHost m_CommPluginHost;			// 2.0.2.0
	
		#endregion

		#region Public Methods

		/// <summary>
		/// 
		/// </summary>
		/// <param name="aIComm"></param>
		public PlgCommManager(IComm aIComm)
		{
			m_Terminate = false;
			m_IComm = aIComm;

			try
			{
				m_Requests = new Queue();
				m_WaitRequest = new ManualResetEvent(false);
				m_CommManagerThread  = new Thread(new ThreadStart(this.CommManagerRun));
				// The event starts unsignalled, so the worker blocks until the first request or
				// Terminate. The thread is a foreground thread by default and keeps the process
				// alive until its loop ends; a failure here is only logged, so the constructor
				// always returns.
				m_CommManagerThread.Start();
			}
			catch(Exception ex)
			{
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"PlgCommManager -> Error:{0}",ex.Message);				
			}
		}

		~PlgCommManager()
		{
			try
			{
				Dispose(false);
			}
			catch(Exception ex)
			{
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"~PlgCommManager -> Error:{0}",ex.Message);				
			}
		}

		#endregion
	
		#region Dispose Methods

		/// <summary>
		/// 
		/// </summary>
		public void Dispose()    
		{
			Dispose(true);
			GC.SuppressFinalize(this); 
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				// Set before waking the worker, so AddTelegram rejects new requests from now on;
				// the request in flight is also marked ready.
				m_Disposed = true;
				Terminate = true;
				if(m_CurrentRequest != null)
				{
					m_CurrentRequest.SetReady();
				}
			}
		}
		#endregion
	
		#region public properties 

		/// <summary>
		/// 
		/// </summary>
		public bool Terminate
		{
			get 
			{
				return m_Terminate; 
			}
			set
			{
				try
				{
					// The worker re-checks the flag under this same lock before calling Reset, so
					// a termination signal is never cleared.
					lock(m_Requests.SyncRoot)
					{
						m_Terminate = value;
						if (m_Terminate)
						{
							m_WaitRequest.Set();
						} 
					}
				}
				// Try to solve socket troubles => critical section
				catch {}
			}
		}

		// 2.0.2.0 
		/// <summary>
		/// 
		/// </summary>
		public ICommPluginHost CommPluginHost
		{
			get 
			{
				ICommPluginHost o;
				lock(this)
				{
					o = m_CommPluginHost; 
				}
				return o;;
			}
			set
			{
				lock(this)	
				{
					m_CommPluginHost = value;
				}
			}
		}

		#endregion

		/// <summary>
		/// 
		/// </summary>
		/// <param name="aRequest"></param>
		public void AddTelegram(ref  PlgRequest aRequest)  
		{
			if (m_Disposed)
				throw new PcdException("AddTelegram", ErrorCode.BadCommand, "Plugin is closing down", "");

			lock(this.m_Requests.SyncRoot)	//annotation to make the queue thread-safe
			{
                m_Requests.Enqueue(aRequest);
				// Signalling inside the lock keeps the worker from resetting the event between
				// this enqueue and the signal.
				m_WaitRequest.Set();
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private void CommManagerRun()
		{		
			m_CurrentRequest = null;

			while (!m_Terminate)
			{
				m_WaitRequest.WaitOne(); // activated if.. a) one or more requests in cache or b) Terminate

				if ( m_Terminate) break;

				lock(m_Requests.SyncRoot)// annotation: to make the queue thread - safe 										 
				{						
					try
					{												
						m_CurrentRequest = (PlgRequest) m_Requests.Dequeue();							
						// The event stays set while requests remain: with two queued, the worker
						// takes the second on its next pass without waiting.
						if ((m_Requests.Count == 0) && !m_Terminate)
							m_WaitRequest.Reset();
					}
					catch
					{				
						// A failed dequeue is answered as a BadProtocol error and the loop goes
						// back to waiting.
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"CommManagerRun -> Dequeue error");             
                        CExceptionData dataEx = new CExceptionData("CommManagerRun", ErrorCode.BadProtocol, "Cannot process request");
						Answer(dataEx);
						continue;
					};	
				}//lock
				// The top four bits are masked off; a remaining value of 2 starts the count at
				// Retry-1 (Retry raised to at least 1), any other value starts it at 0. With Retry
				// 3, value 2 gives one attempt (count 2, then 3, and 3 < 3 ends), while any other
				// value allows up to three attempts.
				if(((long)m_CurrentRequest.iRequest.Flags & ~(long)RequestFlags.FD_MASK) != (long)RequestFlags.F_NORETRY)
				{
					m_RetryCnt = 0;	//1.3.0.0: CLSID_OT initialize number of retries	
				}
				else
				{
					if(m_CurrentRequest.iPcdOpenData.Retry <= 0)
						m_CurrentRequest.iPcdOpenData.Retry = 1;
					
					m_RetryCnt = (short)(m_CurrentRequest.iPcdOpenData.Retry-1);
				}          
				// The first attempt is always attempt 0 for the plug-in (a new sequence number).
				m_CurrentRequest.RetryCnt = 0;
				bool failed;
				do
				{
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.CommunicationDetail,"CommManagerRun -> Retry {0} of {1}",m_RetryCnt,m_CurrentRequest.iPcdOpenData.Retry);					
					try
					{
						// Each attempt starts not ready and with no answer, so an answer from an
						// earlier attempt is not reported.
						m_CurrentRequest.SetNotReady();
						m_CurrentRequest.Answer = null;
						byte[] block = m_IComm.FormatTelegram(m_CurrentRequest);
						m_IComm.Send(block);
					}
					catch(PcdException ex)
					{
						// Only PcdException is caught here; its serialized form becomes the answer
						// and its error code the status, on which the retry decision rests.
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"CommManagerRun -> Format::Send block Error:{0}",ex.Message); 
						CExceptionData dataEx = new CExceptionData(ex);
						m_CurrentRequest.Answer = dataEx.ToByteArray();
						m_CurrentRequest.CommStatus = (int)ex.ErrorCode;
					}
					m_RetryCnt++;
					m_CurrentRequest.RetryCnt = (short)m_RetryCnt;
					// Only these three statuses trigger another attempt; any other value,
					// including success, ends the loop.
					failed = (m_CurrentRequest.CommStatus == (int) NorviLix.ErrorCode.ResponseTimeout) ||
								  (m_CurrentRequest.CommStatus == (int) NorviLix.ErrorCode.BadProtocol)	   ||
								  (m_CurrentRequest.CommStatus == (int) NorviLix.ErrorCode.DeviceError);				

					if(failed)
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"CommManagerRun -> Telegram failed, do Retry (RetryCnt:{0})",m_RetryCnt);

				}
				while( failed && m_RetryCnt < m_CurrentRequest.iPcdOpenData.Retry );
				Answer((ErrorCode)m_CurrentRequest.CommStatus);

			}//of while

			//Clean up
			try
			{
				// Reached only when the loop ends on Terminate; errors here end the thread
				// silently.
				RequestListCleanUp();
				m_WaitRequest.Close();            
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.CommunicationMajorInitalisation, "CommManagerRun -> Terminated");
			}
			catch
			{
				return;
			}


		}//of CommManagerRun

		/// <summary>
		/// 
		/// </summary>
        private void RequestListCleanUp()
		{	
			// The count is taken once, and each queued request is answered as a ResponseTimeout
			// error sized to its current Answer.
			int count=0;
			try 
			{
				count=m_Requests.Count ;
				for(int i=0;i< count ;i++)
				{
					m_CurrentRequest = (PlgRequest)m_Requests.Dequeue();						
					CRequestBuilder builder = new CRequestBuilder(m_CurrentRequest.iRequest, m_CurrentRequest.Answer == null ? 0 : m_CurrentRequest.Answer.Length);

					m_CurrentRequest.CommStatus = (int) ErrorCode.ResponseTimeout;
					m_CurrentRequest.iRequest.Command = RequestType.Error;
					builder.update();
					try
					{
						SendResponse(m_CurrentRequest.iRequest);
					}
					catch
					{
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"RequestListCleanUp -> Send Socket Error!");           
					}
				}//of for
			}
			catch(Exception ex)
			{
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"RequestListCleanUp -> Error:{0}",ex.Message);           
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="DataException"></param>
		private void Answer(CExceptionData DataException)
		{
			try
			{
				//the message was not sent
				byte[] exByte = DataException.ToByteArray();
				// The serialized exception becomes the answer, and its error code becomes the
				// status passed on.
				m_CurrentRequest.Answer = exByte;
				Answer(DataException.m_ErrCode);
				
			}
			catch(Exception ex)
			{
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "PlgCommManager::Answer(CEx.Data): " + ex.Message);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="code"></param>
		private void Answer(ErrorCode code)
		{
			try
			{

				try
				{
					CRequestBuilder builder;
					IRequest request = m_CurrentRequest.iRequest;
					// The builder is sized to the answer length, or 0 when there is no answer.
					byte[] buf = m_CurrentRequest.Answer;
					if (buf == null)
					{
						builder = new CRequestBuilder(request , 0);
					}
					else
					{
						builder = new CRequestBuilder(request , buf.Length);
					}
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.CommunicationDetail,"CommManagerRun -> ErrorCode: {0}" , code);
					// Only code 0 yields an Answer command; every other code yields Error, and all
					// but Timeout are also logged as major errors.
					if (code == ErrorCode.PCD_OK)//success 
					{
						request.Command = RequestType.Answer;
					}
					else
					{
						request.Command = RequestType.Error;
						if (code != ErrorCode.Timeout)
						{
							Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.CommunicationMajorError,"CommManagerRun -> Status:{0}",code.ToString());    
						}
					}

					if (buf != null)
						builder.push(m_CurrentRequest.Answer, 0, m_CurrentRequest.Answer.Length);
							
					builder.update();
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.CommunicationDetail,"CommManagerRun -> return  data:{0}",new HexFormater(m_CurrentRequest.Answer));
                
					try
					{
						SendResponse(request);
					}
					catch
					{
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,"CommManagerRun -> Cannot send answer");            
					}
				}
				catch (Exception ex)
				{
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "PlgCommManager::Answer(Err.Code): " + ex.Message);
				}
			}
			finally
			{
				// Runs even when building or sending failed, so every request reaching here has
				// its handle closed and the slot cleared for the next one.
				m_CurrentRequest.CloseHandle(); 
				m_CurrentRequest = null;
			}
		}

		// 2.0.2.0 new
		private void SendResponse(IRequest iResponse)
		{
			lock(this)
			{
				// With no host set, the response is dropped without error.
				if (m_CommPluginHost != null)
					m_CommPluginHost.ForwardResponse(iResponse);
			}
		}


	}//of Class PlgCommManager

}
