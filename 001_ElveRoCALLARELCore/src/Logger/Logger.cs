using System;
using System.Collections.Generic;
using System.Threading;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Util;

namespace ElveRo.CALLAREL.Core.Logger
{
    /// <summary>
    /// The runtime's logger: starts the log sinks found in the program's folder (UdpSink, ...) and
    /// hands each of them every message its settings let through.
    /// </summary>
    public class Logger : AComponent, ILogger, ILogSource
    {
        private const string ID = "ElveRo.CALLAREL.Logger";
        private const string NAME = "Logger";
        private const int PRIO = 2;
        private const bool START_BY_DEFAULT = true;
        private const bool DISABLABLE = false;
        private const string SHORT_LOG_NAME = "LOG";
        private const int KEPT_MESSAGES = 200;

        private readonly object syncRoot = new object();
        private readonly Queue<string> latest = new Queue<string>();
        private List<ILogSink> sinks = new List<ILogSink>();
        private LoggerMemento settings;

        public Logger() : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE) { }

        public string ShortLogName { get { return SHORT_LOG_NAME; } }

        public LogMessageType DefaultEnabledLogMessageTypes { get { return LogMessageType.All; } }

        public LogMessageType SendsLogMessageTypes
        {
            get { return LogMessageType.Error | LogMessageType.Info | LogMessageType.Debug; }
        }

        public void Log(ILogSource src, LogMessageType type, string fmtMsg, params object[] objects)
        {
            string msg;
            try
            {
                msg = objects == null || objects.Length == 0 ? fmtMsg : string.Format(fmtMsg, objects);
            }
            catch
            {
                msg = "Illegal formated message: " + fmtMsg;
            }
            string srcName = src == null ? "---" : src.ShortLogName;
            string line = string.Format("{0:HH:mm:ss.fff} {1} [{2}] {3}: {4}",
                DateTime.Now, srcName, Thread.CurrentThread.ManagedThreadId, LogMessageTypeNames.ToCanonicalString(type), msg);

            // each message a line of its own (UDP Trace shows the datagrams one after the other)
            lock (syncRoot)
            {
                latest.Enqueue(line);
                if (latest.Count > KEPT_MESSAGES)
                    latest.Dequeue();
                if (settings == null)
                    return;
                foreach (ILogSink sink in sinks)
                {
                    try
                    {
                        if (src == null || settings.IsEnabled(sink, src, type))
                            sink.ProcessMessage(line + "\n");
                    }
                    catch (Exception)
                    {
                        // a sink that fails loses this message; the others still get it
                    }
                }
            }
        }

        public string[] GetLatestLogMessages(int lines, bool reverse)
        {
            string[] all;
            lock (syncRoot)
                all = latest.ToArray();
            int n = Math.Max(0, Math.Min(lines, all.Length));
            string[] result = new string[n];
            Array.Copy(all, all.Length - n, result, 0, n);
            if (reverse)
                Array.Reverse(result);
            return result;
        }

        protected override void DoStart(ILoader loader)
        {
            LoggerMemento memento = new LoggerMemento(loader.Configuration, this);
            List<ILogSink> started = new List<ILogSink>();
            foreach (ILogSink sink in new PlugInLoader(loader, this).FindAndInstantiate<ILogSink>())
            {
                if (!memento.IsSinkEnabled(sink))
                    continue;
                try
                {
                    sink.Start(memento, this, loader);
                    started.Add(sink);
                }
                catch (Exception ex)
                {
                    loader.Logger.Log(this, LogMessageType.Error, "Can't start log sink '{0}': {1}", sink.DisplayName, ex.Message);
                }
            }
            lock (syncRoot)
            {
                sinks = started;
                settings = memento;
            }
            Log(this, LogMessageType.Info, "Logger started with {0} sink(s)", started.Count);
        }

        protected override void DoStop()
        {
            List<ILogSink> stopped;
            lock (syncRoot)
            {
                stopped = sinks;
                sinks = new List<ILogSink>();
                settings = null;
            }
            foreach (ILogSink sink in stopped)
            {
                try
                {
                    sink.Stop();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
