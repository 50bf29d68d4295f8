/*
 * Holds the settings for opening a slave connection over a network link, over a fieldbus link
 * through an IP interface module, or over a serial line, and converts them to and from a byte
 * buffer. The Init methods choose the link kind by setting m_port to 1, 2 or 3 and fill only the
 * fields that kind uses; all other fields keep their earlier values. The properties expose the
 * fields through widening or narrowing casts. Serialize, Deserialize and GetSize must list the
 * same fields in the same order and widths, with all multi-byte numbers big-endian and a
 * length-prefixed ASCII address string at the end.
 */
using System;
using System.Net;
using System.Text;
using System.Runtime.InteropServices;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Serialize;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Command Structure Open Data as described in "System Manual S-Bus Communication Option, Version 01", Chapter 7.3
    /// </summary>
    public class PcdOpenData : CSerialize, IPcdOpenData
    {
        #region Members as described in the Document mentionned above    

        /// <summary>
        /// This holds the link kind that the Init methods write: 1 for network, 2 for fieldbus and
        /// 3 for serial. After the default constructor it is 0.
        /// </summary>
        public short     m_port;
        public short     m_device;
        public short     m_timeout; // ms
            
        /// <summary>
        /// This may be null. It is then written as a station count of 0 with no entries.
        /// </summary>
        public int[] m_Stations;

        public short m_SrcSap; 
        public short m_DstSap; 
        public short m_BDstSap; 
        public short m_FdlStation; 
        /// <summary>
        /// A port above 32767 is stored as a negative short, and its 16 bits survive serialization
        /// and the TcpPort getter.
        /// </summary>
        public short m_TcpPort;

        /// <summary>
        /// This is the only settings number besides the station values that takes four bytes on the
        /// wire.
        /// </summary>
        public int m_BaudRate;
        public short m_TnDelay;
        public short m_TsDelay;

        public short     m_SerialPort;
        /// <summary>
        /// This must not be null when Serialize or GetSize runs, because both take its ASCII byte
        /// count.
        /// </summary>
        public string m_IpAddress;
        #endregion
        
        #region Construction and Destruction

        /// <summary>
        /// Default Constructor, Create Open Data Representation to be sent over Slave-Socket
        /// </summary>
        /// <param name="buffer">The Raw Data received from Slave-Socket</param>
        public PcdOpenData(byte[] buffer) : base(buffer)
        { 
        }

        /// <summary>
        /// Default Constructor, Create Open Data Representation to be sent over Slave-Socket
        /// </summary>
        public PcdOpenData()
        {
            // m_timeout is not set here, so it keeps the field default of 0.
            m_port       = 0;
            m_device     = 0;
            m_IpAddress  = "127.0.0.1";
            m_TcpPort    = (short)Globals.PCD_SOCKET_UDP_PORT_NUMBER;
            m_Stations   = null;
            // The service access points are set through their properties, which narrow the values
            // to short.
            SourceSap    = Globals.PCD_NETLINK_SRC_SAP;
            DestSap      = Globals.PCD_NETLINK_DST_SAP;
            BroadDestSap = Globals.PCD_NETLINK_DST_B_SAP;
            
            m_FdlStation = 1;

            m_SerialPort = 1;
            m_BaudRate   = 9600;
            m_TnDelay    = 1;
            m_TsDelay    = 0;
        }

        /// <summary>
        /// Dtor
        /// </summary>
        ~PcdOpenData()
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// A null format provider makes String.Format use the current culture.
        /// </summary>
        public override string ToString()
        {
            string strFormat = "SBusStation:{0}, Port:{1}, Device:{2}, IpAddress:{3}, TcpPort:{4}, SourceSap:{5}, DestSap:{6}, BroadDestSap:{7}, FdlStation:{8}, SerialPort:{9}, BaudRate:{10}, TnDelay:{11}, TsDelay:{12}";

            return String.Format(null, strFormat, SBusStations, Port, Device, IpAddress, TcpPort, SourceSap, DestSap, BroadDestSap, FdlStation, SerialPort, BaudRate, TnDelay, TsDelay);
        }

        /// <summary>
        /// The layout in order is: port, device and timeout as shorts; the station count and each
        /// station as ints; the three SAPs, the fieldbus station and the TCP port as shorts; the
        /// baud rate as an int; TnDelay, TsDelay and the serial port as shorts; then the address
        /// length as an int followed by its ASCII bytes.
        /// </summary>
        public override byte[] Serialize()
        {
            // The buffer is sized by GetSize, so the writes below must add up to exactly that
            // total or Array.Copy runs past the end.
            int nlen = GetSize();

            byte[] buf = new byte[nlen];
            byte[] tmp;

            int ndx = 0;

            // Swapping to network order before BitConverter.GetBytes makes every number big-endian
            // whatever the host byte order is, and the short overloads keep these fields at two
            // bytes each.
            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_port) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_device) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_timeout) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;
                        
            // A null station list is written as a count of 0 with no entries, which matches
            // GetSize.
            int[] stations = m_Stations == null ? (new int[0]) : m_Stations;
            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(stations.Length) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            for (int i = 0; i < stations.Length; i++)
            {
                tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(stations[i]) );
                Array.Copy(tmp, 0, buf, ndx, tmp.Length);
                ndx += tmp.Length;
            }

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_SrcSap) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_DstSap) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_BDstSap) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_FdlStation));
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_TcpPort) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_BaudRate) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_TnDelay) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_TsDelay) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(m_SerialPort) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;
            
            // nlen is reused for the string's byte count, and ASCII encoding writes one byte per
            // character.
            nlen = Encoding.ASCII.GetByteCount(m_IpAddress);
            tmp = BitConverter.GetBytes( IPAddress.HostToNetworkOrder(nlen) );
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            tmp = Encoding.ASCII.GetBytes(m_IpAddress);
            Array.Copy(tmp, 0, buf, ndx, tmp.Length);
            ndx += tmp.Length;

            return buf;
        }

        /// <summary>
        /// The fields are read back in the same order and widths that Serialize writes. Apart from
        /// the station count, the buffer length is not checked up front, so a short buffer fails
        /// inside BitConverter or Encoding.
        /// </summary>
        public override void Deserialize(byte[] buffer)
        {
            int ndx = 0;

            // Marshal.SizeOf gives 2 for a short and 4 for an int, so the index advances by the
            // width of the field just read.
            m_port = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_port);

            m_device = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_device);

            m_timeout = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_timeout);
            
            int stations = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, ndx));    
            ndx += sizeof(int);   
            // The count must be non-negative and fit into the bytes that remain. For example, 20
            // bytes left allow at most 5 stations, so a corrupt count cannot allocate more entries
            // than the buffer holds.
            if (stations < 0 || stations > (buffer.Length - ndx) / sizeof(int))
            {
                throw new ArgumentOutOfRangeException("buffer", "Station count exceeds the buffer size.");
            }
            m_Stations = new int[stations];

            for(int i = 0; i < stations; i++)
            {
                int station = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, ndx));
                ndx += Marshal.SizeOf(station);
                m_Stations[i] = station; 
            }

            m_SrcSap = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_SrcSap);

            m_DstSap = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_DstSap);

            m_BDstSap = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx) );
            ndx += Marshal.SizeOf(m_BDstSap);

            m_FdlStation = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_FdlStation);

            m_TcpPort = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_TcpPort);

            m_BaudRate = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, ndx));
            ndx += Marshal.SizeOf(m_BaudRate);

            m_TnDelay = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_TnDelay);

            m_TsDelay = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_TsDelay);

            m_SerialPort = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, ndx));
            ndx += Marshal.SizeOf(m_SerialPort);
            
            // The address string is read as this many ASCII bytes starting right after the length
            // field.
            int len = IPAddress.NetworkToHostOrder( BitConverter.ToInt32(buffer, ndx) );
            ndx += Marshal.SizeOf(len);

            m_IpAddress = Encoding.ASCII.GetString(buffer, ndx, len);
            ndx += len;
        }

        public override int GetSize() 
        {
            int size = 0;
            
            size += Marshal.SizeOf(m_port);
            size += Marshal.SizeOf(m_device);
            size += Marshal.SizeOf(m_timeout);    
                
            // Even when the list is null, four bytes are counted for the station count that
            // Serialize always writes.
            if (m_Stations == null)
            {
                size += sizeof(int);            
            }
            else
            {
                size += sizeof(int) + (m_Stations.Length * sizeof(int));
            }
                        
            size += Marshal.SizeOf(m_SrcSap);
            size += Marshal.SizeOf(m_DstSap);
            size += Marshal.SizeOf(m_BDstSap);
            size += Marshal.SizeOf(m_FdlStation);
            size += Marshal.SizeOf(m_TcpPort);
            size += Marshal.SizeOf(m_BaudRate);
            size += Marshal.SizeOf(m_TnDelay);
            size += Marshal.SizeOf(m_TsDelay);
            size += Marshal.SizeOf(m_SerialPort);
            size += Marshal.SizeOf(typeof(int));
            size += Encoding.ASCII.GetByteCount(m_IpAddress);

            return size;
        }
        #endregion 

        #region IPcdOpenData Member

        /// <summary>
        /// Init as S-Bus/UDP or S-Bus/TCP
        /// </summary>
        /// <param name="aIpAddress">IP Address of target</param>
        /// <param name="aTcpPort">Destination UDP or TCP port number</param>
        /// <param name="aStations">S-Bus Station List</param>
        public void InitTcpIp(string aIpAddress, int aTcpPort, int[] aStations)
        {
            // This selects link kind 1. The fieldbus and serial fields keep their previous values
            // and are still serialized.
            m_IpAddress = aIpAddress;
            // The cast narrows without a check: 50000 is stored as -15536, and TcpPort reads it
            // back as 50000.
            m_TcpPort   = (short)aTcpPort;
            m_device    = 0;
            m_port      = 1;

            // Cloning keeps later changes to the caller's array from reaching this object. A null
            // array throws here.
            m_Stations  = (int[]) aStations.Clone();
        }

        /// <summary>
        /// Init FDL
        /// </summary>
        /// <param name="aIpAddress">IP Address of target</param>
        /// <param name="aTcpPort">Destination UDP or TCP port number</param>
        /// <param name="aFdlStation">Station Number of IP Interface module</param>
        /// <param name="aStations">The SBus Station List</param>
        public void InitFdl(string aIpAddress, int aTcpPort, int aFdlStation, int[] aStations)
        {
            // This selects link kind 2, with the fieldbus station narrowed to short.
            m_IpAddress  = aIpAddress;
            m_TcpPort    = (short)aTcpPort;
            m_FdlStation = (short)aFdlStation;

            m_device     = 0;
            m_port       = 2;

            m_Stations   = (int[]) aStations.Clone();
        }

        /// <summary>
        /// Init Serial
        /// </summary>
        /// <param name="aSerialPort">Serial Port to use</param>
        /// <param name="aBaudRate">Baud Rate</param>
        /// <param name="aStations">The SBus Station List</param>
        public void InitSerial(int aSerialPort, BaudRates aBaudRate, int[] aStations)
        {
            // This selects link kind 3. The numeric value of the BaudRates member is what gets
            // stored and serialized.
            m_BaudRate   = (int)aBaudRate;
            m_SerialPort = (short)aSerialPort;

            m_device     = 0;
            m_port       = 3;

            m_Stations   = (int[]) aStations.Clone();
        }

        /// <summary>
        /// Return all S-Bus Stations
        /// </summary>
        public int[] SBusStations
        {
            get
            {
                // This returns the internal array itself, so a caller that changes its elements
                // changes the stored list.
                return m_Stations;
            }
        }

        /// <summary>
        /// Vorgabe des Timeout
        /// </summary>
        public int NoResponseTimeout
        {
            get 
            { 
                return m_timeout;
            }
            set
            {
                // The setter narrows without a check, so 40000 is stored as -25536.
                m_timeout = (short)value;
            }
        }

        /// <summary>
        /// Return the used Port Type
        /// </summary>
        public PCDPort Port
        {
            get
            {
                // Only the low byte of m_port is used to form the PCDPort value.
                return (PCDPort)(byte)m_port;
            }
        }

        /// <summary>
        /// Return the S-Bus Device
        /// </summary>
        public int Device
        {
            get
            {
                return m_device;
            }
            set
            {
                m_device = (short) value;
            }
        }
        
        /// <summary>
        /// IP Address
        /// </summary>
        public string IpAddress
        {
            get 
            { 
                return m_IpAddress;
            }
        }

        /// <summary>
        /// Return the TCP or UDP Port additional Offset
        /// </summary>
        public ushort TcpPort
        {
            get
            {
                // Casting back to ushort restores ports above 32767 that were stored as negative
                // shorts.
                return (ushort)m_TcpPort;
            }
        }

        /// <summary>
        /// Return the used Source SAP for UDP Communications
        /// </summary>
        public int SourceSap
        {
            get
            {
                return m_SrcSap;
            }
            set
            {
                // All three SAP setters narrow the value to short, so only its low 16 bits are
                // kept.
                m_SrcSap = (short)value;
            }
        }

        /// <summary>
        /// Return the used Destination SAP for UDP Communications
        /// </summary>
        public int DestSap
        {
            get
            {
                return m_DstSap;
            }
            set
            {
                m_DstSap = (short)value;
            }
        }

        /// <summary>
        /// Return the used Destination Broadcast SAP for UDP Communications
        /// </summary>
        public int BroadDestSap
        {
            get
            {
                return m_BDstSap;
            }
            set
            {
                m_BDstSap = (short)value;
            }
        }

        /// <summary>
        /// The Fieldbus Station Number of the IP Interface Module
        /// </summary>
        public int FdlStation
        {
            get
            {
                return m_FdlStation;
            }
        }

        public int SerialPort
        {
            get
            {
                return m_SerialPort;
            }
        }

        public BaudRates BaudRate
        {
            get
            {
                // A stored number that matches no BaudRates member is still returned, holding that
                // raw number.
                return (BaudRates)m_BaudRate;
            }
        }

        /// <summary>
        /// The Serial Time Delay after 9 idle Bits
        /// </summary>
        public int TnDelay
        {
            get
            {
                return m_TnDelay;
            }
            set
            {
                m_TnDelay = (short)value;
            }
        }

        /// <summary>
        /// The Serial Time Delay between Blocks
        /// </summary>
        public int TsDelay
        {
            get
            {
                return m_TsDelay;
            }
            set
            {
                m_TsDelay = (short)value;
            }
        }

        #endregion
    }
}
