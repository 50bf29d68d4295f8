namespace ElveRo.CALLAREL.Core.Loader
{
    using System.Xml;

    using ElveRo.CALLAREL.Core.Interfaces.Component;

    /// <summary>
    /// Struct to carry settings for a component loaded into the loader.
    /// </summary>
    public class ComponentSettings
    {
        #region Fields

        /// <summary>
        ///   Is this component enabled.
        /// </summary>
        public bool Enabled;

        /// <summary>
        ///   The id of the component.
        /// </summary>
        public string Id;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ComponentSettings class.
        /// </summary>
        /// <param name="comp">
        /// The component to make a referance to.
        /// </param>
        public ComponentSettings(IComponent comp)
        {
            this.Id = comp.Id;
            this.Enabled = comp.StartByDefault;
        }

        /// <summary>
        /// Initializes a new instance of the ComponentSettings class from an Xmlnode.
        /// </summary>
        /// <param name="node">
        /// The xml structure to load settings from.
        /// </param>
        public ComponentSettings(XmlNode node)
        {
            var attr = (XmlAttribute)node.Attributes.GetNamedItem("id");
            this.Id = attr.Value;
            var enabled = (XmlAttribute)node.Attributes.GetNamedItem("enabled");
            this.Enabled = bool.Parse(enabled.Value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add the contents of this struct to a xml document.
        /// </summary>
        /// <param name="doc">
        /// The Xml document.
        /// </param>
        /// <param name="node">
        /// The node to add the contents to.
        /// </param>
        public void AddToXmlNode(XmlDocument doc, XmlNode node)
        {
            XmlElement comp = doc.CreateElement("component");
            node.AppendChild(comp);
            XmlAttribute id = doc.CreateAttribute("id");
            id.Value = this.Id;
            comp.Attributes.Append(id);
            XmlAttribute enabled = doc.CreateAttribute("enabled");
            enabled.Value = this.Enabled.ToString();
            comp.Attributes.Append(enabled);
        }

        #endregion
    }
}
