using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml;
using static ElveRo.PG5.XmlPropertyGrid.XPG_Global;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// Summary description for PropertyList.
	/// </summary>
	public class PropertyList : List<PropertyDef>
	{
		#region Variable definition
		public static TraceSwitch PropListSwitch = new System.Diagnostics.TraceSwitch("PropListSwitch","Property list trace switch");
		#endregion Variable definition

		#region Properties

		public PropertyDef this[string sName]
		{
			get
			{
				return this.GetPropDefByPropName(sName);
			}
		}
		#endregion properties
		
		#region Methods
		/// <summary>
		/// Get a PropertyDef instance, by  property name
		/// </summary>
		/// <param name="sName"></param>
		/// <returns></returns>
		private PropertyDef GetPropDefByPropName(string sName)
		{
			for(int i=0;i<this.Count;i++)
			{
				if ( this[i].Name == sName )
					return this[i];
			}
			return null;
		}

		#endregion Methods
		
		#region XML management
		/// <summary>
		/// Parse a complete list of properties
		/// </summary>
		/// <param name="xFullPropertyList">Xml Node</param>
		/// <returns>A property array with a property list from the xml node</returns>
		public static PropertyList Parse(XmlNode xFullPropertyList)
		{
			// Creation of the property list
			PropertyList properties     = new PropertyList();
			PropertyCategoryDef categ;
			string sType;
			PropertyDef property = null;

			// Loop: SubNode 1 = Category
			XmlNodeList nodelist        = xFullPropertyList.SelectNodes("Category");
			
			// Loop for all caterogies and properties
			foreach(XmlNode node in nodelist)
			{
				// Parse the categ		
				categ = PropertyCategoryDef.Parse((XmlElement) node );
				// Loop => there is sub nodes "property" for the current categ
				// Get all properties
				XmlNodeList myNodeList = ((XmlElement) node).GetElementsByTagName("Item");
				foreach(XmlNode xChild in myNodeList)
				{
					property = null;
					// Get type: Can be null
					XmlAttribute attrib = xChild.Attributes["type"];
					if ( attrib != null )
					{
						sType = xChild.Attributes["type"].InnerText;
					}
					else
					{
						Trace.WriteLineIf(XPG_Switch.TraceWarning,String.Format("Warning: {0}: No property type defined => the default is 'string'.",xChild.InnerText) );
						sType = "text";
					}
					switch ( sType )
					{
						case "int": 
							property = PropertyDefInt.Parse((XmlElement) xChild,categ);
							break;
						case "uint":
							property = PropertyDefUint.Parse((XmlElement) xChild,categ);
							break;
						case "float":
							property = PropertyDefFloat.Parse((XmlElement) xChild,categ);
							break;
						case "text":
							property = PropertyDefText.Parse((XmlElement) xChild,categ);
							break;
						case "stringlist":
							property = PropertyDefStringList.Parse((XmlElement) xChild,categ);
							break;
						case "filename":
							property = PropertyDefFile.Parse((XmlElement) xChild,categ);
							break;
						case "directory":
							property = PropertyDefFolder.Parse((XmlElement) xChild,categ);
							break;
						case "callback":
							property = PropertyDefCallback.Parse( (XmlElement) xChild,categ);
							break;
						case "uintpair":
							property = PropertyDefUintPair.Parse((XmlElement) xChild,categ);
							break;
						case "ipaddress":
							property = PropertyDefIPAddress.Parse((XmlElement) xChild,categ);
							break;
						case "saiapassword":
							property = PropertyDefPassword.Parse((XmlElement) xChild,categ);
							break;
						case "color":
							property = PropertyDefColor.Parse((XmlElement) xChild,categ);
							break;
						case "font":
							property = PropertyDefFont.Parse((XmlElement) xChild,categ);
							break;
						default:
							Trace.WriteLineIf(PropListSwitch.TraceWarning,String.Format("Warning : '{0}' is not a valid property type.",sType));
							break;
					}
					if ( property != null )
						properties.Add(property);
				}
			}
			
			// Finished
			return properties;			
		}
		#endregion Methods
	}
}
