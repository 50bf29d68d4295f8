/*
 * The S-Bus master server, a component of the runtime. Clients reach it in-process
 * (SBMasterLocalClient) or over TCP through its listener (SBMasterStubClient per remote client).
 * Each request is handled by its kind: an open loads the comm plug-in for the link's port kind and
 * answers the new connection number, a close releases the connection, a special command lists a
 * plug-in's ports, and a message is posted to the connection's plug-in, whose answer comes back
 * through ForwardResponse and goes to the client that owns the connection. A failure is answered
 * as an error carrying the exception. A client that leaves has its connections closed; stopping
 * closes every client and connection, which unloads the plug-ins.
 */
using System;
using System.Collections.Generic;
using System.Net;

using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils.Server
{
    public class SBMasterServer : AComponent, ILogSource, ISBMasterServer, ICommPluginHost
    {
        private const string ID = "ElveRo.CALLAREL.SBMasterServer";
        private const string NAME = "SBMasterServer";
        private const int PRIO = 56;
        private const bool START_BY_DEFAULT = true;
        private const bool DISABLABLE = false;
        private const string SHORT_LOG_NAME = "SBM";

        private LoggerProxy m_Logger = new LoggerProxy();
        private SBMasterMemento m_Settings;
        private SBMasterPluginManager m_PluginManager;
        private PcdConnectionList m_RoutingTable = new PcdConnectionList();
        private SBMasterClientListener m_ClientListener;
        private List<ISBMasterClient_ServerIfc> m_Clients = new List<ISBMasterClient_ServerIfc>();

        public SBMasterServer()
            : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE)
        {
        }

        /// <summary>
        /// The local end point of the listener for remote clients, null when not listening.
        /// </summary>
        public IPEndPoint ListenerEndPoint { get; private set; }

        /// <summary>
        /// A client for applications in this process.
        /// </summary>
        public SBMasterLocalClient GetLocalClient()
        {
            return new SBMasterLocalClient(this, m_Logger);
        }

        #region AComponent

        protected override void DoStart(ILoader loader)
        {
            m_Logger = new LoggerProxy(loader, this);
            Globals.Logger.ReplaceLoggerProxy(m_Logger);
            m_Settings = new SBMasterMemento(loader == null ? null : loader.Configuration, this);
            m_PluginManager = new SBMasterPluginManager(this, m_Settings.PluginPath);

            IPAddress address = IPAddress.Any;
            if (m_Settings.DriverIpAddress != "" && !IPAddress.TryParse(m_Settings.DriverIpAddress, out address))
            {
                Globals.Logger.Log(LogMessageType.Error, "Invalid ip address {0}, listening on all network adapters", m_Settings.DriverIpAddress);
                address = IPAddress.Any;
            }
            try
            {
                m_ClientListener = new SBMasterClientListener(this);
                m_ClientListener.StartListening(new IPEndPoint(address, m_Settings.DriverPort));
                ListenerEndPoint = new IPEndPoint(address, m_Settings.DriverPort);
                Globals.Logger.Log(LogMessageType.Info, "Listening for remote clients on {0}", ListenerEndPoint);
            }
            catch (Exception ex)
            {
                m_ClientListener = null;
                Globals.Logger.Log(LogMessageType.Error, "Failed to listen for remote clients on {0}:{1}: {2}", address, m_Settings.DriverPort, ex.Message);
            }
        }

        protected override void DoStop()
        {
            if (m_ClientListener != null)
            {
                m_ClientListener.StopListening();
                m_ClientListener = null;
                ListenerEndPoint = null;
            }

            ISBMasterClient_ServerIfc[] clients;
            lock (m_Clients)
            {
                clients = m_Clients.ToArray();
            }
            foreach (ISBMasterClient_ServerIfc client in clients)
            {
                client.Close();
            }

            foreach (int key in m_RoutingTable.Indexes)
            {
                PcdConnection conn = m_RoutingTable[key];
                if (conn != null)
                {
                    try
                    {
                        CloseConnection(key, conn);
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.Log(LogMessageType.Error, "Closing pcdconn={0} failed: {1}", key, ex.Message);
                    }
                }
            }
            Globals.Logger.Log(LogMessageType.Info, "Server stopped");
        }

        #endregion

        #region ILogSource

        public string ShortLogName
        {
            get { return SHORT_LOG_NAME; }
        }

        public LogMessageType DefaultEnabledLogMessageTypes
        {
            get { return LogMessageType.Fatal | LogMessageType.Error | LogMessageType.Warning | LogMessageType.Info; }
        }

        public LogMessageType SendsLogMessageTypes
        {
            get { return LogMessageType.All; }
        }

        #endregion

        #region ISBMasterServer

        public void RegisterClient(ISBMasterClient_ServerIfc iSBMasterClient)
        {
            lock (m_Clients)
            {
                m_Clients.Add(iSBMasterClient);
            }
        }

        /// <summary>
        /// A client that leaves has its connections closed.
        /// </summary>
        public void UnregisterClient(ISBMasterClient_ServerIfc iSBMasterClient)
        {
            lock (m_Clients)
            {
                m_Clients.Remove(iSBMasterClient);
            }
            foreach (int key in m_RoutingTable.Indexes)
            {
                PcdConnection conn = m_RoutingTable[key];
                if (conn != null && conn.SBMasterClient == iSBMasterClient)
                {
                    try
                    {
                        CloseConnection(key, conn);
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.Log(LogMessageType.Error, "Closing pcdconn={0} failed: {1}", key, ex.Message);
                    }
                }
            }
        }

        public void ForwardRequest(IRequest iRequest, ISBMasterClient_ServerIfc iSBMasterClient)
        {
            Globals.Logger.Log(LogMessageType.Debug, "ForwardRequest {0}", iRequest);
            IRequest response;
            try
            {
                switch (iRequest.Command)
                {
                    case RequestType.DRV_OPEN:
                        response = PcdComOpen(iRequest, iSBMasterClient);
                        break;
                    case RequestType.DRV_CLOSE:
                        response = PcdComClose(iRequest, iSBMasterClient);
                        break;
                    case RequestType.DRV_SCMD:
                        response = SpecialCommand(iRequest);
                        break;
                    case RequestType.DRV_MSG:
                        {
                            // the plug-in answers through ForwardResponse
                            PcdConnection conn = GetConnection(iRequest, iSBMasterClient);
                            conn.Plugin.PostTelegram(iRequest, conn.Pcdopendata);
                            return;
                        }
                    default:
                        throw new PcdException("ForwardRequest", ErrorCode.UnknownRequest, "Request type " + iRequest.Command + " not supported");
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Error, "ForwardRequest {0} failed: {1}", iRequest.Command, ex.Message);
                PcdException pcdEx = ex as PcdException ?? new PcdException("ForwardRequest", ErrorCode.GeneralErrorAtHost, ex.Message, ex);
                response = new CRequest(iRequest, RequestType.DRV_ERSP, new CExceptionData(pcdEx).ToByteArray());
            }
            iSBMasterClient.ForwardResponse(response);
        }

        #endregion

        #region ICommPluginHost

        public LoggerProxy Logger
        {
            get { return m_Logger; }
        }

        /// <summary>
        /// An answer of a plug-in goes to the client that owns its connection.
        /// </summary>
        public void ForwardResponse(IRequest iResponse)
        {
            PcdConnection conn = m_RoutingTable[iResponse.PcdConn];
            if (conn == null)
            {
                Globals.Logger.Log(LogMessageType.Warning, "ForwardResponse: pcdconn={0} is closed, answer dropped", iResponse.PcdConn);
                return;
            }
            try
            {
                conn.SBMasterClient.ForwardResponse(iResponse);
            }
            catch (Exception ex)
            {
                Globals.Logger.Log(LogMessageType.Error, "ForwardResponse to pcdconn={0} failed: {1}", iResponse.PcdConn, ex.Message);
            }
        }

        #endregion

        private IRequest PcdComOpen(IRequest iRequest, ISBMasterClient_ServerIfc iSBMasterClient)
        {
            PcdOpenData openData = new PcdOpenData(iRequest.Data);
            ICommPlugin plugin = m_PluginManager.LoadPlugin(openData);
            IRequest response = new CRequest(iRequest, RequestType.DRV_RSP);
            response.PcdConn = m_RoutingTable.Add(new PcdConnection(plugin, openData, iSBMasterClient));
            if (response.PcdConn == 0)
            {
                m_PluginManager.UnloadPlugin(openData);
                throw new PcdException("PcdComOpen", ErrorCode.PCD_NOPCDCONN, "No PCD connection available");
            }
            Globals.Logger.Log(LogMessageType.Info, "PcdComOpen {0} -> pcdconn={1}", openData, response.PcdConn);
            return response;
        }

        private IRequest PcdComClose(IRequest iRequest, ISBMasterClient_ServerIfc iSBMasterClient)
        {
            CloseConnection(iRequest.PcdConn, GetConnection(iRequest, iSBMasterClient));
            Globals.Logger.Log(LogMessageType.Info, "PcdComClose pcdconn={0}", iRequest.PcdConn);
            return new CRequest(iRequest, RequestType.DRV_RSP);
        }

        /// <summary>
        /// SCMD_PLUGIN_PORTS: the ports of the plug-in of the given port kind, as their count, the
        /// port numbers and their names.
        /// </summary>
        private IRequest SpecialCommand(IRequest iRequest)
        {
            CRequestDecoderEx decoder = new CRequestDecoderEx(iRequest);
            short scmd = 0;
            decoder.pop(ref scmd);
            if ((SpecialCommands)scmd != SpecialCommands.SCMD_PLUGIN_PORTS)
            {
                throw new PcdException("SpecialCommand", ErrorCode.UnknownSCMDCommand, "Unknown special command " + scmd);
            }
            int port = 0;
            decoder.pop(ref port);
            int[] ports;
            string[] names;
            m_PluginManager.GetPluginPorts(port, out ports, out names);

            IRequest response = new CRequest(iRequest, RequestType.DRV_RSP);
            CRequestBuilderEx builder = new CRequestBuilderEx(response);
            builder.push(ports == null ? 0 : ports.Length);
            builder.push(ports);
            builder.push(names);
            builder.update();
            return response;
        }

        /// <summary>
        /// The open connection of a request, which must belong to the calling client.
        /// </summary>
        private PcdConnection GetConnection(IRequest iRequest, ISBMasterClient_ServerIfc iSBMasterClient)
        {
            PcdConnection conn = m_RoutingTable[iRequest.PcdConn];
            if (conn == null || conn.SBMasterClient != iSBMasterClient)
            {
                throw new PcdException("ForwardRequest", ErrorCode.ConnectionNotOpen, "Connection " + iRequest.PcdConn + " not open");
            }
            return conn;
        }

        private void CloseConnection(int iPcdConn, PcdConnection iConnection)
        {
            m_RoutingTable.Delete(iPcdConn);
            m_PluginManager.UnloadPlugin(iConnection.Pcdopendata);
        }
    }
}
