/*
 * Converts between a text holding two unsigned numbers and a two-element uint array, using a
 * separator that defaults to a comma.
 */
using System;

namespace ElveRo.PG5.CustomDataType {
	/// <summary>
	/// Implements tools for reading two uint separated by a defined character.
	/// </summary>
	public class UintPair {

		public static readonly char[] cDEFAULT_SEPARATOR = { ',' };

		private char[] cSeparator;
		private uint[] iDefaultValue;

		#region Constructor

		/// <summary>
		/// Initiate the class and set the character separator for parsing strings.
		/// </summary>
		/// <param name="cSeparator">Defined the charater separator for parsing strings.</param>
		public UintPair(char[] cSeparator) {
			this.cSeparator = cSeparator;
			this.iDefaultValue = new uint[2] {0, 0};		// initial default value.
		}

		/// <summary>
		/// Initiates the class with the default character separator for parsing strings.
		/// </summary>
		public UintPair() {
			this.cSeparator = cDEFAULT_SEPARATOR;
			this.iDefaultValue = new uint[2] {0, 0};		// initial default value.
		}

		#endregion

		#region Properties

		public char[] Separator {
			get { return cSeparator; }
			set { 
				// An empty separator array is ignored, and the previous separator is kept.
				if (value.Length > 0)
					cSeparator = value;
			}
		}

		public string DefaultValue {
			get {
				return GetStringFromValues(iDefaultValue);
			}
		}

		#endregion

		#region Converter methods

		/// <summary>
		/// Parse the string in order to get the two values.
		/// </summary>
		/// <param name="sValues">String to be parse for to get the two values.</param>
		/// <returns>Values readed from the string. An exception is triggered in case of error.</returns>
		public uint[] GetValuesFromString(string sValues) {
			// Splitting into at most two parts leaves everything after the first separator in the
			// second part. For example, 1,2,3 gives 1 and 2,3, and the second part then fails to
			// parse. Text without a separator gives one part and the format exception.
			string[] sValue = sValues.Split(this.cSeparator, 2);		// cut by separator if exist, max 2 parts.
			if (sValue.Length == 2) {
				uint[] value = new uint[2] {0, 0};
				for(int i = 0; i < 2; i++) {
					try {
						// UInt32.Parse accepts surrounding whitespace, so the space written after
						// the separator reads back; a negative or too large number is rethrown
						// naming the part.
						value[i] = UInt32.Parse(sValue[i]);
					}
					catch (Exception e){
						throw new Exception(String.Format("'{0}' is not a UInt32 valid value: ", sValue[i]) + e.Message);
					}
				}
				return value;
			}
			else
				throw new Exception(String.Format("Format not valid ! (2 uint values separated by '{0}')", new string(this.cSeparator)));
		}

		/// <summary>
		/// Make a string built from two uint values.
		/// </summary>
		/// <param name="iValues">Array of two uint values to be add in string.</param>
		/// <returns>Resulting string.</returns>
		public string GetStringFromValues(uint[] iValues) {
			// Writes the separator characters followed by a space, e.g. {3, 7} with a comma gives
			// 3, 7, and the default value reads 0, 0.
			return String.Concat(iValues[0].ToString(), new string(cSeparator), " ", iValues[1].ToString());
		}

		#endregion	
	}
}
