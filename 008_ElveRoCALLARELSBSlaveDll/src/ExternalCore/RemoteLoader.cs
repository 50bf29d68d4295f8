/*
 * The loader of an outside application that uses the runtime's services: it reads the
 * application's --key[=value] arguments, runs a Configuration (the application's own settings
 * file, or --configFile) and a RemoteLogger, and tells the runtime's command listener that a
 * remote client came ("ping") and went ("shutdown").
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;

using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Configuration;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Loader;
using ElveRo.CALLAREL.Core.Logger.RemoteLog;

namespace ElveRo.CALLAREL.ExternalCore.Loader
{
    public class RemoteLoader : ILoader, ILogSource
    {
        private const int COMMAND_TIMEOUT = 2000; // ms

        private NameValueCollection m_Arguments = new NameValueCollection();
        private RemoteLogger m_Logger;
        private Core.Configuration.Configuration m_Configuration;
        private bool m_Registered;

        public event ComponentStateChangedHandler ComponentStarted;
        public event ComponentStateChangedHandler ComponentStopped;
        public event ComponentStateChangedHandler StoppingComponent;
        public event StartedUpHandler StartedUp;

        public RemoteLoader(string[] args)
        {
            foreach (string arg in args == null ? new string[0] : args)
            {
                if (!arg.StartsWith("--") || arg.Length == 2)
                    continue;
                string e = arg.Substring(2);
                int delimPos = e.IndexOf('=');
                if (delimPos > 0)
                    m_Arguments.Add(e.Substring(0, delimPos), e.Substring(delimPos + 1));
                else if (delimPos < 0)
                    m_Arguments.Add(e, string.Empty);
            }
        }

        public void Start()
        {
            m_Logger = new RemoteLogger();
            m_Configuration = new Core.Configuration.Configuration();
            m_Configuration.Start(this);
            m_Registered = SendCommand("ping") == "pong";
        }

        public void Stop()
        {
            if (m_Registered)
            {
                SendCommand("shutdown");
                m_Registered = false;
            }
            if (m_Configuration != null)
                m_Configuration.Stop();
            if (m_Logger != null)
                m_Logger.Stop();
        }

        /// <summary>
        /// Sends one request to the runtime's command port on this machine and returns the answer, or
        /// null when the runtime doesn't answer.
        /// </summary>
        private string SendCommand(string request)
        {
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.ReceiveTimeout = COMMAND_TIMEOUT;
                    socket.SendTimeout = COMMAND_TIMEOUT;
                    socket.Connect(new IPEndPoint(IPAddress.Loopback, LoaderMemento.DEFAULT_COMMAND_PORT));
                    socket.Send(Encoding.ASCII.GetBytes(request + "\n\n"));
                    StringBuilder answer = new StringBuilder();
                    byte[] buffer = new byte[256];
                    int read;
                    while (answer.ToString().IndexOf("\n\n") < 0 && (read = socket.Receive(buffer)) > 0)
                        answer.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    string text = answer.ToString();
                    return text.IndexOf("\n\n") < 0 ? text : text.Substring(0, text.IndexOf("\n\n"));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(this, LogMessageType.Warning | LogMessageType.IPC, "RemoteLoader, '{0}' to the runtime failed: {1}", request, ex.Message);
                return null;
            }
        }

        #region ILoader

        public ILogger Logger
        {
            get { return m_Logger; }
        }

        public IConfiguration Configuration
        {
            get { return m_Configuration; }
        }

        public NameValueCollection Arguments
        {
            get { return m_Arguments; }
        }

        public IComponent[] GetRunningComponents()
        {
            List<IComponent> running = new List<IComponent>();
            foreach (IComponent comp in new IComponent[] { m_Logger, m_Configuration })
                if (comp != null && comp.IsRunning)
                    running.Add(comp);
            return running.ToArray();
        }

        public IComponent GetComponentByInterface(Type type)
        {
            foreach (IComponent comp in GetRunningComponents())
                if (comp.ImplementsInterface(type))
                    return comp;
            return null;
        }

        public void Shutdown()
        {
            Stop();
        }

        #endregion

        #region ILogSource

        public string ShortLogName
        {
            get { return "RLDR"; }
        }

        public LogMessageType DefaultEnabledLogMessageTypes
        {
            get { return LogMessageType.Error | LogMessageType.Warning | LogMessageType.IPC; }
        }

        public LogMessageType SendsLogMessageTypes
        {
            get { return LogMessageType.All; }
        }

        #endregion
    }
}
