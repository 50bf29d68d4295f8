/*
 * Holds the tracer's address, port, capture, log file and buffer limit options as one serializable
 * object that the Serializer can save to and load from a SOAP file. The constructor fills each
 * field from the constants, and each property reads or writes its public field directly, with no
 * checks.
 */
using System;

namespace ElveRo.PG5.UDPTrace
{
	/// <summary>
	/// Settings for installed Tracer
	/// These are interface/UDP capture
	/// </summary>
	[Serializable()]public class TracerSettings
	{
		/// <summary>
		/// These defaults are used only by the constructor, and constants are not written to the
		/// serialized file.
		/// </summary>
		private const string sDEFAULT_IPADDRESS = "127.0.0.1";
		private const int	 iDEFAULT_PORT = 6008;
		private const bool 	 bCAPTUREATPROGRAMSTART = true;
		private const bool	 bDEFAULT_LOG_TO_FILE = false;
		private const string	 sDEFAULT_LOG_FILE_NAME = @"C:\tracelog.txt";
		private const bool   bDEFAULT_LIMIT_BUFFER_LENGTH = false;
		private const int    iDEFAULT_MAX_BUFFER_LENGTH = 10000;

		public string 	sIPAddress;
		public int 	iPort;
		public bool	bEnableCaptureAtStart;
		public bool	bLogToFile;
		public string	sLogFileName;
		public bool	bLimitBufferLength;
		public int	iMaxBufferLength; 
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public TracerSettings()
		{
			// A deserialized instance does not run this constructor, so its values come from the
			// file rather than from these defaults.
			sIPAddress 		   = sDEFAULT_IPADDRESS;
			iPort 	 		   = iDEFAULT_PORT;
			bEnableCaptureAtStart 	   = bCAPTUREATPROGRAMSTART;
			bLimitBufferLength	   = bDEFAULT_LIMIT_BUFFER_LENGTH;
			iMaxBufferLength	   = iDEFAULT_MAX_BUFFER_LENGTH;
			bLogToFile		   = bDEFAULT_LOG_TO_FILE;
			sLogFileName		   = sDEFAULT_LOG_FILE_NAME;
		}

		public string IPAddress 
		{
			get
			{
				return(sIPAddress);
			}
			set
			{
				sIPAddress=value;
			}
		}
		public int Port
		{
			get
			{
				return(iPort);
			}
			set
			{
				// There is no range check here, unlike IPPort.Parse, which accepts only 1025 to
				// 49151; the default 6008 lies inside that range.
				iPort=value;
			}
		}
		public bool EnableCaptureAtStart
		{
			get
			{
				return(bEnableCaptureAtStart);
			}
			set
			{
				bEnableCaptureAtStart= value;
			}
		}
		public bool LogToFile
		{
			get
			{
				return(bLogToFile);
			}
			set
			{
				bLogToFile=value;
			}
		}
		public string LogFileName
		{
			get
			{
				return(sLogFileName);
			}
			set
			{
				sLogFileName=value;
			}
		}
		public bool LimitBufferLength
		{
			get
			{
				return(bLimitBufferLength);
			}
			set
			{
				bLimitBufferLength=value;
			}
		}
		public int MaxBufferLength
		{
			get
			{
				return(iMaxBufferLength);
			}
			set
			{
				iMaxBufferLength=value;
			}
		}
			
	}
}
