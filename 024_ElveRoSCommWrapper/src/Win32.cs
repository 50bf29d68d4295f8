/*
 * Collects P/Invoke declarations for shell icon lookup, library loading and symbol lookup, global
 * atoms, window finding and window messaging, along with the shell flag constants. The class only
 * declares these calls, and callers pass handles from LoadLibrary or FindWindow on to
 * GetProcAddress or the message calls. Entries with SetLastError=true keep the Win32 error, so
 * Marshal.GetLastWin32Error can read it right after a failed call.
 */
using System;
using System.Runtime.InteropServices;


namespace ElveRo.SCommWrapper
{
	/// <summary>
	/// Wrapper for relevant Win32 functions
	/// </summary>
	[ComVisible(false)]
	internal class Win32
	{
		//Consts used in shell32.SHGetFileInfo()
		public const uint SHGFI_ICON             = 0x000000100;		// get icon
		/// <summary>
		/// Zero sets no bit, so SHGFI_ICON returns large icons unless SHGFI_SMALLICON is ORed in.
		/// </summary>
		public const uint SHGFI_LARGEICON        = 0x000000000;		// get large icon
		public const uint SHGFI_SMALLICON        = 0x000000001;		// get small icon
		public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;    // use passed dwFileAttribute
		public const uint FILE_ATTRIBUTE_NORMAL  = 0x00000080;

		//////////////////////////////////////////////////////////////////////////////////////
		/////////////////////////  WIN32 FUNCTION LIBRARIES/WRAPPERS  ////////////////////////
		//////////////////////////////////////////////////////////////////////////////////////

		//from shell32.dll
		[DllImport("shell32.dll")]
		public static extern IntPtr SHGetFileInfo(
            string      pszPath, 
			uint        dwFileAttributes, 
			ref SHFILEINFO psfi, 
			uint        cbSizeFileInfo, 
			uint        uFlags
			);

		//from Kernel32.dll
		[DllImport("Kernel32.dll",SetLastError=true)]
		public static extern IntPtr LoadLibrary([In] string lpFileName);
		[DllImport("Kernel32.dll",SetLastError=true)]
		public static extern IntPtr GetProcAddress([In] IntPtr hModule, [In] string lpProcName);
		[DllImport("Kernel32.dll",SetLastError=true, CharSet=CharSet.Ansi)]
		public static extern ushort GlobalAddAtom([In] string lpString);

		//from User32.dll
		[DllImport("User32.dll", SetLastError=true)]
		public static extern IntPtr FindWindow([In] string lpClassName, [In] string lpWindowName);
		[DllImport("User32.dll")]
		public static extern bool SendMessage([In] IntPtr hWnd, [In] uint Msg, [In] UIntPtr wParam, [In] IntPtr lParam);
		[DllImport("User32.dll")]
		public static extern bool PostMessage([In] IntPtr hWnd, [In] uint Msg, [In] UIntPtr wParam, [In] IntPtr lParam);
		/// <summary>
		/// Equal strings yield equal message ids across processes, and zero signals failure.
		/// </summary>
		[DllImport("User32.dll", SetLastError=true, CharSet=CharSet.Ansi)]
		public static extern uint RegisterWindowMessage([In] string lpString);


	}
}
