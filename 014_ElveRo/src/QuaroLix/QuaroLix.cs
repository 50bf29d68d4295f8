/*
 * Models an on-disk file system held in a single image file and laid out in fixed-size blocks.
 * CEntryDef wraps one fixed-size file or directory entry at a known byte offset, and
 * CEntryDefsList groups the entries that share one block. CEntryDefsTable reads these blocks as a
 * chain joined by link entries, adds, removes and renames entries in memory, and writes them all
 * back with a terminating empty entry. CFile rebuilds a file's block chain from the shared busy
 * list and its last-block length from the EOF mark table, then copies those blocks out to a file
 * or stream, reporting progress after each block. The table's BusyList and EofMarkTable must be
 * assigned before Remove or Add needs them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;
using ElveRo.BrariFen;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// File type byte kept in each entry; CEntryDefsTable.Add only ever writes FS_FILE or FS_DIR,
    /// and Remove frees data blocks only for FS_FILE.
    /// </summary>
    [ComVisible( false )]
    public enum E_FS_FILE_TYPE : byte
    {
        FS_UFT      = 0,        // a deleted file
        FS_DIR,                 // directory
        FS_LINK,                // (not used)
        FS_FILE,                // a normal file
        FS_DAFFL,               // (not used)
        FS_DAF,                 // (not used)
        FS_ALIAS,               // (not used)
        FS_DADIR,               // (not used)
        FS_BAD_FILE_TYPE = 0x7F,    // not a valid filetype
    }

    /// <summary>
    /// Entry kind byte. Read keeps valid entries only when they are NONE (a file or directory) or
    /// NEXT_BLOCK_ENTRY_TYPE (a link whose EntryPos holds the byte address of the next entry
    /// block).
    /// </summary>
    [ComVisible( false )]
    public enum E_ENTRY_TYPE : byte
    {
        NONE                        = 0, // file type: none/file/directory
        FILENAME_AND_EOF_ENTRY_TYPE = 1,
        BUSY_LIST_ENTRY_TYPE        = 2, // file data blocks
        COMPRESS_ENTRY_TYPE_1       = 3, // (not used)
        NEXT_BLOCK_ENTRY_TYPE       = 4, // chained next entry table address
        COMPRESS_ENTRY_TYPE_2       = 5, // (not used)
        EMPTY                       = 255,     // unused end of list marker
    };

    /// <summary>
    /// Access bit flags, combined with OR; AccessTypeStr renders READ|WRITE (3) as "RW".
    /// </summary>
    [FlagsAttribute]
    [ComVisible( true ),
    Guid( "BA6EF8F5-AAE1-4f28-B6C4-253DA590C63C" )]
    public enum E_FS_ACCESS_TYPE : byte
    {
        NO_ACCESS = 0,
        READ      = 1,
        WRITE     = 2,
        EXEC      = 4
    }

    /// <summary>
    /// Group bit flags. Add accepts a value only if at most one bit is set, so an entry carries
    /// either no group or exactly one group.
    /// </summary>
    [FlagsAttribute]
    [ComVisible( true ),
    Guid( "79FD33D4-46E7-40b2-8D13-0E52EC61373B" )]
    public enum E_FS_GROUP_TYPE : byte
    {
        NO_GROUP = 0,
        PLCG     = 1, // PLC Control Group            0b0000_0001
        CONFG    = 2, // Configuration Group          0b0000_0010
        DOWNG    = 4, // Download Group               0b0000_0100
        WEBG     = 8, // Web Server Group             0b0000_1000
        USER1G   = 16, // User 1st Group               0b0001_0000
        USER2G   = 32, // User 2nd Group               0b0010_0000
        USER3G   = 64, // Reserved for the future      0b0100_0000
        USER4G   = 128 // Reserved for the future      0b1000_0000        
    }

    /// <summary>
    /// Busy list link values. setBlocks treats LAST as the end of a file's block chain.
    /// </summary>
    [ComVisible( false )]
    public enum E_BUSY_LST_STATUS : ushort
    {
        LAST = 16383,
        FREE = 32767,
    };

    /// <summary>
    /// Validity byte of an entry. ENTRY_NOT_WRITTEN is 0xFF, so erased space that is all 0xFF reads
    /// as the end of the entry table.
    /// </summary>
    [ComVisible( false )]
    public enum E_VALIDITY : byte
    {
        ENTRY_NOT_WRITTEN       = 255, // end of list marker
        ENTRY_VALID             = 1, // an entry in use
        ENTRY_CLEANED           = 0 // a deleted entry
    };

    /// <summary>
    /// Size limits used when encoding names; MAX_FILENAME_LEN is the byte length of an entry's
    /// FileName field.
    /// </summary>
    [ComVisible( false )]
    public enum E_MISC : uint
    {
        MAX_FILENAME_LEN          = 24,
        MAX_PATH_LEN              = 64,
        PATTERN_SIZE              = 64,
        RESERVED_SIZE_FOR_FSH_EXT = 64,
        INVALID_ENTRY             = 0xFFFFFFFF,
    };

    /// <summary>
    /// COM dual interface (callable through both IDispatch and the vtable) exposing whole-image
    /// operations on the file system to COM clients.
    /// </summary>
    [ComVisible( true ),
    Guid( "65966715-0400-47d3-9F31-53DFA7EDCB42" ),
    InterfaceType( ComInterfaceType.InterfaceIsDual )]
    public interface ICDirectoryTree
    {
        void Open( string filename );
        uint BlockSize { get; }
        uint Count { get; }
        ICFileInfoCollection Files { get; }
        string FsStatusReport();
        string SdSfFileName { get; }
        ICFileInfo Find( string sfFullPath );
        void Remove( string sfFullPath );
        void Extract( string sfDirectory, string sfFileName, string dstDir, bool bRecurse );
        void Add( string sfDirectory, string sfFileName, string srcPath, int flags, byte access, byte group );
        void Save();
        event ProgressEvent OnProgress;
        ICFileInfoCollection GetSubDirs( string sfFullDir, SubDirScanType scanType );
        void MkDir( string sfDirectory, string sfParent, byte access, byte group );
        void Rename( string sfOldPathName, string sfNewPathName, byte access, byte group );
        void SpaceInfo( out uint total, out uint used, out uint free );
        bool IsFile( string sfPathName );
        void Dump( TextWriter tw );
        void Backup( string backupFileName );
        void Restore( string backupFileName );
        void Format();
        bool IsFsOkToUse { get; }
    }

    /// <summary>
    /// COM dual interface describing a single file or directory entry to COM clients.
    /// </summary>
    [ComVisible( true ),
    Guid( "328D305A-3561-4a65-81CC-ED8F6A15E793" ),
    InterfaceType( ComInterfaceType.InterfaceIsDual )]
    public interface ICFileInfo
    {
        string Pathname { get; }
        bool IsFile { get; }
        bool IsWritable { get; }
        uint FileSize { get; }
        string FileAccessStr { get; }
        string GroupStr { get; }
        byte FileAccess { get; }
        byte FileGroup { get; }
        bool Extract( string path, string dest );
        bool Extract( Stream fp_writer );
        bool Remove();
        bool Rename( string newPath, byte fileAccess, byte fileGroup );
        string SplitPathname();
        string ToString();
        event ProgressEvent OnProgress;
    }

    /// <summary>
    /// COM-visible enumerable collection of file info objects that also reports its element count.
    /// </summary>
    [ComVisible( true ),
    Guid( "DD13E508-5E09-4e7e-9923-E19F59557AA7" ),
    InterfaceType( ComInterfaceType.InterfaceIsDual )]
    public interface ICFileInfoCollection : IEnumerable<ICFileInfo>
    {
        int Count { get; }
    }

    /// <summary>
    /// In-memory copy of one directory entry plus the byte offset in the image where it lives.
    /// Multi-byte fields are stored byte-swapped in the struct, and the getters swap them back to
    /// host order.
    /// </summary>
    [ComVisible( false )]
    public class CEntryDef
    {
        #region DataMembers
        /// <summary>
        /// Absolute byte offset of this entry in the image; Write seeks here before writing.
        /// </summary>
        private uint          m_fileEntryOffset;
        /// <summary>
        /// Raw entry as read from or written to disk; EntryPos and FirstDataBlock inside it stay in
        /// swapped byte order.
        /// </summary>
        private T_FILE_ENTRY  m_fileEntry;
        /// <summary>
        /// Size in bytes of one on-disk entry, used to find the slot that follows this one.
        /// </summary>
        private readonly int  m_elementSize = T_FILE_ENTRY.GetStructSize();
        #endregion DataMembers


        #region Constructors
        /// <summary>
        /// Takes the entry as already encoded, so the caller must supply swapped EntryPos and
        /// FirstDataBlock values.
        /// </summary>
        public CEntryDef( uint offset, T_FILE_ENTRY fileEntry )
        {
            m_fileEntryOffset = offset;
            m_fileEntry       = fileEntry;
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDef::CEntryDef offset at {0:X4}\n", offset ) );
        }
        /// <summary>
        /// Builds an entry with every byte set to 0xFF. Its Valid field is then ENTRY_NOT_WRITTEN,
        /// so writing it at offset marks the end of the table for CEntryDefsTable.Read.
        /// </summary>
        public static CEntryDef Empty( uint offset )
        {
            T_FILE_ENTRY fileEntry = new T_FILE_ENTRY();

            // Each field is filled with all ones so the written record matches erased storage.
            fileEntry.Dummy       = 0xFF;
            fileEntry.EntryPos    = 0xFFFFFFFF;
            fileEntry.EntryType   = E_ENTRY_TYPE.EMPTY;
            fileEntry.FileAccess  = ( E_FS_ACCESS_TYPE ) 0xFF;
            fileEntry.FileGroup   = E_FS_GROUP_TYPE.PLCG | E_FS_GROUP_TYPE.CONFG | E_FS_GROUP_TYPE.DOWNG | E_FS_GROUP_TYPE.WEBG | E_FS_GROUP_TYPE.USER1G | E_FS_GROUP_TYPE.USER2G | E_FS_GROUP_TYPE.USER3G | E_FS_GROUP_TYPE.USER4G;
            fileEntry.FileName    = new byte[(int)E_MISC.MAX_FILENAME_LEN];
            for( int i = 0; i < fileEntry.FileName.Length; i++ ) fileEntry.FileName[i] = 0xFF;
            fileEntry.FileType    = ( E_FS_FILE_TYPE ) 0xFF;
            fileEntry.FirstDataBlock = 0xFFFF;
            fileEntry.Valid       = E_VALIDITY.ENTRY_NOT_WRITTEN;

            return new CEntryDef( offset, fileEntry );
        }
        #endregion Constructors


        #region PublicProperties
        /// <summary>
        /// Absolute byte offset of this entry; CEntryDefsTable uses it as the entry's identity in
        /// Children, Remove and Rename.
        /// </summary>
        public uint                              FileEntryOffset      
        {
            get
            {
                return m_fileEntryOffset;
            }
        }
        /// <summary>
        /// Offset of the slot directly after this one. For example, an entry at 0x1000 with a
        /// 0x20-byte entry size gives 0x1020.
        /// </summary>
        public uint                              NextFileEntryOffset
        {
            get
            {
                return FileEntryOffset + ( uint ) m_elementSize;
            }
        }
        public E_FS_FILE_TYPE                    FileType
        {
            get
            {
                return m_fileEntry.FileType;
            }
        }
        /// <summary>
        /// For a file or directory this is the parent's entry offset, and for a link entry it is
        /// the next block's byte address, in host order in both cases.
        /// </summary>
        public uint                              EntryPos
        {
            get
            {
                return Utils.Swap_4( m_fileEntry.EntryPos );
            }
        }
        public E_ENTRY_TYPE                      EntryType
        {
            get
            {
                return m_fileEntry.EntryType;
            }
        }
        /// <summary>
        /// Name decoded from the fixed-length ASCII field.
        /// </summary>
        public string                            FileName
        {
            get
            {
                return Utils.AsciiByteArrayToString( m_fileEntry.FileName );
            }
        }
        public E_FS_ACCESS_TYPE                  AccessType
        {
            get
            {
                return m_fileEntry.FileAccess;
            }
        }
        public E_FS_GROUP_TYPE                   GroupType
        {
            get
            {
                return m_fileEntry.FileGroup;
            }
        }
        /// <summary>
        /// First data block number in host order, used as the head of the file's chain in the busy
        /// list.
        /// </summary>
        public ushort   FirstDataBlock
        {
            get
            {
                return Utils.Swap_2( m_fileEntry.FirstDataBlock );
            }
        }
        /// <summary>
        /// The setter lets Remove mark an entry ENTRY_CLEANED in memory; nothing reaches disk until
        /// Write runs.
        /// </summary>
        public E_VALIDITY                        Valid
        {
            get
            {
                return m_fileEntry.Valid; 
            }
            set { m_fileEntry.Valid = value; }

        }

        #endregion PublicProperties


        #region Methods
        /// <summary>
        /// Writes the raw entry at its own offset. Any exception is traced and reported as false,
        /// so CEntryDefsTable.Write can stop at the first failure.
        /// </summary>
        public bool Write( BinaryWriter bw )
        {
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDef:Write CEntryDef {0}\n", ToString() ) );
            try
            {
                // Seeking to the absolute offset lets entries from any block be written in any
                // order through one writer.
                bw.BaseStream.Seek( FileEntryOffset, SeekOrigin.Begin );
                T_FILE_ENTRY.ToBinaryWriterBlock( bw, m_fileEntry );
            }
            catch( Exception e )
            {
                CBrariFen.Instance.TraceError( string.Format( "CEntryDef:Write Error writing FileEntry {0:X} {1}\n", Utils.Swap_4( m_fileEntry.EntryPos ), Utils.AsciiByteArrayToString( m_fileEntry.FileName ) ) );
                CBrariFen.Instance.TraceError( string.Format( "{0}\n", e.Message ) );
                return false;
            }
            return true;
        }
        public void Dump( TextWriter tw )
        {
            tw.WriteLine( ToString() );
        }
        #endregion Methods


        #region StaticUtilities
        /// <summary>
        /// Builds the flag string in the fixed order R, W, X; NO_ACCESS yields an empty string and
        /// EXEC alone yields "X".
        /// </summary>
        public static string AccessTypeStr( E_FS_ACCESS_TYPE fileAccess )
        {
            string str = ( fileAccess & E_FS_ACCESS_TYPE.READ ) != 0 ? "R" : "";
            str += ( fileAccess & E_FS_ACCESS_TYPE.WRITE ) != 0 ? "W" : "";
            str += ( fileAccess & E_FS_ACCESS_TYPE.EXEC ) != 0 ? "X" : "";
            return str;
        }
        /// <summary>
        /// Uses the enum's flags formatting, so 3 gives "PLCG, CONFG" and 0 gives "NO_GROUP".
        /// </summary>
        public static string GroupStr( E_FS_GROUP_TYPE groupAccess )
        {
            return groupAccess.ToString();
        }
        /// <summary>
        /// Counts the set bits of the byte and accepts zero or one. For example, 0x08 passes while
        /// 0x03 has two bits set and fails.
        /// </summary>
        public static bool IsValidGroup( E_FS_GROUP_TYPE groupType )
        {
            int numBitsSet = 0;
            BitArray ba = new BitArray( new byte[] { ( byte ) groupType } );
            foreach( bool b in ba )
                if( b )
                    numBitsSet++;
            return numBitsSet <= 1;
        }
        /// <summary>
        /// Returns the 1-based position of the lowest set bit, or 0 for no bits. BitArray yields
        /// the least significant bit first, so for 8 the counter reaches 4 before the set bit stops
        /// the loop.
        /// </summary>
        public static int BitNumberSet( E_FS_GROUP_TYPE groupType )
        {
            // map, 1->1, 2->2, 4->3, 8->4 ...
            int bitsSet = 0;

            // Skipping the scan for zero keeps the result at 0 instead of 8.
            if( groupType > 0 )
            {
                BitArray ba = new BitArray( new byte[] { ( byte ) groupType } );

                foreach( bool b in ba )
                {
                    bitsSet++;
                    if( b )
                    {
                        break;
                    }
                }
            }
            return bitsSet;
        }
        #endregion StaticUtilities


        /// <summary>
        /// Trace form: file type, name, EntryPos (EP) and first data block (DB) in host order, and
        /// the entry offset (FE).
        /// </summary>
        override public string ToString()
        {
            return
                string.Format(
                "{0:X} {1:S} EP:{2:X8} DB:{3:X4} FE:{4:X4}",
                m_fileEntry.FileType,
                Utils.AsciiByteArrayToString( m_fileEntry.FileName ),
                Utils.Swap_4( m_fileEntry.EntryPos ),
                Utils.Swap_2( m_fileEntry.FirstDataBlock ),
                m_fileEntryOffset
                );
        }

        /// <summary>
        /// Changes the name, access and group in memory only. The access and group are stored even
        /// when the name is left unchanged.
        /// </summary>
        public void Rename( string name, E_FS_ACCESS_TYPE access, E_FS_GROUP_TYPE group )
        {
            // Keeps only the part after the last '\\' or '/' and uppercases it, so "dir/a.txt"
            // becomes "A.TXT". An empty name leaves the old name in place.
            if( name.Length > 0 ) m_fileEntry.FileName = Utils.StringToAsciiByteArray( name.Substring( name.LastIndexOfAny( new char[] { '\\', '/' } ) + 1 ).ToUpper(), (int)E_MISC.MAX_FILENAME_LEN );

            m_fileEntry.FileAccess = access;
            m_fileEntry.FileGroup = group;
        }
    }

    /// <summary>
    /// A list of entries describing files/dirs,
    /// rooted at a given offset.
    /// </summary>
    [ComVisible( false )]
    public class CEntryDefsList
    {
        #region DataMembers
        private uint                     m_fileEntryListOffset; // offset into SdSf file
        private List<CEntryDef>          m_fileEntryList;       // the list of single entries
        #endregion DataMembers


        #region Constructors
        /// <summary>
        /// Starts empty; CEntryDefsTable fills the list during Read or Add.
        /// </summary>
        public CEntryDefsList( uint offset )
        {
            m_fileEntryListOffset = offset;
            m_fileEntryList       = new List<CEntryDef>();
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsList::CEntryDefsList offset at {0:X4}\n", offset ) );
        }
        #endregion Constructors


        #region Properties
        /// <summary>
        /// List of entries in this list
        /// </summary>
        public List<CEntryDef> FileEntryList { get { return m_fileEntryList; } }

        /// <summary>
        /// The offset of this list structure into the SdSf File
        /// </summary>
        public uint FileEntryListOffset { get { return m_fileEntryListOffset; } }
        #endregion Properties


        #region Methods
        /// <summary>
        /// Lists only valid entries; cleaned entries and link entries are kept in the list but are
        /// skipped here unless the link is valid.
        /// </summary>
        public void Dump( TextWriter tw )
        {
            tw.WriteLine( string.Format( "\nCEntryDefsList at offset {0:X}", FileEntryListOffset ) );
            foreach( CEntryDef ed in FileEntryList )
                if( ed.Valid == E_VALIDITY.ENTRY_VALID )
                {
                    ed.Dump( tw );
                }
        }
        #endregion Methods
    }

    /// <summary>
    /// Holds the whole entry table as an ordered list of per-block lists. The first list starts at
    /// the table offset, and each later list starts at the address held in a link entry stored in
    /// the previous list.
    /// </summary>
    [ComVisible( false )]
    public class CEntryDefsTable
    {
        #region DataMembers
        private List<CEntryDefsList>          m_fileEntryListOfLists;
        private readonly uint                 m_offset;
        private readonly uint                 m_blockSize;
        /// <summary>
        /// Number of entries that fit in one block. Add stops placing file entries in a block one
        /// slot early so the final slot can hold a link.
        /// </summary>
        private readonly int                  m_maxEntries;
        /// <summary>
        /// Assigned by the owner after construction. Add uses it to allocate a new entry block, and
        /// Remove uses it to free a file's data blocks.
        /// </summary>
        private CBusyList                     m_busyList    = null;
        private CEofMarkTable                 m_eofMarkTable= null;
        #endregion DataMembers


        #region Constructors
        /// <summary>
        /// Does no I/O; Read must be called to load existing entries.
        /// </summary>
        public CEntryDefsTable( uint offset, uint blockSize )
        {
            m_offset              = offset;
            m_blockSize           = blockSize;
            m_fileEntryListOfLists= new List<CEntryDefsList>();
            // Integer division, so any leftover bytes at the end of a block are unused.
            m_maxEntries          = ( int ) blockSize / T_FILE_ENTRY.GetStructSize();
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable::CEntryDefsTable offset at {0:X4}\n", offset ) );
        }
        #endregion Constructors


        #region Properties
        public List<CEntryDefsList>  FileEntryListOfLists  { get { return m_fileEntryListOfLists; } }
        public CBusyList             BusyList              { get { return m_busyList; } set { m_busyList = value; } }
        public CEofMarkTable         EofMarkTable          { get { return m_eofMarkTable; } set { m_eofMarkTable = value; } }
        public uint                  Offset                { get { return m_offset; } }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Walks the table block by block from m_offset until it reads an entry marked
        /// ENTRY_NOT_WRITTEN. Every slot is read in sequence, and a valid link entry jumps to the
        /// block it names.
        /// </summary>
        public void Read( FileStream fp )
        {
            CEntryDefsList currentList = new CEntryDefsList( m_offset );
            m_fileEntryListOfLists.Add( currentList );
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Read entryDef at {0:X8}\n", m_offset ) );

            // The reader advances through consecutive entries from here, so each entry's offset is
            // just the stream position before it is read.
            fp.Seek( m_offset, SeekOrigin.Begin );
            BinaryReader br = new BinaryReader( fp );
            for( ; ; )
            {
                // Reset for each block, because a link entry starts a fresh block with its full
                // slot count.
                int numInBlock = ( int ) m_blockSize / T_FILE_ENTRY.GetStructSize();

                // The post-decrement leaves numInBlock at -1 only when every slot of the block was
                // read without hitting a terminator or a link.
                while( numInBlock-- > 0 )
                {
                    long offset = fp.Seek( 0, SeekOrigin.Current );
                    T_FILE_ENTRY te = T_FILE_ENTRY.FromBinaryReaderBlock( br );

                    // The first unwritten entry ends the whole table, including any later blocks.
                    if( te.Valid == E_VALIDITY.ENTRY_NOT_WRITTEN ) // end of the entries, filled with FF's
                        return;

                    // Cleaned entries stay in the list so that the last element's offset still
                    // marks the last used slot, which FindNextFree relies on.
                    if( te.Valid == E_VALIDITY.ENTRY_CLEANED ) // a removed entry keeps its slot in the block
                        currentList.FileEntryList.Add( new CEntryDef( ( uint ) offset, te ) );

                    if( te.Valid == E_VALIDITY.ENTRY_VALID )
                    {
                        // The link is kept in the current list so Write writes it back. Reading
                        // then continues with a new list at the linked address.
                        if( te.EntryType == E_ENTRY_TYPE.NEXT_BLOCK_ENTRY_TYPE )
                        {
                            CEntryDef ed = new CEntryDef( ( uint ) offset, te );
                            currentList.FileEntryList.Add( ed );

                            // The target address is stored byte-swapped, so it is swapped before
                            // being used as a seek offset.
                            uint listAddress = Utils.Swap_4( te.EntryPos );
                            currentList = new CEntryDefsList( listAddress );
                            m_fileEntryListOfLists.Add( currentList );
                            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Read entryDef at {0:X8}\n", listAddress ) );
                            fp.Seek( listAddress, SeekOrigin.Begin );
                            // Leaves the slot loop with numInBlock at 0 or more, so the check
                            // below does not throw.
                            break;
                        };
                        // Valid entries of any other type are not kept and are therefore not
                        // written back.
                        if( te.EntryType == E_ENTRY_TYPE.NONE )
                        {
                            CEntryDef ed = new CEntryDef( ( uint ) offset, te );
                            currentList.FileEntryList.Add( ed );
                        }
                    }
                }
                // A block filled with entries but lacking both an end marker and a link means the
                // table is not terminated.
                if( numInBlock == -1 )
                    throw new SdSfError( "No valid end marker in T_FILE_ENTRY" );
            }
        }
        /// <summary>
        /// Returns the slot right after the last kept entry of the list. isLast becomes true once
        /// the list holds m_maxEntries - 1 entries, which reserves the final slot for a link. With
        /// 16 slots, 15 entries make isLast true. The list must not be empty.
        /// </summary>
        public uint FindNextFree( CEntryDefsList entryList, out bool isLast )
        {
            isLast = true;
            CEntryDef ed = entryList.FileEntryList[entryList.FileEntryList.Count - 1];
            // Widened to ulong for the addition, then narrowed back to a uint offset.
            uint nextFreePos = ( uint ) ( ( ulong ) ed.FileEntryOffset + T_FILE_ENTRY.GetStructSize() );

            // For example, with 16 slots per block a list of 14 entries still accepts a file entry
            // at slot 15.
            if( entryList.FileEntryList.Count < m_maxEntries - 1 )
                isLast = false;

            return nextFreePos;
        }
        /// <summary>
        /// Appends a new file or directory entry under the parent entry offset and returns its
        /// offset through fileEntry. Slots freed by Remove are not reused, because each list only
        /// grows at its end. When every list is full, a new block is allocated and linked in.
        /// Returns false only if that allocation fails.
        /// </summary>
        public bool Add( uint parent, bool isFile, string name, ushort firstBlock, byte access, byte group, out uint fileEntry )
        {
            T_FILE_ENTRY fileEntryTemplate = new T_FILE_ENTRY();

            fileEntryTemplate.FileAccess = ( E_FS_ACCESS_TYPE ) access;
            fileEntryTemplate.FileType = isFile ? E_FS_FILE_TYPE.FS_FILE : E_FS_FILE_TYPE.FS_DIR;

            // An access byte with several group bits is not rejected; the group is replaced with
            // NO_GROUP.
            if( CEntryDef.IsValidGroup( ( E_FS_GROUP_TYPE ) group ) )
                fileEntryTemplate.FileGroup = ( E_FS_GROUP_TYPE ) group;
            else
                fileEntryTemplate.FileGroup = E_FS_GROUP_TYPE.NO_GROUP;

            // Names are stored uppercase and fitted to the fixed field length by the helper.
            fileEntryTemplate.FileName = Utils.StringToAsciiByteArray( name.ToUpper(), (int)E_MISC.MAX_FILENAME_LEN );
            // The parent offset and the first block are stored swapped, matching what the
            // CEntryDef getters undo.
            fileEntryTemplate.EntryPos = Utils.Swap_4( parent );
            fileEntryTemplate.FirstDataBlock = Utils.Swap_2( firstBlock );
            fileEntryTemplate.EntryType = E_ENTRY_TYPE.NONE;
            fileEntryTemplate.Valid = E_VALIDITY.ENTRY_VALID;

            // Only used as the result if the first list is empty; every other path overwrites it.
            fileEntry = Offset;
            uint lastEntryList = 0;
            foreach( CEntryDefsList entryList in m_fileEntryListOfLists )
            {
                lastEntryList = entryList.FileEntryListOffset;
                // An empty list, such as the first list of a fresh table, takes the entry at its
                // own starting offset.
                if( entryList.FileEntryList.Count == 0 )
                {
                    CEntryDef ed = new CEntryDef( entryList.FileEntryListOffset, fileEntryTemplate );
                    CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Add entrydef {0}\n", ed.ToString() ) );
                    entryList.FileEntryList.Add( ed );
                    return true; // first file
                }
                else
                {
                    bool lastEntry; // need to extend the entry list
                    // When this list is full, fileEntry still keeps the free slot of the last list
                    // checked. That slot becomes the link entry's position below.
                    fileEntry = FindNextFree( entryList, out lastEntry );
                    if( !lastEntry )
                    {
                        CEntryDef ed = new CEntryDef( fileEntry, fileEntryTemplate );
                        CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Add entrydef {0}\n", ed.ToString() ) );
                        entryList.FileEntryList.Add( ed );
                        return true; // success
                    }
                    // else try next list in list-of-lists
                }
            }
            // try to allocate a new entry table
            ushort listBlockNum = ( ushort ) ( lastEntryList / m_blockSize );  // the block in which the entry resides
            ushort nextBlock;
            // Expand is given the block that holds the last list and returns a block number.
            // 0xFFFF signals that no block was allocated. For example, a last list at 0x1000 with
            // 0x200-byte blocks gives block 8.
            uint newListAddress = m_busyList.Expand( listBlockNum, 1, out nextBlock ); // the address of the data in the file
            // Checked before scaling, because a block number multiplied by the block size could no
            // longer be compared with the failure value.
            if( newListAddress == 0xFFFF )
            {
                CBrariFen.Instance.TraceError( "CEntryDefsTable:Add Cannot allocate disk block\n" );
                return false;
            }
            // Converts the block number to a byte address; block 9 with 0x200-byte blocks gives
            // 0x1200.
            newListAddress *= m_blockSize;

            T_FILE_ENTRY linkTemplate = new T_FILE_ENTRY();

            linkTemplate.EntryType = E_ENTRY_TYPE.NEXT_BLOCK_ENTRY_TYPE;
            linkTemplate.EntryPos = Utils.Swap_4( newListAddress );
            linkTemplate.Valid = E_VALIDITY.ENTRY_VALID;

            // The link occupies the reserved final slot of the last list, pointing Read at the new
            // block. Its swapped EntryPos matches what Read swaps back.
            m_fileEntryListOfLists[m_fileEntryListOfLists.Count - 1].FileEntryList.Add( new CEntryDef( fileEntry, linkTemplate ) );
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Add new entryDef at {0:X8}\n", newListAddress ) );

            // start new list
            CEntryDefsList newEntryList = new CEntryDefsList( newListAddress );
            CEntryDef ed2 = new CEntryDef( newListAddress, fileEntryTemplate );
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Add entry {0}\n", ed2.ToString() ) );
            newEntryList.FileEntryList.Add( ed2 );
            m_fileEntryListOfLists.Add( newEntryList );
            // The new entry is the first entry of the new block, so its offset equals the block's
            // address.
            fileEntry = newListAddress;
            return true;
        }
        /// <summary>
        /// Marks the entry at fileEntry as cleaned. A directory with children is removed only when
        /// bDeleteChildren is set, in which case its children are removed depth first. Returns
        /// false if no valid entry is found at that offset or the directory is not empty.
        /// </summary>
        public bool Remove( uint fileEntry, bool bDeleteChildren )
        {
            CEntryDef ed = findValidEntry( fileEntry );
            if( ed != null )
            {
                // Children only changes each child's Valid flag and never adds or removes list
                // items, so the iteration stays usable while children are cleaned.
                if( bDeleteChildren && ed.FileType == E_FS_FILE_TYPE.FS_DIR )
                {
                    foreach( CEntryDef child in Children( fileEntry ) )
                    {
                        Remove( child.FileEntryOffset, bDeleteChildren );
                    }
                }
                // Any single valid child is enough to refuse, so the loop returns on its first
                // item.
                if( !bDeleteChildren && ed.FileType == E_FS_FILE_TYPE.FS_DIR )
                {
                    foreach( CEntryDef child in Children( fileEntry ) )
                    {
                        CBrariFen.Instance.TraceWarning( "CEntryDefsTable:Remove Directory not empty\n" );
                        return false;
                    }
                }
                // The entry keeps its slot, and Write still writes it out as a cleaned record.
                ed.Valid = E_VALIDITY.ENTRY_CLEANED;
                CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Remove entry {0}\n", ed.ToString() ) );
                // Only files give back data blocks and their EOF mark, so BusyList and
                // EofMarkTable must be set before a file is removed.
                if( ed.FileType == E_FS_FILE_TYPE.FS_FILE )
                {
                    BusyList.Remove( ed.FirstDataBlock );
                    EofMarkTable.Remove( fileEntry );
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Looks up the valid entry at fileEntry and renames it in memory. Returns false when none
        /// is found; Write must follow to persist the change.
        /// </summary>
        public bool Rename( uint fileEntry, string newName, byte newAccess, byte newGroup )
        {
            CEntryDef ed = findValidEntry( fileEntry );
            if( ed != null )
            {
                ed.Rename( newName, ( E_FS_ACCESS_TYPE ) newAccess, ( E_FS_GROUP_TYPE ) newGroup );
            }
            return ed != null;
        }
        /// <summary>
        /// Writes every kept entry, valid or cleaned, at its own offset, then one terminating empty
        /// entry. Returns false on a read-only stream or on the first entry that fails to write.
        /// </summary>
        public bool Write( FileStream wp )
        {
            if( !wp.CanWrite ) return false;

            BinaryWriter bw = new BinaryWriter( wp );
            // Ends up as the slot after the last entry of the last list, which is where the
            // terminator goes.
            uint offset = 0; // record the last offset into fp
            foreach( CEntryDefsList el in m_fileEntryListOfLists )
            {
                CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable:Write entrydefTable at {0:X8}\n", el.FileEntryListOffset ) );
                foreach( CEntryDef ed in el.FileEntryList )
                {
                    // Blocks that end with a link need no terminator of their own, so only the
                    // final offset matters.
                    offset = ed.NextFileEntryOffset;

                    if( !ed.Write( bw ) )
                        return false;

                }
            }
            // Without this record Read would not stop after the last entry. It would run on into
            // whatever bytes follow.
            CEntryDef emp = CEntryDef.Empty( offset ); // add an empty entry at the end of the current dump
            return emp.Write( bw );
        }
        /// <summary>
        /// Prints the entry size, then each list's offset and valid entries.
        /// </summary>
        public void Dump( TextWriter tw )
        {
            tw.WriteLine( "\nCEntryDefsTable elementSize 0x{0:X}", T_FILE_ENTRY.GetStructSize() );
            foreach( CEntryDefsList el in m_fileEntryListOfLists )
            {
                el.Dump( tw );
            }
        }
        #endregion Methods

        #region Iterators

        /// <summary>
        /// Lazily yields valid entries whose EntryPos equals parent, scanning every list in order.
        /// Each call rescans the whole table.
        /// </summary>
        public IEnumerable<CEntryDef> Children( uint parent )
        {
            CBrariFen.Instance.TraceTrace( string.Format( "CEntryDefsTable::Children EP 0x{0:X}\n", parent ) );
            foreach( CEntryDefsList el in m_fileEntryListOfLists )
            {
                foreach( CEntryDef ed in el.FileEntryList )
                {
                    if( ed.EntryPos == parent && ed.Valid == E_VALIDITY.ENTRY_VALID )
                    {
                        yield return ed;
                    }
                }
            }
        }

        #endregion Iterators
        #region PrivateMethods
        /// <summary>
        /// Linear search by entry offset that ignores cleaned entries, so a removed entry cannot be
        /// removed or renamed again.
        /// </summary>
        private CEntryDef findValidEntry( uint fileEntry )
        {
            foreach( CEntryDefsList el in m_fileEntryListOfLists )
            {
                foreach( CEntryDef ed in el.FileEntryList )
                {
                    if( ed.FileEntryOffset == fileEntry && ed.Valid == E_VALIDITY.ENTRY_VALID )
                    {
                        return ed;
                    }
                }
            }
            return null;
        }
        #endregion PrivateMethods
    }

    /// <summary>
    /// A file entry resolved to its ordered data block list and its last-block length, with methods
    /// to copy its contents out of the image.
    /// </summary>
    [ComVisible( false )]
    internal class CFile : CFileAndDirectory
    {
        /// <summary>
        /// Index 0 is the last block number and index 1 is the number of bytes used in the last
        /// block. Both stay zero if the EOF table has no mark for this entry.
        /// </summary>
        internal UInt16[]   m_eof;
        /// <summary>
        /// Data blocks in file order, following the busy list chain from the first block.
        /// </summary>
        internal List<UInt16> m_blocks;
        /// <summary>
        /// Returns a copy, so callers cannot change the block chain.
        /// </summary>
        public UInt16[]         Blocks { get { UInt16[] retval = new UInt16[m_blocks.Count]; m_blocks.CopyTo( retval, 0 ); return retval; } }
        public UInt16[]         Eof    { get { return m_eof; } }

        /// <summary>
        /// Both the EOF table and the busy list are read at construction, so they must already be
        /// loaded in the file system object.
        /// </summary>
        internal CFile( FileSys fs, string fname, byte type, byte access, byte group, uint position, uint parent, UInt16 firstBlock )
          : base( fs, fname, type, access, group, position, parent )
        {
            setEofMark();
            setBlocks( firstBlock );
        }

        override public string ToString()
        {
            return "F " + base.ToString();
        }


        /// <summary>
        /// Finds the EOF mark whose FileEntry equals this entry's offset. Only the first match is
        /// used.
        /// </summary>
        private void setEofMark()
        {
            m_eof = new UInt16[2];
            foreach( CEofMarkList eofList in m_fs.EofMarkTable.EofMarkListOfLists )
            {
                foreach( CEofMark e in eofList.EofMarkList )
                {
                    if( e.FileEntry == m_position )
                    {
                        m_eof[0] = e.GetLastBlockNumber( m_fs.BlockSize );
                        m_eof[1] = e.GetLastBlockSize( m_fs.BlockSize );
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each busy list slot holds the number of the next block. For example, first block 5 with
        /// BusyList[5] = 9 and BusyList[9] = LAST gives blocks [5, 9].
        /// </summary>
        private void setBlocks( UInt16 firstBlock )
        {
            m_blocks = new List<UInt16>();
            m_blocks.Add( firstBlock );
            UInt16 nextBlock = m_fs.BusyList[firstBlock];
            while( nextBlock != ( UInt16 ) E_BUSY_LST_STATUS.LAST )
            {
                // A link that points beyond the busy list means the chain is broken, so
                // construction fails instead of reading a bad block.
                if( nextBlock >= m_fs.BusyList.Size )
                {
                    string s = string.Format( "Block {0} is not linked correctly in busy list\n", firstBlock );
                    CBrariFen.Instance.TraceError( s );
                    throw new CError( s );
                }
                m_blocks.Add( nextBlock );
                nextBlock = m_fs.BusyList[nextBlock];
            }
        }

        /// <summary>
        /// Copies the file's blocks into a new file at destination, creating missing folders first.
        /// Returns false on open, create or copy errors. A user abort is rethrown as
        /// CUsrAbortException and leaves the partly written file behind.
        /// </summary>
        public bool Extract( string destination )
        {
            CBrariFen.Instance.TraceTrace( string.Format( "CFile:Extract {0} to {1}\n", ToString(), destination ) );

            bool success = true;
            FileStream fp_writer = null;
            FileStream fp_reader = m_fs.OpenReadStream();
            string destinationDir = Path.GetDirectoryName( destination );
            Exception err;
            string templ;

            if( fp_reader == null )
                return false;
            // A bare file name has no directory part, so nothing is created for it.
            if( !string.IsNullOrEmpty( destinationDir ) && !Directory.Exists( destinationDir ) )
            {
                try
                {
                    Directory.CreateDirectory( destinationDir );
                }
                catch( Exception e )
                {
                    err = e;
                    templ = string.Format( "Cannot create {0} : {1}\n", destinationDir, err.Message );
                    CBrariFen.Instance.TraceError( templ );
                    fp_reader.Close();
                    return false;
                }
            }

            try
            {
                fp_writer = File.Create( destination );
            }
            catch( Exception e )
            {
                err = e;
                templ = string.Format( "Cannot open {0} : {1}\n", destination, err.Message );
                CBrariFen.Instance.TraceError( templ );
                fp_reader.Close();
                return false;
            }
            try
            {
                int toCopy;
                byte[] buff = new byte[m_fs.BlockSize];
                int numBlock = 1;
                foreach( UInt16 block in m_blocks )
                {
                    // Blocks are told apart by value, so only a block equal to the final block
                    // number is cut to m_eof[1] bytes.
                    if( block != m_blocks[m_blocks.Count - 1] )
                        toCopy = ( int ) m_fs.BlockSize;		// copy whole block
                    else
                        toCopy = m_eof[1];		// trim to file length

                    // The byte position is the block number times the block size; block 9 with
                    // 0x200-byte blocks starts at 0x1200.
                    fp_reader.Seek( block * m_fs.BlockSize, SeekOrigin.Begin );
                    fp_reader.Read( buff, 0, toCopy );
                    fp_writer.Write( buff, 0, toCopy );

                    // update progress

                    int percentDone = ( int ) ( ( float ) numBlock / ( float ) m_blocks.Count * 100.0f );
                    // Counts from 1, so with 4 blocks the progress reports are 25, 50, 75 and 100.
                    numBlock++;
                    // A false return from the progress handler means the user cancelled, so both
                    // streams are closed before the abort is raised.
                    if( !FireProgress( string.Empty, destination, percentDone, ProgressOp.E_EXTRACT ) )
                    {
                        fp_reader.Close();
                        fp_writer.Close();
                        throw new CUsrAbortException( "Abort" );
                    }
                }
            }
            catch( CUsrAbortException )
            {
                // Rethrown so the general handler below does not turn a cancel into a plain false
                // result.
                throw;
            }
            catch( Exception e )
            {
                err = e;
                templ = string.Format( "Error while copying to {0} : {1}\n", destination, err.Message );
                CBrariFen.Instance.TraceError( templ );
                success = false;
            }
            // Reached after both success and copy errors, so the output is closed in both cases.
            fp_writer.Close();
            fp_reader.Close();
            return success;
        }

        /// <summary>
        /// Same block copy as the file version, but writes into a caller's stream. Only the image
        /// reader is closed on normal exit, so the caller still owns fp_writer.
        /// </summary>
        public bool Extract( Stream fp_writer )
        {
            CBrariFen.Instance.TraceTrace( string.Format( "CFile:Extract {0} to stream\n", ToString() ) );

            bool success = true;
            FileStream fp_reader = m_fs.OpenReadStream();
            int toCopy;
            byte[] buff;
            int numBlock;
            string templ;

            try
            {
                buff = new byte[m_fs.BlockSize];
                numBlock = 1;
                foreach( UInt16 block in m_blocks )
                {
                    if( block != m_blocks[m_blocks.Count - 1] )
                        toCopy = ( int ) m_fs.BlockSize;		// copy whole block
                    else
                        toCopy = m_eof[1];		// trim to file length

                    fp_reader.Seek( block * m_fs.BlockSize, SeekOrigin.Begin );
                    fp_reader.Read( buff, 0, toCopy );
                    fp_writer.Write( buff, 0, toCopy );

                    // update progress

                    int percentDone = ( int ) ( ( float ) numBlock / ( float ) m_blocks.Count * 100.0f );
                    numBlock++;
                    // "Stream" is passed as the progress destination because no file path exists
                    // here.
                    if( !FireProgress( string.Empty, "Stream", percentDone, ProgressOp.E_EXTRACT ) )
                    {
                        fp_reader.Close();
                        // On abort the caller's stream is closed as well as the reader.
                        fp_writer.Close();
                        throw new CUsrAbortException( "Stream extract aborted" );
                    }
                }
            }
            catch( CUsrAbortException )
            {
                throw;
            }
            catch( Exception e )
            {
                templ = string.Format( "Error while copying to stream {0}\n", e.Message );
                CBrariFen.Instance.TraceError( templ );
                success = false;
            }
            // The caller's stream is left open here, unlike on abort.
            fp_reader.Close();
            return success;
        }
    }

    /// <summary>
    /// Raised by Extract when the progress callback asks to stop, so callers can tell a cancel from
    /// a failed copy.
    /// </summary>
    [ComVisible( false )]
    public class CUsrAbortException : Exception
    {
        public CUsrAbortException( string message ) : base( message ) { }
    }
}
