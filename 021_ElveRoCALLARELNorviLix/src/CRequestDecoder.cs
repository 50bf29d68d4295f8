/*
 * Read a request's data from the start on, in the formats CRequestBuilder and CRequestBuilderEx
 * write: numbers big-endian; for CRequestDecoderEx arrays as element count (-1 for null) and
 * elements, strings as UTF-8 length and bytes. Reading past the end throws.
 */
using System;
using System.Net;
using System.Text;

using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.NorviLix
{
    public class CRequestDecoder
    {
        protected byte[] m_Data;
        protected int m_Index;

        public CRequestDecoder(IRequest iRequest)
        {
            m_Data = iRequest.Data;
            m_Index = 0;
        }

        protected void Check(int iCount)
        {
            if (iCount < 0 || m_Index + iCount > m_Data.Length)
            {
                throw new IndexOutOfRangeException("request data too short");
            }
        }

        public void pop(ref byte oValue)
        {
            Check(1);
            oValue = m_Data[m_Index++];
        }

        public void pop(ref short oValue)
        {
            Check(2);
            oValue = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_Data, m_Index));
            m_Index += 2;
        }

        public void pop(ref int oValue)
        {
            Check(4);
            oValue = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_Data, m_Index));
            m_Index += 4;
        }

        public void pop(ref byte[] oValues, int iOffset, int iCount)
        {
            Check(iCount);
            Array.Copy(m_Data, m_Index, oValues, iOffset, iCount);
            m_Index += iCount;
        }

        /// <summary>
        /// iCount bytes as an ASCII string (used by 006).
        /// </summary>
        public void pop(ref string oValue, int iCount)
        {
            Check(iCount);
            oValue = Encoding.ASCII.GetString(m_Data, m_Index, iCount);
            m_Index += iCount;
        }

        public void pop(ref int[] oValues, int iOffset, int iCount)
        {
            for (int i = iOffset; i < iOffset + iCount; i++)
            {
                pop(ref oValues[i]);
            }
        }
    }

    public class CRequestDecoderEx : CRequestDecoder
    {
        public CRequestDecoderEx(IRequest iRequest)
            : base(iRequest)
        {
        }

        public void pop(ref int[] oValues)
        {
            int count = 0;
            pop(ref count);
            oValues = count < 0 ? null : new int[count];
            if (oValues != null)
            {
                pop(ref oValues, 0, count);
            }
        }

        private void pop(ref string oValue)
        {
            int length = 0;
            pop(ref length);
            Check(length);
            oValue = Encoding.UTF8.GetString(m_Data, m_Index, length);
            m_Index += length;
        }

        public void pop(ref string[] oValues)
        {
            int count = 0;
            pop(ref count);
            oValues = count < 0 ? null : new string[count];
            for (int i = 0; i < count; i++)
            {
                pop(ref oValues[i]);
            }
        }
    }
}
