/*
 * Writes trace text to a file through TextWriterTraceListener. Every Write and WriteLine call gets
 * a local-time prefix of day/month/two-digit year and 24-hour time.
 */
using System;
using System.Diagnostics;


namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
    ///			Class overloads the TextWriterTraceListener to add a datestamp 
    ///			and some formatting to the written message.
	///			General Lanverex class for handling the Trace.
	///			Inputs  - String describing the filename to be used and the message to be traced.
	///			Outputs - None
	///			Notes   - This call depends upon the System.Diagnostics and the 
	///	System.IO classes.
	/// </summary>
	public class STextListener : TextWriterTraceListener
	{
		public STextListener( string sFileName )
			: base( sFileName )
		{	}

		// Write to a text file with prefixed Date
		public override void Write( string sMessage )
		{
			// Each call gets its own stamp. A line built from three Write calls followed by a
			// WriteLine therefore carries four stamps.
			base.Write( DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + " : " + sMessage );
		}

		// Write to text file with prefixed Date
		public override void WriteLine( string sMessage )
		{
            base.WriteLine( DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + " : " + sMessage );
		}
	} //class STextListener
} //namespace ElveRo.PG5.Diagnostics
