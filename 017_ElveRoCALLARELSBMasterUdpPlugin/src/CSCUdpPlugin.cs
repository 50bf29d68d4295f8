using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_UdpPlugin
{
	public class CSCUdpPlugin : PlgPlugin 
	{
		public CSCUdpPlugin()
		{
			m_Name						= "Ether-SBus";
			m_PortID					= 1;
		}

		protected override IComm GetIComm()
		{
			m_IComm						= new CSCUdpComm();
			return m_IComm;
		}
	}
}
