/*
 * Restricts the shared transaction table to PlgTransaction entries so they can be cast back
 * safely, and adds a sweep that drops every entry whose reply window has passed.
 */
using System;
using System.Collections;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlave_PluginUtil.ClientServerComm
{
    public class PlgTransactionList : TransactionList
    {
        #region local exception classes
        // start define class
        /// <summary>
        /// local exception class to define unsuppoted transaction types in the 'AddTransaction(ITransaction iTransaction)' method
        /// </summary>
        public class EInvalidTransactionType: Exception{ public EInvalidTransactionType(){} }
       // end define class
        #endregion

        #region public properties
        #endregion
        #region public methods
        public void RemoveExpiredTransaction()
        {

            lock (mTransactions)
            {
                PlgTransaction transaction;
                // The keys are copied first because removing from the table while enumerating its
                // live key collection would invalidate the enumerator.
                foreach (int TransactionID in new ArrayList(mTransactions.Keys))
                {
                    // The cast holds because AddTransaction admits only PlgTransaction objects.
                    transaction = (PlgTransaction)mTransactions[TransactionID];

                    if (transaction.Expired)
                        mTransactions.Remove(TransactionID);
                }
            }
        }

        public override int AddTransaction(ITransaction iTransaction) 
       {
           // In this plug-in only PlgTransaction objects are use.
           // Otherwise throw an exception, a failure in the plug-ins implementation.
           if (iTransaction is PlgTransaction == false )
           {
               // Any other ITransaction type is refused before it reaches the base list.
               throw new EInvalidTransactionType();
           }

           return base.AddTransaction(iTransaction);
      }
        #endregion
	}
}
