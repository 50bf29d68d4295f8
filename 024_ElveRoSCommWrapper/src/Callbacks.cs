/*
 * Declares delegate types whose parameter lists mirror native entry points of the PCD
 * communication library, each returning an int status code; connection ids travel as uint, native
 * out-parameters as ref, and window handles as IntPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace ElveRo.SCommWrapper
{
	/// <summary>
	/// A StringBuilder marshaled as LPStr passes an ANSI buffer that the callee fills, so the
	/// caller must set its capacity before the call.
	/// </summary>
	public delegate int LP_Pcd68000ToUser(uint PcdConn, uint Address, 
		[MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder lpszAdds);
	/// <summary>
	/// The notify delegate reaches native code as a function pointer, so it must stay referenced
	/// for as long as native code may invoke it.
	/// </summary>
	public delegate int LP_PcdBDataDelete(uint PcdConn, uint blockType, uint blockNumber, uint  cookie, LP_RWPCDBLOCK_NOTIFY notify);
	public delegate int LP_PcdBDataSize(uint PcdConn, uint blockType, uint blockNumber, ref uint lpSize, ref uint lpCrc32);

	public delegate int LP_PcdBDnld(uint PcdConn, uint command, uint option, 
										ref uint status, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
	public delegate int LP_PcdBDnldChgEnd(uint PcdConn, uint count, ref tagDNLDBLOCKINFO lpBlockInfo, 
		ref uint status, uint cookie, LP_RWPCDBLOCK_NOTIFY notify);
	public delegate int LP_PcdBreakpoint(uint PcdConn, ref tagPCDBREAKPOINT lpBkpt);

	public delegate int LP_PcdBuesFreeSql([MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder lpszSqlResult, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder lpszError);
	public delegate int LP_PcdBuesSpecial(uint PcdConn, uint Command);
	public delegate int LP_PcdBuesSqlCmd (uint PcdConn, uint Command);
	public delegate int LP_PcdChangeBlock(uint PcdConn, uint BlockType, uint BlockNumber, uint Address);
	public delegate int LP_PcdChangeBlockEx(uint PcdConn, uint command, uint timeout, uint blockCount, ref tagPCDMULTIBLOCKADDRESS block, ref uint lpResult);

	/// <summary>
	/// hParentWnd is a raw handle, and IntPtr.Zero passes a null window.
	/// </summary>
	public delegate int LP_PcdChannelList(IntPtr hParentWnd, ref tagPCDOPENDATA lpOpenData);
	public delegate int LP_PcdCheckInternalData(uint PcdConn, uint nLevel, ref tagPCDINTERNALDATA lpInternalData);
	/// <summary>
	/// ref Int32 lets native code write the run state back into the caller's variable.
	/// </summary>
	public delegate int LP_PcdCheckRun(uint PcdConn, ref Int32 lpCpuRun);
	public delegate int LP_PcdClear(uint PcdConn, uint Type);
	public delegate int LP_PcdClearDB(uint PcdConn, uint Number);
	public delegate int LP_PcdClearText(uint PcdConn, uint Number);
	public delegate int LP_PcdCloseStatusWindow(IntPtr hStatusWnd);
	public delegate int LP_PcdComClose(uint PcdConn, uint wFlags, IntPtr hCallbackWnd);
	public delegate int LP_PcdComLock(uint PcdConn);
	public delegate int LP_PcdComOpen(ref uint lpPcdConn, ref tagPCDOPENDATA lpOpenData, 
										uint wFlags, IntPtr hCallbackWnd);
	/// <summary>
	/// UnmanagedType.Bool marshals to a 4-byte Win32 BOOL, with zero for false.
	/// </summary>
	public delegate int LP_PcdComUnloadDrv([MarshalAs(UnmanagedType.Bool)] bool bUnloadOnLastClose);
	public delegate int LP_PcdComUnlock(uint PcdConn);
	public delegate int LP_PcdConnect(uint PcdConn, uint Cpu, uint Station, [MarshalAs(UnmanagedType.Bool)] bool bGetPassword);
	public delegate int LP_PcdConnectChannel(ref uint lpPcdConn, ref tagPCDOPENDATA lpOpenData,  
								uint dwFlags, IntPtr hCallbackWnd);
	public delegate int LP_PcdConnectionDialog(IntPtr hParentWnd, ref tagPCDOPENDATA lpOpenData);

}
