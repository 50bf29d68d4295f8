using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Specialized;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.Core.Logger
{
	/// <summary>
	/// Logger sink for sending log messages over UDP protocol.
	/// </summary>
	public class UdpSink : ILogSink
	{
		#region Constants

		private const int DEFAULT_LOG_PORT = 6008;
		private const string DEFAULT_LOG_HOST = "127.0.0.1";

		#endregion

		#region Private fields

		private ILogger logger;
		private ILoader loader;
		private LoggerMemento settings;
		private UdpClient udpClient;
		private Hashtable defaultProperties;
		private readonly object syncRoot = new object();

		#endregion
	
		#region ILogSink Members

		/// <summary>
		/// Display name used in configuration WebUI.
		/// </summary>
		public string DisplayName
		{
			get { return "UDP Trace"; }
		}

		/// <summary>
		/// Component id.
		/// </summary>
		public string Id
		{
			get { return this.GetType().FullName; }
		}

		/// <summary>
		/// Returns true if sink should be enabled by default.
		/// </summary>
		public bool DefaultEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// This method must return a hashtable which contains the advanced properties
		/// of this logger sink and their default values.
		/// </summary>
		public Hashtable DefaultProperties
		{
			get { return defaultProperties; }
		}

		/// <summary>
		/// Processes a log message
		/// </summary>
		/// <param name="msg">Message to process</param>
		public void ProcessMessage(string msg)
		{
			byte[] buf = Encoding.ASCII.GetBytes(msg);
			lock (syncRoot)
			{
				if (udpClient==null)
				{
					// already stopped -> processing of messages should have been stopped..
					return;
				}
				try
				{
					string host = (string) settings.GetProperty(this, "Destination Host");
					int port = (int) settings.GetProperty(this, "Destination Port");
					IPEndPoint ip = null;
					// test if host given as ip
					try
					{
						ip = new IPEndPoint(IPAddress.Parse(host), port);
					}
					catch{}
					if (ip!=null)
					{
						udpClient.Send(buf, buf.Length, ip);
					}
					else // host is a host name..
					{
						udpClient.Send(buf, buf.Length, host, port);
					}
				}
				catch (Exception ex)
				{
					throw new SinkProcessingException("UdpSink, Error while sending log message: " + ex.Message );
				}
			}
		}

		/// <summary>
		/// This method will be called after component is started, right
		/// before component itself is started (and after loading component's settings).
		/// </summary>
		/// <param name="loader">Loader the sink runs in</param>
		/// <param name="settings">Loggers settings.</param>
		/// <param name="logger">Logger the sink belongs to</param>
		public void Start(LoggerMemento settings, ILogger logger, ILoader loader)
		{
			this.settings = settings;
			this.loader = loader;
			this.logger = logger;

			defaultProperties = new Hashtable();
			defaultProperties.Add("Destination Host", DEFAULT_LOG_HOST);
			defaultProperties.Add("Destination Port", DEFAULT_LOG_PORT);
			udpClient = new UdpClient();
		}

		/// <summary>
		/// Stops the sink, providing facility to stop
		/// it from processing messages and releasing resources.
		/// </summary>
		public void Stop()
		{
			lock (syncRoot)
			{
				defaultProperties = null;
				udpClient.Close();
				udpClient = null; // to make sure all clients will catch it
			}
		}

		/// <summary>
		/// This method must append the advanced  properties and their current values
		/// in following format (separators are omitted and all values are on separate lines):
		/// <pre>
		/// property
		/// value
		/// type
		/// 
		/// where 
		/// type = string | int | uint | bool | single | enum
		/// </pre>
		/// </summary>
		/// <param name="sb">StringBuilder onto which advanced properties should be appended</param>
		public void AppendAdvancedConfigProperties(StringBuilder sb)
		{
			sb.Append("Destination Host|string|");
			sb.Append(settings.GetProperty(this, "Destination Host"));
			sb.Append("\nDestination Port|int|");
			sb.Append( settings.GetProperty(this, "Destination Port"));
		}
	
		/// <summary>
		/// This method is called whenan HTTP GET request 
		/// is made to the Web interface's link pointing to this class.
		/// </summary>
		/// <param name="request">The request</param>
		public void HandleGetLink(IHttpRequest request)
		{
			throw new HttpRequestException("404");
		}

		/// <summary>
		/// This method is used to set all properties (respresenting simple, advanced or custom configuration
		/// options). The method must validate the property values and return appropriate error message, in case
		/// wrong or invalid values are given.
		/// </summary>
		/// <param name="nvc">Properties and their new values.</param>
		/// <returns>Null if properties updated ok, otherwise a description of error</returns>
		public string SetProperties(NameValueCollection nvc)
		{
			string errMsg = null;
			string host = nvc["Destination Host"];
			if (host == null || host.Trim().Length == 0)
			{
				errMsg = "Invalid destination host value.";
			}

			int port = 0;
			if (errMsg == null)
			{
				try
				{
					string strPort = nvc["Destination Port"];
					port = int.Parse(strPort);
					if (port > 0xFFFF || port < 0)
					{
						errMsg = "Invalid destination port value.";
					}
				}
				catch (Exception)
				{
					errMsg = "Invalid destination port value.";
				}
			}

			if (errMsg == null)
			{
				settings.SetProperty(this, "Destination Host", host);
				settings.SetProperty(this, "Destination Port", port);
			}
			else
			{
				logger.Log((ILogSource)logger, LogMessageType.Error, "UdpSink, SetProperties: Could not change porperties: " + errMsg);
			}
			return errMsg;
		}

		#endregion

	}
}
