/*
 * Shows a password property as a masked string: the stored text is replaced by a marker, and
 * PasswordConverter validates new input.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// Handle specific elements in the Xml PropertyGrid.
	/// </summary>
	public class PropertySpecPassword : PropertySpec
	{
        /// <summary>
		/// Constructor
		/// </summary>
		public PropertySpecPassword()
		{
		}

		public override void RegisterProperty()
		{
			sDotNetType=typeof(string).AssemblyQualifiedName;
			SetDefaultValue(string.Empty);
			// An empty value or the default placeholder shows as empty. Any other stored value
			// shows only as the sPASSWORD_DEFINED marker, which the converter passes through
			// unchanged.
			if(GetValue()==XPG_Global.sPASSWORD_DEFAULT || string.IsNullOrEmpty(GetValue()))
				SetValue(string.Empty);
			else
				SetValue(XPG_Global.sPASSWORD_DEFINED);
			
			// handles the display format
			ConverterTypeName=typeof(PasswordConverter).AssemblyQualifiedName;

			if(!bVisible)
				attributes=new Attribute[]{BrowsableAttribute.No};
			else
			{
				if(bReadOnly)
					attributes=new Attribute[]{ReadOnlyAttribute.Yes};
			}
		}
	}
}
