/*
 * Collects the bytes of a frame to send; CRC() appends the CRC of everything pushed so far, high
 * byte first.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.CALLAREL.SB_PluginUtils
{
    public class PlgTxBuffer
    {
        protected List<byte> m_Bytes = new List<byte>();

        public void Push(byte iValue)
        {
            m_Bytes.Add(iValue);
        }

        public void Push(byte[] iValues)
        {
            m_Bytes.AddRange(iValues);
        }

        // used by 017: a number goes in as it is in memory; the callers put it into network
        // order first (Globals.SwapW, Globals.SwapDw)
        public void Push(ushort iValue)
        {
            m_Bytes.AddRange(BitConverter.GetBytes(iValue));
        }

        public void Push(uint iValue)
        {
            m_Bytes.AddRange(BitConverter.GetBytes(iValue));
        }

        public virtual void CRC()
        {
            ushort crc = GetCRC();
            m_Bytes.Add((byte)(crc >> 8));
            m_Bytes.Add((byte)crc);
        }

        public virtual byte[] GetBytes()
        {
            return m_Bytes.ToArray();
        }

        /// <summary>
        /// The CRC of the bytes pushed so far; 0 when they are a whole frame with its CRC (018).
        /// </summary>
        public ushort GetCRC()
        {
            byte[] bytes = m_Bytes.ToArray();
            return PlgGlobals.SCCrcCalc(0, bytes, 0, bytes.Length);
        }
    }
}
