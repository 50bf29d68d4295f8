/*
 * Reads integers from a stream in big-endian order, most significant byte first, by overriding the
 * 16- and 32-bit reads of BinaryReader. All other reads keep the base behaviour. StreamLength
 * gives the length of the underlying stream as an int.
 */
using System.IO;

namespace ElveRo.PG5.DBxBinaryReaders
{
    public class DBxBinaryReader : BinaryReader
    {
        public DBxBinaryReader(Stream input) : base(input)
        {
        }

        public override ushort ReadUInt16()
        {
            // Takes the high byte first, then the low byte: bytes 0x12, 0x34 give 0x1234 (4660).
            // Past the end of the stream, BinaryReader.ReadByte throws EndOfStreamException. The
            // signed and 32-bit variants below build their values the same way.
            ushort iValue = (ushort)base.ReadByte();
            iValue <<= 8;
            iValue += (ushort)base.ReadByte();
            return iValue;
        }
        public override short ReadInt16()
        {
            short iValue = (short)base.ReadByte();
            iValue <<= 8;
            iValue += (short)base.ReadByte();
            return iValue;
        }
        public override uint ReadUInt32()
        {
            uint iValue = (uint)base.ReadByte();
            iValue <<= 8;
            iValue += (uint)base.ReadByte();
            iValue <<= 8;
            iValue += (uint)base.ReadByte();
            iValue <<= 8;
            iValue += (uint)base.ReadByte();
            return iValue;
        }
        public override int ReadInt32()
        {
            int iValue = (int)base.ReadByte();
            iValue <<= 8;
            iValue += (int)base.ReadByte();
            iValue <<= 8;
            iValue += (int)base.ReadByte();
            iValue <<= 8;
            iValue += (int)base.ReadByte();
            return iValue;
        }

        public int StreamLength
        {
            get { return (int)(base.BaseStream.Length); }
        }
    }
}
