using System.Globalization;
using System.Xml;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;

namespace ElveRo.CALLAREL.Core.Configuration
{
    /// <summary>
    /// The settings of the Configuration component itself: &lt;configuration_settings autoUnloadTime=".."/&gt;
    /// </summary>
    public class ConfigurationMemento : IMemento
    {
        /// <summary>
        /// Milliseconds after the last access at which the settings file is saved and unloaded.
        /// </summary>
        private const int DEFAULT_AUTO_UNLOAD_TIME = 10000;

        private readonly Configuration config;
        private int autoUnloadTime = DEFAULT_AUTO_UNLOAD_TIME;

        public ConfigurationMemento(Configuration config)
        {
            this.config = config;
        }

        public int AutoUnloadTime
        {
            get { return autoUnloadTime; }
            set
            {
                autoUnloadTime = value;
                config.SetSettings(config, this);
            }
        }

        public void WriteToXmlDoc(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("configuration_settings");
            doc.AppendChild(root);
            root.SetAttribute("autoUnloadTime", autoUnloadTime.ToString(CultureInfo.InvariantCulture));
        }

        public void RestoreFormXmlDoc(XmlDocument doc)
        {
            int time;
            if (doc.DocumentElement != null && doc.DocumentElement.Name == "configuration_settings"
                && int.TryParse(doc.DocumentElement.GetAttribute("autoUnloadTime"), NumberStyles.Integer, CultureInfo.InvariantCulture, out time)
                && time >= 0)
                autoUnloadTime = time;
        }
    }
}
