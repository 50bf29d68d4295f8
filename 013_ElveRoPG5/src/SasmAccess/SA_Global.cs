namespace ElveRo.PG5.SasmAccess
{
	// global data used by sasm wrapper classes.
	public static class SA_Global
	{
		/// <summary>
		/// Pcd files extension.
		/// </summary>
		public const string sPCDFILEEXTENSION = ".pcd";
		/// <summary>
		/// PG5 Sasm DLL acces trace switch variable.
		/// </summary>
		public static System.Diagnostics.TraceSwitch SasmAccessSwitch = new System.Diagnostics.TraceSwitch("SasmAccessSwitch", "PG5 Sasm32.dll access trace switch");
	}
}
