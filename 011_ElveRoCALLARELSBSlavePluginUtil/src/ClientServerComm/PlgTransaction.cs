/*
 * Holds one pending request's state: the opaque protocol data needed to answer it, its expiry
 * time, an optional wait handle and, once the host replies, the answer. Pending and Expired are
 * not stored but computed on each read from the answer and the clock.
 */
using System;
using System.Threading;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlave_PluginUtil.ClientServerComm
{
	public class PlgTransaction : ITransaction
	{
        #region private members
        IRequest mAnswer;
        ManualResetEvent mEvent;
        object mProtocolData;
        DateTime mExpireTime;
        #endregion

        #region constructors 
        // start definition constructor
        /// <summary>
        /// standard constructor
        /// </summary>
        public PlgTransaction(ManualResetEvent iEvent, object iProtocolData, DateTime iExpireTime)
        {
            mEvent        = iEvent;
            mProtocolData = iProtocolData;
            mExpireTime   = iExpireTime;
        }
        // end definition constructor

        // start definition constructor
        /// <summary>
        /// constructor for a transaction without protocol data which expires at once.
        /// </summary>
        public PlgTransaction(ManualResetEvent iEvent) : this(iEvent, null, DateTime.Now) {}
        // end definition constructor

        #endregion

        # region public properties

        /// <summary>
        /// public property to access IRequest member
        /// </summary>
        public IRequest Answer
        {
         get {return mAnswer;}
         // Setting a non-null answer turns Pending false; setting null makes the transaction
         // pending again.
         set {mAnswer = value; }
        }

        /// <summary>
        /// public property to access the protocol data
        /// </summary>
        public object ProtocolData
        {
            get {return mProtocolData;}
        }

        /// <summary>
        /// ManualResetEvent event which is set in the case of an anwser is 
        /// given by ClientSerber.
        /// </summary>
        public ManualResetEvent Event
        {
            // May be null; the comm manager creates its transactions without an event.
            get { return mEvent; }
        }

        public bool Expired
        {
            // Compared with the local clock on each read and strictly later, so a transaction
            // created at time T with a 500 ms timeout becomes expired just after T plus 500 ms,
            // and one from the single-argument constructor right after its creation moment.
            get { return DateTime.Now > mExpireTime; }
        }

        /// <summary>
        /// read only property set by inner logic if it is pending (Answer is null) false otherwise
        /// </summary>
        public bool Pending
        {
          get { return (null == mAnswer); }
        }
        #endregion
	}
}
