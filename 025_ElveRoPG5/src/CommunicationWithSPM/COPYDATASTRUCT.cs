using System;
using System.Runtime.InteropServices;

namespace ElveRo.PG5.CommunicationWithSPM
{
	#region  for sending WM_COPYDATA to other window, the struct can also refer to the help 
		/// <summary>
		/// [STRUCTURE for the purpose of Copy Data, the structure to transfer for XmlPath
		/// </summary> 
		[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Auto)]
		public struct COPYDATASTRUCT
		{
			public uint dwData;  // typedef ULONG_PTR 
			public uint cbData;  // uint type, size in bytes of the lpData member.
			public IntPtr lpData;
		}
	#endregion

}
