/*
 * Provides one shared TraceSwitch, IniTraceSwitch, for the ini handler's trace output.
 */
using System.Diagnostics;

namespace ElveRo.PG5.IniHandler
{
	public sealed class Ini_Global
	{
		public Ini_Global()
		{
		}

		public static TraceSwitch IniSwitch = new TraceSwitch("IniTraceSwitch","Ini handler trace switch");

	}
}
