namespace ElveRo.CALLAREL.Core.Logger.RemoteLog
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    using ElveRo.CALLAREL.Core.Interfaces.Component;
    using ElveRo.CALLAREL.Core.Interfaces.Loader;
    using ElveRo.CALLAREL.Core.Interfaces.Logging;

    /// <summary>
    /// Class so send log messages remotely.
    /// </summary>
    public class RemoteLogger : AComponent, ILogger
    {
        #region Constants

        /// <summary>
        ///   ComponentId.
        /// </summary>
        private const string ID = "ElveRo.CALLAREL.Logger.RemoteLog.RemoteLogger";

        /// <summary>
        ///   Component name.
        /// </summary>
        private const string NAME = "Remote Logger";

        /// <summary>
        ///   Start prio of logger.
        /// </summary>
        private const int PRIO = 0;

        /// <summary>
        ///   Starts by default.
        /// </summary>
        private const bool START_BY_DEFAULT = true;

        /// <summary>
        ///   Disablable.
        /// </summary>
        private const bool DISABLABLE = false;

        /// <summary>
        ///   Default remote host.
        /// </summary>
        private const string DEFAULT_LOG_HOST = "localhost";

        /// <summary>
        ///   Default remote port.
        /// </summary>
        private const int DEFAULT_LOG_PORT = 1749;

        #endregion

        #region Fields

        /// <summary>
        ///   The host which should receive the messages.
        /// </summary>
        private string host = DEFAULT_LOG_HOST;

        /// <summary>
        ///   The port which should receive the messages.
        /// </summary>
        private int port = DEFAULT_LOG_PORT;

        /// <summary>
        ///   Lock object.
        /// </summary>
        private object loggerLock = new object();

        /// <summary>
        ///   The udp client for sending the messages.
        /// </summary>
        private UdpClient udpClient;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the RemoteLogger class.
        /// </summary>
        public RemoteLogger()
            : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE)
        {
            // Try to start the logging
            this.Start(null);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Log.
        /// </summary>
        /// <param name="src">
        /// Source of log.
        /// </param>
        /// <param name="type">
        /// Type of log.
        /// </param>
        /// <param name="fmtMsg">
        /// Format string.
        /// </param>
        /// <param name="objects">
        /// Arguments to formatstring.
        /// </param>
        public void Log(ILogSource src, LogMessageType type, string fmtMsg, params object[] objects)
        {
            if (!this.IsRunning)
            {
                return;
            }

            lock (this.loggerLock)
            {
                if (this.udpClient == null)
                {
                    return;
                }

                string msg;
                try
                {
                    msg = string.Format(fmtMsg, objects);
                }
                catch
                {
                    msg = "Illegal formated message: " + fmtMsg;
                }

                // Prepend message with level
                msg = LogMessageTypeNames.ToCanonicalString(type) + '|' + msg;
                byte[] sendbuff = Encoding.ASCII.GetBytes(msg);

                // convert host and port to ipendpoint
                IPEndPoint ep = null;
                try
                {
                    ep = new IPEndPoint(IPAddress.Parse(this.host), this.Port);
                }
                catch
                {
                }

                try
                {
                    if (ep != null)
                    {
                        this.udpClient.Send(sendbuff, sendbuff.Length, ep);
                    }
                    else
                    {
                        this.udpClient.Send(sendbuff, sendbuff.Length, this.host, this.Port);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Get the most recent loggings.
        /// </summary>
        /// <param name="lines">
        /// How many lines to get.
        /// </param>
        /// <param name="reverse">
        /// Should the order be reversed.
        /// </param>
        /// <returns>
        /// The log messages (all).
        /// </returns>
        public string[] GetLatestLogMessages(int lines, bool reverse)
        {
            throw new NotSupportedException("This the remote logger doesn't support this feature");
        }

        #endregion

        #region Properties

        /// <summary>
        ///   Gets or sets Port.
        /// </summary>
        public int Port
        {
            get
            {
                return this.port;
            }

            set
            {
                this.port = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does the actual sarting.
        /// </summary>
        /// <param name="loader">
        /// The referance to loader.
        /// </param>
        protected override void DoStart(ILoader loader)
        {
            lock (this.loggerLock)
            {
                // Default do not sent as broadcast.
                this.udpClient = new UdpClient();
            }
        }

        /// <summary>
        /// Does the actrual stopping of the component.
        /// </summary>
        protected override void DoStop()
        {
            lock (this.loggerLock)
            {
                try
                {
                    this.udpClient.Close();
                }
                catch
                {
                }

                this.udpClient = null;
            }
        }
        #endregion
    }
}
