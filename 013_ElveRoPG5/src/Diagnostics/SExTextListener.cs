/*
 * Writes trace text to a file through TextWriterTraceListener. Each message is prefixed with the
 * name and parameter list of the method that issued the trace, as built by StackInfo.
 */
using System;
using System.Diagnostics;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
    ///			Class overloads the TextWriterTraceListener to add 
	///			StackTrace info to the written message.
	///			General Lanverex class for handling the Trace.
	///			Inputs  - String describing the filename to be used and the message to be traced.
	///			Outputs - None
	///			Notes   - This call depends upon the System.Diagnostics and the System.IO classes.
	/// </summary>
	public class SExTextListener : TextWriterTraceListener
	{
		public SExTextListener( string sFileName )
			: base( sFileName )
		{	}

		// Overload the appropriate functions to apply method name to the stack 
		public override void Write( string sMessage )
		{
			// Only the caller preamble is added here, with no timestamp. StackInfo skips every
			// frame whose type name ends in Listener, which includes this class.
			base.Write( StackInfo.GetPreambleMessage() + sMessage );
		}

		public override void WriteLine( string sMessage )
		{
			base.WriteLine( StackInfo.GetPreambleMessage() + sMessage );
		}
	} //class SExTextListener
} //namespace ElveRo.PG5.Diagnostics
