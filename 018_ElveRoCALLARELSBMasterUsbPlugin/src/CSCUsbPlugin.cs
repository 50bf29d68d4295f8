using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{
    /// <summary>
    /// CSCUsbPlugin: controllers on USB (the port GetUSBDevices asks for), through CSCUsbComm.
    /// </summary>
    public class CSCUsbPlugin : PlgPlugin
    {
        public CSCUsbPlugin()
        {
            m_Name = "USB-SBus";
            m_PortID = (int)PCDPort.UsbPort;
        }

        /// <summary>
        /// Create the Comm object
        /// </summary>
        protected override IComm GetIComm()
        {
            m_IComm = new CSCUsbComm();
            return m_IComm;
        }
    }
}
