/*
 * Writes timestamped trace messages as ASCII bytes to a FileStreamWithBackup, which is given a
 * maximum length and a backup count. The constructor takes a single semicolon-separated string
 * made of the file name, then an optional length and an optional backup count. If the stream
 * cannot be built the constructor throws, so no listener exists without a stream.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ElveRo.PG5.Diagnostics
{
	/// <summary>
	/// Trace listener writing timestamped messages to a size-limited file with backups.
	/// </summary>
	public class SFileListener : TraceListener
	{
		// Some private constants to hide some internals
		private const long lMAXFILELENGTH	= 10000;
		private const int  iBACKUPNUMBER	= 3;
		
		// Some private variables to hold some data
		private FileStreamWithBackup fstream;
		
		public SFileListener( string sParameters )
		{
			char[] cDelimiter = new char[] {';'};

			// Split Name of trace window into seperate parameters
			string[] sParams = sParameters.Split( cDelimiter );

			long lFileLength;
			int  iBackupNumber;

			try
			{
				// A missing or non-numeric part makes Convert throw, and the catch then picks the
				// default. For example, "trace.log;;5" gives length 10000 with 5 backups, and
				// "trace.log" alone gives 10000 and 3.
				lFileLength = Convert.ToInt64( sParams[ 1 ] );
			}
			catch
			{
				lFileLength = lMAXFILELENGTH;
			}

			try
			{
				iBackupNumber = Convert.ToInt32( sParams[ 2 ] );
			}
			catch
			{
				iBackupNumber = iBACKUPNUMBER;
			}

			try
			{	
				// Only the file name is required. If there is no usable name, the failure is
				// rethrown below.
				fstream = new FileStreamWithBackup( sParams[0], 
                                                    lFileLength, 
                                                    iBackupNumber,
                                                    FileMode.Create );
			}
			catch ( Exception e )
			{
				fstream = null;

				// The original exception is wrapped, keeping only its message text.
				throw new Exception( this.ToString() + 
                                     " intialization error: " + 
                                     e.Message );
			}
		} // SFileTraceListener( string sFileName )

		public override void Write( string sMessage )
		{
			// Both Write and WriteLine do nothing when there is no stream.
			if ( fstream == null )
				return;

			byte [] buffer = ConvertStringToByteArray( DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + " : " + sMessage );

			fstream.Write( buffer, 0, buffer.Length );
		}

		public override void WriteLine( string sMessage )
		{
			if ( fstream == null )
				return;

			byte [] buffer = ConvertStringToByteArray( DateTime.Now.ToString("dd/MM/yy HH:mm:ss") + " : " + sMessage + "\r\n" );

			fstream.Write( buffer, 0, buffer.Length );
		}
		
		public override void Flush()
		{
			if ( fstream != null )
				fstream.Flush();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && fstream != null )
			{
				fstream.Flush();
				fstream.Close();
				fstream = null;
			}
			base.Dispose( disposing );
		}

		private static byte[] ConvertStringToByteArray(string sStringToConvert)
		{
			// ASCII encoding turns every character above 127 into '?', so accented text in
			// messages is not kept.
			return new System.Text.ASCIIEncoding().GetBytes(sStringToConvert);
		} // ConvertStringToByteArray(...)
	} // class SFileListener
} // namespace ElveRo.PG5.Diagnostics
