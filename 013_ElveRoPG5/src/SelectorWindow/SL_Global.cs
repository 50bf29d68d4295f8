using System.Diagnostics;

namespace ElveRo.PG5.SelectorWindow
{
	/// <summary>
	///		general declarations
	/// </summary>
	public sealed class SL_Global
	{
		public static TraceSwitch SelectorWindowSwitch = new TraceSwitch("SelectorWindowSwitch", "Selector window trace switch");

		// helptopic name for this component
		public const string sHELPTOPIC = "TPC_SelectorWindow";
	}
}
