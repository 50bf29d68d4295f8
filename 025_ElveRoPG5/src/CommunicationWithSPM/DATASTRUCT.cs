using System.Runtime.InteropServices;

namespace ElveRo.PG5.CommunicationWithSPM
{
	#region ONLY for communicating the XML path
	/// <summary> 
	/// [STRUCTURE for the purpose of Copy Data (XmlPath)
	/// </summary> 
	[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Auto)] 
	public struct DATASTRUCT  // the structure to transfer for XmlPath
	{
		/// <summary>
		/// the structure to transfer
		/// </summary>
		public uint iMessageID;
		/// <summary>
		/// an array of byte, the unicode (UTF 16) will take 2 byte, an array of 1024 is enough for file name
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=1024)]
		public byte[] XMLFileFullPath;
	}
	#endregion
}
