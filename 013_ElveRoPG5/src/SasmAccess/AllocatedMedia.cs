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
			for ( int i = 0; i < 22 ; ++i )
			{
				switch ( autoSeg.pdcAutoSeg[i].Type )
				{
					case 18:      // Timer
						iUsedTimers = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 19:      // Counter
						iUsedCounters = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 5:       // Register
						iUsedRegisters = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 14:      // Text
						iUsedTexts = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 17:      // DB
						iUsedDBs = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 0:       // Flag
						iUsedVolatileFlags = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 1:       // RAM text
						iUsedRAMTexts = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 2:       // RAM DB
						iUsedRAMDBs = autoSeg.pdcAutoSeg[i].Used;
						break;

					case 3:       // Allocation flag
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
				case -1	   :   return "Can't open PCD file";
				case -2	   :   return "Invalid PCD file";
				case -3	   :   return "File read error (disk I/O error)";
				case -4	   :   return "No symbol data in .PCD file";
				case -5	   :   return "Symbol not found or end of symbols";
				case -6	   :   return "Bad checksum on Symbol Table Header";
				case -7	   :   return "Bad checksum on Module List Record";
				case -8	   :   return "Bad checksum on Auto Allocation Segment";
				case -9	   :   return "Bad checksum on public/local symbol segment";
				case -10   :   return "Out of memory, memory alloc failed";
				case -11   :   return "Bad hPcdFile handle or invalid parameter";
				case -12   :   return "Old PCD file version";
				case -13   :   return "Bad checksum on OBJ file external segment";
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
