/*
 * Holds one pending call: the target, its arguments and the caller's state are set at
 * construction. Later, one of the CallCB overloads stores the outcome, sets a manual-reset event
 * and then invokes the callback. Callers wait on AsyncWaitHandle or poll IsCompleted, then read
 * Result or OutParameters, or call HandleFailed to rethrow a stored exception.
 */
using System;
using System.Threading;

namespace ElveRo.CALLAREL.NorviLix.ClientsServerComm
{
	public class AAsyncResult : IAsyncResult, IDisposable
	{
		object        m_Self;
		object[]      m_Parameters;
		object        m_State;
		AsyncCallback m_cb;
		Exception     m_Exception;
		object[]      m_OutParameters;
		object        m_Result;
		bool          m_Disposed;

		ManualResetEvent m_Event = new ManualResetEvent(false);

		public AAsyncResult(object iSelf, object[] iParameter, AsyncCallback iCB, object iState)
		{
			m_Self       = iSelf;
			m_Parameters = iParameter;
			m_State      = iState;
			m_cb         = iCB;
		}

		~AAsyncResult()
		{
			Dispose(false);
		}

		protected void Dispose(bool iDisposing)
		{
			if (!m_Disposed)
			{
				m_Event.Close();
				m_Event = null;
			}
			m_Disposed = true;
		}

		protected void CallCB()
		{
			// The event is set before the callback runs, so a callback that checks IsCompleted or
			// waits on the handle finds the call already complete.
			m_Event.Set();
			if (m_cb != null)
			{
				m_cb(this);
			}
		}

		public void CallCB(Exception iException)
		{
			m_Exception = iException;
			CallCB();
		}

		public void CallCB(Exception iException, object iResult)
		{
			// The outcome is stored before CallCB signals, so a woken waiter reads the final
			// values.
			m_Result    = iResult;
			m_Exception = iException;
			CallCB();
		}

		public void CallCB(Exception iException, object iResult, object[] iOutParameters)
		{
			m_Result        = iResult;
			m_OutParameters = iOutParameters;
			m_Exception     = iException;
			CallCB();
		}

		public void HandleFailed()
		{
			if (m_Exception != null)
			{
				throw m_Exception;
			}
		}

		public object Self
		{
			get { return m_Self; }
		}

		public object[] Parameters
		{
			get { return m_Parameters; }
		}

		public object[] OutParameters
		{
			get { return m_OutParameters; }
			set { m_OutParameters = value; }
		}

		public Exception Failer
		{
			get { return m_Exception; }
		}

		public object Result
		{
			get { return m_Result; }
			set { m_Result = value; }
		}

		public object AsyncState
		{
			get { return m_State; }
		}

		public WaitHandle AsyncWaitHandle
		{
			get { return m_Event; }
		}

		public bool CompletedSynchronously
		{
			// Reported as false no matter when CallCB ran.
			get { return false; }
		}

		public bool IsCompleted
		{
			// A zero timeout tests the event state without blocking.
			get { return m_Event.WaitOne(0, true); }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
