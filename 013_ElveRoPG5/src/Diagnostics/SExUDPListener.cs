/*
 * Sends trace messages over UDP like SUDPListener, but puts the calling method's name and
 * parameters from StackInfo in place of the timestamp. It goes through the inherited Send, so the
 * same disposal and null checks apply.
 */
using System.Text;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
	/// UDP trace listener adding the calling method to each message.
	/// </summary>
	public class SExUDPListener : SUDPListener
	{
		/// <summary>
		/// The base parameterless constructor runs, so messages go to loopback on port 6008.
		/// </summary>
		public SExUDPListener()
		{
			// nothing to do but go to super's constructor
		}

		// Output Traced Messages: <IP Address>;<Port> 
		public SExUDPListener( string sParameters ) : base( sParameters )
		{}

			/// <summary>
			/// The datagram is built here instead of calling base.Write, so no timestamp is added.
			/// </summary>
			public override void Write(string sMessage)
		{
			// precede with method name is a stack trace
			string sPreamble = StackInfo.GetPreambleMessage() + sMessage;

			// this is the buffer to be sent
			byte[] buffer = Encoding.ASCII.GetBytes(sPreamble);

			// send the message
			Send(buffer);
		} // end Write(string sMessage)

		/// <summary>
		/// The newline is "\r\n", the same as in SUDPListener.WriteLine.
		/// </summary>
		public override void WriteLine(string sMessage)
		{	
			// precede with method name and add new line
			string sPreamble = StackInfo.GetPreambleMessage() + sMessage + "\r\n";;

			// this is the buffer to be sent
			byte[] buffer = Encoding.ASCII.GetBytes(sPreamble);

			// send the message
			Send(buffer);
		} // WriteLine( string sMessage )
	} // class SExUDPListener
} // namespace ElveRo.PG5.Diagnostics
