/*
 * Describes a grid property whose value is a pair of unsigned 32-bit integers held as a string.
 * PropertySpecUIntPair normalizes incoming default and current values through UintPair parsing,
 * and names UIntPairLimitedConverter as its converter type. UIntPairRagneAndSeparator keeps bound
 * and separator settings, and the converter checks edited values against bounds held in its static
 * fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using ElveRo.PG5.CustomDataType;

namespace ElveRo.PG5.XmlPropertyGrid
{
	public class PropertySpecUIntPair : PropertySpec
	{
		public UIntPairRagneAndSeparator rangeAndSeparator;
		public PropertySpecUIntPair()
		{
			rangeAndSeparator = new UIntPairRagneAndSeparator();
		}

		/// <summary>
		/// Call after SetDefaultValue and SetValue, because a property with no valid value set
		/// takes the default here. A hidden property gets only BrowsableAttribute.No, so read-only
		/// is not applied to it.
		/// </summary>
		public override void RegisterProperty()
		{
			sDotNetType = typeof(string).AssemblyQualifiedName;
			defaultValue = sDefaultValue;
			if ( !bValueDefined )
				sValue = sDefaultValue;
			ConverterTypeName = typeof(UIntPairLimitedConverter).AssemblyQualifiedName;
			if ( !bVisible )
				attributes = new Attribute[] { BrowsableAttribute.No };
			else
			{
				if ( bReadOnly )
					attributes = new Attribute[] { ReadOnlyAttribute.Yes };
			}
		}

		public override void SetDefaultValue(string sDefaultValue)
		{
			UintPair integerPair = new UintPair(rangeAndSeparator.Separator);

			// Just check if the value is correct. Fall back to the default value if not.
			try
			{
				// Parsing then formatting both validates and normalizes the text, and any parse
				// failure lands in the catch.
				uint[] values = integerPair.GetValuesFromString(sDefaultValue);
				sDefaultValue = integerPair.GetStringFromValues(values);
			}
			catch
			{
				// Read-only properties fall back to the default without a warning.
				if ( !bReadOnly )
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning,String.Format("Warning: '{0}' default value is not valid.", Name));
				sDefaultValue = integerPair.DefaultValue;
			}
			base.SetDefaultValue(sDefaultValue);
		}

		public override void SetValue(string sValue)
		{
			UintPair integerPair = new UintPair(rangeAndSeparator.Separator);

			// Just check if the value is correct. Fall back to the default value if not.
			try
			{
				uint[] values = integerPair.GetValuesFromString(sValue);
				sValue = integerPair.GetStringFromValues(values);
				// Only a valid value marks the property as defined. An invalid one is replaced by
				// the pair's built-in default rather than the spec's default, and it leaves the
				// flag as it was.
				bValueDefined = true;
			}
			catch
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning,String.Format("Warning: '{0}' value is not valid.", Name));
				sValue = integerPair.DefaultValue;
			}
			base.SetValue(sValue);
		}
	}



	/// <summary>
	/// Holds bounds as text behind write-only setters; subclasses read the protected fields
	/// directly.
	/// </summary>
	public abstract class Range
	{
		protected string sMin;
		protected string sMax;

		protected Range()
		{
			sMin = String.Empty;
			sMax = String.Empty;
		}

		public virtual string Min
		{
			set
			{
				sMin = value;
			}
		}

		public virtual string Max
		{
			set
			{
				sMax = value;
			}
		}
	}

	public class UIntPairRagneAndSeparator : Range
	{
		protected char[] cSeparator;

		public UIntPairRagneAndSeparator()
		{
			sMin = uint.MinValue.ToString();
			sMax = uint.MaxValue.ToString();
			cSeparator = UintPair.cDEFAULT_SEPARATOR;
		}

		/// <summary>
		/// Handle not signed 32bit integer only
		/// </summary>
		public uint GetMin()
		{
			uint iMin = uint.MinValue;
			try
			{
				iMin = uint.Parse(sMin);
			}
			catch
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,"Info: specified min value is not valid.");
			}
			return iMin;
		}

		/// <summary>
		/// Handle not signed 32bit integer only
		/// </summary>
		public uint GetMax()
		{
			uint iMax = uint.MaxValue;
			try
			{
				iMax = uint.Parse(sMax);
			}
			catch
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,"Info: specified max value is not valid.");
			}
			return iMax;
		}

		/// <summary>
		/// Unparsable text falls back to 0, so the stored string is always a valid uint.
		/// </summary>
		public override string Min
		{
			set
			{
				// No min limit for uint
				uint iMin = uint.MinValue;

				// Check presence of min
				try
				{
					iMin = uint.Parse(value);
				}
				catch
				{
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,"Info: specified min value is not valid.");
				}
				base.Min = iMin.ToString();
			}
		}

		/// <summary>
		/// Unparsable text falls back to uint.MaxValue; for example "abc" stores "4294967295".
		/// </summary>
		public override string Max
		{
			set
			{
				// Max limit set to uint max
				uint iMax = uint.MaxValue;

				// Check presence of max
				try
				{
					iMax = uint.Parse(value);
				}
				catch
				{
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,"Info: specified max value is not valid.");
				}
				base.Max = iMax.ToString();
			}
		}

		public char[] Separator
		{
			get
			{
				return cSeparator;
			}
			set
			{
				// An empty separator array is ignored and the previous separator is kept.
				if ( value.Length <= 0 )
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,"Info: specified separator is not valid.");
				else
					cSeparator = value;
			}
		}
	}

	public class UIntPairLimitedConverter : System.ComponentModel.StringConverter
	{
		/// <summary>
		/// These static fields are shared by every converter instance and property. They must hold
		/// the bounds and separator of the property being edited before ConvertFrom runs.
		/// </summary>
		public static uint iMinValue;
		public static uint iMaxValue;
		public static char[] cSeparator;

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			base.ConvertFrom (context, culture, value);

			UintPair integerPair = new UintPair();
			integerPair.Separator = cSeparator;

			uint[] iResult = null;

			try
			{
				iResult = integerPair.GetValuesFromString((string) value);
			}
			catch ( Exception ex )
			{
				throw new Exception(ex.Message);
			}

			if ( iResult != null )
			{
				// Both parsed numbers must lie within the inclusive bounds. With bounds 10 and 20,
				// a pair parsed as 5 and 15 throws on 5, while 12 and 20 pass and are returned in
				// normalized form.
				for ( int i = 0; i < 2; ++i )
				{
					if ( iResult[i] < iMinValue || iResult[i] > iMaxValue  )
						throw new Exception("Value '" + iResult[i].ToString() + "' is not in the valid range (" + iMinValue + " <= value <= " + iMaxValue + ").");
				}
				return integerPair.GetStringFromValues(iResult);
			}
			return null;
		}
	}
}
