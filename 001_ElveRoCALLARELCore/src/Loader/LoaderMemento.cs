using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;

namespace ElveRo.CALLAREL.Core.Loader
{
    /// <summary>
    /// Answers a request that came in on the loader's command port.
    /// </summary>
    public delegate string RemoteCommandHandler(string request);

    public delegate void ComponentSettingsChangedHandler(IComponent comp);

    /// <summary>
    /// The loader's settings: which components are enabled and the command port.
    /// Stored as &lt;loader_settings commandPort=".."&gt;&lt;component id=".." enabled=".."/&gt;...
    /// </summary>
    public class LoaderMemento : IMemento
    {
        /// <summary>
        /// Port of the command listener unless the settings name another.
        /// </summary>
        public const int DEFAULT_COMMAND_PORT = 1750;

        private readonly Loader loader;
        private readonly Dictionary<string, ComponentSettings> components = new Dictionary<string, ComponentSettings>();
        private IConfiguration config;
        private int commandPort = DEFAULT_COMMAND_PORT;

        public event ComponentSettingsChangedHandler ComponentSettingsChanged;

        public LoaderMemento(Loader loader)
        {
            this.loader = loader;
        }

        public int CommandPort
        {
            get { return commandPort; }
            set
            {
                commandPort = value;
                Save();
            }
        }

        /// <summary>
        /// True when the component is to run: its stored flag, else its default. A component that
        /// can't be disabled always runs.
        /// </summary>
        public bool IsComponentEnabled(IComponent comp)
        {
            if (!comp.Disabable)
                return true;
            ComponentSettings cs;
            lock (components)
                return components.TryGetValue(comp.Id, out cs) ? cs.Enabled : comp.StartByDefault;
        }

        /// <summary>
        /// Stores the flag, saves the settings and tells the loader.
        /// </summary>
        public void SetComponentEnabled(IComponent comp, bool enabled)
        {
            lock (components)
            {
                ComponentSettings cs;
                if (!components.TryGetValue(comp.Id, out cs))
                    components[comp.Id] = cs = new ComponentSettings(comp);
                cs.Enabled = enabled;
            }
            Save();
            if (ComponentSettingsChanged != null)
                ComponentSettingsChanged(comp);
        }

        /// <summary>
        /// Reads the settings from the configuration, which is saved to from then on.
        /// Returns false when there is no configuration.
        /// </summary>
        public bool ApplyConfiguration(IConfiguration config)
        {
            this.config = config;
            if (config == null)
                return false;
            config.GetSettings(loader, this);
            return true;
        }

        public void WriteToXmlDoc(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("loader_settings");
            doc.AppendChild(root);
            root.SetAttribute("commandPort", commandPort.ToString(CultureInfo.InvariantCulture));
            lock (components)
                foreach (ComponentSettings cs in components.Values)
                    cs.AddToXmlNode(doc, root);
        }

        public void RestoreFormXmlDoc(XmlDocument doc)
        {
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "loader_settings")
                return;
            int port;
            if (int.TryParse(doc.DocumentElement.GetAttribute("commandPort"), NumberStyles.Integer, CultureInfo.InvariantCulture, out port)
                && port > 0 && port <= 0xFFFF)
                commandPort = port;
            lock (components)
                foreach (XmlNode node in doc.DocumentElement.SelectNodes("component"))
                {
                    ComponentSettings cs = new ComponentSettings(node);
                    components[cs.Id] = cs;
                }
        }

        private void Save()
        {
            if (config != null && config.IsRunning)
                config.SetSettings(loader, this);
        }
    }
}
