/*
 * Wraps a native controller client, reached through ISCommClient_ConnectionIfc, in .NET methods
 * that throw instead of returning status codes. Each synchronous method checks the connection
 * handle m_Pcdconn and calls the matching SCommNativeClient method. Any result other than
 * ComNoError becomes an SCommException. PcdConnectChannel and PcdComOpen need the handle to be
 * zero and let the native call write the new handle into it. PcdComClose resets it after a
 * successful close, and all the read and write methods need it to be nonzero. Each Begin method
 * runs its synchronous twin through a delegate's BeginInvoke and records the delegate in
 * m_ActiveDelegates under the returned IAsyncResult, so the matching End method can look it up and
 * call EndInvoke; the static converters at the end only forward to PCDConv.
 */
using System;
using System.Collections;
using System.Text;

using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SCommUtil;
using ElveRo.CALLAREL.SCommUtil.Interfaces;
using ElveRo.CALLAREL.SCommUtil.Exceptions;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.NorviLix.Logging;

namespace ElveRo.CALLAREL.SCommDLL
{
    /// <summary>
    /// SCommConnection provides a dotNet wrapper around the win32 calls to the SComm.dll
    /// asynchronous calls are controlled via delegates
    /// exceptions should be thrown rather than returning status, hence the SCommException class
    /// </summary>
    public class SCommConnection
    {
        /// <summary>
        /// Each delegate type has the same signature as one synchronous method below, so a Begin
        /// method can wrap that method and start it with BeginInvoke on a thread-pool thread; ref
        /// and out parameters reappear on EndInvoke, which is how the End methods hand back updated
        /// open data and web-server outputs.
        /// </summary>
        protected delegate void DPcdConnectChannel(ref SCommPcdOpenData ioOpenData, uint wFlags, IntPtr hCallbackWnd);
        protected delegate void DPcdComOpen(ref SCommPcdOpenData ioOpenData, uint wFlags, IntPtr hCallbackWnd);
        protected delegate void DPcdComClose(uint wFlags, IntPtr hCallbackWnd);
        protected delegate SCommPCDStatus DPcdRdStatus(int cpu);
        protected delegate string DPcdRdVersion();
        protected delegate void DPcdWrRTC(char type, int address, int[] values);
        protected delegate int[] DPcdRdRTC(char type, int address, int nbr);
        protected delegate void DPcdWrOF(char type, int address, BitArray values);
        protected delegate BitArray DPcdRdIOF(char type, int address, int nbr);
        protected delegate void DPcdWrClock(SCommPcdClock clock);
        protected delegate SCommPcdClock DPcdRdClock();
        protected delegate void DPcdWrTextChar(int number, int offset, byte[] text);
        protected delegate byte[] DPcdRdTextChar(int number, int offset, int nchars);
        protected delegate void DPcdWrDBItem(int number, int item, int[] values);
        protected delegate int[] DPcdRdDBItem(int number, int item, int nelements);
        protected delegate int[]  DPcdRdBlockSize( char blockType,  int blockNumber,  int elements);
        /// <summary>
        /// The two out parameters are only meaningful after EndInvoke, because the call they
        /// describe has not finished when BeginInvoke returns.
        /// </summary>
        protected delegate byte[] DPcdWebServer(int RidNumber, int PackN, byte[] SrcData, out int AidNumber, out int ApackN);

        /// <summary>
        /// Connection handle written by the native open call through a ref argument; zero means no
        /// connection, and every read or write method refuses to run while it is zero.
        /// </summary>
        private int m_Pcdconn;
        /// <summary>
        /// Supplies both the logger and the native client; every controller operation goes through
        /// its SCommNativeClient, and the only native state this class keeps is the handle.
        /// </summary>
        ISCommClient_ConnectionIfc m_SCommClient;
        /// <summary>
        /// Maps each IAsyncResult returned by a Begin method to the delegate that produced it, so
        /// the matching End method can fetch that delegate and call EndInvoke on it; every Begin
        /// and End method locks on this list while touching it.
        /// </summary>
        DelegateList m_ActiveDelegates;


        /// <summary>
        /// True while a handle is held; this reads the field directly, without the lock that
        /// PcdConn takes.
        /// </summary>
        public bool Connected
        {
            get
            {
                return (0 != m_Pcdconn);
            }
        }

        /// <summary>
        /// Stores the client without checking it, and opens nothing, so the handle starts at zero;
        /// a null client only shows up as an exception when an operation first reaches it.
        /// </summary>
        public SCommConnection(ISCommClient_ConnectionIfc iISCommClient)
        {
            m_SCommClient = iISCommClient;
            m_ActiveDelegates = new DelegateList();
        }
        public int PcdConn
        {
            get
            {
                // Reads the handle under a lock on this instance; the synchronous methods use this
                // property for their open or closed check.
                lock(this)
                {
                    return m_Pcdconn;
                }
            }
        }

        /// <summary>
        /// Callers always get an empty array, never null, so they can iterate the result without a
        /// null check.
        /// </summary>
        public string[] FindAvailableModems()
        {
            // none of the native driver calls lists modems
            return new string[0];
        }

        /// <summary>
        /// Opens a channel synchronously: it refuses if a handle is already held, then passes
        /// m_Pcdconn by reference so the native call stores the new handle directly in the field;
        /// ioOpenData is also passed by reference, so values the native layer writes into it reach
        /// the caller.
        /// </summary>
        public void PcdConnectChannel(ref SCommPcdOpenData ioOpenData, uint wFlags, IntPtr hCallbackWnd)
        {
            if (0 != PcdConn)
            {
                // A local state failure is reported with status ComNoError, which tells it apart
                // from a failure returned by the native layer.
                throw new SCommException("PcdConnectChannel", SCommComStatus.ComNoError, "Connection already open");
            }

            // Flags are logged in hexadecimal; for example wFlags 10 is written as flags=A.
            m_SCommClient .Logger.Log(LogMessageType.NetworkDetail, "{0} flags={1:X}", "PcdConnectChannel", wFlags);
            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdConnectChannel(ref m_Pcdconn, ref ioOpenData, wFlags, hCallbackWnd);
            // Any status other than ComNoError becomes an SCommException carrying that status, so
            // callers never have to inspect a status return.
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdConnectChannel", status, "");
            }
        }


        /// <summary>
        /// Starts PcdConnectChannel on a thread-pool thread and returns at once; pass the open data
        /// again to EndPcdConnectChannel to receive what the open wrote into it.
        /// </summary>
        public IAsyncResult BeginPcdConnectChannel(ref SCommPcdOpenData ioOpenData, uint wFlags, IntPtr hCallbackWnd, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdConnectChannel del = new DPcdConnectChannel(this.PcdConnectChannel);
            // BeginInvoke and AddDelegate run under one lock so that a completion callback which
            // calls the End method straight away waits on the lock until the delegate is
            // registered, instead of looking it up before it exists.
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(ref ioOpenData, wFlags, hCallbackWnd, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }

            return result;
        }

        /// <summary>
        /// Removes the delegate registered for asyncResult and calls EndInvoke, which blocks until
        /// the open finishes, copies the updated open data into ioOpenData and rethrows any
        /// SCommException raised by PcdConnectChannel. End each IAsyncResult once, with the End
        /// method matching its Begin method, since the cast expects that delegate type.
        /// </summary>
        public void EndPcdConnectChannel(ref SCommPcdOpenData ioOpenData, IAsyncResult asyncResult)
        {
            DPcdConnectChannel del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdConnectChannel)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            // EndInvoke runs outside the lock, so waiting for a slow operation does not hold up
            // other Begin or End calls.
            del.EndInvoke(ref ioOpenData, asyncResult);
        }
        
        
        /// <summary>
        /// Same sequence as PcdConnectChannel but through the native PcdComOpen call: refuse if a
        /// handle exists, log the flags, let the native layer write the handle into m_Pcdconn, and
        /// throw on any error status.
        /// </summary>
        public void PcdComOpen(ref SCommPcdOpenData ioOpenData, uint wFlags, IntPtr hCallbackWnd)
        {
            if (0 != PcdConn)
            {
                throw new SCommException("PcdComOpen", SCommComStatus.ComNoError, "Connection already open");
            }

            m_SCommClient.Logger.Log(LogMessageType.NetworkDetail, "{0} flags={1:X}", "PcdComOpen", wFlags);

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdComOpen (ref m_Pcdconn, ref ioOpenData, wFlags, hCallbackWnd);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdComOpen", status, "");
            }
        }


        /// <summary>
        /// Asynchronous request to open the serial port specified in the SCommPcdOpenData
        /// </summary>
        /// <param name="ioOpenData"></param>
        /// <param name="wFlags"></param>
        /// <param name="hCallbackWnd"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdComOpen (ref SCommPcdOpenData ioOpenData, uint wFlags, IntPtr hCallbackWnd, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdComOpen del = new DPcdComOpen (this.PcdComOpen );
            lock (m_ActiveDelegates)
            {

                // The updated open data comes back through the ref parameter of EndPcdComOpen, not
                // from this call.
                result = del.BeginInvoke (ref ioOpenData, wFlags, hCallbackWnd, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }

            return result;
        }

        /// <summary>
        /// End the asynchronous open of the serial port
        /// </summary>
        /// <param name="ioOpenData"></param>
        /// <param name="asyncResult"></param>
        public void EndPcdComOpen(ref SCommPcdOpenData ioOpenData, IAsyncResult asyncResult)
        {
            DPcdComOpen del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdComOpen)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            del.EndInvoke(ref ioOpenData, asyncResult);
        }

        /// <summary>
        /// Close the serial port
        /// </summary>
        /// <param name="wFlags"></param>
        /// <param name="hCallbackWnd"></param>
        public void PcdComClose(uint wFlags, IntPtr hCallbackWnd)
        {
           
            // Closing with no handle throws instead of doing nothing, so a second close on the
            // same connection raises an SCommException.
            if (0 == PcdConn)
            {
                throw new SCommException("PcdComClose", SCommComStatus.ComNoError, "Connection closed");
            }

            // Logs the handle being closed along with the flags, for example pcdconn=3 flags=0.
            m_SCommClient.Logger.Log(LogMessageType.NetworkDetail, "{0} pcdconn={1} flags={2:X}", "PcdComClose", PcdConn, wFlags);

            // The handle is read through the locked property here, while the reset below writes
            // the field directly.
            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdComClose (PcdConn, wFlags, hCallbackWnd);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdComClose", status, "");
            }
            // Cleared only after a successful native close; if the close fails, the exception
            // above skips this line and the connection still counts as open, so another close can
            // be tried.
            m_Pcdconn = 0;

        }

        /// <summary>
        /// Close the asynchronous channel
        /// </summary>
        /// <param name="wFlags"></param>
        /// <param name="hCallbackWnd"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdComClose(uint wFlags, IntPtr hCallbackWnd, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            // The delegate runs PcdComClose, so the handle is cleared on the pool thread once the
            // close succeeds, and Connected can still read true until then.
            DPcdComClose del = new DPcdComClose(this.PcdComClose);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(wFlags, hCallbackWnd, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// End the asynchronous close of the serial port
        /// </summary>
        /// <param name="asyncResult"></param>
        public void EndPcdComClose(IAsyncResult asyncResult)
        {
            DPcdComClose del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdComClose)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            // Rethrows any SCommException from the close, including the closed-connection error if
            // no handle was held when the pooled call ran.
            del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Get the status of the link to the remote controller
        /// </summary>
        /// <param name="cpu"></param>
        /// <returns></returns>
        public SCommPCDStatus PcdRdStatus(int cpu)
        {
            if (0 == PcdConn)
            {
                // Every read and write method starts with this same check, so no native call is
                // made without a handle.
                throw new SCommException("PcdRdStatus", SCommComStatus.ComNoError, "Connection closed");
            }

            // Only a placeholder: the out argument below replaces it with whatever the native
            // client assigns.
            SCommPCDStatus status = new SCommPCDStatus ();

            // cpu is cast to uint, so in the default unchecked context a negative number such as
            // -1 reaches the native call as 4294967295.
            SCommComStatus comStatus = m_SCommClient.SCommNativeClient.PcdRdStatus (m_Pcdconn, (uint)cpu, out status);
            if (comStatus != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdStatus", comStatus, "");
            }

            return status;
        }

        /// <summary>
        /// Asynchronous get the status of the link to the remote controller
        /// </summary>
        /// <param name="cpu"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdStatus(int cpu, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdStatus del = new DPcdRdStatus(this.PcdRdStatus);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(cpu, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Returns the status read on the pool thread, or rethrows the SCommException raised there,
        /// for example when no connection was open.
        /// </summary>
        public SCommPCDStatus EndPcdRdStatus(IAsyncResult asyncResult)
        {
            DPcdRdStatus del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdStatus)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Get the version string of the remote controller
        /// </summary>
        /// <returns></returns>
        public string PcdRdVersion()
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdRdVersion", SCommComStatus.ComNoError, "Connection closed");
            }

            // The empty string is overwritten through the out argument; the returned version is
            // whatever the native client supplies.
            string version = "";

            SCommComStatus comStatus = m_SCommClient.SCommNativeClient.PcdRdVersion (m_Pcdconn, out version);
            if (comStatus != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdVersion", comStatus, "");
            }

            return version;
        }

        /// <summary>
        /// Asynchronous request of the remote controllers version string
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdVersion(AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdVersion del = new DPcdRdVersion(this.PcdRdVersion);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Blocks until the version read completes, then returns its string or rethrows its
        /// exception.
        /// </summary>
        public string EndPcdRdVersion(IAsyncResult asyncResult)
        {
            DPcdRdVersion del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdVersion)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Write the FP or NUM flags to the remote controller
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="values"></param>
        public void PcdWrRTC(char type, int address, int[] values)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdWrRTC", SCommComStatus.ComNoError, "Connection closed");
            }

            // The count sent is values.Length, so the whole array is written; a null array throws
            // NullReferenceException before any native call. The type character is sent as its
            // numeric code, for example 'R' as 82.
            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdWrRTC (m_Pcdconn, (uint)type, (uint)address, (uint)values .Length, values);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdWrRTC", status, "");
            }
        }

        /// <summary>
        /// Asynchronous write of FP or NUM flags to the remote controller
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="values"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdWrRTC(char type, int address, int[] values, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdWrRTC del = new DPcdWrRTC(this.PcdWrRTC);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(type, address, values, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Blocks until the write finishes; a failed write surfaces here as the SCommException
        /// thrown on the pool thread.
        /// </summary>
        public void EndPcdWrRTC(IAsyncResult asyncResult)
        {
            DPcdWrRTC del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdWrRTC)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Synchronous read of the FP/NUM flags from the remote controller
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="nbr"></param>
        /// <returns></returns>
        public int[] PcdRdRTC(char type, int address, int nbr)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdRdRTC", SCommComStatus.ComNoError, "Connection closed");
            }

            // A negative nbr throws OverflowException at this allocation before the native call;
            // otherwise the array is replaced through the out argument, so the returned length is
            // set by the native client rather than by nbr.
            int[] values = new int[nbr];

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdRdRTC (m_Pcdconn, (uint)type, (uint)address, (uint)nbr, out values);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdRTC", status, "");
            }

            return values;
        }

        /// <summary>
        ///  Asynchronous read of the FP/NUM flags from the remote controller
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="nbr"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdRTC(char type, int address, int nbr, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdRTC del = new DPcdRdRTC(this.PcdRdRTC);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(type, address, nbr, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Returns the array read on the pool thread, with the same length rule as PcdRdRTC.
        /// </summary>
        public int[] EndPcdRdRTC(IAsyncResult asyncResult)
        {
            DPcdRdRTC del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdRTC)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Synchronous write of digital data (type='X'ip or type='X'op)
        /// Values are represented by a Bitarray
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="values"></param>
        public void PcdWrOF(char type, int address, BitArray values)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdWrOF", SCommComStatus.ComNoError, "Connection closed");
            }

            // The BitArray becomes one character per bit, '1' for set and '0' for clear; for
            // example bits true, false, true become "101" and a count of 3 is sent.
            char[] src = new char[values.Length];
            for (int nbr = 0; nbr < values.Length; nbr++)
            {
                if (values[nbr])
                {
                    src[nbr] = '1';
                }
                else
                {
                    src[nbr] = '0';
                }
            }
            // The count is the number of characters, which equals the number of bits in values; an
            // empty BitArray sends a count of 0.
            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdWrOF (m_Pcdconn, (uint)type, (uint)address, (uint)src.Length, src);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdWrOF", status, "");
            }

        }

        /// <summary>
        /// Asynchronous write of digital data (type='X'ip or type='X'op)
        /// Values are represented by a Bitarray
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="values"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdWrOF(char type, int address, BitArray values, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdWrOF del = new DPcdWrOF(this.PcdWrOF);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(type, address, values, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Blocks until the digital write finishes and rethrows any failure from it.
        /// </summary>
        public void EndPcdWrOF(IAsyncResult asyncResult)
        {
            DPcdWrOF del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdWrOF)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            del.EndInvoke(asyncResult);
        }

        /// <summary>
        ///  Synchronous read of digital data (type='X'ip or type='X'op)
        /// Values are represented by a Bitarray
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="nbr"></param>
        /// <returns></returns>
        public BitArray PcdRdIOF(char type, int address, int nbr)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdRdIOF", SCommComStatus.ComNoError, "Connection closed");
            }

            // Placeholder replaced through the out argument; a negative nbr throws
            // OverflowException here.
            char[] values = new char[nbr];

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdRdIOF (m_Pcdconn, (uint)type, (uint)address, (uint)nbr, out values);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdIOF", status, "");
            }

            //convert to bool
            BitArray retVal = new BitArray(values.Length, false);
            // Only the character '1' sets a bit; '0' or any other character leaves it false, and
            // the result length follows the returned array, not nbr. For example "10x" gives true,
            // false, false.
            for (int nbr2 = 0; nbr2 < values.Length; nbr2++)
            {
                if ('1' == values[nbr2])
                {
                    retVal[nbr2] = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Asynchronous read of digital data (type='X'ip or type='X'op)
        /// Values are represented by a Bitarray
        /// </summary>
        /// <param name="type"></param>
        /// <param name="address"></param>
        /// <param name="nbr"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdIOF(char type, int address, int nbr, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdIOF del = new DPcdRdIOF(this.PcdRdIOF);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(type, address, nbr, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Returns the BitArray built on the pool thread.
        /// </summary>
        public BitArray EndPcdRdIOF(IAsyncResult asyncResult)
        {
            DPcdRdIOF del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdIOF)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Write the remote controllers real time clock
        /// </summary>
        /// <param name="clock"></param>
        public void PcdWrClock(SCommPcdClock clock)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdWrClock", SCommComStatus.ComNoError, "Connection closed");
            }

            // The clock value is passed through as given, with no range check on its fields here.
            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdWrClock (m_Pcdconn, clock);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdWrClock", status, "");
            }
        }

        /// <summary>
        /// Asynchronous write of real time clock to the remote controller
        /// </summary>
        /// <param name="clock"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdWrClock(SCommPcdClock clock, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdWrClock del = new DPcdWrClock (this.PcdWrClock);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(clock, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Blocks until the clock write finishes and rethrows any failure from it.
        /// </summary>
        public void EndPcdWrClock(IAsyncResult asyncResult)
        {
            DPcdWrClock del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdWrClock)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            del.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Synchronous read of the remote controller clock
        /// </summary>
        /// <returns></returns>
        public SCommPcdClock PcdRdClock()
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdRdClock", SCommComStatus.ComNoError, "Connection closed");
            }

            // Placeholder replaced through the out argument with the clock the native client
            // reads.
            SCommPcdClock clock = new SCommPcdClock();

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdRdClock (m_Pcdconn, out clock);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdClock", status, "");
            }

            return clock;
        }

        /// <summary>
        /// Asynchronous read of the remote controller clock
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdClock(AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdClock del = new DPcdRdClock(this.PcdRdClock);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        public SCommPcdClock EndPcdRdClock(IAsyncResult asyncResult)
        {
            DPcdRdClock del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdClock)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Converts the bytes to a string in code page 28591 and sends that string with its length;
        /// a null text throws NullReferenceException before the native call.
        /// </summary>
        public void PcdWrTextChar(int number, int offset, byte[] text)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdWrTextChar", SCommComStatus.ComNoError, "Connection closed");
            }

            string ascii = Encoding.GetEncoding(28591).GetString(text, 0, text.Length); //Marshal don't know what encoding to use as we may be passing binary data. Do the conversion here

            // Code page 28591 is ISO-8859-1, which maps each byte 0 to 255 to the character with
            // the same code, so ascii.Length equals text.Length; for example bytes 0x41 and 0xE9
            // become "Aé" and a length of 2 is sent.
            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdWrTextChar (m_Pcdconn, (uint)number, (uint)offset, (uint)ascii.Length, ascii);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdWrTextChar", status, "");
            }
        }

        /// <summary>
        ///  Write a text line to the remote controller
        /// </summary>
        /// <param name="number"></param>
        /// <param name="offset"></param>
        /// <param name="text"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdWrTextChar(int number, int offset, byte[] text, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdWrTextChar del = new DPcdWrTextChar(this.PcdWrTextChar);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(number, offset, text, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        public void EndPcdWrTextChar(IAsyncResult asyncResult)
        {
            DPcdWrTextChar del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdWrTextChar)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Reads text from the controller and hands it back as bytes in code page 28591, one byte
        /// per character.
        /// </summary>
        public byte[] PcdRdTextChar(int number, int offset, int nchars)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdRdTextChar", SCommComStatus.ComNoError, "Connection closed");
            }

            string text = "";
            // The requested count goes to the native call by reference; its value afterwards is
            // not used, and the length of the returned bytes follows the length of text instead.
            uint nchars2 = (uint)nchars;

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdRdTextChar (m_Pcdconn, (uint)number, (uint)offset, ref nchars2, out text);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdTextChar", status, "");
            }

            // Characters U+0000 to U+00FF turn back into the same byte values, so data read as
            // text keeps its bytes; for example "Aé" gives 0x41, 0xE9.
            byte[] retVal = Encoding.GetEncoding(28591).GetBytes(text); //Marshal don't know what encoding to use as we may be passing binary data. So do the conversion here

            return retVal;
        }

        /// <summary>
        /// Read a line of text from the remote controller
        /// </summary>
        /// <param name="number"></param>
        /// <param name="offset"></param>
        /// <param name="nchars"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdTextChar(int number, int offset, int nchars, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdTextChar del = new DPcdRdTextChar(this.PcdRdTextChar);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(number, offset, nchars, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        public byte[] EndPcdRdTextChar(IAsyncResult asyncResult)
        {
            DPcdRdTextChar del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdTextChar)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Writes all of values, with values.Length as the count, after the usual handle check; a
        /// null array throws NullReferenceException before the native call.
        /// </summary>
        public void PcdWrDBItem(int number, int item, int[] values)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdWrDBItem", SCommComStatus.ComNoError, "Connection closed");
            }

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdWrDBItem (m_Pcdconn, (uint)number, (uint)item, (uint)values.Length, values);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdWrDBItem", status, "");
            }
        }

        /// <summary>
        /// Asynchronous write of values to a database item in the remote controller
        /// </summary>
        /// <param name="number"></param>
        /// <param name="item"></param>
        /// <param name="values"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdWrDBItem(int number, int item, int[] values, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdWrDBItem del = new DPcdWrDBItem(this.PcdWrDBItem);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(number, item, values, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        /// <summary>
        /// Ends a BeginPcdWrDBItem call; pass it only results from that method, since the cast
        /// expects a DPcdWrDBItem.
        /// </summary>
        public void EndPcdPcdWrDBItem(IAsyncResult asyncResult)
        {
            DPcdWrDBItem del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdWrDBItem)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            del.EndInvoke(asyncResult);
        }

        public int[] PcdRdDBItem(int number, int item, int nelements)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdRdDBItem", SCommComStatus.ComNoError, "Connection closed");
            }

            // Replaced through the out argument, so the returned length comes from the native
            // client; nelements2 carries the requested count by reference and its value after the
            // call is not used.
            int[] items = new int[nelements];
            uint nelements2 = (uint)nelements;

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdRdDBItem (m_Pcdconn, (uint)number, (uint)item, ref nelements2, out items);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdDBItem", status, "");
            }

            return items;
        }

        /// <summary>
        /// Asynchronous read of a number of values from a controler database item
        /// </summary>
        /// <param name="number"></param>
        /// <param name="item"></param>
        /// <param name="nelements"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdDBItem(int number, int item, int nelements, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdDBItem del = new DPcdRdDBItem(this.PcdRdDBItem);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(number, item, nelements, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        public int[] EndPcdRdDBItem(IAsyncResult asyncResult)
        {
            DPcdRdDBItem del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdDBItem)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        public int[] PcdRdBlockSize(char blockType, int blockNumber, int elements)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdRdBlockSize", SCommComStatus.ComNoError, "Connection closed");
            }

           // Preallocated with 32 elements but replaced through the out argument, so the returned
           // length is set by the native client, not by 32 or by elements.
           int[] sizes = new int [32];

            // blockType is passed as a char, while the type arguments of the other calls are cast
            // to uint.
            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdRdBlockSize (m_Pcdconn, blockType, (uint)blockNumber, (uint)elements, out sizes);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdRdBlockSize", status, "");
            }

            return sizes ;
        }

        /// <summary>
        /// Asynchronous read of block sizes from the remote controller
        /// </summary>
        /// <param name="blockType"></param>
        /// <param name="blockNumber"></param>
        /// <param name="elements"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginPcdRdBlockSize(char blockType, int blockNumber, int elements, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdRdBlockSize del = new DPcdRdBlockSize(this.PcdRdBlockSize);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(blockType, blockNumber, elements, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }
            return result;
        }

        public int[] EndPcdRdBlockSize(IAsyncResult asyncResult)
        {
            DPcdRdBlockSize del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdRdBlockSize)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }
            return del.EndInvoke(asyncResult);
        }

        public byte[] PcdWebServer(int RidNumber, int PackN, byte[] SrcData, out int AidNumber, out int ApackN)
        {
            if (0 == PcdConn)
            {
                throw new SCommException("PcdWebServer", SCommComStatus.ComNoError, "Connection closed");
            }

            // dest is a 250-byte buffer and LengthDest tells the native call its capacity; after
            // the call the code treats LengthDest as the number of bytes returned.
            byte[] dest = new byte[250];	// fixed buffer size for DestPtr
            uint LengthDest = 250;	// we always expcet a response here, actually not sure!
	
            uint Aid = 0;
            // A null SrcData is sent with length 0 instead of failing.
            uint SrcLength = (uint)((SrcData != null) ? SrcData.Length : 0);

            SCommComStatus status = m_SCommClient.SCommNativeClient.PcdWebServerSComm (m_Pcdconn, (uint)RidNumber, (uint)PackN, SrcData, SrcLength, out Aid, ref dest, ref LengthDest);
            if (status != SCommComStatus.ComNoError)
            {
                throw new SCommException("PcdWebServer", status, "Error sending web telegram.");
            }

            // Aid is cast to int, so in the default unchecked context a value above 2147483647
            // turns negative.
            AidNumber = (int)Aid;
            // The first returned byte is stored in ApackN and the rest is the payload; for example
            // LengthDest 5 gives ApackN = dest[0] and a 4-byte array holding dest[1] to dest[4].
            if (LengthDest > 0)
            {
                ApackN = dest[0];
                byte[] retVal = new byte[LengthDest - 1];
                Array.Copy (dest, 1, retVal, 0, (int)LengthDest - 1);
                return retVal;
            }
            else
            {
                // With no bytes returned, ApackN is 0 and an empty array, not null, is returned.
                ApackN = 0;
                return new byte[0];
            }
        }

        /// <summary>
        /// The call returns before the exchange completes, so read AidNumber and ApackN from
        /// EndPcdWebServer rather than from this call's out arguments.
        /// </summary>
        public IAsyncResult BeginPcdWebServer(int RidNumber, int PackN, byte[] SrcData, out int AidNumber, out int ApackN, AsyncCallback callback, object state)
        {
            IAsyncResult result = null;
            DPcdWebServer del = new DPcdWebServer(this.PcdWebServer);
            lock (m_ActiveDelegates)
            {
                result = del.BeginInvoke(RidNumber, PackN, SrcData, out AidNumber, out ApackN, callback, state);
                m_ActiveDelegates.AddDelegate(result, del);
            }

            return result;
        }

        public byte[] EndPcdWebServer(out int AidNumber, out int ApackN, IAsyncResult asyncResult)
        {
            DPcdWebServer del;
            lock (m_ActiveDelegates)
            {
                del = (DPcdWebServer)m_ActiveDelegates.GetAndRemoveDelegate(asyncResult);
            }

            // EndInvoke fills both out parameters and returns the payload, or rethrows the
            // SCommException raised on the pool thread.
            return del.EndInvoke(out AidNumber, out ApackN, asyncResult);
        }

        /// <summary>
        /// Static wrapper to convert a pcd serial port number into FFP.
        /// </summary>
        /// <param name="nbr"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static uint PcdAToFFP(string nbr, out int status)
        {
            // Static and uses no handle, so it works with no connection open; the status and
            // result come straight from PCDConv.
            return PCDConv.PcdAToFFP(nbr, out status);
        }

        /// <summary>
        /// Static wrapper to convert an FFP number to a string
        /// </summary>
        /// <param name="ffp"></param>
        /// <returns></returns>
        public static string PcdFFPToA(uint ffp)
        {
            return PCDConv.PcdFFPToA(ffp);
        }

        /// <summary>
        /// Forwards to PCDConv unchanged; like the other static wrappers it needs no connection.
        /// </summary>
        public static float PcdFFPToIEEE(uint ffp)
        {
            return PCDConv.PcdFFPToIEEE(ffp);
        }

        /// <summary>
        /// Forwards the float to PCDConv and returns its result unchanged, with no connection
        /// needed.
        /// </summary>
        public static uint PcdIEEEToFFP(float f)
        {
            return PCDConv.PcdIEEEToFFP(f);
        }


    } // class SCommConnection
}
