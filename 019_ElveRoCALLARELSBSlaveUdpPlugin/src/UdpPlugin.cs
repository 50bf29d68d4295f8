namespace ElveRo.CALLAREL.SBSlave_UdpPlugin
{
    public class UdpPlugin : ElveRo.CALLAREL.SBSlave_PluginUtil.PlgPlugin
    {
        public UdpPlugin()
        {
            m_Name = "Ether-SBus";
            m_PortID = 1;
        }

        protected override ElveRo.CALLAREL.SBSlave_PluginUtil.Interfaces.IProtocolAdapter GetProtocolAdapter()
        {
            return new UdpProtocolAdapter();
        }
    }
}
