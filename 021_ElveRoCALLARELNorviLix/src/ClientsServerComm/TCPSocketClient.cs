/*
 * Wraps one TCP socket, either one that is already connected or a new IPv4 socket that the
 * constructor connects synchronously, and runs an asynchronous receive loop. StartReceiving posts
 * a read into the single shared buffer. AsyncReceiveCallback passes the bytes to the data callback
 * and posts the next read, until a zero-byte read or an error ends the loop and calls Close. Sends
 * start with BeginSend and return at once, and their completion only checks for failure. Close
 * uses a lock and a flag, so whichever of the caller, a failed send, the receive loop or the
 * finalizer gets there first does the shutdown.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ElveRo.CALLAREL.Core.Interfaces.Communication;

namespace ElveRo.CALLAREL.NorviLix.ClientsServerComm
{
    public class TCPSocketClient
    {
        #region Delegates
        /// <summary>
        /// Fired when data arrives on the TCP IP network.
        /// </summary>
        public delegate void OnDataReceived(byte[] iBuffer, int iNBytes);

        /// <summary>
        /// Fired when the connection has been closed.
        /// </summary>
        public delegate void OnConnectionClosed();        
        #endregion

        #region Fields

        /// <summary>
        /// Receive buffer size used by the constructor overloads that take no size argument.
        /// </summary>
        private const int BUFFER_SIZE = 8192;
        private Socket m_ConnectionSocket;
        /// <summary>
        /// Guards m_Closed and the EndReceive call. Close holds it while the closed callback runs.
        /// </summary>
        private object m_SyncObject = new object();
        /// <summary>
        /// One buffer reused for every read. The data callback gets this same array, and the loop
        /// posts the next read only after the callback returns, so the callback must copy any bytes
        /// it keeps.
        /// </summary>
        private byte[] m_Buffer;
        private int m_BufferSize;
        private OnDataReceived m_OnDataReceived;
        private OnConnectionClosed m_OnConnectionClosed;
        /// <summary>
        /// Set by Close even when shutdown threw, so later Close calls do nothing.
        /// </summary>
        private bool m_Closed;

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Constructor for connected sockets (accepted through a socket listener)
        /// </summary>        
        /// <param name="iConnectionSocket">a connected socket</param>        
        /// <param name="iOnDataReceived">callback to be called when data arrives</param>
        /// <param name="iOnConnectionClosed">callback to be called when the connection has been closed</param>
        /// <param name="iBufferSize">the size of the receiving buffer</param>
        /// <param name="iStartReceiving">true for start receiving data immediately</param>
        public TCPSocketClient(Socket iConnectionSocket, OnDataReceived iOnDataReceived, OnConnectionClosed iOnConnectionClosed, int iBufferSize, bool iStartReceiving)
        {
            m_ConnectionSocket = iConnectionSocket;
            try
            {
                // Each option sits in its own try, so a socket that rejects one option still gets
                // the others and construction never fails here.
                m_ConnectionSocket.SetSocketOption(SocketOptionLevel.Socket,
                                                   SocketOptionName.KeepAlive, 1);
            }
            catch
            {
            }
            try
            {
                m_ConnectionSocket.SetSocketOption(SocketOptionLevel.Socket,
                                    SocketOptionName.DontLinger, 1);
            }
            catch
            {
            }
            
            try
            {
                m_ConnectionSocket.SetSocketOption(SocketOptionLevel.Tcp,
                                    SocketOptionName.Debug, 1);
            }
            catch
            {
            }

            m_OnDataReceived = iOnDataReceived;
            m_OnConnectionClosed = iOnConnectionClosed;

            m_BufferSize = iBufferSize;
            m_Buffer = new byte[m_BufferSize];

            // When false, nothing is read and no remote close is detected until the caller invokes
            // StartReceiving.
            if (iStartReceiving)
            {
                StartReceiving();
            }
        }
        
        public TCPSocketClient(Socket iConnectionSocket, OnDataReceived iOnDataReceived, OnConnectionClosed iOnConnectionClosed, bool iStartReceiving) :
            this(iConnectionSocket, iOnDataReceived, iOnConnectionClosed, BUFFER_SIZE, iStartReceiving)
        {
        }
        
        /// <summary>
        /// Constructor for client sockets (that will connect to a server socket)
        /// </summary>
        /// <param name="iRemoteEndPoint">The remote end point to connect</param>
        /// <param name="iOnDataReceived">callback to be called when data arrives</param>
        /// <param name="iOnConnectionClosed">callback to be called when the connection has been closed</param>
        /// <param name="iBufferSize">the size of the receiving buffer</param>
        /// <param name="iStartReceiving">true for start receiving data immediately</param>
        public TCPSocketClient(IPEndPoint iRemoteEndPoint, OnDataReceived iOnDataReceived, OnConnectionClosed iOnConnectionClosed, int iBufferSize, bool iStartReceiving)
        {
            // A failed connect closes the new socket and then throws out of the constructor.
            // Connect blocks until the connection is made or fails.
            m_ConnectionSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_ConnectionSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);                        
            try
            {
                m_ConnectionSocket.Connect(iRemoteEndPoint);
            }
            catch
            {
                m_ConnectionSocket.Close();
                throw;
            }

            m_OnDataReceived = iOnDataReceived;
            m_OnConnectionClosed = iOnConnectionClosed;

            m_BufferSize = iBufferSize;
            m_Buffer = new byte[m_BufferSize];

            if (iStartReceiving)
            {
                StartReceiving();
            }
        }
        
        public TCPSocketClient(IPEndPoint iRemoteEndPoint, OnDataReceived iOnDataReceived, OnConnectionClosed iOnConnectionClosed,
            bool iStartReceiving) :
            this(iRemoteEndPoint, iOnDataReceived, iOnConnectionClosed, BUFFER_SIZE, iStartReceiving)
        {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~TCPSocketClient()
        {
            // The finalizer runs Close, which can fire the closed callback on the finalizer
            // thread.
            Close();
        }
        #endregion

        #region Send

        /// <summary>
        /// Send a buffer over the connection
        /// </summary>        
        /// <param name="iBuffer">the buffer with the data</param>
        /// <param name="iOffset">the offset from where the data will begin to be sent</param>
        /// <param name="iLength">the amount to bytes to send</param>
        public void Send(byte[] iBuffer, int iOffset, int iLength)
        {
            try
            {
                // Returns as soon as the send is queued. Errors while starting it are swallowed,
                // and failures on completion close the connection through AsyncSendCallback. The
                // pending send reads from the caller's array, so the array should stay unchanged
                // until the send completes.
                m_ConnectionSocket.BeginSend(iBuffer, iOffset, iLength, SocketFlags.None, new AsyncCallback(AsyncSendCallback), this);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Send a buffer over the connection
        /// </summary>        
        /// <param name="iBuffer">the buffer with the data</param>
        public void Send(byte[] iBuffer)
        {
            try
            {
                // A null buffer throws at iBuffer.Length inside the try, and that exception is
                // swallowed, so nothing is sent.
                m_ConnectionSocket.BeginSend(iBuffer, 0, iBuffer.Length, SocketFlags.None, new AsyncCallback(AsyncSendCallback), this);
            }
            catch (Exception)
            {
            }
        }
        
        #endregion

        #region Close

        /// <summary>
        /// Close the connection
        /// </summary>
        public void Close()
        {
            lock (m_SyncObject)
            {
                // After the first call, repeated Close calls from the receive loop, a send
                // failure, the caller or the finalizer do nothing.
                if (!m_Closed)
                {
                    try
                    {
                        // If Shutdown throws, for example on an already reset socket, the socket
                        // is still closed and the closed callback still runs.
                        try
                        {
                            m_ConnectionSocket.Shutdown(SocketShutdown.Both);
                        }
                        catch (Exception)
                        {
                        }
                        m_ConnectionSocket.Close();
                        // The callback runs while m_SyncObject is held, so it must not wait on
                        // another thread that needs this lock, such as a pending receive
                        // completion.
                        FireOnConnectionClosed();
                    }
                    catch (Exception)
                    {
                    }
                    m_Closed = true;
                }
            }
        }

        /// <summary>
        /// Returns true if the connection has been closed
        /// </summary>        
        public bool Closed
        {
            get
            {
                bool result;
                lock (m_SyncObject)
                {
                    result = m_Closed;
                }
                return result;
            }
        }
        #endregion

        #region Receive

        /// <summary>
        /// Starts receiving asynchronously
        /// </summary>
        public void StartReceiving()
        {
            try
            {
                // Each read fills the buffer from index 0. If BeginReceive throws, for example
                // because Close already disposed the socket, the exception is swallowed and the
                // loop just stops.
                m_ConnectionSocket.BeginReceive(m_Buffer, 0, m_BufferSize, SocketFlags.None, new AsyncCallback(AsyncReceiveCallback), this);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called by the thread that receives asynchronously from the server
        /// </summary>
        /// <param name="iBuffer">the buffer with the incoming data</param>
        /// <param name="iNBytes">the amount of data received</param>
        protected void FireOnDataReceived(byte[] iBuffer, int iNBytes)
        {
            if (m_OnDataReceived != null)
            {
                // Runs on an I/O completion thread. Only the first iNBytes bytes of iBuffer are
                // valid.
                m_OnDataReceived(iBuffer, iNBytes);
            }
        }

        /// <summary>
        /// Called by the thread that receives asynchronously from the server when connection is closed
        /// </summary>
        protected void FireOnConnectionClosed()
        {
            if (m_OnConnectionClosed != null)
            {
                m_OnConnectionClosed();
            }
        }
        #endregion

        #region Async methods

        protected void AsyncReceiveCallback(IAsyncResult ar)
        {
            try
            {
                int rec = 0;
                // Taking the lock keeps EndReceive from overlapping with Close on another thread.
                lock (m_SyncObject)
                {
                    rec = m_ConnectionSocket.EndReceive(ar);
                }

                try
                {
                    // Also called when rec is 0, so the data callback gets a zero-length notice
                    // before the connection closes.
                    FireOnDataReceived(m_Buffer, rec);
                }
                catch (Exception ex)
                {
                    // An exception from the data callback closes the connection. Execution then
                    // continues below, where a repost on the closed socket fails quietly inside
                    // StartReceiving.
                    Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Info, "connection closed by the server:" + ex.ToString());
                    Close();
                }

                // A positive count posts the next read, and zero means the remote side ended the
                // stream. For example, 100 bytes gives callback(buffer, 100) and then a new read,
                // while 0 gives callback(buffer, 0) and then Close.
                if (rec != 0)
                {
                    StartReceiving();
                }
                else
                {
                    Close();
                }
            }
            catch (Exception)
            {
                // This catch handles an EndReceive that fails, for example after a reset or after
                // a local Close disposed the socket.
                Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Info, "connection closed by the server");
                Close();
            }
        }

        protected void AsyncSendCallback(IAsyncResult ar)
        {
            try
            {
                // A failed send completion closes the whole connection. A partial byte count from
                // EndSend is not checked.
                m_ConnectionSocket.EndSend(ar);
            }
            catch
            {
                Close();
            }
        }

        #endregion
    }
}
