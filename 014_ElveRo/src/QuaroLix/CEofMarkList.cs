using System.Collections.Generic;
using System.IO;
using ElveRo.BrariFen;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// List of end of file marks for a block
    /// </summary>
    [ComVisible(false)]
    public class CEofMarkList
    {
        private readonly uint m_eofMarkTableOffset;
        private List<CEofMark> m_eofMarkList;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset">offset of this EOF mark block</param>
        public CEofMarkList(uint offset)
        {
            m_eofMarkTableOffset = offset;
            m_eofMarkList = new List<CEofMark>();
            CBrariFen.Instance.TraceTrace(string.Format("CEofMarkList::CEofMarkList offset at {0:X4}\n", offset));
        }

		/// <summary>
		/// Return the list
		/// </summary>
        public List<CEofMark> EofMarkList { get { return m_eofMarkList; } }

		/// <summary>
		/// Return the offset for this EOF Mark block
		/// </summary>
        public uint EofMarkTableOffset { get { return m_eofMarkTableOffset; } }

		/// <summary>
		/// Dump this EOF Mark block to text wroter
		/// </summary>
		/// <param name="tw"></param>
		/// <param name="blockSize"></param>
        public void Dump(TextWriter tw, uint blockSize)
        {
            tw.WriteLine(string.Format("\nCEofMarkList at offset {0:X}", m_eofMarkTableOffset));
            foreach (var e in m_eofMarkList)
                if (e.Valid == E_VALIDITY.ENTRY_VALID)
                    e.Dump(tw, blockSize);
        }
    }
}
