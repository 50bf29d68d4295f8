/*
 * Builds a font property definition from an XML property element and keeps the Default and Value
 * texts as raw strings. Parse returns null when ParseCommon fails; otherwise missing elements are
 * only traced at info level, and a missing Value takes the default text.
 */
using System.Diagnostics;
using System.Xml;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// Summary description for PropertyDefFont.
	/// </summary>
	public class PropertyDefFont : PropertyDef
	{
	#region local Members
		private string sValue;
		private string sDefaultValue;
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
	#endregion

		/// <summary>
		/// Create a PropertyDefFont object
		/// </summary>
		/// <param name="xProperty"></param>
		/// <returns></returns>
		public static PropertyDefFont Parse (System.Xml.XmlElement xProperty, PropertyCategoryDef category)
		{
			PropertyDefFont prop = new PropertyDefFont ();
			
			prop.CategoryDefinition = category;
			
			// parse common attributes and elements
			if (!prop.ParseCommon (xProperty))
			{ return null; }

			// get default value
			try
			{ prop.sDefaultValue = xProperty.SelectSingleNode ("Default").InnerText; }
			catch
			{ Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: default value not found for property '{0}'.", prop.Name)); }

			// get value
			try
			{ prop.sValue = xProperty.SelectSingleNode ("Value").InnerText; }
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: value not found for property '{0}' (set default).", prop.Name));
				// Copies whatever the default read produced, so the value is null only when
				// Default was missing as well.
				prop.sValue = prop.sDefaultValue;
			}

			return prop;
		}
	}
}
