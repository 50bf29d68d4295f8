/*
 * Builds a file-selection property definition from an XML property element. Once the category is
 * attached and ParseCommon succeeds, Parse reads the Default and Value texts, with Value falling
 * back to Default. It then takes the mask, title and fileexist attributes from the Settings child.
 * Any absent element or attribute is traced at info level and leaves its field at null or false;
 * only a failed ParseCommon stops parsing, returning null.
 */
using System.Diagnostics;
using System.Xml;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// Summary description for PropertyDefFile.
	/// </summary>
	public class PropertyDefFile : PropertyDef
	{
		#region local Members
		private string sValue;
		private string sDefaultValue;
		private string sMask;
		private string sTitle;
		private bool   bFileExist;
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
		
		public string Mask 
		{
			get
			{
				return sMask;
			}
		}
		
		public string DialogTitle
		{
			get
			{
				return sTitle;
			}
		}
		
		public bool FileExist 
		{
			get
			{
				return bFileExist;
			}
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Create a PropertyDefFile object
		/// </summary>
		/// <param name="xProperty"></param>
		/// <returns></returns>
		public static PropertyDefFile Parse (System.Xml.XmlElement xProperty, PropertyCategoryDef category)
		{
			PropertyDefFile prop = new PropertyDefFile ();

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
				// When both Value and Default are absent, the value stays null.
				prop.sValue = prop.sDefaultValue;
			}

			// get file dialog mask
			try
			{
				// Settings is looked up again for each attribute, so if it is absent each of the
				// three lookups throws and is traced separately.
				prop.sMask = xProperty.SelectSingleNode ("Settings").Attributes["mask"].Value;
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: mask not found for property '{0}'.", prop.Name));
			}

			// get file dialog title
			try
			{
				prop.sTitle = xProperty.SelectSingleNode ("Settings").Attributes["title"].Value;
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: title not found for property '{0}'.", prop.Name));
			}
			
			// get file exist flag
			try
			{
				// The flag is true only for the exact lowercase text "true".
				prop.bFileExist = xProperty.SelectSingleNode ("Settings").Attributes["fileexist"].Value == "true";
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: file exist flag not found for property '{0}'.", prop.Name));
			}
			
			return prop;
		}
		#endregion
	}
}
