/*
 * Declares structs laid out to match unmanaged memory, for exchanging bus and station settings
 * through interop.
 */
using System;
using System.Runtime.InteropServices;

namespace ElveRo.SCommWrapper
{
	#region Structs
	/// <summary>
	/// Pack=1 removes padding, so fields sit back to back, e.g. TsDelay at offset 10 after 2+7+1
	/// bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct tagPCDSBUSDATA
	{
		public Byte Station;
		public Byte Baudrate;
		/// <summary>
		/// Marshalled as seven inline bytes rather than a pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=((int)(7)), ArraySubType=UnmanagedType.I1)]
		public Byte[] Info;
		public Byte Flags;
		public UInt16 TsDelay;
		public UInt16 Timeout;
		public UInt16 TnDelay;
		public UInt32 Checksum;
	}

	/// <summary>
	/// Without Pack=1, natural alignment adds two padding bytes before IpAddress, placing it at
	/// offset 8.
	/// </summary>
	public struct tagREQSTATION
	{
		public UInt16 SbusStation;
		public UInt16 FdlStation;
		public UInt16 TcpPort;
		public UInt32 IpAddress;
	}
	#endregion
}
