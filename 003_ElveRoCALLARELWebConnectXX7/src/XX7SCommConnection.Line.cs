using System;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.WebConnect.XX7
{
    /// <summary>
    /// Opening and closing the line to the station through SCommXX7.
    /// </summary>
    public partial class XX7SCommConnection
    {
        /// <summary>
        /// Opens a connection to the station of the dispatcher on its serial port.
        /// </summary>
        public void Connect(WebConnect wc, PcdConnectionDispatcher disp)
        {
            this.wc = wc;
            this.disp = disp;
            noResponseTimeout = RESPONSE_TIMEOUT;
            xx7conn = GetConnectionNo();
            wc.Log(LogMessageType.XX7Comm, "xx7: Connecting {0} on {1} as connection {2}", disp.StationSettings.Name, disp.StationSettings.Port, xx7conn);
            scommXX7.AllEvts += scommXX7_AllEvts;
            try
            {
                scommXX7.Connect(xx7conn, GetSerialPort(disp.StationSettings.Port));
            }
            catch (Exception e)
            {
                scommXX7.AllEvts -= scommXX7_AllEvts;
                throw new CommException(e.Message, "1", "XX7SCommConnection::Connect()");
            }
            connState = ConnectionState.Connected;
        }

        /// <summary>
        /// Closes the connection to the station.
        /// </summary>
        public void Disconnect()
        {
            connState = ConnectionState.Disconnected;
            scommXX7.AllEvts -= scommXX7_AllEvts;
            scommXX7.Disconnect(xx7conn);
        }
    }
}
