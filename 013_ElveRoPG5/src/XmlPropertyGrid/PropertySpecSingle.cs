/*
 * Adds a float property kind to the XML property grid. PropertySpecSingle turns default and
 * current value strings into normalised float text, falling back to 0 with a traced warning when
 * parsing fails. RegisterProperty then publishes float as the .NET type, with
 * SingleLimitedConverter as its converter. SingleRange stores its bounds as strings, but only text
 * that has passed through float parsing. SingleLimitedConverter checks grid input against static
 * bounds shared by every conversion; until these are assigned both are 0, so only 0 passes.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>PropertySpec class used for float property type</summary>
	public class PropertySpecSingle : PropertySpec
	{
		/// <summary>Range for the float property type</summary>
		public SingleRange range;

		/// <summary>PropertySpecSingle constructor</summary>
		public PropertySpecSingle()
		{
			// A new spec starts with the full float span, float.MinValue to float.MaxValue, as its
			// range.
			range = new SingleRange();
		}

		/// <summary>Register a float type property</summary>
		public override void RegisterProperty()
		{
			sDotNetType = typeof(float).AssemblyQualifiedName;
			this.defaultValue = sDefaultValue;

			// bValueDefined is set only by a SetValue whose text parsed, so an unset or unparsable
			// value is replaced here by the default.
			if(!bValueDefined) sValue = sDefaultValue;

			ConverterTypeName = typeof(SingleLimitedConverter).AssemblyQualifiedName;

			// A hidden property gets only Browsable(No) and returns, so it never also receives
			// ReadOnly; a visible read-only property gets ReadOnly(Yes) instead.
			if(!bVisible) {attributes = new Attribute[]{BrowsableAttribute.No}; return;}
			if(bReadOnly) {attributes = new Attribute[]{ReadOnlyAttribute.Yes};}
		}

		/// <summary>Set default value for the PropertySpecSingle</summary>
		/// <param name="sDefaultValue">string Default value</param>
		public override void SetDefaultValue(string sDefaultValue)
		{
			float f = 0.0f;
			try
			{
				f = float.Parse(sDefaultValue);
			} catch
			{
				// An unparsable default leaves f at 0, so the default becomes "0"; the warning is
				// skipped for read-only properties.
				if(!bReadOnly)Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, String.Format("Warning: '{0}' default value is not valid.",Name));
			}
			// Storing f.ToString() rather than the input normalises the text, so "1.50" becomes
			// "1.5".
			base.SetDefaultValue(f.ToString());
		}

		/// <summary>Set value for the PropertySpecSingle</summary>
		/// <param name="sValue">string value</param>
		public override void SetValue(string sValue)
		{
			float f = 0.0f;
			try
			{
				// The flag is set only after a successful parse. On failure the stored value is
				// "0" while bValueDefined stays false, so a later RegisterProperty replaces it
				// with the default.
				f = float.Parse(sValue); bValueDefined = true;
			} catch
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, String.Format("Warning: '{0}' value is not valid.",Name));
			}
			base.SetValue(f.ToString());
		}
	}

	/// <summary>PropertySpecSingle Range</summary>
	public class SingleRange : Range
	{
		/// <summary>Default constructor</summary>
		public SingleRange()
		{
			sMin = float.MinValue.ToString();
			sMax = float.MaxValue.ToString();
		}

		/// <summary>Get min range</summary>
		public float GetMin()
		{ 
			float min_f = float.MinValue;
			try
			{
				min_f = float.Parse(sMin);
			} catch
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, "Warning: SingleRange: Min value is not valid.");
			}
			return min_f;
		}

		/// <summary>Get max range</summary>
		public float GetMax()
		{ 
			float max_f = float.MaxValue;
			try
			{
				max_f = float.Parse(sMax);
			} catch
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, "Warning: SingleRange: Max value is not valid.");
			}
			return max_f;
		}

		/// <summary>MinString accessor</summary>
		public override string Min
		{
			set 
			{
				float f = float.MinValue;
				try
				{
					f = float.Parse(value);
				} catch
				{
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: min value (string) is not valid.");
				}
				// Text that fails to parse is stored as float.MinValue's text, so the lower bound
				// is opened rather than the input rejected.
				base.Min = f.ToString();
			}
		}

		/// <summary>MaxString accessor</summary>
		public override string Max
		{
			set 
			{
				float f = float.MaxValue;
				try
				{
					f = float.Parse(value);
				} catch
				{
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: max value (string) is not valid.");
				}
				// Likewise, invalid max text becomes float.MaxValue, leaving the range open above.
				base.Max = f.ToString();
			}
		}
	}

	/// <summary>Converter from float value type.</summary>
	public class SingleLimitedConverter: SingleConverter 
	{
		/// <summary>Float Min value</summary>
		public static float fMinValue;

		/// <summary>Float Max value</summary>
		public static float fMaxValue;

		/// <summary>Convert string value</summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) 
		{
			object convertedValue = 0.0f;
				
			try 
			{
				convertedValue = base.ConvertFrom(context, culture, value);
			}
			catch (Exception ex)
			{
				// Text the base converter cannot parse is reported with the same range message,
				// and the parse error is kept as the inner exception.
				throw new Exception(String.Format("Value not in the valid range ({0} <= value <= {1}).", fMinValue.ToString(), fMaxValue.ToString()), ex);
			}

			// Both bounds are inclusive: with 0 and 10, an entry of 10 is accepted and 10.5
			// throws.
			if((float)convertedValue < fMinValue || (float)convertedValue > fMaxValue)
			{
				throw new Exception(String.Format("Value not in the valid range ({0} <= value <= {1}).", fMinValue.ToString(), fMaxValue.ToString()));
			}
				
			return convertedValue;
		}
	}
}
