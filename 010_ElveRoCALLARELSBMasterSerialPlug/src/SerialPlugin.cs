using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;
using ElveRo.CALLAREL.SB_PluginUtils;

namespace ElveRo.CALLAREL.SBMaster_SerialPlugin
{
    /// <summary>
    /// SerialPlugin that acts as a wrapper between PlgCALLAREL and SerialComm.
    /// </summary>
    public class SerialPlugin: PlgPlugin
    {
        /// <summary>
        /// Constructor of the SerialPlugin
        /// </summary>
        public SerialPlugin()
        {
            //must
            m_Name = "Serial-SBus";
            m_PortID = 3;
        }

        /// <summary>
        /// Create and return an instance of IComm
        /// </summary>
        /// <returns>IComm</returns>
        protected override IComm GetIComm()
        {
            m_IComm = new SerialComm();
            return m_IComm;
        }
    }
}
