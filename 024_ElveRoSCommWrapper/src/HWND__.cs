/*
 * A sequential struct holding one 32-bit field, laid out to match its native counterpart.
 */
using System;
using System.Runtime.InteropServices;
namespace ElveRo.SCommWrapper
{
	#region HWND
	[StructLayout(LayoutKind.Sequential)]
		public struct HWND__
	{
		public Int32  unused;
	} ;											// for PcdStatusDialog()
	#endregion	// HWND


}
