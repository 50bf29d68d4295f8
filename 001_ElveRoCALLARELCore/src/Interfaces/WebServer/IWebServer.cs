using System;
using System.Collections.Specialized;
using System.Net;
using ElveRo.CALLAREL.Core.Interfaces.Component;

namespace ElveRo.CALLAREL.Core.Interfaces.WebServer
{
    /// <summary>
    /// The runtime's HTTP server.
    /// </summary>
    public interface IWebServer : IComponent
    {
        int Port { get; set; }
    }

    /// <summary>
    /// An HTTP request as the content providers see it.
    /// </summary>
    public interface IHttpRequest
    {
        Uri Uri { get; }
        string DecodedAbsoluteUri { get; }
        NameValueCollection Query { get; }
        EndPoint ClientEndpoint { get; }
        string GetPostVar(string name);
        IHttpResponse Response { get; }
    }

    /// <summary>
    /// The answer to an IHttpRequest; the extension (".txt", ".html", ...) gives the content type.
    /// </summary>
    public interface IHttpResponse
    {
        void SendStringResponse(string body, string extension);
        void SendStringResponse(string responseCode, string body, string extension);
        void SendErrorPage(string title, string responseCode, string message);
        void SendFileResponse(string path);
    }

    /// <summary>
    /// A component that answers HTTP requests; the web server asks the providers by descending priority.
    /// </summary>
    public interface IWebContentProvider
    {
        int WebContentPriority { get; }
        RequestHandableResponse CanHandleWebRequest(IHttpRequest request, bool searchInRoot);
        void HandleWebRequest(IHttpRequest request, bool searchInRoot);
    }

    public enum RequestHandableResponse
    {
        CanNotHandleRequest,
        CanNotHandleRequestLookInRoot,
        CanHandleRequest,
        CanHandleButNoFileFound,
        CanHandleIfIFailLookAlsoInRoot,
        CanHandleIfNoFileFound,
        CanHandleIfNoFileFoundNotEvenInRoot
    }

    /// <summary>
    /// Ends a request with an HTTP error code ("400", "403", "404", ...).
    /// </summary>
    public class HttpRequestException : Exception
    {
        private readonly string errorCode;

        public HttpRequestException(string errorCode) : base("HTTP error " + errorCode)
        {
            this.errorCode = errorCode;
        }

        public string ErrorCode { get { return errorCode; } }
    }

    /// <summary>
    /// Redirects a request to another path.
    /// </summary>
    public class MovedException : Exception
    {
        private readonly string newPath;

        public MovedException(string newPath) : base("Moved to " + newPath)
        {
            this.newPath = newPath;
        }

        public string NewPath { get { return newPath; } }
    }

    /// <summary>
    /// Receives a response piece by piece; e is set when the request failed.
    /// </summary>
    public delegate void PartitialResponseHandler(byte[] content, int length, Exception e);
}
