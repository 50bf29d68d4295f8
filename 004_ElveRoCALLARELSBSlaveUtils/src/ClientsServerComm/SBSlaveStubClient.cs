/*
 * Connects one TCP socket to the local slave server. Received bytes go to a PcdRequestFactory,
 * which calls back with each complete request, and that request is forwarded to the server
 * together with this client. Whatever is passed to ForwardReqResp is serialized and written to the
 * socket. Close runs only once: it closes the socket, then unregisters from the server.
 */
using System.Net.Sockets;
using System.Timers;

using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm
{
	/// <summary>
	/// SBSlaveStubClient class. Interface between a client connected over a TCP socket and the local slave server
	/// </summary>
	public class SBSlaveStubClient : SBSlaveAbstractLocalClient
	{
		public SBSlaveStubClient(ISBSlaveServer iISBSlaveServer, Socket iConnectionSocket)
			: base(iISBSlaveServer)
		{
			m_ISBSlaveServer = iISBSlaveServer;

			// The factory is created before the socket client, so it exists by the time the first
			// received bytes arrive.
			m_PcdRequestFactory = new PcdRequestFactory( new PcdRequestFactory.PcdRequestCreated(OnPcdRequestCreated), Globals.Logger );

			m_SocketClient = new TCPSocketClient(iConnectionSocket, new TCPSocketClient.OnDataReceived(OnDataReceived), new TCPSocketClient.OnConnectionClosed(OnConnectionClosed), false);
			
			// The flag is set before receiving starts, so a connection that closes while receiving
			// still finds it open and carries out the close.
			m_ServerConnectionOpen = true;

			// Start receiving
			m_SocketClient.StartReceiving();
		}

		~SBSlaveStubClient()
		{ 
			Close();
		}

		protected virtual void OnDataReceived(byte[] iBuffer, int iNBytes)
		{
			// Bytes are only accumulated here; a request reaches the server only once the factory
			// reports it complete.
			m_PcdRequestFactory.add(iBuffer, iNBytes);
		}

		protected virtual void OnConnectionClosed()
		{
			Close();
		}

		protected virtual void OnPcdRequestCreated(CRequest iReqResp)
		{
			if(m_ISBSlaveServer != null)
			{
				m_ISBSlaveServer.ForwardReqResp(iReqResp, this);
			}
		}

		public override void ForwardReqResp(IRequest iReqResp)
		{
			// A null argument sends nothing.
			if(iReqResp!=null)
			{
				byte[] response = iReqResp.ToByteArray();
				m_SocketClient.Send(response);
			} 
		}

        public override void Close()
		{

            // Checking and resetting the flag under the lock means the finalizer, the
            // socket-closed callback and explicit calls together close and unregister only once.
            lock (this)
            {
                if (!m_ServerConnectionOpen)
                    return;

                m_ServerConnectionOpen = false;
            }

			// Errors while closing the socket are ignored, so unregistering from the server still
			// happens.
			try
			{
				// Close client connection
				m_SocketClient.Close();
			}
			catch
			{
			}

			base.Close();
		}

		#region Private members
		private TCPSocketClient m_SocketClient;
		private PcdRequestFactory m_PcdRequestFactory;
		private bool			  m_ServerConnectionOpen;
		#endregion
	}
}
