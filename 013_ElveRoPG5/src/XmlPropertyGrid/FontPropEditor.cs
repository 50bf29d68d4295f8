/*
 * Opens a modal font dialog for string-valued font properties. The current value is turned from
 * its localized form into a Font, and the chosen font is written back in localized form. Both
 * conversions use the static languageManager, and all static fields are shared by every instance.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.XmlPropertyGrid {
	public class FontPropEditor:UITypeEditor {
		public static IWin32Window	parentForm;
		public static object		DefaultPropertyValue;
		public static object		PopertyValue;
		public static LanguageManager	languageManager;
		public static CallBackReadOnlyType		ReadOnly;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context) {
			return false;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {

			// Non-string values, and properties whose spec is not a PropertySpecFont, come back
			// unchanged.
			if (!(value is string))
				return value;

			PropertyTable		table;
			PropertySpec		pSpec;
			int					nIndex;

			table = (PropertyTable)context.Instance;
			// Assumes the grid's selected object is a PropertyTable and finds the spec by the
			// descriptor's display name.
			nIndex = table.Properties.IndexOf(context.PropertyDescriptor.DisplayName);
			pSpec = table.Properties[nIndex] as PropertySpecFont;

            if (pSpec != null) {
				FontDialog		fDialog;

				fDialog = new FontDialog();
				using (fDialog) {
                fDialog.Font = FontPropConverter.FontObjectFromString(FontPropConverter.FontStringFromLanguageDependentString((string)value, languageManager));
				fDialog.FontMustExist = true;
				fDialog.AllowScriptChange = false;
				fDialog.ShowColor = false;
				fDialog.ShowHelp = false;

				if (fDialog.ShowDialog() == DialogResult.OK) 
				{
                    return FontPropConverter.FontStringToLanguageDependentString(FontPropConverter.FontObjectToString(fDialog.Font), languageManager);
				}
				}
			}
			// Cancelling the dialog also returns the original value.
			return value;
		}
	}
}
