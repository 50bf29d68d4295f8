/*
 * Saves an object graph to a file as SOAP and loads it back, with each method opening and closing
 * its own stream. Saving raises any failure as an exception, while loading turns every failure
 * into null, so callers must test for null and cast the result.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;

namespace ElveRo.PG5.UDPTrace
{
  /// <summary>
  /// Class to serialize/deserialize an object via SOAP format
  /// </summary>
  public sealed class Serializer
  {
      public static void Serialize (
                              string sFileName,
                              Object objectToSerialize
                              )
      {
        /// <summary>
        /// Serialize an object to external file via SOAP
        /// </summary>

        SoapFormatter formatter = new SoapFormatter();
        Stream stream = null;

        try
        {
	            // Create replaces any existing file, and FileShare.None keeps other handles out
	            // until the stream is closed.
	            stream = new FileStream(sFileName,
		          FileMode.Create, FileAccess.Write, FileShare.None);
	            formatter.Serialize(stream, objectToSerialize);
		 } 
        catch (Exception e)
        {
	             // Callers get a plain Exception whose message is the inner message with this
	             // prefix.
	             throw new Exception("Serializer error: " + e.Message);
        }
        finally
        {
                  // The stream stays null when the FileStream constructor threw, so there is
                  // nothing to close.
                  if (stream != null)
                  {
                    stream.Close();
                  }
        }
      }	


      public static Object Deserialize(string sFileName)
      {
        /// <summary>
        /// Deserialize an object from an external file
        /// Returns null if not found/serialization error
        /// </summary>
        Stream stream = null;
        try
        {
                  SoapFormatter formatter = new SoapFormatter();

                  stream = new FileStream(sFileName,
                                                   FileMode.Open, 
                                                   FileAccess.Read, 
                                                   FileShare.Read);

                  // A missing file, a file that cannot be opened for reading, or content that
                  // cannot be read all end in the catch below.
                  return formatter.Deserialize(stream);
                }
                catch
                {
                  return null;
                }
                finally
                {
                  if (stream != null)
                  {
                    stream.Close();
                  }
                }
        }
  }	
}
