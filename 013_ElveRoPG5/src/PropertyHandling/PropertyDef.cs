/*
 * Defines typed property descriptions read from XML: a base type holding the name, category and
 * read-only/visible flags, with subclasses for int, uint, float, text and string-list values. Each
 * subclass's static Parse creates an instance and attaches the category. It then lets ParseCommon
 * read the shared attributes, returning null if the name is missing, and reads the Default, Value
 * and Range or Length children. A missing or unparsable child is traced and leaves the field as it
 * was, except Value, which falls back to the default already read. String lists also collect their
 * StringItem entries and skip the empty ones.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Globalization;

namespace ElveRo.PG5.PropertyHandling
{
    // Base class.
    //
    public abstract class PropertyDef
    {
        /// <summary>
        /// Assigned through CategoryDefinition. The Category getter reads the name through this
        /// reference, so it throws NullReferenceException while no category is set.
        /// </summary>
        private PropertyCategoryDef category;
        private string sName;
        private bool bReadOnly;
        private bool bVisible;


        public string Category { get { return category.CategoryName; } }
        /// <summary>
        /// Write-only; each Parse sets it before calling ParseCommon.
        /// </summary>
        public PropertyCategoryDef CategoryDefinition { set { category = value; } }
        public string Name { get { return sName; } }
        public bool ReadOnly { get { return bReadOnly; } }
        public bool Visible { get { return bVisible; } }


        /// <summary>
        /// Accepts the same true strings as PropertyCategoryDef: only "True", "true" or "1" make
        /// the property read-only.
        /// </summary>
        protected void SetReadOnly(string sReadOnly)
        {
            bReadOnly = false;
            if ((sReadOnly == "True") || (sReadOnly == "true") || (sReadOnly == "1"))
            {
                bReadOnly = true;
            }
        }
        /// <summary>
        /// Only "False", "false" or "0" hide the property; any other value leaves it visible.
        /// </summary>
        protected void SetVisible(string sVisible)
        {
            bVisible = true;
            if ((sVisible == "False") || (sVisible == "false") || (sVisible == "0"))
            {
                bVisible = false;
            }
        }

        /// <summary>
        /// Returns false when the name is missing or empty, and the subclass Parse methods then
        /// return null. When ro is absent the property is writable; when visible is absent it is
        /// shown.
        /// </summary>
        public bool ParseCommon(XmlElement xProperty)
        {
            if (xProperty.HasAttribute("name"))
            {
                sName = xProperty.Attributes["name"].Value;
            }
            else
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, "Info: Property name not defined");
            }
            // Covers both a missing attribute, where sName is still null, and name="", which fails
            // in the same way.
            if (string.IsNullOrEmpty(sName))
            {
                return false;
            }

            if (xProperty.HasAttribute("ro"))
            {
                SetReadOnly(xProperty.Attributes["ro"].Value);
            }
            else
            {
                bReadOnly = false;
            }

            if (xProperty.HasAttribute("visible"))
            {
                SetVisible(xProperty.Attributes["visible"].Value);
            }
            else
            {
                bVisible = true;
            }

            return true;
        }

    }

    // Derived class 'int'.
    //
    public class PropertyDefInt : PropertyDef
    {
        private int iValue;
        private int iDefaultValue;
        private int iMinValue;
        private int iMaxValue;

        /// <summary>
        /// Starts from the full int range, so a property without a Range element is unrestricted.
        /// </summary>
        public PropertyDefInt()
            : base()
        {
            iMinValue = Int32.MinValue;
            iMaxValue = Int32.MaxValue;
        }

        public int Value { get { return iValue; } }
        public int DefaultValue { get { return iDefaultValue; } }

        public int Min { get { return iMinValue; } }
        public int Max { get { return iMaxValue; } }

        /// <summary>
        /// Default is read before Value, so the Value fallback uses the parsed default. If both are
        /// missing, Value ends up 0.
        /// </summary>
        static public PropertyDefInt Parse(XmlElement xProperty, PropertyCategoryDef category)
        {
            PropertyDefInt newProperty = new PropertyDefInt();

            newProperty.CategoryDefinition = category;

            if (!newProperty.ParseCommon(xProperty))
            {
                return null;
            }

            // A missing Default node makes SelectSingleNode return null and InnerText throw; bad
            // text makes Int32.Parse throw. Either way the exception is caught and iDefaultValue
            // stays 0.
            try
            {
                newProperty.iDefaultValue = Int32.Parse(xProperty.SelectSingleNode("Default").InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property default value not found for property '{0}'.", newProperty.Name));
            }
            try
            {
                newProperty.iValue = Int32.Parse(xProperty.SelectSingleNode("Value").InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property value not found for property '{0}' (set to default).", newProperty.Name));
                newProperty.iValue = newProperty.iDefaultValue;
            }

            // Min and max are read independently. For example, <Range max="10"/> gives Min =
            // Int32.MinValue and Max = 10, because the missing min attribute throws and is caught.
            try
            {
                newProperty.iMinValue = Int32.Parse(xProperty.SelectSingleNode("Range").Attributes["min"].InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property min range not found for property '{0}' (set to default).", newProperty.Name));
            }
            try
            {
                newProperty.iMaxValue = Int32.Parse(xProperty.SelectSingleNode("Range").Attributes["max"].InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property max range not found for property '{0}' (set to default).", newProperty.Name));
            }

            return newProperty;
        }
    }

    // Derived class 'uint'.
    //
    public class PropertyDefUint : PropertyDef
    {
        private uint iValue;
        private uint iDefaultValue;
        private uint iMinValue;
        private uint iMaxValue;

        /// <summary>
        /// Starts from the full uint range, 0 to UInt32.MaxValue.
        /// </summary>
        public PropertyDefUint()
            : base()
        {
            iMinValue = 0;
            iMaxValue = UInt32.MaxValue;
        }

        public uint Value { get { return iValue;} }
        public uint DefaultValue { get { return iDefaultValue; } }

        public uint Min { get { return iMinValue; } }
        public uint Max { get { return iMaxValue; } }

        static public PropertyDefUint Parse(XmlElement xProperty, PropertyCategoryDef category)
        {
            PropertyDefUint newProperty = new PropertyDefUint();

            newProperty.CategoryDefinition = category;

            if (!newProperty.ParseCommon(xProperty))
            {
                return null;
            }

            // UInt32.Parse rejects negative text such as "-1", so that case is handled like a
            // missing node and the default stays 0.
            try
            {
                newProperty.iDefaultValue = UInt32.Parse(xProperty.SelectSingleNode("Default").InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property default value not found for property '{0}'.", newProperty.Name));
            }
            try
            {
                // The same fallback applies here: an invalid or negative Value such as "-5" takes
                // the parsed default.
                newProperty.iValue = UInt32.Parse(xProperty.SelectSingleNode("Value").InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo,String.Format("Info: Property value not found for property '{0}' (set to default).", newProperty.Name));
                newProperty.iValue = newProperty.iDefaultValue;
            }

            try
            {
                newProperty.iMinValue = UInt32.Parse(xProperty.SelectSingleNode("Range").Attributes["min"].InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo,String.Format("Info: Property min range not found for property '{0}' (set to default).", newProperty.Name));
            }
            try
            {
                newProperty.iMaxValue = UInt32.Parse(xProperty.SelectSingleNode("Range").Attributes["max"].InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo,String.Format("Info: Property max range not found for property '{0}' (set to default).", newProperty.Name));
            }

            return newProperty;
        }
    }

    // Derived class 'float'.
    //
    public class PropertyDefFloat : PropertyDef
    {
        private float fValue;
        private float fDefaultValue;
        private float fMinValue;
        private float fMaxValue;

        /// <summary>
        /// Starts from the widest finite float range, float.MinValue to float.MaxValue.
        /// </summary>
        public PropertyDefFloat()
            : base()
        {
            fMinValue = float.MinValue;
            fMaxValue = float.MaxValue;
        }

        public float Value { get { return fValue; } }
        public float DefaultValue { get { return fDefaultValue; } }

        public float Min { get { return fMinValue; } }
        public float Max { get { return fMaxValue; } }

        /// <summary>
        /// The invariant parse runs first. For example, "1.5" gives 1.5 in any culture, while "1,5"
        /// fails it, because NumberStyles.Float does not allow a comma, and is then parsed with the
        /// current culture. If both parses fail, float.Parse throws, and the callers below catch
        /// the exception.
        /// </summary>
        private static float ParseFloat(string s)
        {
            float f;
            // template text uses a dot; values saved by the property grid use the machine's culture
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : float.Parse(s);
        }

        static public PropertyDefFloat Parse(XmlElement xProperty, PropertyCategoryDef category)
        {
            PropertyDefFloat newProperty = new PropertyDefFloat();

            newProperty.CategoryDefinition = category;

            if (!newProperty.ParseCommon(xProperty))
            {
                return null;
            }

            try
            {
                newProperty.fDefaultValue = ParseFloat(xProperty.SelectSingleNode("Default").InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property default value not found for property '{0}'.", newProperty.Name));
            }
            try
            {
                newProperty.fValue = ParseFloat(xProperty.SelectSingleNode("Value").InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property value not found for property '{0}' (set to default).", newProperty.Name));
                newProperty.fValue = newProperty.fDefaultValue;
            }

            try
            {
                newProperty.fMinValue = ParseFloat(xProperty.SelectSingleNode("Range").Attributes["min"].InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property min range not found for property '{0}' (set to default).", newProperty.Name));
            }
            try
            {
                newProperty.fMaxValue = ParseFloat(xProperty.SelectSingleNode("Range").Attributes["max"].InnerText);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property max range not found for property '{0}' (set to default).", newProperty.Name));
            }

            return newProperty;
        }
    }

    // Derived class 'text'.
    //
    public class PropertyDefText : PropertyDef
    {
        private string sValue;
        private string sDefaultValue;
        private int iMinLength;
        private int iMaxLength;

        /// <summary>
        /// Text length limits default to 0 and 80 when no Length element gives them.
        /// </summary>
        public PropertyDefText()
            : base()
        {
            iMinLength = 0;
            iMaxLength = 80;
        }

        public string Value { get { return sValue; } }
        public string DefaultValue { get { return sDefaultValue; } }

        public int MinTextLength { get { return iMinLength; } }
        public int MaxTextLength { get { return iMaxLength; } }

        static public PropertyDefText Parse(XmlElement xProperty, PropertyCategoryDef category)
        {
            PropertyDefText newProperty = new PropertyDefText();

            newProperty.CategoryDefinition = category;

            if (!newProperty.ParseCommon(xProperty))
            {
                return null;
            }

            try
            {
                // A missing Default node leaves sDefaultValue null; an empty <Default/> gives an
                // empty string instead.
                newProperty.sDefaultValue = xProperty.SelectSingleNode("Default").InnerText;
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property default value not found for property '{0}'.", newProperty.Name));
            }
            try
            {
                // If Value is missing it copies the default, which may itself be null.
                newProperty.sValue = xProperty.SelectSingleNode("Value").InnerText;
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Property value not found for property '{0}' (set default).", newProperty.Name));
                newProperty.sValue = newProperty.sDefaultValue;
            }

            // Range.
            try
            {
                // Length limits come from the min and max attributes of the Length child, and each
                // falls back on its own.
                newProperty.iMinLength = Int32.Parse(xProperty.SelectSingleNode("Length").Attributes["min"].Value);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Min text length not found for property '{0}' (set default).", newProperty.Name)); 
            }

            try
            {
                newProperty.iMaxLength = Int32.Parse(xProperty.SelectSingleNode("Length").Attributes["max"].Value);
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Max text length not found for property '{0}' (set default).", newProperty.Name)); 
            }

            return newProperty;
        }
    }

    // Derived class 'String List'.
    //
    public class StringListItem
    {
        /// <summary>
        /// Holds the text of one StringItem element and whether it is shown.
        /// </summary>
        string sItem;
        bool bVisible;

        public StringListItem(string sItem, bool bVisible)
        {
            this.sItem = sItem;
            this.bVisible = bVisible;
        }

        public string Item{get{return sItem;}}
        public bool Visible { get { return bVisible; } }

        /// <summary>
        /// Only the exact text "false" hides an item; "False" or "0" keep it visible, unlike the
        /// SetVisible rules above.
        /// </summary>
        static public StringListItem Parse(XmlNode xItem, string sPropertyName)
        {
            bool bVisible = true;
            // The cast assumes the node is an element; StringList/StringItem selects only
            // elements.
            if (((XmlElement)xItem).HasAttribute("visible"))
            {
                bVisible = (xItem.Attributes["visible"].Value != "false");
            }

            string sItem = xItem.InnerText;
            // Empty text returns null, and PropertyDefStringList.Parse skips it. Whitespace-only
            // text is not empty and is kept.
            if (string.IsNullOrEmpty(sItem))
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: string list item not found for property '{0}'.", sPropertyName));
                return null;
            }

            return new StringListItem(sItem, bVisible);
        }        
    }

    public class PropertyDefStringList : PropertyDef
    {
        private string sValue;
        private string sDefaultValue;
        private List<StringListItem> stringList;

        public PropertyDefStringList()
            : base()
        {
            // Parse replaces this list with a new one before adding items.
            stringList = new List<StringListItem>();
        }

        public string Value { get { return sValue; } }
        public string DefaultValue { get { return sDefaultValue; } }

        public List<StringListItem> StringListItems { get { return stringList; } }

        static public PropertyDefStringList Parse(XmlElement xProperty, PropertyCategoryDef category)
        {
            PropertyDefStringList newProperty = new PropertyDefStringList();

            newProperty.CategoryDefinition = category;

            if (!newProperty.ParseCommon(xProperty))
            {
                return null;
            }

            try
            {
                newProperty.sDefaultValue = xProperty.SelectSingleNode("Default").InnerText;
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: Default value not found for property '{0}'.", newProperty.Name));
            }
            try
            {
                newProperty.sValue = xProperty.SelectSingleNode("Value").InnerText;
            }
            catch
            {
                Trace.WriteLineIf(PropertyList.PropListSwitch.TraceInfo, String.Format("Info: value not found for property '{0}' (set default).", newProperty.Name));
                newProperty.sValue = newProperty.sDefaultValue;
            }

            // The path is relative to the property element; with no matches the list stays empty.
            XmlNodeList eltStringItems = xProperty.SelectNodes("StringList/StringItem");
            newProperty.stringList = new List<StringListItem>();
            StringListItem item;
            foreach (XmlNode xItem in eltStringItems)
            {
                item = StringListItem.Parse(xItem, newProperty.Name);
                if (item != null)
                {
                    newProperty.stringList.Add(item);
                }
            }

            return newProperty;
        }
    }
}
