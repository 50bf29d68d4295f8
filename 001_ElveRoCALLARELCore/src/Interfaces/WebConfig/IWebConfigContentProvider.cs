using ElveRo.CALLAREL.Core.Interfaces.WebServer;

namespace ElveRo.CALLAREL.Core.Interfaces.WebConfig
{
    /// <summary>
    /// A component with pages in the web configuration; its actions are requested under
    /// /__callarel__/comps/&lt;component id&gt;/&lt;action&gt;.
    /// </summary>
    public interface IWebConfigContentProvider
    {
        WebConfigExtension[] StartPageExtensions { get; }
        WebConfigMainPageExtension[] MainPageExtensions { get; }
        WebConfigExtension[] SettingsPageExtensions { get; }
        void HandleWebRequest(IHttpRequest request);
    }
}
