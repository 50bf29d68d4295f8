/*
 * Builds a callback property definition from an XML property element. Parse attaches the category
 * and runs the shared ParseCommon step, returning null if that fails. It then reads the Default
 * and Value child texts, with Value falling back to Default, and the method, directedit and
 * fixedtext attributes of the Settings child. Only when fixedtext is "true" are the DefaultText
 * and CustomText children of Settings read. Each missing node is caught and traced at info level,
 * and its field keeps its type default.
 */
using System.Diagnostics;
using System.Xml;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// Summary description for PropertyDefCallback.
	/// </summary>
	public class PropertyDefCallback : PropertyDef
	{
		#region local Members
		private string sValue;
		private string sDefaultValue;
		private string sMethod;
		private bool   bDirectEdit;
		private bool   bFixedText;
		private string sDefaultFixedText;
		private string sCustomFixedText;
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
		
		public string Method 
		{
			get
			{
				return sMethod;
			}
		}
		
		public bool DirectEdit
		{
			get
			{
				return bDirectEdit;
			}
		}
		
		public bool FixedText 
		{
			get
			{
				return bFixedText;
			}
		}

		public string DefaultFixedText
		{
			get
			{
				return sDefaultFixedText;
			}
		}
		
		public string CustomFixedText
		{
			get
			{
				return sCustomFixedText;
			}
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Create a PropertyDefCallback object
		/// </summary>
		/// <param name="xProperty"></param>
		/// <returns></returns>
		public static PropertyDefCallback Parse (System.Xml.XmlElement xProperty, PropertyCategoryDef category)
		{
			PropertyDefCallback prop = new PropertyDefCallback ();

			// The category is assigned first; if ParseCommon fails, the whole object, category
			// included, is dropped by returning null.
			prop.CategoryDefinition = category;
			
			// parse common attributes and elements
			if (!prop.ParseCommon (xProperty))
			{
				return null;
			}

			// get default value
			try
			{
				// A missing Default element makes SelectSingleNode return null, so reading
				// InnerText throws; the catch turns that into a trace and sDefaultValue stays
				// null.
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
				// Falls back to the default text, which is itself null when Default was also
				// missing.
				prop.sValue = prop.sDefaultValue;
			}

			// get callback method
			try
			{
				prop.sMethod = xProperty.SelectSingleNode ("Settings").Attributes["method"].Value;
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: callback method not found for property '{0}'.", prop.Name));
			}

			// get direct edit flag
			try
			{
				// Only the exact lowercase text "true" sets the flag; "True" or "1" give false,
				// and a missing attribute throws and also leaves false.
				prop.bDirectEdit = xProperty.SelectSingleNode ("Settings").Attributes["directedit"].Value == "true";
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: direct edit flag not found for property '{0}'.", prop.Name));
			}
			
			// get fixed text flag
			try
			{
				prop.bFixedText = xProperty.SelectSingleNode ("Settings").Attributes["fixedtext"].Value == "true";
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: fixed text flag not found for property '{0}'.", prop.Name));
			}
			
		    // Fixed texts are read only when the flag is set; otherwise both stay null.
		    if (prop.bFixedText)
			{
				// get default fixed text value
				try
				{
					prop.sDefaultFixedText = xProperty.SelectSingleNode ("Settings").SelectSingleNode("DefaultText").InnerText;
				}
				catch
				{
					Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: default fixed text not found for property '{0}'.", prop.Name));
				}
				
				// get custom fixed text value
				try
				{
					prop.sCustomFixedText = xProperty.SelectSingleNode ("Settings").SelectSingleNode("CustomText").InnerText;
				}
				catch
				{
					Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: custom fixed text not found for property '{0}'.", prop.Name));
				}
			}
			
			return prop;
		}
		#endregion
	}
}
