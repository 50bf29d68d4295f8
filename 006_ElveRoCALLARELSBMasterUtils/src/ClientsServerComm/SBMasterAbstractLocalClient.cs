using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;


namespace ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm
{
    /// <summary>
    /// ISBMasterClient interface for use within SBMasterDLL, which provides an interface
    /// to SBMaster for applications running in the same process space.
    /// </summary>
    public abstract class SBMasterAbstractLocalClient : ISBMasterClient_ServerIfc
    {
        protected ISBMasterServer m_ISBMasterServer;

        /// <summary>
        /// Constructor
        /// </summary>
        protected SBMasterAbstractLocalClient(ISBMasterServer iISBMasterServer)
        {
            m_ISBMasterServer = iISBMasterServer;
            m_ISBMasterServer.RegisterClient(this);
        }

        /// <summary>
        /// Transfer a response from the SBMaster Server to the SBMaster Client
        /// </summary>
        /// <param name="iResponse">The response to be transferred</param>
        public abstract void ForwardResponse(IRequest iResponse);

        /// <summary>
        /// Unregister this client from the SBMaster Server
        /// </summary>
        public virtual void Close()
        {
            m_ISBMasterServer.UnregisterClient(this);
        }
    }
}
