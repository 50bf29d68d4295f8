/*
 * A request or answer as it travels between a client, the driver and its plug-ins. On the wire
 * (ToByteArray) it is a big-endian record: total length incl. this field (int), Command (ushort),
 * Flags (ulong), PcdConn, TransacionID, SBusAddress, RxCount (int each), then the data bytes.
 */
using System;
using System.Net;
using System.Text;

using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.NorviLix
{
    public class CRequest : IRequest
    {
        /// <summary>
        /// Bytes before the data in ToByteArray.
        /// </summary>
        public const int HEADER_SIZE = 4 + 2 + 8 + 4 + 4 + 4 + 4;

        private byte[] m_Data;
        private int m_RxCount;
        private int m_SBusAddress;
        private RequestFlags m_Flags;
        private RequestType m_Command;
        private int m_PcdConn;
        private int m_TransacionID;

        /// <summary>
        /// Reads one request from the start of a buffer made by ToByteArray; bytes after it are ignored.
        /// </summary>
        public CRequest(byte[] iBuffer)
        {
            int ndx = 0;
            int size = ReadInt(iBuffer, ref ndx);
            if (size < HEADER_SIZE || size > iBuffer.Length)
            {
                throw new ArgumentException("invalid request size " + size, "iBuffer");
            }
            m_Command = (RequestType)(ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(iBuffer, ndx));
            ndx += 2;
            m_Flags = (RequestFlags)(ulong)IPAddress.NetworkToHostOrder(BitConverter.ToInt64(iBuffer, ndx));
            ndx += 8;
            m_PcdConn = ReadInt(iBuffer, ref ndx);
            m_TransacionID = ReadInt(iBuffer, ref ndx);
            m_SBusAddress = ReadInt(iBuffer, ref ndx);
            m_RxCount = ReadInt(iBuffer, ref ndx);
            m_Data = new byte[size - HEADER_SIZE];
            Array.Copy(iBuffer, HEADER_SIZE, m_Data, 0, m_Data.Length);
        }

        /// <summary>
        /// A new request of the given kind for a connection.
        /// </summary>
        public CRequest(RequestType iCommand, int iPcdConn, RequestFlags iFlags, byte[] iData)
        {
            m_Command = iCommand;
            m_PcdConn = iPcdConn;
            m_Flags = iFlags;
            Data = iData;
        }

        /// <summary>
        /// A new request with no data yet (used by 006; a CRequestBuilder fills it).
        /// </summary>
        public CRequest(RequestType iCommand, int iPcdConn, RequestFlags iFlags)
            : this(iCommand, iPcdConn, iFlags, null)
        {
        }

        /// <summary>
        /// An answer to iRequest: same connection, transaction, station and flags.
        /// </summary>
        public CRequest(IRequest iRequest, RequestType iCommand, byte[] iData)
        {
            m_Command = iCommand;
            m_PcdConn = iRequest.PcdConn;
            m_TransacionID = iRequest.TransacionID;
            m_SBusAddress = iRequest.SBusAddress;
            m_Flags = iRequest.Flags;
            m_RxCount = iRequest.RxCount;
            Data = iData;
        }

        public CRequest(IRequest iRequest, RequestType iCommand)
            : this(iRequest, iCommand, null)
        {
        }

        private static int ReadInt(byte[] iBuffer, ref int ndx)
        {
            int value = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(iBuffer, ndx));
            ndx += 4;
            return value;
        }

        private static void Write(byte[] oBuffer, ref int ndx, byte[] iBytes)
        {
            Array.Copy(iBytes, 0, oBuffer, ndx, iBytes.Length);
            ndx += iBytes.Length;
        }

        #region IRequest

        /// <summary>
        /// Never null: setting null stores an empty array.
        /// </summary>
        public byte[] Data
        {
            get { return m_Data; }
            set { m_Data = value == null ? new byte[0] : value; }
        }

        public int RxCount
        {
            get { return m_RxCount; }
            set { m_RxCount = value; }
        }

        public int SBusAddress
        {
            get { return m_SBusAddress; }
            set { m_SBusAddress = value; }
        }

        public RequestFlags Flags
        {
            get { return m_Flags; }
            set { m_Flags = value; }
        }

        public RequestType Command
        {
            get { return m_Command; }
            set { m_Command = value; }
        }

        /// <summary>
        /// Length of ToByteArray.
        /// </summary>
        public int Size
        {
            get { return HEADER_SIZE + DataSize; }
        }

        public int DataSize
        {
            get { return m_Data.Length; }
        }

        public int PcdConn
        {
            get { return m_PcdConn; }
            set { m_PcdConn = value; }
        }

        public int TransacionID
        {
            get { return m_TransacionID; }
            set { m_TransacionID = value; }
        }

        public byte[] ToByteArray()
        {
            byte[] buffer = new byte[Size];
            int ndx = 0;
            Write(buffer, ref ndx, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Size)));
            Write(buffer, ref ndx, BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)m_Command)));
            Write(buffer, ref ndx, BitConverter.GetBytes(IPAddress.HostToNetworkOrder((long)m_Flags)));
            Write(buffer, ref ndx, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_PcdConn)));
            Write(buffer, ref ndx, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_TransacionID)));
            Write(buffer, ref ndx, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_SBusAddress)));
            Write(buffer, ref ndx, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_RxCount)));
            Write(buffer, ref ndx, m_Data);
            return buffer;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Command:{0} PcdConn:{1} TransactionID:{2} SBusAddress:{3} Flags:{4} Data:",
                            m_Command, m_PcdConn, m_TransacionID, m_SBusAddress, m_Flags);
            foreach (byte b in m_Data)
            {
                sb.AppendFormat(" {0:X2}", b);
            }
            return sb.ToString();
        }

        #endregion
    }
}
