/*
 * The parts of the WebConnect component that its PCD connections use: its log, the station a dispatcher
 * serves, the connection interfaces and state, and the communication error.
 */
using System;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;

namespace ElveRo.CALLAREL.WebConnect
{
    /// <summary>
    /// The WebConnect component as its connections see it: the source of their log messages.
    /// </summary>
    public class WebConnect : ILogSource
    {
        private readonly ILogger logger;

        public WebConnect(ILogger logger)
        {
            this.logger = logger;
        }

        public string ShortLogName { get { return "WC"; } }

        public LogMessageType DefaultEnabledLogMessageTypes { get { return LogMessageType.Error | LogMessageType.Info; } }

        public LogMessageType SendsLogMessageTypes { get { return LogMessageType.All; } }

        public void Log(LogMessageType type, string fmtMsg, params object[] objects)
        {
            if (logger != null)
                logger.Log(this, type, fmtMsg, objects);
        }
    }

    /// <summary>
    /// The settings of the station (PCD) that a dispatcher serves.
    /// </summary>
    public class StationSettings
    {
        /// <summary>
        /// The station's name: the first part of the path of its pages in WebConnect's URLs.
        /// </summary>
        public string Name;

        /// <summary>
        /// The serial port the station hangs on ("COM1", ...).
        /// </summary>
        public string Port;
    }

    /// <summary>
    /// Hands the web requests for one station to the connection to it.
    /// </summary>
    public class PcdConnectionDispatcher
    {
        private readonly StationSettings stationSettings;

        public PcdConnectionDispatcher(StationSettings stationSettings)
        {
            this.stationSettings = stationSettings;
        }

        public StationSettings StationSettings
        {
            get { return stationSettings; }
        }
    }

    public enum ConnectionState
    {
        Disconnected,
        Connected
    }

    /// <summary>
    /// A connection to a station that fetches web resources from it.
    /// </summary>
    public interface IPcdConnection
    {
        ConnectionState ConnectionState { get; }

        /// <summary>
        /// Fetches the resource of the request; the answer goes piece by piece to responseHandler, a failure
        /// as its exception.
        /// </summary>
        void GetResource(IHttpRequest request, PartitialResponseHandler responseHandler);
    }

    /// <summary>
    /// A connection to an XX7 station.
    /// </summary>
    public interface IXX7PcdConnection
    {
        bool WillRespondedContentLengthBeCorrect(IHttpRequest request);
    }

    /// <summary>
    /// A failure of the communication with a station: message, error code and where it happened.
    /// </summary>
    public class CommException : Exception
    {
        private readonly string code;
        private readonly string location;
        private readonly bool fatal;

        public CommException(string message, string code, string location)
            : this(message, code, location, true)
        {
        }

        public CommException(string message, string code, string location, bool fatal)
            : base(message)
        {
            this.code = code;
            this.location = location;
            this.fatal = fatal;
        }

        public string Code { get { return code; } }

        public string Location { get { return location; } }

        /// <summary>
        /// True when the connection can't be used any more.
        /// </summary>
        public bool Fatal { get { return fatal; } }
    }
}
