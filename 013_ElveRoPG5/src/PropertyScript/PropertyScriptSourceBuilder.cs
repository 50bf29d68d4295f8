/*
 * Turns a property's XML element into C# source for a generated class with a notification method
 * and a validation method. GetSourceCodeFromXmlProperty selects the script nodes for each section,
 * and SourceCodeVersionManagment joins their text. Each script is wrapped in a firmware-version
 * test when its node carries minfwver or maxfwver. Name only labels the trace messages, and an
 * empty result means neither section had any script text.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Text;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.PropertyScript
{
	internal class PropertyScriptSourceBuilder
	{
		#region Fields
		private string sName;
		#endregion

		#region Constructors
		public PropertyScriptSourceBuilder()
		{
			sName = String.Empty;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Build c# class source code using template scripts define in XML
		/// </summary>
		public string GetSourceCodeFromXmlProperty(XmlElement xPropertyRoot)
		{
			string strNotificationScript = String.Empty;
			string strValidationScript = String.Empty;

			// Retrieve notification script
			strNotificationScript = SourceCodeVersionManagment(xPropertyRoot.SelectNodes(PS_Global.sTAG_NOTIFICATIONSCRIPT), "Notification");
			if ( String.IsNullOrEmpty(strNotificationScript) )
				Trace.WriteLineIf(PS_Global.PS_Switch.TraceInfo,String.Format("Info: '{0}' notification script not found in XML.", sName));

			// Retrieve validation script
			strValidationScript = SourceCodeVersionManagment(xPropertyRoot.SelectNodes(PS_Global.sTAG_VALIDATIONSCRIPT), "Validation");
			if ( String.IsNullOrEmpty(strValidationScript) )
				Trace.WriteLineIf(PS_Global.PS_Switch.TraceInfo,String.Format("Info: '{0}' validation script not found in XML.", sName));

			// Raise a warning if none of scripts found
			if ( String.IsNullOrEmpty(strNotificationScript) && String.IsNullOrEmpty(strValidationScript) )
			{
				Trace.WriteLineIf(PS_Global.PS_Switch.TraceInfo,String.Format("Info: '{0}' no validation and no notification found in XML.", sName));
				// A single present section is enough to emit both methods, so the empty return
				// happens only when both are missing.
				return String.Empty;
			}

			// Now construct the c# class code
			StringBuilder scriptSource = new StringBuilder();
			scriptSource.Append(PS_Global.sSCRIPT_REFERENCES);
			scriptSource.Append(PS_Global.sSCRIPT_NAMESPACE);

			scriptSource.Append(PS_Global.sSCRIPT_CLASSHEADER);

			// Notification fonction
			scriptSource.Append(PS_Global.sSCRIPT_NOTIFICATION);
			// Both method bodies get the version-load text ahead of the merged scripts, which may
			// contain the version tests built in SourceCodeVersionManagment.
			scriptSource.Append(PS_Global.sSCRIPT_VERSIONLOAD);
			scriptSource.Append(strNotificationScript);
			scriptSource.Append(PS_Global.sSCRIPT_NOTIFICATION_RET);
			scriptSource.Append("\r\n}\r\n");

			// Validation function
			scriptSource.Append(PS_Global.sSCRIPT_VALIDATION);
			scriptSource.Append(PS_Global.sSCRIPT_VERSIONLOAD);
			scriptSource.Append(strValidationScript);
			scriptSource.Append(PS_Global.sSCRIPT_VALIDATION_RET);
			// The validation method is closed by the first of the three braces here; the remaining
			// two pair with blocks opened by the prefix constants.
			scriptSource.Append("}\r\n");

			scriptSource.Append("}\r\n");

			scriptSource.Append("}\r\n");
			return scriptSource.ToString();
		}

		/// <summary>
		/// Concatenates, in document order, every node whose first child has non-empty text.
		/// iScriptCount gives each #line label a distinct index, and nodes without text are skipped
		/// without consuming an index.
		/// </summary>
		private string SourceCodeVersionManagment(XmlNodeList sourceNodeList, string sectionName)
		{
			bool bHasCode = false;
			int iScriptCount = 0;
			StringBuilder sb = new StringBuilder();

			foreach ( XmlNode node in sourceNodeList )
			{
				if ( node.FirstChild != null && node.FirstChild.Value.Length != 0 )
				{
					bHasCode = true;
					XmlAttribute minVersionAttribute = node.Attributes["minfwver"];
					XmlAttribute maxVersionAttribute = node.Attributes["maxfwver"];
					int iAttribute = 0;

					// Prepare version check
					Version minVersion = new Version();
					// iAttribute is a two-bit mask: 1 when minfwver is present and 2 when maxfwver
					// is present. A node with both gives 1 + 2 = 3 and selects the min-and-max
					// test.
					if ( minVersionAttribute != null )
					{
						minVersion = new Version(minVersionAttribute.Value);
						iAttribute += 1;
					}
					Version maxVersion = Version.MaxVersion;
					if ( maxVersionAttribute != null )
					{
						maxVersion = new Version(maxVersionAttribute.Value);
						iAttribute += 2;
					}

					switch ( iAttribute )
					{
						case 0 :
							{
								// No version attribute
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1}\"\r\n", sectionName, iScriptCount);
								sb.Append(node.FirstChild.Value);
							}
							break;

						case 1 :
							{
								// No max version, just check min version
								sb.AppendFormat(PS_Global.sSCRIPT_VERSIONTESTMIN, minVersion.ToString(','));
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1} minfwver={2}\"\r\n", sectionName, iScriptCount, minVersion.ToString());
								sb.Append(node.FirstChild.Value);
								sb.AppendFormat(PS_Global.sSCRIPT_VERSIONTEST_RET);
							}
							break;

						case 2 :
							{
								// No min version, just check max version
								sb.AppendFormat(PS_Global.sSCRIPT_VERSIONTESTMAX, maxVersion.ToString(','));
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1} maxfwver={2}\"\r\n", sectionName, iScriptCount, maxVersion.ToString());
								sb.Append(node.FirstChild.Value);
								sb.AppendFormat(PS_Global.sSCRIPT_VERSIONTEST_RET);
							}
							break;

						case 3 :
							{
								// Check both min and max version
								sb.AppendFormat(PS_Global.sSCRIPT_VERSIONTESTMINMAX, minVersion.ToString(','), maxVersion.ToString(','));
								sb.AppendFormat("\r\n#line 1 \"Template File -> Property {0} Script index={1} minfwver={2} maxfwver={3}\"\r\n", sectionName, iScriptCount, minVersion, maxVersion);
								sb.Append(node.FirstChild.Value);
								sb.AppendFormat(PS_Global.sSCRIPT_VERSIONTEST_RET);
							}
							break;
					}

					// Increment script count
					++iScriptCount;
				}
			}

			// bHasCode is set by any node with text, so the result is empty exactly when no node
			// contributed a script.
			if ( bHasCode )
				return sb.ToString();
			
			return String.Empty;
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
