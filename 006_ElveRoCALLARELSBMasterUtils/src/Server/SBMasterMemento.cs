/*
 * The master server's settings, kept by the runtime's configuration under the server's component:
 * the address and TCP port its listener for remote clients binds (an empty address means every
 * network adapter) and the folder, below the program's folder, that holds the comm plug-ins.
 */
using System.Xml;

using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SBMasterUtils.Server
{
    public class SBMasterMemento : IMemento
    {
        private const string ELEMENT = "sbMaster_drv_settings";
        private const string DEFAULT_HOST = "";
        private const string DEFAULT_PLUGIN_PATH = "SBMaster Plugins";

        private string m_DriverIpAddress = DEFAULT_HOST;
        private ushort m_DriverPort = (ushort)Globals.PCD_SOCKET_DRV_PORT_NUMBER;
        private string m_PluginPath = DEFAULT_PLUGIN_PATH;

        public SBMasterMemento(IConfiguration iConfiguration, IComponent iComponent)
        {
            if (iConfiguration != null)
            {
                iConfiguration.GetSettings(iComponent, this);
            }
        }

        public void WriteToXmlDoc(XmlDocument doc)
        {
            XmlElement el = doc.CreateElement(ELEMENT);
            doc.AppendChild(el);
            el.SetAttribute("DriverIpAddress", m_DriverIpAddress);
            el.SetAttribute("DriverPort", m_DriverPort.ToString());
            el.SetAttribute("PluginPath", m_PluginPath);
        }

        public void RestoreFormXmlDoc(XmlDocument doc)
        {
            if (doc.DocumentElement == null || doc.DocumentElement.Name != ELEMENT)
                return;
            XmlElement el = doc.DocumentElement;
            if (el.HasAttribute("DriverIpAddress"))
            {
                m_DriverIpAddress = el.GetAttribute("DriverIpAddress");
            }
            if (el.HasAttribute("DriverPort") && !ushort.TryParse(el.GetAttribute("DriverPort"), out m_DriverPort))
            {
                m_DriverPort = (ushort)Globals.PCD_SOCKET_DRV_PORT_NUMBER;
                Globals.Logger.Log(LogMessageType.Warning, "Restoring settings: Found invalid DriverPort value. Using default.");
            }
            if (el.HasAttribute("PluginPath"))
            {
                m_PluginPath = el.GetAttribute("PluginPath");
            }
        }

        public string DriverIpAddress
        {
            get { return m_DriverIpAddress; }
        }

        public ushort DriverPort
        {
            get { return m_DriverPort; }
        }

        public string PluginPath
        {
            get { return m_PluginPath; }
        }
    }
}
