using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using BrarifenProxy;

namespace ElveRo.QuaroLix
{
    using TYP_ADDLOC = System.UInt32;               // Position of an added control code of
                                                    // type code described below.
    using TYP_DEFINITION = System.UInt16;
    using TYP_FLASH = System.UInt32;
    using TYP_LENGTH = System.UInt16;
    using TYP_LISTLOC = System.UInt32;              // Position of an list descriptor
    using TYP_NEXTBLOCKOFFSET = System.UInt32;      // Offset of the next block
    using TYP_RESULT = System.UInt32;               // function return indicator
    using TYP_TYPECODE = System.UInt16;             // Type descriptor, specific to NT-FS
    using TYP_UNIT8 = System.Byte;                  // A single byte of 8 bits
    using TYP_UNIT16 = System.UInt16;
    using TYP_UNIT32 = System.UInt32;
    using TYP_SECTORAREA = System.Byte[];

    [Guid("53AD4296-3AC9-475c-9D42-36D8583580ED")]
    [ComVisible(true)]
    public delegate bool ProgressEvent(Object sender, ProgressEventArgs e);

    [Flags]
    [Guid("8FB34C99-9005-4107-A5A1-CD412DF85935")]
    [ComVisible(true)]
    public enum SubDirScanType
    {
        SD_DIRS = 1,                                // 1: Return array of dir paths
        SD_FILES = 2,                               // 2: Return array of file paths
        SD_RECURSE = 4                              // 4: Recurse target path

    };

    [Guid("08857D66-7CB7-4b88-8CC1-DF9BEBBC102C")]
    [ComVisible(true)]
    public enum ProgressOp
    {
        E_EXTRACT = 1,
        E_ADD = 2,
        E_DELETE = 3,
        E_LIST = 4,
        E_SET = 5,
        E_RANDOM = 6


    };

    [Guid("2B0304DB-417B-434c-BFCB-F9EFE0EBDEE8")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    // The IEnumerator interface is needed to allow a COM object to be used as a generic collection. 
    public interface ICFileInfoCollection1 : IEnumerator<ICFileInfo>
    {
        new Boolean MoveNext();
        new ICFileInfo Current { get; }
        new void Reset();
    }

    // Definition of location and blocklengths in a FAT entry
    [ComVisible(false)]
    public struct T_DEVICE_INFO
    {
        public TYP_FLASH FlashSize;
        public UInt32 SectorSize;
        public UInt32 NbrOfSectors;
        public UInt32 NbrOfBlocks;
        public UInt32 BlockSize;
    }

    [StructLayout(LayoutKind.Explicit), ComVisible(false)]
    public struct U_ADDLOC
    {
        [FieldOffset(0)]
        public TYP_ADDLOC EOFMarkLoc;
        [FieldOffset(0)]
        public TYP_NEXTBLOCKOFFSET NextBlockOffset;
        [FieldOffset(0)]
        public uint SectorErased;
    }

    [StructLayout(LayoutKind.Explicit), ComVisible(false)]
    public struct U_LISTLOC
    {
        [FieldOffset(0)]
        public TYP_LISTLOC FileEntryListLoc;
        [FieldOffset(0)]
        public TYP_LISTLOC BusyListLoc;
        [FieldOffset(0)]
        public UInt32 BlockRestored;
   }
}
