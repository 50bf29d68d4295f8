using System.IO;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// File system header at the start of a partition: pattern text, device geometry
    /// (big-endian) and the validity signature, followed on disk by 0xFF up to the block end.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct T_FS_HEADER_FORMAT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)E_MISC.PATTERN_SIZE)]
        public byte[] Pattern;
        public T_DEVICE_INFO DeviceInfo;
        public uint Valid1;

        public static ushort GetStructSize()
        {
            return (ushort)Marshal.SizeOf(typeof(T_FS_HEADER_FORMAT));
        }

        public static T_FS_HEADER_FORMAT FromBinaryReaderBlock(BinaryReader br)
        {
            T_FS_HEADER_FORMAT h = new T_FS_HEADER_FORMAT();
            h.Pattern = br.ReadBytes((int)E_MISC.PATTERN_SIZE);
            h.DeviceInfo.FlashSize = br.ReadUInt32();
            h.DeviceInfo.SectorSize = br.ReadUInt32();
            h.DeviceInfo.NbrOfSectors = br.ReadUInt32();
            h.DeviceInfo.NbrOfBlocks = br.ReadUInt32();
            h.DeviceInfo.BlockSize = br.ReadUInt32();
            h.Valid1 = br.ReadUInt32();
            return h;
        }

        public static void ToBinaryWriterBlock(BinaryWriter bw, T_FS_HEADER_FORMAT h)
        {
            bw.Write(Utils.AdjustArraySize(h.Pattern, (int)E_MISC.PATTERN_SIZE));
            bw.Write(h.DeviceInfo.FlashSize);
            bw.Write(h.DeviceInfo.SectorSize);
            bw.Write(h.DeviceInfo.NbrOfSectors);
            bw.Write(h.DeviceInfo.NbrOfBlocks);
            bw.Write(h.DeviceInfo.BlockSize);
            bw.Write(h.Valid1);
        }
    }

    /// <summary>
    /// Entry of the table after the header: where the busy list, or the file entry and
    /// EOF mark tables, lie (big-endian offsets).
    /// </summary>
    [ComVisible(false)]
    public struct T_ENTRY_DEFINITION
    {
        public E_VALIDITY Valid;
        public E_ENTRY_TYPE EntryType;
        public U_LISTLOC ListLoc;
        public U_ADDLOC AddLoc;

        public static ushort GetStructSize()
        {
            return 10;
        }

        public static T_ENTRY_DEFINITION FromBinaryReaderBlock(BinaryReader br)
        {
            T_ENTRY_DEFINITION e = new T_ENTRY_DEFINITION();
            e.Valid = (E_VALIDITY)br.ReadByte();
            e.EntryType = (E_ENTRY_TYPE)br.ReadByte();
            e.ListLoc.FileEntryListLoc = br.ReadUInt32();
            e.AddLoc.EOFMarkLoc = br.ReadUInt32();
            return e;
        }

        public static void ToBinaryWriterBlock(BinaryWriter bw, T_ENTRY_DEFINITION e)
        {
            bw.Write((byte)e.Valid);
            bw.Write((byte)e.EntryType);
            bw.Write(e.ListLoc.FileEntryListLoc);
            bw.Write(e.AddLoc.EOFMarkLoc);
        }
    }

    /// <summary>
    /// A file or directory entry: name, kind, rights, parent entry and first data block (big-endian).
    /// </summary>
    [ComVisible(false)]
    public struct T_FILE_ENTRY
    {
        public E_VALIDITY Valid;
        public E_ENTRY_TYPE EntryType;
        public E_FS_FILE_TYPE FileType;
        public E_FS_ACCESS_TYPE FileAccess;
        public E_FS_GROUP_TYPE FileGroup;
        public byte Dummy;
        public byte[] FileName;
        public uint EntryPos;
        public ushort FirstDataBlock;

        public static ushort GetStructSize()
        {
            return (ushort)(6 + E_MISC.MAX_FILENAME_LEN + 4 + 2);
        }

        public static T_FILE_ENTRY FromBinaryReaderBlock(BinaryReader br)
        {
            T_FILE_ENTRY e = new T_FILE_ENTRY();
            e.Valid = (E_VALIDITY)br.ReadByte();
            e.EntryType = (E_ENTRY_TYPE)br.ReadByte();
            e.FileType = (E_FS_FILE_TYPE)br.ReadByte();
            e.FileAccess = (E_FS_ACCESS_TYPE)br.ReadByte();
            e.FileGroup = (E_FS_GROUP_TYPE)br.ReadByte();
            e.Dummy = br.ReadByte();
            e.FileName = br.ReadBytes((int)E_MISC.MAX_FILENAME_LEN);
            e.EntryPos = br.ReadUInt32();
            e.FirstDataBlock = br.ReadUInt16();
            return e;
        }

        public static void ToBinaryWriterBlock(BinaryWriter bw, T_FILE_ENTRY e)
        {
            bw.Write((byte)e.Valid);
            bw.Write((byte)e.EntryType);
            bw.Write((byte)e.FileType);
            bw.Write((byte)e.FileAccess);
            bw.Write((byte)e.FileGroup);
            bw.Write(e.Dummy);
            bw.Write(Utils.AdjustArraySize(e.FileName, (int)E_MISC.MAX_FILENAME_LEN));
            bw.Write(e.EntryPos);
            bw.Write(e.FirstDataBlock);
        }
    }

    /// <summary>
    /// End of file mark: the file entry it belongs to and the byte offset where its data ends (big-endian).
    /// </summary>
    [ComVisible(false)]
    public struct T_EOF_MARK
    {
        public E_VALIDITY Valid;
        public E_ENTRY_TYPE EntryType;
        public uint FileEntry;
        public uint EOFMark;

        public static ushort GetStructSize()
        {
            return 10;
        }

        public static T_EOF_MARK FromBinaryReaderBlock(BinaryReader br)
        {
            T_EOF_MARK e = new T_EOF_MARK();
            e.Valid = (E_VALIDITY)br.ReadByte();
            e.EntryType = (E_ENTRY_TYPE)br.ReadByte();
            e.FileEntry = br.ReadUInt32();
            e.EOFMark = br.ReadUInt32();
            return e;
        }

        public static void ToBinaryWriterBlock(BinaryWriter bw, T_EOF_MARK e)
        {
            bw.Write((byte)e.Valid);
            bw.Write((byte)e.EntryType);
            bw.Write(e.FileEntry);
            bw.Write(e.EOFMark);
        }
    }
}
