/*
 * Builds a property definition whose value is an array of unsigned integers parsed from text.
 * Parse attaches the category and requires ParseCommon. It then reads an optional separator from
 * Settings and builds the UintPair helper that splits both the Default and the Value texts; a
 * missing Value takes the default array. Min and Max come from the Range attributes and otherwise
 * stay at 0 and uint.MaxValue from the constructor. Failed lookups or parses are traced and leave
 * fields unchanged.
 */
using System;
using System.Diagnostics;
using ElveRo.PG5.CustomDataType;

namespace ElveRo.PG5.PropertyHandling
{
	/// <summary>
	/// Summary description for PropertyDefUintPair.
	/// </summary>
	public class PropertyDefUintPair : PropertyDef
	{
		#region local Members
		private uint[] uiValues;
		private uint[] uiDefaultValues;
		private uint   uiMinValue;
		private uint   uiMaxValue;
		private char[] cSeparator;
		#endregion

		#region Constructor
		public PropertyDefUintPair()
			: base()
		{
			// These full-range bounds are kept when Range or its attributes are missing or fail to
			// parse.
			uiMinValue =  0;
			uiMaxValue =  uint.MaxValue;
		}
		#endregion
		
		#region Access Properties
		public uint[] Value
		{
			get
			{
				return uiValues;
			}
		}
		
		public uint[] DefaultValue
		{
			get
			{
				return uiDefaultValues;
			}
		}

		public char[] Separator 
		{
			get
			{
				return cSeparator;
			}
		}

		public uint Min 
		{
			get
			{
				return uiMinValue;
			}
		}
		
		public uint Max 
		{
			get
			{
				return uiMaxValue;
			}
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Create a PropertyDefUintPair object
		/// </summary>
		/// <param name="xProperty"></param>
		/// <returns></returns>
		public static PropertyDefUintPair Parse (System.Xml.XmlElement xProperty, PropertyCategoryDef category)
		{
			PropertyDefUintPair prop = new PropertyDefUintPair ();

			prop.CategoryDefinition = category;
			
			// parse common attributes and elements
			if (!prop.ParseCommon (xProperty))
			{
				return null;
			}

			// get separator
			prop.cSeparator = null;
			try
			{
				// Each character of the attribute becomes one separator character; for example
				// ";," gives two.
				prop.cSeparator = xProperty.SelectSingleNode ("Settings").Attributes["separator"].Value.ToCharArray ();
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: separator not found for property '{0}'.", prop.Name));
			}

			// Without a separator, the helper's parameterless constructor is used, so its own
			// separator handling applies.
			UintPair userType = (prop.cSeparator == null) ? new UintPair () :  new UintPair (prop.cSeparator);

			// get default value
			try
			{
				prop.uiDefaultValues = userType.GetValuesFromString (xProperty.SelectSingleNode ("Default").InnerText);
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: Default values not found for property '{0}'.", prop.Name));
			}

			// get value
			try
			{
				prop.uiValues = userType.GetValuesFromString (xProperty.SelectSingleNode ("Value").InnerText);
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: values not found for property '{0}' (set default).", prop.Name));
				// Shares the same array reference as the default rather than a copy.
				prop.uiValues = prop.uiDefaultValues;
			}

			// get min
			try
			{
				// uint.Parse throws on text such as "-1" or "abc", and the catch keeps the
				// constructor's minimum of 0.
				prop.uiMinValue = uint.Parse (xProperty.SelectSingleNode ("Range").Attributes["min"].InnerText);
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: Property min range not found for property '{0}' (set to default).", prop.Name));
			}

			// get max
			try
			{
				prop.uiMaxValue = uint.Parse (xProperty.SelectSingleNode ("Range").Attributes["max"].InnerText);
			}
			catch
			{
				Trace.WriteLineIf (PropertyList.PropListSwitch.TraceInfo, string.Format ("Info: Property max range not found for property '{0}' (set to default).", prop.Name));
			}
			return prop;
		}
		#endregion
	}
}
