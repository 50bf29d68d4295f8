/*
 * Provides the same transaction and plugin routing as the TCP client, but exchanges requests
 * in-process with an ISBSlaveServer instead of over a socket. Outgoing requests and responses go
 * through SendReqResp to the server's ForwardReqResp. The server delivers answers and plugin
 * requests back through the overridden ForwardReqResp. SendRequest opens a transaction, passes the
 * request on and blocks on the transaction's event until an answer is attached or the connection's
 * timeout passes. Close acts once and ends all pending transactions before closing the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using System.Threading;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm
{
    public class SBSlaveLocalClient : SBSlaveAbstractLocalClient, ISBSlaveClient_ConnectionIfc
    {
        /// <summary>
        /// Guarded by lock(this); once false, SendRequest refuses new work and later Close calls
        /// return at once.
        /// </summary>
        private bool m_ServerConnectionOpen = false;

        /// <summary>
        /// Open transactions keyed by the ID stamped on each outgoing request.
        /// </summary>
        private TransactionList m_TransactionList = new TransactionList();
        /// <summary>
        /// Plugin connections keyed by PcdConn, used to route plugin requests from the server.
        /// </summary>
        private ConnectionList m_ConnectionList = new ConnectionList();

        protected LoggerProxy m_Logger;

        //----------------------------------------------------------------

        public SBSlaveLocalClient(ISBSlaveServer iISBSlaveServer, LoggerProxy iLogger)
            :base(iISBSlaveServer)
        {
            m_ServerConnectionOpen = true;
            m_Logger = iLogger;
        }

        //----------------------------------------------------------------

        ~SBSlaveLocalClient()
        {
            // Close returns at once if it already ran, so an earlier explicit Close makes this
            // finalizer call do nothing.
            Close();
        }
        // --------------------------------------------------------------------------------------------

        public SBSlaveConnection GetConnection()
        {
            return new SBSlaveConnection(this);
        }   

        //----------------------------------------------------------------

        protected void SendReqResp(IRequest iReqResp)
        {
            // With no server the request or response is dropped without notice; a SendRequest
            // waiting for it then ends by timeout.
            if (m_ISBSlaveServer != null)
            {
                m_ISBSlaveServer.ForwardReqResp(iReqResp, this);
            }
        }

        // --------------------------------------------------------------------------------------------

        public override void ForwardReqResp(IRequest iRequest)
        {
            // Entry point for everything the server delivers: plugin requests are routed by
            // PcdConn, and all other messages are treated as answers and matched by transaction
            // ID.
            Logger.Log(LogMessageType.DebugLevel4, "ForwardResponse {0}", iRequest.ToString());

            if (iRequest.Command == RequestType.ePLUGIN_FWD)
            {
                // Plugin request

                ISBSlaveConnection lISBSlaveConnection = m_ConnectionList[iRequest.PcdConn];
                if (lISBSlaveConnection != null)
                {
                    try
                    {
                        // Handler exceptions are only logged, so they do not propagate back into
                        // the server's call.
                        lISBSlaveConnection.ForwardRequest(iRequest);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogMessageType.ErrorSlaveUtils, "ForwardResponse, error during handling request -> {0}", ex.Message);
                    }

                    return;
                }
                else
                {
                    // Unregistered PcdConn: the request is dropped after logging.
                    Logger.Log(LogMessageType.ErrorSlaveUtils, "ForwardResponse, no connection registered -> PcdConn:{0}", iRequest.PcdConn);
                    return;
                }
            }
            else
            {
                int lTransactionId = iRequest.TransacionID;
                try
                {
                    // An answer to a transaction already removed, such as after a timeout, ends in
                    // ETransactionNotOpen and is only logged.
                    m_TransactionList.AttachAnswer(lTransactionId, iRequest);
                }
                catch (TransactionList.ETransactionNotOpen)
                {
                    Logger.Log(LogMessageType.ErrorSlaveUtils, "ForwardResponse, Transaction closed -> TransactionID:{0}", lTransactionId);
                }
            }
        }

        //----------------------------------------------------------------


        public override void Close()
        {
            lock (this)
            {
                // The flag is checked and cleared under the lock, so only one of several
                // concurrent calls goes on to close.
                if (m_ServerConnectionOpen == false)
                {
                    return;
                }
                m_ServerConnectionOpen = false;
            }

            // Runs outside the lock; pending transactions are closed so blocked SendRequest calls
            // can end, and a waiter finding no answer reports a closed server connection.
            m_TransactionList.CloseAllTransactions();
            base.Close();
        }

        // --------------------------------------------------------------------------------------------

        public LoggerProxy Logger
        {
            get
            {
                return m_Logger;
            }
        }


        // --------------------------------------------------------------------------------------------

        public void RegisterConnection(ISBSlaveConnection iISBSlaveConnection, int ipcdConn)
        {
            m_ConnectionList.Add(ipcdConn, iISBSlaveConnection);
        }


        // --------------------------------------------------------------------------------------------

        public void UnregisterConnection(ISBSlaveConnection iISBSlaveConnection, int ipcdConn)
        {
            m_ConnectionList.Delete( ipcdConn);
        }

        // --------------------------------------------------------------------------------------------

        IRequest ISBSlaveClient_ConnectionIfc.SendRequest(ISBSlaveConnection iISBSlaveConnection, IRequest iRequest)
        {
            // Explicit interface implementation, callable only through
            // ISBSlaveClient_ConnectionIfc; the open-check shares its lock with Close.
            lock (this)
            {
                if (m_ServerConnectionOpen == false)
                {
                    throw new PcdException("", ErrorCode.ePcdNotResponding, "Server connection closed", "");
                }
            }

            ManualResetEvent lManualResetEvent = new ManualResetEvent(false);
            int lTransactionId = m_TransactionList.AddTransaction(new Transaction(lManualResetEvent));
            Logger.Log(LogMessageType.DebugSlaveUtils, "SendRequest, transaction open, transactionId:{0}", lTransactionId);

            // Set before the request leaves, so the answer carries the same ID back.
            iRequest.TransacionID = lTransactionId;
            try
            {
                Logger.Log(LogMessageType.DebugLevel4, "SendReqResp {0}", iRequest.ToString());

          
                DateTime lDateTime = DateTime.Now;
                // If the answer is attached before the wait below starts, the manual-reset event
                // stays set, so WaitOne still returns true.
                SendReqResp(iRequest);

                int lTimeout = 0;
                do
                {
                    // Re-read on every pass, so a changed TransactionTimeout applies to each
                    // further wait.
                    lTimeout = iISBSlaveConnection.TransactionTimeout;
                    if (lManualResetEvent.WaitOne(lTimeout, false))
                    {
                        IRequest lRequestAnswer = m_TransactionList.GetAnswer(lTransactionId);
                        // A wake-up with no stored answer is reported as a closed server
                        // connection.
                        if (lRequestAnswer == null)
                        {
                            Logger.Log(LogMessageType.ErrorSlaveUtils, "SendReuest, answer not available for transaction (transactionID:{0})", lTransactionId);
                            throw new PcdException("", ErrorCode.ePcdNotResponding, "Server connection closed", "");
                        }

                        Logger.Log(LogMessageType.DebugSlaveUtils, "Return from SendRequest {0}", lRequestAnswer.ToString());
                        if (lRequestAnswer.Command == RequestType.ePARAMETERERROR_ANSWER)
                        {
                            // More than one data byte means an encoded exception, which is rebuilt
                            // and thrown; otherwise the error answer is returned as it is.
                            if (lRequestAnswer.Data.Length > 1)
                            {
                                throw (CExceptionData.Translate(lRequestAnswer.Data));
                            }
                            else
                            {
                                // null data is only sent back by old driver where the new exceptions hadn't been implemented!!
                                return lRequestAnswer;
                            }
                        }

                        // Access-locked answers are not final; the loop waits again for the real
                        // answer of this transaction.
                        if (lRequestAnswer.Command == RequestType.ePDACCESSLOCKED_ANSWER)
                        {
                            // wait again for end of transaction
                            continue;
                        }

                        return lRequestAnswer;
                    }
                    else
                    {
                        Logger.Log(LogMessageType.ErrorSlaveUtils, "Error return from SendRequest timeout={0}", lTimeout);
                        throw new PcdException("", ErrorCode.ePcdNotResponding, "Driver not responding", "");
                    }
                }
                while (true);
            }
            finally
            {
                // Runs on every exit path, so the transaction and its event are always released;
                // later answers for this ID hit the ETransactionNotOpen branch.
                m_TransactionList.RemoveTransaction(lTransactionId);
                lManualResetEvent.Close();
                Logger.Log(LogMessageType.DebugSlaveUtils, "SendRequest, transaction closed, transactionId:{0}", lTransactionId);
            }
        }

        // --------------------------------------------------------------------------------------------

        List<IRequest> ISBSlaveClient_ConnectionIfc.SendRequests(ISBSlaveConnection iISBSlaveConnection, List<IRequest> iRequests)
        {
            return null;
        }

        // --------------------------------------------------------------------------------------------

        void ISBSlaveClient_ConnectionIfc.SendResponse(ISBSlaveConnection iISBSlaveConnection, IRequest iResponse)
        {
            // Responses are forwarded without a transaction, and nothing is awaited.
            SendReqResp(iResponse);
        }
    }
}
