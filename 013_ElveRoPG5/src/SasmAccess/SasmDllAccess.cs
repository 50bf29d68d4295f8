using System;
using System.Runtime.InteropServices;

namespace ElveRo.PG5.SasmAccess
{
	/// <summary>
	/// Functions to access the Sasm32.dll
	/// </summary>
	internal static class SasmDllAccess
	{
		public const int iAUTOSEGRECORDSNUMBER	= 22;

		#region pcd memory types
		public const byte PCD_VOLFTYPE		= 0;	/* F    */
		public const byte PCD_XMEMTEXTTYPE	= 1;	/* T    */
		public const byte PCD_XMEMDBTYPE	= 2;	/* DBX  */
		public const byte PCD_FTYPE			= 3;	/* F    */
		public const byte PCD_TCTYPE		= 4;	/* TC   */
		public const byte PCD_RTYPE			= 5;	/* R    */
		public const byte PCD_KTYPE			= 6;	/* K    */
		public const byte PCD_FBTYPE		= 7;	/* FB   */
		public const byte PCD_PBTYPE		= 8;	/* PB   */
		public const byte PCD_COBTYPE		= 9;	/*      */
		public const byte PCD_XOBTYPE		= 10;	/*      */
		public const byte PCD_SBTYPE		= 11;	/* SB   */
		public const byte PCD_STTYPE		= 12;	/* SED  */
		public const byte PCD_TRTYPE		= 13;	/* CS   */
		public const byte PCD_TEXTTYPE		= 14;	/* T    */
		public const byte PCD_SEMATYPE		= 15;	/*      */
		public const byte PCD_FBPARAMTYPE	= 16;	/* DB   */
		public const byte PCD_DBTYPE		= 17;	/* DB   */
		public const byte PCD_TTYPE			= 18;	/* T    */
		public const byte PCD_CTYPE			= 19;	/* C    */
		public const byte PCD_ITYPE			= 20;	/* I    */
		public const byte PCD_OTYPE			= 21;	/* O    */
		public const byte PCD_GROUPTYPE		= 22;	/*      */
		public const byte PCD_DBXTYPE		= 23;	/* DBX   used only for export. Cannot be programmed */
		public const byte PCD_IBTYPE		= 24;	/* IB   */
		public const byte PCD_TIMETYPE		= 25;	/*      */
		public const byte PCD_MACROTYPE		= 26;	/*      */

		public const byte PCD_LASTTYPE		= 26;
		#endregion

		#region return attributes
		public const int iPCDSYM_OK						= 0;	/* it's ok*/
		public const int iPCDSYM_CANTOPEN				= -1;	/* can't open file */
		public const int iPCDSYM_BADFILE 				= -2;	/* not a symbol file */
		public const int iPCDSYM_RDERROR				= -3;	/* read error */
		public const int iPCDSYM_NOSYMBOLS				= -4;	/* Symbols section not present */
		public const int iPCDSYM_NOTFOUND				= -5;	/* Symbol not found */
		public const int iPCDSYM_BADSTHCS 				= -6;	/* Bad STH checksum */
		public const int iPCDSYM_BADMLRCS 				= -7;	/* Bad MLR checksum */
		public const int iPCDSYM_BADAASCS 				= -8;	/* Bad AAS checksum */
		public const int iPCDSYM_BADSYMCS 				= -9;	/* Bad SYM Blk checksum */
		public const int iPCDSYM_OUTOFMEM				= -10;	/* sorry no more memory available */
		public const int iPCDSYM_BADPARM 				= -11;	/* bad parameter in call */
		public const int iPCDSYM_BADPARAM 				= -11;	/* bad parameter in call */
		public const int iPCDSYM_BADPCDVERS 			= -12;	/* Not a valid or supported PCDVERS */
		public const int iPCDSYM_BADEXTCS 				= -13;	/* Extensions section checksum error */
		#endregion

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct PCDAUTOSEG
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=iAUTOSEGRECORDSNUMBER)] 
			public PCDAUTOSEGREC[] pdcAutoSeg;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct PCDAUTOSEGREC
		{
			public	byte		Type;			/* something like PCD_MBTYPE              */
			public	byte		Spare;			/* filler to have a word size             */
			public	ushort		Start;			/* Lowest address of area                 */
			public	ushort		End;			/* Highest address of area                */
			public	ushort		Used;			/* Nbr of addresses used in area          */
		}



		[DllImport("Sasm32.dll", EntryPoint="_PcdGetAutoSeg@8")]
		public static extern int PCDGetAutoSeg( string	sPCDFileName,
												ref PCDAUTOSEG	AutoSeg);

	}
}
