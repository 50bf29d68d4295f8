using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;


namespace ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm
{
    /// <summary>
    /// ISBMasterClient interface for use within SBMasterServer, as a surrogate for a local client running within SBMasterDLL.
    /// This class receives requests over the network from SBMasterDLL, forwards them to the
    /// ISBMasterServer and sends the responses back
    /// </summary>
    public class SBMasterStubClient : SBMasterAbstractLocalClient
    {
        private TCPSocketClient m_SocketClient;
        private PcdRequestFactory m_PcdRequestFactory;
        private bool m_ServerConnectionOpen;

        /// <summary>
        /// Constructor
        /// </summary>
        public SBMasterStubClient(ISBMasterServer iISBMasterServer, System.Net.Sockets.Socket iConnectionSocket):base(iISBMasterServer)
        {
            m_ISBMasterServer = iISBMasterServer;
            m_PcdRequestFactory = new PcdRequestFactory(new PcdRequestFactory.PcdRequestCreated(this.OnPcdRequestCreated), Globals.Logger);
            m_SocketClient = new TCPSocketClient(iConnectionSocket,
                                                 new TCPSocketClient.OnDataReceived(this.OnDataReceived),
                                                 new TCPSocketClient.OnConnectionClosed(this.OnConnectionClosed),
                                                 false);
            m_ServerConnectionOpen = true;
            m_SocketClient.StartReceiving();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~SBMasterStubClient()
        {
            Close();
        }

        /// <summary>
        /// Callback passed to TCPSocketClient constructor to get called when data is received from SBMasterDLL
        /// </summary>
        /// <param name="iBuffer">Received data</param>
        /// <param name="iNBytes">Number of bytes to process</param>
        protected virtual void OnDataReceived(byte[] iBuffer, int iNBytes)
        {
            m_PcdRequestFactory.add(iBuffer, iNBytes);
        }

        /// <summary>
        /// Callback passed to TCPSocketClient constructor to get called when connection to SBMasterDLL is closed
        /// </summary>
        protected virtual void OnConnectionClosed()
        {
            Close();
        }

        /// <summary>
        /// Callback passed to PcdRequestFactory constructor to get called when a complete request has been received from SBMasterDLL
        /// </summary>
        /// <param name="iRequest">Received request</param>
        protected virtual void OnPcdRequestCreated(CRequest iRequest)
        {
            if (m_ISBMasterServer != null)
            {
                m_ISBMasterServer.ForwardRequest(iRequest, this);
            }
        }

        /// <summary>
        /// Transfer a response from ISBMasterServer to SBMasterDLL
        /// </summary>
        /// <param name="iResponse">The response to be transferred</param>
        public override void ForwardResponse(IRequest iResponse)
        {
            if (iResponse != null)
            {
                byte[] buf = iResponse.ToByteArray();
                m_SocketClient.Send(buf);
            }
        }

        /// <summary>
        /// Close the connection to SBMasterDLL once and unregister this client from the server
        /// </summary>
        public override void Close()
        {
            lock (this)
            {
                if (!m_ServerConnectionOpen)
                {
                    return;
                }
                m_ServerConnectionOpen = false;
            }

            try
            {
                m_SocketClient.Close();
            }
            catch { };

            base.Close();
        }
    } // SBMasterStubClient
}
