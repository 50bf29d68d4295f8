using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ElveRo.PG5.XmlPropertyGrid
{
	public class PasswordConverter : StringConverter
	{
		#region Conversion code
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object valueList=base.ConvertFrom(context,culture,value);
			string valueTemp=valueList as string;

			//if value is not modified, return it unchanged
			if(valueTemp==XPG_Global.sPASSWORD_DEFINED)
				return valueList;
 
			// check if letters are lower case or invalid character
			if(Regex.IsMatch(valueTemp,@"[^A-Z\d]"))
				throw new Exception("Password not valid. Only characters 'A' to 'Z' and '0' to '9' are valid.");
			// check if string length is not too long
			int val=((string)valueList).Length;
			if(val>XPG_Global.iPASSWORD_MAXLENGTH)
				throw new Exception("Password too long.");
			// check string length is not empty
			if(val==0)
				throw new Exception("Missing password.");
			return valueList;
		}
		#endregion
	}
}
