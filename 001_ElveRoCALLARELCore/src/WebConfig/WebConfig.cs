using ElveRo.CALLAREL.Core.Interfaces.Component;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.WebConfig;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;

namespace ElveRo.CALLAREL.Core.WebConfig
{
    /// <summary>
    /// Hands the requests for /__callarel__/comps/&lt;component id&gt;/... to that component's
    /// IWebConfigContentProvider.HandleWebRequest (the actions of the configuration pages).
    /// </summary>
    public class WebConfig : AComponent, IWebContentProvider
    {
        private const string ID = "ElveRo.CALLAREL.WebConfig";
        private const string NAME = "Web Configuration";
        private const int PRIO = 41;
        private const bool START_BY_DEFAULT = true;
        private const bool DISABLABLE = false;
        private const int WEB_CONTENT_PRIORITY = 10;
        private const string COMPS_PATH = "/__callarel__/comps/";

        private ILoader loader;

        public WebConfig() : base(ID, NAME, PRIO, START_BY_DEFAULT, DISABLABLE) { }

        public int WebContentPriority { get { return WEB_CONTENT_PRIORITY; } }

        public RequestHandableResponse CanHandleWebRequest(IHttpRequest request, bool searchInRoot)
        {
            return FindProvider(request) != null ? RequestHandableResponse.CanHandleRequest : RequestHandableResponse.CanNotHandleRequest;
        }

        public void HandleWebRequest(IHttpRequest request, bool searchInRoot)
        {
            IWebConfigContentProvider provider = FindProvider(request);
            if (provider == null)
                throw new HttpRequestException("404");
            provider.HandleWebRequest(request);
        }

        protected override void DoStart(ILoader loader)
        {
            this.loader = loader;
        }

        protected override void DoStop()
        {
            loader = null;
        }

        private IWebConfigContentProvider FindProvider(IHttpRequest request)
        {
            ILoader ldr = loader;
            string path = request.Uri.AbsolutePath;
            if (ldr == null || !path.StartsWith(COMPS_PATH))
                return null;
            string id = System.Uri.UnescapeDataString(path.Substring(COMPS_PATH.Length).Split('/')[0]);
            foreach (IComponent comp in ldr.GetRunningComponents())
                if (comp.Id == id && comp is IWebConfigContentProvider)
                    return (IWebConfigContentProvider)comp;
            return null;
        }
    }
}
