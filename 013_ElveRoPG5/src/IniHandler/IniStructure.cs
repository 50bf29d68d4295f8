using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ElveRo.PG5.IniHandler
{
	/// <summary>
	/// An INI document ([category] lines followed by key=value lines) held in a CategoryList.
	/// </summary>
	public class IniStructure
	{
		private readonly CategoryList categories = new CategoryList();

		/// <summary>
		/// Reads an INI file. Lines starting with ';' or '#' are comments.
		/// </summary>
		/// <returns>The INI document, or null if the file can't be read.</returns>
		public static IniStructure ReadIni(string sFilePath)
		{
			IniStructure ini = new IniStructure();
			string sCategory = null;
			try
			{
				foreach (string sRawLine in File.ReadAllLines(sFilePath, Encoding.Default))
				{
					string sLine = sRawLine.Trim();
					if (sLine.Length == 0 || sLine[0] == ';' || sLine[0] == '#')
						continue;
					if (sLine[0] == '[' && sLine.EndsWith("]"))
					{
						sCategory = sLine.Substring(1, sLine.Length - 2).Trim();
						ini.AddCategory(sCategory);
						continue;
					}
					int iEqual = sLine.IndexOf('=');
					if (sCategory == null || iEqual <= 0)
					{
						Trace.WriteLineIf(Ini_Global.IniSwitch.TraceWarning, String.Format("Warning: line '{0}' of '{1}' ignored.", sLine, sFilePath));
						continue;
					}
					ini.ModifyValue(sCategory, sLine.Substring(0, iEqual).Trim(), sLine.Substring(iEqual + 1).Trim(), true);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceError, String.Format("Error: unable to read '{0}' ({1}).", sFilePath, e.Message));
				return null;
			}
			return ini;
		}

		public static bool WriteIni(IniStructure ini, string sFilePath)
		{
			return WriteIni(ini, sFilePath, null);
		}

		/// <summary>
		/// Writes the INI document to a file, with the comment on its first line.
		/// </summary>
		public static bool WriteIni(IniStructure ini, string sFilePath, string sComment)
		{
			StringBuilder text = new StringBuilder();
			if (!String.IsNullOrEmpty(sComment))
				text.Append("; ").Append(sComment).Append("\r\n");
			foreach (string sCategory in ini.categories.GetCategoriesNames())
			{
				text.Append('[').Append(sCategory).Append("]\r\n");
				foreach (string sKey in ini.categories.GetKeys(sCategory))
					text.Append(sKey).Append('=').Append(ini.GetValue(sCategory, sKey)).Append("\r\n");
				text.Append("\r\n");
			}
			try
			{
				File.WriteAllText(sFilePath, text.ToString(), Encoding.Default);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(Ini_Global.IniSwitch.TraceError, String.Format("Error: unable to write '{0}' ({1}).", sFilePath, e.Message));
				return false;
			}
			return true;
		}

		public bool CategoryExist(string sCategory)
		{
			return categories.ContainsKey(sCategory);
		}

		public void AddCategory(string sCategory)
		{
			if (!categories.ContainsKey(sCategory))
				categories.Add(sCategory);
		}

		public void AddValue(string sCategory, string sKey, string sValue)
		{
			categories.AddKeyAndValue(sCategory, sKey, sValue);
		}

		/// <returns>The value, or null if the category or key is absent.</returns>
		public string GetValue(string sCategory, string sKey)
		{
			return categories.GetValue(sCategory, sKey);
		}

		public string GetKeyValueString(string sCategory, string sKey)
		{
			return categories.GetValue(sCategory, sKey);
		}

		/// <summary>
		/// Sets a value; with bCreateIfNotExist a missing category or key is added.
		/// </summary>
		public bool ModifyValue(string sCategory, string sKey, string sValue, bool bCreateIfNotExist)
		{
			if (bCreateIfNotExist)
				AddCategory(sCategory);
			return categories.ModifyValue(sCategory, sKey, sValue, bCreateIfNotExist);
		}
	}
}
