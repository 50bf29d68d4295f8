/*
 * Defines an unsigned 32-bit integer property for the property grid and normalizes default and
 * value text to uint form, with 0 as the fallback. UIntRange keeps minimum and maximum text that
 * always parses as uint. UInt32LimitedConverter rejects grid input outside the limits held in its
 * static fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;


namespace ElveRo.PG5.XmlPropertyGrid
{
  public class PropertySpecUInt : PropertySpec
  {
    /// <summary>
    /// Public and replaceable; it starts with the full uint range.
    /// </summary>
    public UIntRange range;
    
    
    public PropertySpecUInt()
      : base()
    {
      range = new UIntRange();
    } // Ctor


    /// <summary>
    /// Like the IP address spec, except that Browsable(No) returns immediately, so a hidden
    /// property never also gets ReadOnly.
    /// </summary>
    public override void RegisterProperty()
    {
      sDotNetType = typeof( uint ).AssemblyQualifiedName;

      defaultValue = sDefaultValue;

      if ( bValueDefined == false )
        sValue = sDefaultValue;

      ConverterTypeName = typeof( UInt32LimitedConverter ).AssemblyQualifiedName;

      if ( bVisible == false )
      {
        attributes = new Attribute[] { BrowsableAttribute.No };
        return;
      } // bVisible == false

      if ( bReadOnly == true )
        attributes = new Attribute[] { ReadOnlyAttribute.Yes };
    } // RegisterProperty


    /// <summary>
    /// Invalid text becomes "0" and valid text is reformatted, so "007" becomes "7"; the warning is
    /// skipped for read-only properties.
    /// </summary>
    public override void SetDefaultValue( string sDefaultValue )
    {
      uint uiVal = 0;

    // if value not valid reset to 0
      try
      {
        uiVal = uint.Parse( sDefaultValue );
      }
      catch
      {
        if ( bReadOnly == false )
          Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceWarning, string.Format( "Warning: '{0}' default value not valid => set to 0.", Name ) );
      }

      base.SetDefaultValue( uiVal.ToString() );
    } // SetDefaultValue


    /// <summary>
    /// Invalid text is stored as "0" and leaves bValueDefined unchanged, so if no valid value was
    /// ever set, RegisterProperty later replaces the "0" with the default.
    /// </summary>
    public override void SetValue( string sValue )
    {
      uint uiVal = 0;

    // if value not valid reset to 0
      try
      {
        uiVal = uint.Parse( sValue );
        bValueDefined = true;
      }
      catch
      {
        Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceWarning, string.Format( "Warning: '{0}' value not valid => set to default value.", Name ) );
      }

      base.SetValue( uiVal.ToString() );
    } // SetValue
  } // PropertySpecUInt



// ============================================================================


  public class UIntRange : Range
  {
    public UIntRange()
    {
      sMin = (0).ToString();
      sMax = UInt32.MaxValue.ToString();
    } // Ctor


    /// <summary>
    /// Parse failures fall back to 0 here and to UInt32.MaxValue in GetMax, and both are logged at
    /// info level.
    /// </summary>
    public uint GetMin()
    {
      uint uiRetVal = 0;

      try
      {
        uiRetVal = System.UInt32.Parse( sMin );
      }
      catch
      {
        Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceInfo, "Info: specified min value not valid." );
      }

      return uiRetVal;
    } // GetMin


    public uint GetMax()
    {
      uint uiRetVal = UInt32.MaxValue;

      try
      {
        uiRetVal = System.UInt32.Parse( sMax );
      }
      catch
      {
        Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceInfo, "Info: specified max value not valid." );
      }

      return uiRetVal;
    } // GetMax


    /// <summary>
    /// The setter normalizes the text: an invalid minimum is stored as "0" and an invalid maximum
    /// as "4294967295"; only the setters are overridden, so reads go through the base property.
    /// </summary>
    public override string Min
    {
      set 
      {
        uint uiVal = 0;

        // check val of value
        try
        {
          uiVal = System.UInt32.Parse( value );
        }
        catch
        {
          Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceInfo, "Info: specified min value not valid." );
        }

        base.Min = uiVal.ToString();
      }
    } // Min


    public override string Max 
    {
      set 
      { 
        uint uiVal = UInt32.MaxValue;

        // check val of value
        try
        {
          uiVal = System.UInt32.Parse( value );
        }
        catch
        {
          Trace.WriteLineIf( XPG_Global.XPG_Switch.TraceInfo, "Info: specified max value not valid." );
        }

        base.Max = uiVal.ToString();
      }
    } // Max
  } // UIntRange



// ============================================================================


  public class UInt32LimitedConverter : UInt32Converter
  {
    /// <summary>
    /// Static, so one pair of limits applies to every property using this converter, and the last
    /// assignment wins; both start at 0, which admits only the value 0.
    /// </summary>
    public static UInt32 iMinValue;
    public static UInt32 iMaxValue;


    public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
    {
      object val = 0;

      try
      {
        val = base.ConvertFrom( context, culture, value );
      }
      catch ( Exception ex )
      {
        throw new Exception( string.Format( "Value not in the valid range ({0} <= value <= {1}).", iMinValue.ToString(), iMaxValue.ToString() ), ex );
      }

      // For example, with limits 1 and 100, "250" parses but throws the range message, while "abc"
      // fails in the base call and throws the same message with the parse error as its inner
      // exception.
      if ( (UInt32)val < iMinValue || (UInt32)val > iMaxValue )
        throw new Exception( string.Format( "Value not in the valid range ({0} <= value <= {1}).", iMinValue.ToString(), iMaxValue.ToString() ) );

      return val;
    } // ConvertFrom
  } // UInt32LimitedConverter
}
