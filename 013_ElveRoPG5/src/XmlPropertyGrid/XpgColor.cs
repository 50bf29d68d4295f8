/*
 * Maps XML color text to System.Drawing.Color by trying hexadecimal ARGB first and then a known
 * color name. PropertySpecColor.RegisterProperty applies this to the default, with black as the
 * fallback, and sets the grid type, ColorConverter and hidden or read-only attributes.
 * ColorPropConverter performs the same lookup with a caller-supplied fallback.
 */
using System;
using System.ComponentModel;
using System.Drawing;


namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// Summary description for PropertySpecColor.
	/// </summary>
	public class PropertySpecColor : PropertySpec
	{

		#region Constructors & Destructor

		public PropertySpecColor()
		{
		}
		#endregion
		
		#region Public Methods

		public override void RegisterProperty()
		{
			sDotNetType = typeof(System.Drawing.Color).AssemblyQualifiedName;
			Color Col;
			try
			{
				// Hex text is read as ARGB: "FF0000FF" gives opaque blue, while six digits like
				// "FF0000" leave alpha 0, a transparent red. Unknown names fall back to black.
				Col = Color.FromArgb(Int32.Parse(sDefaultValue, System.Globalization.NumberStyles.AllowHexSpecifier));
			}
			catch 
			{
				try
				{
					Col = Color.FromName(sDefaultValue);
					if (!Col.IsKnownColor)
					{
						Col = Color.Black;
					}
				}
				catch
				{
					Col = Color.Black;
				}
			}
			defaultValue = Col;
			
			ConverterTypeName = typeof(System.Drawing.ColorConverter).AssemblyQualifiedName;
			
			// Hidden takes precedence, so a property that is both hidden and read-only gets only
			// BrowsableAttribute.No.
			if (!bVisible)
			{ 
				attributes = new Attribute[] { BrowsableAttribute.No };
			}
			else if (bReadOnly)
			{	
				attributes = new Attribute[] { ReadOnlyAttribute.Yes };
			}
		}
		#endregion
	}


    /// <summary>
	/// Converts ARGB to Color class
    /// </summary>
    public static class ColorPropConverter
	{
		#region Public Methods
		public static Color ColorFromXmlText(String sColor, Color defaultColor)
		{
			try
			{
				return Color.FromArgb(Int32.Parse(sColor, System.Globalization.NumberStyles.AllowHexSpecifier));
			}
			catch 
			{
				try
				{
					Color namedColor = Color.FromName(sColor);
					return namedColor.IsKnownColor ? namedColor : defaultColor;
				}
				catch
				{
					return defaultColor;
				}
			}
		}
		#endregion
   }

}
