/*
 * Holds a language ID and its display name, both fixed at construction. ToString returns the name,
 * so anything formatting the object shows the name rather than the ID.
 */
namespace ElveRo.PG5.DeviceConfigurator
{
    /// <summary>
    /// Language manager data.
    /// </summary>
    public class LanguageData
    {
        #region Private attributes

        private string sLanguage;
        private string sLanguageID;

        #endregion
        #region Public functions

        /// <summary>
        /// The ID comes first, before the display name.
        /// </summary>
        public LanguageData(string sID, string sLanguage)
        {
            this.sLanguage = sLanguage;
            this.sLanguageID = sID;
        }

        public override string ToString()
        {
            return sLanguage;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the language.
        /// </summary>
        public string Language
        {
            get { return sLanguage; }
        }


        /// <summary>
        /// Gets the language ID.
        /// </summary>
        public string LanguageID
        {
            get { return sLanguageID; }
        }

        #endregion
    }
}
