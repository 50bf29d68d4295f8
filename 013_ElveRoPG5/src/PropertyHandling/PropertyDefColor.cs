/*
 * Builds a color property definition from an XML property element. After the category is attached
 * and ParseCommon succeeds, it reads the Default and Value child texts as raw strings, using the
 * default when Value is missing. Missing nodes are traced at info level rather than thrown, and a
 * failed ParseCommon yields null.
 */
using System.Diagnostics;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// Summary description for PropertyDefColor.
	/// </summary>
	public class PropertyDefColor : PropertyDef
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
		/// Create a PropertyDefColor object
		/// </summary>
		/// <param name="xProperty"></param>
		/// <returns></returns>
		public static PropertyDefColor Parse (System.Xml.XmlElement xProperty, PropertyCategoryDef category)
		{
			PropertyDefColor prop = new PropertyDefColor ();

			prop.CategoryDefinition = category;

			// parse common attributes and elements
			if (!prop.ParseCommon (xProperty))
			{
				return null;
			}

			// get default value
			try
			{
				prop.sDefaultValue = xProperty.SelectSingleNode ("Default").InnerText;
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: Default value not found for property '{0}'.", prop.Name));
			}

			// get value
			try
			{
				prop.sValue = xProperty.SelectSingleNode ("Value").InnerText;
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: value not found for property '{0}' (set default).", prop.Name));
				// The text is not parsed as a color here, and a null default gives a null value.
				prop.sValue = prop.sDefaultValue;
			}
			
			return prop;
		}
	}
}
