/*
 * Assembles one C# source string that places four template scripts (insertion, validation,
 * XML-to-ini and ini-to-XML conversion) into methods of a single generated class. It does this by
 * concatenating fixed text from OS_Global around each script. Name is stored but not read by
 * GetClassSourceCode.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.ObjectScript
{
	internal class ObjectScriptSourceBuilder
	{
		#region Fields
		private string sName;
		#endregion

		#region Constructors
		public ObjectScriptSourceBuilder()
		{
			sName = String.Empty;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Build c# class source code using template scripts define in XML
		/// </summary>
		public string GetClassSourceCode(string sInsertionScriptCode, string sValidationScriptCode, string sXMLToIniConversionScriptCode, string sIniToXMLConversionScriptCode)
		{
			// Nothing to build if none of scripts found
			if ( String.IsNullOrEmpty(sInsertionScriptCode) && String.IsNullOrEmpty(sValidationScriptCode) && String.IsNullOrEmpty(sXMLToIniConversionScriptCode) && String.IsNullOrEmpty(sIniToXMLConversionScriptCode) )
				return String.Empty;

			// Now construct the c# class code
			StringBuilder scriptSource = new StringBuilder();
			// Once at least one script is present, all four functions are still emitted, and a
			// missing script simply adds no text between its function's prefix and return text.
			scriptSource.Append(OS_Global.sSCRIPT_REFERENCES);
			scriptSource.Append(OS_Global.sSCRIPT_NAMESPACE);

			scriptSource.Append(OS_Global.sSCRIPT_CLASSHEADER);

			// Insertion function
			scriptSource.Append(OS_Global.sSCRIPT_INSERTION);
			scriptSource.Append("\r\n#line 1 \"Template File -> Object Insertion Script\"\r\n");
			scriptSource.Append(sInsertionScriptCode);
			scriptSource.Append(OS_Global.sSCRIPT_INSERTION_RET);

			// Validation function
			scriptSource.Append(OS_Global.sSCRIPT_VALIDATION);
			// Only the validation function gets the version-load text ahead of its script; the
			// insertion and conversion functions do not.
			scriptSource.Append(OS_Global.sSCRIPT_VERSIONLOAD);
			scriptSource.Append("\r\n#line 1 \"Template File -> Object Validation Script\"\r\n");
			scriptSource.Append(sValidationScriptCode);
			scriptSource.Append(OS_Global.sSCRIPT_VALIDATION_RET);

			// XMLToIni function
			scriptSource.Append(OS_Global.sSCRIPT_XMLTOINICONVERSION);
			scriptSource.Append("\r\n#line 1 \"Template File -> Object XML To Ini Conversion Script\"\r\n");
			scriptSource.Append(sXMLToIniConversionScriptCode);
			scriptSource.Append(OS_Global.sSCRIPT_XMLTOINICONVERSION_RET);
			
			// IniToXML function
			scriptSource.Append(OS_Global.sSCRIPT_INITOXMLCONVERSION);
			scriptSource.Append("\r\n#line 1 \"Template File -> Object Ini To XML Conversion Script\"\r\n");
			scriptSource.Append(sIniToXMLConversionScriptCode);
			scriptSource.Append(OS_Global.sSCRIPT_INITOXMLCONVERSION_RET);
			

			// These two braces pair with blocks left open by the prefix constants, so changing
			// those constants may require changing this line.
			scriptSource.Append("\r\n}\r\n}");
			return scriptSource.ToString();
		}
		#endregion

		#region Properties
		public string Name
		{
			get
			{
				return sName;
			}
			set
			{
				sName = value;
			}
		}
		#endregion
	}
}
