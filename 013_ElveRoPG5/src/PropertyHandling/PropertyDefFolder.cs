/*
 * Builds a folder property definition from an XML property element. Parse attaches the category
 * and requires ParseCommon to succeed, otherwise it returns null. It then reads the Default and
 * Value texts, with Value falling back to Default, and the addnew attribute of Settings. Each
 * missing piece is traced at info level rather than failing the parse.
 */
using System.Diagnostics;

namespace ElveRo.PG5.PropertyHandling
{
    /// <summary>
    /// Summary description for PropertyDefFolder.
    /// </summary>
    public class PropertyDefFolder : PropertyDef
    {
        #region local Members
        private string sValue;
        private string sDefaultValue;
        /// <summary>
        /// Stays false unless Settings carries addnew set to exactly "true".
        /// </summary>
        private bool bAddNew;
        #endregion

        #region Access Properties
        public string Value
        {
            get
            {
                return sValue;
            }
        }

        public string DefaultValue
        {
            get
            {
                return sDefaultValue;
            }
        }

        public bool AddNew
        {
            get
            {
                return bAddNew;
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Create a PropertyDefFolder object
        /// </summary>
        /// <param name="xProperty"></param>
        /// <returns></returns>
        public static PropertyDefFolder Parse(System.Xml.XmlElement xProperty, PropertyCategoryDef category)
        {
            PropertyDefFolder prop = new PropertyDefFolder();

            prop.CategoryDefinition = category;

            // parse common attributes and elements
            if (!prop.ParseCommon(xProperty))
            {
                return null;
            }

            // get default value
            try
            {
                prop.sDefaultValue = xProperty.SelectSingleNode("Default").InnerText;
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, string.Format("Info: Default value not found for property '{0}'.", prop.Name));
            }

            // get value
            try
            {
                prop.sValue = xProperty.SelectSingleNode("Value").InnerText;
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, string.Format("Info: value not found for property '{0}' (set default).", prop.Name));
                // A missing Value copies the default, so both end up null when neither element
                // exists.
                prop.sValue = prop.sDefaultValue;
            }

            // get add new
            try
            {
                // The comparison is exact and case-sensitive, so "True" gives false; a missing
                // Settings element or attribute throws, and the catch leaves the field false.
                prop.bAddNew = xProperty.SelectSingleNode("Settings").Attributes["addnew"].Value == "true";
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, string.Format("Info: add new flag not found for property '{0}' (set default).", prop.Name));
            }

            return prop;
        }
        #endregion
    }
}
