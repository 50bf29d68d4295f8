/*
 * Puts StackInfo's caller preamble before each message and passes it to SFileListener, which then
 * adds its timestamp. Each record therefore reads time, caller, message.
 */
namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
    ///			This class overloads the SFileListener class to add 
    ///			some stack trace information to the written trace records.
    /// </summary>
	public class SExFileListener : SFileListener
	{
		/// <summary>
		/// Takes the same semicolon-separated file, length and backup string as SFileListener.
		/// </summary>
		public SExFileListener( string sFileName ) 
			: base( sFileName )
		{}

		public override void Write( string sMessage )
		{
			base.Write( StackInfo.GetPreambleMessage() + sMessage );
		} // Write( string sMessage )

		public override void WriteLine( string sMessage )
		{
			base.WriteLine( StackInfo.GetPreambleMessage() + sMessage );
		}  // WriteLine( string sMessage )
	} // class SExFileListener
} // namespace ElveRo.PG5.Diagnostics
