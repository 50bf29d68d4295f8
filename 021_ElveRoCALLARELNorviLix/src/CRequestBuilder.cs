/*
 * Write a request's data. CRequestBuilder fills a data array of fixed size, given at construction,
 * that it puts into the request at once; CRequestBuilderEx grows as needed and puts its bytes into
 * the request at update(). Numbers are written big-endian; CRequestBuilderEx writes an array as its
 * element count (-1 for null) followed by the elements, a string as its UTF-8 length and bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.NorviLix
{
    public class CRequestBuilder
    {
        private IRequest m_Request;
        private byte[] m_Data;
        private int m_Index;

        public CRequestBuilder(IRequest iRequest, int iSize)
        {
            m_Request = iRequest;
            m_Data = new byte[iSize];
            m_Index = 0;
            m_Request.Data = m_Data;
        }

        public void push(byte iValue)
        {
            m_Data[m_Index++] = iValue;
        }

        public void push(short iValue)
        {
            push(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iValue)), 0, 2);
        }

        public void push(int iValue)
        {
            push(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iValue)), 0, 4);
        }

        public void push(byte[] iValues, int iOffset, int iCount)
        {
            // 006 PcdWebServer pushes no data as (null, 0, 0)
            if (iCount == 0)
                return;
            Array.Copy(iValues, iOffset, m_Data, m_Index, iCount);
            m_Index += iCount;
        }

        public void push(int[] iValues, int iOffset, int iCount)
        {
            for (int i = iOffset; i < iOffset + iCount; i++)
            {
                push(iValues[i]);
            }
        }

        /// <summary>
        /// Puts the data into the request again (for a request whose Data was replaced since).
        /// </summary>
        public void update()
        {
            m_Request.Data = m_Data;
        }
    }

    public class CRequestBuilderEx
    {
        private IRequest m_Request;
        private MemoryStream m_Stream = new MemoryStream();

        public CRequestBuilderEx(IRequest iRequest)
        {
            m_Request = iRequest;
        }

        private void Write(byte[] iBytes)
        {
            m_Stream.Write(iBytes, 0, iBytes.Length);
        }

        public void push(short iValue)
        {
            Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iValue)));
        }

        public void push(int iValue)
        {
            Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(iValue)));
        }

        public void push(int[] iValues)
        {
            push(iValues == null ? -1 : iValues.Length);
            if (iValues != null)
            {
                foreach (int value in iValues)
                {
                    push(value);
                }
            }
        }

        private void push(string iValue)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(iValue);
            push(bytes.Length);
            Write(bytes);
        }

        public void push(string[] iValues)
        {
            push(iValues == null ? -1 : iValues.Length);
            if (iValues != null)
            {
                foreach (string value in iValues)
                {
                    push(value);
                }
            }
        }

        /// <summary>
        /// Puts the bytes pushed so far into the request.
        /// </summary>
        public void update()
        {
            m_Request.Data = m_Stream.ToArray();
        }
    }
}
