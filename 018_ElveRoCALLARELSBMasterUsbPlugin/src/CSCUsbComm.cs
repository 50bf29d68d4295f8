/*
 * Sends telegrams to a device over USB through a port-claiming manager that every instance shares,
 * and passes the reply to a byte-by-byte dispatcher. The IComm FormatTelegram stores the request
 * and builds the frame: a socket header, two header bytes, the telegram and a CRC. Send then reads
 * that stored request to claim a port, write the frame and read the reply. The port is claimed for
 * one exchange and released on timeout, dispatch end, device error or cleanup. The manager is
 * created lazily by the first constructor and disposed by the Unload that brings the shared
 * reference count to zero.
 */
using System;
using System.Runtime.InteropServices;
using ElveRo.CALLAREL.Core.Util;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBMaster_UsbPlugin
{

    /// <summary>
    /// Each instance holds at most one claimed port at a time, in m_usbPort, which is null between
    /// exchanges.
    /// </summary>
    public class CSCUsbComm:PlgComm, IComm
    {
        /// <summary>
        /// Buffer size passed to every Receive call from Send; one read gets at most this many
        /// bytes.
        /// </summary>
        private const int RX_BUF_SIZE=512;

        private IUsbPort m_usbPort = null;
        private CSCUsbDispatcher m_Dispatcher;
        /// <summary>
        /// Sequence number for outgoing headers; GetSequence advances it only on a first attempt,
        /// so retries reuse the same value.
        /// </summary>
        private UInt16   m_SbusSequence=0;
        /// <summary>
        /// Shared by every instance; only the constructor creates it and only Unload disposes it,
        /// guided by m_refcount.
        /// </summary>
        private static UsbPcdManager m_pcdManager = null;
        private static int m_refcount = 0;
            
        public CSCUsbComm()
        {
            Globals.Logger.Log(LogMessageType.DEBUG, "UsbPlugin CSCUsbCom.ctor ()");

            try
            {
                m_Dispatcher  = new CSCUsbDispatcher(this);
            }
            catch(Exception ex)
            {
                Globals.Logger.Log(LogMessageType.ERROR,
                    "UsbPlugin CSCUsbComm.ctor: Error creating mdispatcher: " + ex.Message);
                throw ex;
            }
 
            // The manager is created only when none exists, and each constructed instance adds one
            // to the count that Unload later takes back.
            lock(this)
            {
                if(m_pcdManager == null)
                {
                    try
                    {
                        IUsbPcdManagerFactory fac;
                        fac = new CEUsbPcdManagerFactory();
                        m_pcdManager = fac.CreateUsbPcdManager();
                    }
                    catch( Exception ex )
                    {
                        Globals.Logger.Log( LogMessageType.ERROR,
                            "UsbPlugin CSCUsbCom.ctor: Error creating UsbPcdMananger: {0}", ex.Message );
                        throw ex;
                    }
                }

                ++m_refcount;
            }

            Globals.Logger.Log( LogMessageType.DEBUG,
                "UsbPlugin CSCUsbCom.ctor: PcdManager RefCount: {0} ", m_refcount );
        }

        /// <summary>
        /// Runs Dispose(false) and only logs failures; it does not touch m_refcount, which only
        /// Unload decrements.
        /// </summary>
        ~CSCUsbComm()
        {
            try
            {
                Dispose(false);
            }
            catch( Exception ex )
            {
                Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin ~CSCUsbComm -> Error: {0}", ex.Message );
            }
        }

        /// <summary>
        /// Does one Read into a fresh buffer. A positive byte count goes to OnReceive, and zero or
        /// less counts as no response. Any exception, including a Read on a null port, is reported
        /// as OnError code 1.
        /// </summary>
        protected override void Receive(int aBufferSize, int aTimeout)
        {    
            byte[] readBuf = new byte[aBufferSize];

            //read until timeout and pass data to dispatcher
            try
            {
                int bytesRead = m_usbPort.Read( readBuf, aBufferSize );

                if( bytesRead > 0 )
                {
                    OnReceive( readBuf, bytesRead );
                }
                else
                {
                    // Timeout
                    m_pcdManager.ReleasePort( m_usbPort );
                    m_usbPort = null;

                    OnNoResponse();
                }
            }
            catch
            {
                OnError(1, "Read failed on UsbPort");
            }
        }
        /// <summary>
        /// Releases the port only if one is held, so calling it twice or with no port does nothing.
        /// </summary>
        protected override void DeviceErrorHandling()
        {
            Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.DeviceErrorHandling()" );
            if (null != m_usbPort)
            {
                m_pcdManager.ReleasePort(m_usbPort);
                m_usbPort = null;
            }
        }

        protected override bool DispatchByte(byte b)
        {
            return m_Dispatcher.DispatchByte(b);
        }

        /// <summary>
        /// Releases the port as soon as dispatching of the reply ends.
        /// </summary>
        protected override void DispatchTerminated()
        {

            m_pcdManager.ReleasePort( m_usbPort );
            m_usbPort = null;

        }

        /// <summary>
        /// Release failures are logged and swallowed so that cleanup never throws.
        /// </summary>
        protected override void CleanUp()
        {
            try
            {
                if (null != m_usbPort)
                {
                    m_pcdManager.ReleasePort(m_usbPort);
                    m_usbPort = null;
                }
            }
            catch
            {
                Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom: Fail to release usb port!" );
            }            
        }
        /// <summary>
        /// Builds header fields, then pushes size, version, protocol, sequence, a zero byte, the
        /// station number and the telegram, and appends a CRC. For a 10-byte telegram, dwSize is
        /// the header struct size plus 2 + 10 + 2, byte-swapped.
        /// </summary>
        protected override byte[] FormatTelegram(PlgRequest aRequest)
        {
            PlgTxBuffer telegram = null;
            UInt32 length =  (UInt32)aRequest.TelegramSize;
            byte[] formatedTelegram = null;

            try
            {
                PCDSocketHeader Txheader = new PCDSocketHeader();
                Txheader.dwSize   = Globals.SwapDw ((UInt32) (Marshal.SizeOf(Txheader)    // Add the size of the socket header struct
                                    + 1 + 1    // to 2 bytes tele header
                                    + length    // + the size of the telegram (we pass the wr/rd lengths)
                                    + Marshal.SizeOf(typeof(UInt16)))); //+ the size of the CRC
                Txheader.Version  = Globals.PCD_SOCKET_VERSION;
                Txheader.Protocol = (byte) 0;  //USB
                // RetryCnt 0 advances the sequence; a retry resends with the previous number.
                Txheader.Sequence = Globals.SwapW (this.GetSequence( aRequest.RetryCnt == 0 ) );
                
                telegram = new PlgTxBuffer();
                telegram.Push(Txheader.dwSize);
                telegram.Push(Txheader.Version);
                telegram.Push(Txheader.Protocol);
                telegram.Push(Txheader.Sequence);
                telegram.Push((byte)0);
                // The station comes from the stored m_PlgRequest, not from aRequest, so the
                // request must be stored before this runs, as the IComm wrapper does.
                telegram.Push((byte)this.m_PlgRequest.iPcdOpenData.SBusStation);
                telegram.Push(aRequest.Telegram);
                
                //need to add CRC to telegram
                telegram.CRC();
                formatedTelegram = telegram.GetBytes();
            }
            catch( Exception ex )
            {
                Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.FormatTelegram: Error: {0}", ex.Message );
                throw ex;
            }

            return formatedTelegram;
        }
        /// <summary>
        /// Writes back and returns the value: 5 becomes 6 when bIncrement is true and stays 5
        /// otherwise; the UInt16 cast turns 65535 + 1 into 0.
        /// </summary>
        public UInt16 GetSequence(bool bIncrement)
        {
            return m_SbusSequence = bIncrement? (UInt16)(m_SbusSequence + 1): m_SbusSequence;
        }
        #region IComm methods

        /// <summary>
        /// Stores the request for Send, which reads its timeout, serial number, RxCount and flags.
        /// Any failure is rethrown as a PcdException with GENERAL_ERROR.
        /// </summary>
        byte[] IComm.FormatTelegram(PlgRequest aRequest)
        {
            byte[] t_telegram = null;
            try
            {
                this.m_PlgRequest = aRequest;
                //format telegram using UDP socket header
                t_telegram = FormatTelegram(this.m_PlgRequest);

            }
            catch(Exception ex)
            {
                Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.FormatTelegram: Error: {0}", ex.Message );

                PcdException pcdEx = new PcdException("FormatTelegram",
                    ErrorCode.GENERAL_ERROR,
                    "Cannot Format the Telegram", ex);
                throw pcdEx;
            }
            return t_telegram;
        }

        /// <summary>
        /// Returns silently once disposed. Otherwise it claims a port, writes, primes the
        /// dispatcher, reads once and blocks until the request is signalled.
        /// </summary>
        void IComm.Send(byte[] aFrame)
        {
            if (this.m_Disposed)
                return;
            try
            {
                this.m_Frame = aFrame;

                try
                {
                    // A port left over from a previous exchange is released first, so only one
                    // claim is held.
                    if (null != m_usbPort)
                    {
                        Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.Send: USB Port was not released!!"  );
                        m_pcdManager.ReleasePort(m_usbPort);
                        m_usbPort = null;
                    }
                    
                    int defaultUsbClaimPortTimeout;   

					// add a small bias to the timeout so download applications (e.g. StartDevice) do not time out before the overall timeout has been met
					// the overall timeout will not be exceeded since we set the port timeout = timeout - elapsed time.
					defaultUsbClaimPortTimeout= (int)(this.m_PlgRequest.iPcdOpenData.NoResponseTimeout + 0.8);


                    int claimPortTimeout;
                    string pcdSerialNumber = this.m_PlgRequest.iPcdOpenData.PcdSerialNumber;
                    // A null, empty or whitespace serial claims any port; otherwise the trimmed
                    // serial selects the device.
                    if (null == pcdSerialNumber || pcdSerialNumber.Trim().Length <= 0 )
                    {
						m_usbPort = m_pcdManager.ClaimPort( defaultUsbClaimPortTimeout, out claimPortTimeout );
                    }
                    else
                    {
                        claimPortTimeout = 0;
                        m_usbPort = m_pcdManager.ClaimPortBySerialNumber( pcdSerialNumber.Trim(),
                            defaultUsbClaimPortTimeout, out claimPortTimeout );
                    }

                    // With no port, it reports OnError code 0 and returns before the dispatcher is
                    // primed or the request is waited on.
                    if(m_usbPort == null)
                    {
                        OnError(0, "USB Pcd not found or not available");
                        return;
                    }
                    

                    // The port timeout is what remains after claiming: with NoResponseTimeout 3000
                    // and claimPortTimeout 200, the port gets 2800.
                    int totalTimeout = this.m_PlgRequest.iPcdOpenData.NoResponseTimeout - claimPortTimeout;
                    m_usbPort.Timeout = (uint)totalTimeout;
                    m_usbPort.Write(aFrame, aFrame.Length);
                }
				catch( Exception ex ) // must not use catch{ }, otherwise threads may abort uncontrolled
                {
                    Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.Send: USB Error: Fail to Send!"  );
                    OnError(0, "Open or Write failed on UsbPort");
                }

                Globals.Logger.Log(LogMessageType.HEXDUMP, "> {0}", new HexFormater(this.m_Frame));
                // The dispatcher is told the expected receive count before any bytes are read, so
                // Receive output is matched against this request.
                m_Dispatcher.InitDispatcher(ref this.m_PlgRequest,
                    this.m_PlgRequest.iRequest.RxCount);

                //wait for response, send frame and wait for response.
                //if flags shows that the last command doesn't expect response, then just quit.
                if (((long)this.m_PlgRequest.iRequest.Flags & (long)RequestFlags.FD_MASK) != (long)RequestFlags.FD_NORESP)
                        Receive(RX_BUF_SIZE, this.m_PlgRequest.iPcdOpenData.NoResponseTimeout);
                else
                    Receive(RX_BUF_SIZE, 0);

                // Blocks the calling thread on the request until it is signalled.
                this.m_PlgRequest.WaitOne();
            }
            catch(Exception ex)
            {
                Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.Send -> Error: {0}", ex.Message );

                PcdException pcdEx = new PcdException("Send",
                    ErrorCode.GENERAL_ERROR,
                    "Cannot Send the Telegram", ex);
                throw pcdEx;
            }
        }

        /// <summary>
        /// A port is claimed for each telegram and released after it: nothing stays open.
        /// </summary>
        void IComm.ClosePort(SBMasterUtils.Interfaces.IPcdOpenData aIPcdOpenData)
        {
        }

        /// <summary>
        /// A disposed instance returns without decrementing, so each instance takes back its count
        /// at most once through here. The last one disposes and clears the shared manager before
        /// base disposal.
        /// </summary>
        void IComm.Unload()
        {
            Globals.Logger.Log( LogMessageType.DEBUG, "UsbPlugin CSCUsbCom.Unload (): PcdManager RefCount: {0}",
       m_refcount );

            if (this.m_Disposed)
                return;

            try
            {
                lock(this)
                {
                    if( --m_refcount == 0 && m_pcdManager != null )
                    {
                        Globals.Logger.Log( LogMessageType.DEBUG, "UsbPlugin CSCUsbCom.Unload: Disposing UsbPcdManager" );

                        m_pcdManager.Dispose();
                        m_pcdManager = null;
                    }

                    Globals.Logger.Log( LogMessageType.DEBUG, "UsbPlugin CSCUsbCom.Unload: PcdManager RefCount: {0}",
                        m_refcount );
                }

                base.Dispose();
            }
            catch(Exception ex)
            {
                Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.Unload: Error: {0}", ex.Message );

                PcdException pcdEx = new PcdException("Unload", ErrorCode.GENERAL_ERROR, "Cannot Unload the plugin", ex);
                throw pcdEx;
            }
        }
        /// <summary>
        /// Both outputs stay null when no manager exists, for example after the last Unload.
        /// Manager errors are rethrown as a PcdException.
        /// </summary>
        void IComm.GetPluginPorts(out int[] oPorts, out string[] oPortNames)
        {
            oPorts = null;
            oPortNames = null;
            if( m_pcdManager != null )
            {
                try
                {
                    m_pcdManager.GetPluginPorts(out oPorts, out oPortNames);
                    if( oPorts != null && oPorts.Length > 0 )
                    {
                        Globals.Logger.Log( LogMessageType.DEBUG, "UsbPlugin CSCUsbCom.GetPluginPorts: {0} usb devices found",
                            oPorts.Length );
                    }
                    else
                    {
                        Globals.Logger.Log( LogMessageType.DEBUG, "UsbPlugin CSCUsbCom.GetPluginPorts: no usb devices found" );
                    }
                }
                catch( Exception ex )
                {
                    Globals.Logger.Log( LogMessageType.ERROR, "UsbPlugin CSCUsbCom.GetPluginPorts: Error: {0}", ex.Message );

                    PcdException pcdEx = new PcdException("GetPluginPorts",
                        ErrorCode.GENERAL_ERROR, "Failer during finding usb devices", ex );
                    throw pcdEx;
                }
            }
        }
        #endregion

    }
}
