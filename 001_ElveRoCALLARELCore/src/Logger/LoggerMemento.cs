using System.Collections.Generic;
using System.Xml;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.Core.Logger
{
    /// <summary>
    /// The logger's settings: one &lt;sink&gt; per log sink (see SinkSettings) inside &lt;logger_settings&gt;.
    /// </summary>
    public class LoggerMemento : IMemento
    {
        private readonly IConfiguration config;
        private readonly Logger logger;
        private readonly Dictionary<string, SinkSettings> sinks = new Dictionary<string, SinkSettings>();

        public LoggerMemento(IConfiguration config, Logger logger)
        {
            this.config = config;
            this.logger = logger;
            if (config != null)
                config.GetSettings(logger, this);
        }

        public bool IsSinkEnabled(ILogSink sink)
        {
            lock (sinks)
                return GetSinkSettings(sink).Enabled;
        }

        /// <summary>
        /// True when the sink takes messages of this type from this source: the types stored for
        /// the source, else the source's defaults.
        /// </summary>
        public bool IsEnabled(ILogSink sink, ILogSource src, LogMessageType type)
        {
            LogMessageType enabled;
            lock (sinks)
                if (!GetSinkSettings(sink).EnabledMessageTypes.TryGetValue(src.ShortLogName, out enabled))
                    enabled = src.DefaultEnabledLogMessageTypes;
            return (enabled & type) != 0;
        }

        /// <summary>
        /// The sink's stored value of the property, else its default.
        /// </summary>
        public object GetProperty(ILogSink sink, string key)
        {
            lock (sinks)
            {
                SinkSettings s = GetSinkSettings(sink);
                if (s.Properties.ContainsKey(key))
                    return s.Properties[key];
            }
            return sink.DefaultProperties == null ? null : sink.DefaultProperties[key];
        }

        public void SetProperty(ILogSink sink, string key, object value)
        {
            lock (sinks)
                GetSinkSettings(sink).Properties[key] = value;
            if (config != null)
                config.SetSettings(logger, this);
        }

        public void WriteToXmlDoc(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("logger_settings");
            doc.AppendChild(root);
            lock (sinks)
                foreach (SinkSettings s in sinks.Values)
                    s.AddToXmlNode(doc, root);
        }

        public void RestoreFormXmlDoc(XmlDocument doc)
        {
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "logger_settings")
                return;
            lock (sinks)
                foreach (XmlNode node in doc.DocumentElement.SelectNodes("sink"))
                {
                    SinkSettings s = new SinkSettings(node);
                    sinks[s.Id] = s;
                }
        }

        private SinkSettings GetSinkSettings(ILogSink sink)
        {
            SinkSettings s;
            if (!sinks.TryGetValue(sink.Id, out s))
                sinks[sink.Id] = s = new SinkSettings(sink);
            return s;
        }
    }
}
