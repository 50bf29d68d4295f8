using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ElveRo.PG5.SasmAccess
{
	public class AllocatedMedia
	{
		#region Fields

		/// <summary> Allocated register media (calculated) </summary>
		private int iUsedRegisters;

		/// <summary> Allocated text media (calculated) </summary>
		private int iUsedTexts;

		/// <summary> Allocated DB media (calculated) </summary>
		private int iUsedDBs;

		/// <summary> Allocated Ram text media (calculated, minus user-specified text)</summary>
		private int iUsedRAMTexts;

		/// <summary> Allocated Ram DB media (calculated, minus user-specified DB)</summary>
		private int iUsedRAMDBs;

		/// <summary> Allocated timer media</summary>
		private int iUsedTimers;

		/// <summary> Allocated counter media</summary>
		private int iUsedCounters;

		/// <summary> Allocated volatile flag media (calculated) </summary>
		private int iUsedVolatileFlags;

		/// <summary> Allocation flag media (calculated) </summary>
		private int iUsedFlags;
		#endregion

		#region Constructors

		public AllocatedMedia()
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Retrieve media used by sasm
		/// </summary>
		public bool GetAllocatedMedia(string sSasmDLLDirectory, string sPCDFilePath)
		{
			SasmDllAccess.PCDAUTOSEG autoSeg;

			if ( !GetAutoSeg(sSasmDLLDirectory, sPCDFilePath, out autoSeg) )
				return false;

			UpdateUsedMedias(autoSeg);
			return true;
		}

		/// <summary>
		/// Retrieve media used by sasm
		/// </summary>
		private bool GetAutoSeg(string sDLLDirectory, string sPCDFilePath, out SasmDllAccess.PCDAUTOSEG autoSeg)
		{
			// Local attribute
			SasmDllAccess.PCDAUTOSEG psAutoSeg = new SasmDllAccess.PCDAUTOSEG();
			bool bResult = false;
			string sCurrentDirectory = "";

			// Get current directory
			try
			{
				sCurrentDirectory = Environment.CurrentDirectory;
			}
			catch ( Exception ex )
			{
				Trace.WriteLineIf(SA_Global.SasmAccessSwitch.TraceWarning, string.Format("Warning : unable to get current directory ('{0}').", ex.Message));
				autoSeg = psAutoSeg;
				return bResult;
			}

			try
			{
				// Change current directory to the dll path (dll dependancies)
				Environment.CurrentDirectory = sDLLDirectory;

				// Get autosegment
				int iSasmResult = SasmDllAccess.PCDGetAutoSeg(sPCDFilePath, ref psAutoSeg);
				if ( iSasmResult < 0 )
				{
					Trace.WriteLineIf(SA_Global.SasmAccessSwitch.TraceWarning,string.Format("Warning: unable to retrieve the Automatic allocation segments (function returns error number {0}').", GetErrorStringFromErrorCode(iSasmResult)));
				}
				else
				{
					autoSeg = psAutoSeg;
					bResult = true;
				}
			}
			catch ( Exception ex )
			{
				Trace.WriteLineIf(SA_Global.SasmAccessSwitch.TraceWarning,("Warning: unable to retrieve the Automatic allocation segments ('" + ex.Message + "')."));
			}
			finally
			{
				// Restore software execution directory
				Environment.CurrentDirectory = sCurrentDirectory;
			}

			autoSeg = psAutoSeg;
			return bResult;
		}



		/// <summary>
		/// Update used-media member of the class
		/// </summary>
		private void UpdateUsedMedias(SasmDllAccess.PCDAUTOSEG autoSeg)
		{
			for ( int i = 0; i < SasmDllAccess.iAUTOSEGRECORDSNUMBER ; ++i )
			{
				switch ( autoSeg.pdcAutoSeg[i].Type )
				{
					case SasmDllAccess.PCD_TTYPE:      // Timer
						iUsedTimers = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_CTYPE:      // Counter
						iUsedCounters = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_RTYPE:       // Register
						iUsedRegisters = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_TEXTTYPE:      // Text
						iUsedTexts = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_DBTYPE:      // DB
						iUsedDBs = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_VOLFTYPE:       // Flag
						iUsedVolatileFlags = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_XMEMTEXTTYPE:       // RAM text
						iUsedRAMTexts = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_XMEMDBTYPE:       // RAM DB
						iUsedRAMDBs = autoSeg.pdcAutoSeg[i].Used;
						break;

					case SasmDllAccess.PCD_FTYPE:       // Allocation flag
						iUsedFlags = autoSeg.pdcAutoSeg[i].Used;
						break;

				}
			}
		}

		/// <summary>
		/// Convert function error to a string message
		/// </summary>
		private static string GetErrorStringFromErrorCode(int iErrorCode)
		{
			switch ( iErrorCode )
			{
				case SasmDllAccess.iPCDSYM_CANTOPEN	   :   return "Can't open PCD file";
				case SasmDllAccess.iPCDSYM_BADFILE	   :   return "Invalid PCD file";
				case SasmDllAccess.iPCDSYM_RDERROR	   :   return "File read error (disk I/O error)";
				case SasmDllAccess.iPCDSYM_NOSYMBOLS	   :   return "No symbol data in .PCD file";
				case SasmDllAccess.iPCDSYM_NOTFOUND	   :   return "Symbol not found or end of symbols";
				case SasmDllAccess.iPCDSYM_BADSTHCS	   :   return "Bad checksum on Symbol Table Header";
				case SasmDllAccess.iPCDSYM_BADMLRCS	   :   return "Bad checksum on Module List Record";
				case SasmDllAccess.iPCDSYM_BADAASCS	   :   return "Bad checksum on Auto Allocation Segment";
				case SasmDllAccess.iPCDSYM_BADSYMCS	   :   return "Bad checksum on public/local symbol segment";
				case SasmDllAccess.iPCDSYM_OUTOFMEM   :   return "Out of memory, memory alloc failed";
				case SasmDllAccess.iPCDSYM_BADPARAM   :   return "Bad hPcdFile handle or invalid parameter";
				case SasmDllAccess.iPCDSYM_BADPCDVERS   :   return "Old PCD file version";
				case SasmDllAccess.iPCDSYM_BADEXTCS   :   return "Bad checksum on OBJ file external segment";
				default :   return "Error number not defined";
			}
		}
		#endregion

		#region Properties
		public int UsedRegisters
		{
			get
			{
				return iUsedRegisters;
			}
		}

		public int UsedTexts
		{
			get
			{
				return iUsedTexts;
			}
		}

		public int UsedDBs
		{
			get
			{
				return iUsedDBs;
			}
		}

		public int UsedRAMTexts
		{
			get
			{
				return iUsedRAMTexts;
			}
		}

		public int UsedRAMDBs
		{
			get
			{
				return iUsedRAMDBs;
			}
		}

		public int UsedTimers
		{
			get
			{
				return iUsedTimers;
			}
		}

		public int UsedCounters
		{
			get
			{
				return iUsedCounters;
			}
		}

		public int UsedVolatileFlags
		{
			get
			{
				return iUsedVolatileFlags;
			}
		}

		public int UsedFlags
		{
			get
			{
				return iUsedFlags;
			}
		}
		#endregion
	}
}
