namespace ElveRo.CALLAREL.SBMasterUtils.Interfaces
{
  public interface ISBMasterConnection
  {
    /// <summary>
    /// Provides the client interface
    /// </summary>
    ISBMasterClient_ConnectionIfc SBMasterClient { get; }

    /// <summary>
    /// identifies the pcd destination
    /// </summary>
    int PcdConn { get; }

    /// <summary>
    /// Tx timeout
    /// </summary>
    int TransactionTimeout { get; }
  }
}
