namespace ElveRo.PG5.CommunicationWithSPM
{
  /// <summary>
  /// Handler which need to be called for a new open file.
  /// </summary>
  public delegate void OpenFileHandlerDelegate(string sFilePath);

  /// <summary>
  /// Handler which need to be called for a file to open with an option ("/sconf" or a device type).
  /// </summary>
  public delegate void OpenFileWithOptionDelegate(string sFilePath, string sOption);

  /// <summary>
  /// Handler which need to be called for the check of files which are already open
  /// </summary>
  public delegate bool CheckIfFileAlreadyOpenDelegate(string sFilePath);

  /// <summary>
  /// Handler which need to be called for the update of SNet file
  /// </summary>
  public delegate void UpdateSNetConfigDelegate(string sSNetFilePath);

  /// <summary>
  /// Handler which need to be called for an incoming message from SPM
  /// </summary>
  public delegate WindowMessageResult OnMessageFromSPM(object sender, MessageFromSPMEventArg args);
}
