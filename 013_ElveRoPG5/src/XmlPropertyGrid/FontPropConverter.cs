/*
 * Converts between three font forms: a Font object, an invariant string
 * "Name,Size[,bold][,italic][,underline][,strikeout]", and a display string in which the style
 * words are replaced by languageManager messages. The editor and the font spec chain these
 * conversions: Font to invariant to display when storing, and display to invariant to Font when
 * opening the dialog. With no language manager, the two string conversions return their input.
 */
using System;
using System.Drawing;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.XmlPropertyGrid {
	public class FontPropConverter:StringConverter {
		public static bool	bReadOnly;

		public FontPropConverter()
		{
		}
		
		/// <summary>
		/// No list of standard values is offered, so the grid shows no drop-down of fonts.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return false;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			return true;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			return base.ConvertFrom (context, culture, value);
		}

		public static string FontStringToLanguageDependentString(string sFontString, LanguageManager languageManager) {
            if (languageManager == null) return sFontString;

			string			sFont;
			StringBuilder	sBuilder = null;
			string[]		sFontParameters;

			sFont = sFontString;
			// Parts 0 and 1, the name and the size, are copied as they are. From index 2 on, each
			// style word must match exactly and in lower case.
			sFontParameters = sFont.Split(new char[] { ',' });

			// not a valid font description
			if (sFontParameters.Length <= 2) {
				// A string with two or fewer parts, such as "Arial,12" with no style, is returned
				// unchanged after a warning.
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: unable to convert font string '{0}'.", sFontString));
				return sFontString;
			}

			sBuilder = new StringBuilder(sFontParameters[0]);
			sBuilder.Append(",");
			sBuilder.Append(sFontParameters[1]);

			for (int i = 2; i < sFontParameters.Length; ++i) {
				// Example: "Arial,12,bold,italic" becomes "Arial,12," followed by the @Font_Bold
				// and @Font_Italic messages, joined by commas. Unknown words are traced and
				// dropped.
				switch (sFontParameters[i]) {
					case "bold":
						sBuilder.Append(",");
						sBuilder.Append(languageManager.GetMessage("@Font_Bold"));
						break;
					case "italic" :
						sBuilder.Append(",");
						sBuilder.Append(languageManager.GetMessage("@Font_Italic"));
						break;
					case "underline" :
						sBuilder.Append(",");
						sBuilder.Append(languageManager.GetMessage("@Font_Underline"));
						break;
					case "strikeout" :
						sBuilder.Append(",");
						sBuilder.Append(languageManager.GetMessage("@Font_Strikeout"));
						break;
					default :
						Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: unable to convert font string parameter '{0}'.", sFontParameters[i]));
						break;
				}
			}
            return sBuilder.ToString();
		}
	
		public static string FontStringFromLanguageDependentString(string sFont, LanguageManager languageManager) {
            if (languageManager == null) return sFont;

			string			sFontString;
			StringBuilder	sBuilder = null;
			string[]		sFontParameters;

			sFontString = sFont;
			sFontParameters = sFontString.Split(new char[] { ',' });

			// not a valid font description
			if (sFontParameters.Length <= 2) {
				Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: unable to convert font string '{0}'.", sFont));
				return sFont;
			}

			sBuilder = new StringBuilder(sFontParameters[0]);
			sBuilder.Append(",");
			sBuilder.Append(sFontParameters[1]);

			for (int i = 2; i < sFontParameters.Length; ++i) {
				// Each part is compared with the current language's messages, so a display string
				// made under another language loses its styles, with a warning for each one.
				if (sFontParameters[i] == languageManager.GetMessage("@Font_Bold")) {
					sBuilder.Append(",");
					sBuilder.Append("bold");
				} else if (sFontParameters[i] == languageManager.GetMessage("@Font_Italic")) {
					sBuilder.Append(",");
					sBuilder.Append("italic");
				} else if (sFontParameters[i] == languageManager.GetMessage("@Font_Underline")) {
					sBuilder.Append(",");
					sBuilder.Append("underline");
				} else if (sFontParameters[i] == languageManager.GetMessage("@Font_Strikeout")) {
					sBuilder.Append(",");
					sBuilder.Append("strikeout");
				} else {
					Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning: unable to convert font string parameter '{0}'.", sFontParameters[i]));
				}
			}
            return sBuilder.ToString();
		}

		public static string FontObjectToString(Font font) {
			StringBuilder sBuilder = new StringBuilder(font.Name);

			// The size uses the invariant number format, matching the float.Parse in
			// FontObjectFromString.
			sBuilder.Append(","+font.Size.ToString(CultureInfo.InvariantCulture));
			if (font.Bold) sBuilder.Append(",bold");
			if (font.Italic) sBuilder.Append(",italic");
			if (font.Underline) sBuilder.Append(",underline");
			if (font.Strikeout) sBuilder.Append(",strikeout");
			
            return sBuilder.ToString();
		}
		
		public static Font FontObjectFromString(string sFont) {
			string		sFontString;
			string[]	sFontParameters;
			FontStyle	style;
			float		size;

			sFontString = sFont;
			sFontParameters = sFontString.Split(new char[] { ',' });
			style = FontStyle.Regular;

			// Fewer than two parts gives a warning and null. Unknown style words are ignored
			// without a warning, and a size that does not parse makes float.Parse throw.
			if (sFontParameters.Length > 1) {
				size = float.Parse(sFontParameters[1], CultureInfo.InvariantCulture);

				for(int i = 2; i < sFontParameters.Length; ++i) {
					if (sFontParameters[i] == "bold")		style |= FontStyle.Bold;
					if (sFontParameters[i] == "italic")		style |= FontStyle.Italic;
					if (sFontParameters[i] == "underline")	style |= FontStyle.Underline;
					if (sFontParameters[i] == "strikeout")	style |= FontStyle.Strikeout;
				}
                // Example: "Arial,12,bold,underline" yields a 12-point Arial font with Bold and
                // Underline.
                return new Font(sFontParameters[0], size, style);
			}
			Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceWarning, string.Format("Warning : unable to convert the given string to a font object '{0}'.", sFont));
            return null;	
		}
	}
}
