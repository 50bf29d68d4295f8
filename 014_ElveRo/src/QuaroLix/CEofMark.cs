using System.IO;
using ElveRo.BrariFen;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
	/// <summary>
	/// Eof Mark.
	/// </summary>
    [ComVisible(false)]
	public class CEofMark
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="eofMark"></param>
		public CEofMark(T_EOF_MARK eofMark)
		{
			m_eofMark = eofMark;
		}

		/// <summary>
		/// Factory method for an empty Eof mark.
		/// </summary>
		/// <returns></returns>
        public static CEofMark Empty()
        {
            T_EOF_MARK eof = new T_EOF_MARK() { EntryType = E_ENTRY_TYPE.EMPTY, Valid = E_VALIDITY.ENTRY_NOT_WRITTEN, FileEntry = 0xffffffff, EOFMark = 0xffffffff };
            return new CEofMark(eof);
        }

		/// <summary>
		/// Validity of the EOF Mark.
		/// </summary>
		public E_VALIDITY Valid
		{
			get { return m_eofMark.Valid; }
			set { m_eofMark.Valid = value; }
		}
		/// <summary>
		/// The file entry this EOF Mark is for.
		/// </summary>
		public uint FileEntry
		{
			get { return Utils.Swap_4(m_eofMark.FileEntry); }
		}
		/// <summary>
		/// Get the block number of the last block.
		/// </summary>
		/// <param name="blockSize"></param>
		/// <returns></returns>
		public ushort GetLastBlockNumber(uint blockSize)
		{
			return (ushort)(Utils.Swap_4(m_eofMark.EOFMark) / blockSize);
		}
		
		/// <summary>
		/// Get the size of the last block.
		/// </summary>
		/// <param name="blockSize"></param>
		/// <returns></returns>
		public ushort GetLastBlockSize(uint blockSize)
		{
			return (ushort)(Utils.Swap_4(m_eofMark.EOFMark) % blockSize);
		}

		/// <summary>
		/// Set the Last block information, last block number and last block size.
		/// </summary>
		/// <param name="lastBlockNumber"></param>
		/// <param name="lastBlockSize"></param>
		/// <param name="blockSize"></param>
		public void SetLastBlock(ushort lastBlockNumber, ushort lastBlockSize, uint blockSize)
		{
			m_eofMark.EOFMark = Utils.Swap_4(lastBlockSize + (lastBlockNumber * blockSize));
		}

		/// <summary>
		/// Write the EOF Mark to stream writer.
		/// </summary>
		/// <param name="bw"></param>
		/// <returns></returns>
		public bool Write(BinaryWriter bw)
		{
			try
			{
				T_EOF_MARK.ToBinaryWriterBlock(bw, m_eofMark);
			}
			catch (System.Exception)
			{
				CBrariFen.Instance.TraceError("CEofMark:Write error writing EofMark\n");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Dump to a text writer.
		/// </summary>
		/// <param name="tw"></param>
		/// <param name="blockSize"></param>
		public void Dump(TextWriter tw, uint blockSize)
		{
			tw.WriteLine("EOF Mark " + ToString(blockSize));
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <param name="blockSize"></param>
		/// <returns></returns>
		public string ToString(uint blockSize)
		{
			return string.Format("FE:{0:X8} EM:{1:X4}:{2:X4}",
				FileEntry, GetLastBlockNumber(blockSize), GetLastBlockSize(blockSize));
		}

		private T_EOF_MARK m_eofMark;
	}
}
