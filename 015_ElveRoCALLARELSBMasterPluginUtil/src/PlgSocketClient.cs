/*
 * Keeps one TCP or UDP socket to a controller, sends request frames on it and reads replies on a
 * thread-pool loop that reports through the delegates given to the constructor. Sending, flushing
 * and the receive loop all share the socket field: a failure closes the socket and sets the field
 * to null, and the next call builds a fresh socket of the same protocol. Connect must come first
 * so the remote endpoint is known; a TCP link that polls as down is then reconnected on send.
 * Receive starts listening, and setting IsDispatching false ends the loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil
{
	public class PlgSocketClient : IDisposable
	{
		private Socket m_Socket;		// the underlying socket stream
		private bool m_IsTcp;			// if socket stream is TCP/IP (otherwise UDP/IP)
		/// <summary>
		/// Kept after Connect so a TCP send can reconnect and every UDP SendTo has a target; null
		/// until Connect is called.
		/// </summary>
		private IPEndPoint m_RemoteIPPoint = null;	// The remote IP and port to send and receive messages to
		
		/// <summary>
		/// Holds a reference to the caller's array, not a copy, from Send until SenderRun has sent
		/// it.
		/// </summary>
		private byte[] m_DataBuffer;	// the current data buffer to send
		/// <summary>
		/// In microseconds, as Socket.Poll expects, so the constructor's 500000 is half a second.
		/// </summary>
		private int m_NoResponseTimeout;// timeout to for no response from the receiving thread
		/// <summary>
		/// Zero until Receive sets it; ReceiverRun allocates a new array of this size for every
		/// read.
		/// </summary>
		private int m_ReceiveBufferSize;// the receive buffer size;
		private bool m_Disposed = false;// indicates this Dtor has been called
		
		// Receive methods & Properties
		private bool m_IsDispatching;	// whether a thread is actively dispatching received datagrams
		private OnReceiveDelegate m_OnReceive;			// the delegate to call in the event Receive gets a datagram
		private OnNoResponseDelegate m_OnNoResponse;	// The delegate to call if Receive gets no response
		private OnSocketErrorDelegate m_OnSocketError;	// The delegate to call if socket needs closing
		
		public delegate void OnReceiveDelegate(byte[] aBytes, int aCount);
		public delegate void OnNoResponseDelegate();
		public delegate void OnSocketErrorDelegate(int ErrorCode, string ErrorMsg);		
		
		// Use this ctor to setup the delegates to handle receive events.
		public PlgSocketClient(bool isTcp, OnReceiveDelegate OnReceive, OnNoResponseDelegate OnNoResponse, OnSocketErrorDelegate OnSocketError)
		{
			try {
				m_IsTcp = isTcp;
				m_OnReceive = OnReceive;
				m_OnNoResponse = OnNoResponse;
				m_OnSocketError = OnSocketError;
				m_NoResponseTimeout = 500000;
				m_ReceiveBufferSize = 0;
				if (m_IsTcp) {
					m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				} else {
					m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				}
			} catch ( Exception e ) {
				// Failures are only logged, so the object can be left with a null socket, which
				// CheckSocketConnection replaces on the next use.
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "PlgSocketClient -> Error:{0}", e.Message);
			}
		}
		
		/// Destructor to ensure socket resources get freed 
		~PlgSocketClient()
		{
			try {
				// False marks the finalizer path, but Dispose(bool) does the same work on both
				// paths.
				Dispose(false);
			} catch (Exception e ) {
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "~PlgSocketClient -> Error:{0}", e.Message);
			}
		}
		
		public void Dispose()
		{
			Dispose(true);
			// The socket is already closed, so the finalizer does not need to run.
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Since Dispose is called from the dtor (finalise() env) there is scope for Dispose to be 
		/// called with disposing true or false.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls, or a later finalizer, do nothing.
			if (!m_Disposed) {
				m_Disposed = true;
				
				try {
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Data, "Dispose: Closing Socket");
					if (m_Socket != null) {
						CloseSocket();
					}
				} catch ( Exception ) {
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "Socket Error: Fail to Close!");
				}
			}
			
		}

		public void CloseSocket()
		{
			Socket socket = Interlocked.Exchange(ref m_Socket, null);
			if (socket != null) {
				socket.Close();
				// Nulling the field makes CheckSocketConnection build a new socket on the next
				// call, because a closed Socket cannot be reopened.
			}
		}
		
		/// <summary>
		/// Builds a socket only when the field is null; a socket that is already open is left
		/// alone.
		/// </summary>
		private void CheckSocketConnection()
		{
			if ( m_Socket == null ) {
				if ( m_IsTcp ) {
					m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				} else {
					m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				}
			}
		}
		
		public void Connect(IPEndPoint aIPEndPoint)
		{
			m_RemoteIPPoint = aIPEndPoint;			// save it in case we need it later and have to reconnect.
			try {
				CheckSocketConnection();
				// UDP needs no connect step, because SendTo names the endpoint on every send.
				if ( m_IsTcp ) {
					m_Socket.Connect(m_RemoteIPPoint);
					
					// Connect throws when it is refused; this poll also checks that the socket is
					// writable and free of errors afterwards.
					if (!IsConnected)
					{
						CloseSocket();
						PcdException pcdEx = new PcdException("SenderRun", ErrorCode.ExConnection, "Socket connection failed!\n" + m_RemoteIPPoint.Address.ToString() + ":" + m_RemoteIPPoint.Port.ToString(), "");
						throw pcdEx;
					}
				}	// else its not required for UDP connection
			} catch (PcdException ex) {
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "Connect -> Communication Error:{0}", ex.Message);
				// Connection failures reach the caller; any other error below, such as a refused
				// connection, closes the socket first and reaches the caller too.
				throw ex;
			} catch (Exception e) {
				CloseSocket();
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "Connect -> Error:{0}", e.Message);
				throw;
			}
		}
		
		public bool IsConnected	{
			get {
				// Reading this property creates a socket if none exists, so the polls below never
				// run on a null field.
				CheckSocketConnection();
				bool bConnected = false;
				// A zero timeout makes both polls return at once: the link counts as connected
				// when it is writable and has no pending error.
				if (m_Socket.Poll(0, SelectMode.SelectWrite) && !m_Socket.Poll(0, SelectMode.SelectError))
				{
					bConnected = true; // still connected
				} else {
					bConnected = false;
				}
				return(bConnected);
			}			
		}

		public void Send(byte[] aBuffer, bool aFlush)
		{
			try {
				CheckSocketConnection();
				// Discarding queued bytes first stops a stale reply from being read as the answer
				// to this request.
				if (aFlush) {
					FlushReceiveBuffer();
				}
				// Copy the data buffer to the current data buffer & send it
				m_DataBuffer = aBuffer;
				// SenderRun may rethrow a connection PcdException, but the catch below only logs
				// it, so Send never throws to its caller.
				this.SenderRun();		
			} catch ( Exception e ) {
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "Send -> Error:{0}", e.Message);
			}
		}
		
		public void Receive(int aBufferSize, int aTimeout)
		{
			m_ReceiveBufferSize = aBufferSize;
			// Converts milliseconds to Poll's microseconds, so 250 gives 250000; a negative value
			// such as -1 gives -1000, and Poll then waits without limit.
			m_NoResponseTimeout = aTimeout * 1000;
			
			try {
				CheckSocketConnection();
				IsDispatching = true;
				// Each call queues a new ReceiverRun loop on the thread pool and returns at once.
				System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ReceiverRun));
			} catch ( Exception e ) {
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "Receive -> Error:{0}", e.Message);
			}
		}
		
		public bool IsDispatching {
			get {
				return m_IsDispatching;
			}
			set {
				m_IsDispatching = value;
			}
		}

		// SEND METHODS

		private void SenderRun()
		{
			try {
				if (m_IsTcp) {
					if (!IsConnected) {
						m_Socket.Connect(m_RemoteIPPoint);
						if (!IsConnected)
						{
							CloseSocket();
							PcdException pcdEx = new PcdException("SenderRun", ErrorCode.ExConnection, "Error: Socket connection failed!\n" + m_RemoteIPPoint.Address.ToString() + ":" + m_RemoteIPPoint.Port.ToString(), "");
							throw pcdEx;
						}
					}
					m_Socket.Send(m_DataBuffer);	// Buffer data for transmit
				} else {
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.KeyDataDetails, "Send UDP {0} bytes", m_DataBuffer.Length);
					m_Socket.SendTo(m_DataBuffer, m_RemoteIPPoint);
				}
			} catch ( PcdException e ) {
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "SenderRun -> Communication Error:{0}", e.Message);
				throw e;
			} catch ( Exception e ) {
				CloseSocket();
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "SenderRun -> Error:{0}", e.Message);
			}
		}		

		// RECEIVE METHODS
		private void ReceiverRun(object stateInfo)
		{
			int num = 0;	
			try {
				while (IsDispatching) {		// continue as long as we are dispatching
					// Only setup a receive thread if poll socket indicates a read (or we're about to stop!)
					// OR we receive no response at all from the PCD!
					//  Got to wait on the socket before we can check whether or not dispatching is 
					//  turned off.  Tcp should wait forever (if the "timeout" here is -1);
					if (m_Socket.Poll(m_NoResponseTimeout, SelectMode.SelectRead) || !IsDispatching)
					{
						// Reached when IsDispatching was cleared during the wait, so the loop ends
						// without reading.
						if (!IsDispatching) // no point carrying on, just leave the thread
						{
							return;
						}
						// A fresh array for every read means a buffer already handed to OnReceive
						// is not overwritten by the next read.
						byte[] buffer =  new byte[m_ReceiveBufferSize];
						if ( m_IsTcp ) {
							try {
								num = m_Socket.Receive(buffer);

								Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.KeyDataDetails, "RECEIVED ON TCP BYTES:{0}", num);
								// A TCP read of zero bytes after a readable poll means the peer
								// has closed the connection.
								if ( num > 0 ) {
									Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.KeyDataDetails, "RECEIVED ON TCP BYTES:{0}", num);
								} else {
									// Received POLLING RESPONSE OK but NO RECEIVED BYTES
									Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.KeyDataDetails, "POLLING OK ON TCP BUT NO BYTES");
									// The socket is closed and the error reported only when an
									// error handler exists, but the break below ends the loop
									// either way.
									if (m_OnSocketError != null) {
										CloseSocket();
										IsDispatching = false;
										m_OnSocketError(0, "Receive TCP SocketError");
									}
									//	This causes the port to be reset in plugin, and link octs to be recalculated, but we
									//	can't set the link to offline since Reset Port will alter the state dependant on the isConnected
									//  status, so the link will comeback online if there are responses to 
									//	verify requests - which seems like the right thing to do.									
									break; // exit loop & disable the dispatching.
								}
							} catch ( Exception e ) {
								// The reference Pcd is no longer valid - get it to try again.
								Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "Socket Receive Error! Socket:{0}; Msg:{1}", m_Socket.Handle, e.Message);
								throw;
							}
						} else {
							// ReceiveFrom fills this with the sender's address; it starts as any
							// address on port 0.
							IPEndPoint aRemoteIP = new IPEndPoint(IPAddress.Any, 0);
							EndPoint aRemoteEndPoint = (EndPoint)aRemoteIP;
							try {
								num = m_Socket.ReceiveFrom(buffer, ref aRemoteEndPoint);
								if (num > 0) {
									Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.KeyDataDetails, "Receive UDP {0} bytes", num);
								} else {
									Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.KeyDataDetails, "Receive UDP, no bytes received");									
								}
							} catch (Exception e) {
								Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "Socket ReceiveFrom Error! Socket:{0}; Msg:{1}", m_Socket.Handle, e.Message);
								CloseSocket();
								IsDispatching = false;
								if (m_OnSocketError != null) {
									m_OnSocketError(0, "Receive UDP SocketError");
								}
								return;
							}
						}					
						
						// Received a datagram - call the delegate - fire the event
						if (m_OnReceive != null) {
							Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.OtherDetails, "Firing OnReceive");
							// aCount gives how many bytes of the buffer hold data: with a 256-byte
							// buffer and a 12-byte reply, only the first 12 count.
							m_OnReceive(buffer, num);
						}
					}
					else  // if Poll responds with false, and dispatching is still true. 
					{
						// The poll waited the full timeout (500000 microseconds by default) with
						// no data, so the loop stops and reports no response; without a handler it
						// simply polls again.
						if (m_OnNoResponse != null) {
							IsDispatching = false;
							m_OnNoResponse();
						}
					}	
				}
			} catch ( Exception e ) {
				CloseSocket();
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "ReceiverRun -> Error:{0}", e.Message);
				if (m_OnSocketError != null) {
					m_OnSocketError(0, "Receive SocketError");
				}
			}
		}
		
		/// <summary>
		/// Reads whatever is queued at this moment in a single call and throws it away.
		/// </summary>
		private void FlushReceiveBuffer()
		{
			try {
				// ReceiveFrom needs an endpoint to fill, but the sender's address is not used
				// here.
				IPEndPoint aRemoteIP = new IPEndPoint(IPAddress.Any, 0);
				EndPoint aRemoteEndPoint = (EndPoint)aRemoteIP;	
				CheckSocketConnection();
				while ( m_Socket.Available > 0 ) {
					byte[] buffer = new byte[m_Socket.Available];
					if ( m_IsTcp ) {
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.OtherDetails, "Flushing TCP");
						m_Socket.Receive(buffer);
					} else {
						Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.OtherDetails, "Flushing UDP");
						m_Socket.ReceiveFrom(buffer, ref aRemoteEndPoint);
					}
				}
			} catch( Exception e ) {
				// Errors are logged rather than thrown and leave the socket field null.
				CloseSocket();
				Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, "FlushReceiveBuffer -> Error:{0}", e.Message);
			}
		}			
	}				
}
