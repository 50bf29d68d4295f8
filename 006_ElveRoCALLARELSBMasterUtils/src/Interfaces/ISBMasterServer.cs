using System.Linq;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils.Interfaces
{
  /// <summary>
  /// Defines the server to client interface
  /// </summary>
  public interface ISBMasterServer
  {
    /// <summary>
    /// Registers a connetion with the server.  This is called at the PCD connection construction wind
    /// </summary>
    /// <param name="iSBMasterClient">Interface ptr from the client wind</param>
    void RegisterClient(ISBMasterClient_ServerIfc iSBMasterClient);

    /// <summary>
    /// Unregisters a connetion with the server.  This is called at the PCD connection destruction wind
    /// </summary>
    /// <param name="iSBMasterClient">Interface ptr from the client wind</param>
    void UnregisterClient(ISBMasterClient_ServerIfc iSBMasterClient);

    /// <summary>
    /// Forwards a request from the client to the server to be processed by the server
    /// </summary>
    /// <param name="iRequest">request to be processed</param>
    /// <param name="iSBMasterClient">client interface</param>
    void ForwardRequest(IRequest iRequest, ISBMasterClient_ServerIfc iSBMasterClient);
  }
}
