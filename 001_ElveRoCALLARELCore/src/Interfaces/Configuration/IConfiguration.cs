using System.Xml;
using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.Core.Interfaces.Configuration
{
    /// <summary>
    /// A component's settings, written to and read from its own XML element.
    /// </summary>
    public interface IMemento
    {
        void WriteToXmlDoc(XmlDocument doc);
        void RestoreFormXmlDoc(XmlDocument doc);
    }

    /// <summary>
    /// The settings store of the runtime.
    /// </summary>
    public interface IConfiguration : IComponent, ILogSource
    {
        void SetSettings(IComponent comp, IMemento memento);
        void GetSettings(IComponent comp, IMemento memento);
        bool IsInMemory { get; }
        int AutoUnloadTime { get; set; }
    }
}
