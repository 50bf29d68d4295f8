/*
 * Wraps a port supplied by a subclass and a DK3964StateMachine behind one public connection. Open
 * opens the port, builds the state machine on it, applies any protocol settings given earlier and
 * forwards its callbacks to DataEvent, tagged with an EventType. Send passes data straight to the
 * state machine. Close detaches and disposes the state machine, then closes the port and reports
 * the result through CloseEvent.
 */
using System;

namespace ElveRo.LibDK3964
{
    #region Delegates

    /// <summary>
    /// Data event handler
    /// </summary>
    public delegate void DataEventHandler(EventType type, Object obj);

    public delegate bool OpenEventHandler(EventType type, String msg);

    public delegate bool CloseEventHandler(EventType type, String msg);

    public delegate void DKDataEventHandler(Byte[] data);

    public delegate void DKErrorEventHandler(String msg);

    public delegate void DKProgressEventHandler(String msg);

    public delegate void LogMessageHandler(CALLAREL.Core.Interfaces.Logging.LogMessageType lmt, String msg, params object[] objs);

    #endregion

    #region Enums

    /// <summary>
    /// Event type
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Tags each DataEvent: Progress and Error carry a string message and Data carries the
        /// received byte array. Done is used by the open and close events.
        /// </summary>
        Progress = 0,
        Done = 1,
        Data = 2,
        Error = 3,
    }

    #endregion

    #region Public Classes

    /// <summary>
    /// DK Connection
    /// </summary>
    public abstract class DKConnection
    {
        #region Fields

        /// <summary>
        /// Null means the value was never set, so Open leaves the state machine's own default in
        /// place.
        /// </summary>
        private System.Nullable<Int32> setupAttemptCount;
        private System.Nullable<Int32> transAttemptCount;
        private System.Nullable<Int32> attemptDelayTime;
        private System.Nullable<Int32> charDelayTime;
        private DK3964StateMachine dkStateMachine;
        private IPort port;

        #endregion

        #region Delegate declarations

        public event DataEventHandler DataEvent;

        public event OpenEventHandler OpenEvent;

        public event CloseEventHandler CloseEvent;

        public event LogMessageHandler LogMessage;

        #endregion

        #region Properties

        /// <summary>
        /// Asks the subclass for its port on first access and caches it, so later calls return the
        /// same instance.
        /// </summary>
        internal IPort Port 
        {
            get 
            {
                if(port == null)
                {
                    port = GetPort();
                }

                return port;
            }
        }
        
        /// <summary>
        /// Reads the cached field rather than Port, so it is false until Open or Close has first
        /// fetched the port; it never creates the port itself.
        /// </summary>
        public Boolean IsOpen
        {
            get 
            {
                return port != null && port.IsOpen;
            }
        }

        public Boolean IsSendPossible
        {
            get
            {
                if (dkStateMachine == null)
                    return false;

                return dkStateMachine.IsSendPossible();
            }
        }

        public Int32 SetupAttemptCount
        {
            set { setupAttemptCount = value; }
        }

        public Int32 TransmissionAttemptCount
        {
            set { transAttemptCount = value; }
        }

        public Int32 AttemptDelayTime
        {
            set { attemptDelayTime = value; }
        }

        public Int32 CharDelayTime
        {
            set { charDelayTime = value; }
        }

        #endregion

        #region Public methodes

        /// <summary>
        /// Open the DK connection
        /// </summary>
        public void Open()
        {
            // Open Port
            Port.Open();

            // create state machine and open connection
            dkStateMachine = new DK3964StateMachine(this, port);

            // Only settings given through the setters are copied. Values set while the connection
            // is already open wait until the next Open.
            if (setupAttemptCount != null)
                dkStateMachine.SetupAttemptCount = (int)setupAttemptCount;

            if (transAttemptCount != null)
                dkStateMachine.TransmissionAttemptCount = (int)transAttemptCount;

            if (attemptDelayTime != null)
                dkStateMachine.AttemptDelayTime = (int)attemptDelayTime;

            if (charDelayTime != null)
                dkStateMachine.CharDelayTime = (int)charDelayTime;

            // Each state machine callback becomes a DataEvent, and Close removes these same
            // handlers.
            dkStateMachine.DataReceived += dkStateMachine_DataReceived;
            dkStateMachine.Error += dkStateMachine_Error;
            dkStateMachine.Progress += dkStateMachine_Progress;

            FireOpenEvent(EventType.Done, "Port opened");
        }

        /// <summary>
        /// Close the DK connection
        /// </summary>
        public void Close()
        {
            // clean up
            if (dkStateMachine != null)
            {
                // Handlers are removed before Dispose so the discarded state machine can no longer
                // raise DataEvent.
                dkStateMachine.DataReceived -= dkStateMachine_DataReceived;
                dkStateMachine.Error -= dkStateMachine_Error;
                dkStateMachine.Progress -= dkStateMachine_Progress;
                dkStateMachine.Dispose();
            }
            dkStateMachine = null;

            // Runs even when Open was never called, because Port then fetches the port from the
            // subclass. Any exception from fetching or closing is reported as an Error CloseEvent
            // instead of being thrown.
            try
            {
                // Close port
                Port.Close();
                FireCloseEvent(EventType.Done, "Port closed");
            }
            catch
            {
                FireCloseEvent(EventType.Error, "Error closing port");
            }
        }

        /// <summary>
        /// Send data
        /// </summary>
        /// <param name="data">data array</param>
        public void Send(Byte[] data)
        {
            // Needs a prior Open; before Open or after Close the state machine field is null and
            // this throws NullReferenceException.
            dkStateMachine.Send(data);
        }

        /// <summary>
        /// Progress, Error and Data callbacks from the state machine map one-to-one onto DataEvent
        /// with the matching EventType.
        /// </summary>
        private void dkStateMachine_Progress(string msg)
        {
            FireDataEvent(EventType.Progress, msg);
        }

        private void dkStateMachine_Error(string msg)
        {
            FireDataEvent(EventType.Error, msg);
        }

        private void dkStateMachine_DataReceived(byte[] data)
        {
            FireDataEvent(EventType.Data, data);
        }

        #endregion

        #region Protected methodes

        /// <summary>
        /// Event Handler caller
        /// </summary>
        /// <param name="type">event type</param>
        /// <param name="obj">content object</param>
        protected void FireDataEvent(EventType type, Object obj)
        {
            if (DataEvent != null)
                DataEvent(type, obj);
        }

        /// <summary>
        /// Event Handler caller
        /// </summary>
        /// <param name="type">event type</param>
        /// <returns>false if connection still pending</returns>
        protected Boolean FireOpenEvent(EventType type, String msg)
        {
            // Without a subscriber true is returned, the same as a handler reporting that the
            // connection is no longer pending.
            if (OpenEvent != null)
                return OpenEvent(type, msg);

            return true;
        }

        /// <summary>
        /// Event Handler caller
        /// </summary>
        /// <param name="type">event type</param>
        /// <param name="msg">content message</param>
        /// <returns>false if connection still pending</returns>
        protected Boolean FireCloseEvent(EventType type, String msg)
        {
            if (CloseEvent != null)
                return CloseEvent(type, msg);

            return true;
        }

        /// <summary>
        /// DKSerialPort uses this to report the bytes it sends; without a LogMessage subscriber the
        /// message is dropped.
        /// </summary>
        internal void Log(CALLAREL.Core.Interfaces.Logging.LogMessageType lmt, String msg, params object[] objs)
        {
            if (LogMessage != null)
                LogMessage(lmt, msg, objs);
        }

        /// <summary>
        /// Supplies the port for this connection. Port calls it only while its cached port is still
        /// null.
        /// </summary>
        internal abstract IPort GetPort();
        #endregion
    }
        #endregion
}
