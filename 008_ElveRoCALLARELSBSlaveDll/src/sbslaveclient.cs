/*
 * Starts a remote loader, reads the driver's IP address and port from its configuration, and opens
 * one proxy client to that endpoint, logging and rethrowing any failure. The loader must be
 * started before settings and logger are built from it. Every connection handed out wraps that
 * same proxy client. Disposal closes the client and then stops the loader.
 */
using System;
using System.Net;

using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.ExternalCore.Loader;

namespace ElveRo.CALLAREL.SBSlaveDll
{
    public class SBSlaveClient : IDisposable
    {
        private bool disposed = false;

        private RemoteLoader m_RemoteLoader = null;
        /// <summary>
        /// Used only to pass this DLL's component identity to DllMemento.
        /// </summary>
        private SBSlaveClientComponent m_DummyComponent = null;

        private DllMemento m_Settings = null;
        private LoggerProxy m_Logger = null;
        private SBSlaveProxyClient m_SBSlaveClient = null;

        public SBSlaveClient(string[] args)
        {
            m_RemoteLoader = new RemoteLoader(args);
            m_RemoteLoader.Start();

            m_DummyComponent = new SBSlaveClientComponent();
            m_Settings = new DllMemento(m_RemoteLoader.Configuration, m_DummyComponent);
            m_Logger = new LoggerProxy(m_RemoteLoader, m_RemoteLoader, true);
            
            try
            {
                IPEndPoint DriverIp = new IPEndPoint(IPAddress.Parse(m_Settings.DriverIpAddress), m_Settings.DriverPort);
                this.m_SBSlaveClient = new SBSlaveProxyClient(DriverIp, m_Logger); 
            }
            catch (Exception e)
            {
                // Parsing the address and connecting both fail here; the error is logged and then
                // rethrown, so construction fails.
                m_Logger.Log(LogMessageType.ERROR, "Cannot connect to {0} {1}", Globals.DrvIpPort(m_Settings.DriverIpAddress, m_Settings.DriverPort), e.Message);
                throw (e);
            }
        }

        ~SBSlaveClient()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer and Dispose run the same steps, since the disposing flag is never checked.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The client is null when the constructor threw before it was assigned.
                if (null != m_SBSlaveClient)
                    m_SBSlaveClient.Close();

                this.m_SBSlaveClient = null;
                this.m_Settings      = null;
                this.m_Logger        = null;

                if (null != m_RemoteLoader)
                    m_RemoteLoader.Stop();
                this.m_RemoteLoader  = null;

                // Set last so that repeated calls do nothing.
                this.disposed        = true;
            }
        }

        public DllMemento Settings  { get { return this.m_Settings; } }
        public LoggerProxy Logger  { get { return this.m_Logger;   } }

        public virtual SBSlaveConnection GetConnection()
        {
            // Each call wraps the same shared proxy client, and after Dispose that client is null.
            return new SBSlaveConnection(this.m_SBSlaveClient);
        }

        //----------- dummy comps to provide "fake" loader ------------

        internal class SBSlaveClientComponent : AComponent
        {
            /// <summary>
            /// Identity values passed to the AComponent base constructor.
            /// </summary>
            private const string ID = "ElveRo.CALLAREL.SBSlaveDll";
            private const string NAME = "SBSlaveDll";
            private const int PRIO = 55;
            private const bool START_BY_DEFAULT = true;
            private const bool DISABLABLE = false;

            public SBSlaveClientComponent() : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE)
            {}
            
            /// <summary>
            /// Start and stop do nothing, since the component only supplies identity.
            /// </summary>
            protected override void DoStart(ILoader loader)
            {}
            
            protected override void DoStop()
            {}
        }
    }
}
