using System.Collections.Generic;
using System.Linq;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils.Interfaces
{
  /// <summary>
  /// Client to server interface
  /// </summary>
  public interface ISBMasterClient_ConnectionIfc
  {
    /// <summary>
    /// gets the logger proxy from the calling client
    /// </summary>
    ElveRo.CALLAREL.NorviLix.Logging.LoggerProxy Logger { get; }

    /// <summary>
    /// Send a request to a pcd
    /// </summary>
    IRequest SendRequest(ISBMasterConnection iISBMasterConnection, IRequest iRequest);

    /// <summary>
    /// Send a list of requests to a PCD
    /// </summary>
    List<IRequest> SendRequests(ISBMasterConnection iISBMasterConnection, List<IRequest> iRequests);

  }
}
