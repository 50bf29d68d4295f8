using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;

namespace ElveRo.CALLAREL.Core.WebServer
{
    /// <summary>
    /// The IHttpRequest handed to the content providers; wraps the request of the HTTP library.
    /// </summary>
    public class HttpRequest : IHttpRequest
    {
        private readonly MiniHttpd.HttpRequest request;
        private readonly HttpResponse response;
        private NameValueCollection query;
        private NameValueCollection postVars;

        public HttpRequest(MiniHttpd.HttpRequest request, WebServer server)
        {
            this.request = request;
            this.response = new HttpResponse(request.Response);
        }

        public Uri Uri { get { return request.Uri; } }

        public string DecodedAbsoluteUri { get { return Uri.UnescapeDataString(request.Uri.AbsoluteUri); } }

        public NameValueCollection Query
        {
            get
            {
                if (query == null)
                    query = HttpUtility.ParseQueryString(request.Uri.Query);
                return query;
            }
        }

        public EndPoint ClientEndpoint
        {
            get { return new IPEndPoint(request.Client.RemoteAddress, request.Client.RemotePort); }
        }

        /// <summary>
        /// A variable of a form posted as application/x-www-form-urlencoded; null when not sent.
        /// </summary>
        public string GetPostVar(string name)
        {
            if (postVars == null)
                postVars = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(request.Body));
            return postVars[name];
        }

        public IHttpResponse Response { get { return response; } }
    }

    /// <summary>
    /// Fills the response of the HTTP library.
    /// </summary>
    public class HttpResponse : IHttpResponse
    {
        private static readonly Dictionary<string, string> CONTENT_TYPES = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html; charset=utf-8" }, { ".htm", "text/html; charset=utf-8" },
            { ".txt", "text/plain; charset=utf-8" }, { ".xml", "text/xml" }, { ".css", "text/css" },
            { ".js", "application/javascript" }, { ".png", "image/png" }, { ".gif", "image/gif" },
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".ico", "image/x-icon" }
        };

        private readonly MiniHttpd.HttpResponse response;

        public HttpResponse(MiniHttpd.HttpResponse response)
        {
            this.response = response;
        }

        public void SendStringResponse(string body, string extension)
        {
            SendStringResponse("200", body, extension);
        }

        public void SendStringResponse(string responseCode, string body, string extension)
        {
            Send(responseCode, Encoding.UTF8.GetBytes(body ?? ""), extension);
        }

        public void SendErrorPage(string title, string responseCode, string message)
        {
            SendStringResponse(responseCode,
                "<html><head><title>" + responseCode + " " + title + "</title></head><body><h1>" + title
                + "</h1>" + message + "</body></html>", ".html");
        }

        public void SendFileResponse(string path)
        {
            Send("200", File.ReadAllBytes(path), Path.GetExtension(path));
        }

        private void Send(string responseCode, byte[] body, string extension)
        {
            string type;
            response.ResponseCode = responseCode;
            response.ContentType = CONTENT_TYPES.TryGetValue(extension ?? "", out type) ? type : "application/octet-stream";
            response.ResponseContent = new MemoryStream(body);
        }
    }

    /// <summary>
    /// Orders content providers by descending WebContentPriority: the web server asks the highest first.
    /// </summary>
    public class ProviderComparer : IComparer<IWebContentProvider>
    {
        private static readonly ProviderComparer instance = new ProviderComparer();

        private ProviderComparer() { }

        public static ProviderComparer Instance { get { return instance; } }

        public int Compare(IWebContentProvider x, IWebContentProvider y)
        {
            return y.WebContentPriority.CompareTo(x.WebContentPriority);
        }
    }
}
