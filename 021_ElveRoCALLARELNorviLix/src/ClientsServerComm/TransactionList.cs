/*
 * Keeps open request/answer exchanges in a table keyed by generated positive IDs. AddTransaction
 * registers an exchange and returns its ID, AttachAnswer stores the reply and signals the waiter's
 * event, and GetAnswer or RemoveTransaction let the waiter read the reply and drop the entry. The
 * add, lookup and remove methods lock the table, and an unknown ID throws ETransactionNotOpen.
 */
using System;
using System.Collections;

using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.NorviLix.ClientsServerComm
{
	public class TransactionList
	{
		public class EListFull : Exception
		{}

		public class ETransactionNotOpen : Exception
		{}

		protected const int TRANSACTIONID_COUNTER_INIT = 0;
		protected int mTransactionID_Counter;

		protected virtual int GetTransactionID()
		{
			// Searches forward from the last ID handed out for one not in use, wrapping from
			// int.MaxValue to 1 so IDs stay positive; if the search returns to its start,
			// EListFull is thrown.
			int SearchStart = mTransactionID_Counter;
			do
			{
				mTransactionID_Counter++;
				if (mTransactionID_Counter < 0)
					mTransactionID_Counter = 1;
				if (!mTransactions.ContainsKey(mTransactionID_Counter))
					return mTransactionID_Counter;
			} while (mTransactionID_Counter != SearchStart);

			// The table is full.
			throw new EListFull();
		}

		public virtual void Clear()
		{
			// Resets numbering so the next ID handed out is 1.
			lock(mTransactions)
			{
				mTransactionID_Counter = TRANSACTIONID_COUNTER_INIT;
				mTransactions.Clear();
			}
		}

		public virtual Int32 AddTransaction(ITransaction iTransaction)
		{
			Int32 PersonalID = 0;

			lock(mTransactions)
			{
				PersonalID = GetTransactionID();
				mTransactions.Add(PersonalID, iTransaction);
			}
			return PersonalID;
		}

		public virtual IRequest GetAnswer(Int32 iTransactionID)
		{
			IRequest answer = null;

			lock(mTransactions)
			{
				ITransaction tmp = (ITransaction) mTransactions[iTransactionID];

				if (null == tmp)
					throw new ETransactionNotOpen();

				answer = tmp.Answer;
			}
			return answer;
		}

		public virtual ITransaction RemoveTransaction(Int32 iTransactionID)
		{
			ITransaction ret = null;

			lock(mTransactions)
			{
				ret = (ITransaction) mTransactions[iTransactionID];
				if (null == ret)
					throw new ETransactionNotOpen();

				mTransactions.Remove(iTransactionID);
			}
			return ret;
		}

		public virtual void AttachAnswer(Int32 iTransactionID, IRequest iAnswer)
		{
			lock(mTransactions)
			{
				ITransaction tmp = (ITransaction) mTransactions[iTransactionID];

				if (null == tmp)
					throw new ETransactionNotOpen();

				tmp.Answer = iAnswer;
				// The event is optional; when present, it is set so a thread waiting on it can
				// read the answer.
				if (null != tmp.Event)
					tmp.Event.Set();
			}
		}

		public virtual ITransaction AttachAnswerAndRemove(Int32 iTransactionID, IRequest iAnswer)
		{
			ITransaction ret = null;

			lock(mTransactions)
			{
				ret = (ITransaction) mTransactions[iTransactionID];

				if (null == ret)
					throw new ETransactionNotOpen();

				ret.Answer = iAnswer;
				if (null != ret.Event)
					ret.Event.Set();

				mTransactions.Remove(iTransactionID);
			}
			return ret;
		}

		public virtual void CloseAllTransactions()
		{
			lock(mTransactions)
			{
				// Releases all waiters but stores no answers and leaves every entry in the table.
				foreach (ITransaction tmp in mTransactions.Values)
				{
					if (null != tmp.Event)
						tmp.Event.Set();
				}
			}
		}

		protected Hashtable	mTransactions	= new Hashtable();
	}
}
