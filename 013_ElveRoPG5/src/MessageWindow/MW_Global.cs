/*
 * Holds shared message window declarations: one static trace switch, column widths and column
 * header strings, a default view name and a help topic name.
 */
using System.Diagnostics;

namespace ElveRo.PG5.MessageWindow
{
	/// <summary>
	///		general declarations
	/// </summary>
	public sealed class MW_Global
	{
		/// <summary>
		/// Static and not readonly, so all code using this class shares one switch instance and any
		/// of it can replace it.
		/// </summary>
		public static TraceSwitch MessageWindowSwitch = new TraceSwitch("MessageWindowSwitch", "Message window trace switch");

		// constants
		public const int		 iWIDTH_IMPORTANCE	= 20;
		public const int		 iWIDTH_ERRORID		= 80;
		public const int		 iWIDTH_ITEM		= 150;
		public const int		 iWIDTH_MESSAGE		= 600;

		// strings
		public const string		 sMSG_IMPORTANCE	= "!";
		public const string		 sMSG_ERRORID		= "Code";
		public const string		 sMSG_ITEM			= "Item";
		public const string		 sMSG_MESSAGE		= "Message";

		// item names
		public const string		 sDEFAULTVIEW_NAME	= "Default_view";

		// helptopic name for this component
		public const string		sHELPTOPIC			= "TPC_MessageWindow";
	}
}
