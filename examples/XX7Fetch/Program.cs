// Example for 003 WebConnectXX7: connects an XX7SCommConnection to a station through SCommXX7 and fetches a
// path from the station's web server, writing the bytes its response handler received to standard output.
//   XX7Fetch [-v] <path> [station name] [serial port]
// -v writes the connection's log to standard error.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;
using ElveRo.CALLAREL.Core.Logger;
using ElveRo.CALLAREL.WebConnect;
using ElveRo.CALLAREL.WebConnect.XX7;

class Program
{
    /// <summary>A GET of WebConnect's URL of the page.</summary>
    class FetchRequest : IHttpRequest
    {
        public FetchRequest(Uri uri) { Uri = uri; }
        public Uri Uri { get; private set; }
        public string DecodedAbsoluteUri { get { return Uri.UnescapeDataString(Uri.AbsoluteUri); } }
        public NameValueCollection Query { get { return new NameValueCollection(); } }
        public EndPoint ClientEndpoint { get { return new IPEndPoint(IPAddress.Loopback, 0); } }
        public string GetPostVar(string name) { return null; }
        public IHttpResponse Response { get { return null; } }
    }

    static int Main(string[] args)
    {
        bool verbose = args.Length > 0 && args[0] == "-v";
        int first = verbose ? 1 : 0;
        if (args.Length <= first)
        {
            Console.Error.WriteLine("usage: XX7Fetch [-v] <path> [station name] [serial port]");
            return 2;
        }
        var station = new StationSettings();
        station.Name = args.Length > first + 1 ? args[first + 1] : "PCD1";
        station.Port = args.Length > first + 2 ? args[first + 2] : "COM1";
        var logger = new Logger();

        Stream stdout = Console.OpenStandardOutput();
        long total = 0;
        int pieces = 0;
        Exception error = null;
        using (var connection = new XX7SCommConnection())
        {
            connection.Connect(new WebConnect(logger), new PcdConnectionDispatcher(station));
            var request = new FetchRequest(new Uri("http://localhost/" + station.Name + "/" + args[first].TrimStart('/')));
            connection.GetResource(request, (content, length, e) =>
            {
                if (e != null)
                {
                    error = e;
                    return;
                }
                stdout.Write(content, 0, length);
                total += length;
                pieces++;
            });
        }
        stdout.Flush();

        if (verbose)
            foreach (string line in logger.GetLatestLogMessages(200, false))
                Console.Error.WriteLine(line);
        if (error != null)
        {
            CommException ce = error as CommException;
            Console.Error.WriteLine("error {0}: {1}", ce != null ? ce.Code : "-", error.Message);
            return 1;
        }
        Console.Error.WriteLine("received {0} bytes in {1} pieces", total, pieces);
        return 0;
    }
}
