using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SCommUtil.Interfaces;

namespace ElveRo.CALLAREL.SCommDLL
{
    /// <summary>
    /// What a connection needs from its client: the logger and the native driver calls.
    /// </summary>
    public interface ISCommClient_ConnectionIfc
    {
        LoggerProxy Logger { get; }

        ISCommNativeClient SCommNativeClient { get; }

        SCommConnection GetConnection();

        void UnloadDrv(bool iUnloadOnLastClose);
    }
}
