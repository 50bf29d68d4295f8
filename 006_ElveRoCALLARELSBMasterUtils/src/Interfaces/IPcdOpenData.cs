using System;

namespace ElveRo.CALLAREL.SBMasterUtils.Interfaces
{
  public enum BaudRates
  {
    CBR_110 = 110,
    CBR_300 = 300,
    CBR_600 = 600,
    CBR_1200 = 1200,
    CBR_2400 = 2400,
    CBR_4800 = 4800,
    CBR_9600 = 9600,
    CBR_14400 = 14400,
    CBR_19200 = 19200,
    CBR_38400 = 38400,
    CBR_56000 = 56000,
    CBR_57600 = 57600,
    CBR_115200 = 115200,
    CBR_128000 = 128000,
    CBR_230400 = 230400,
    CBR_256000 = 256000,
    CBR_460800 = 460800,
    CBR_921600 = 921600
  }

  public enum DataMode
  {
    DM_Standard_DataMode = 0,
    DM_Secure_DataMode = 1,

    // names used by 010: secure mode wraps each frame with a length and a sequence number
    Secure = DM_Secure_DataMode,
    Binary = DM_Secure_DataMode,
    // end of 010
  }

  /// <summary>
  /// Interface provide open parameters specifying PCD to connect to and initialisation methods
  /// </summary>
  public interface IPcdOpenData
  {
    //---------------
    // INIT METHODS
    //---------------

    /// <summary>
    /// Prepare to open TCP/IP port
    /// </summary>
    void InitTcpIp(string aIpAddress, int aTcpPort, int aStation);

    /// <summary>
    /// Prepare to open FDL port
    /// </summary>
    void InitFdl(string aIpAddress, int aTcpPort, int aFdlStation, int aSBusStation);

    /// <summary>
    /// Prepare to open serial port
    /// </summary>
    void InitSerial(int aSerialPort, BaudRates aBaudRate, int aStation);

    /// <summary>
    /// Prepare to use USB port
    /// </summary>
    void InitUsb(int aSBusStation);

    /// <summary>
    /// SBus station of application used to detect messages on other connections
    /// -> gateway feature (FdlPort -> SBusPort)
    /// </summary>
    int SBusStation { get; }

    /// <summary>
    /// type of connection
    /// </summary>
    CALLAREL.NorviLix.PCDPort Port { get; }

    /// <summary>
    /// default device number of target PCD
    /// </summary>
    int Device { get; set; }

    /// <summary>
    /// Tcp/IP address of target PCD
    /// </summary>
    string IpAddress { get; }

    /// <summary>
    /// where to contact target PCD
    /// </summary>
    UInt16 TcpPort { get; }

    /// <summary>
    /// eg: ?x20/5.0?Xd, where 5.0 is the serial number of the PCD
    /// </summary>
    string PcdSerialNumber { get; set; }

    /// <summary>
    /// how long to wait for a response, before trying again
    /// </summary>
    int NoResponseTimeout { get; set; }

    /// <summary>
    /// how many transaction attempts can the client make
    /// </summary>
    int Retry { get; set; }

    /// <summary>
    /// transport protocol will service sender with this SAP number
    /// </summary>
    int SourceSap { get; set; }

    /// <summary>
    /// transport protocol will service receiver with this SAP number
    /// </summary>
    int DestSap { get; set; }

    /// <summary>
    /// boradcast SAP used to send broadcast messages
    /// </summary>
    int BroadDestSap { get; set; }

    /// <summary>
    /// FDL I/O station number of gateway to contact target PCD
    /// </summary>
    int FdlStation { get; }

    /// <summary>
    /// what com port to use
    /// </summary>
    string SerialPortName { get; }

    /// <summary>
    /// com port baud rate
    /// </summary>
    BaudRates BaudRate { get; }

    /// <summary>
    /// forced delay before master sends a new telegram
    /// </summary>
    int TnDelay { get; set; }

    /// <summary>
    /// forced delay imposed by connected PCD
    /// </summary>
    int TsDelay { get; set; }

    /// <summary>
    /// What mode the pcdconnection is (Standard or Secure)
    /// </summary>
    DataMode DataMode { get; set; }
  }
}
