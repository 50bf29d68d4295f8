/*
 * Runs the driver as a component that, once started, owns a worker thread that listens for remote
 * clients over TCP, routes their requests and shuts everything down in order. Client requests
 * enter through ForwardReqResp and are dispatched to open, close, special-command or response
 * handlers, each of which answers the calling client with an ACK or a NAC. Telegrams coming the
 * other way, from a plugin, enter through ForwardRequest and are sent to the client that owns the
 * matching connection. The routing table is shared by all of these paths and ties each connection
 * number to its plugin, open data and owning client. Shutdown runs in a fixed order: stop
 * listening, close clients, wait for the listener, then close whatever connections remain.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;


using ElveRo.CALLAREL.Core;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Loader;
using ElveRo.CALLAREL.SBSlaveUtils;
using ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.NorviLix.Types;


namespace ElveRo.CALLAREL.SBSlaveDrv
{
    /// <summary>
    /// Hauptthread des SBSlaveDrivers
    /// </summary>
    public class SBSlaveDrv : AComponent, ILogSource, ICommPluginHost, ISBSlaveServer
    {
        #region CONSTANTS

        private const string ID = "ElveRo.CALLAREL.SBSlaveDrv";
        private const string NAME = "SBSlaveDrv";
        private const int PRIO = 55;
        private const bool START_BY_DEFAULT = true;
        private const bool DISABLABLE = false;
        private const string SHORT_LOG_NAME = "SBS";
        /// <summary>
        /// Poll interval for the worker loop in Run; DoStop's signal is noticed within about this
        /// long.
        /// </summary>
        private const int TIMEOUT = 1000; // ms
        
        #endregion

        #region PRIVATE MEMBER VARIABLES

        private Thread m_DrvThread = null;
        private ManualResetEvent m_Terminate = null;
        /// <summary>
        /// Starts signaled and is reset only once listening has begun, so StopListening blocks only
        /// while a listener is actually running; OnListenerTerminate sets it again.
        /// </summary>
        private ManualResetEvent m_ReadyToTerminate = null;
        private ILoader m_Loader = null;
        private DrvMemento m_Settings = null;
        /// <summary>
        /// Maps connection numbers to PcdConnection entries, each holding the plugin, its open data
        /// and the client that opened it; read by the request handlers and by ForwardRequest.
        /// </summary>
        private PcdConnectionList m_RoutingTable;
        private CSCPluginManager m_PluginManager;

        private SBSlaveClientListener m_SBSlaveClientListener = null;
        /// <summary>
        /// Registered clients; every access locks the list itself because clients register and
        /// unregister from other threads.
        /// </summary>
        private List<ISBSlaveClient_ServerIfc> m_SBSlaveClients = null;

        #endregion  

        #region CONSTRUCTORS

        /// <summary>
        /// C'tor
        /// </summary>
        public SBSlaveDrv()
            : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE)
        {
        }

     
        ~SBSlaveDrv()
        {
        }

        #endregion

        #region ABSTRACT BASE CLASS IMPLEMENTATIONS
        #region ACOmponent

        /// <summary>
        /// Aktuelles Komponentenobjekt starten
        /// </summary>
        /// <param name="ldr">ILoader</param>
        protected override void DoStart(ILoader loader)
        {
            // Stored before the null check, so a null loader leaves the component with no
            // settings, listener or thread.
            m_Loader = loader;

            if (loader == null)
            {
                return;
            }

            // set proxy logger with always same instance
            Globals.Logger.ReplaceLoggerProxy(new LoggerProxy(loader, this));

            // get settings
            m_Settings = new DrvMemento(loader.Configuration, this);

            m_PluginManager = new CSCPluginManager(this, m_Settings.PluginPath); // Logger must be set up before this line
            m_RoutingTable = new PcdConnectionList();

            // init lock objects
            m_SBSlaveClientListener = new SBSlaveClientListener(this);
            m_SBSlaveClients = new List<ISBSlaveClient_ServerIfc>();


            // Signaled at first so that a failed StartListening does not make StopListening wait
            // forever.
            m_ReadyToTerminate = new ManualResetEvent(true);
            m_Terminate = new ManualResetEvent(false);

            // The thread is created only after every field above is set, because Run reads them
            // straight away.
            m_DrvThread = new Thread(new ThreadStart(Run));
            m_DrvThread.Start();
       }

        /// <summary>
        /// Aktuelles Komponentenobjekt beenden
        /// </summary>
        protected override void DoStop()
        {

            // Wakes Run from its polling loop; Join then returns only after Run has finished
            // StopListening and closed all connections.
            m_Terminate.Set();

            // wait for termination signal
            m_DrvThread.Join();

            // close lock objects
            m_ReadyToTerminate.Close();
            // The events are closed only after Join, since Run still uses them until it returns.
            m_Terminate.Close();

            m_DrvThread = null; // set up for restart
        }


        #endregion
        #endregion
        #region interface ICommPluginHost
        /// <summary>
        /// Runs on the driver thread at the start of Run and never throws: any failure is logged
        /// and the driver keeps running with no listener.
        /// </summary>
        public void StartListening()
        {
            IPEndPoint localEP = null;
            try
            {
                // Create the tcp listener callback object.
                m_SBSlaveClientListener.OnTerminate = OnListenerTerminate;

                // Establish the local endpoint for listening  
                IPAddress localIPAddress = IPAddress.Any;
                // An empty address means listen on all adapters; an address that fails to parse
                // falls back to the same thing with an error log.
                if (m_Settings.DriverIpAddress != "")
                {
                    try
                    {
                        localIPAddress = IPAddress.Parse(m_Settings.DriverIpAddress);
                    }
                    catch
                    {
                        Globals.Logger.Log(LogMessageType.Error, "Invalid ip address {0}, start listening on all network adapters",
                                               m_Settings.DriverIpAddress);
                        localIPAddress = IPAddress.Any;
                    }
                }

                localEP = new IPEndPoint(localIPAddress, (int)m_Settings.DriverPort);

                // Start an asynchronous listener socket. 
                m_SBSlaveClientListener.StartListening(localEP);
                // Reset only after the listener started successfully, so StopListening waits for
                // the listener's termination callback just when there is one.
                m_ReadyToTerminate.Reset();

                Globals.Logger.Log(LogMessageType.Trace, "Listening for remote clients started on socket: {0}", localEP.ToString());
            }
            catch
            {
                Globals.Logger.Log(LogMessageType.Error, "Failed to listen for remote clients on socket: {0}", localEP == null ? "" : localEP.ToString());
            }
        }

        /// <summary>
        /// Order matters: new connections are refused first, then open clients are closed, then it
        /// waits until the listener reports it has terminated, and only then are leftover
        /// connections force-closed.
        /// </summary>
        public void StopListening()
        {
            // Stop the listener
            m_SBSlaveClientListener.StopListening();

            Globals.Logger.Log(LogMessageType.Trace, "Listening or remote clients stopped");

            // call Close methods of all open clients
            StopAllClients();

            // wait until all open tasks are finished
            m_ReadyToTerminate.WaitOne();

            // now no other task access the SequenceList 
            ForceCloseAllCom();
        }


        /// <summary>
        /// Body of the driver thread: start listening, poll the terminate event every TIMEOUT ms,
        /// then shut down.
        /// </summary>
        protected void Run()
        {
            StartListening();
            // Waiting for termination
            while (!(m_Terminate.WaitOne(TIMEOUT, false))) 
            {
                // Repeat until WaitOne returns true
            }

            StopListening();

            Globals.Logger.Log(LogMessageType.Trace, "Driver successful stopped");
        }

        /// <summary>
        /// Called only by SBSlaveDrv_ClientIfc.AsyncTerminate; run in different context
        /// set m_ReadyToTerminate only if close of all member is completed
        /// </summary>
        /// <param name="self"></param>
        protected void OnListenerTerminate(object self)
        {
            // Releases the wait in StopListening.
            m_ReadyToTerminate.Set();
        }
        #endregion
        #region interface ILogSource

        public string ShortLogName
        {
            get { return SHORT_LOG_NAME; }
        }

        public LogMessageType DefaultEnabledLogMessageTypes
        {
            get { return LogMessageType.Error | LogMessageType.PccTrace | LogMessageType.PcdTrace | LogMessageType.Trace; }
        }

        public LogMessageType SendsLogMessageTypes
        {
            get { return LogMessageType.Error | LogMessageType.PccTrace | LogMessageType.PcdTrace | LogMessageType.Trace; }
        }
        #endregion

        /// <summary>
        /// Copies the list under the lock and calls Close outside it, so the loop works on a stable
        /// snapshot even if closing a client unregisters it and changes the list.
        /// </summary>
        protected void StopAllClients()
        {
            ISBSlaveClient_ServerIfc[] iSBSlaveClients = null;
            lock (m_SBSlaveClients)
            {
                iSBSlaveClients = new ISBSlaveClient_ServerIfc[m_SBSlaveClients.Count];
                m_SBSlaveClients.CopyTo(iSBSlaveClients);

            }

            // call close on all slave clients
            foreach (ISBSlaveClient_ServerIfc iSBSlaveClient in iSBSlaveClients)
            {
                iSBSlaveClient.Close();
            }

        }

        /// <summary>
        /// Closes every connection the client still owns; exceptions are swallowed so that one
        /// failing close does not stop the others.
        /// </summary>
        protected void RemoveOpenPcdConnections(ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            List<PcdConnection> connections = m_RoutingTable.FindConnectionsOfClient(iSBSlaveClient);

            foreach (PcdConnection pcdcon in connections)
            {
                try
                {
                    comClose(pcdcon);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// FN only labels the log entry; send failures are logged and never passed to the caller.
        /// </summary>
        protected void sendResponseToClient(string FN, IRequest iResponse, ISBSlaveClient_ServerIfc iSBSlaveClient) 
        {
            try
            {
                iSBSlaveClient.ForwardReqResp(iResponse);
            }
            catch (Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "{0} failed to send response to pcdconn={1}, error: {2}, stack trace {3}",
                                    FN, iResponse.PcdConn, e.ToString(), e.StackTrace);
            }

        }
        #region ISBSlaveServer

        public void RegisterClient(ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            lock (m_SBSlaveClients)
            {
                m_SBSlaveClients.Add(iSBSlaveClient);
            }
        }

        /// <summary>
        /// Dropping a client also closes all of its connections and unloads their plugins.
        /// </summary>
        public void UnregisterClient(ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            lock (m_SBSlaveClients)
            {
                m_SBSlaveClients.Remove(iSBSlaveClient);
            }

            RemoveOpenPcdConnections(iSBSlaveClient);
        }

        /// <summary>
        /// Entry point for traffic from a client; each branch that answers replies to the same
        /// client, while DLL_MSG and unknown types are only logged and get no reply.
        /// </summary>
        public void ForwardReqResp(IRequest iReqResp, ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            switch (iReqResp.Command)
            {

                case RequestType.PCD_OPEN:
                    PcdComOpen(iReqResp, iSBSlaveClient);
                    break;
                case RequestType.PCD_CLOSE:
                    PcdComClose(iReqResp, iSBSlaveClient);
                    break;
                // Unload is acknowledged with empty data; nothing else is done here.
                case RequestType.DRV_UNLOAD:
                    {
                        IRequest iResponse = new CRequest(iReqResp, RequestType.ACK, new byte[0]);
                        sendResponseToClient("ForwareRequest DRV_UNLOAD", iResponse, iSBSlaveClient);
                        break;
                    }
                case RequestType.DRV_MSG:
                    {
                        PcdException exception = new PcdException("SBSlaveDrv.ForwardReqResp", ErrorCode.UnknownRequest, "DRV_MSG not supported", "");
                        CExceptionData ex = new CExceptionData(exception);
                        IRequest iResponse = new CRequest(iReqResp, RequestType.NAC, ex.ToByteArray());
                        sendResponseToClient("SBSlaveDrv.ForwardReqResp", iResponse, iSBSlaveClient);

                        Globals.Logger.Log(LogMessageType.Error, "SBSlaveDrv.ForwardReqResp: {0}", exception.Message);

                    }
                    break;
                case RequestType.SCMD:
                    SpecialCommand(iReqResp, iSBSlaveClient);
                    break;
                case RequestType.DLL_MSG:
                    Globals.Logger.Log(LogMessageType.Error, "SBSlaveDrv.ForwardReqResp: DLL_MSG not supported in this direction (DLL->DRV)");
                    break;
                // ACK_MSG and NAC_MSG are both client replies to a plugin telegram and take the
                // same path.
                case RequestType.ACK_MSG:
                    PcdComRspMsg(iReqResp, iSBSlaveClient);
                    break;
                case RequestType.NAC_MSG:
                    PcdComRspMsg(iReqResp, iSBSlaveClient);
                    break;
                default:
                    Globals.Logger.Log(LogMessageType.Error, "SBSlaveDrv.ForwardReqResp: invalid request type {0}", iReqResp.Command);
                    break;

            }
        }

        /// <summary>
        /// On success the ACK carries the new connection number from the routing table; any failure
        /// replaces it with a NAC carrying the exception data.
        /// </summary>
        protected void PcdComOpen(IRequest r, ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            CExceptionData e = null;
            PcdOpenData p = new PcdOpenData(r.Data);
            // ack will be overridden when request was not successful
            IRequest response = new CRequest(r, RequestType.ACK, new byte[0]);
            try
            {
                // brauche als Key IPcdComPlugin.PluginID, IPcdComPlugin
                // Oeffnen der Com des DLLs

                // Load IPcdComPlugin
                ICommPlugin requestedCommPlugin = m_PluginManager.LoadPlugin(p);

                bool portAlreadyInUse = false;
                // Add IPccCommPlugin to Addresstable
                lock (m_RoutingTable)
                {
                    portAlreadyInUse = m_RoutingTable.SBusAddressAlreadyInUse(requestedCommPlugin, p);
                    if (!portAlreadyInUse)
                    {
                        PcdConnection pcdConn = new PcdConnection(requestedCommPlugin, p, iSBSlaveClient);
                        response.PcdConn = m_RoutingTable.Add(pcdConn);
                    }
                }

                // The plugin was loaded above before the address check, so an address clash has to
                // unload it again before the NAC is sent.
                if (portAlreadyInUse)
                {
                    // unload the plugin
                    m_PluginManager.UnloadPlugin(p);
                    requestedCommPlugin = null;

                    // raise request error
                    e = new CExceptionData("PcdComOpen", ErrorCode.ConnectionAlreadyOpen, "Failed to load plugin, since requested addresses already in use");
                }
            }
            catch (PcdException ex)
            {
                Globals.Logger.Log(LogMessageType.Error, "Error {0}", ex.ToString());
                e = new CExceptionData(ex);
            }
            catch (Exception ex)
            {
                #region Error_Message
                Globals.Logger.Log(LogMessageType.Error, "Error {0}", ex.ToString());
                #endregion
                PcdException exception = new PcdException("PcdComOpen", ErrorCode.GeneralErrorAtHost, "Failed to load plugin", ex);
                e = new CExceptionData(exception);
            }

            if (e != null)
            {
                // change response telegram type
                response = new CRequest(r, RequestType.NAC, e.ToByteArray());
            }

            Globals.Logger.Log(LogMessageType.Trace, "{0} return pcdconn={1}", "PcdComOpen", response.PcdConn);

            sendResponseToClient("PcdComOpen", response, iSBSlaveClient);
        }

        /// <summary>
        /// Removes the routing entry before unloading the plugin; exceptions are not caught here
        /// but are handled by whichever caller needs to.
        /// </summary>
        internal void comClose(PcdConnection iPcdConnection)
        {
            m_RoutingTable.Delete(iPcdConnection);
            m_PluginManager.UnloadPlugin(iPcdConnection.Pcdopendata);
        }

        /// <summary>
        /// Works on a snapshot of the keys and skips any key whose entry is already gone;
        /// StopListening calls it only after the listener has terminated.
        /// </summary>
        internal void ForceCloseAllCom()
        {
            int[] keys = m_RoutingTable.Indexes;

            foreach (int key in keys)
            {
                PcdConnection pcdConn = m_RoutingTable[key];
                if (pcdConn != null)
                {
                    try
                    {
                        comClose(pcdConn);
                    }
                    catch (Exception e)
                    {
                        Globals.Logger.Log(LogMessageType.Error, "{0} failed to close pcdconn={1}, error: {2}",
                                           "ForceCloseAllCom", key, e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// A client may close only a connection it opened itself: an unknown number or one owned by
        /// another client yields a ConnectionNotOpen NAC.
        /// </summary>
        public void PcdComClose(IRequest r, ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            PcdException exception = null;
            CExceptionData e = null;
            IRequest response = null;
            PcdConnection pcdConn = m_RoutingTable[r.PcdConn];

            try
            {
                if (pcdConn == null || !ReferenceEquals(pcdConn.SBSlaveClient, iSBSlaveClient))
                {
                    exception = new PcdException("PcdComClose", ErrorCode.ConnectionNotOpen, "Port not open", "");
                    e = new CExceptionData(exception);
                }
                else
                {
                    comClose(pcdConn);
                }
            }
            catch (PcdException ex)
            {
                e = new CExceptionData(ex);
            }
            catch (Exception ex)
            {
                exception = new PcdException("PcdComClose", ErrorCode.GeneralErrorAtHost, "Failed to close the port", ex);
                e = new CExceptionData(exception);
            }

            if (e != null)
                response = new CRequest(r, RequestType.NAC, e.ToByteArray());
            else
                response = new CRequest(r, RequestType.ACK);

            Globals.Logger.Log(LogMessageType.Trace, "{0} return pcdconn={1}", "PcdComClose", response.PcdConn);

            sendResponseToClient("PcdComClose", response, iSBSlaveClient);
        }

        /// <summary>
        /// The request data starts with a short command code, read first; the data that follows
        /// depends on the command.
        /// </summary>
        public void SpecialCommand(IRequest r, ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            IRequest response = null;
            CRequestDecoder crd = new CRequestDecoder(r);
            short scmd = 0;
            crd.pop(ref scmd);
            switch ((SpecialCommands)scmd)
            {
                case SpecialCommands.PCD_GET_PCD_LIST:
                    {
                        // Replies with the array returned by GetPlugins; update is called after
                        // the last push.
                        int[] pluginIds = m_PluginManager.GetPlugins();
                        response = new CRequest(r, RequestType.ACK);
                        CRequestBuilderEx crb = new CRequestBuilderEx(response);
                        crb.push(pluginIds);
                        crb.update();
                        break;
                    }
                case SpecialCommands.PCD_GET_PCD_PRT:
                    {
                        int pluginId = 0;
                        int[] pluginPorts = null;
                        string[] pluginPortNames = null;
                        // For the port query a plugin id follows the command code; the reply
                        // echoes that id, then the port array and the name array.
                        crd.pop(ref pluginId);
                        m_PluginManager.GetPluginPorts(pluginId, out pluginPorts, out pluginPortNames);

                        response = new CRequest(r, RequestType.ACK);
                        CRequestBuilderEx crb = new CRequestBuilderEx(response);
                        crb.push(pluginId);
                        crb.push(pluginPorts);
                        crb.push(pluginPortNames);
                        crb.update();
                        break;
                    }
                default:
                    {
                        // Any other code gets an UnknownSCMDCommand NAC instead of being ignored.
                        PcdException e = new PcdException("SpecialCommand", ErrorCode.UnknownSCMDCommand, "Unknown SCMD", "");
                        CExceptionData ed = new CExceptionData(e);
                        response = new CRequest(r, RequestType.NAC, ed.ToByteArray());
                        break;
                    }
            }

            Globals.Logger.Log(LogMessageType.Trace, "{0} return pcdconn={1}", "SpecialCommand", response.PcdConn);

            sendResponseToClient("SpecialCommand", response, iSBSlaveClient);
        }

        /// <summary>
        /// Hands a client's reply to the plugin of the named connection, using the same ownership
        /// rule as PcdComClose; nothing is sent back to the client.
        /// </summary>
        public void PcdComRspMsg(IRequest r, ISBSlaveClient_ServerIfc iSBSlaveClient)
        {
            Globals.Logger.Log(LogMessageType.Trace, "{0} pcdconn={1}", "PcdComRspMsg", r.PcdConn);

            PcdConnection pcdConn = m_RoutingTable[r.PcdConn];
            // An unknown connection or one owned by another client is only logged and the reply is
            // dropped.
            if (pcdConn == null || !ReferenceEquals(pcdConn.SBSlaveClient, iSBSlaveClient))
            {
                Globals.Logger.Log(LogMessageType.Error, "{0} invalid PcdConn={1}, response forwarding failed", "PcdComRspMsg", r.PcdConn);
                return;
            }

            try
            {
                pcdConn.Plugin.PostTelegram(r);
            }
            catch (PcdException e)
            {
                Globals.Logger.Log(LogMessageType.Error, "{0} response forwarding failed in PostTelegram for PcdConn={1}, reason={2}",
                                                       "PcdComRspMsg", r.PcdConn, e.Message);

            }
        }


        #endregion
        #region ICommPluginHost
        public LoggerProxy Logger
        {
            get
            {
                return Globals.Logger;

            }
        }

        /// <summary>
        /// Path in the other direction: a plugin's telegram is routed to the client that owns the
        /// connection found for that plugin and request.
        /// </summary>
        public void ForwardRequest(ICommPlugin iSource, IRequest iRequest)
        {
            PcdConnection pcdconn = m_RoutingTable.FindConnectionByPluginAndRequest(iSource, iRequest);
            if (pcdconn != null)
            {
                // The request is stamped with the connection number so the client can tell which
                // of its connections it belongs to.
                iRequest.PcdConn = pcdconn.PcdConn;
                try
                {
                    Globals.Logger.Log(LogMessageType.Trace, "{0} forward request to pcdconn={1}", "ForwardRequest", iRequest.PcdConn);

                    pcdconn.SBSlaveClient.ForwardReqResp(iRequest);
                }
                catch(Exception e) 
                {
                    Globals.Logger.Log(LogMessageType.Error, "{0} failed to send request to pcdconn={1}, error:{2}",
                                                             "ForwardRequest", iRequest.PcdConn, e.ToString());

                }
            }
            else
            {
                // With no matching connection the telegram is dropped and only a warning with the
                // S-Bus address and plugin id is logged.
                Globals.Logger.Log(LogMessageType.Warning, "{0} no client registered for SBusAddress={1} at plugin={2}",
                                                           "ForwardRequest", iRequest.SBusAddress, iSource.ID);
            }
        }

        #endregion
    }
}
