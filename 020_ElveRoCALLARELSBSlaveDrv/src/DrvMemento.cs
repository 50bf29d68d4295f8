/*
 * Holds the driver's address, port and plugin folder name, and moves them between an
 * IConfiguration store and an XML document. The constructor hands the object to the
 * configuration's GetSettings. Each setter that changes a value then calls SetSettings.
 */
using System.Xml;

// Other Project References
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SBSlaveDrv
{
	public class DrvMemento : IMemento
	{
		#region Constants
		private const string DEFAULT_HOST = "";
		private const ushort DEFAULT_PORT = 1752;
		private const string DEFAULT_PLUGIN_PATH = "SBSlave Plugins";
		#endregion
		
		#region Private Members
		private IConfiguration m_Configuration;
		private Core.Interfaces.Component.IComponent m_Component;
		private string m_DriverIpAddress = DEFAULT_HOST;
		private ushort m_DriverPort = DEFAULT_PORT;
		private string m_PluginPath = DEFAULT_PLUGIN_PATH;
		#endregion

		#region Construction / Destruction
		/// <summary>
		/// With a null configuration the fields keep their defaults and the setters never persist.
		/// </summary>
		public DrvMemento(IConfiguration iConfiguration, Core.Interfaces.Component.IComponent iComponent)
		{
			m_Configuration = iConfiguration;
			m_Component = iComponent;
			
			if(m_Configuration != null)
			{
				m_Configuration.GetSettings(m_Component, this);
			}
		}
		#endregion

		#region IMemento Members

		/// <summary>
		/// Appends the settings element as the document root, so the document must not already have
		/// one; XmlDocument throws if it does.
		/// </summary>
		public void WriteToXmlDoc(XmlDocument doc)
		{
			XmlElement el = doc.CreateElement("sbSlave_drv_settings");
			doc.AppendChild(el);
			XmlAttribute attrib;
			
			attrib = doc.CreateAttribute("DriverIpAddress");
			attrib.Value = DEFAULT_HOST + m_DriverIpAddress;
			el.Attributes.Append(attrib);
			
			attrib = doc.CreateAttribute("DriverPort");
			attrib.Value = DEFAULT_HOST + m_DriverPort.ToString();
			el.Attributes.Append(attrib);
			
			attrib = doc.CreateAttribute("PluginPath");
			attrib.Value = m_PluginPath;
			el.Attributes.Append(attrib);
		}

		public void RestoreFormXmlDoc(XmlDocument doc)
		{
			if (doc.DocumentElement == null)
				return;
			// Documents with any other root are ignored and the current values are kept. An absent
			// attribute also keeps its current value.
			if (doc.DocumentElement.Name != "sbSlave_drv_settings")
				return;
			XmlElement el = doc.DocumentElement;
			XmlAttribute attrib;
			
			attrib = (XmlAttribute) el.Attributes.GetNamedItem( "DriverIpAddress" );
			if(attrib != null)
			{
				m_DriverIpAddress = attrib.Value;
			}
			
			attrib = (XmlAttribute) el.Attributes.GetNamedItem( "DriverPort" );
			if(attrib != null)
			{
				try
				{
					// Text such as "abc", or an out-of-range number like 70000, makes ushort.Parse
					// throw, so the port falls back to 1752 and a warning is logged.
					m_DriverPort = ushort.Parse( attrib.Value );
				}
				catch
				{
					m_DriverPort = DEFAULT_PORT;
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Warning, "Restoring settings: Found invalid DriverPort value. Using default.");
				}
			}
			
			attrib = (XmlAttribute) el.Attributes.GetNamedItem( "PluginPath" );
			if(attrib != null)
			{
				m_PluginPath = attrib.Value;
			}
		}

		#endregion

		#region Public Properties
		public string DriverIpAddress
		{
			get { return m_DriverIpAddress; }
			set
			{
				// Unchanged values return early so no redundant SetSettings call is made. The
				// other two setters follow the same pattern.
				if(m_DriverIpAddress == value)
					return;
			
				m_DriverIpAddress = value;
				if(m_Configuration != null)
					m_Configuration.SetSettings(m_Component, this);
			}
		}
		public ushort DriverPort
		{
			get { return m_DriverPort; }
			set
			{
				if(m_DriverPort == value)
					return;
			
				m_DriverPort = value;
				if(m_Configuration != null)
					m_Configuration.SetSettings(m_Component, this);
			}
		}
		public string PluginPath
		{
			get { return m_PluginPath; }
			set
			{
				if(m_PluginPath == value)
					return;
			
				m_PluginPath = value;
				if(m_Configuration != null)
					m_Configuration.SetSettings(m_Component, this);
			}
		}
		#endregion
	}
}
