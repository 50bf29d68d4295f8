/*
 * Sends each trace message to the window of class MfxTraceWindow via WM_COPYDATA, timestamped and
 * indented to the current Trace indent. The window is looked up again on every Write, so messages
 * sent while it is closed are dropped without error. WriteLine goes through Write, adding a
 * newline.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
	///		Class to send trace information to the S_Net Driver trace window.
	/// </summary>
	public class STraceWinListener : TraceListener
	{
		// S-Net driver specific dependancies
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern long SendMessage(int hwnd, int msg, int hwndFrom, ref COPYDATASTRUCT cd);

		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		private static extern int FindWindow(string classname, string text);

		[StructLayout(LayoutKind.Sequential)]
		private struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			[MarshalAs(UnmanagedType.LPStr)]
			public string lpData;
		}

		public override void Write(string sTraceMessage)
		{
			// The indent is Trace.IndentSize times Trace.IndentLevel spaces, placed before the
			// timestamp. For example, size 4 at level 2 gives 8 spaces.
			StringBuilder sbTraceMessage = new StringBuilder(DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + " : " + sTraceMessage);

			// Check if we are in an indented block, if so insert spaces.
			if(Trace.IndentLevel > 0)
				sbTraceMessage = sbTraceMessage.Insert(0, new string(' ', Trace.IndentSize * Trace.IndentLevel));

			// ID trace window
			int hTrcWin = FindWindow("MfxTraceWindow", null);

			// send trace data to Trace window
			if (hTrcWin != 0)
			{
				int WM_COPYDATA  = 0x4A;
				// This identifier goes into dwData so the receiving window can tell these messages
				// from other WM_COPYDATA traffic.
				int S_NET_TRACE1 = 0x6E697774;

				COPYDATASTRUCT cds = new COPYDATASTRUCT();
				cds.dwData = new IntPtr(S_NET_TRACE1);
				// cbData is the string's character length, with no terminating null counted.
				cds.cbData = sbTraceMessage.ToString().Length;
				cds.lpData = sbTraceMessage.ToString();
				// SendMessage waits until the trace window has handled the message, so a window
				// that stops responding also stalls the tracing thread.
				SendMessage(hTrcWin, WM_COPYDATA, 0, ref cds);
			} //if ( hTrcWin != 0 )
		} // Write( string trMessage )

		public override void WriteLine(string sTraceMessage)
		{
			// Call the above Write function with the appropriate trace info.
			Write ( sTraceMessage + "\n" );
		}
	} // class STraceWinListener
} // namespace ElveRo.PG5.Diagnostics
