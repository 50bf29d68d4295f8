/*
 * Defines the contract between a communication plugin, which opens and closes PCD ports and
 * accepts telegrams to post, and its host, which supplies the logger and receives forwarded
 * responses.
 */
namespace ElveRo.CALLAREL.SBMasterUtils.Interfaces
{
  public interface ICommPlugin
  {
    void OpenPort(IPcdOpenData aIPcdOpenData);
    void ClosePort(IPcdOpenData aIPcdOpenData);
    string Name { get; }
    ICommPluginHost SetPluginHost { set; }
    int ID { get; }
    void PostTelegram(ElveRo.CALLAREL.NorviLix.Interfaces.IRequest aIRequest, IPcdOpenData aIPcdOpenData);
    void Unload();

    void GetPluginPorts(out int[] oPorts, out string[] oPortNames);
  }

  public interface ICommPluginHost
  {
    ElveRo.CALLAREL.NorviLix.Logging.LoggerProxy Logger { get; }
    void ForwardResponse(ElveRo.CALLAREL.NorviLix.Interfaces.IRequest iResponse);
  }
}
