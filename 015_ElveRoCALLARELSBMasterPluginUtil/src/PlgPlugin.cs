/*
 * Adapts a communication port object to the host's plug-in interface. The constructor obtains the
 * port object from the derived class and wraps it in a PlgCommManager; each posted telegram is
 * wrapped with its open data in a PlgRequest and queued on that manager. Closing, listing ports
 * and unloading go to the port object, and setting the host passes it to the manager and redirects
 * logging to the host's logger. Failures in opening, closing and unloading are logged and rethrown
 * as PcdException carrying the plug-in name.
 */
using System;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Protocols;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil
{
	/// <summary>
	/// Base class for SBMasterUtils.Interfaces.IPlugin
	/// </summary>
	public abstract class PlgPlugin : ICommPlugin
	{
		/// <summary>
		/// Returned by Name and ID; nothing in this class assigns them.
		/// </summary>
		protected string m_Name;
		protected int m_PortID;


		// communication handling
		protected PlgCommManager m_CommManager;

		// IComm
		protected IComm m_IComm;

		// instance of the host for interaction
		protected ICommPluginHost m_ICommPluginHost;	

		/// <summary>
		/// Creates and returns an instance of IComm.
		/// </summary>
		/// <returns>Instance of IComm.</returns>
		protected abstract IComm GetIComm();

		/// <summary>
		/// Constructor.
		/// </summary>
		public PlgPlugin()
		{			
			// GetIComm runs from the base constructor, before the derived constructor's body, so
			// an override cannot rely on fields that body sets.
			m_IComm = GetIComm();
			m_CommManager = new PlgCommManager(m_IComm);		     
		}

		/// <summary>
		/// Open a communication port.
		/// </summary>
		/// <param name="aIPcdOpenData"></param>
        void ICommPlugin.OpenPort(IPcdOpenData aIPcdOpenData)
		{

			try
			{
				// Only logs the open data; the port object is not called when a port is opened.
				Globals.Logger.Log(LogMessageType.INTERFACE, "OpenPort OpenData = {0}", aIPcdOpenData.ToString());
			}
			catch (Exception e)
			{
				Globals.Logger.Log(LogMessageType.ERROR, "OpenPort -> Error:{0}", e.Message);
                // The original exception is kept as the inner exception, and the message adds the
                // plug-in name and open data.
                PcdException pcdEx = new PcdException("ICommPlugin.OpenPort", ErrorCode.PluginFailure, "Open Port Failure!\nPlug-in Name: " + m_Name + "\nPcdOpenData: " + aIPcdOpenData.ToString(), e);
				throw pcdEx;
			}
		}

		/// <summary>
		/// Close a communication port.
		/// </summary>
		/// <param name="aIPcdOpenData">Open data.</param>
        void ICommPlugin.ClosePort(IPcdOpenData aIPcdOpenData)
		{
			try
			{
				Globals.Logger.Log(LogMessageType.TELEGRAM_DETAIL, "ClosePort -> PcdOpenData:{0}", aIPcdOpenData.ToString());
				// Closing is delegated to the port object; any failure is reported as a
				// PluginFailure.
				m_IComm.ClosePort(aIPcdOpenData);
			}
			catch (Exception e)
			{
				Globals.Logger.Log(LogMessageType.ERROR, "ClosePort -> Error:{0}", e.Message);
                PcdException pcdEx = new PcdException("ICommPlugin.ClosePort", ErrorCode.PluginFailure, "Close Port Failure!\nPlug-in Name: " + m_Name + "\nPcdOpenData: " + aIPcdOpenData.ToString(), e);
				throw pcdEx;
			}
		}

		
		/// <summary>
		/// Name of the plugin.
		/// </summary>
		string ICommPlugin.Name
		{
			get { return m_Name; }
		}

		/// <summary>
		/// The communictaion plug-in host.
		/// </summary>
		ICommPluginHost ICommPlugin.SetPluginHost
		{
			set 
			{ 
				// Both the plug-in and its comm manager keep the host.
				m_ICommPluginHost = value; 
				// hand over to series interface implmentation (m_IComm) not to m_Plugin
				m_CommManager.CommPluginHost = value;

				// set the logger if interfaces is ok
				if (m_ICommPluginHost != null)
				{
					// With no host, a fresh LoggerProxy is installed so logging still has a
					// target.
					Globals.Logger.ReplaceLoggerProxy(m_ICommPluginHost.Logger);
				}
				else
					Globals.Logger.ReplaceLoggerProxy(new LoggerProxy());
			}
		}

		/// <summary>
		/// The port ID.
		/// </summary>
		int ICommPlugin.ID
		{
			get { return m_PortID; }
		}

		/// <summary>
		/// Post a telegram.
		/// </summary>
		/// <param name="aIRequest">The telegram.</param>
		/// <param name="aIPcdOpenData">Open data.</param>
        void ICommPlugin.PostTelegram(IRequest aIRequest, IPcdOpenData aIPcdOpenData)
		{
            PlgRequest theRequestBase = null;
            try
			{
                // The request pairs the telegram with its open data before it is queued.
                theRequestBase = new PlgRequest(aIPcdOpenData, aIRequest);

                // Add request to communication dispatch list.
                m_CommManager.AddTelegram(ref theRequestBase);
			}
			catch (PcdException e)
			{
                // Only PcdException is logged here; other exceptions pass to the host unlogged.
                Globals.Logger.Log(LogMessageType.ERROR, "PostTelegram -> Error:{0}", e.Message);
				throw e;
			}
		}

		/// <summary>
		/// Unload and clean up.
		/// </summary>
        void ICommPlugin.Unload()
		{
			try
			{
                Globals.Logger.Log(LogMessageType.INTERFACE, "Unload -> Clean Up Plug-in");
				// The manager is disposed before the port object is unloaded; if Dispose throws,
				// the port's Unload is skipped and the failure is reported as a PcdException.
				m_CommManager.Dispose();
				m_IComm.Unload();
			}
			catch(Exception e)
			{
                Globals.Logger.Log(LogMessageType.ERROR, "Unload -> Error:{0}", e.Message);
                PcdException pcdEx = new PcdException("ICommPlugin.Unload", ErrorCode.PluginFailure, "Unload Failure!\nPlug-in Name: " + m_Name, e);
				throw pcdEx;
			}
		}
		/// <summary>
		/// Returns an array of all plug-in's available ports.
		/// </summary>
		/// <param name="oPorts">An array of long variables describing the plug-in ports.</param>
		/// <param name="oPortNames">An array of Strings describing the plug-in ports.</param>
		/// <returns></returns>
		public void GetPluginPorts(out int[] oPorts, out String[] oPortNames)
		{
            Globals.Logger.Log(LogMessageType.INTERFACE, "Get plugin ports");
			// Public rather than part of the explicit interface members; both arrays come from the
			// port object unchanged.
			m_IComm.GetPluginPorts(out oPorts, out oPortNames);
		}
	}
}
