/*
 * The 8-byte header of an Ether-S-Bus frame: frame size, version, protocol and sequence number.
 * Serialize and Deserialize copy the fields as they are in memory; the callers put dwSize into
 * network order themselves, and a sequence number read from a request goes back unchanged. The
 * fields lie as in the frame, so Marshal.SizeOf gives the header's size (018).
 */
using System;
using System.Runtime.InteropServices;

using ElveRo.CALLAREL.NorviLix.Serialize;

namespace ElveRo.CALLAREL.SB_PluginUtils
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class PCDSocketHeader : CSerialize
    {
        public const int SIZE = 8;

        public uint dwSize;
        public byte Version;
        public byte Protocol;
        public ushort Sequence;

        public override int GetSize()
        {
            return SIZE;
        }

        public override byte[] Serialize()
        {
            byte[] buffer = new byte[SIZE];
            BitConverter.GetBytes(dwSize).CopyTo(buffer, 0);
            buffer[4] = Version;
            buffer[5] = Protocol;
            BitConverter.GetBytes(Sequence).CopyTo(buffer, 6);
            return buffer;
        }

        public override void Deserialize(byte[] buffer)
        {
            dwSize = BitConverter.ToUInt32(buffer, 0);
            Version = buffer[4];
            Protocol = buffer[5];
            Sequence = BitConverter.ToUInt16(buffer, 6);
        }
    }
}
