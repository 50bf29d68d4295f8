/*
 * Gives the section and entry names used to read an S-Net configuration file, plus one shared
 * trace switch for the reader's trace output.
 */
using System.Diagnostics;
using System.Configuration;
using System.IO;


using ElveRo.PG5.Diagnostics;

namespace ElveRo.PG5.SNetConfigReading
{
	/// <summary>
	/// This class holds the section and entry names of an S-Net 
	/// Configuration file.
	/// </summary>
	/// 	
	public sealed class SNETCF_Global
	{
		/// <summary>
		/// Constructor - this class should only have static methods and data
		/// </summary>
		public SNETCF_Global()
		{
		
		}

		/// <summary>
		/// Static, so it is built once, the first time the class is used. Its level comes from the
		/// switch named SNetConfReaderSwitch in the application configuration file, and it stays
		/// off when that switch is absent.
		/// </summary>
		public static TraceSwitch SNetConfReaderSwitch
		   = new TraceSwitch( "SNetConfReaderSwitch", "SNet configuration reader trace switch");

		// constants defining the sections, settings, etc in the SNET configuration file
		public const string  sSECTION_NETWORK		= "Network";
		public const string  sSECTION_BUSSETTINGS	= "BusSettings";
		public const string  sSECTION_MASTER		= "Master";
		/// <summary>
		/// This is a composite format string. Pass it to string.Format with a slave index to get
		/// the section name, for example index 3 gives Slave3.
		/// </summary>
		public const string  sSECTION_SLAVE			= "Slave{0}";		 

		/// <summary>
		/// The Network section and the device entries both use the name Path. Which one is meant
		/// depends on the section being read.
		/// </summary>
		public const string  sENTRY_NET_PATH		= "Path";
		public const string  sENTRY_NET_NUMSLAVE	= "NumSlaves";
		
		/// <summary>
		/// These entries are read from the BusSettings section.
		/// </summary>
		public const string  sENTRY_BUS_PROFILE		= "Profile";
		public const string  sENTRY_BUS_BAUDRATE	= "BaudRate";
		public const string  sENTRY_BUS_SLOTTIME	= "SlotTime";
		public const string  sENTRY_BUS_MINTSDR		= "MinTsdr";
		public const string  sENTRY_BUS_MAXTSDR		= "MaxTsdr";
		public const string  sENTRY_BUS_QUIETTM		= "QuietTime";
		public const string  sENTRY_BUS_SETUPTM		= "SetupTime";
		public const string  sENTRY_BUS_GAP			= "GAP";
		public const string  sENTRY_BUS_HSA			= "HSA";
		public const string  sENTRY_BUS_RETRIES		= "Retries";
		public const string  sENTRY_BUS_DEFWATCHDOG	= "DefWatchDog";

		/// <summary>
		/// These device entries share their Path name with sENTRY_NET_PATH, so use the constant
		/// that matches the section being read.
		/// </summary>
		public const string  sENTRY_DVC_PATH		= "Path";
		public const string  sENTRY_DVC_ADDRESS		= "Address";
		public const string  sENTRY_DVC_NAME		= "Name";
		public const string  sENTRY_DVC_MODELNAME	= "ModelName";
		public const string  sENTRY_DVC_DEVFILE		= "DevFile";
		public const string  sENTRY_DVC_BMPFILE		= "BmpFile";
		public const string  sENTRY_DVC_ID			= "IdentNumber";
		public const string  sENTRY_DVC_WATCHDOG	= "Watchdog";
		public const string  sENTRY_DVC_NUMPLUGINS	= "NumPlugins";
	} //class SNETCF_Global	
} // namespace ElveRo.PG5.SNetConfigReading
