using System;
using System.Collections.Generic;
using System.IO;
using ElveRo.BrariFen;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// The busy list. An array of ushort, that is indexed by block number.
    /// Each entry points to the next block number belonging to this file.
    /// </summary>
    [ComVisible(false)]
    public class CBusyList
    {
        /// <summary>Busy list value of a free block</summary>
        public const ushort FreeEntry = (ushort)E_BUSY_LST_STATUS.FREE;
        /// <summary>Busy list value of the last block of a chain</summary>
        public const ushort BusyEntry = (ushort)E_BUSY_LST_STATUS.LAST;

        private uint m_busylistOffset;
        private ushort[] m_busylistArray;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="offset">Offset of the busy list on disk</param>
        /// <param name="size">Size of the busy list</param>
        public CBusyList(uint offset, int size)
        {
            m_busylistOffset = offset;
            m_busylistArray = new ushort[size];
        }

		/// <summary>
		/// indexer
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
        public ushort this[int index]
        {
            get { return m_busylistArray[index]; }
            set { m_busylistArray[index] = value; }
        }
				
		/// <summary>
		/// Busy list array
		/// </summary>
		public ushort[] BusylistArray { get { return m_busylistArray; } }

		/// <summary>
		/// number of free fat entries
		/// </summary>
        public ushort FreeSpace
        {
            get
            {
                return (ushort)Array.FindAll<ushort>(m_busylistArray, delegate(ushort i) { return i == FreeEntry; }).Length;
            }
        }

		/// <summary>
		/// Offset of the busy list
		/// </summary>
        public uint Offset { get { return m_busylistOffset; } set { m_busylistOffset = value; } }

		/// <summary>
		/// Busy list size
		/// </summary>
        public int Size { get { return m_busylistArray.Length; } }

        /// <summary>
        /// Get the list of block numbers for this file
        /// </summary>
        /// <param name="start">start block</param>
        /// <returns>list</returns>
        public ushort[] List(ushort start)
        {
            var l = new List<ushort>();
            if (start == FreeEntry || start == BusyEntry)
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:List Invalid block number {0:X4}\n", start));
                return l.ToArray();
            }
            do
            {
                if (!IsInRange(start) || l.Count >= m_busylistArray.Length)
                {
                    CBrariFen.Instance.TraceError(string.Format("CBusyList:List Invalid chain at block {0:X4}\n", start));
                    return l.ToArray();
                }
                l.Add(start);
                start = m_busylistArray[start];
            } while (start != BusyEntry);
            return l.ToArray();
        }

        /// <summary>
        /// Remove a block from the busy list
        /// </summary>
        /// <param name="start">start block</param>
        public bool Remove(ushort start)
        {
            if (start == FreeEntry || start == BusyEntry)
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:Remove Invalid block number {0:X4}\n", start));
                return false;
            }
            else
            {
                CBrariFen.Instance.TraceTrace(string.Format("CBusyList:Remove {0:X4} from BusyList\n", start));
                ushort next = start;
                int steps = 0;
                do
                {
                    if (!IsInRange(next) || steps++ >= m_busylistArray.Length)
                    {
                        CBrariFen.Instance.TraceError(string.Format("CBusyList:Remove Invalid chain at block {0:X4}\n", next));
                        return false;
                    }
                    ushort temp = m_busylistArray[next];
                    m_busylistArray[next] = FreeEntry;
                    next = temp;
                } while (next != BusyEntry);
                return true;
            }
        }

        /// <summary>
        /// Insert a chain of blocks
        /// </summary>
        /// <param name="count">length of the chain</param>
        /// <param name="lastBlock">returns the last block number in the chain</param>
        /// <returns>first block number in the chain</returns>
        public ushort Insert(int count, out ushort lastBlock)
        {
            ushort first = 0xffff;
            lastBlock = 0xffff;
            int realCount = count;
            if (count == 0 || count > FreeSpace)
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:Insert no room for {0} blocks free={1}\n", realCount, FreeSpace));
                return first;
            }
            ushort index = 0;
            ushort f = 0;
            ushort[] listCopy = (ushort[])m_busylistArray.Clone();
            for (; index < m_busylistArray.Length; index++)
            {
                if (m_busylistArray[index] == FreeEntry)
                {
                    if (first == 0xffff)
                    {
                        first = index;
                    }
                    else
                    {
                        m_busylistArray[f] = index;
                    }
                    if (--count == 0)
                    {
                        m_busylistArray[index] = BusyEntry;
                        lastBlock = index;
                        CBrariFen.Instance.TraceTrace(string.Format("CBusyList:Insert {0} from {1} to {2} free={3}\n",
                            realCount, first, lastBlock, FreeSpace));
                        return first;
                    }
                    f = index;
                }
            }
            if (count > 0)
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:Insert no free blocks\n"));
                m_busylistArray = listCopy;
                first = 0xffff;
            }
            return first;
        }

        /// <summary>
        /// Expand a chain
        /// </summary>
        /// <param name="start">starting block of the existing chain</param>
        /// <param name="count">number of additional block required</param>
        /// <param name="lastBlock">last block of the resulting chain</param>
        /// <returns>number of the first of the additional blocks</returns>
        public ushort Expand(ushort start, int count, out ushort lastBlock)
        {
            if (start == FreeEntry || start == BusyEntry)
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:Expand Invalid block number {0:X4}\n", start));
                lastBlock = 0xffff;
                return 0xffff;
            }
            int steps = 0;
            while (true)
            {
                if (!IsInRange(start) || steps++ >= m_busylistArray.Length)
                {
                    CBrariFen.Instance.TraceError(string.Format("CBusyList:Expand Invalid chain at block {0:X4}\n", start));
                    lastBlock = 0xffff;
                    return 0xffff;
                }
                if (m_busylistArray[start] == BusyEntry)
                    break;
                start = m_busylistArray[start];
            }
            ushort first = Insert(count, out lastBlock);
            if (first != 0xffff)
            {
                m_busylistArray[start] = first;
            }
            return first;
        }

        /// <summary>
        /// Read a busy list
        /// </summary>
        /// <param name="fp">Read stream</param>
        public void Read(FileStream fp)
        {
            fp.Seek((long)m_busylistOffset, SeekOrigin.Begin);
            BinaryReader br = new BinaryReader(fp);
            for (int index = 0; index < m_busylistArray.Length; index++)
                m_busylistArray[index] = Utils.Swap_2((ushort)br.ReadInt16());
            CBrariFen.Instance.TraceTrace(string.Format("CBusyList:Read busyList at {0:X4}\n", m_busylistOffset));
        }

        /// <summary>
        /// Write a busy list
        /// </summary>
        /// <param name="fp">Write stream</param>
        public bool Write(FileStream fp)
        {
            try
            {
                fp.Seek((long)m_busylistOffset, SeekOrigin.Begin);
                BinaryWriter bw = new BinaryWriter(fp);
                for (int index = 0; index < m_busylistArray.Length; index++)
                    bw.Write(Utils.Swap_2(m_busylistArray[index]));
            }
            catch (Exception)
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:Write Error writing busyList\n"));
                return false;
            }
            CBrariFen.Instance.TraceTrace(string.Format("CBusyList:Write Rewritten busyList at {0:X4}\n", m_busylistOffset));
            return true;
        }

		/// <summary>
		/// Get the block that points to this 
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
        public ushort GetPrevious(ushort number)
        {
            int i = Array.FindIndex<ushort>(m_busylistArray, (ushort x) => number == x);
            return (ushort)i;
        }

		/// <summary>
		/// Get the next block in a chain
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		public ushort GetNext(ushort number)
        {
            if (number == FreeEntry || number == BusyEntry)
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:GetNext Invalid block number {0:X4}\n", number));
                return 0xffff;
            }
            if (!IsInRange(number))
            {
                CBrariFen.Instance.TraceError(string.Format("CBusyList:GetNext Invalid block number {0:X4}\n", number));
                return 0xffff;
            }
            return m_busylistArray[number];
        }

        private bool IsInRange(ushort number)
        {
            return number < m_busylistArray.Length;
        }
		
		/// <summary>
		/// Check if this is a block is free
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
        public bool IsFree(ushort number)
        {
            return m_busylistArray[number] == FreeEntry;
        }
		
		/// <summary>
		/// Check if the block if the last block of a chain
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
        public bool IsLast(ushort number)
        {
            return m_busylistArray[number] == BusyEntry;
        }

		/// <summary>
		/// Dump to text writer
		/// </summary>
		/// <param name="tw"></param>
        public void Dump(TextWriter tw)
        {
            tw.Write(string.Format("\nCBusyList at offset {0:X} size {1:X}", m_busylistOffset, m_busylistArray.Length * 2));
            int n = 0;
            foreach (ushort x in m_busylistArray)
            {
                if (n % 16 == 0)
                    tw.Write(string.Format("\n{0:X4} :", n));
                else if (n % 8 == 0 && n > 0)
                    tw.Write(string.Format(" -"));
                tw.Write(string.Format(" {0:X4}", x));
                n++;
            }
            tw.WriteLine("\n");
        }

		/// <summary>
		/// Free all blocks in the busy list, return to factory defaults.
		/// </summary>
		public void FreeAll()
		{
			//set all to free
			for(int n = 0; n < m_busylistArray.Length; n++)
				m_busylistArray[n] = FreeEntry;
		}
    }
}
