/*
 * Describes a property category read from an XML element: a name plus read-only and visible flags.
 * Parse reads the optional name, ro and visible attributes. When an attribute is absent it falls
 * back to an empty name, not read-only, and visible.
 */
using System;
using System.Xml;
using System.Diagnostics;

namespace ElveRo.PG5.PropertyHandling
{
    public class PropertyCategoryDef
    {
        private string sCategoryName;
        private bool bReadOnly;
        private bool bVisible;

        public PropertyCategoryDef(string sCategoryName, bool bReadOnly, bool bVisible)
        {
            this.sCategoryName = sCategoryName;
            this.bReadOnly = bReadOnly;
            this.bVisible = bVisible;
        }
        /// <summary>
        /// Leaves bReadOnly and bVisible at false; Parse then sets both explicitly.
        /// </summary>
        public PropertyCategoryDef(string sCategoryName)
        {
            this.sCategoryName = sCategoryName;
        }

        public string CategoryName { get { return sCategoryName; } }
        public bool ReadOnly { get { return bReadOnly; } }
        public bool Visible { get { return bVisible; } }

        private void SetReadOnly(string sReadOnly)
        {
            bReadOnly = false;
            // Only "True", "true" or "1" make the category read-only; any other text, such as
            // "TRUE" or "yes", gives false.
            if ((sReadOnly == "True") || (sReadOnly == "true") || (sReadOnly == "1"))
            {
                bReadOnly = true;
            }
        }
        private void SetVisible(string sVisible)
        {
            bVisible = true;
            // Only "False", "false" or "0" hide the category; any other text, such as "no", keeps
            // it visible.
            if ((sVisible == "False") || (sVisible == "false") || (sVisible == "0"))
            {
                bVisible = false;
            }
        }

        static public PropertyCategoryDef Parse(XmlElement xCategory)
        {
            string sCategoryName = String.Empty;
            if (xCategory.HasAttribute("name"))
            {
                sCategoryName = xCategory.Attributes["name"].Value;
            }
            else
            {
                // A missing name is traced at info level but not rejected, so the category keeps
                // an empty name.
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, "Info: Category name not defined");
            }

            PropertyCategoryDef category = new PropertyCategoryDef(sCategoryName);

            category.bReadOnly = false;
            if (xCategory.HasAttribute("ro"))
            {
                category.SetReadOnly(xCategory.Attributes["ro"].Value);
            }

            category.bVisible = true;
            if (xCategory.HasAttribute("visible"))
            {
                category.SetVisible(xCategory.Attributes["visible"].Value);
            }

            return category;
        }
    }
}
