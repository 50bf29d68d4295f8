/*
 * Declares the contracts that link communication plugins, their host, PCD connection settings,
 * slave clients and a slave server. A plugin passes incoming requests to its host through
 * ICommPluginHost.ForwardRequest and receives outgoing telegrams through PostTelegram. An
 * ISBSlaveConnection forwards requests onward, and its ISBSlaveClient_ConnectionIfc sends requests
 * and responses back, keyed by the connection number given at RegisterConnection. Clients register
 * with an ISBSlaveServer and exchange requests and responses with it through the ForwardReqResp
 * pair.
 */
using System.Collections.Generic;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;

namespace ElveRo.CALLAREL.SBSlaveUtils.Interfaces
{
    /// <summary>
    /// Each member's value equals its bit rate in bits per second, so casting to int gives the rate
    /// directly, for example (int)CBR_9600 is 9600.
    /// </summary>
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
    };

    public interface ICommPlugin
    {
        void OpenPort(IPcdOpenData aIPcdOpenData);
        void ClosePort(IPcdOpenData aIPcdOpenData);

        string Name
        { get; }
        ICommPluginHost PluginHost
        { get; set; }
        int ID
        { get; }

        /// <summary>
        /// Hands a telegram to the plugin for transmission; the opposite direction runs through
        /// ICommPluginHost.ForwardRequest.
        /// </summary>
        void PostTelegram(IRequest aIResponse);

        void Unload();

        /// <summary>
        /// Reports the plugin's ports as two arrays returned through out parameters, one of port
        /// numbers and one of port names.
        /// </summary>
        void GetPluginPorts(out int[] oPorts, out string[] oPortNames);
    }


    public interface ICommPluginHost
    {
        LoggerProxy Logger
        { get; }

        void ForwardRequest(ICommPlugin iSource, IRequest iRequest); //from Comm-Plugin to SBSlaveUtils
    }

    /// <summary>
    /// Holds connection settings; each Init method takes the settings of one transport, TCP/IP, FDL
    /// or serial, together with a list of station numbers.
    /// </summary>
    public interface IPcdOpenData 
    {
        void InitTcpIp(string aIpAddress, int aTcpPort, int[] aStations);
        void InitFdl(string aIpAddress, int aTcpPort, int aFdlStation, int[] aSBusStations);
        void InitSerial(int aSerialPort, BaudRates aBaudRate, int[] aStations);

        int NoResponseTimeout
        { get; set; }
        int[] SBusStations
        { get; }
        PCDPort Port
        { get; }
        int Device
        { get; set;  }
        string IpAddress
        { get; }
        ushort TcpPort
        { get; }
        int SourceSap
        { get; set; }
        int DestSap
        { get; set; }
        int BroadDestSap
        { get; set; }
        int FdlStation
        { get; }
        int SerialPort
        { get; }
        BaudRates BaudRate
        { get; }
        int TnDelay
        { get; set;  }
        int TsDelay
        { get; set;  }
    };


    public interface ISBSlaveClient_ConnectionIfc
    {
        LoggerProxy Logger
        { get; }

        /// <summary>
        /// The integer pairs the connection with a PCD connection number, and the same pair is
        /// passed again to UnregisterConnection.
        /// </summary>
        void RegisterConnection(ISBSlaveConnection iISBSlaveConnection, int ipcdConn);
        void UnregisterConnection(ISBSlaveConnection iISBSlaveConnection, int ipcdConn);

        /// <summary>
        /// Returns an IRequest, so the caller gets a reply object back from the call itself;
        /// SendRequests does the same for a whole list.
        /// </summary>
        IRequest SendRequest(ISBSlaveConnection iISBSlaveConnection, IRequest iRequest);	//from SBSlaveUtils to client
        List<IRequest> SendRequests(ISBSlaveConnection iISBSlaveConnection, List<IRequest> iRequests);	//from SBSlaveUtils to client
        void SendResponse(ISBSlaveConnection iISBSlaveConnection, IRequest iResponse);	//from SBSlaveUtils to client
    }


    public interface ISBSlaveClient_ServerIfc
    {
        void ForwardReqResp(IRequest iReqResp);	//from CSys to SBSlaveUtils
        void Close();
    }


    public interface ISBSlaveConnection
    {
        ISBSlaveClient_ConnectionIfc SBSlaveClient
        { get; }
        int PcdConn
        { get; }
        /// <summary>
        /// Exposed alongside PcdConn for the request path through ForwardRequest.
        /// </summary>
        int TransactionTimeout
        { get; }

        void ForwardRequest(IRequest iRequest);		//from SBSlaveUtils to CSys
    }


    public interface ISBSlaveRequestHandler
    {
        /// <summary>
        /// Takes one request and returns an IRequest as its result.
        /// </summary>
        IRequest HandleSBusRequest(IRequest iRequest);
    }


    public interface ISBSlaveServer
    {
        void RegisterClient(ISBSlaveClient_ServerIfc iSBSlaveClient);
        void UnregisterClient(ISBSlaveClient_ServerIfc iSBSlaveClient);
        /// <summary>
        /// Carries the sending client, so the server can tell which registered client the request
        /// or response came from.
        /// </summary>
        void ForwardReqResp(IRequest iReqResp, ISBSlaveClient_ServerIfc iSBSlaveClient);	//from Client to SBSlaveUtils
    }
}
