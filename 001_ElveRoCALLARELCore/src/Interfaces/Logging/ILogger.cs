using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;
using ElveRo.CALLAREL.Core.Logger;

namespace ElveRo.CALLAREL.Core.Interfaces.Logging
{
    /// <summary>
    /// Something that sends log messages.
    /// </summary>
    public interface ILogSource
    {
        string ShortLogName { get; }
        LogMessageType DefaultEnabledLogMessageTypes { get; }
        LogMessageType SendsLogMessageTypes { get; }
    }

    /// <summary>
    /// The component that takes the log messages of all components.
    /// </summary>
    public interface ILogger : IComponent
    {
        void Log(ILogSource src, LogMessageType type, string fmtMsg, params object[] objects);
        string[] GetLatestLogMessages(int lines, bool reverse);
    }

    /// <summary>
    /// A destination of the logger's messages.
    /// </summary>
    public interface ILogSink
    {
        string DisplayName { get; }
        string Id { get; }
        bool DefaultEnabled { get; }
        Hashtable DefaultProperties { get; }
        void ProcessMessage(string msg);
        void Start(LoggerMemento settings, ILogger logger, ILoader loader);
        void Stop();
        void AppendAdvancedConfigProperties(StringBuilder sb);
        void HandleGetLink(IHttpRequest request);
        string SetProperties(NameValueCollection nvc);
    }

    public class SinkProcessingException : Exception
    {
        public SinkProcessingException(string msg) : base(msg) { }
    }
}
