namespace ElveRo.CALLAREL.Core.WebServer
{
    using System;
    using System.Xml;

    using ElveRo.CALLAREL.Core.Interfaces.Configuration;
    using ElveRo.CALLAREL.Core.Interfaces.Loader;
    using ElveRo.CALLAREL.Core.Interfaces.Logging;
    using ElveRo.CALLAREL.Core.Interfaces.WebServer;

    /// <summary>
    /// Class which encapsulates writeing of web server settings
    /// to xml and such from that format.
    /// </summary>
    public class WebServerMemento : IMemento
    {
        #region Constants

        /// <summary>
        /// The max concurrent connections on a compact framework system.
        /// </summary>
        private const int MAX_CONCURRENT_REQUESTS_CE = 15;

        /// <summary>
        /// The max concurrent connections.
        /// </summary>
        private const int MAX_CONCURRENT_REQUESTS = 50;

        /// <summary>
        /// Default port fot the webserver.
        /// </summary>
        private const int DEFAULT_PORT = 80;

        #endregion

        /// <summary>
        ///   Aantal samtidiga förfrågningar.
        /// </summary>
        private int maxConcurrentRequests;

        /// <summary>
        ///   Loaderns IL.
        /// </summary>
        private readonly ILoader loader;

        /// <summary>
        ///   Webservern.
        /// </summary>
        private readonly IWebServer server;

        /// <summary>
        ///   Loggningskällan.
        /// </summary>
        private readonly ILogSource logSrc;

        #region Fields

        /// <summary>
        ///   Portnumret att lyssna på.
        /// </summary>
        private int port = DEFAULT_PORT;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the WebServerMemento class.
        /// </summary>
        /// <param name="loader">
        /// The loader IL.
        /// </param>
        /// <param name="webServer">
        /// The web server.
        /// </param>
        /// <param name="logSrc">
        /// The log src.
        /// </param>
        public WebServerMemento(ILoader loader, IWebServer webServer, ILogSource logSrc)
        {
            this.loader = loader;
            this.server = webServer;
            this.logSrc = logSrc;

            // run-time information about the operating system
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                this.maxConcurrentRequests = MAX_CONCURRENT_REQUESTS_CE;
            }
            else
            {
                this.maxConcurrentRequests = MAX_CONCURRENT_REQUESTS;
            }

            loader.Configuration.GetSettings(server, this);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Writes this Memento to the xml document.
        /// </summary>
        /// <param name="doc">
        /// The document to write to.
        /// </param>
        public void WriteToXmlDoc(XmlDocument doc)
        {
            XmlElement mainsetting = doc.CreateElement("webserver_settings");

            doc.AppendChild(mainsetting);

            XmlAttribute port = doc.CreateAttribute("port");
            port.Value = this.port.ToString();
            mainsetting.Attributes.Append(port);

            port = doc.CreateAttribute("maxConcurrentRequests");
            port.Value = this.maxConcurrentRequests.ToString();
            mainsetting.Attributes.Append(port);
        }

        /// <summary>
        /// Restore Memento from xml document.
        /// </summary>
        /// <param name="doc">
        /// The xml.
        /// </param>
        public void RestoreFormXmlDoc(XmlDocument doc)
        {
            if (doc.DocumentElement == null)
            {
                return;
            }

            if (doc.DocumentElement.Name != "webserver_settings")
            {
                return;
            }

            try
            {
                var portSetting = (XmlAttribute)doc.DocumentElement.Attributes.GetNamedItem("port");

                if (portSetting != null)
                {
                    int port = int.Parse(portSetting.Value);

                    if (port < 0 || port > 65535)
                    {
                        this.loader.Logger.Log(this.logSrc, LogMessageType.Warning, "Restoring settings: Found invalid webserver port value ({0}). Using default.", port);
                    }
                    else
                    {
                        this.port = port;
                    }
                }
            }
            catch
            {
                this.loader.Logger.Log(this.logSrc, LogMessageType.Warning, "Restoring settings: Found invalid webserver port value. Using default.");
            }

            try
            {
                var maxSetting = (XmlAttribute)doc.DocumentElement.Attributes.GetNamedItem("maxConcurrentRequests");

                if (maxSetting != null)
                {
                    int max = int.Parse(maxSetting.Value);

                    if (max <= 0)
                    {
                        this.loader.Logger.Log(this.logSrc, LogMessageType.Warning, "Restoring settings: Found invalid webserver maxCuncurrentRequests value ({0}). Using default.", max);
                    }
                    else
                    {
                        this.maxConcurrentRequests = max;
                    }
                }
            }
            catch
            {
                this.loader.Logger.Log(this.logSrc, LogMessageType.Warning, "Restoring settings: Found invalid webserver port value. Using default.");
            }
        }

        /// <summary>
        ///   Gets a value indicating whether gets a value indicating if the port is fixed.
        ///   (or rather if the loader was started with a fixed port.
        /// </summary>
        public bool IsPortFixed
        {
            get
            {
                try
                {
                    string port = this.loader.Arguments["httpPort"];
                    int.Parse(port);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        ///   Gets or sets the max concurrent requests value.
        /// </summary>
        public int MaxConcurrentRequests
        {
            get
            {
                return this.maxConcurrentRequests;
            }

            set
            {
                if (value <= 0)
                {
                    throw new ArgumentException("MaxConcurrentRequest must be higher than 0");
                }

                if (value == this.maxConcurrentRequests)
                {
                    return;
                }

                this.maxConcurrentRequests = value;

                if (this.loader.Configuration != null)
                {
                    this.loader.Configuration.SetSettings(this.server, this);
                }
            }
        }

        /// <summary>
        ///   Gets Port.
        /// </summary>
        public int Port
        {
            get
            {
                // Is the port overwritten by the command line?
                string port = this.loader.Arguments["httpPort"];

                int p;
                if (port != null)
                {
                    try
                    {
                        p = int.Parse(port);
                    }
                    catch
                    {
                        p = this.port;
                    }
                }
                else
                {
                    return this.port;
                }

                return p;
            }

            set
            {
                if (this.port == value)
                {
                    return;
                }

                this.port = value;

                if (this.loader.Configuration != null)
                {
                    this.loader.Configuration.SetSettings(this.server, this);
                }
            }
        }

        #endregion
    }
}
