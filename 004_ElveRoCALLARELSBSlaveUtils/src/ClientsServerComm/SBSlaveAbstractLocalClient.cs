/*
 * Base for local clients of the slave server. The constructor registers the client with the given
 * server, Close unregisters it, and subclasses implement ForwardReqResp to deliver the requests or
 * responses handed to them.
 */
using System.Net.Sockets;

using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm
{
	public abstract class SBSlaveAbstractLocalClient : ISBSlaveClient_ServerIfc
	{
        protected ISBSlaveServer m_ISBSlaveServer;


        public abstract void ForwardReqResp(IRequest iResponse); 


        protected SBSlaveAbstractLocalClient(ISBSlaveServer iISBSlaveServer)
		{
			m_ISBSlaveServer = iISBSlaveServer;

			m_ISBSlaveServer.RegisterClient(this);
		}

        public virtual void Close()
        {
            m_ISBSlaveServer.UnregisterClient(this);
        }

	}
}
