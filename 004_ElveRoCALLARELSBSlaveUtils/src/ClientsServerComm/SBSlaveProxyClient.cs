/*
 * Connects a slave client to a driver over TCP and turns the socket's byte stream into request and
 * answer objects. Received bytes go to a PcdRequestFactory, which calls OnPcdRequestCreated for
 * each complete message. Plugin-forwarded requests go to the connection registered under their
 * PcdConn. Every other message is attached to the open transaction whose ID it carries.
 * SendRequest opens such a transaction, stamps its ID on the outgoing request, sends it and blocks
 * on the transaction's event until an answer arrives or the connection's timeout passes.
 * m_ServerConnectionOpen is read and written under lock(this) and stops new requests once Close
 * has run.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Linq;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using System.Net;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using System.Threading;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm
{
    public class SBSlaveProxyClient : ISBSlaveClient_ConnectionIfc
    {
        /// <summary>
        /// Socket wrapper created in the constructor; its receive and close callbacks drive
        /// OnDataReceived and OnConnectionClosed.
        /// </summary>
        protected TCPSocketClient m_SocketClient = null;

        /// <summary>
        /// Assembles received byte chunks into requests and reports each finished one through
        /// OnPcdRequestCreated.
        /// </summary>
        protected PcdRequestFactory m_PcdRequestFactory = null;
        /// <summary>
        /// Open transactions keyed by the ID that SendRequest writes into each request; answers are
        /// matched back to the waiting caller through this key.
        /// </summary>
        protected TransactionList m_TransactionList = new TransactionList();
        /// <summary>
        /// Plugin connections keyed by PcdConn, filled by RegisterConnection and looked up when a
        /// plugin request arrives.
        /// </summary>
        protected ConnectionList m_ConnectionList = new ConnectionList();

        protected bool m_ServerConnectionOpen = false;

        protected LoggerProxy m_Logger;

        // --------------------------------------------------------------------------------------------

        public SBSlaveProxyClient(IPEndPoint iRemoteEndPoint, LoggerProxy iLogger)
        {
            m_Logger = iLogger;

            // The factory must exist before StartReceiving below, because the first received chunk
            // goes straight to m_PcdRequestFactory.add.
            m_PcdRequestFactory = new PcdRequestFactory(OnPcdRequestCreated, iLogger);
            m_SocketClient = new TCPSocketClient(iRemoteEndPoint, OnDataReceived, OnConnectionClosed, false);
            m_ServerConnectionOpen = true;
            // Receiving starts last, once the factory and lists the callbacks use are in place.
            m_SocketClient.StartReceiving();
        }


        // --------------------------------------------------------------------------------------------

        ~SBSlaveProxyClient()
        {
            // The finalizer also closes the socket, so a client that is never closed explicitly
            // still releases it when collected.
            Close();
        }

        // --------------------------------------------------------------------------------------------

        public virtual void Close()
        {
            // Shares the lock with SendRequest's open-check, so no later SendRequest passes that
            // check; transactions already waiting are not touched here.
            lock (this)
            {
                m_ServerConnectionOpen = false;
                if (m_SocketClient != null)
                {
                    m_SocketClient.Close();
                }
            }
        }

        // --------------------------------------------------------------------------------------------

        public virtual SBSlaveConnection GetConnection()
        {
            return new SBSlaveConnection(this);
        }
 
       
        // --------------------------------------------------------------------------------------------

        protected virtual void OnDataReceived(Byte[] iBuffer, int iNBytes)
        {
            // iNBytes tells the factory how much of iBuffer is valid; a TCP chunk may hold part of
            // a message or several, and the factory decides when a request is complete.
            m_PcdRequestFactory.add(iBuffer, iNBytes);
        }

        // --------------------------------------------------------------------------------------------

        protected virtual void OnConnectionClosed()
        {
            // Runs when the socket reports a closed connection and closes all pending
            // transactions; a waiter that then finds no answer reports "Server connection closed".
            m_TransactionList.CloseAllTransactions();
        }

        // --------------------------------------------------------------------------------------------

        protected virtual void OnPcdRequestCreated(CRequest iRequestAnswer)
        {
            Logger.Log(LogMessageType.DebugLevel4, "MessageHandler {0}", iRequestAnswer.ToString());

            // Plugin-forwarded requests are not answers to this client's transactions, so they are
            // routed by PcdConn instead of by transaction ID.
            if (iRequestAnswer.Command == RequestType.ePLUGIN_FWD)
            {
                // Plugin request

                ISBSlaveConnection lISBSlaveConnection = m_ConnectionList[iRequestAnswer.PcdConn];
                if (lISBSlaveConnection != null)
                {
                    try
                    {
                        // Exceptions from the connection's handler are only logged, so one failing
                        // plugin connection does not break the receive path for the others.
                        lISBSlaveConnection.ForwardRequest(iRequestAnswer);
                    }
                    catch(Exception ex)
                    {
                        Logger.Log(LogMessageType.ErrorSlaveUtils, "ForwardResponse, error during handling request -> {0}", ex.Message);
                    }

                    return;
                }
                else
                {

                    // With no connection under this PcdConn the request is dropped after logging;
                    // nothing is sent back to the driver.
                    Logger.Log(LogMessageType.ErrorSlaveUtils, "ForwardResponse, no connection registered -> PcdConn:{0}", iRequestAnswer.PcdConn);
                    return;
                }
            }
            else
            {
                int lTransactionId = iRequestAnswer.TransacionID;
                try
                {
                    // An answer whose transaction was already removed, for example after
                    // SendRequest timed out, ends in ETransactionNotOpen and is only logged.
                    m_TransactionList.AttachAnswer(lTransactionId, iRequestAnswer);
                }
                catch (TransactionList.ETransactionNotOpen)
                {
                    Logger.Log(LogMessageType.ErrorSlaveUtils, "MessageHandler, Transaction closed -> TransactionID:{0}", lTransactionId);
                }
            }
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
            // Plugin requests carrying ipcdConn are routed to this connection from now on; the
            // same number is the key for UnregisterConnection.
            m_ConnectionList.Add(ipcdConn, iISBSlaveConnection);
        }
        // --------------------------------------------------------------------------------------------
        public void UnregisterConnection(ISBSlaveConnection iISBSlaveConnection, int ipcdConn)
        {
            m_ConnectionList.Delete(ipcdConn);
        }
        // --------------------------------------------------------------------------------------------
        public IRequest SendRequest(ISBSlaveConnection iISBSlaveConnection, IRequest iRequest)
        {
            lock (this)
            {
                // A closed client fails fast with ePcdNotResponding instead of sending and
                // waiting.
                if (m_ServerConnectionOpen == false)
                {
                    throw new PcdException("", ErrorCode.ePcdNotResponding, "Server connection closed", "");
                }
            }

            ManualResetEvent lManualResetEvent = new ManualResetEvent(false);
            // The transaction holds the event this call waits on; the returned ID is the key the
            // answer must carry.
            int lTransactionId = m_TransactionList.AddTransaction(new Transaction(lManualResetEvent));
            Logger.Log(LogMessageType.DebugSlaveUtils, "SendRequest, transaction open, transactionId:{0}", lTransactionId);

            // Written before ToByteArray so the ID travels in the sent bytes and the answer can be
            // matched.
            iRequest.TransacionID = lTransactionId;
            try
            {
                Logger.Log(LogMessageType.DebugLevel4, "SendRequest {0}", iRequest.ToString());

                Byte[] lRequestBuffer = iRequest.ToByteArray();

                DateTime lDateTime = DateTime.Now;
                m_SocketClient.Send(lRequestBuffer);
                int lTimeout = 0;
                do
                {
                    // Re-read on every pass, so a changed TransactionTimeout applies to the next
                    // wait, including the extra waits after an access-locked answer.
                    lTimeout = iISBSlaveConnection.TransactionTimeout;
                    if (lManualResetEvent.WaitOne(lTimeout, false))
                    {
                        IRequest lRequestAnswer = m_TransactionList.GetAnswer(lTransactionId);
                        // A wake-up with no stored answer is treated as a closed server
                        // connection.
                        if (lRequestAnswer == null)
                        {
                            Logger.Log(LogMessageType.ErrorSlaveUtils, "SendReuest, answer not available for transaction (transactionID:{0})", lTransactionId);
                            throw new PcdException("", ErrorCode.ePcdNotResponding, "Server connection closed", "");
                        }
                        Logger.Log(LogMessageType.DebugSlaveUtils, "Return from SendRequest {0}", lRequestAnswer.ToString());
                        if (lRequestAnswer.Command == RequestType.ePARAMETERERROR_ANSWER)
                        {
                            // More than one data byte means the answer carries an encoded
                            // exception, which Translate rebuilds and throws to the caller; a
                            // shorter error answer is returned as a normal result.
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

                        // An access-locked answer is not final; the loop waits again, with a
                        // freshly read timeout, for the real answer of the same transaction.
                        if (lRequestAnswer.Command == RequestType.ePDACCESSLOCKED_ANSWER)
                        {
                            // wait again for end of transaction
                            continue;
                        }

                        return lRequestAnswer;
                    }
                    else
                    {
                        // WaitOne returned false: no answer within lTimeout milliseconds, reported
                        // as ePcdNotResponding.
                        Logger.Log(LogMessageType.ErrorSlaveUtils, "Error return from SendRequest timeout={0}", lTimeout);
                        throw new PcdException("", ErrorCode.ePcdNotResponding, "Driver not responding", "");
                    }
                }
                while (true);
            }
            finally
            {
                // Runs on every exit path, whether success, timeout or thrown exception, so the
                // transaction and its event never outlive this call and later answers for this ID
                // find no open transaction.
                m_TransactionList.RemoveTransaction(lTransactionId);
                lManualResetEvent.Close();
                Logger.Log(LogMessageType.DebugSlaveUtils, "SendRequest, transaction closed, transactionId:{0}", lTransactionId);
            }
        }

        // --------------------------------------------------------------------------------------------

        public List<IRequest> SendRequests(ISBSlaveConnection iISBSlaveConnection, List<IRequest> iRequests)
        {
            return null;
        }

        // --------------------------------------------------------------------------------------------

        public void SendResponse(ISBSlaveConnection iISBSlaveConnection, IRequest iResponse)
        {
            // Responses are sent without opening a transaction, and nothing is awaited.
            byte[] regData = iResponse.ToByteArray();
            m_SocketClient.Send(regData);
        }
    }
}
