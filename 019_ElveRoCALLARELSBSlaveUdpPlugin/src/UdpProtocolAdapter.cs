using System;
using System.Text;
using ElveRo.CALLAREL.Core.Util;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.SBSlave_PluginUtil.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using System.Net.Sockets;
using System.Net;
using ElveRo.CALLAREL.NorviLix.Serialize;

namespace ElveRo.CALLAREL.SBSlave_UdpPlugin
{
    public class UdpProtocolAdapter : IProtocolAdapter
    {
        private static int cfLength = 0;
        private static int cfVersion = 4;
        private static int cfProtocol = 5;
        private static int cfSequence = 6;
        private static int cfAT = 8;
        private static int cfSBusAddr = 9;
        private static int cfData = 10;
        private static int cfCRCSize = 2;
        private static int cfMinData = 3;

        private const int cRxBufferSize = 2048;

        private Socket m_UdpSocket = null;
        private IPcdOpenData m_ProtocolConfiguration = null; // the configuration data for this adapter
        private EndPoint m_EndPoint = new IPEndPoint( IPAddress.Any,0 );

        private Boolean m_Receiving = false;					// this attribute is true while receiving data
        private DOnReceive m_OnReceive = null;					// the Receive callback
        private Object m_CallbackSyncObject = new Object();	// the object used to synchronize the callbacks
        private Object m_SocketSyncObject = new Object(); // the object for syncronising the socket

        /// <summary>
        /// Helper class to store the udp connection data. This class will be instantiated by TelegramReceived
        /// and handled in the SendResponse.
        /// </summary>
        public class UdpProtocolData
        {
            private EndPoint m_RemoteEndPoint;
            private UInt16 m_Sequence;

            public UdpProtocolData(EndPoint iRemoteEndPoint, UInt16 iSequence)
            {
                // store the data in the object...
                IPEndPoint lEndPoint = (IPEndPoint)iRemoteEndPoint;

                // create a new endpoint object, because we experimented some trouble with references otherwise...
                m_RemoteEndPoint = new IPEndPoint(lEndPoint.Address, lEndPoint.Port);
                m_Sequence = iSequence;
            }
            ~UdpProtocolData()
            {
            }

            public EndPoint RemoteEndPoint
            {
                get
                {
                    return m_RemoteEndPoint;
                }
            }

            public UInt16 Sequence
            {
                get
                {
                    return m_Sequence;
                }
            }

        }

        public UdpProtocolAdapter()
        {
        }

        ~UdpProtocolAdapter()
        {
        }

        #region private macros

        /// <summary>
        /// Creates the socket with the help of the relevant configuration data,
        /// binds it to the configured address and port and starts receiving.
        /// </summary>
        /// <param name="iIPcdOpenData">the configuration data</param>
        /// <returns>the socket</returns>
        protected Socket CreateSocket(IPcdOpenData iIPcdOpenData)
        {
            if (m_UdpSocket == null)
            {
                // create a new socket object
                m_UdpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                // create the endpoint
                IPAddress lAddress = IPAddress.Any;
                try
                {
                    lAddress = IPAddress.Parse(iIPcdOpenData.IpAddress);
                }
                catch
                {
                    // if anything goes wrong, we accept a connection from any
                    // ip. so tell ip_any...
                }

                // bind the socket...
                try
                {
                    m_UdpSocket.Bind(new IPEndPoint(lAddress, (int)iIPcdOpenData.TcpPort));
                }
                catch
                {
                    CloseSocket();
                    throw;
                }

                // start receiving on the socket...
                StartReceiving();
            }

            return m_UdpSocket;
        }

        /// <summary>
        /// Closes and releaes the socket.
        /// </summary>
        protected void CloseSocket()
        {
            if (m_UdpSocket != null)
            {
                // close the socket
                m_UdpSocket.Close();
                m_UdpSocket = null;
            }
        }

        protected void StartReceiving()
        {
            try
            {
                // reset the endpoint
                m_EndPoint = new IPEndPoint(IPAddress.Any, 0);

                // create a buffer for the data
                byte[] lBuffer = new byte[cRxBufferSize];

                // receive from any address...
                lock (m_SocketSyncObject)
                {
                    m_UdpSocket.BeginReceiveFrom(lBuffer, 0, cRxBufferSize, SocketFlags.None, ref m_EndPoint, new AsyncCallback(AsyncReceiveCallback), lBuffer);
                }
            }
            catch(Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "StartReceiving -> failed to start reading udp data: {0}", e.Message);
            }
        }

        /// <summary>
        /// Helper methode with all the processing for a data telegram...
        /// </summary>
        /// <param name="iBuffer">buffer with data</param>
        /// <param name="iNBytes">number of bytes in buffer</param>
        protected void TelegramReceived(byte[] iBuffer, int iNBytes)
        {
            String lMethod = "TelegramReceived";

            IPEndPoint lEndPoint = (IPEndPoint)m_EndPoint;
            Globals.Logger.Log(LogMessageType.PluginLevelEntryExit, "{0} Received from -> IpAddr:{1}:{2}", lMethod, lEndPoint.Address, lEndPoint.Port);
            Globals.Logger.Log(LogMessageType.PluginLevelEntryExit, "{0} < {1}", lMethod, new HexFormater(iBuffer, iNBytes));

            // Check the message integretity...
            // check the length + CRC...
            if (iNBytes != IPAddress.NetworkToHostOrder(BitConverter.ToInt32(iBuffer, cfLength))
                || (iNBytes - PCDSocketHeader.SIZE - cfMinData - cfCRCSize) < 0)
            {
                Globals.Logger.Log(LogMessageType.TelegramLevel, "{0} -> telegram of invalid size received", lMethod);
                return;
            }

            // check the CRC...
            if (PlgGlobals.SCCrcCalc(0, iBuffer, 0, iNBytes) != 0)
            {
                Globals.Logger.Log(LogMessageType.TelegramLevel, "{0} -> telegram with invalid CRC", lMethod);
                return;
            }

            if (iBuffer[cfAT] != 0)
            {
                Globals.Logger.Log(LogMessageType.TelegramLevel, "{0} -> only requests will be handled", lMethod);
                return;
            }

            // get the protocol information
            PCDSocketHeader lHeader = new PCDSocketHeader();
            lHeader.Deserialize(iBuffer);

            // create a request for the data
            UdpProtocolData lProtocolData = new UdpProtocolData(m_EndPoint, lHeader.Sequence);

            // the data length is
            int lDatalen = iNBytes - PCDSocketHeader.SIZE - cfCRCSize - 2;
            byte[] lData = new byte[lDatalen];
            Array.Copy(iBuffer, cfData, lData, 0, lDatalen);

            IRequest lRequest = new CRequest(RequestType.Read, 0, 0, lData);
            lRequest.SBusAddress = iBuffer[cfSBusAddr];


            // message checked...
            // call the receive method with the data...
            lock (m_CallbackSyncObject)
            {
                if (m_Receiving == true)
                {
                    m_OnReceive(lRequest, lProtocolData);
                }
            }
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Handler for the completion of an asynchronous receive. The received
        /// telegram is processed and then the next receive is started.
        /// </summary>
        /// <param name="ar">result of the async method</param>
        protected void AsyncReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // get the data from the argument...
                Byte[] buffer = (Byte[])ar.AsyncState;

                int iBytesRead = 0;

                // get the remote endpoint...
                lock (m_SocketSyncObject)
                {
                    iBytesRead = m_UdpSocket.EndReceiveFrom(ar, ref m_EndPoint);
                }

                //  then try to treat the request
                try
                {
                    TelegramReceived(buffer, iBytesRead);
                }
                catch (Exception e)
                {
                    Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, "AsyncReceiveCallback -> connection closed by the server: {0}", e.Message);

                    //  keep the socket open, the next receive is started below...
                }

                // start a new receive...
                StartReceiving();
            }
            catch (Exception e)
            {
                Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, "AsyncReceiveCallback -> connection closed by the server: {0}", e.Message);

                //  keep listening for the other clients unless the socket has been closed...
                if (!(e is ObjectDisposedException) && m_UdpSocket != null)
                {
                    StartReceiving();
                }
            }
        }

        /// <summary>
        /// Handles the calback of the asyncsend method call.
        /// </summary>
        /// <param name="ar">result of the async method</param>
        protected void AsyncSendCallback(IAsyncResult ar)
        {
            try
            {
				// End the asynchronous call...
                lock (m_SocketSyncObject)
                {
                    m_UdpSocket.EndSendTo(ar);
                }
            }
            catch (Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "AsyncSendCallback -> failed to send data: {0}", e.Message);

                //  the socket stays open for the other clients...
            }
        }

        #endregion

        #region public IProtocolAdapter

        /// <summary>
        /// The method that the ProtocolAdapter must implement to perform the actual work
        /// </summary>
        /// <param name="iIPcdOpenData">Configuration Data</param>
        public void OpenProtocoll(IPcdOpenData iIPcdOpenData)
        {
            m_ProtocolConfiguration = iIPcdOpenData;
            CreateSocket( m_ProtocolConfiguration );
        }

        /// <summary>
        /// The method that the ProtocolAdapter must implement to perform the actual work
        /// </summary>
        /// <param name="iIPcdOpenData">Configuration Data</param>
        public void CloseProtocol( IPcdOpenData iIPcdOpenData)
        {
            CloseSocket();
            m_ProtocolConfiguration = null;
        }

        /// <summary>
        /// Executed from the Plugin; the ProtocolAdapter has to implement this method to perform the 
        /// response; It should send the response to the client using whatever mechanism the protocol defines.
        /// </summary>
        /// <param name="iResponse">The response from the SBSlave</param>
        /// <param name="iProtocolData">The data that the ProtocolAdapter previously passed to DOnReceive.</param>
        public void SendResponse(IRequest iResponse, Object iProtocolData)
        {
            String lMethod = "SendResponse";

            UdpProtocolData lUdpProtocolData = (UdpProtocolData)iProtocolData;

            PCDSocketHeader lHeader = new PCDSocketHeader();
            lHeader.Protocol = 0;
            lHeader.Version = 0;
            lHeader.Sequence = lUdpProtocolData.Sequence;
            lHeader.dwSize = Globals.SwapDw((UInt32)(PCDSocketHeader.SIZE			// Header
                                            + cfCRCSize           // CRC
                                            + iResponse.DataSize  // Data Len
                                            + 1));                // PLC Acknowledge (read=0x01 / write = 0x02)

            // build the telegram...
            PlgTxBuffer lTxBuffer = new PlgTxBuffer();
            lTxBuffer.Push(lHeader.Serialize());

            // the acknowledge
            byte lAcknowledge = 1;
            if (RequestType.Write == iResponse.Command)
            {
                lAcknowledge = 2;
            }
            lTxBuffer.Push(lAcknowledge);

            // the data...
            lTxBuffer.Push(iResponse.Data);

            // calculate the crc...
            lTxBuffer.CRC();

            // send data...
            byte[] lData = lTxBuffer.GetBytes();

            // check the endpoint
            IPEndPoint lEndPoint = (IPEndPoint)lUdpProtocolData.RemoteEndPoint;

            Globals.Logger.Log(LogMessageType.PluginLevelEntryExit, "{0} Send to -> IpAddr:{1}:{2}", lMethod, lEndPoint.Address, lEndPoint.Port);
            Globals.Logger.Log(LogMessageType.PluginLevelEntryExit, "{0} > {1}", lMethod, new HexFormater(lData));

            // try to send the answer
            try
            {
                // send back response...
                lock (m_SocketSyncObject)
                {
					// And send back...
                    m_UdpSocket.BeginSendTo(lData, 0, lData.Length, SocketFlags.None, lUdpProtocolData.RemoteEndPoint, new AsyncCallback(AsyncSendCallback), null);
                }
            }
            catch (Exception e)
            {
                Globals.Logger.Log(LogMessageType.Error, "SendResponse -> failed to start sending data: {0}", e.Message);
            }
        }

        /// <summary>
        /// The Plug-In calls this method to register himself to receive messages from ProtocolAdapter
        /// </summary>
        /// <param name="iOnReceive">the delegate to evoke on receive</param>
        public void StartReceive( DOnReceive iOnReceive )
        {
            lock (m_CallbackSyncObject)
            {
                m_Receiving = true;
                m_OnReceive = iOnReceive;
            }
        }

        public void StopReceiver()
        {
            lock (m_CallbackSyncObject)
            {
                m_Receiving = false;
                m_OnReceive = null;
            }
        }

        /// <summary>
        /// Returns true if the plugin receives data via "StartReceive";
        /// </summary>
        public Boolean isReceiving
        {
            get
            {
                Boolean lReturn = false;
                lock (m_CallbackSyncObject)
                {
                    lReturn = m_Receiving;
                }

                return lReturn;
            }
        }

        /// <summary>
        /// used for some cleanup before Unload...
        /// </summary>
        public void Unload()
        {
            // no activity required...
            String lMethod = "Unload";
            Globals.Logger.Log(LogMessageType.TelegramLevel, "{0} no activity required for this plugin", lMethod);
        }
        #endregion

        #region public IPlugin (not supported...)

        /// <summary>
        /// Return the interface PortIDs and PortNames that are implemented by the plug-in.
        /// </summary>
        /// <param name="oPorts">Array holding the port IDs</param>
        /// <param name="oPortNames">Array holding the port names</param>
        public void GetPluginPorts(out int[] oPorts, out string[] oPortNames)
        {
            // not implemented...
            String lMethod = "GetPluginPorts";
            Globals.Logger.Log(LogMessageType.TelegramLevel, "{0} not implemented", lMethod);
            oPorts = null;
            oPortNames = null;
        }
        #endregion
    }
}
