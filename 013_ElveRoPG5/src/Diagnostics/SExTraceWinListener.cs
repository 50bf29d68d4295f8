/*
 * Puts StackInfo's caller preamble before each message and passes the result to
 * STraceWinListener.Write. That base method adds the timestamp and indent in front, so the window
 * shows the indent, then the time, then the caller, then the text.
 */
using System.Text;
using System.Diagnostics;
using System.Net.Sockets;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
    ///			Class to send trace information to the S_Net Driver trace window.
    ///			Class overloads the STraceWinListener object to add a StackTrace information to the 
    ///			written message.
	/// </summary>
	public class SExTraceWinListener : STraceWinListener
	{
		public override void Write(string sTraceMessage)
		{
			StringBuilder sbTraceMessage = new StringBuilder(StackInfo.GetPreambleMessage() + sTraceMessage);
			base.Write(sbTraceMessage.ToString());
		} // Write( string trMessage )

		/// <summary>
		/// This calls this class's Write, so the preamble is added exactly once and the newline
		/// ends the message.
		/// </summary>
		public override void WriteLine(string sTraceMessage)
		{
			// Call the above Write function with the appropriate trace info.
			Write ( sTraceMessage + "\n" );
		}
	} // class SExTraceWinListener
} // namespace ElveRo.PG5.Diagnostics
