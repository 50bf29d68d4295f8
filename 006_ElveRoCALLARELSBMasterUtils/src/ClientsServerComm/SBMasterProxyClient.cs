/*
 * Sends request telegrams over a TCP socket and blocks each caller until the answer carrying the
 * same transaction ID comes back. SendRequest registers a transaction holding a ManualResetEvent,
 * stamps its ID into the request, sends the bytes and waits. Received bytes go to the request
 * factory, which hands each assembled answer to OnPcdRequestCreated; that attaches it to the
 * transaction list by ID, where SendRequest reads it once its event is set. The transaction list
 * and the open flag are shared between caller threads and the socket callbacks, with the flag read
 * and written under lock(this).
 */
#region NAMESPACE DECLARATION
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using System.Net;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using System.Collections.Generic;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using System.Threading;


namespace ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm
#endregion NAMESPACE DECLARATION
{
    public class SBMasterProxyClient : ISBMasterClient_ConnectionIfc
    {
        #region CLASS DECLARATIONS
        /// <summary>
        /// Its callbacks run OnDataReceived for incoming bytes and OnConnectionClosed when the link
        /// drops.
        /// </summary>
        protected TCPSocketClient m_SocketClient;
        protected PcdRequestFactory m_PcdRequestFactory;
        /// <summary>
        /// Keyed by transaction ID and used both by sending threads and by the receive callback.
        /// </summary>
        protected TransactionList m_TransactionList = new TransactionList();
        /// <summary>
        /// True from construction until Close; SendRequest refuses to start a transaction once it
        /// is false.
        /// </summary>
        protected bool m_ServerConnectionOpen;
        protected LoggerProxy m_Logger;
        #endregion CLASS DECLARATIONS
        #region PROPERTY DECLARATIONS
        public LoggerProxy Logger { get { return m_Logger; } }
        #endregion PROPERTY DECLARATIONS
        #region PUBLIC METHODS

        #region CTOR & DTOR
        public SBMasterProxyClient(IPEndPoint iRemoteEndPoint, LoggerProxy iLogger)
        {
            m_Logger = iLogger;
            // The factory turns received bytes into answer objects and reports each one through
            // OnPcdRequestCreated.
            m_PcdRequestFactory = new PcdRequestFactory(new PcdRequestFactory.PcdRequestCreated(OnPcdRequestCreated), iLogger);
            m_SocketClient = new TCPSocketClient(iRemoteEndPoint, new TCPSocketClient.OnDataReceived(OnDataReceived), new TCPSocketClient.OnConnectionClosed(OnConnectionClosed), false);
            // The flag is set before receiving starts, so callbacks never see a half-built client.
            m_ServerConnectionOpen = true;
            m_SocketClient.StartReceiving();
        }  
        ~SBMasterProxyClient()
        {
            Close();
        }
        #endregion CTOR & DTOR
        /// <summary>
        /// Close client (socket)
        /// </summary>
        public virtual void Close()
        {
            lock (this)
            {
                // Cleared before the socket is closed, so new SendRequest calls fail fast with
                // ConnectionLost.
                m_ServerConnectionOpen = false;
                if (m_SocketClient != null)
                {
                    m_SocketClient.Close();
                }
            }
        }
        public virtual SBMasterConnection GetConnection()
        {
            return new SBMasterConnection(this);
        }
        protected virtual void OnDataReceived(byte[] iBuffer, int iNBytes)
        {
            // Only the first iNBytes of iBuffer are valid; building whole answers from them is
            // left to the factory.
            m_PcdRequestFactory.add(iBuffer, iNBytes);
        }
        protected virtual void OnConnectionClosed()
        {
            // Ends every open transaction; a SendRequest woken this way finds no answer and throws
            // ConnectionLost.
            m_TransactionList.CloseAllTransactions();
        }
        protected virtual void OnPcdRequestCreated(CRequest iRequestAnswer)
        {
            Logger.Log(LogMessageType.Lev10, "MessageHandler {0}", iRequestAnswer.ToString());
            // This is the ID SendRequest stamped into the outgoing request, so it selects the
            // waiting caller.
            int iTransactionID = iRequestAnswer.TransacionID;
            try
            {
                m_TransactionList.AttachAnswer(iTransactionID, iRequestAnswer);
            }
            catch (NorviLix.ClientsServerComm.TransactionList.ETransactionNotOpen)
            {
                // In the case that request build local is very shot (like 43 bytes) (ServerAccess ReadStatus) the stransaction 
                // will close (killed from other thread) as it's already open.
                // Occurs as well when the connection is closed by powercycling the master with the client open.
                Logger.Log(LogMessageType.Lev3, "MessageHandler, Transaction closed -> TransactionID:{0}", iTransactionID);
            };
        }
        /// <summary>
        /// Blocks until a final answer arrives: a MessageWait answer restarts the wait, a PcdError
        /// answer with more than one data byte becomes an exception, and any other answer,
        /// including a shorter PcdError, is returned.
        /// </summary>
        public IRequest SendRequest(ISBMasterConnection iISBMasterConnection, IRequest iRequest)
        {
            ManualResetEvent iEventWait;
            int iTransactionID;
            byte[] Msg;
            int nTimeOut;
            IRequest iRequestAnswer;
            lock (this)
            {
                if (!m_ServerConnectionOpen)
                {
                    throw new PcdException("", ErrorCode.ConnectionLost, "Server connection closed", "");
                }
            }
            iEventWait = new ManualResetEvent(false);
            iTransactionID = m_TransactionList.AddTransaction(new Transaction(iEventWait));
            Logger.Log(LogMessageType.Lev6, "SendRequest, transaction open, transactionId:{0}", iTransactionID);
            // Stamped before ToByteArray so the serialized request carries the ID the answer will
            // be matched on.
            iRequest.TransacionID = iTransactionID;
            try
            {
                Logger.Log(LogMessageType.Lev10, "SendRequest {0}", iRequest.ToString());
                Msg = iRequest.ToByteArray();
                m_SocketClient.Send(Msg);
                while (true)
                {
                    // Re-read on every pass, so each wait, including one after MessageWait, uses
                    // the connection's current timeout.
                    nTimeOut = iISBMasterConnection.TransactionTimeout;
                    //Wait for answer
                    if (iEventWait.WaitOne(nTimeOut, false))
                    {
                        iRequestAnswer = m_TransactionList.GetAnswer(iTransactionID);
                        // A set event with no answer means the transaction was closed rather than
                        // answered, as OnConnectionClosed does.
                        if (iRequestAnswer == null)
                        {
                            Logger.Log(LogMessageType.Lev3, "SendReuest, answer not available for transaction (transactionID:{0})", iTransactionID);
                            throw new PcdException("", ErrorCode.ConnectionLost, "Server connection closed", "");
                        }
                        Logger.Log(LogMessageType.Lev6, "Return from SendRequest {0}", iRequestAnswer.ToString());
                        if (iRequestAnswer.Command == RequestType.PcdError)
                        {
                            if (iRequestAnswer.Data.Length > 1)
                            {
                                throw CExceptionData.Translate(iRequestAnswer.Data);
                            }
                        }
                        if (iRequestAnswer.Command == RequestType.MessageWait)
                        {
                            continue;
                        }
                        break;
                    }
                    else
                    {
                        Logger.Log(LogMessageType.Lev3, "Error return from SendRequest timeout={0}", nTimeOut);
                        // Timeouts are reported with the same ConnectionLost code as a closed
                        // connection; only the text differs.
                        throw new PcdException("", ErrorCode.ConnectionLost, "Driver not responding", "");
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the throws above, so the ID leaves the list and a
                // late answer for it lands in the ETransactionNotOpen branch of
                // OnPcdRequestCreated.
                m_TransactionList.RemoveTransaction(iTransactionID);
                iEventWait.Close();
                Logger.Log(LogMessageType.Lev6, "SendRequest, transaction closed, transactionId:{0}", iTransactionID);
            }
            return iRequestAnswer;
        }
        #endregion PUBLIC METHODS

        public List<IRequest> SendRequests(ISBMasterConnection iISBMasterConnection, List<IRequest> iRequests)
        {
            return null;
        }
    }
}
