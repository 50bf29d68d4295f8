/*
 * Provides two string property kinds for the grid with their converters: a pick-list property
 * whose stored values map to display items, and a free text property whose length is checked on
 * entry. RegisterProperty fills the inherited type, converter, value and attribute fields from
 * what was loaded. StringList holds the value and item pairs, and StringLength holds the length
 * bounds as text. Both converters read their data from static fields, so all properties using one
 * converter share the same list or limits.
 */
using System;
using System.ComponentModel;

namespace ElveRo.PG5.XmlPropertyGrid {
	/// <summary>
	/// Property containing a text value.
	/// </summary>
	public class PropertySpecStringList : PropertySpec {			// Property declarated as "string" type.

		public StringList stringList;			// items containing svalue and sitem.

		public PropertySpecStringList() :
			base() {
			this.stringList = new StringList();		// item list
		}

		public override void RegisterProperty() {
			this.sDotNetType = typeof(string).AssemblyQualifiedName;
			this.sTypeConverter = typeof(StringListConverter).AssemblyQualifiedName;
			// The stored value and default are translated to the display items the grid shows; a
			// value with no matching pair maps to an empty string.
			this.defaultValue = this.stringList.GetItemFromValue(sDefaultValue);		// set the string as... string.
			this.sValue = stringList.GetItemFromValue(sValue);							// set the value by string list.
			if (String.IsNullOrEmpty(this.sValue)) {
				System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,
					String.Format("Info: '{0}' value of string list not valid => get the first item of the list.", this.Name));
				// An unmatched current value falls back to the first item, and an unmatched default
				// then falls back to the current value.
				this.sValue = stringList.GetItemFromValue(stringList.GetFirstValue());
			}
			if (String.IsNullOrEmpty(this.defaultValue.ToString())) {
				if (!this.bReadOnly)
					System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo,
						String.Format("Info: '{0}' default value of string list not valid => get the actual value as default value.", this.Name));
				this.defaultValue = this.sValue;
			}
			this.DefaultValue = (string) this.defaultValue;

			// The item array is built here, after all pairs were added; TextList is null before
			// this call.
			stringList.SetTextsList();

			// A list with a single choice offers nothing to pick, so the property becomes
			// read-only.
			if (this.stringList.Count == 1)
				this.bReadOnly = true;

			// Hidden takes precedence over read-only: an invisible property gets only the
			// non-browsable attribute.
			if (!this.bVisible)
				this.attributes = new Attribute[] {BrowsableAttribute.No};

			else if (this.bReadOnly)
				this.attributes = new Attribute[] {ReadOnlyAttribute.Yes};
		}
	}

	#region Other classes
	
	public class StringList {
		public struct StringValuePair {
			public string sItem;
			public string sValue;
		}

		/// <summary>
		/// Pairs keep insertion order, and both lookups return the first match, so a duplicate
		/// value or item hides the later ones.
		/// </summary>
		private System.Collections.ArrayList stringList;
		private string[] itemList;

		public StringList() {
			this.stringList = new System.Collections.ArrayList();
		}

		public void AddStringListItem(string sValue, string sItem) {
			StringValuePair p;
			p.sItem = sItem;
			p.sValue = sValue;
			this.stringList.Add(p);
		}

		public string GetItemFromValue(string sValue) {
			for (int i = 0; i < this.stringList.Count; i++)
				if (((StringValuePair)this.stringList[i]).sValue == sValue)
					return ((StringValuePair) this.stringList[i]).sItem;
			return string.Empty;
		}

		public string GetValueFromItem(string sItem) {
			for (int i = 0; i < this.stringList.Count; i++)
				if (((StringValuePair)this.stringList[i]).sItem == sItem)
					return ((StringValuePair) this.stringList[i]).sValue;
			return string.Empty;
		}

		public void SetTextsList() {
			this.itemList = new string[this.stringList.Count];
			for (int i = 0; i < this.stringList.Count; i++)
				this.itemList[i] = ((StringValuePair) this.stringList[i]).sItem;
		}

		public string GetFirstValue() {
			if (this.stringList.Count > 0)
				return ((StringValuePair) this.stringList[0]).sValue;
			return string.Empty;
		}

		public string[] TextList {
			get { return this.itemList; }
		}

		public int Count {
			get { return this.stringList.Count; }
		}
	}

	public class StringListConverter : System.ComponentModel.StringConverter {

		// initiate the value list
		public static string[] sStringList;

		public StringListConverter() {
		}

		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context) {
			return new StandardValuesCollection(sStringList);
		}

		/// <summary>
		/// Exclusive standard values limit the entry to the offered items.
		/// </summary>
		public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context) {
			return true;
		}
	}

	/// <summary>
	/// Property containing a text value.
	/// </summary>
	public class PropertySpecString : PropertySpec {			// Property declarated as "string" type.
		// Whereas this data is registered as string type, a special limited string converter is used 
		// in order to verify that the string value is not too long or too short.

		public StringLength stringLength;			// minlength and maxlength

		public PropertySpecString() :
			base() {
			this.stringLength = new StringLength();
		}

		public override void RegisterProperty() {
			this.sDotNetType = typeof(string).AssemblyQualifiedName;
			this.defaultValue = sDefaultValue;
			// Registration only names the converter type; the limits it checks are
			// StringLimitedConverter's static fields.
			this.ConverterTypeName = typeof(StringLimitedConverter).AssemblyQualifiedName;

			if (!this.bVisible)
				this.attributes = new Attribute[] {BrowsableAttribute.No};

			else if (this.bReadOnly)
				this.attributes = new Attribute[] {ReadOnlyAttribute.Yes};
		}
	}

	public class StringLength {
		
		#region Variables

		private string sMinLength;			// string because it is not possible to have a the string length 
											// member (below) as property in class StringLength. This conflict with the switch 
											// within the XML fragment needed to locate this member.
		private string sMaxLength;

		#endregion

		#region Constructor and destructor

		/// <summary>
		/// Sets the minlenth and maxlength default parameter.
		/// </summary>
		public StringLength() {
			this.sMinLength = XPG_Global.iSTRINGMINLENGTH.ToString();
			this.sMaxLength = XPG_Global.iSTRINGMAXLENGTH.ToString();
		}
		#endregion

		#region Properties

		public string MinLength {
			set {
				// Only text that parses as an unsigned number replaces the bound, stored in
				// normalised form; e.g. -5 or abc is traced, and the old bound stays.
				try {
					uint i = UInt32.Parse(value);
					this.sMinLength = i.ToString();
				}
				catch {
					System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: string min length not valid.");
				}
			}
		}

		public string MaxLength {
			set {
				try {
					uint i = UInt32.Parse(value);
					this.sMaxLength = i.ToString();
				}
				catch {
					System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: string max length not valid.");
				}
			}
		}

		public int GetMinLength() {
			int i = 0;
			try {
				// The bound is parsed as int, so a stored number above Int32.MaxValue fails here
				// and 0 is returned; GetMaxLength falls back to 80 the same way.
				i = Int32.Parse(this.sMinLength);
			}
			catch {
				System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: string min length not valid.");
			}
			return i;
		}

		public int GetMaxLength() {
			int i = XPG_Global.iSTRINGMAXLENGTH;
			try {
				i = Int32.Parse(this.sMaxLength);
			}
			catch {
				System.Diagnostics.Trace.WriteLineIf(XPG_Global.XPG_Switch.TraceInfo, "Info: string max length not valid.");
			}
			return i;
		}
		#endregion
	}

	/// <summary>
	/// Converter limiting the length of the string property.
	/// </summary>
	public class StringLimitedConverter : System.ComponentModel.StringConverter {
		#region Variables

		/// <summary>
		/// Static, so the limits apply to every property using this converter and must be set
		/// before a value is converted.
		/// </summary>
		public static int iMinLength;			// min length of string
		public static int iMaxLength;			// max length of string

		#endregion

		#region StringConverter methods

		/// <summary>
		/// Check the length of the text and throw an exception if the text length is more or less than the limit.
		/// </summary>
		/// <param name="context">Compulsary, to call the parent method.</param>
		/// <param name="culture">Compulsary, to call the parent method.</param>
		/// <param name="value">Compulsary, to call the parent method.</param>
		/// <returns></returns>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			// Limits are checked after the base conversion, maximum first. For example, with min 2
			// and max 5, abcdef is too long, a is too short and empty text reports missing text.
			// With min 0, empty text passes.
			object o = base.ConvertFrom(context, culture, value);		// Call the parent method to get the value
			int l = ((string) o).Length;								// length of the value string
			if (l > iMaxLength)
				throw new Exception(String.Format("Text is too long (max {0} characters)", iMaxLength.ToString()));
			if (l < iMinLength) {
				if (l == 0)
					throw new Exception("Missing text");
				throw new Exception(String.Format("Text is too short (min {0} characters).", iMinLength.ToString()));
			}

			return o;
		}

		#endregion
	}

	#endregion
}
