using System;
using System.IO;
using System.Text;
using System.Xml;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.Core.Interfaces.FileServer;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;

namespace ElveRo.CALLAREL.Core.FileServer
{
    /// <summary>
    /// Serves the files of the web pages folder over the web server; lists a folder without
    /// index.html when directory listing is allowed.
    /// </summary>
    public class FileServer : AComponent, IFileServer, IWebContentProvider, ILogSource
    {
        private const string ID = "ElveRo.CALLAREL.FileServer";
        private const string NAME = "File Server";
        private const int PRIO = 45;
        private const bool START_BY_DEFAULT = true;
        private const bool DISABLABLE = true;
        private const string SHORT_LOG_NAME = "FS";
        private const int WEB_CONTENT_PRIORITY = 20;
        private const string INDEX_PAGE = "index.html";

        private ILoader loader;
        private FileServerMemento settings;

        public FileServer() : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE) { }

        public string ShortLogName { get { return SHORT_LOG_NAME; } }
        public LogMessageType DefaultEnabledLogMessageTypes { get { return LogMessageType.All; } }
        public LogMessageType SendsLogMessageTypes { get { return LogMessageType.Error | LogMessageType.Info | LogMessageType.Comm; } }

        public bool AllowDirectoryListing
        {
            get { return settings.AllowDirListing; }
            set
            {
                settings.AllowDirListing = value;
                Save();
            }
        }

        /// <summary>
        /// The folder whose files are served; a relative path is taken from the program's folder.
        /// Setting a folder that doesn't exist throws.
        /// </summary>
        public string WebPagesDirectory
        {
            get { return settings.WebPagesDir; }
            set
            {
                string dir = Path.GetFullPath(Path.Combine(Util.Environment.AppPath, value));
                if (!Directory.Exists(dir))
                    throw new DirectoryNotFoundException("Directory '" + value + "' doesn't exist.");
                settings.WebPagesDir = dir;
                Save();
            }
        }

        public int WebContentPriority { get { return WEB_CONTENT_PRIORITY; } }

        public RequestHandableResponse CanHandleWebRequest(IHttpRequest request, bool searchInRoot)
        {
            string path = LocalPath(request);
            return path != null && (File.Exists(path) || Directory.Exists(path))
                ? RequestHandableResponse.CanHandleRequest : RequestHandableResponse.CanNotHandleRequest;
        }

        public void HandleWebRequest(IHttpRequest request, bool searchInRoot)
        {
            string path = LocalPath(request);
            if (path == null)
                throw new HttpRequestException("404");
            if (File.Exists(path))
            {
                request.Response.SendFileResponse(path);
                return;
            }
            if (!Directory.Exists(path))
                throw new HttpRequestException("404");
            if (File.Exists(Path.Combine(path, INDEX_PAGE)))
                request.Response.SendFileResponse(Path.Combine(path, INDEX_PAGE));
            else if (settings.AllowDirListing)
                request.Response.SendStringResponse(Listing(request.Uri.AbsolutePath, path), ".html");
            else
                throw new HttpRequestException("403");
        }

        protected override void DoStart(ILoader loader)
        {
            this.loader = loader;
            settings = new FileServerMemento(Util.Environment.AppPath + "WebPages");
            if (loader.Configuration != null)
                loader.Configuration.GetSettings(this, settings);
            loader.Logger.Log(this, LogMessageType.Info, "FileServer serving '{0}', directory listing {1}",
                settings.WebPagesDir, settings.AllowDirListing ? "allowed" : "not allowed");
        }

        protected override void DoStop()
        {
            loader = null;
        }

        private void Save()
        {
            if (loader != null && loader.Configuration != null)
                loader.Configuration.SetSettings(this, settings);
        }

        /// <summary>
        /// The file or folder the request names inside the web pages folder; null when it lies outside.
        /// </summary>
        private string LocalPath(IHttpRequest request)
        {
            string root = Path.GetFullPath(settings.WebPagesDir);
            string relative = Uri.UnescapeDataString(request.Uri.AbsolutePath).TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(root, relative));
            return path.StartsWith(root, StringComparison.Ordinal) ? path : null;
        }

        private static string Listing(string urlPath, string dir)
        {
            if (!urlPath.EndsWith("/"))
                urlPath += "/";
            StringBuilder sb = new StringBuilder();
            sb.Append("<html><head><title>Index of ").Append(urlPath).Append("</title></head><body><h1>Index of ")
                .Append(urlPath).Append("</h1><ul>");
            foreach (string d in Directory.GetDirectories(dir))
                AppendLink(sb, urlPath, Path.GetFileName(d) + "/");
            foreach (string f in Directory.GetFiles(dir))
                AppendLink(sb, urlPath, Path.GetFileName(f));
            sb.Append("</ul></body></html>");
            return sb.ToString();
        }

        private static void AppendLink(StringBuilder sb, string urlPath, string name)
        {
            sb.Append("<li><a href=\"").Append(urlPath).Append(Uri.EscapeDataString(name.TrimEnd('/')))
                .Append(name.EndsWith("/") ? "/" : "").Append("\">").Append(System.Web.HttpUtility.HtmlEncode(name)).Append("</a></li>");
        }
    }

    /// <summary>
    /// The file server's settings: &lt;fileserver_settings webPagesDir=".." allowDirListing=".."/&gt;
    /// </summary>
    public class FileServerMemento : IMemento
    {
        public string WebPagesDir;
        public bool AllowDirListing;

        public FileServerMemento(string webPagesDir)
        {
            WebPagesDir = webPagesDir;
        }

        public void WriteToXmlDoc(XmlDocument doc)
        {
            XmlElement root = doc.CreateElement("fileserver_settings");
            doc.AppendChild(root);
            root.SetAttribute("webPagesDir", WebPagesDir);
            root.SetAttribute("allowDirListing", AllowDirListing.ToString());
        }

        public void RestoreFormXmlDoc(XmlDocument doc)
        {
            if (doc.DocumentElement == null || doc.DocumentElement.Name != "fileserver_settings")
                return;
            string dir = doc.DocumentElement.GetAttribute("webPagesDir");
            if (dir.Length > 0)
                WebPagesDir = dir;
            bool allow;
            if (bool.TryParse(doc.DocumentElement.GetAttribute("allowDirListing"), out allow))
                AllowDirListing = allow;
        }
    }
}
