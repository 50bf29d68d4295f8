/*
 * Implements the host-facing plug-in contract by wrapping a manager that does the actual port
 * work. The constructor asks the derived class for its protocol adapter and hands it, with this
 * plug-in as owner, to the manager. Every interface call afterwards delegates to that manager or
 * adapter. Failures from opening, closing and unloading are logged and rethrown wrapped with the
 * plug-in name. The host attached through PluginHost receives the requests the manager forwards
 * and also takes over the global logger.
 */
using System;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SBSlave_PluginUtil.Interfaces;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;

namespace ElveRo.CALLAREL.SBSlave_PluginUtil
{
    public abstract class PlgPlugin: ICommPlugin
    {
        // Variablen fuer einzelne Eigenschaften
        protected string m_Name = null;
        protected int m_PortID = -1;

        // Member fuer Data Access
        protected PlgCommManager m_CommManager = null;
        protected IProtocolAdapter m_ProtocolAdapter = null;

        // Interfaces
        protected ICommPluginHost m_ICommPluginHost = null;

        // Protected Methods
        protected abstract IProtocolAdapter GetProtocolAdapter();

        // Public Methods
        public PlgPlugin()
        {
            // GetProtocolAdapter is called from the base constructor, so it runs before any
            // derived constructor body; it must not rely on fields that body sets, and a null
            // result makes the manager constructor throw.
            m_ProtocolAdapter = GetProtocolAdapter();
            m_CommManager = new PlgCommManager(this, m_ProtocolAdapter);
        }

        #region ICommPlugin Members

        void ICommPlugin.OpenPort(IPcdOpenData aIPcdOpenData)
        {
            try
            {
                Globals.Logger.Log(LogMessageType.Incoming, "OpenPort OpenData = {0}", aIPcdOpenData.ToString() );

                m_CommManager.OpenPort(aIPcdOpenData);

            }
            catch (Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "OpenPort -> Error:{0}", e.Message);
                // Any exception, including a PcdException from the adapter, is wrapped with the
                // plug-in name and the open data so the host sees which port failed; the original
                // stays as the inner exception.
                PcdException pcdE = new PcdException("ICommPlugin.OpenPort", ErrorCode.General, "Open Port Failure!\nPlug-in Name: " + m_Name + "\nPcdOpenData: " + aIPcdOpenData.ToString(), e);
                throw pcdE;
            }
        }

        void ICommPlugin.ClosePort(IPcdOpenData aIPcdOpenData)
        {
            try
            {
                Globals.Logger.Log(LogMessageType.Outgoing, "ClosePort -> PcdOpenData:{0}", aIPcdOpenData.ToString() );

                m_CommManager.ClosePort(aIPcdOpenData);

            }
            catch (Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "ClosePort -> Error:{0}", e.Message);
                PcdException pcdE = new PcdException("ICommPlugin.ClosePort", ErrorCode.General, "Close Port Failure!\nPlug-in Name: " + m_Name + "\nPcdOpenData: " + aIPcdOpenData.ToString(), e);
                throw pcdE;
            }
        }

       string ICommPlugin.Name
        {
            // Stays null unless a derived class assigns m_Name.
            get{ return m_Name; }
        }

        ICommPluginHost ICommPlugin.PluginHost
        {
            get{ return m_ICommPluginHost; }
            set
            {
                m_ICommPluginHost = value;
                
                if(m_ICommPluginHost != null)
                {
                    // While a host is attached, all logging through Globals.Logger goes to the
                    // host's logger; clearing the host switches back to a fresh local proxy.
                    Globals.Logger.ReplaceLoggerProxy(m_ICommPluginHost.Logger);
                }
                else
                {
                    Globals.Logger.ReplaceLoggerProxy(new LoggerProxy());
                }
            }
        }

        int ICommPlugin.ID
        {
            // Stays -1 until a derived class assigns a port ID.
            get{ return m_PortID; }
        }

        void ICommPlugin.PostTelegram(IRequest aIResponse)
        {
            try
            {
                // The host's answer carries the transaction ID given to the request on receipt;
                // the manager throws a PcdException while its receive thread is not running.
                m_CommManager.AddTelegram(aIResponse);
            }
            catch (PcdException e)
            {
                // Only PcdException is caught and logged here; other exceptions reach the host
                // unwrapped.
                Globals.Logger.Log(LogMessageType.Error, "PostTelegram -> Error:{0}", e.Message);
                throw e;
            }
        }

        void ICommPlugin.Unload()
        {
            try
            {
                Globals.Logger.Log(LogMessageType.Incoming, "Unload -> Clean Up Plug-in");
                // The manager's wait handles are closed first, then the adapter gets its own
                // unload call.
                m_CommManager.Dispose();
                m_ProtocolAdapter.Unload();
            }
            catch (Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "Unload -> Error:{0}", e.Message);
                PcdException pcdE = new PcdException("ICommPlugin.PostTelegram", ErrorCode.General, "PostTelegram Failure!\nPlug-in Name: " + m_Name, e);
                throw pcdE;
            }
        }
        #endregion

        public void GetPluginPorts(out int[] oPorts, out string[] oPortNames)
        {
            Globals.Logger.Log(LogMessageType.Incoming, "Get plugin ports");
            m_ProtocolAdapter.GetPluginPorts(out oPorts, out oPortNames);
        }
	}
}
