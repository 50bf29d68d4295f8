using System.Diagnostics;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// Summary description for PropertyDefPassword.
	/// </summary>
	public class PropertyDefPassword : PropertyDef
	{
		#region local Members
		private string sValue;
		#endregion

		#region Access Properties
		public string Value
		{
			get
			{
				return sValue;
			}
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Create a PropertyDefPassword object
		/// </summary>
		/// <param name="xProperty"></param>
		/// <returns></returns>
		public static PropertyDefPassword Parse (System.Xml.XmlElement xProperty, PropertyCategoryDef category)
		{
			PropertyDefPassword prop = new PropertyDefPassword ();

			prop.CategoryDefinition = category;
			
			// parse common attributes and elements
			if (!prop.ParseCommon (xProperty))
			{
				return null;
			}

			// get value
			try
			{
				prop.sValue = xProperty.SelectSingleNode ("Value").InnerText;
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: value not found for property '{0}'.", prop.Name));
			}
			
			return prop;
		}
		#endregion
	}
}
