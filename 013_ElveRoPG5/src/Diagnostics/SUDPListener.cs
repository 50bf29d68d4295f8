/*
 * Sends each trace message as one UDP datagram of ASCII text, prefixed with a timestamp, to a
 * single endpoint. The parameterless constructor targets loopback on port 6008. The string
 * constructor takes an address with an optional semicolon-separated port, and throws on anything
 * it cannot parse. Send is the only way out and is shared with the subclass. It returns without
 * sending once disposed, or when the client or endpoint is missing.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
	/// Trace listener sending timestamped messages as UDP datagrams.
	/// </summary>
	public class SUDPListener : TraceListener
	{
		// constants to define defauilt values
		private const string sDEFAULTIPADDRESS = "127.0.0.1";	
		private const int iDEFAULTPORT = 6008;
		
		// variables having section wide scope
		private bool bDisposed;
		private UdpClient udpClient;
		private IPEndPoint ipEndPoint;

		private static readonly char[] cSplitter = new char[] {';'};

		public SUDPListener()
		{
			// set default values
			try
			{
				// If either default cannot be built, the field is left null and Send drops every
				// message instead of failing.
				ipEndPoint = new IPEndPoint( IPAddress.Parse(sDEFAULTIPADDRESS), iDEFAULTPORT);
			}
			catch
			{
				ipEndPoint = null;
			}

			try
			{
				udpClient = new UdpClient();
			}
			catch
			{
				udpClient = null;
			}

			// yet to be disposed
			bDisposed = false;
		}

		// Output Traced Messages: <IP Address>;<Port> 
		// Will accept strings of the type:
		//  192.168.1.1 
		//  192.168.1.1;6008
		public SUDPListener(string sParameters) 
		{	
			// set up the client
			try
			{
				// If client creation fails, udpClient stays null and every later Send returns
				// without sending.
				udpClient = new UdpClient();
			}
			catch
			{
				udpClient = null;
			}

			// char array to split the data string
			char[] cSplitter = new char[] {';'};
	
			// split the string
			string[] sParams = sParameters.Split(cSplitter);

			// set up the endpoint using either just the IP address, or, IP address and port.
			if (sParams.Length == 1)
			{
				try
				{
					// An address with no port part uses the default port 6008.
					ipEndPoint = new IPEndPoint(IPAddress.Parse(sParams[0]), iDEFAULTPORT);
				}
				catch (Exception e)
				{
					ipEndPoint = null;
					if (udpClient != null)
						udpClient.Close();
					throw new Exception("UDP trace listener initialization error :" + e.Message);
				}
			} // if (sParams.Length == 1)
			else if (sParams.Length == 2)
			{
				try
				{
					// int.Parse accepts any integer here. IPEndPoint rejects ports outside 0 to
					// 65535, and that exception becomes the initialization error.
					ipEndPoint = new IPEndPoint(IPAddress.Parse(sParams[0]), int.Parse(sParams[1]));
				}
				catch (Exception e)
				{
					ipEndPoint = null;
					if (udpClient != null)
						udpClient.Close();
					throw new Exception("UDP trace listener initialization error :" + e.Message);
				}
			} // if (sParams.Length == 2)
			else
			{
				// Input with two or more semicolons, giving three or more parts, is rejected. A
				// single trailing semicolon gives two parts with an empty port, which int.Parse
				// rejects above.
				if (udpClient != null)
					udpClient.Close();
				throw new Exception("UDP trace listener initialization parameter not valid");
			} // if (sParams.Length == X) else ...

			// yet to be disposed
			bDisposed = false;
		} // end SUDPListener()

		/// <summary>
		/// Only the first call closes the client. Later calls do nothing, and any Send after
		/// disposal returns at once.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			lock (this)
			{
			if (!bDisposed)
			{
				bDisposed = true;
				if (udpClient != null)
				{
					udpClient.Close();
					udpClient = null;
				} // if (udpClient != null)
			} // if (!bDisposed)
			} // end lock
		} // end Dispose(bool disposing)

		public override void Write(string sMessage)
		{
			Send(Encoding.ASCII.GetBytes(DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + " : " + sMessage));
		} // end Write(string sMessage)

		public override void WriteLine(string sMessage)
		{
			Send(Encoding.ASCII.GetBytes(DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + " : " + sMessage + "\r\n"));
		} // end WriteLine(string sMessage)

		protected void Send(byte[] buffer)
		{
			// The lock serializes sends from several threads that share the one UdpClient.
			lock (this)
			{
				// Not allowed to send if we have previously been disposed
				if (bDisposed)
					return;

				// Not allowed to send if we don't have a client
				if (udpClient == null)
					return;

				// Not allowed to send if we don't have an endpoint
				if (ipEndPoint == null)
					return;

				try
				{
					udpClient.Send(buffer, buffer.Length, ipEndPoint);
				} // try
				catch (Exception e)
				{
					// A failed send is rethrown as a plain Exception carrying the original
					// message, so a trace call can throw back to the code that traced.
					throw new Exception("UDP trace listener, error on send: " + e.Message);
				} // catch
			} // end lock
		} // end Send(byte[] buffer)
	} // end class SUDPListener : TraceListener
} // namespace ElveRo.PG5.Diagnostics
