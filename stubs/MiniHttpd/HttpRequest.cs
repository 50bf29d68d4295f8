// Stand-in for the MiniHttpd library's HttpRequest and HttpResponse: parses the request line, the
// headers and a Content-Length body; collects the response and writes it to the client.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace MiniHttpd
{
    public class HttpRequest
    {
        private HttpRequest(HttpClient client)
        {
            Client = client;
            Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            Body = new byte[0];
            Response = new HttpResponse();
        }

        public HttpClient Client { get; private set; }
        public string Method { get; private set; }
        public Uri Uri { get; private set; }
        public string HttpVersion { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public byte[] Body { get; private set; }
        public HttpResponse Response { get; private set; }
        public bool IsValid { get; private set; }

        internal static HttpRequest Read(Stream stream, HttpClient client, int port)
        {
            HttpRequest req = new HttpRequest(client);
            string line = ReadLine(stream);
            string[] parts = line == null ? new string[0] : line.Split(' ');
            if (parts.Length != 3 || !parts[2].StartsWith("HTTP/1.") || !parts[1].StartsWith("/"))
                return req;
            req.Method = parts[0];
            req.HttpVersion = parts[2];
            while ((line = ReadLine(stream)) != null && line.Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon <= 0)
                    return req;
                req.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }
            if (line == null)
                return req;
            string host = req.Headers["Host"] ?? ("localhost:" + port);
            Uri uri;
            if (!Uri.TryCreate("http://" + host + parts[1], UriKind.Absolute, out uri))
                return req;
            req.Uri = uri;
            int length;
            if (int.TryParse(req.Headers["Content-Length"], out length) && length > 0)
            {
                byte[] body = new byte[length];
                int read = 0, n;
                while (read < length && (n = stream.Read(body, read, length - read)) > 0)
                    read += n;
                if (read < length)
                    return req;
                req.Body = body;
            }
            req.IsValid = req.Method == "GET" || req.Method == "POST" || req.Method == "HEAD";
            return req;
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
            {
                if (sb.Length > 8192)
                    return null;
                if (b != '\r')
                    sb.Append((char)b);
            }
            return b == -1 && sb.Length == 0 ? null : sb.ToString();
        }
    }

    public class HttpResponse
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public HttpResponse()
        {
            ResponseCode = "200";
            ContentType = "text/html";
            ResponseContent = new MemoryStream();
        }

        public string ResponseCode { get; set; }
        public string ContentType { get; set; }
        public Stream ResponseContent { get; set; }

        public void SetHeader(string name, string value) { headers[name] = value; }

        public string GetHeader(string name)
        {
            string value;
            return headers.TryGetValue(name, out value) ? value : null;
        }

        internal void WriteTo(Stream stream, bool headOnly)
        {
            MemoryStream body = new MemoryStream();
            if (ResponseContent != null)
            {
                if (ResponseContent.CanSeek)
                    ResponseContent.Position = 0;
                ResponseContent.CopyTo(body);
            }
            StringBuilder head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(ResponseCode).Append(' ').Append(ReasonPhrase(ResponseCode)).Append("\r\n");
            headers["Content-Type"] = ContentType;
            headers["Content-Length"] = body.Length.ToString();
            headers["Connection"] = "close";
            foreach (KeyValuePair<string, string> h in headers)
                head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            head.Append("\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            if (!headOnly)
                body.WriteTo(stream);
            stream.Flush();
        }

        private static string ReasonPhrase(string code)
        {
            switch (code)
            {
                case "200": return "OK";
                case "302": return "Found";
                case "400": return "Bad Request";
                case "401": return "Unauthorized";
                case "403": return "Forbidden";
                case "404": return "Not Found";
                case "503": return "Service Unavailable";
                default: return code.StartsWith("5") ? "Internal Server Error" : "Status";
            }
        }
    }
}
