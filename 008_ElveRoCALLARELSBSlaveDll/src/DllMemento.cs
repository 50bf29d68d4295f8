/*
 * The settings of an outside application's S-Bus slave client: where the driver (020 SBSlaveDrv)
 * listens. Stored like the driver's own settings (DrvMemento), as sbSlave_dll_settings.
 */
using System.Xml;

using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.NorviLix;

namespace ElveRo.CALLAREL.SBSlaveDll
{
	public class DllMemento : IMemento
	{
		#region Constants
		private const string DEFAULT_HOST = "127.0.0.1";
		private const ushort DEFAULT_PORT = 1752;
		#endregion

		#region Private Members
		private IConfiguration m_Configuration;
		private Core.Interfaces.Component.IComponent m_Component;
		private string m_DriverIpAddress = DEFAULT_HOST;
		private ushort m_DriverPort = DEFAULT_PORT;
		#endregion

		#region Construction / Destruction
		public DllMemento(IConfiguration iConfiguration, Core.Interfaces.Component.IComponent iComponent)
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

		public void WriteToXmlDoc(XmlDocument doc)
		{
			XmlElement el = doc.CreateElement("sbSlave_dll_settings");
			doc.AppendChild(el);
			el.SetAttribute("DriverIpAddress", m_DriverIpAddress);
			el.SetAttribute("DriverPort", m_DriverPort.ToString());
		}

		public void RestoreFormXmlDoc(XmlDocument doc)
		{
			if (doc.DocumentElement == null || doc.DocumentElement.Name != "sbSlave_dll_settings")
				return;
			XmlElement el = doc.DocumentElement;

			if (el.HasAttribute("DriverIpAddress"))
			{
				m_DriverIpAddress = el.GetAttribute("DriverIpAddress");
			}
			if (el.HasAttribute("DriverPort"))
			{
				if (!ushort.TryParse(el.GetAttribute("DriverPort"), out m_DriverPort))
				{
					m_DriverPort = DEFAULT_PORT;
					Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Warning, "Restoring settings: Found invalid DriverPort value. Using default.");
				}
			}
		}

		#endregion

		#region Public Properties
		public string DriverIpAddress
		{
			get { return m_DriverIpAddress; }
			set
			{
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
		#endregion
	}
}
