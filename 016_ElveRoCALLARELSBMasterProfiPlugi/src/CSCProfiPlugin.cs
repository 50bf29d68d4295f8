/*
 * Registers the Profi-SBus line as a plugin: the constructor sets its name and port ID, and each
 * GetIComm call creates a new CSCProfiComm, stores it in m_IComm and returns it.
 */
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_ProfiPlugin
{
    public class CSCProfiPlugin : PlgPlugin
    {

        #region Ctraj

        public CSCProfiPlugin()
        {
            // Initialize
            m_Name = "Profi-SBus";
            m_PortID = (int)PCDPort.PCD_PROFI_SBUS;        // 0000_0010: Profi-Bus line
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Create the Comm object
        /// </summary>
        protected override IComm GetIComm()
        {
            // Create
            m_IComm = new CSCProfiComm();

            // Return
            return (m_IComm);

        }
        #endregion

    }
}
