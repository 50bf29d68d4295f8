/*
 * Holds one web configuration page contributed by a component: id, display name, priority, HTML
 * and script paths, the owning IWebConfigContentProvider and an advOnly flag, all set once by the
 * constructor. Read-only properties mirror every field except owner, while the fields themselves
 * stay public.
 */
using ElveRo.CALLAREL.Core.Interfaces.WebConfig;

namespace ElveRo.CALLAREL.Core.Interfaces.WebConfig
{
	/// <summary>
	/// Used to create WebConfig out of Loadable Components
	/// </summary>
	public class WebConfigExtension
	{
		public string id;
		public string displayName;
		public int prio;
		public string htmlPath;
		public string jsPath;
		public IWebConfigContentProvider owner;
		public bool advOnly;
		
		public WebConfigExtension(string id, string displayName, int prio, string htmlPath, string jsPath, IWebConfigContentProvider owner, bool advOnly)
		{
			this.id = id;
			this.displayName = displayName;
			this.prio = prio;
			this.htmlPath = htmlPath;
			this.jsPath = jsPath;
			this.owner = owner;
			this.advOnly = advOnly;
		}

		public string ID{get{return id;}}
		public string DisplayName{get{return displayName;}}
		public int Priority{get{return prio;}}
		public string HtmlPath{get{return htmlPath;}}
		public string JsPath{get{return jsPath;}}
		public bool AdvOnly { get{return advOnly;} }
	}

}
