/*
 * Names the plugin Ether-SBus, gives it the matching port ID, and supplies a UDP adapter for it.
 */
namespace ElveRo.CALLAREL.SBSlave_UdpPlugin
{
    public class UdpPlugin : ElveRo.CALLAREL.SBSlave_PluginUtil.PlgPlugin
    {
        public UdpPlugin()
        {
            m_Name = "Ether-SBus";
            m_PortID = (int)ElveRo.CALLAREL.NorviLix.PCDPort.PCD_ETHER_SBUS;
        }

        protected override ElveRo.CALLAREL.SBSlave_PluginUtil.Interfaces.IProtocolAdapter GetProtocolAdapter()
        {
            // Each call makes a new adapter, and its socket is only bound when OpenProtocoll is
            // called.
            return new UdpProtocolAdapter();
        }
    }
}
