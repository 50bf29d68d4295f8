namespace ElveRo.CALLAREL.Core.Loader
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    using ElveRo.CALLAREL.Core.Interfaces.Logging;

    /// <summary>
    /// Class which handles the command
    /// interface of the loader.
    /// </summary>
    public class LoaderCommandListener
    {
        #region Constants

        /// <summary>
        /// The threadname of the command listener.
        /// </summary>
        private const string THREAD_NAME = "LdrCmdListener";

        #endregion

        #region Fields

        /// <summary>
        ///   The loader.
        /// </summary>
        private Loader loader;

        /// <summary>
        ///   Listener socket.
        /// </summary>
        private Socket listener;

        /// <summary>
        ///   Handler which gets called when a command is received.
        /// </summary>
        private RemoteCommandHandler handler;

        /// <summary>
        ///   Lock object for fiddeling with sockets.
        /// </summary>
        private object socketLock = new object();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the LoaderCommandListener class.
        /// </summary>
        /// <param name="loader">
        /// The loader this belongs to.
        /// </param>
        /// <param name="handler">
        /// The method which handles the remoted request.
        /// </param>
        public LoaderCommandListener(Loader loader, RemoteCommandHandler handler)
        {
            this.loader = loader;
            this.handler = handler;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Start the listener
        /// </summary>
        /// <returns>
        /// If all went ok.
        /// </returns>
        public bool Start()
        {
            lock (this.socketLock)
            {
                try
                {
                    this.StartListening();
                }
                catch (Exception e)
                {
                    this.loader.Logger.Log(
                        this.loader,
                        LogMessageType.Fatal | LogMessageType.IPC,
                        "Error creating command listener socket: " + e.Message);

                    if (this.listener != null)
                    {
                        try
                        {
                            this.listener.Close();
                        }
                        catch
                        {
                        }
                    }

                    return false;
                }
            }

            this.loader.Log(this.loader, LogMessageType.IPC, "Command listener started successfully");
            return true;
        }

        /// <summary>
        /// Stop the listener.
        /// </summary>
        public void Stop()
        {
            lock (this.socketLock)
            {
                try
                {
                    this.listener.Close();
                }
                catch (Exception e)
                {
                    this.loader.Logger.Log(
                        this.loader,
                        LogMessageType.Error | LogMessageType.IPC,
                        "Error while closing command listener socket: " + e.Message);
                }

                this.listener = null;
            }
        }

        /// <summary>
        /// Create the socket and listen for connections.
        /// </summary>
        public void StartListening()
        {
            var e = new IPEndPoint(IPAddress.Any, this.loader.CommandPort);
            this.listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.listener.Bind(e);
            this.listener.Listen(10);

            this.listener.BeginAccept(this.AcceptCallback, this.listener);
        }

        /// <summary>
        /// Callback when a client actually connects.
        /// </summary>
        /// <param name="ar"> Asynchonous stream. </param>
        public void AcceptCallback(IAsyncResult ar)
        {
            try
            {
                Socket handler = null;
                lock (this.socketLock)
                {
                    if (this.listener == null)
                    {
                        return;
                    }

                    handler = this.listener.EndAccept(ar);
                }

                this.loader.Logger.Log(this.loader, LogMessageType.IPC, "CommandListener, client {0} connected.", handler.RemoteEndPoint);

                var so = new StateObject();
                so.workSocket = handler;
                handler.BeginReceive(so.buffer, 0, StateObject.BufferSize, 0, this.ReadCallback, so);

                // Continue with the listener.
                lock (this.socketLock)
                {
                    this.listener.BeginAccept(this.AcceptCallback, this.listener);
                }
            }
            catch
            {
                lock (this.socketLock)
                {
                    if (this.listener != null)
                    {
                        try
                        {
                            this.listener.BeginAccept(this.AcceptCallback, this.listener);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback when a message is read.
        /// </summary>
        /// <param name="ar"> Async stream. </param>
        public void ReadCallback(IAsyncResult ar)
        {
            try
            {
                string content = string.Empty;

                var so = (StateObject)ar.AsyncState;
                Socket handler = so.workSocket;

                // Read data from the client socket. 
                int read = handler.EndReceive(ar);

                // We got a request.
                if (read > 0)
                {
                    // There  might be more data, so store the data read so far.
                    so.sb.Append(Encoding.ASCII.GetString(so.buffer, 0, read));

                    // Check for end-of-file tag. If it is not there, read 
                    // more data.
                    content = so.sb.ToString();

                    // Crude check to find the end of the request.
                    if (content.IndexOf("\n\n") > -1)
                    {
                        this.HandleRequest(content.Substring(0, content.IndexOf("\n\n")), so);
                    }
                    else if (content.IndexOf("\r\n\r\n") > -1)
                    {
                        // Windows style
                        this.HandleRequest(content.Substring(0, content.IndexOf("\r\n\r\n")), so);
                    }
                    else
                    {
                        // Not all data received. Get more.
                        handler.BeginReceive(so.buffer, 0, StateObject.BufferSize, 0, this.ReadCallback, so);
                    }
                }
                else
                {
                    handler.Close();
                }
            }
            catch
            {
                ((StateObject)ar.AsyncState).workSocket.Close();
            }
        }

        /// <summary>
        /// Handle the request, basically calls the method specified.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        /// <param name="state">
        /// The state of the request.
        /// </param>
        private void HandleRequest(string request, StateObject state)
        {
            this.loader.Logger.Log(this.loader, LogMessageType.IPC, "CommandListener, handling request '{0}' from {1}.", request, state.workSocket.RemoteEndPoint.ToString());

            string response = this.handler(request);

            this.Send(state.workSocket, response);
        }

        /// <summary>
        /// Send a reply to the client.
        /// </summary>
        /// <param name="handler">
        /// The handler socket.
        /// </param>
        /// <param name="data">
        /// The data to send.
        /// </param>
        private void Send(Socket handler, string data)
        {
            this.loader.Logger.Log(this.loader, LogMessageType.IPC, "CommandListener, sending '{0}' to {1}.", data, handler.RemoteEndPoint);

            // Convert the string data to byte data using ASCII encoding.
            byte[] byteData = Encoding.ASCII.GetBytes(data + "\n\n");

            // Begin sending the data to the remote device.
            try
            {
                handler.BeginSend(byteData, 0, byteData.Length, 0, this.SendCallback, handler);
            }
            catch (Exception e)
            {
                this.loader.Log(
                    this.loader,
                    LogMessageType.Error | LogMessageType.IPC,
                    "CommandListener, Error, sending to {0} failed: {1}",
                    handler.RemoteEndPoint,
                    e.Message);
                handler.Close();
            }
        }

        /// <summary>
        /// Callback when a send is done. Closes the socket (Only one request is allowed per client, ever!)
        /// </summary>
        /// <param name="ar">
        /// The AsyncResult.
        /// </param>
        private void SendCallback(IAsyncResult ar)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = THREAD_NAME;
            }

            var handler = (Socket)ar.AsyncState;

            try
            {
                // Complete sending the data to the remote device.
                int bytesSent = handler.EndSend(ar);
                this.loader.Logger.Log(this.loader, LogMessageType.IPC, "CommandListener, Sent {0} bytes to {1}.", bytesSent, handler.RemoteEndPoint);

                // This connection is dead.
                this.loader.Logger.Log(this.loader, LogMessageType.IPC, "CommandListener, closing connection {0}", handler.RemoteEndPoint);
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();
            }
            catch (Exception e)
            {
                this.loader.Logger.Log(
                    this.loader,
                    LogMessageType.Error | LogMessageType.IPC,
                    "CommandListener, Error while sending to {0}: {1}",
                    handler.RemoteEndPoint,
                    e.Message);
                handler.Close();
            }
        }

        #endregion
    }
}
