/*
 * Carries a PcdException inside an error answer (DRV_ERSP) from the driver to a client:
 * ToByteArray writes the error code (big-endian int) and the function, message and detail texts
 * (each a big-endian length and UTF-8 bytes); Translate turns such data back into a PcdException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ElveRo.CALLAREL.NorviLix.Exceptions
{
    public class CExceptionData
    {
        public string m_Function;
        public ErrorCode m_ErrCode;
        public string m_Message;
        public string m_Detail;

        public CExceptionData(PcdException iException)
        {
            m_Function = iException.Function;
            m_ErrCode = iException.ErrorCode;
            m_Message = iException.Message;
            m_Detail = iException.Detail;
        }

        public CExceptionData(string iFunction, ErrorCode iErrorCode, string iMessage)
        {
            m_Function = iFunction;
            m_ErrCode = iErrorCode;
            m_Message = iMessage;
            m_Detail = "";
        }

        public byte[] ToByteArray()
        {
            MemoryStream stream = new MemoryStream();
            WriteInt(stream, (int)m_ErrCode);
            WriteString(stream, m_Function);
            WriteString(stream, m_Message);
            WriteString(stream, m_Detail);
            return stream.ToArray();
        }

        public static Exception Translate(byte[] iData)
        {
            int ndx = 0;
            ErrorCode code = (ErrorCode)ReadInt(iData, ref ndx);
            string function = ReadString(iData, ref ndx);
            string message = ReadString(iData, ref ndx);
            string detail = ReadString(iData, ref ndx);
            return new PcdException(function, code, message, detail);
        }

        private static void WriteInt(MemoryStream iStream, int iValue)
        {
            iStream.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iValue)), 0, 4);
        }

        private static void WriteString(MemoryStream iStream, string iValue)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(iValue == null ? "" : iValue);
            WriteInt(iStream, bytes.Length);
            iStream.Write(bytes, 0, bytes.Length);
        }

        private static int ReadInt(byte[] iData, ref int ndx)
        {
            int value = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(iData, ndx));
            ndx += 4;
            return value;
        }

        private static string ReadString(byte[] iData, ref int ndx)
        {
            int length = ReadInt(iData, ref ndx);
            string value = Encoding.UTF8.GetString(iData, ndx, length);
            ndx += length;
            return value;
        }
    }
}
