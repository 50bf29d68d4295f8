/*
 * One pending exchange: it holds the answer slot, which the transaction table fills later, and the
 * optional event that signals the waiting thread.
 */
using System.Threading;

using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.NorviLix.ClientsServerComm
{
	public class Transaction : ITransaction
	{
		private IRequest		mAnswer;
		private ManualResetEvent mEvent;

		public Transaction(ManualResetEvent iEvent)
		{
			mEvent = iEvent;
		}

		public IRequest		Answer
		{
			get { return mAnswer; }
			set { mAnswer = value; }
		}

		public ManualResetEvent Event
		{
			get { return mEvent; }
		}
	}
}
