using System;

namespace ElveRo.PG5.UDPTrace
{
	/// <summary>
	/// Provides TCP Port parsing and validation functions.
	/// </summary>
	public class IPPort
	{
		static int iMINPORT = 1025;
		static int iMAXPORT = 49151;

		public static int Parse(string sPort)
		{
			/// <summary>
			/// Parses TCP Port string and validates whether it's a valid port.
			/// Throws exception if not.
			/// </summary>
			try
			{
				int iThePort;
				iThePort = int.Parse(sPort);
				if ((iThePort < iMINPORT) || (iThePort > iMAXPORT))
				{
					throw new Exception("Port not valid");
				};
				return iThePort;
			}
			catch
			{
 				throw new Exception("Port not valid");
			}
		}
	}
}
