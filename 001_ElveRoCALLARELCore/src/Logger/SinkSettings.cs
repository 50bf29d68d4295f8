/*
 * SinkSettings holds the persisted settings of one log sink: its id, an enabled flag, the enabled
 * message types per log source, and typed extra properties. One constructor takes defaults from a
 * live sink, the other reads a sink element, and AddToXmlNode writes that same element layout
 * back. The element and attribute names used by the reader and the writer must stay in step, or
 * saved settings will not load.
 */
namespace ElveRo.CALLAREL.Core.Logger
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    using ElveRo.CALLAREL.Core.Interfaces.Logging;

    /// <summary>
    /// A structure containing the settings for a log sink.
    /// </summary>
    public class SinkSettings
    {
        /// <summary>
        /// The id of the sink.
        /// </summary>
        public string Id;

        /// <summary>
        /// If the sink is enabled.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// Which sources are enabled
        /// </summary>
        public Dictionary<string, LogMessageType> EnabledMessageTypes = new Dictionary<string, LogMessageType>();

        /// <summary>
        /// System parameters for the sink.
        /// </summary>
        public Hashtable Properties = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the SinkSettings class.
        /// </summary>
        /// <param name="sink"> Log sink. </param>
        public SinkSettings(ILogSink sink)
        {
            // The id is the sink's full type name, so saved settings are matched to sinks by type;
            // no sources or properties are added, leaving both collections empty.
            this.Id = sink.GetType().FullName;
            this.Enabled = sink.DefaultEnabled;
        }

        /// <summary>
        /// Initializes a new instance of the SinkSettings class.
        /// </summary>
        /// <param name="node"> Element. </param>
        public SinkSettings(XmlNode node)
        {
            // A missing id or enabled attribute leaves a null attribute here, so reading its Value
            // throws; bool.Parse also throws on text other than true or false, in any case.
            var id = (XmlAttribute)node.Attributes.GetNamedItem("id");
            this.Id = id.Value;
            var enabled = (XmlAttribute)node.Attributes.GetNamedItem("enabled");
            this.Enabled = bool.Parse(enabled.Value);

            var e = (XmlElement)node;
            // GetElementsByTagName searches all descendants and only the first match is used; both
            // log_sources and properties must exist, since the loops below read their ChildNodes.
            XmlNode sources = e.GetElementsByTagName("log_sources")[0];

            foreach (XmlNode source in sources.ChildNodes)
            {
                var sourceId = source.Attributes.GetNamedItem("id").Value;
                var messageTypes = source.Attributes.GetNamedItem("enabledLogMessages").Value;

                // Enum.Parse ignores case and also accepts a comma-separated list of names, which
                // it combines into one value.
                var mt = (LogMessageType)Enum.Parse(typeof(LogMessageType), messageTypes, true);

                // Dictionary.Add throws on a repeated source id, so duplicate log_source entries
                // abort the whole load.
                this.EnabledMessageTypes.Add(sourceId, mt);
            }

            XmlNode properties = e.GetElementsByTagName("properties")[0];
            foreach (XmlNode property in properties.ChildNodes)
            {
                string key = property.Attributes.GetNamedItem("key").Value;
                string value = property.Attributes.GetNamedItem("value").Value;
                string type = property.Attributes.GetNamedItem("valueType").Value;

                // Only these three value types can be restored; any other valueType, or a repeated
                // key in the Hashtable, throws and aborts loading this sink.
                switch (type)
                {
                    case "System.String":
                        this.Properties.Add(key, value);
                        break;
                    case "System.Boolean":
                        this.Properties.Add(key, bool.Parse(value));
                        break;
                    case "System.Int32":
                        this.Properties.Add(key, int.Parse(value));
                        break;
                    default:
                        throw new Exception("Type '" + type + "' not supported.");
                }
            }
        }

        /// <summary>
        /// Add this settings to a xml node.
        /// </summary>
        /// <param name="doc">
        /// The doc.
        /// </param>
        /// <param name="node">
        /// Node in the doc
        /// </param>
        public void AddToXmlNode(XmlDocument doc, XmlNode node)
        {
            XmlElement sinkElement = doc.CreateElement("sink");
            node.AppendChild(sinkElement);
            XmlAttribute sinkId = doc.CreateAttribute("id");
            sinkId.Value = this.Id;
            sinkElement.Attributes.Append(sinkId);
            XmlAttribute enabled = doc.CreateAttribute("enabled");
            enabled.Value = this.Enabled.ToString();
            sinkElement.Attributes.Append(enabled);

            XmlElement sources = doc.CreateElement("log_sources");
            sinkElement.AppendChild(sources);
            foreach (KeyValuePair<string, LogMessageType> et in this.EnabledMessageTypes)
            {
                XmlElement source = doc.CreateElement("log_source");
                sources.AppendChild(source);
                XmlAttribute sourceId = doc.CreateAttribute("id");
                sourceId.Value = et.Key;
                source.Attributes.Append(sourceId);
                XmlAttribute eat = doc.CreateAttribute("enabledLogMessages");
                // The enum's ToString output is written so the Enum.Parse call in the XML
                // constructor can read it back.
                eat.Value = et.Value.ToString();
                source.Attributes.Append(eat);
            }

            XmlElement properties = doc.CreateElement("properties");
            sinkElement.AppendChild(properties);
            foreach (object key in this.Properties.Keys)
            {
                XmlElement el = doc.CreateElement("property");
                properties.AppendChild(el);
                XmlAttribute k = doc.CreateAttribute("key");
                k.Value = key.ToString();
                el.Attributes.Append(k);
                XmlAttribute v = doc.CreateAttribute("value");
                // Values are stored as text and rebuilt from valueType on load, e.g. true is
                // written as "True" with type "System.Boolean".
                v.Value = this.Properties[key].ToString();
                el.Attributes.Append(v);
                XmlAttribute t = doc.CreateAttribute("valueType");
                // The runtime type's full name is stored, so a property of any type other than
                // string, bool or int is written without error here but fails on reload.
                t.Value = this.Properties[key].GetType().FullName;
                el.Attributes.Append(t);
            }
        }
    }
}
