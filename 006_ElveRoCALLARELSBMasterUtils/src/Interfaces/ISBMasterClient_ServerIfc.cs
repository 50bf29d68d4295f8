using System.Linq;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils.Interfaces
{
  /// <summary>
    /// Server to Client iterface
  /// </summary>
  public interface ISBMasterClient_ServerIfc
  {
    /// <summary>
    /// Forward a response from the server to the client
    /// </summary>
    void ForwardResponse(IRequest iResponse);

    /// <summary>
    /// Close and terminate the client side
    /// </summary>
    void Close();
  }
}
