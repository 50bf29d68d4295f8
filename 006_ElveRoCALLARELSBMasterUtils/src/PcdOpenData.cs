/*
 * Holds the parameters for opening a connection to a PCD over TCP/IP, FDL, serial or USB, and
 * converts them to and from a flat byte buffer. An Init method picks the connection type and fills
 * the fields that type needs, while the default constructor supplies values for the rest.
 * Serialize, Deserialize and GetSize walk the same fields in the same order: thirteen fixed-size
 * numbers in network byte order, then three ASCII strings each preceded by a four-byte length,
 * then the data mode. The properties expose the short and int fields as ints or enums, casting on
 * every get and set.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using ElveRo.CALLAREL.NorviLix.Serialize;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;


namespace ElveRo.CALLAREL.SBMasterUtils
{
  /// <summary>
  /// The fields are public and are also reached through the IPcdOpenData properties, so a change
  /// made through either path is what Serialize writes.
  /// </summary>
  public class PcdOpenData : CSerialize, IPcdOpenData
  {
    //--------------
    // MEMBERS
    //--------------
    public short m_port;
    /// <summary>
    /// Each short field takes two bytes in the buffer. The int property setters truncate to 16
    /// bits, so only values within -32768..32767 read back unchanged.
    /// </summary>
    public short m_device;
    public short m_timeout;
    public short m_station;
    public short m_retry;
    public short m_SrcSap;
    public short m_DstSap;
    public short m_BDstSap;
    public short m_FdlStation;
    public short m_TcpPort;
    /// <summary>
    /// Stored as an int, which takes four bytes in the buffer, because rates such as 921600 do not
    /// fit in a short.
    /// </summary>
    public int m_BaudRate;
    public short m_TnDelay;
    public short m_TsDelay;
    /// <summary>
    /// The three strings are written as ASCII. Encoding.GetByteCount throws ArgumentNullException
    /// on null, so none of them may be null when Serialize or GetSize runs.
    /// </summary>
    public string m_SerialPortName;
    public string m_IpAddress;
    public string m_SerialNumber;
    /// <summary>
    /// The default constructor does not set this, so it starts at 0, which is DM_Standard_DataMode.
    /// </summary>
    public int m_DataMode;

    //--------------
    // CONSTRUCTORS
    //--------------
    public PcdOpenData(byte[] buffer) : base(buffer)
    {
    }

    /// <summary>
    /// m_port stays 0 until an Init method sets the connection type.
    /// </summary>
    public PcdOpenData()
    {
      m_port = 0;
      m_device = 0;
      m_IpAddress = "127.0.0.1";
      // The global port number is cast to short, and TcpPort casts it back to ushort, so a value
      // above 32767 still reads out unchanged.
      m_TcpPort = (short)Globals.PCD_SOCKET_UDP_PORT_NUMBER;
      m_station = 0;
      // Retry, NoResponseTimeout and the SAP values go through their property setters, which cast
      // each value to short.
      Retry = 3;
      NoResponseTimeout         = 500;
      SourceSap = Globals.PCD_NETLINK_SRC_SAP;
      DestSap = Globals.PCD_NETLINK_DST_SAP;
      BroadDestSap = Globals.PCD_NETLINK_DST_B_SAP;
      m_FdlStation = 1;
      m_SerialPortName = "COM1";
      m_BaudRate = (int)BaudRates.CBR_9600;
      m_TnDelay = 1;
      m_TsDelay = 0;
      // Starting with an empty string rather than null lets Serialize and GetSize count its bytes.
      m_SerialNumber = ""; 
    }

    ~PcdOpenData()
    {
    }

    /// <summary>
    /// Returns the string representation of this instance
    /// </summary>
    /// <returns>The string representation</returns>
    public override string ToString()
    {
      string s = "SBusStation:{0}, Port:{1}, Device:{2}, IpAddress:{3}, TcpPort:{4}, NoResponseTimeout:{5}, Retry:{6}, SourceSap:{7}, DestSap:{8}, BroadDestSap:{9}, FdlStation:{10}, SerialPortName:{11}, BaudRate:{12}, TnDelay:{13}, TsDelay:{14}, SerialNumber:{15}";
      // A null format provider means the current culture formats the numbers.
      return string.Format(null, s, SBusStation, Port, Device, IpAddress, TcpPort, NoResponseTimeout, Retry, SourceSap, DestSap, BroadDestSap, FdlStation, SerialPortName, BaudRate, TnDelay, TsDelay, PcdSerialNumber);
    }

    //------------
    // SERIALIZATION
    //------------
    public override byte[] Serialize()
    {
      // GetSize must count exactly what the steps below write. Otherwise Array.Copy runs past the
      // end of Result, or the array is left with unused trailing zero bytes.
      int cbNeeded = GetSize();
      byte[] Result = new byte[cbNeeded];

      byte[] buffer;
      int offset = 0;

      // IPAddress.HostToNetworkOrder on a short returns a short, so each of these steps writes two
      // big-endian bytes. BitConverter's output length sets how far the offset moves.
      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_port));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_device));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_timeout));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_station));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_retry));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_SrcSap));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_DstSap));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_BDstSap));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_FdlStation));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_TcpPort));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      // The baud rate is an int, so this step writes four bytes. With the default of 9600 they are
      // 00 00 25 80.
      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_BaudRate));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_TnDelay));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_TsDelay));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;


      // cbNeeded is reused here as the string's byte count. The four-byte big-endian length goes
      // first so Deserialize knows how many ASCII bytes to read; "COM1" is written as 00 00 00 04
      // followed by its four characters.
      cbNeeded = Encoding.ASCII.GetByteCount(m_SerialPortName);

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(cbNeeded));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = Encoding.ASCII.GetBytes(m_SerialPortName);
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      cbNeeded = Encoding.ASCII.GetByteCount(m_IpAddress);

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(cbNeeded));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = Encoding.ASCII.GetBytes(m_IpAddress);
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;


      // An empty serial number writes only a zero length prefix and no text bytes.
      cbNeeded = Encoding.ASCII.GetByteCount(m_SerialNumber);

      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(cbNeeded));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      buffer = Encoding.ASCII.GetBytes(m_SerialNumber);
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      //SecureDataMode
      buffer = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_DataMode));
      Array.Copy(buffer, 0, Result, offset, buffer.Length);
      offset += buffer.Length;

      // offset now equals GetSize(). With the default values that is 28 fixed bytes, 12 bytes of
      // length prefixes, 13 string bytes and 4 bytes for the data mode, 57 in all.
      return Result;
    }

    /// <summary>
    /// Reads the fields in exactly the order Serialize writes them, swapping each back to host
    /// order. Marshal.SizeOf gives 2 for a short and 4 for an int, matching the bytes that
    /// Serialize produced.
    /// </summary>
    public override void Deserialize(byte[] buffer)
    {
      int offset = 0;
      int cbLength;

      // BitConverter reads the two bytes in host order, and NetworkToHostOrder then reverses them
      // on a little-endian machine, undoing the swap made when writing.
      m_port = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_port);

      m_device = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_device);

      m_timeout = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_timeout);

      m_station = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_station);

      m_retry = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_retry);

      m_SrcSap = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_SrcSap);

      m_DstSap = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_DstSap);

      m_BDstSap = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_BDstSap);

      m_FdlStation = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_FdlStation);

      m_TcpPort = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_TcpPort);

      m_BaudRate = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, offset));
      offset += Marshal.SizeOf(m_BaudRate);

      m_TnDelay = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_TnDelay);

      m_TsDelay = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, offset));
      offset += Marshal.SizeOf(m_TsDelay);

      // Each string's length is read first, and then exactly that many bytes are decoded as ASCII.
      // The offset of every later field therefore depends on the earlier string lengths.
      cbLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, offset));
      offset += Marshal.SizeOf(cbLength);

      m_SerialPortName = Encoding.ASCII.GetString(buffer, offset, cbLength);
      offset += cbLength;


      cbLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, offset));
      offset += Marshal.SizeOf(cbLength);

      m_IpAddress = Encoding.ASCII.GetString(buffer, offset, cbLength);
      offset += cbLength;


      cbLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, offset));
      offset += Marshal.SizeOf(cbLength);

      m_SerialNumber = Encoding.ASCII.GetString(buffer, offset, cbLength);
      offset += cbLength;

      //SecureDataMode
      m_DataMode = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, offset));
      offset += Marshal.SizeOf(m_DataMode);
    }

    /// <summary>
    /// Adds 12 shorts at 2 bytes each and the baud rate at 4, giving 28 fixed bytes. It then adds 4
    /// plus the ASCII length for each of the three strings, and finally 4 for the data mode.
    /// </summary>
    public override int GetSize()
    {
      int Result = 0;

      Result += Marshal.SizeOf(m_port);
      Result += Marshal.SizeOf(m_device);
      Result += Marshal.SizeOf(m_timeout);
      Result += Marshal.SizeOf(m_station);
      Result += Marshal.SizeOf(m_retry);
      Result += Marshal.SizeOf(m_SrcSap);
      Result += Marshal.SizeOf(m_DstSap);
      Result += Marshal.SizeOf(m_BDstSap);
      Result += Marshal.SizeOf(m_FdlStation);
      Result += Marshal.SizeOf(m_TcpPort);
      Result += Marshal.SizeOf(m_BaudRate);
      Result += Marshal.SizeOf(m_TnDelay);
      Result += Marshal.SizeOf(m_TsDelay);

      Result += Marshal.SizeOf(typeof(int));
      Result += Encoding.ASCII.GetByteCount(m_SerialPortName);

      Result += Marshal.SizeOf(typeof(int));
      Result += Encoding.ASCII.GetByteCount(m_IpAddress);

      Result += Marshal.SizeOf(typeof(int));
      Result += Encoding.ASCII.GetByteCount(m_SerialNumber);

      Result += Marshal.SizeOf(m_DataMode);

      return Result;
    }

    //--------------
    // INIT METHODS
    //--------------

    public void InitTcpIp(string aIpAddress, int aTcpPort, int aStation)
    {
      // Selects TCP/IP and resets the device number to 0. The FDL station, serial port name and
      // baud rate keep whatever they held.
      m_IpAddress = aIpAddress;
      // A port such as 50000 is stored as -15536 by this cast, and TcpPort's ushort cast reads it
      // back as 50000.
      m_TcpPort = (short)aTcpPort;
      m_station = (short)aStation;
      m_device = 0;
      m_port = (short)PCDPort.TcpIpPort;
    }

    /// <summary>
    /// Sets the same address fields as InitTcpIp plus the FDL station. The S-Bus station goes into
    /// m_station, which SBusStation returns.
    /// </summary>
    public void InitFdl(string aIpAddress, int aTcpPort, int aFdlStation, int aSBusStation)
    {
      m_IpAddress = aIpAddress;
      m_TcpPort = (short)aTcpPort;
      m_FdlStation = (short)aFdlStation;
      m_station = (short)aSBusStation;
      m_device = 0;
      m_port = (short)PCDPort.FdlPort;
    }

    /// <summary>
    /// Keeps the port name exactly as given. The int overload below is the one IPcdOpenData
    /// declares, and it builds the name from the number, so 3 becomes COM3.
    /// </summary>
    public void InitSerial(string serialPort, BaudRates aBaudRate, int aStation)
    {
      m_station = (short)aStation;
      m_BaudRate = (int)aBaudRate;
      m_SerialPortName = serialPort;
      m_device = 0;
      m_port = (short)PCDPort.SerialPort;
    }

    public void InitSerial(int aSerialPort, BaudRates aBaudRate, int aStation)
    {
      m_station = (short)aStation;
      m_BaudRate = (int)aBaudRate;
      m_SerialPortName = "COM" + aSerialPort;
      m_device = 0;
      m_port = (short)PCDPort.SerialPort;
    }

    /// <summary>
    /// Unlike the other Init methods, this leaves m_device and every address, port name and baud
    /// field as they were.
    /// </summary>
    public void InitUsb(int aSBusStation)
    {
      m_station = (short)aSBusStation;
      m_port = (short)PCDPort.UsbPort;
    }

    /// <summary>
    /// SBus station of application used to detect messages on other connections
    /// -> gateway feature (FdlPort -> SBusPort)
    /// </summary>
    public int SBusStation
    {
      get { return m_station; }
    }

    /// <summary>
    /// type of connection
    /// </summary>
    public PCDPort Port
    {
      get
      {
        // Casting through byte keeps only the low eight bits of m_port before the value is
        // converted to PCDPort.
        return (PCDPort)(byte)m_port;
      }
    }

    /// <summary>
    /// default device number of target PCD
    /// </summary>
    public int Device
    {
      get { return m_device; }
      set { m_device = (short)value; }
    }

    /// <summary>
    /// Tcp/IP address of target PCD
    /// </summary>
    public string IpAddress
    {
      get { return m_IpAddress; }
    }

    /// <summary>
    /// where to contact target PCD (default is Globals.PCD_SOCKET_UDP_PORT_NUMBER)
    /// </summary>
    public ushort TcpPort
    {
      get { return (ushort)(m_TcpPort); }
    }

    /// <summary>
    /// eg: ?x20/5.0?Xd, where 5.0 is the serial number of the PCD
    /// </summary>
    public string PcdSerialNumber
    {
      get { return m_SerialNumber; }
      set { m_SerialNumber = value; }
    }

    /// <summary>
    /// how long to wait for a response, before trying again (default is 500)
    /// </summary>
    public int NoResponseTimeout
    {
      // The getter widens the short. A value set above 32767 wraps, so 40000 reads back as -25536.
      get { return m_timeout; }
      set { m_timeout = (short)value; }
    }

    /// <summary>
    /// how many transaction attempts can the client make (default is 3)
    /// </summary>
    public int Retry
    {
      get { return m_retry; }
      set { m_retry = (short)value; }
    }

    /// <summary>
    /// transport protocol will service sender with this SAP number (default is Globals.PCD_NETLINK_SRC_SAP)
    /// </summary>
    public int SourceSap
    {
      get { return m_SrcSap; }
      set { m_SrcSap = (short)value; }
    }

    /// <summary>
    /// transport protocol will service receiver with this SAP number (default is Globals.PCD_NETLINK_DST_SAP)
    /// </summary>
    public int DestSap
    {
      get { return m_DstSap; }
      set { m_DstSap = (short)value; }
    }

    /// <summary>
    /// boradcast SAP used to send broadcast messages (default is Globals.PCD_NETLINK_DST_B_SAP)
    /// </summary>
    public int BroadDestSap
    {
      get { return m_BDstSap; }
      set { m_BDstSap = (short)value; }
    }

    /// <summary>
    /// FDL I/O station number of gateway to contact target PCD
    /// </summary>
    public int FdlStation
    {
      get { return m_FdlStation; }
    }

    /// <summary>
    /// what com port to use
    /// </summary>
    public string SerialPortName
    {
      get { return m_SerialPortName; }
    }

    /// <summary>
    /// com port baud rate (default is BaudRates.CBR_9600)
    /// </summary>
    public BaudRates BaudRate
    {
      // An int read from a buffer is cast without a range check, so a rate missing from BaudRates
      // comes back as a plain numeric enum value.
      get { return (BaudRates)m_BaudRate; }
    }

    /// <summary>
    /// forced delay before master sends a new telegram
    /// </summary>
    public int TnDelay
    {
      get { return m_TnDelay; }
      set { m_TnDelay = (short)value; }
    }

    /// <summary>
    /// forced delay imposed by connected PCD
    /// </summary>
    public int TsDelay
    {
      get { return m_TsDelay; }
      set { m_TsDelay = (short)value; }
    }

    /// <summary>
    /// What mode the pcdconnection is (Standard or Secure)
    /// </summary>
    public ElveRo.CALLAREL.SBMasterUtils.Interfaces.DataMode DataMode
    {
      // DataMode.Secure and DataMode.Binary both equal DM_Secure_DataMode, so either one stores 1
      // and reads back as that same value.
      get { return (ElveRo.CALLAREL.SBMasterUtils.Interfaces.DataMode)m_DataMode; }
      set { m_DataMode = (int)value; }
    }
  }
}
