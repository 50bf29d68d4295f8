/*
 * Defines what a protocol implementation gives the comm manager: the manager opens it, starts
 * reception from its worker thread with a callback, sends answers with the protocol data that
 * callback supplied, stops reception when the thread ends and then closes it.
 */
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlave_PluginUtil.Interfaces
{
    /// <summary>
    /// delegate definition to handle received requests from client side
    /// </summary>
    public delegate void DOnReceive(IRequest iRequest, object iProtocolData);

    /// <summary>
    /// The protocol data passed to DOnReceive is opaque to the manager; it is stored with the
    /// transaction and handed back as the same object to SendResponse for the matching answer.
    /// </summary>
    public interface IProtocolAdapter
    {
        /// <summary>
        /// Open - initialize and start the protocol.
        /// </summary>
        void OpenProtocoll(IPcdOpenData iIPcdOpenData);
        /// <summary>
        /// CloseProtocol - stop and deinitialize the protocol.
        /// </summary>
        void CloseProtocol(IPcdOpenData iIPcdOpenData);
        /// <summary>
        /// SendResponse
        /// </summary>
        void SendResponse(IRequest iResponse, object iProtocolData);

        /// <summary>
        /// StartReceive - Start process which analyzes received telegrams. If a valid telegrams has arrived
        /// the given delegate is called with the request object and protocol dependencies for responding.
        /// </summary>
        void StartReceive(DOnReceive iOnReceive);


        /// <summary>
        /// StopReceiver
        /// </summary>
        void StopReceiver();


        /// <summary>
        /// read property: returns true if communication adapter already received
        /// </summary>
        bool isReceiving { get; }

        /// <summary>
        /// Called by the plug-in when the host unloads it, after the manager has been disposed.
        /// </summary>
        void Unload();
        /// <summary>
        /// GetPluginPorts
        /// </summary>
        void GetPluginPorts(out int[] oPorts, out string[] oPortNames);
    }
}
