/*
 * Turns a port string into an int, accepting only 1025 through 49151; non-numeric, null or
 * out-of-range input such as "80" all raise the same "Port not valid" exception.
 */
using System;

namespace ElveRo.UDPTrace
{
	public class IPPort
	{
		private static int iMINPORT = 1025;
		private static int iMAXPORT = 49151;
		public IPPort()
		{
		}
	    
		public static int Parse(string sPort)
		{
			try
			{
			    int iPort = Int32.Parse(sPort);
				if ( iPort < iMINPORT || iPort > iMAXPORT ) 
					throw new Exception("Port not valid");
				
				return iPort;
			}
			catch
			{
				throw new Exception("Port not valid");
			}
		}
	}
}
