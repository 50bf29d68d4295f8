using System;
using System.Collections.Generic;
using System.IO;
using ElveRo.BrariFen;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// Collection of EOF Mark blocks
    /// </summary>
    [ComVisible(false)]
    public class CEofMarkTable
    {
        /// <summary>
        /// Constructor for EOF Mark table
        /// </summary>
        /// <param name="offset">EOF Mark table offset</param>
        /// <param name="blockSize"></param>
        public CEofMarkTable(uint offset, uint blockSize)
        {
            m_offset = offset;
            m_blockSize = blockSize;
            // number of markers in a table
            m_maxEntries = (int)blockSize / T_EOF_MARK.GetStructSize();
            m_eofMarkListOfLists = new List<CEofMarkList>();
            CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable::CEofMarkTable offset at {0:X4}\n", offset));
        }

		/// <summary>
		/// Return the list of EOF Mark lists
		/// </summary>
        public List<CEofMarkList> EofMarkListOfLists { get { return m_eofMarkListOfLists; } }

		/// <summary>
		/// Busy list
		/// </summary>
        public CBusyList BusyList { set { m_busyList = value; } }
		
		/// <summary>
		/// Table offset
		/// </summary>
		public uint Offset { get { return m_offset; } }
        /// <summary>
        /// Read in EOF Mark table
        /// </summary>
        /// <param name="fp">Read Stream</param>
        public void Read(FileStream fp)
        {
            // read the first eof mark table: offset in DirBlock
            CEofMarkList eofMarkList = new CEofMarkList(m_offset);
            m_eofMarkListOfLists.Add(eofMarkList);
            fp.Seek((long)m_offset, SeekOrigin.Begin);
            BinaryReader br = new BinaryReader(fp);
            CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:Read EofMarks at {0:X4}\n", m_offset));
            while (true)
            {
                int mnRead = m_maxEntries;
                while (mnRead-- > 0)
                {
                    var e = T_EOF_MARK.FromBinaryReaderBlock(br);
                    if (e.Valid == E_VALIDITY.ENTRY_NOT_WRITTEN)
                    {
                        return;
                    }
                    if (e.Valid == E_VALIDITY.ENTRY_VALID)
                    {
                        if (e.EntryType == E_ENTRY_TYPE.NEXT_BLOCK_ENTRY_TYPE)
                        {
                            // this is the next block
                            uint nextBlock = Utils.Swap_4(e.EOFMark);
                            eofMarkList.EofMarkList.Add(new CEofMark(e));
                            eofMarkList = new CEofMarkList(nextBlock);
                            m_eofMarkListOfLists.Add(eofMarkList);
                            fp.Seek((long)nextBlock, SeekOrigin.Begin);
                            CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:Read EofMarks at {0:X4}\n", nextBlock));
                            break;
                        }
                        else if (e.EntryType == E_ENTRY_TYPE.NONE)
                        {
                            CEofMark eofMark = new CEofMark(e);
                            eofMarkList.EofMarkList.Add(eofMark);
                        }
                    }
                }
                if (mnRead == -1)
                    throw new SdSfError("No valid end marker in T_EOF_MARK");
            }
        }

		/// <summary>
		/// Add an EOF Mark for a file
		/// </summary>
		/// <param name="fileEntry"></param>
		/// <param name="fileSize"></param>
		/// <param name="lastBlock"></param>
        public bool Add(uint fileEntry, int fileSize, ushort lastBlock)
        {
            T_EOF_MARK eofMark = new T_EOF_MARK();
            // mark before oldest spare block.
            // where lastblock = (filesize / blocksize), mark offset = lastblock*blocksize + sizeofLastBlock
            uint eofMarkValue = (uint)((lastBlock * m_blockSize) + (fileSize % m_blockSize));
            eofMark.EOFMark = Utils.Swap_4(eofMarkValue); 
            eofMark.FileEntry = Utils.Swap_4(fileEntry);
            eofMark.Valid = E_VALIDITY.ENTRY_VALID;
            eofMark.EntryType = E_ENTRY_TYPE.NONE;

            uint eofMarkTblOffset = 0;
            foreach (var marker in m_eofMarkListOfLists)
            {
                eofMarkTblOffset = marker.EofMarkTableOffset;
                // leave space at the end for the NEXT_BLOCK_ENTRY_TYPE marker; only the last block has no link
                if (marker.EofMarkList.Count < m_maxEntries - 1 && marker == m_eofMarkListOfLists[m_eofMarkListOfLists.Count - 1])
                {
                    var e = new CEofMark(eofMark);
                    CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:Add EOF Mark {0}\n", e.ToString(m_blockSize)));
                    marker.EofMarkList.Add(e);
                    return true;
                }
            }
            // need to get a new blocks for the eof mark. We do not use these blocks for allocation
            // we will always just get them from the end of the fs if we can.
            // we may need to expand the marker table file
            ushort next;
            uint newBlockNumber = m_busyList.Expand((ushort)(eofMarkTblOffset / m_blockSize), 1, out next);
            if (newBlockNumber == 0xffffu)
            {
                CBrariFen.Instance.TraceError("CEofMarkTable:Add Cannot allocate disk block\n");
                return false;
            }

            newBlockNumber *= m_blockSize;
            // set a marker to the next block in the current marker block
            var markEntry = new T_EOF_MARK();
            markEntry.EOFMark = Utils.Swap_4(newBlockNumber); 
            markEntry.EntryType = E_ENTRY_TYPE.NEXT_BLOCK_ENTRY_TYPE;
            markEntry.Valid = E_VALIDITY.ENTRY_VALID;
            m_eofMarkListOfLists[m_eofMarkListOfLists.Count -1].EofMarkList.Add(new CEofMark(markEntry));
            CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:Add Create new EofMarks block at {0:X4}\n", newBlockNumber));

            var newMarkerList = new CEofMarkList(newBlockNumber);
            var r = new CEofMark(eofMark);
            CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:Add EOF Mark {0}\n", r.ToString(m_blockSize)));
            newMarkerList.EofMarkList.Add(r);
            m_eofMarkListOfLists.Add(newMarkerList);
            return true;
        }

		/// <summary>
		/// Find Valid EOF Mark for a file
		/// </summary>
		/// <param name="fileEntry"></param>
		/// <param name="eofList"></param>
		/// <returns></returns>
        public CEofMark FindValid(uint fileEntry, out CEofMarkList eofList)
        {
            eofList = null;
            foreach (CEofMarkList p in m_eofMarkListOfLists)
            {
                foreach (CEofMark k in p.EofMarkList)
                {
                    if(k.FileEntry == fileEntry && k.Valid == E_VALIDITY.ENTRY_VALID)
                    {
                        CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:FindValid Found EOF Mark {0}\n", k.ToString(m_blockSize)));
                        eofList = p;
                        return k;
                    }
                }
            }
            return null;
        }

		/// <summary>
		/// Remove a elements EOF Mark.
		/// </summary>
		/// <param name="fileEntry"></param>
        public bool Remove(uint fileEntry)
        {
            CEofMarkList eofMarkList;
            CEofMark eofMark = FindValid(fileEntry, out eofMarkList);
            if (eofMark != null)
            {
                CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:Remove EOF Mark {0}\n", eofMark.ToString(m_blockSize)));
                eofMark.Valid = E_VALIDITY.ENTRY_CLEANED;
                return true;
            }
            return false;
        }

		/// <summary>
		/// Write this EOF Mark to a stream.
		/// </summary>
		/// <param name="wp">Write Stream</param>
        public bool Write(FileStream wp)
        {
            if (!wp.CanWrite)
                return false;
            BinaryWriter bw = new BinaryWriter(wp);
            foreach (CEofMarkList p in m_eofMarkListOfLists)
            {
                CBrariFen.Instance.TraceTrace(string.Format("CEofMarkTable:Write eofMarkTable at {0:X8}\n", p.EofMarkTableOffset));
                wp.Seek((long)p.EofMarkTableOffset, SeekOrigin.Begin);
                int n = 0;
                foreach (CEofMark q in p.EofMarkList)
                {
                    if (!q.Write(bw))
                        return false;
                    n++;
                }
                // fill up the rest of marker block after the write
                CEofMark empty = CEofMark.Empty();
                for ( ;n < m_maxEntries; n++)
                {
                    empty.Write(bw);
                }
            }
            return true;
        }

		/// <summary>
		/// Check if an entry has an EOF Mark
		/// </summary>
		/// <param name="entry"></param>
		/// <returns></returns>
        public bool IsUsedByFile(ushort entry)
        {
            foreach (CEofMarkList p in EofMarkListOfLists)
            {
                foreach (CEofMark q in p.EofMarkList)
                {
                    if (q.Valid == E_VALIDITY.ENTRY_VALID && q.GetLastBlockNumber(m_blockSize) == entry)
                        return true;
                }
            }
            return false;
        }

		/// <summary>
		/// Dump EOF Mark table to a text writer.
		/// </summary>
		/// <param name="tw"></param>
        public void Dump(TextWriter tw)
        {
            tw.WriteLine("\nCEofMarkTable elementSize 0x{0:X}", T_EOF_MARK.GetStructSize());
            foreach (CEofMarkList marker in m_eofMarkListOfLists)
                marker.Dump(tw, m_blockSize);
        }

        private List<CEofMarkList> m_eofMarkListOfLists;
        private readonly uint m_offset;
        private readonly uint m_blockSize;
        private readonly int m_maxEntries;
        private CBusyList m_busyList = null;

    }
}
