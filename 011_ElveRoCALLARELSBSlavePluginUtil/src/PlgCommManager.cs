/*
 * Runs one worker thread per open port that links the protocol adapter to the plug-in host.
 * OpenPort opens the adapter and starts the thread, which registers a receive callback. Each
 * received request is stored as a transaction with a timeout and forwarded to the host with its
 * transaction ID. The host's answer comes back through AddTelegram, is matched to its transaction
 * and queued, and the thread sends it through the adapter with the stored protocol data. ClosePort
 * stops the thread, waits for it to end and then closes the adapter.
 */
using System;
using System.Collections;
using System.Threading;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SBSlave_PluginUtil.ClientServerComm;
using ElveRo.CALLAREL.SBSlave_PluginUtil.Interfaces;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlave_PluginUtil
{
	public class PlgCommManager : IDisposable
    {
        // Private Variablen
        private bool m_Terminate = false;
        private Queue m_PendingTransactions = null;
        private Thread m_CommManagerThread = null;
        /// <summary>
        /// Signalled whenever answers are queued or termination is requested; the worker sleeps on
        /// it.
        /// </summary>
        private ManualResetEvent m_WaitResponse = null;
        /// <summary>
        /// Signalled while no worker runs; it starts signalled so a ClosePort before any OpenPort
        /// does not block.
        /// </summary>
        private ManualResetEvent m_WaitTerminated = null;

        private IProtocolAdapter m_IProtocolAdapter;
        private ICommPlugin m_ICommPlugin;

        // Dispose Variablen
		private bool m_Disposed = false;
        
        // Data Access Member

        private PlgTransactionList m_TransactionList = null;
        private IPcdOpenData m_PortConfiguration = null;
        /// <summary>
        /// Becomes true only after the worker has started the adapter's receiver, and false at
        /// ClosePort; AddTelegram refuses answers while it is false.
        /// </summary>
        private bool m_Running = false;

        // Public Member	
        public PlgCommManager(ICommPlugin iICommPlugin, IProtocolAdapter iIProtocolAdapter)
        {
            if (null == iIProtocolAdapter)
            {
                PcdException e = new PcdException("PlgCommManager", ErrorCode.AccessDevice,
                                                         "No protocol adapter provided", "");
                Globals.Logger.Log(LogMessageType.Error, "PlgCommManager -> Error:{0}", e.Message);
                throw e;
            }
            if (null == iICommPlugin)
            {
                PcdException e = new PcdException("PlgCommManager", ErrorCode.AccessDevice, "No owner (CommPlugin) provided", "");
                Globals.Logger.Log(LogMessageType.Error, "PlgCommManager -> Error:{0}", e.Message);
                throw e;
            }

            m_Terminate = false;
            m_ICommPlugin = iICommPlugin;
            m_IProtocolAdapter = iIProtocolAdapter;

            try
            {
                m_TransactionList = new PlgTransactionList();
                m_PendingTransactions = new Queue();

                m_WaitResponse = new ManualResetEvent(false);
                m_WaitTerminated = new ManualResetEvent(true);
            }
            catch (Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "PlgCommManager -> Error:{0}", e.Message);
            }
        }

        ~PlgCommManager()
        {
            try
            {
                Dispose(false);
            }
            catch(Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "~PlgCommManager -> Error:{0}", e.Message);
            }
        }

        #region IDisposable Members

        public void Dispose() 
		{
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) 
        {
            if( !m_Disposed )
            {
                //Clean up Members
                m_WaitResponse.Close();
                m_WaitTerminated.Close();

                m_Disposed = true;
            }
        }

        #endregion

       public bool isTerminated
        {
            get { return m_Terminate; }
        }

        public void OpenPort(IPcdOpenData iIPcdOpenData)
        {
            m_IProtocolAdapter.OpenProtocoll(iIPcdOpenData);

            // Stored only after the adapter opened successfully; the receive callback reads its
            // timeout.
            m_PortConfiguration = iIPcdOpenData;

            // Transactions and queued answers from an earlier session are dropped before the new
            // thread starts.
            m_TransactionList.Clear();
            m_PendingTransactions.Clear();

            m_WaitResponse.Reset();

            m_Terminate = false;
            m_CommManagerThread = new Thread(new ThreadStart(CommManagerRun));
            m_CommManagerThread.Start();
            m_WaitTerminated.Reset();
        }

        public void ClosePort(IPcdOpenData iIPcdOpenData)
        {
            // Cleared first so answers posted during shutdown are refused instead of queued for a
            // stopping thread.
            m_Running = false;

            // Blocks until the worker has stopped the receiver, before the adapter is closed.
            DoTerminate();

            m_PortConfiguration = null;
            
            m_IProtocolAdapter.CloseProtocol(iIPcdOpenData);
        }


        public void AddTelegram(IRequest aResponse)
        {
            if (!m_Running)
            {
                throw new PcdException("AddTelegram", ErrorCode.NoAccess, "communication manager not running", "");
            }

            // The ID is the one OnSBusRequestReceived stamped on the request; the worker later
            // reads Answer and ProtocolData from the returned transaction.
            ITransaction tran = m_TransactionList.AttachAnswerAndRemove(aResponse.TransacionID, aResponse);
            //Add telegram as response regarding transaction
            lock (m_PendingTransactions.SyncRoot)
            {
                m_PendingTransactions.Enqueue(tran);
                m_WaitResponse.Set();            
            }
        }

        #region private section

        private void CommManagerRun()
        {
            try
            {
                //Start the SBus Protocol Receive process
                m_IProtocolAdapter.StartReceive(new DOnReceive(OnSBusRequestReceived));
                m_Running = true;

                //Get requests and forward to client
                while (!m_Terminate)
                {
                    lock (m_PendingTransactions.SyncRoot)
                    {
                        if (0 == m_PendingTransactions.Count)
                        {
                            // The event is reset only when nothing is queued, so with three
                            // answers queued the worker passes WaitOne three times without
                            // blocking and sends one answer per pass.
                            m_WaitResponse.Reset();
                        }
                    }
                    m_WaitResponse.WaitOne();

                    // A wake-up from DoTerminate leaves the loop here without dequeuing.
                    if (!m_Terminate)
                    {
                        PlgTransaction tran = null;
                        lock (m_PendingTransactions.SyncRoot)
                        {
                            try
                            {
                                tran = (PlgTransaction) m_PendingTransactions.Dequeue();
                            }
                            catch
                            {
                                Globals.Logger.Log(LogMessageType.Error, "{0} -> Dequeue error", "CommManagerRun");
                                // Dequeue on an empty queue throws; the loop then re-checks the
                                // queue and waits again.
                                continue;
                            }
                        }

                        try
                        {
                            m_IProtocolAdapter.SendResponse(tran.Answer, tran.ProtocolData);
                        }
                        catch (PcdException e)
                        {
                            // A failed send is logged and that answer is dropped; the thread
                            // carries on with the next one.
                            Globals.Logger.Log(LogMessageType.Error, "{0} -> Format::Send block Error:{1}", "CommManagerRun", e.Message);
                        }
                    }
                }
            }
            finally
            {
                try
                {
                    m_IProtocolAdapter.StopReceiver();
                    Globals.Logger.Log(LogMessageType.Incoming, "{0} -> Terminated", "CommManagerRun");
                }
                catch
                {}

                // Set however the thread ends, so a waiting DoTerminate is released.
                m_WaitTerminated.Set();
            }
        }

        protected void DoTerminate()
        {
            //stop the thread
            try
            {
                m_Terminate = true;
                // Wakes the worker if it sleeps in WaitOne so it sees the flag.
                m_WaitResponse.Set();

                //process  terminated
                m_WaitTerminated.WaitOne();
            }
            catch
            {
            }
        }

        protected void SendRequest(IRequest iRequest)
        {
            if (null != m_ICommPlugin)
            {
                ICommPluginHost pluginHost = m_ICommPlugin.PluginHost;
                if (null != pluginHost)
                {
                    // Without a host the request is not forwarded, but its transaction stays in
                    // the list.
                    pluginHost.ForwardRequest(m_ICommPlugin, iRequest);
                }
            }
        }

        protected virtual void OnSBusRequestReceived(IRequest iRequest, object iProtocolData)
        {
            // Zero when no port configuration is stored, so the transaction counts as expired at
            // once; with a NoResponseTimeout of 500 it expires 500 ms after receipt.
            var timeout = TimeSpan.FromMilliseconds(0);
            IPcdOpenData openData = m_PortConfiguration;
            if (null != openData)
            {
                timeout = TimeSpan.FromMilliseconds(openData.NoResponseTimeout);
            }
            var transaction = new PlgTransaction(null, iProtocolData, DateTime.Now + timeout);
            // Requests whose answer did not come in time are dropped here, so they don't pile up.
            m_TransactionList.RemoveExpiredTransaction();
            // The list assigns the ID; writing it into the request lets the host's answer be
            // matched back to this transaction and its protocol data.
            int transactionId = m_TransactionList.AddTransaction(transaction);
            iRequest.TransacionID = transactionId;
            SendRequest(iRequest);
        }
        #endregion        
	}
}
