/*
 * Provides a string-backed grid property for symbols and normalises incoming text through
 * Symbol.GetSymbolFromString. SetDefaultValue and SetValue replace invalid text with the Symbol
 * default before calling the base class. SetValue also marks the value as defined, so
 * RegisterProperty copies the default only into an unset value. SymbolConverter applies the same
 * normalisation to edited text and rethrows failures with only their message.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using ElveRo.PG5.CustomDataType;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// Summary description for PropertySpecSymbol.
	/// </summary>
	public class PropertySpecSymbol : PropertySpec
	{
		public PropertySpecSymbol ()
		{
		}

		public override void RegisterProperty()
		{
			sDotNetType			= typeof(string).AssemblyQualifiedName;
			defaultValue		= sDefaultValue;
			if (!bValueDefined)
			{
				sValue			= sDefaultValue;
			}
			ConverterTypeName	= typeof(SymbolConverter).AssemblyQualifiedName;
			if (!bVisible)
			{
				attributes			= new System.Attribute[] { BrowsableAttribute.No };
			}
			else if (bReadOnly)
			{
				attributes			= new System.Attribute[] { ReadOnlyAttribute.Yes };
			}
		}
		
		public override void SetDefaultValue(string sDefaultValue)
		{
			Symbol Sym= new Symbol();
			try
			{
				sDefaultValue = Symbol.GetSymbolFromString(sDefaultValue);
			}
			catch (Exception e)
			{
				// Warnings about an invalid default are traced only for editable properties.
				if (!bReadOnly)
				{
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format ("Warning: '{0}' default value is not valid ({1}).", Name, e.Message));
				}
				sDefaultValue = Sym.Default;
			}
			base.SetDefaultValue(sDefaultValue);
		}

		public override void SetValue(string sValue)
		{
			Symbol sym = new Symbol();
			try
			{
				sValue = Symbol.GetSymbolFromString(sValue);
				// Set only after a successful conversion, so an invalid value replaced by the
				// default leaves the flag unchanged.
				bValueDefined = true;
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format ("Warning: '{0}' default value is not valid ({1}).", Name, e.Message));
				sValue = sym.Default;
			}
			base.SetValue(sValue);
		}

	}

    #region Converter
	public class SymbolConverter  : StringConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			Symbol sym = new Symbol();
			try
			{
				return Symbol.GetSymbolFromString((string)value);
			}
			catch (Exception e)
			{
				throw new Exception(e.Message);
			}
		}
	}
#endregion

}
