/*
 * Writes an object graph to a file in SOAP format and reads it back, opening a new file stream on
 * each call and closing it in finally.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Net.Sockets;


namespace ElveRo.UDPTrace
{
	public sealed class Serializer
	{
		/// <summary>
		/// Replaces any existing file and blocks other access while writing; any failure is
		/// rethrown as a plain Exception that keeps only the original message.
		/// </summary>
		public static void Serialize(string sFileName, object objectToSerialize)
		{
			IFormatter formatter;
			Stream stream = null;

			try
			{
				formatter = new SoapFormatter();
	            stream = new FileStream(sFileName, FileMode.Create,FileAccess.Write, FileShare.None);

				formatter.Serialize(stream, objectToSerialize);
				stream.Close();
			}
			catch(Exception e)
			{
				throw new Exception("Serializer error: " + e.Message);
			}
			finally
			{
				// Closes the stream on the failure path; closing one already closed in try does no
				// harm.
				if (stream != null)
					stream.Close();
			}
		}

		/// <summary>
		/// Returns null rather than throwing when the file is missing or unreadable or holds no
		/// valid SOAP graph, so callers must check for null.
		/// </summary>
		public static object Deserialize(string sFileName)
		{
			IFormatter formatter;
			Stream stream = null;
			object objectToSerialize;

			try
			{
				formatter = new SoapFormatter();
				stream = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

				objectToSerialize = formatter.Deserialize(stream);
				stream.Close();
			}
			catch
			{
				objectToSerialize = null;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
			return objectToSerialize;
		}
	}
}
