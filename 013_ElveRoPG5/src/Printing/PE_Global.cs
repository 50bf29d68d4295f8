using System.Diagnostics;


namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// This structure stores constants and switch that are used in the PG5 module.
	/// </summary>
	public sealed class PE_Global
	{
		/// <summary>
		/// Trace switch for the Print engine
		/// </summary>
		public static TraceSwitch PrintEngineSwitch=new TraceSwitch("PrintEngineSwitch","Print engine trace switch");

		/// <summary>
		/// Stores the extension of the ini file
		/// </summary>
		public const string sINIFILE_EXTENSION=".saiaprint";

		/// <summary>
		/// Stores the name (without extension) of the Common.ini file
		/// </summary>
		private const string sCOMMON_INIFILE="Common";

		/// <summary>
		/// Stores the name (with extension) of the Common.ini file
		/// </summary>
		public static string CommonIniFileName
		{
			get{return sCOMMON_INIFILE+sINIFILE_EXTENSION;}
		}

        public PE_Global() {}

		/// <summary>
		/// Stores the default X position of the preview form
		/// </summary>
		public const int iPrintPreviewX=20;

		/// <summary>
		/// Stores the default Y position of the preview form
		/// </summary>
		public const int iPrintPreviewY=20;

		/// <summary>
		/// Stores the default width of the preview form
		/// </summary>
		public const int iPrintPreviewWidth=600;

		/// <summary>
		/// Stores the default height of the preview form
		/// </summary>
		public const int iPrintPreviewHeight=500;

		/// <summary>
		/// Stores the help topic for the page
		/// </summary>
		public const string sHELPTOPIC_PAGE="TPC_PrintSettingsPage";

		/// <summary>
		/// Stores the help topic for header and footer
		/// </summary>
		public const string sHELPTOPIC_HEADERFOOTER="TPC_PrintSettingsHeaderFooter";
	}
}
