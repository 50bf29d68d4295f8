using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using ElveRo.PG5.XmlTemplateManager;

namespace ElveRo.Tests.PG5Lib
{
    /// <summary>Helpers shared by the tests of the PG5 library (013, TalbeNor.dll).</summary>
    internal static class PG5
    {
        /// <summary>An object manager over the templates shipped beside TalbeNor.dll, index loaded.</summary>
        public static LanverexObjectManager Manager()
        {
            LanverexObjectManager manager = new LanverexObjectManager();
            if (!manager.LoadIndex("en"))
                throw new InvalidOperationException("template index not loaded");
            return manager;
        }

        /// <summary>A new device document as the device configurator makes it (DevDocument.New): its device element.</summary>
        public static XmlElement NewDevice(LanverexObjectManager manager, string sDeviceName)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("LanverexObjectData");
            manager.SetLanverexObjectDataNodeVersions(sDeviceName, root);
            doc.AppendChild(root);
            manager.CreateObjectNode(sDeviceName, root);
            return (XmlElement)root.SelectSingleNode("Object");
        }

        public static string TempDir()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "pg5lib-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sDir);
            return sDir;
        }
    }

    /// <summary>Collects the trace lines written while it is open.</summary>
    internal sealed class TraceCapture : TraceListener
    {
        private readonly StringBuilder text = new StringBuilder();

        public TraceCapture() { Trace.Listeners.Add(this); }

        public string Text { get { lock (text) return text.ToString(); } }

        public override void Write(string message) { lock (text) text.Append(message); }
        public override void WriteLine(string message) { lock (text) text.AppendLine(message); }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            base.Dispose(disposing);
        }
    }
}
