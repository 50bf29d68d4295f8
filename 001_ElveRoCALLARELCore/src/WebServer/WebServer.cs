using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using MiniHttpd;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Interfaces.FileServer;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;
using ElveRo.CALLAREL.Core.Interfaces.WebConfig;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Loader;

namespace ElveRo.CALLAREL.Core.WebServer
{
    /// <summary>
    /// Implementates a small http server (<see cref="IWebServer"/>)
    /// It allows other components to register content providers via <see cref="ILoader.GetComponentByInterface"/> and 
    /// <see cref="IWebContentProvider"/>. 
    /// </summary>
    /// <internal>
    /// Config extensions:
    /// - each other content provider is allowed to add a extension here
    /// - there are two other extensions:
    ///   - settings page: offering possibility to change port, allow dir listing and change webpages-directory
    ///     (gets its data by "SetWebServerSettings", "GetWebServerSettings");
    ///     registered by constructor; subset of extension defined in FileServer?
    /// </internal>
    public class WebServer : AComponent, ILoadable, ILogSource, IWebServer, IComponent, IWebConfigContentProvider
    {
        // Component IDs
        private const string ID = "ElveRo.CALLAREL.WebServer";
        private const string NAME = "Web Server";
        private const int PRIO = 40;
        private const bool START_BY_DEFAULT = true;
        private const bool DISABLABLE = false;

        // Logging
        private const string SHORT_LOG_NAME = "WEB";

        // Miscellaneous
        private const int OLD_SERVER_KILL_TIMEOUT = 1500; // if change port this will be the timeout after that the old HttpServer will be killed

        // helper to allow starting when tcp port is in used
        private const int MAX_ATTEMPS_TO_FIND_FREE_PORT = 100;

        // ILoader MUST be saved, otherwise inner classes don't have access to any interface regerences.
        // Therefore WebServer can't subclass ALogSource instead it implements ILogSource itself. No big deal.
        private ILoader loader; // known after StartComponent is called. On StopComponent this will be set to null.
        private WebServerMemento settings;
        private HttpServer server;
                
        // ContentProviders, sorted by ContentPriority. On DoStop this will be set to null
        private IWebContentProvider[] contentProviders;

        // ConfigExtensions. On DoStop this will be set to null
        // provides WebConfigExtensions all pages use
        private WebConfigExtension[] startPageExts;
        // provides WebConfigMainPageExtension all pages use
        private WebConfigMainPageExtension[] mainPageExts;
        // provides WebConfigExtension of goto tab settings
        private WebConfigExtension[] settingsPageExts;
        

        // save number of processed requests to allow restriction of max concurrent requests
        private int requestsInProgress = 0;
        private object requestInProgressLock = new object();

        public WebServer()
            : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE) { }

        protected override void DoStart(ILoader loader)
        {
            this.loader = loader;

            // prepare config page extensions stuff
            InitConfigExtensions();

            this.settings = new WebServerMemento(loader, this, this); ;
            
            // subscribe to ComponentStarted and ComponentStopped, will fill contentProviders (cp)
            loader.ComponentStarted += OnComponentListChanged;
            loader.ComponentStopped += OnComponentListChanged;
            OnComponentListChanged(null, null); // fill ContentProviders (they may be saved before components were loaded)

            int i = 0;
            while (true)
            {                
                try
                {
                    // start server
                    server = new HttpServer(settings.Port + i);
                    SetupServer(server);
                    server.Start();
                    settings.Port = settings.Port + i;                    
                }
                catch (Exception e)
                {
                    if (i >= MAX_ATTEMPS_TO_FIND_FREE_PORT)
                    {
                        throw e;
                    }
                    i++;
                    continue; 
                }
                break;
            }
            loader.Logger.Log(this, LogMessageType.Info, "WebServer started. Listening on port " + server.Port);
           
        }

        protected override void DoStop()
        {
            settingsPageExts = null;
            startPageExts = null;
            mainPageExts = null;
            loader.ComponentStarted -= OnComponentListChanged;
            loader.ComponentStopped -= OnComponentListChanged;
            TearDownServer(server);
            server.Stop();
            server = null;            
            settings = null;
            contentProviders = null; // release reference to root object (to allow fast garbage collection)
            // REM: We don't need to stop the contentProviders, this is done the ILoader.
        }
     
        //---------------------------------------------
        // ILogSource (partial implementation)
        //---------------------------------------------
        public string ShortLogName
        {
            get { return SHORT_LOG_NAME; }
        }
        public LogMessageType DefaultEnabledLogMessageTypes
        {
            get { return LogMessageType.All; }
        }
        public LogMessageType SendsLogMessageTypes
        {
            get
            {
                return LogMessageType.Fatal | LogMessageType.Error | LogMessageType.Warning | LogMessageType.Info
                    | LogMessageType.Debug | LogMessageType.Comm | LogMessageType.Timing | LogMessageType.Trace;
            }
        }

        //---------------------------------------------
        // IWebServer
        //---------------------------------------------
        // Port
        public int Port
        {
            get { return settings.Port; }
            set
            {
                loader.Logger.Log(this, LogMessageType.Debug, "Switching http server port from {0} to {1}", settings.Port, value);

                if (settings.Port == value)
                {
                    return; // don't change anything
                }
                HttpServer newServer = null;               
                HttpServer oldServer = server;                
                try
                {                    
                    newServer = new HttpServer(value);
                    SetupServer(newServer);
                    newServer.Start();
                    server = newServer;
                    settings.Port = value; // at least we save it                    
                    loader.Logger.Log(this, LogMessageType.Debug, "Successfully started new http server on port: {0}.", value);
                    
                    ThreadPool.QueueUserWorkItem(StopOldServer, oldServer);
                }
                catch (Exception e)                
                {
                    loader.Logger.Log(this, LogMessageType.Error, "Unable to switch port to {0}: {1}", value, e.Message);
                    if (newServer != null)
                    {
                        try
                        {
                            TearDownServer(newServer);
                            newServer.Stop();
                        }
                        catch (Exception re)
                        {
                            loader.Logger.Log(this, LogMessageType.Debug, "Stopping parallel server failed: " + re.Message);
                        }
                    }
                    throw new Exception("Unable to switch to port " + value + ", port may be in use by another application");      
                }                  
            }
        }
        private void StopOldServer(object oldServer)
        {
            Thread.CurrentThread.Name = "KillOldHTTPServer";
            loader.Logger.Log(this, LogMessageType.Debug, "Killing old server in {0}ms", OLD_SERVER_KILL_TIMEOUT);
            Thread.Sleep(OLD_SERVER_KILL_TIMEOUT);
            try
            {
                HttpServer oldServerReference = (HttpServer)oldServer;
                TearDownServer(oldServerReference);
                oldServerReference.Stop();
                loader.Logger.Log(this, LogMessageType.Debug, "Old HTTP server stopped");
            }
            catch (Exception e)
            {
                loader.Logger.Log(this, LogMessageType.Warning, "Stopping old http server failed: " + e.Message);
            }
        }
        
        //---------------------------------------------
        // IWebConfig
        //---------------------------------------------
        // StartPage Extensions
        public WebConfigExtension[] StartPageExtensions
        {
            get { return this.startPageExts; }
        }

        // Main Extensions 
        public WebConfigMainPageExtension[] MainPageExtensions
        {
            get{ return this.mainPageExts; }
        }

        // Settings Extensions
        public WebConfigExtension[] SettingsPageExtensions
        {
            get{ return settingsPageExts; }
        }

        //---------------------------------------------
        // Web requests
        //---------------------------------------------        
        public void HandleWebRequest(IHttpRequest request)
        {
            Uri uri = request.Uri;
            string action = uri.Segments[uri.Segments.Length - 1];
            switch (action)                                            
            {
                // Settings
                case "SetWebServerSettings": this.HandleSetWebServerSettings(request); return;
                case "GetWebServerSettings": this.HandleGetWebServerSettings(request); return;
            }
            throw new HttpRequestException("404");
        }
        
        // Settings Handlers       
        public void HandleSetWebServerSettings(IHttpRequest request)
        {
            // settings are passed as uri parameters
            string initMsg = "Settings changed successfully";
            bool success = true;
            
            // set settings parameters sequentially because they depend on each other
            // Port?
            string portStr = request.Query["port"];
            if (portStr != null && portStr.Trim().Length > 0)
            {
                int newPort = 0;
                try
                {
                    newPort = Int32.Parse(portStr);
                    if (newPort <= 0 || newPort > 65535)
                    {
                        throw new Exception(); // out of range
                    }
                    // check, if the web server port may be modified
                    // i.e. if it was forced by the command-line, don't change it
                    if (this.settings.IsPortFixed && newPort != this.Port)
                    {
                        initMsg = "WebServer port cannot be changed as it is overridden by the command line.";
                        loader.Logger.Log(this, LogMessageType.Warning, "Attempt to change http server port but it's overridden by the command line.");
                        success = false;
                    }
                    else
                    {
                        try
                        {
                            // now parse was good
                            this.Port = newPort;
                        }
                        catch (Exception e)
                        {
                            loader.Logger.Log(this, LogMessageType.Error, "Changing WebServer port failed: " + e.Message);
                            success = false;
                            initMsg = e.Message;
                        }                        
                    }
                }
                catch
                {
                    success = false;
                    initMsg = "Received invalid port value '" + portStr + "'";
                    loader.Logger.Log(this, LogMessageType.Error, initMsg);
                }
            }
            // AllowDirListing?
            string allowDirListingStr = request.Query["allowDirListing"];
            if (success && allowDirListingStr != null && allowDirListingStr.Trim().Length > 0)
            {
                if (allowDirListingStr == "1" || allowDirListingStr == "0")
                {
                    IFileServer fileServer = loader.GetComponentByInterface(typeof(IFileServer)) as IFileServer;
                    if (fileServer == null)
                    {
                        loader.Logger.Log(this, LogMessageType.Fatal, "Can't set AllowDirectoryListing to '" + allowDirListingStr + "'. FileServer component not running");
                    }
                    else
                    {
                        fileServer.AllowDirectoryListing = allowDirListingStr == "1";
                    }
                }
                else
                {
                    success = false;
                    initMsg = "Received invalid allowDirListing value '" + allowDirListingStr + "'";
                    loader.Logger.Log(this, LogMessageType.Error, initMsg);
                }
            }

            // WebPagesDir?
            string webPagesDirStr = request.Query["webPagesDir"];
            if (success && webPagesDirStr != null && webPagesDirStr.Trim().Length > 0)
            {
                IFileServer fileServer = loader.GetComponentByInterface(typeof(IFileServer)) as IFileServer;
                if (fileServer == null)
                {
                    loader.Logger.Log(this, LogMessageType.Fatal, "Can't set WebPages Directory to '" + webPagesDirStr + "'. FileServer component not running");
                }
                else
                {
                    try
                    {                        
                        fileServer.WebPagesDirectory = webPagesDirStr;
                    }
                    catch (Exception e)
                    {
                        success = false;
                        initMsg = "Error while changing webpages directory. " + e.Message;
                        loader.Logger.Log(this, LogMessageType.Error, initMsg);
                    }
                }                
            }
            
            string body = (success ? "1|" : "0|") + initMsg + "\n"
                + this.GetWebServerSettingsString();
            request.Response.SendStringResponse(body, ".txt");
        }

        public void HandleGetWebServerSettings(IHttpRequest request)
        {
            request.Response.SendStringResponse(this.GetWebServerSettingsString(), ".txt");
        }

        /// <summary>
        /// Creates string with the web server  settings
        /// </summary>
        /// <returns></returns>
        public string GetWebServerSettingsString()
        {
            StringBuilder body = new StringBuilder();
            IFileServer fileServer = this.loader.GetComponentByInterface(typeof(IFileServer)) as IFileServer;
            body.Append(Port);
            body.Append('|');
            if (fileServer != null)
            {
                body.Append(fileServer.WebPagesDirectory);
                body.Append('|');
                body.Append(fileServer.AllowDirectoryListing ? '1' : '0');
            }
            else
            {
                body.Append("|"); // 2 empty message parameters because the file server is not running
            }
            return body.ToString();
        }

        /// <summary>
        /// init. the config page extensions.
        /// 
        /// The main extensions providers are called before any other ones.
        /// Enter the Web server settings extensions.
        ///
        /// </summary>        
        private void InitConfigExtensions()
        {
            this.startPageExts = new WebConfigExtension[] { };
            this.mainPageExts = new WebConfigMainPageExtension[] { };

            this.settingsPageExts = new WebConfigExtension[]
            {
                new WebConfigExtension(
                    ID,
                    NAME, // Name
                    1, // Prio
                    "/__callarel__/comps/" + ID + "/settings.html", // Page URI
                    "/__callarel__/comps/" + ID + "/settings.js", // Script URI 
                    this, // Content provider
                    false)
            };

        }
        //---------------------------------------------

        private void SetupServer(HttpServer server)
        {
            server.ServerName = "Lanverex.Net - Version " + Assembly.GetExecutingAssembly().GetName().Version;
            server.Log = TextWriter.Null;
            server.LogConnections = false; // will be logged otherwise                        
            server.LogRequests = false; // will be done in OnValidRequestReceived
            server.ClientConnected += OnClientConnected;
            server.ClientDisconnected += OnClientDisconnected;
            server.InvalidRequestReceived += OnInvalidRequestReceived;
            server.ValidRequestReceived += OnValidRequestReceived;

        }

        private void TearDownServer(HttpServer server)
        {
            server.ClientConnected -= OnClientConnected;
            server.ClientDisconnected -= OnClientDisconnected;
            server.InvalidRequestReceived -= OnInvalidRequestReceived;
            server.ValidRequestReceived -= OnValidRequestReceived;
        }

        private void MessureRequestProcessTime(IHttpRequest request, DateTime start) 
        {
            DateTime end = DateTime.Now;
            TimeSpan took = end - start;
            Log(LogMessageType.Timing, "Request: {0} from {1} was processed in {2}", request.Uri, request.ClientEndpoint, took);
        }

        
        //---------------------------------------------        
        // Raw HTTP request processing
        //---------------------------------------------

        void OnValidRequestReceived(object sender, RequestEventArgs e)
        {
            bool requestCounted = false; // indicica if we need to count the request, ie count down, when request is processed
            
            try
            {
                DateTime start = DateTime.Now;
                IHttpRequest request = new HttpRequest(e.Request, this);
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "HttpValidRequest";
                }
                loader.Logger.Log(this, LogMessageType.Comm, "Valid HTTP request: {0} from client {1} received (RIPnr: {2})", request.Uri, request.ClientEndpoint, requestsInProgress);



                lock (requestInProgressLock)
                {

                    // count requests. Don't count /setup-requests becaus these requests
                    // must also be processed if there are too many normal requests to allow
                    // us to change port/webpages-directory etc.
                    // this is a little security hole, because one may 
                    // generate massive amount of /setup request to generate a DOS
                    if (!e.Request.Uri.AbsolutePath.StartsWith("/setup/"))
                    {
                        this.requestsInProgress++;
                        requestCounted = true;
                        // consider max concurrent requests
                        if (this.requestsInProgress > this.settings.MaxConcurrentRequests)
                        {
                            request.Response.SendStringResponse("500",
                                "<html>"
                                + "<body>"
                                + "<H1>Service Unavailable</H1>"
                                + "<br>The service you have requested is currently not available, please try again later.<br><br>"                                
                                + "This web server is restricted to handle max. " + this.settings.MaxConcurrentRequests + " connections at the same time. This maximums is currently reached."
                                + "<br>"
                                + "</body>"
                                + "</html>", ".html");
                            return; // the counter is counted down in the finally block
                        }
                    }
                    else
                    {
                        requestCounted = false; // we don't need to count down
                    }
                } // lock

                try
                {
                    bool searchInRoot = false;
                    bool handled = false;
                    bool possibleIndexHandler = false;
                    loader.Logger.Log(this, LogMessageType.Trace, "Trying to find content Provider");
                    
                    // Code to handle Providers which may return CanHandleWebRequest=CanHandleIfNoFileFound
                    // (allows to take other providers which may handle request)
                    IWebContentProvider possibleIndexPageHandler = null;

                    foreach (IWebContentProvider provider in this.contentProviders)
                    {
                        RequestHandableResponse readyToHandle = RequestHandableResponse.CanNotHandleRequest;
                        try
                        {
                            readyToHandle = provider.CanHandleWebRequest(request, searchInRoot);
                        }
                        catch
                        {
                        }
                        loader.Logger.Log(this, LogMessageType.Trace, "ContentProvider '{0}': {1}", provider, readyToHandle);                    
                        bool stopSearch = false;
                        switch (readyToHandle)
                        {
                            case RequestHandableResponse.CanNotHandleRequest:
                                continue;
                            case RequestHandableResponse.CanNotHandleRequestLookInRoot:
                                searchInRoot = true;
                                continue;
                            case RequestHandableResponse.CanHandleRequest:
                                handled = true;
                                stopSearch = true;
                                provider.HandleWebRequest(request, searchInRoot);
                                break;
                            case RequestHandableResponse.CanHandleButNoFileFound:
                                if (possibleIndexHandler)
                                {
                                    // never overide possible index page handler by CanHandleButNoFileFound!
                                    // this would cause problems if e.g. script provider could not handle any request and 
                                    // filesever tells to CanHandleButONoFileFound, this would cause server to stop searching
                                    // of an possible index handler
                                    continue;
                                }
                                handled = true;
                                stopSearch = true;
                                provider.HandleWebRequest(request, searchInRoot);
                                break;
                            case RequestHandableResponse.CanHandleIfIFailLookAlsoInRoot:
                                try
                                {
                                    handled = true;
                                    stopSearch = true;
                                    provider.HandleWebRequest(request, searchInRoot);
                                }
                                catch (HttpRequestException ex)
                                {
                                    loader.Logger.Log(this, LogMessageType.Trace,"ContentProvider '{0}' failed: {1}",provider,ex.Message);
                                    if (ex.ErrorCode == "404")
                                    {
                                        // if the request handler said file not found, we may try in ROOT folder
                                        // this happens if url is net-address/path/page.html will first be checked in docs/path/page.html 
                                        // and then in docs/page.html
                                        handled = false;
                                        searchInRoot = true;
                                        stopSearch = false;                                   
                                        continue; // proceed with next handler (which may be us, because we should look again in root
                                    }
                                    throw; // any other exception is forwarded
                                }
                               
                                break;

                            case RequestHandableResponse.CanHandleIfNoFileFound:
                                bool useAsRedirectHandler = possibleIndexPageHandler == null
                                    || possibleIndexPageHandler.WebContentPriority < provider.WebContentPriority;
                                if (useAsRedirectHandler)
                                {
                                    possibleIndexPageHandler = provider;
                                    possibleIndexHandler = true;
                                    continue;
                                }
                                else
                                {
                                    // don't overwrite provider with higher priority
                                    continue;
                                }

                            case RequestHandableResponse.CanHandleIfNoFileFoundNotEvenInRoot:
                                bool useAsRedirectHandlerIncludingRoot =
                                    possibleIndexPageHandler == null
                                    || possibleIndexPageHandler.WebContentPriority < provider.WebContentPriority; // don't overwrite, if there is a 'better'
                                if (useAsRedirectHandlerIncludingRoot)
                                {
                                    possibleIndexPageHandler = provider;
                                    possibleIndexHandler = true;
                                    searchInRoot = true;
                                    continue;
                                }
                                else
                                {
                                    continue;
                                }

                            default:
                                if (stopSearch)
                                {
                                    break;
                                }
                                continue;
                        }
                        if (stopSearch) break;
                    }

                    // Code to handle Providers which may return browseRequestState=CanHandleIfNoFileFound
                    // (allows to take other providers which may handle request)
                    if (handled == false)
                    {
                        if (possibleIndexPageHandler != null)
                        {                        
                            // attention: possibleIndexPageHandler may not care about rootdir use searchInRoot
                            possibleIndexPageHandler.HandleWebRequest(request, searchInRoot);
                        }
                        else
                        {
                            throw new HttpRequestException("404"); // no provider found
                        }
                    }

                    MessureRequestProcessTime(request, start);
                }
                catch (MovedException ex)
                {
                    MessureRequestProcessTime(request, start);
                    loader.Logger.Log(this, LogMessageType.Comm, "Redirecting from {0} to {1}", request.Uri, ex.NewPath);
                    e.Request.Response.SetHeader("Location", ex.NewPath);                
                    throw; // let the 'global' handler handle the rest
                }
                catch (UnauthorizedAccessException ex)
                {
                    // if this happens request for unauthorized uri, we must ask for unauthorized
                    e.Request.Response.SetHeader("WWW-Authenticate", "Basic realm=\"" + ex.Message + "\"");
                    throw new HttpRequestException("401");
                }
                catch (HttpRequestException ex)
                {
                    if (ex.ErrorCode == "400")
                    {
                        request.Response.SendErrorPage("Bad Reqeust", "400", "The request you sent was incorrect.<br>-&gt;Make sure that the all parameters are correct");
                    }
                    else if (ex.ErrorCode == "403")
                    {
                        request.Response.SendErrorPage("Forbidden", "403", "Your are not allowed to access the requested resource.");
                    }
                    else if (ex.ErrorCode == "404")
                    {
                        request.Response.SendErrorPage("Not Found", "404", "The requested resource ('" + System.Web.HttpUtility.HtmlEncode(request.DecodedAbsoluteUri) + "') was not found.");                      
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        request.Response.SendErrorPage("Internal Server Error","500", "Some unexpected error occurred.<br>"
                        + "You can help to resolve this problem by informing the <a href='http://www.support.example"+"'>ElveRo Technical Support</a> how you got to this message. "
                        + "If you do so, please send also the following lines, this will help us to understand what happened. Thank you." + "<br><br>" + ex.Message
                        + "<br>" + ex.StackTrace.Replace('<','['));
                    }
                    catch
                    {
                    } // because the header can already be sent
                }
            }
            finally
            {
                // consider counting for concurrent requests 
                // don't make this lock shorter
                lock (this.requestInProgressLock)
                {
                    if (requestCounted)
                    {
                        this.requestsInProgress--;
                    }
                }
            }
        }


        void OnInvalidRequestReceived(object sender, RequestEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "HttpInvalidRequest";
            }
            loader.Logger.Log(this, LogMessageType.Comm | LogMessageType.Warning, "Invalid Request {0} from {1}:{2}", e.Request.Uri, e.HttpClient.RemoteAddress, e.HttpClient.RemotePort);
        }

        void OnClientDisconnected(object sender, ClientEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "HttpDisconnected";
            }
            loader.Logger.Log(this, LogMessageType.Comm, "Client {0}:{1} disconnected", e.HttpClient.RemoteAddress, e.HttpClient.RemotePort);

        }

        void OnClientConnected(object sender, ClientEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "HttpClientConnect";
            }
            loader.Logger.Log(this, LogMessageType.Comm, "Client {0}:{1} connected", e.HttpClient.RemoteAddress, e.HttpClient.RemotePort);
        }


        // Called, if list of components has somehow changed, which means on each ComponentStarted or ComponentStopped event.
        // Will sort all web content provider per priority and fill ContentProviders array with it
        private void OnComponentListChanged(ILoader ldr, IComponent arg) 
        {              
            IComponent[] comps = loader.GetRunningComponents();

            List<IWebContentProvider> vcp = new List<IWebContentProvider>();
            foreach (IComponent comp in comps)
            {
                if (comp is IWebContentProvider)
                {
                    vcp.Add((IWebContentProvider)comp);
                }
            }
            ProviderComparer cmp = ProviderComparer.Instance;
            vcp.Sort(cmp);
            contentProviders = vcp.ToArray();
        }

        internal void Log(LogMessageType lmt, string msg, params object[] objs)
        {
            this.loader.Logger.Log(this, lmt, msg, objs);
        }
    } // Class WebServer
} // Namespace
