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
			private IntPtr dwDataPtr;  // typedef ULONG_PTR 
			public uint dwData
			{
				get { return unchecked((uint)dwDataPtr.ToInt64()); }
				set { dwDataPtr = IntPtr.Size == 8 ? new IntPtr((long)value) : new IntPtr(unchecked((int)value)); }
			}
			public uint cbData;  // uint type, size in bytes of the lpData member.
			public IntPtr lpData;
		}
	#endregion

}
