/*
 * Carries requests from a connection to a bus master server and blocks the calling thread until
 * the matching answer comes back. Each call registers a transaction with its own event in a shared
 * transaction list, stamps the transaction ID onto the request, and forwards it. The server later
 * calls ForwardResponse, which attaches the answer under that ID so the waiting caller can pick it
 * up. Close marks the client closed only once and closes any open transactions, after which new
 * sends are refused.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;

using ElveRo.CALLAREL.NorviLix.ClientsServerComm;

using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm
{
    public class SBMasterLocalClient : SBMasterAbstractLocalClient, ISBMasterClient_ConnectionIfc
    {
        // Flag to expire ISBMasterConnection instances after deactivation of server connection.
        private bool m_ServerConnectionOpen;

        // logging
        protected LoggerProxy m_Logger;

        /// <summary>
        /// Links each waiting send to its answer purely by transaction ID.
        /// </summary>
        private TransactionList m_TransactionList= new TransactionList();

        public SBMasterLocalClient(ISBMasterServer iISBMasterServer, LoggerProxy iLogger) : base(iISBMasterServer)
        {
            m_ServerConnectionOpen= true;
            m_Logger= iLogger;
        }

        ~SBMasterLocalClient() 
        {
            Close();
        }

        public SBMasterConnection GetConnection()
        {
            return new SBMasterConnection(this);
        }

        /// <summary>
        /// With no server set, the request goes nowhere and the waiting caller ends in the "Driver
        /// not responding" timeout.
        /// </summary>
        protected void SendRequest(IRequest iRequest)
        {
	        if (m_ISBMasterServer != null)
            {
                m_ISBMasterServer.ForwardRequest(iRequest, this);  // Store the request in a thread safe FIFO queue.
            }
        }

        public override void ForwardResponse(IRequest iRequest)
        {
            Logger.Log(LogMessageType.ServerElement, "ForwardResponse {0}", iRequest.ToString());
            // If the transaction is no longer open, for instance because its caller timed out and
            // removed it, the answer is logged and dropped instead of throwing back to the server.
            int transactionID= iRequest.TransacionID;
            try
	        {
		        m_TransactionList.AttachAnswer(transactionID, iRequest);	
	        }
	        catch (TransactionList.ETransactionNotOpen)
	        {
		        Logger.Log(LogMessageType.Ferror, "ForwardResponse, Transaction closed -> TransactionID:{0}", transactionID);
	        }
        }

        public override void Close()
        {
            // Only the first call gets past the flag check, so transactions are closed and
            // base.Close runs once. The flag is set under the lock, and the cleanup runs outside
            // it.
            lock(this) 
            {
                if(!m_ServerConnectionOpen) 
                {
                    return;
                }
                
                m_ServerConnectionOpen= false;
            }

            // If there are on going transactions close them.
            m_TransactionList.CloseAllTransactions();

            base.Close();
        }

        // *********************************************************
        // Implementing ISBMasterClient_ConnectionIfc
    	public LoggerProxy Logger
        {
            get 
            {
			    return m_Logger;
		    }
        }

        #region ISBMasterClient_ConnectionIfc Members

        /// <summary>
        /// Throws PcdException if the client is already closed, if the event fires but no answer is
        /// attached, or if nothing arrives within the connection's TransactionTimeout milliseconds.
        /// </summary>
        IRequest ISBMasterClient_ConnectionIfc.SendRequest(ISBMasterConnection iISBMasterConnection, IRequest iRequest)
        {
            // Check that it is not too late
	        lock(this)
	        {
		        if (!m_ServerConnectionOpen)
		        {
			        throw new PcdException("", ErrorCode.PcdRdMBx, "Server connection closed" );
		        }
	        }

            // Prepare for waiting for the answer
            ManualResetEvent iManualResetEvent = new ManualResetEvent(false);
            // The transaction is registered and its ID stamped on the request before forwarding;
            // otherwise an answer could arrive for an ID not yet in the list.
            int transactionID = m_TransactionList.AddTransaction(new Transaction(iManualResetEvent));
            Logger.Log(LogMessageType.TransactionSMasterClient, "SendRequest, transaction open, transactionId:{0}", transactionID);

            iRequest.TransacionID = transactionID;
	        try
	        {
		        Logger.Log(LogMessageType.ServerElement, "SendRequest {0}", iRequest.ToString());

		        // Send the request to the SBMasterServer
		        DateTime now = DateTime.Now;

		        SendRequest(iRequest);

		        do
		        {
			        // Wait for the answer:
			        int msTimeout = iISBMasterConnection.TransactionTimeout;

			        if (iManualResetEvent.WaitOne(msTimeout, false))
			        {
				        // get the answer.
				        IRequest resp = m_TransactionList.GetAnswer(transactionID);
				        // A signal without an attached answer is treated as a closed server
				        // connection.
				        if (null == resp) 
				        {
					        Logger.Log(LogMessageType.Ferror, "SendReuest, answer not available for transaction (transactionID:{0})", transactionID);
					        throw new PcdException("", ErrorCode.PcdRdMBx, "Server connection closed" );
				        }

				        Logger.Log(LogMessageType.TransactionSMasterClient, "Return from SendRequest {0}", resp.ToString());

				        // NdP is returned or turned into an exception, ENq sends the loop round
				        // again without returning, and any other command is returned as the
				        // answer.
				        if (RequestType.NdP == resp.Command)
				        {
					        // An NdP with more than one data byte carries error data, which
					        // CExceptionData.Translate turns into the thrown exception; one byte
					        // or none is returned as is.
					        if (1 < resp.Data.Length)
					        {
						        throw CExceptionData.Translate(resp.Data);
					        }

					        return resp;
				        }
				        else
                            if (RequestType.ENq == resp.Command)
                            {
                                // No answer yet
                                continue;
                            }
                            else
                            {
                                return resp;
                            }
			        }
			        else
			        {
				        Logger.Log(LogMessageType.Ferror, "Error return from SendRequest timeout={0}", msTimeout);
				        throw new PcdException("", ErrorCode.PcdRdMBx, "Driver not responding" );
			        }
		        }
		        while (true);
	        }
	        finally
	        {
                // This runs on every exit, whether by return or by exception, so the transaction
                // is always removed and its event closed.
                m_TransactionList.RemoveTransaction(transactionID);
                iManualResetEvent.Close();
                Logger.Log(LogMessageType.TransactionSMasterClient, "SendRequest, transaction closed, transactionId:{0}", transactionID);
	        }
        }

        List<IRequest> ISBMasterClient_ConnectionIfc.SendRequests(ISBMasterConnection iISBMasterConnection, List<IRequest> iRequests)
        {
            return null;
        }

        #endregion
    }
}
