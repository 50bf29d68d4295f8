/*
 * A frame of the serial S-Bus in data mode (010): after its leading frame sync byte FS (0xB5), an
 * FS inside the frame goes on the line as DLE (0xC5) 0x00 and a DLE as DLE 0x01, so FS only ever
 * starts a frame. The CRC covers the bytes as they go on the line, escapes included, which is how
 * the serial plug-in's dispatcher checks a frame it receives.
 */
using System.Collections.Generic;

namespace ElveRo.CALLAREL.SB_PluginUtils
{
    public class PlgTxDataModeBuffer : PlgTxBuffer
    {
        public const byte FS = 0xB5;
        public const byte DLE = 0xC5;
        /// <summary>
        /// The byte after DLE that stands for FS, and the one that stands for DLE.
        /// </summary>
        public const byte DLE_FS = 0x00;
        public const byte DLE_DLE = 0x01;

        public override void CRC()
        {
            byte[] line = GetBytes();
            ushort crc = PlgGlobals.SCCrcCalc(0, line, 0, line.Length);
            m_Bytes.Add((byte)(crc >> 8));
            m_Bytes.Add((byte)crc);
        }

        public override byte[] GetBytes()
        {
            return Escape(m_Bytes, 1, m_Bytes.Count - 1);
        }

        /// <summary>
        /// The bytes with FS and DLE escaped in the iCount bytes from iFrom on.
        /// </summary>
        public static byte[] Escape(List<byte> iBytes, int iFrom, int iCount)
        {
            List<byte> line = new List<byte>(iBytes.Count + 8);
            for (int i = 0; i < iBytes.Count; i++)
            {
                byte b = iBytes[i];
                if (i >= iFrom && i < iFrom + iCount && (b == FS || b == DLE))
                {
                    line.Add(DLE);
                    line.Add(b == FS ? DLE_FS : DLE_DLE);
                }
                else
                {
                    line.Add(b);
                }
            }
            return line.ToArray();
        }
    }

    /// <summary>
    /// The secure wrapper around a data-mode frame (010): FS, 0x10, the frame's length and a
    /// sequence number, then the frame as it is; the length and sequence bytes are escaped like
    /// data.
    /// </summary>
    public class PlgTxSecureDataModeBuffer : PlgTxBuffer
    {
        public override byte[] GetBytes()
        {
            return PlgTxDataModeBuffer.Escape(m_Bytes, 2, 2);
        }
    }
}
