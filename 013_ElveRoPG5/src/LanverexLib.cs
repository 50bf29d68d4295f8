using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ElveRo.PG5
{
	/// <summary>
	/// Folders of the PG5 tools and small file, path and media helpers shared by the device configuration tools.
	/// </summary>
	public static class LanverexLib
	{
		/// <summary>Folder of the object templates, beside the program.</summary>
		private const string sTEMPLATE_DIRECTORY = "LanverexObjects";
		/// <summary>Index of the object templates, in the template folder.</summary>
		private const string sINDEX_FILENAME = "LanverexObjectIndex.saiaxml";
		/// <summary>List of PCD modems, beside the program.</summary>
		private const string sMODEM_FILENAME = "PcdModems.ini";
		/// <summary>Default device configuration, in the user's local folder.</summary>
		private const string sDEFAULT_DEVICE_FILENAME = "Default.saiadev";

		private const uint uiREGISTER_COUNT = 16384;
		private const uint uiFLAG_COUNT = 65536;

		/// <summary>PCD modem entry: a section [ModemName] with PCDInit and PCDReset lines.</summary>
		public class PcdModemData
		{
			public PcdModemData(string sModemName, string sPcdInit, string sPcdReset)
			{
				ModemName = sModemName;
				PcdInit = sPcdInit;
				PcdReset = sPcdReset;
			}
			public string ModemName { get; }
			public string PcdInit { get; }
			public string PcdReset { get; }
		}

		/// <summary>Culture used for the upper-cased template paths and the numbers of the templates.</summary>
		public static CultureInfo CultureInfoGB { get; } = new CultureInfo("en-GB");

		#region Folders

		/// <summary>Folder of the PG5 programs: the folder this library is loaded from (not a shadow copy of it).</summary>
		public static string GetLanverexPG5ApplicationDirectory()
		{
			return Path.GetDirectoryName(new Uri(typeof(LanverexLib).Assembly.CodeBase).LocalPath);
		}

		public static string GetLanverexObjectTemplateDirectory()
		{
			return Path.Combine(GetLanverexPG5ApplicationDirectory(), sTEMPLATE_DIRECTORY);
		}

		public static string GetLanverexObjectIndexFilePath()
		{
			return Path.Combine(GetLanverexObjectTemplateDirectory(), sINDEX_FILENAME);
		}

		/// <summary>The user's PG5 settings folder, created if missing.</summary>
		public static string GetUserLocalAppDataDir()
		{
			string sDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElveRo", "PG5");
			Directory.CreateDirectory(sDir);
			return sDir;
		}

		/// <summary>The local PG5 data folder, created if missing.</summary>
		public static string GetLanverexPG5LocalDirectory()
		{
			return GetUserLocalAppDataDir();
		}

		public static string GetPcdModemFilePath()
		{
			return Path.Combine(GetLanverexPG5ApplicationDirectory(), sMODEM_FILENAME);
		}

		public static string GetDefaultDeviceConfigurationFilePath()
		{
			return Path.Combine(GetUserLocalAppDataDir(), sDEFAULT_DEVICE_FILENAME);
		}

		#endregion

		#region Paths and files

		public static string ChangeFileExtension(string sFilePath, string sExtension)
		{
			return Path.ChangeExtension(sFilePath, sExtension);
		}

		public static string GetParentDir(string sPath)
		{
			return Path.GetDirectoryName(Path.GetFullPath(sPath));
		}

		/// <summary>Full path of a path relative to a folder; a rooted path stays as it is.</summary>
		public static string GetFullPath(string sBaseDirectory, string sPath)
		{
			if (string.IsNullOrEmpty(sPath))
				return sPath;
			sPath = sPath.Replace('\\', Path.DirectorySeparatorChar);
			return Path.GetFullPath(Path.IsPathRooted(sPath) ? sPath : Path.Combine(sBaseDirectory, sPath));
		}

		/// <summary>Path relative to a folder, with '\' separators; a path outside the folder stays full.</summary>
		public static string GetRelativePath(string sBaseDirectory, string sPath)
		{
			string sBase = Path.GetFullPath(sBaseDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string sFull = Path.GetFullPath(sPath);
			if (!sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
				return sFull;
			return sFull.Substring(sBase.Length).Replace(Path.DirectorySeparatorChar, '\\');
		}

		/// <summary>True if both files exist and hold the same bytes.</summary>
		public static bool FileCompare(string sFilePath1, string sFilePath2)
		{
			try
			{
				FileInfo file1 = new FileInfo(sFilePath1), file2 = new FileInfo(sFilePath2);
				if (!file1.Exists || !file2.Exists || file1.Length != file2.Length)
					return false;
				byte[] bytes1 = File.ReadAllBytes(sFilePath1), bytes2 = File.ReadAllBytes(sFilePath2);
				for (int i = 0; i < bytes1.Length; i++)
					if (bytes1[i] != bytes2[i])
						return false;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>True if the path is well formed and its folder exists (and the file too, if asked).</summary>
		public static bool IsValidPath(string sPath, bool bFileMustExist)
		{
			if (string.IsNullOrEmpty(sPath) || sPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				return false;
			try
			{
				string sFull = Path.GetFullPath(sPath);
				if (string.IsNullOrEmpty(Path.GetFileName(sFull)) || !Directory.Exists(Path.GetDirectoryName(sFull)))
					return false;
				return !bFileMustExist || File.Exists(sFull);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool IsReadOnly(string sFilePath)
		{
			return File.Exists(sFilePath) && (File.GetAttributes(sFilePath) & FileAttributes.ReadOnly) != 0;
		}

		/// <summary>Date and time as stored in the template index.</summary>
		public static string DateTimeToString(DateTime dateTime)
		{
			return dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		#endregion

		#region Settings

		/// <summary>BUES controllers come from the templates when enabled (setting "EnableBUES" = 1 of the PG5 settings).</summary>
		public static bool IsBUESEnabled()
		{
			return WelriLia.ReadSettingsString("PG5", "Options", "EnableBUES") == "1";
		}

		/// <summary>Saves position, size and state of a window in the settings of the program.</summary>
		public static void SaveWindowPlacement(Form form, string sAppName, string sKey)
		{
			Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
			WelriLia.WriteSettingsString(sAppName, "WindowPlacement", sKey,
				string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", bounds.X, bounds.Y, bounds.Width, bounds.Height, (int)form.WindowState));
		}

		/// <summary>Puts a window back where SaveWindowPlacement left it; with bKeepSize false only the position is set.</summary>
		public static void RestoreWindowPlacement(Form form, string sAppName, string sKey, bool bKeepSize)
		{
			string[] sValues = (WelriLia.ReadSettingsString(sAppName, "WindowPlacement", sKey) ?? string.Empty).Split(',');
			int[] values = new int[5];
			if (sValues.Length != values.Length)
				return;
			for (int i = 0; i < values.Length; i++)
				if (!int.TryParse(sValues[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]))
					return;
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(values[0], values[1]);
			if (bKeepSize)
				form.Size = new Size(values[2], values[3]);
			if ((FormWindowState)values[4] != FormWindowState.Minimized)
				form.WindowState = (FormWindowState)values[4];
		}

		#endregion

		#region PCD data

		/// <summary>
		/// PCD password (letters 'A' to 'Z' and digits) as a 32-bit number: the digits of a base-36 number, wrapping at 2^32.
		/// </summary>
		public static uint PasswordToUInt32(string sPassword)
		{
			uint uiValue = 0;
			foreach (char c in sPassword.ToUpperInvariant())
			{
				int iDigit = char.IsDigit(c) ? c - '0' : c - 'A' + 10;
				unchecked { uiValue = uiValue * 36 + (uint)iDigit; }
			}
			return uiValue;
		}

		/// <summary>
		/// A symbol name starts with a letter or '_', goes on with letters, digits, '_' or '.', and has at most 80 characters.
		/// </summary>
		public static bool CheckSymbolName(string sSymbolName, ref string sError)
		{
			if (string.IsNullOrEmpty(sSymbolName))
			{
				sError = "Missing symbol name.";
				return false;
			}
			if (sSymbolName.Length > 80)
			{
				sError = string.Format("Symbol name '{0}' too long (80 characters at most).", sSymbolName);
				return false;
			}
			if (!Regex.IsMatch(sSymbolName, @"^[A-Za-z_][A-Za-z0-9_.]*$"))
			{
				sError = string.Format("Symbol name '{0}' not valid. It starts with a letter or '_' and holds letters, digits, '_' or '.'.", sSymbolName);
				return false;
			}
			return true;
		}

		/// <summary>Register number of a media address of a DBx (the number itself, within the registers of a PCD).</summary>
		public static bool TryToConvertRegisterNumberFromAddress(uint uiAddress, out uint uiRegisterNumber)
		{
			uiRegisterNumber = uiAddress;
			return uiAddress < uiREGISTER_COUNT;
		}

		/// <summary>Flag number of a media address of a DBx (the number itself, within the flags of a PCD).</summary>
		public static bool TryToConvertFlagNumberFromAddress(uint uiAddress, out uint uiFlagNumber)
		{
			uiFlagNumber = uiAddress;
			return uiAddress < uiFLAG_COUNT;
		}

		/// <summary>Reads the modem list file.</summary>
		/// <returns>List of PcdModemData, or null if the file can't be read.</returns>
		public static ArrayList ReadPcdModemFile(string sFilePath)
		{
			IniFile iniFile = new IniFile();
			if (!File.Exists(sFilePath) || !iniFile.Read(sFilePath))
			{
				Trace.WriteLine(string.Format("Warning : modem file '{0}' not read.", sFilePath));
				return null;
			}
			ArrayList modems = new ArrayList();
			for (int i = 0; i < iniFile.GetNumSections(); i++)
				modems.Add(new PcdModemData(iniFile.GetSectionName(i), iniFile.GetEntryValue(i, "PCDInit"), iniFile.GetEntryValue(i, "PCDReset")));
			return modems;
		}

		/// <summary>True if the modem is in the modem list.</summary>
		public static bool IsModemValid(string sModemName)
		{
			ArrayList modems = ReadPcdModemFile(GetPcdModemFilePath());
			if (modems == null)
				return false;
			foreach (PcdModemData modem in modems)
				if (modem.ModemName == sModemName)
					return true;
			return false;
		}

		#endregion
	}
}

// The device configurator names this namespace in a using line.
namespace LanverexLib
{
}
