/*
 * Wraps one client connection to a master process and tracks its connection id. The id is 0 until
 * PcdComOpen stores the id returned by an init request, and it is set back to 0 by PcdComClose.
 * Each read or write operation checks that the id is nonzero, then hands this object to a static
 * telegram helper. GetSerialPorts, GetUSBDevices, open and close build their own requests and send
 * them through the client's SendRequest. Each operation has a Begin/End pair: Begin packs the
 * arguments into an object array and queues a protected worker on the thread pool, and End waits
 * for the worker and unpacks the result. The static methods at the end forward number conversions
 * to PCDConv.
 */
using System;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces; 
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.NorviLix.PCDSystem;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm
{
    /// <summary>
    /// CALLARELMaster connection
    /// </summary>
    public class SBMasterConnection : ISBMasterConnection
    {
        #region local constants
        /// <summary>
        /// Marker value for a transaction with no time limit; being negative, it can't be confused
        /// with a real millisecond count, and nothing in this class reads it.
        /// </summary>
        public const int INFINIT_TRANSACTION_TIMEOUT = -1;
        /// <summary>
        /// Starting value of m_TransactionTimeout: 30000 ms, or 30 seconds per client/server
        /// transaction, until a caller assigns TransactionTimeout.
        /// </summary>
        public const int DEFAULT_TRANSACTION_TIMEOUT = 30000; //ms
        #endregion

        #region local variables
        /// <summary>
        /// Connection id taken from the init response in PcdComOpen; 0 means no open connection,
        /// and every open/closed guard in this class compares against 0.
        /// </summary>
        private int m_Pcdconn = 0; // CALLARELMaster connection id
        /// <summary>
        /// Client that sends every request and supplies the logger; it is assigned once in the
        /// constructor and used by every request path, including the telegram helpers, which
        /// receive this object.
        /// </summary>
        private ISBMasterClient_ConnectionIfc m_SBMasterClient = null;
        #endregion

        #region public accessors

        /// <summary>
        /// Returns true if connected to an CALLARELMaster
        /// </summary>
        public bool Connected
        {
            // True exactly while the stored id is nonzero, that is, after a successful PcdComOpen
            // and before a successful PcdComClose.
            get { return (0 != m_Pcdconn); }
        }

        //---------------------/ TransactionTimeout /--------------------
        private int m_TransactionTimeout = DEFAULT_TRANSACTION_TIMEOUT;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iISBMasterClient">reference to CALLARELMasterClient</param>
        public SBMasterConnection(ISBMasterClient_ConnectionIfc iISBMasterClient)
        {
            // Stores the reference as given, with no null check; a null client fails only on the
            // first Logger or SendRequest access.
            m_SBMasterClient = iISBMasterClient;
        }

        //---------------------/ SetPcdConn /--------------------
        protected void SetPcdConn(int iPcdConn)
        {
            // Writes under the same instance lock that PcdConn and TransactionTimeout take, so a
            // derived class can change the id while other threads read it through PcdConn.
            lock (this)
            { m_Pcdconn = iPcdConn; }
        }

        //---------------------/ SBMasterClient /--------------------
        /// <summary>
        /// Reference to SBMasterClient
        /// </summary>
        public ISBMasterClient_ConnectionIfc SBMasterClient
        {
            // Read-only access to the client; every request in this class goes through its
            // SendRequest with this connection as the first argument.
            get { return m_SBMasterClient; }
        }

        //---------------------/ PcdConn/--------------------
        /// <summary>
        /// connection id
        /// </summary>
        public int PcdConn
        {
            // Takes the instance lock so that a read on one thread sees an id written by
            // SetPcdConn on another; the guard at the top of each operation reads the id through
            // this property.
            get { lock (this) { return m_Pcdconn; } }
        }

        //---------------------/ TransactionTimeout/--------------------
        /// <summary>
        /// Total c/s transaction-timeout
        /// </summary>
        public int TransactionTimeout
        {
            // Read under the instance lock, paired with the locked setter below.
            get { lock (this) { return m_TransactionTimeout; } }
            // Stored as given with no range check, so any int is accepted, including
            // INFINIT_TRANSACTION_TIMEOUT.
            set { lock (this) { m_TransactionTimeout = value; } }
        }

        #region Serial connections

        //---------------------/ GetSerialPorts /--------------------
        /// <summary>
        /// List all valid serial ports
        /// </summary>
        /// <returns>an array of all serial port numbers</returns>
        public int[] GetSerialPorts()
        {
            // Logged at Debug level before anything is sent; the method name fills the {0}
            // placeholder.
            SBMasterClient.Logger.Log(LogMessageType.Debug, "{0} get serial ports", "GetSerialPorts");

            // RT_GET_IO_INFO uses connection id 0 and no initial payload, and this method has no
            // PcdConn guard, so it can run before PcdComOpen.
            IRequest req = new CRequest(RequestType.RT_GET_IO_INFO, 0, RequestFlags.NONE, null);

            // The builder writes its pushed fields into req, which is the same request object that
            // is sent below.
            CRequestBuilderEx reqbuilder = new CRequestBuilderEx(req);
            // Fields are pushed in order: the short 1, then the int selector 3 for serial ports.
            // GetUSBDevices uses the same layout with selector 4.
            reqbuilder.push((short)1);
            reqbuilder.push(3);  // serial ports
            // update() runs after the last push and before SendRequest, so the request already
            // holds both fields when it is sent.
            reqbuilder.update();

            // Blocks until the client returns the response; exceptions from SendRequest are not
            // caught here and reach the caller.
            IRequest rsp = SBMasterClient.SendRequest(this, req);
            int tmp = 0;
            int[] ports = null;

            // Values are popped in the order the response carries them, a leading int and then the
            // port array, so the pop order must match that layout.
            CRequestDecoderEx decoder = new CRequestDecoderEx(rsp);
            // The leading int is read only to move past it; the port count comes from the array
            // itself.
            decoder.pop(ref tmp);  // IoPortsLength ignored
            decoder.pop(ref ports);

            // Returns whatever array the decoder produced, with no null or length check.
            return ports;

        }

        //---------------------/ GetUSBDevices /--------------------
        /// <summary>
        /// List all usb devices with serial number and sbus address
        /// </summary>
        /// <returns>a dictionary of all serial numbers of connected usb sbus devices with sbus address</returns>
        public System.Collections.Generic.Dictionary<string, int> GetUSBDevices()
        {
            // Debug log with the method name as the {0} argument, as in GetSerialPorts.
            SBMasterClient.Logger.Log(LogMessageType.Debug, "{0} get usb devices", "GetUSBDevices");

            // Same request type as GetSerialPorts, with connection id 0 and no PcdConn guard.
            IRequest req = new CRequest(RequestType.RT_GET_IO_INFO, 0, RequestFlags.NONE, null);

            CRequestBuilderEx reqbuilder = new CRequestBuilderEx(req);
            reqbuilder.push((short)1);
            // Selector 4 asks for USB devices; the short 1 before it is the same as in
            // GetSerialPorts.
            reqbuilder.push(4);  // usb devices
            reqbuilder.update();

            // Synchronous send; any exception passes straight to the caller.
            IRequest rsp = SBMasterClient.SendRequest(this, req);
            int tmp = 0;
            int[] sbusaddr = null;
            string[] serialnbr = null;

            // The response carries a leading int, then the address array, then the serial-number
            // array, and the pops below follow that order.
            CRequestDecoderEx decoder = new CRequestDecoderEx(rsp);
            decoder.pop(ref tmp);  // IoPortsLength ignored
            decoder.pop(ref sbusaddr);
            decoder.pop(ref serialnbr);

            // Both arrays must be present and the same length so the loop can index them with one
            // counter; for example, 3 addresses and 2 serial numbers throw a PcdException with
            // SBU_RANGE_ERROR.
            if (sbusaddr == null || serialnbr == null || sbusaddr.Length != serialnbr.Length)
                throw new PcdException("GetUSBDevices", ErrorCode.SBU_RANGE_ERROR, "serialnumber and sbus-address lists don't match", "");

            // Capacity is set to the number of devices, since every serial number becomes one
            // entry.
            System.Collections.Generic.Dictionary<string, int> usbdevices = new System.Collections.Generic.Dictionary<string, int>(serialnbr.Length);
            // Pairs entries by position: serial numbers {"S1","S2"} with addresses {5,7} give S1→5
            // and S2→7. Dictionary.Add throws ArgumentException on a repeated serial number and
            // ArgumentNullException on a null one.
            for(int i = 0; i < serialnbr.Length; i++)
                usbdevices.Add(serialnbr[i], sbusaddr[i]);

            return usbdevices;

        }


        //---------------------/ PcdComOpenAsynch /--------------------
        protected void PcdComOpenAsynch(object state)
        {
            // Worker run on a thread-pool thread; state is the AAsyncResult built in
            // BeginPcdComOpen.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            // Self holds the connection passed to the AAsyncResult constructor, which is the
            // instance that called Begin.
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Indices 0 and 1 must match the array order in BeginPcdComOpen; the (int) unbox
                // works only because flags was boxed as an int there.
                conn.PcdComOpen((PcdOpenData)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1]);
            }
            catch (Exception ex)
            {
                // Every exception, including a bad cast, is captured here so it never escapes on
                // the pool thread.
                e = ex;
            }
            // CallCB runs on both paths: with null after success, or with the captured exception
            // after a failure.
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdComOpen /--------------------
        /// <summary>
        /// open pcd connection
        /// </summary>
        /// <param name="pcdopendata">connection open data</param>
        /// <param name="flags">open flags</param>
        public void PcdComOpen(PcdOpenData pcdopendata, int flags)
        {
            // The response from SendRequest is kept only to read the id it assigns.
            IRequest rsp;

            // Opening while an id is stored throws; without this guard the first connection's id
            // would be overwritten and lost.
            if (PcdConn != 0)
                throw new PcdException("PcdComOpen", ErrorCode.SBU_PCD_IS_ALREADY_CONNECTED, "Connection already open", "");

            // Flags are logged in hex; for example, 26 prints as 1A.
            SBMasterClient.Logger.Log(LogMessageType.Debug, "{0} flags={1:X}", "PcdComOpen", flags);

            // The init request uses connection id 0 because none exists yet; the int flags are
            // cast to RequestFlags, and the payload is the serialized open data.
            rsp = SBMasterClient.SendRequest(this,
                  new CRequest(RequestType.RT_INIT,
                               0,
                               (RequestFlags)flags,
                               pcdopendata.ToByteArray()));

            // From here on Connected is true and the guarded operations are allowed; if
            // SendRequest threw, this line is not reached and the id stays 0.
            m_Pcdconn = rsp.PcdConn;
        }
        //---------------------/ PcdComOpenAsynch /--------------------
        public IAsyncResult BeginPcdComOpen(PcdOpenData pcdopendata, int flags, AsyncCallback callback, object state)
        {
            // This order sets the indices that PcdComOpenAsynch reads: [0] is the open data and
            // [1] is the flags.
            object[] parms = { pcdopendata, flags };
            // The async result carries this connection, the arguments, the caller's callback and
            // its state.
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            // Queues the worker and returns at once; the init request runs later on a pool thread.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdComOpenAsynch), asyncRes);
            // The caller must pass this same object to EndPcdComOpen.
            return asyncRes;
        }
        public void EndPcdComOpen(IAsyncResult asyncResult)
        {
            // The cast needs the object returned by a Begin method of this class; any other
            // IAsyncResult raises InvalidCastException.
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            // The using block disposes the async result whether End returns normally or throws.
            using (asyncRes)
            {
                // Blocks the caller until the worker has finished and signalled.
                asyncRes.AsyncWaitHandle.WaitOne();
                // HandleFailed runs only after the wait, so the worker has already handed its
                // captured exception to CallCB.
                asyncRes.HandleFailed();
            }
        }

        //---------------------/ PcdComCloseAsynch /--------------------
        protected void PcdComCloseAsynch(object state)
        {
            // Same worker shape as PcdComOpenAsynch, for closing the connection.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Index 0 holds the flags boxed as int in BeginPcdComClose.
                conn.PcdComClose((int)((object[])asyncRes.Parameters)[0]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            // Hands completion, and any captured exception, to the async result.
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdComClose /--------------------
        /// <summary>
        /// close connection with CALLARELMaster
        /// </summary>
        /// <param name="flags">close flags</param>
        public void PcdComClose(int flags)
        {
            // The response is not inspected; only whether SendRequest returns or throws matters.
            IRequest rsp;
            IRequest req;

            // Closing with no open id throws, and so does a second close after a successful one,
            // because the id is 0 by then.
            if (PcdConn == 0)
                throw new PcdException("PcdComClose", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Logs the id in decimal and the flags in hex.
            SBMasterClient.Logger.Log(LogMessageType.Debug, "{0} pcdconn={1} flags={2:X}", "PcdComClose", PcdConn, flags);

            // RT_EXIT carries the current id and an empty payload rather than null.
            req = new CRequest(RequestType.RT_EXIT, PcdConn, (RequestFlags)flags, new byte[0]);

            rsp = SBMasterClient.SendRequest(this, req);
            // The id is reset only after SendRequest returns; if the send throws, the id is kept
            // and Connected stays true.
            m_Pcdconn = 0;
        }
        //---------------------/ PcdComCloseAsynch /--------------------
        public IAsyncResult BeginPcdComClose(int flags, AsyncCallback callback, object state)
        {
            // The single argument sits at index 0, where PcdComCloseAsynch reads it.
            object[] parms = { flags };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            // Runs PcdComClose on a pool thread; Begin itself does not check whether the
            // connection is open.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdComCloseAsynch), asyncRes);
            return asyncRes;
        }
        public void EndPcdComClose(IAsyncResult asyncResult)
        {
            // Same wait-then-handle sequence as EndPcdComOpen, with no result to return.
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                // Waits for the worker before handling any failure.
                asyncRes.AsyncWaitHandle.WaitOne();
                asyncRes.HandleFailed();
            }
        }
        #endregion Serial Connections


        #region Status

        //---------------------/ PcdRdStatusAsynch /--------------------
        protected void PcdRdStatusAsynch(object state)
        {
            // Worker for PcdRdStatus; its return value travels back through asyncRes.Result.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // The PCDStatus is boxed into Result here and unboxed in EndPcdRdStatus.
                asyncRes.Result = conn.PcdRdStatus((int)((object[])asyncRes.Parameters)[0]);
            }
            catch (Exception ex)
            {
                // A closed-connection PcdException from PcdRdStatus lands here too and goes to
                // CallCB.
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdStatus /--------------------
        /// <summary>
        /// Read status of connected cpu
        /// </summary>
        /// <param name="cpu">logical cpu number of connected cpu</param>
        /// <returns>cpu status</returns>
        public PCDStatus PcdRdStatus(int cpu)
        {
            // Closed-connection guard, the same one used by each read and write operation below.
            if (PcdConn == 0)
                throw new PcdException("PcdRdStatus", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Passes this connection, so the helper can reach the client and the current id.
            return PcdStatus_Telegrams.PcdRdStatus(this, cpu);
        }
        public IAsyncResult BeginPcdRdStatus(int cpu, AsyncCallback callback, object state)
        {
            // cpu is at index 0, matching the unbox in PcdRdStatusAsynch.
            object[] parms = { cpu };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdStatusAsynch), asyncRes);
            return asyncRes;
        }
        public PCDStatus EndPcdRdStatus(IAsyncResult asyncResult)
        {
            // Starts at 0 and is overwritten by the unboxed result before it is returned.
            PCDStatus res = 0;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // HandleFailed comes before the unbox here, so the cast is reached only after
                // failure handling.
                asyncRes.HandleFailed();
                // The unbox needs Result to hold a boxed PCDStatus, which the worker stores after
                // a successful read.
                res = (PCDStatus)asyncRes.Result;
            }
            return res;
        }

        //---------------------/ PcdRdVersionAsynch /--------------------
        protected void PcdRdVersionAsynch(object state)
        {
            // Worker for PcdRdVersion; no arguments are unpacked.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // The version string, or null if the helper returns null, is stored for
                // EndPcdRdVersion.
                asyncRes.Result = conn.PcdRdVersion();
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdVersion /--------------------
        /// <summary>
        /// Read version of connected cpu
        /// </summary>
        /// <returns>firmware version</returns>
        public string PcdRdVersion()
        {
            // Reading the version also requires an open connection.
            if (PcdConn == 0)
                throw new PcdException("PcdRdVersion", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Delegates the telegram exchange to the status helper.
            return PcdStatus_Telegrams.PcdRdVersion(this);
        }
        public IAsyncResult BeginPcdRdVersion(AsyncCallback callback, object state)
        {
            // An empty but non-null array is passed, since the version read takes no arguments.
            object[] parms = {  };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdVersionAsynch), asyncRes);
            return asyncRes;
        }
        public string EndPcdRdVersion(IAsyncResult asyncResult)
        {
            // Stays null if the worker stored no result.
            string res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // The cast runs before HandleFailed; a null Result casts to a null string without
                // error.
                res = (string)asyncRes.Result;
                asyncRes.HandleFailed();
            }
            return res;
        }

        #endregion Status


        #region PCDRTC

        //---------------------/ PcdWrRTCAsynch /--------------------
        protected void PcdWrRTCAsynch(object state)
        {
            // Worker for PcdWrRTC, with no result to store.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // The (char) unbox works because BeginPcdWrRTC boxes a char; a value boxed as int
                // at index 0 would throw InvalidCastException, which would be caught below.
                conn.PcdWrRTC((char)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (int[])((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }
        //---------------------/ PcdWrRTC /--------------------
        /// <summary>
        /// Write realtime values to connected cpu
        /// </summary>
        /// <param name="type">register type (F, T, C)</param>
        /// <param name="address">start address</param>
        /// <param name="values">value-array</param>
        public void PcdWrRTC(char type, int address, int[] values)
        {
            // Writes are refused while no connection id is stored.
            if (PcdConn == 0)
                throw new PcdException("PcdWrRTC", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // The helper receives the register type, start address and value array unchanged.
            PCDRTC_Telegrams.PcdWrRTC(this, type, address, values);
        }
        public IAsyncResult BeginPcdWrRTC(char type, int address, int[] values, AsyncCallback callback, object state)
        {
            // Order [type, address, values] must match the casts in PcdWrRTCAsynch; the array is
            // stored by reference.
            object[] parms = { type, address, values };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdWrRTCAsynch), asyncRes);
            return asyncRes;
        }
        public void EndPcdWrRTC(IAsyncResult asyncResult)
        {
            // Waits for the write to finish and then handles any failure; nothing is returned.
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                asyncRes.HandleFailed();
            }
        }

        //---------------------/ PcdRdRTCAsynch /--------------------
        protected void PcdRdRTCAsynch(object state)
        {
            // Worker for PcdRdRTC.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Indices 0 to 2 are the register type (char), start address and count (both int),
                // in Begin's order.
                asyncRes.Result = conn.PcdRdRTC((char)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (int)((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdRTC /--------------------
        /// <summary>
        /// read realtime values from connected cpu
        /// </summary>
        /// <param name="type">register type (F, T, C)</param>
        /// <param name="address">start address</param>
        /// <param name="nbr">number of values to read</param>
        /// <returns>array of values</returns>
        public int[] PcdRdRTC(char type, int address, int nbr)
        {
            // Read guard, the same as for the write.
            if (PcdConn == 0)
                throw new PcdException("PcdRdRTC", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // The returned array comes straight from the RTC helper.
            return PCDRTC_Telegrams.PcdRdRTC(this, type, address, nbr);
        }
        public IAsyncResult BeginPcdRdRTC(char type, int address, int nbr, AsyncCallback callback, object state)
        {
            // The count nbr is at index 2.
            object[] parms = { type, address, nbr };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdRTCAsynch), asyncRes);
            return asyncRes;
        }
        public int[] EndPcdRdRTC(IAsyncResult asyncResult)
        {
            // Null unless the worker stored an array.
            int[] res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // Read before HandleFailed; on failure Result was never set, so res is null at
                // this point.
                res = (int[])asyncRes.Result;
                asyncRes.HandleFailed();
            }
            return res;
        }
        #endregion


        #region PCDIOF

        //---------------------/ PcdWrOFAsynch /--------------------
        protected void PcdWrOFAsynch(object state)
        {
            // Worker for PcdWrOF.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // The worker receives the caller's BitArray instance itself, since the object
                // array holds a reference, so changes made to it after Begin returns can reach the
                // write.
                conn.PcdWrOF((char)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (System.Collections.BitArray)((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }
        //---------------------/ PcdWrOF /--------------------
        /// <summary>
        /// write flags to connected cpu
        /// </summary>
        /// <param name="type">flag exchange area type</param>
        /// <param name="address">start address</param>
        /// <param name="values">bit array</param>
        public void PcdWrOF(char type, int address, System.Collections.BitArray values)
        {
            // Flag writes need an open connection.
            if (PcdConn == 0)
                throw new PcdException("PcdWrOF", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // The flag helper takes the area type, start address and bits as given.
            PCDIOF_Telegrams.PcdWrOF(this, type, address, values);
        }
        public IAsyncResult BeginPcdWrOF(char type, int address, System.Collections.BitArray values, AsyncCallback callback, object state)
        {
            // The same [char, int, reference] layout as the RTC write.
            object[] parms = { type, address, values };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdWrOFAsynch), asyncRes);
            return asyncRes;
        }
        /// <summary>
        /// No result: End only waits and handles any failure.
        /// </summary>
        public void EndPcdWrOF(IAsyncResult asyncResult)
        {
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                asyncRes.HandleFailed();
            }
        }

        //---------------------/ PcdRdIOFAsynch /--------------------
        protected void PcdRdIOFAsynch(object state)
        {
            // Worker for PcdRdIOF.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Unpacks type, start address and flag count, and stores the returned BitArray.
                asyncRes.Result = conn.PcdRdIOF((char)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (int)((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdIOF /--------------------
        /// <summary>
        /// read flags from connected cpu
        /// </summary>
        /// <param name="type">flag exchange area type</param>
        /// <param name="address">start address</param>
        /// <param name="nbr">number of flags</param>
        /// <returns>bit array of flags</returns>
        public System.Collections.BitArray PcdRdIOF(char type, int address, int nbr)
        {
            // Closed-connection guard for flag reads.
            if (PcdConn == 0)
                throw new PcdException("PcdRdIOF", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // The helper builds and returns the BitArray of read flags.
            return PCDIOF_Telegrams.PcdRdIOF(this, type, address, nbr);
        }
        public IAsyncResult BeginPcdRdIOF(char type, int address, int nbr, AsyncCallback callback, object state)
        {
            // Index 2 is the number of flags to read.
            object[] parms = { type, address, nbr };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdIOFAsynch), asyncRes);
            return asyncRes;
        }
        public System.Collections.BitArray EndPcdRdIOF(IAsyncResult asyncResult)
        {
            System.Collections.BitArray res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // A reference cast; a null Result gives null.
                res = (System.Collections.BitArray)asyncRes.Result;
                asyncRes.HandleFailed();
            }
            return res;
        }
        #endregion


        #region PCDClock

        //---------------------/ PcdWrClockAsynch /--------------------
        protected void PcdWrClockAsynch(object state)
        {
            // Worker for PcdWrClock.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Index 0 holds the PcdClock object passed to Begin.
                conn.PcdWrClock((PcdClock)((object[])asyncRes.Parameters)[0]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdWrClock /--------------------
        /// <summary>
        /// write time of day to connected cpu
        /// </summary>
        /// <param name="clock">time of day</param>
        public void PcdWrClock(PcdClock clock)
        {
            // Setting the clock needs an open connection.
            if (PcdConn == 0)
                throw new PcdException("PcdWrClock", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Delegates to the clock telegram helper.
            PcdClock_Telegrams.PcdWrClock(this, clock);
        }
        public IAsyncResult BeginPcdWrClock(PcdClock clock, AsyncCallback callback, object state)
        {
            // The single parameter is the clock value.
            object[] parms = { clock };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdWrClockAsynch), asyncRes);
            return asyncRes;
        }
        public void EndPcdWrClock(IAsyncResult asyncResult)
        {
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                asyncRes.HandleFailed();
            }
        }

        //---------------------/ PcdRdClockAsynch /--------------------
        protected void PcdRdClockAsynch(object state)
        {
            // Worker for PcdRdClock.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Stores the PcdClock read from the connected cpu.
                asyncRes.Result = conn.PcdRdClock();
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdClock /--------------------
        /// <summary>
        /// read time of day from connected cpu
        /// </summary>
        /// <returns>connected cpu time of day</returns>
        public PcdClock PcdRdClock()
        {
            // Clock read guard.
            if (PcdConn == 0)
                throw new PcdException("PcdRdClock", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Returns the helper's result directly.
            return PcdClock_Telegrams.PcdRdClock(this);
        }
        public IAsyncResult BeginPcdRdClock(AsyncCallback callback, object state)
        {
            // No arguments; the empty array keeps Parameters non-null.
            object[] parms = { };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdClockAsynch), asyncRes);
            return asyncRes;
        }
        public PcdClock EndPcdRdClock(IAsyncResult asyncResult)
        {
            // PcdClock is a reference type here, initialised to null.
            PcdClock res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // Cast before HandleFailed, as in the other reading End methods.
                res = (PcdClock)asyncRes.Result;
                asyncRes.HandleFailed();
            }
            return res;
        }
        #endregion 

        #region PCDText

        //---------------------/ PcdWrTextCharAsynch /--------------------
        protected void PcdWrTextCharAsynch(object state)
        {
            // Worker for PcdWrTextChar.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Block number and offset are boxed ints, and the text is a byte[] reference.
                conn.PcdWrTextChar((int)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (byte[])((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }
        //---------------------/ PcdWrTextChar /--------------------
        /// <summary>
        /// write character-text to connected cpu
        /// </summary>
        /// <param name="number">text block number</param>
        /// <param name="offset">start element</param>
        /// <param name="text">text as byte array</param>
        public void PcdWrTextChar(int number, int offset, byte[] text)
        {
            // Text writes need an open connection.
            if (PcdConn == 0)
                throw new PcdException("PcdWrTextChar", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // The text goes to the helper as raw bytes; no encoding happens in this class.
            PcdText_Telegrams.PcdWrTextChar(this, number, offset, text);
        }
        public IAsyncResult BeginPcdWrTextChar(int number, int offset, byte[] text, AsyncCallback callback, object state)
        {
            // Order [number, offset, text] matches PcdWrTextCharAsynch.
            object[] parms = { number, offset, text };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdWrTextCharAsynch), asyncRes);
            return asyncRes;
        }
        public void EndPcdWrTextChar(IAsyncResult asyncResult)
        {
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                asyncRes.HandleFailed();
            }
        }

        //---------------------/ PcdRdTextCharAsynch /--------------------
        protected void PcdRdTextCharAsynch(object state)
        {
            // Worker for PcdRdTextChar.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Unpacks block number, start element and character count.
                asyncRes.Result = conn.PcdRdTextChar((int)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (int)((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdTextChar /--------------------
        /// <summary>
        /// read character-text from connected cpu
        /// </summary>
        /// <param name="number">text block number</param>
        /// <param name="offset">start element</param>
        /// <param name="nchars">number of elements to read</param>
        /// <returns>text as a byte array</returns>
        public byte[] PcdRdTextChar(int number, int offset, int nchars)
        {
            // Guard for text reads.
            if (PcdConn == 0)
                throw new PcdException("PcdRdTextChar", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Returns the bytes produced by the text helper.
            return PcdText_Telegrams.PcdRdTextChar(this, number, offset, nchars);
        }
        public IAsyncResult BeginPcdRdTextChar(int number, int offset, int nchars, AsyncCallback callback, object state)
        {
            // nchars at index 2 is the element count.
            object[] parms = { number, offset, nchars };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdTextCharAsynch), asyncRes);
            return asyncRes;
        }
        public byte[] EndPcdRdTextChar(IAsyncResult asyncResult)
        {
            byte[] res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // Null if the worker stored no result.
                res = (byte[])asyncRes.Result;
                asyncRes.HandleFailed();
            }
            return res;
        }

        //---------------------/ PcdWrDBItemAsynch /--------------------
        protected void PcdWrDBItemAsynch(object state)
        {
            // Worker for PcdWrDBItem.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Block number, start item and an int[] of values, in Begin's order.
                conn.PcdWrDBItem((int)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (int[])((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }
        //---------------------/ PcdWrDBItem /--------------------
        /// <summary>
        /// write integer-text to connected cpu
        /// </summary>
        /// <param name="number">text block number</param>
        /// <param name="item">start item</param>
        /// <param name="values">value-array</param>
        public void PcdWrDBItem(int number, int item, int[] values)
        {
            // Integer-text writes need an open connection.
            if (PcdConn == 0)
                throw new PcdException("PcdWrDBItem", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Uses the same text helper class as the character-text calls.
            PcdText_Telegrams.PcdWrDBItem(this, number, item, values);
        }
        public IAsyncResult BeginPcdWrDBItem(int number, int item, int[] values, AsyncCallback callback, object state)
        {
            // values is stored by reference, like the other array arguments.
            object[] parms = { number, item, values };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdWrDBItemAsynch), asyncRes);
            return asyncRes;
        }
        public void EndPcdWrDBItem(IAsyncResult asyncResult)
        {
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                asyncRes.HandleFailed();
            }
        }

        //---------------------/ PcdRdDBItemAsynch /--------------------
        protected void PcdRdDBItemAsynch(object state)
        {
            // Worker for PcdRdDBItem.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Unpacks number, start item and element count.
                asyncRes.Result = conn.PcdRdDBItem((int)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (int)((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdDBItem /--------------------
        /// <summary>
        /// read integer-text from connected cpu
        /// </summary>
        /// <param name="number">text block number</param>
        /// <param name="item">start item</param>
        /// <param name="nelements">number of elements to read</param>
        /// <returns>value-array</returns>
        public int[] PcdRdDBItem(int number, int item, int nelements)
        {
            // Guard for integer-text reads.
            if (PcdConn == 0)
                throw new PcdException("PcdRdDBItem", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // Returns the value array from the helper.
            return PcdText_Telegrams.PcdRdDBItem(this, number, item, nelements);
        }
        public IAsyncResult BeginPcdRdDBItem(int number, int item, int nelements, AsyncCallback callback, object state)
        {
            // nelements is at index 2.
            object[] parms = { number, item, nelements };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdDBItemAsynch), asyncRes);
            return asyncRes;
        }
        public int[] EndPcdRdDBItem(IAsyncResult asyncResult)
        {
            int[] res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // Cast before HandleFailed.
                res = (int[])asyncRes.Result;
                asyncRes.HandleFailed();
            }
            return res;
        }

        //---------------------/ PcdRdBlockSizeAsynch /--------------------
        protected void PcdRdBlockSizeAsynch(object state)
        {
            // Worker for PcdRdBlockSize.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // blockType is unboxed as char, so Begin must box a char at index 0.
                asyncRes.Result = conn.PcdRdBlockSize((char)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (int)((object[])asyncRes.Parameters)[2]);
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdRdBlockSize /--------------------
        /// <summary>
        /// read the size of a char-text or id-text block from connected cpu
        /// </summary>
        /// <param name="blockType">flag exchange area type ('C' or 'I')</param>
        /// <param name="blockNumber">text block number</param>
        /// <param name="elements">number of series</param>
        /// <returns>value-array</returns>
        public int[] PcdRdBlockSize(char blockType, int blockNumber, int elements)
        {
            // Guard for block-size reads.
            if (PcdConn == 0)
                throw new PcdException("PcdRdBlockSize", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // The helper returns one int per requested element.
            return PcdText_Telegrams.PcdRdBlockSize(this, blockType, blockNumber, elements);
        }
        public IAsyncResult BeginPcdRdBlockSize(char blockType, int blockNumber, int elements, AsyncCallback callback, object state)
        {
            // Order [blockType, blockNumber, elements] matches the worker's casts.
            object[] parms = { blockType, blockNumber, elements };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdRdBlockSizeAsynch), asyncRes);
            return asyncRes;
        }
        public int[] EndPcdRdBlockSize(IAsyncResult asyncResult)
        {
            int[] res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // Null if no result was stored.
                res = (int[])asyncRes.Result;
                asyncRes.HandleFailed();
            }
            return res;
        }
        #endregion


        #region PCDWebServer

        //---------------------/ PcdWebServerAsynch /--------------------
        protected void PcdWebServerAsynch(object state)
        {
            // Worker for PcdWebServer, which also has two out values to carry back.
            Exception e = null;
            AAsyncResult asyncRes = (AAsyncResult)state;
            SBMasterConnection conn = (SBMasterConnection)asyncRes.Self;
            try
            {
                // Out arguments can't cross the thread-pool call, so they are received into locals
                // here.
                int AidNumber, ApackN;
                asyncRes.Result = conn.PcdWebServer((int)((object[])asyncRes.Parameters)[0], (int)((object[])asyncRes.Parameters)[1], (byte[])((object[])asyncRes.Parameters)[2], out AidNumber, out ApackN);
                // Stores the two out values as [AidNumber, ApackN], the order EndPcdWebServer
                // reads them in; this line is skipped if the call throws.
                asyncRes.OutParameters = new object[2] { AidNumber, ApackN };
            }
            catch (Exception ex)
            {
                e = ex;
            }
            asyncRes.CallCB(e);
        }

        //---------------------/ PcdWebServer /--------------------
        /// <summary>
        /// transfer data to connected cpu using WebServer protocol
        /// </summary>
        /// <param name="RidNumber">The parameter RidNumber contains the RID file number.</param>
        /// <param name="PackN">parameter is the packet number</param>
        /// <param name="SrcData">data</param>
        /// <param name="AidNumber">returns AidNumber of WebServer</param>
        /// <param name="ApackN">returns PackN of WebServer</param>
        /// <returns>Data that is sent back from the web server</returns>
        public byte[] PcdWebServer(int RidNumber, int PackN, byte[] SrcData, out int AidNumber, out int ApackN)
        {
            // Web-server transfers need an open connection.
            if (PcdConn == 0)
                throw new PcdException("PcdWebServer", ErrorCode.SBU_PCD_IS_NOT_CONNECTED, "Connection closed", "");

            // The helper fills both out parameters and returns the reply data.
            return PCDWebServer_Telegrams.PcdWebServer(this, RidNumber, PackN, SrcData, out AidNumber, out ApackN);
        }
        public IAsyncResult BeginPcdWebServer(int RidNumber, int PackN, byte[] SrcData, out int AidNumber, out int ApackN, AsyncCallback callback, object state)
        {
            // Out parameters must be assigned before returning, so both are set to 0; the real
            // values come only from EndPcdWebServer.
            AidNumber = ApackN = 0;
            // Only the three input arguments are queued; the out values travel back through
            // OutParameters.
            object[] parms = { RidNumber, PackN, SrcData };
            AAsyncResult asyncRes = new AAsyncResult(this, parms, callback, state);
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(PcdWebServerAsynch), asyncRes);
            return asyncRes;
        }
        public byte[] EndPcdWebServer(out int AidNumber, out int ApackN, IAsyncResult asyncResult)
        {
            byte[] res = null;
            AAsyncResult asyncRes = (AAsyncResult)asyncResult;
            using (asyncRes)
            {
                asyncRes.AsyncWaitHandle.WaitOne();
                // Cast before HandleFailed; null if the worker stored nothing.
                res = (byte[])asyncRes.Result;
                // The out parameters are set to 0 first so they have a value even when the call
                // failed.
                AidNumber = 0;
                ApackN = 0;
                // OutParameters is read only when no failure was recorded, because on failure the
                // worker never set it.
                if (asyncRes.Failer == null)
                {
                    AidNumber = (int)((object[])asyncRes.OutParameters)[0];
                    ApackN = (int)((object[])asyncRes.OutParameters)[1];
                }
                // Runs after the out values are assigned, so they are already set if HandleFailed
                // throws.
                asyncRes.HandleFailed();
            }
            return res;
        }

        #endregion

        #region PCDConv

        //---------------------/ PcdAToFFP /--------------------
        /// <summary>
        /// convert sring to ffp
        /// </summary>
        /// <param name="nbr">string</param>
        /// <param name="status">result</param>
        /// <returns>ffp value</returns>
        static public uint PcdAToFFP(string nbr, out int status)
        {
            // Static forwarder to PCDConv; status receives PCDConv's result code unchanged.
            return PCDConv.PcdAToFFP(nbr, out status);
        }

        //---------------------/ PcdFFPToA /--------------------
        /// <summary>
        /// convert from fast-floating-point value to string
        /// </summary>
        /// <param name="ffp">ffp value</param>
        /// <returns>string</returns>
        static public string PcdFFPToA(uint ffp)
        {
            // Forwards the FFP-to-string conversion unchanged.
            return PCDConv.PcdFFPToA(ffp);
        }

        //---------------------/ PcdFFPToIEEE /--------------------
        /// <summary>
        /// Convert FFP to IEEE float
        /// </summary>
        /// <param name="ffp">ffp value</param>
        /// <returns>IEEE float max 7 digit</returns>
        static public float PcdFFPToIEEE(uint ffp)
        {
            // Forwards to PCDConv and returns its float.
            return PCDConv.PcdFFPToIEEE(ffp);
        }

        //---------------------/ PcdIEEEToFFP /--------------------
        /// <summary>
        /// Convert IEEE float to FFP
        /// </summary>
        /// <param name="f">IEEE float"</param>
        /// <returns>fast-floating-point value</returns>
        static public uint PcdIEEEToFFP(float f)
        {
            // Forwards the float-to-FFP conversion to PCDConv.
            return PCDConv.PcdIEEEToFFP(f);
        }
        #endregion
    }
}
