namespace ElveRo.CALLAREL.Core.Interfaces.WebConfig
{
    /// <summary>
    /// An web-page extension from a import.
    /// </summary>
    public class WebConfigExtension
    {
        #region Fields

        /// <summary> The prio of the importet page. </summary>
        private int prio;

        /// <summary> The name. </summary>
        private string name;

        /// <summary> The id of the import. </summary>
        private string id;

        /// <summary> The URL for the js. </summary>
        private string jsPath;

        /// <summary> The URL for the html. </summary>
        private string htmlPath;

        /// <summary> The owner of the extension. </summary>
        private IWebConfigContentProvider owner;

        /// <summary> An advanced feature? </summary>
        private bool advOnly;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the WebConfigExtension class.
        /// </summary>
        /// <param name="id">
        /// Id of the extension.
        /// </param>
        /// <param name="displayName">
        /// The display name of the extension.
        /// </param>
        /// <param name="prio">
        /// The priority of the extension.
        /// </param>
        /// <param name="htmlPath">
        /// The URL for the html part.
        /// </param>
        /// <param name="jsPath">
        /// The URL for the javascript part.
        /// </param>
        /// <param name="owner">
        /// The owner of the extension.
        /// </param>
        /// <param name="advOnly">
        /// If it can only be viewed in advanced mode?
        /// </param>
        public WebConfigExtension(string id, string displayName, int prio, string htmlPath, string jsPath, IWebConfigContentProvider owner, bool advOnly)
        {
            this.id = id;
            this.name = displayName;
            this.prio = prio;
            this.htmlPath = htmlPath;
            this.jsPath = jsPath;
            this.owner = owner;
            this.advOnly = advOnly;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets Priority.
        /// </summary>
        public int Priority
        {
            get
            {
                return this.prio;
            }
        }

        /// <summary>
        /// Gets DisplayName.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets Id.
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Gets JsPath.
        /// </summary>
        public string JsPath
        {
            get
            {
                return this.jsPath;
            }
        }

        /// <summary>
        /// Gets HtmlPath.
        /// </summary>
        public string HtmlPath
        {
            get
            {
                return this.htmlPath;
            }
        }

        /// <summary>
        /// Gets Owner.
        /// </summary>
        public IWebConfigContentProvider Owner
        {
            get
            {
                return this.owner;
            }
        }

        /// <summary>
        /// Gets IsAdvancedExtension.
        /// </summary>
        public bool IsAdvancedExtension
        {
            get
            {
                return this.advOnly;
            }
        }

        /// <summary>
        /// Gets ID (the name the other version of this class gave Id).
        /// </summary>
        public string ID
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Gets AdvOnly (the name the other version of this class gave IsAdvancedExtension).
        /// </summary>
        public bool AdvOnly
        {
            get
            {
                return this.advOnly;
            }
        }

        #endregion
    }
}
