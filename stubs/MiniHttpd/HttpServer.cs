// Stand-in for the MiniHttpd library's HttpServer (the HTTP server 001 WebServer is built on): a small
// HTTP/1.x server over TcpListener with the members WebServer calls. One request per connection.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MiniHttpd
{
    public class ClientEventArgs : EventArgs
    {
        public ClientEventArgs(HttpClient client) { HttpClient = client; }
        public HttpClient HttpClient { get; private set; }
    }

    public class RequestEventArgs : ClientEventArgs
    {
        public RequestEventArgs(HttpClient client, HttpRequest request) : base(client) { Request = request; }
        public HttpRequest Request { get; private set; }
    }

    public class HttpClient
    {
        internal HttpClient(IPEndPoint remote) { RemoteAddress = remote.Address; RemotePort = remote.Port; }
        public IPAddress RemoteAddress { get; private set; }
        public int RemotePort { get; private set; }
    }

    public class HttpServer
    {
        private TcpListener listener;
        private Thread acceptThread;

        public HttpServer(int port) { Port = port; ServerName = "MiniHttpd"; Log = TextWriter.Null; }

        public int Port { get; private set; }
        public string ServerName { get; set; }
        public TextWriter Log { get; set; }
        public bool LogConnections { get; set; }
        public bool LogRequests { get; set; }

        public event EventHandler<ClientEventArgs> ClientConnected;
        public event EventHandler<ClientEventArgs> ClientDisconnected;
        public event EventHandler<RequestEventArgs> ValidRequestReceived;
        public event EventHandler<RequestEventArgs> InvalidRequestReceived;

        /// <summary>Binds the port (throws if it is taken) and starts accepting clients.</summary>
        public void Start()
        {
            listener = new TcpListener(IPAddress.Any, Port);
            listener.Start();
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "HttpServer:" + Port };
            acceptThread.Start();
        }

        public void Stop()
        {
            TcpListener l = listener;
            listener = null;
            if (l != null)
                l.Stop();
        }

        private void AcceptLoop()
        {
            TcpListener l = listener;
            while (listener == l && l != null)
            {
                TcpClient tcp;
                try { tcp = l.AcceptTcpClient(); }
                catch { break; }
                ThreadPool.QueueUserWorkItem(delegate { Serve(tcp); });
            }
        }

        private void Serve(TcpClient tcp)
        {
            HttpClient client = new HttpClient((IPEndPoint)tcp.Client.RemoteEndPoint);
            try
            {
                tcp.ReceiveTimeout = 10000;
                tcp.SendTimeout = 10000;
                if (LogConnections) Log.WriteLine("Client {0} connected", client.RemoteAddress);
                Fire(ClientConnected, new ClientEventArgs(client));
                NetworkStream stream = tcp.GetStream();
                HttpRequest request = HttpRequest.Read(stream, client, Port);
                HttpResponse response = request.Response;
                response.SetHeader("Server", ServerName);
                if (!request.IsValid)
                {
                    Fire(InvalidRequestReceived, new RequestEventArgs(client, request));
                    response.ResponseCode = "400";
                }
                else
                {
                    if (LogRequests) Log.WriteLine("{0} {1}", request.Method, request.Uri);
                    try
                    {
                        Fire(ValidRequestReceived, new RequestEventArgs(client, request));
                    }
                    catch (Exception e)
                    {
                        Log.WriteLine("Request handler failed: " + e.Message);
                        // a handler that gave up after setting a redirect or an authentication header
                        // leaves the status to that header
                        response.ResponseCode = response.GetHeader("Location") != null ? "302"
                            : response.GetHeader("WWW-Authenticate") != null ? "401" : "500";
                    }
                }
                response.WriteTo(stream, request.Method == "HEAD");
            }
            catch (Exception e)
            {
                Log.WriteLine("Client {0}: {1}", client.RemoteAddress, e.Message);
            }
            finally
            {
                tcp.Close();
                try { Fire(ClientDisconnected, new ClientEventArgs(client)); }
                catch { }
            }
        }

        private void Fire<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }
    }
}
