/*
 * Defines a font-valued grid property stored as a string such as "Name,Size,style".
 * RegisterProperty settles the value and the default, localizes the default's style words through
 * languageManager, and attaches the font editor and converter. languageManager must be set before
 * registering, otherwise the default stays unlocalized.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;

using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.XmlPropertyGrid {
    public class PropertySpecFont:PropertySpec {
        public LanguageManager languageManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertySpecFont"/> class.
		/// </summary>
        public PropertySpecFont() {
        }

		/// <summary>
		/// Registers this instance.
		/// </summary>
        public override void RegisterProperty() {
            this.sDotNetType = typeof(string).AssemblyQualifiedName;
            // When either the value or the default is empty it is filled from the other. When both
            // are empty, both take the built-in font string.
            if (string.IsNullOrEmpty(this.sDefaultValue)) {
                if (string.IsNullOrEmpty(this.sValue)) {
                    this.sValue = XPG_Global.sFONT_DEFAULT;
                    this.sDefaultValue = XPG_Global.sFONT_DEFAULT;
                }
                else {
                    this.sDefaultValue = this.sValue;
                }
            }
            else {
                if (string.IsNullOrEmpty(this.sValue)) {
                    this.sValue = this.sDefaultValue;
                }
            }
            // The built-in string has only two comma parts, so the converter traces a warning and
            // returns it unchanged.
            this.sDefaultValue = FontPropConverter.FontStringToLanguageDependentString(this.sDefaultValue, languageManager); 
            this.defaultValue = this.sDefaultValue;
            
            this.EditorTypeName = typeof(FontPropEditor).AssemblyQualifiedName;
            this.ConverterTypeName = typeof(FontPropConverter).AssemblyQualifiedName;
            if (!bVisible) {
                attributes = new Attribute[] { BrowsableAttribute.No };
            }
            else if (bReadOnly) {
                attributes = new Attribute[] { ReadOnlyAttribute.Yes, BrowsableAttribute.Yes };
                // Read-only properties get an empty editor type name and keep only the converter.
                this.EditorTypeName = string.Empty;
            }
        }
    }
}
