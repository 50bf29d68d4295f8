/*
 * Registers the UDP S-Bus plugin as "Ether-SBus" with port ID PCD_ETHER_SBUS, and creates a new
 * CSCUdpComm, kept in m_IComm, on each GetIComm call.
 */
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_UdpPlugin
{
	public class CSCUdpPlugin : PlgPlugin 
	{
		public CSCUdpPlugin()
		{
			m_Name						= "Ether-SBus";
			m_PortID					= (int)PCDPort.PCD_ETHER_SBUS;
		}

		protected override IComm GetIComm()
		{
			m_IComm						= new CSCUdpComm();
			return m_IComm;
		}
	}
}
