using System.IO;
using System.Text;

namespace ElveRo.PG5
{
	/// <summary>
	/// String helpers and the per-user settings of the PG5 programs (one INI file a program in the user's PG5 folder).
	/// </summary>
	public static class WelriLia
	{
		/// <summary>Removes the white space at the end of the text.</summary>
		public static void TrimRight(ref StringBuilder sb)
		{
			int i = sb.Length;
			while (i > 0 && char.IsWhiteSpace(sb[i - 1]))
				i--;
			sb.Length = i;
		}

		private static string GetSettingsFilePath(string sAppName)
		{
			return Path.Combine(LanverexLib.GetUserLocalAppDataDir(), sAppName + ".ini");
		}

		/// <returns>The value, or "" if not set.</returns>
		public static string ReadSettingsString(string sAppName, string sSection, string sKey)
		{
			IniFile iniFile = new IniFile();
			string sPath = GetSettingsFilePath(sAppName);
			if (!File.Exists(sPath) || !iniFile.Read(sPath))
				return string.Empty;
			return iniFile.GetEntryValue(sSection, sKey);
		}

		public static bool WriteSettingsString(string sAppName, string sSection, string sKey, string sValue)
		{
			IniFile iniFile = new IniFile();
			string sPath = GetSettingsFilePath(sAppName);
			if (File.Exists(sPath))
				iniFile.Read(sPath);
			iniFile.SetEntryValue(sSection, sKey, sValue);
			return iniFile.Write(sPath);
		}
	}
}
