/*
 * Saves and loads object graphs as SOAP-formatted files. Serialize overwrites the target and
 * rethrows failures; Deserialize swallows failures and returns null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Diagnostics;

namespace ElveRo.PG5.Serialization
{
	/// <summary>
	/// Summary description for Serializer.
	/// </summary>
	public sealed class Serializer
	{
		public static void Serialize(string sFileName,object objectToSerialize)
		{
			try
			{
				IFormatter formatter=new SoapFormatter();
				// FileMode.Create truncates any existing file, and FileShare.None keeps other
				// readers out while writing.
				using(Stream stream=new FileStream(sFileName,FileMode.Create,FileAccess.Write,FileShare.None))
				{
					formatter.Serialize(stream,objectToSerialize);
					stream.Close();
				}
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(SR_Global.SerializerSwitch.TraceError,string.Format("Error : Serialization failed ('{0}').",e.Message));
				// The new exception carries only the original message text, not the original
				// exception.
				throw new Exception("Serializer error: "+e.Message);
			}
		}

		public static object Deserialize(string sFileName)
		{
			object objectDeserialized;
			try
			{
				IFormatter formatter=new SoapFormatter();
				using(Stream stream=new FileStream(sFileName,FileMode.Open,FileAccess.Read,FileShare.Read))
				{
					objectDeserialized=formatter.Deserialize(stream);
					stream.Close();
				}
			}
			catch(Exception e)
			{
				Trace.WriteLineIf(SR_Global.SerializerSwitch.TraceError,string.Format("Error : Deserialization failed ('{0}').",e.Message));
				// A null result therefore stands for any failure: a missing file, an unreadable
				// file or a format error.
				objectDeserialized=null;
			}
			return objectDeserialized;
		}
	}
}
