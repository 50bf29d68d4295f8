/*
 * Helpers shared by the S-Bus comm plug-ins (slave and master side): the CRC-16 of the S-Bus
 * frames (polynomial 0x1021, most significant bit first). A frame carries its CRC high byte first
 * at its end, so the CRC over a whole valid frame, CRC bytes included, is 0.
 */
namespace ElveRo.CALLAREL.SB_PluginUtils
{
    public class PlgGlobals
    {
        /// <summary>
        /// The CRC after one more byte.
        /// </summary>
        public static ushort SCCrc16(ushort iCrc, byte iByte)
        {
            int crc = iCrc ^ (iByte << 8);
            for (int i = 0; i < 8; i++)
            {
                crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1;
            }
            return (ushort)crc;
        }

        /// <summary>
        /// The CRC of iLength bytes of iBuffer from iOffset on, starting from iCrc.
        /// </summary>
        public static ushort SCCrcCalc(ushort iCrc, byte[] iBuffer, int iOffset, int iLength)
        {
            for (int i = iOffset; i < iOffset + iLength; i++)
            {
                iCrc = SCCrc16(iCrc, iBuffer[i]);
            }
            return iCrc;
        }
    }
}
