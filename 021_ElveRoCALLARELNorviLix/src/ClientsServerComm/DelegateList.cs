/*
 * Maps each pending asynchronous operation's IAsyncResult to an object, so the completion side can
 * fetch that object once and drop it.
 */
using System;
using System.Collections;

namespace ElveRo.CALLAREL.NorviLix.ClientsServerComm
{
	public class DelegateList
	{
		public void AddDelegate(IAsyncResult iIAsyncResult, Object iObject)
		{
			mDelegates.Add(iIAsyncResult, iObject);
		}

		public Object GetAndRemoveDelegate(IAsyncResult iIAsyncResult)
		{
			Object o = mDelegates[iIAsyncResult];
			if (o != null)
				mDelegates.Remove(iIAsyncResult);

			return o;
		}

		private Hashtable mDelegates = new Hashtable();
	}
}
