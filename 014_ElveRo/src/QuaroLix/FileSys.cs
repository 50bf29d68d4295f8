/*
 * Reads, checks, rewrites and formats a flash file system image held in one file. Header slots sit
 * at the file's four quarter points. Open accepts the first slot whose Valid1 is 0xBB11BB11 and
 * leaves m_fp open just past it. readEntryDef must then follow: it reads the entry table that
 * shares that header's block and loads the busy list, EOF-mark table and entry-definition table.
 * checkHeaders audits all four slots against those tables and sets the lock that IsFsOkToUse
 * reports. ReWrite and Format write state back through m_fp.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using ElveRo.BrariFen;

namespace ElveRo.QuaroLix
{
	[ComVisible(false)]
	public class FileSys
	{
		/// <summary>
		/// Byte offset of the slot Open accepted. readEntryDef uses it to find the end of that
		/// header's block.
		/// </summary>
		private uint m_headerOffset = 0;
		private string m_pattern = String.Empty;
		private uint m_signature = 0;
		private uint m_signature2 = 0;
		private string m_fileName;
		private uint m_nbrOfBlocks;
		private uint m_blockSize;
		/// <summary>
		/// Entry count and leftover byte count of the entry table, set by readEntryDef and
		/// checkHeaders and shown by Dump.
		/// </summary>
		private int m_fileEntries;
		private int m_padding;
		/// <summary>
		/// One stream shared by the read and write paths. Open leaves it open for readEntryDef, and
		/// OpenWriteStream closes any earlier stream before replacing it.
		/// </summary>
		private FileStream m_fp;
		private CBusyList m_busyList;
		private CEofMarkTable m_eofMarkTable;
		private CEntryDefsTable m_entryDefsTable;
		private FileInfo m_fileInfo;
		private uint m_entryDefSizeInBytes;
		private T_FS_HEADER_FORMAT m_hdr;
		/// <summary>
		/// Set by checkHeaders on any problem it cannot fix; IsFsOkToUse reports its inverse.
		/// </summary>
		private bool m_lockFs = false;
		private bool m_saveBusyListAfterFix = false;
		/// <summary>
		/// Expected pattern bytes. checkHeaders compares them with the Pattern of every slot whose
		/// Valid1 is not the valid signature.
		/// </summary>
		private readonly string m_refPattern = "File System for FLASH Version 1.30\r\nDefault Name is xFLASH:\r\n  \0";

		public string FileSysName
		{
			get { return m_fileName; }
		}

		public uint BlockSize
		{
			get { return m_blockSize; }
		}

		public uint NbrOfBlocks
		{
			get { return m_nbrOfBlocks; }
		}

		public CBusyList BusyList
		{
			get { return m_busyList; }
		}

		public CEofMarkTable EofMarkTable
		{
			get { return m_eofMarkTable; }
		}

		public CEntryDefsTable EntryDefsTable
		{
			get { return m_entryDefsTable; }
		}

		public System.IO.FileInfo Info
		{
			get { return m_fileInfo; }
		}

		public string Pattern
		{
			get { return m_pattern; }
		}
		public uint HeaderOffset
		{
			get { return m_headerOffset; }
		}
		public uint[] Signatures
		{
			get { return new uint[]{m_signature, m_signature2}; }
		}
		public bool IsFsOkToUse
		{
			get { return!m_lockFs; }
		}
		/// <summary>
		/// Opens a separate read stream that the caller owns. Returns null for an unset name or on
		/// any open failure, instead of throwing.
		/// </summary>
		public FileStream OpenReadStream()
		{
			if (m_fileName == null || m_fileName == "")
				return null;

			try
			{
				return File.OpenRead(m_fileName);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// File.OpenWrite does not truncate, so table and header writes overwrite bytes in place
		/// and the file keeps its length.
		/// </summary>
		public FileStream OpenWriteStream(out Exception exept)
		{
			exept = null;

			// Only one stream is held in m_fp, so an earlier one is closed before it is replaced.
			if (m_fp != null)
			{
				CBrariFen.Instance.TraceTrace(
					string.Format("FileSys:OpenWriteStream Close {0}\n",m_fileName));
				m_fp.Close();
			}
			try
			{
				m_fp = File.OpenWrite(m_fileName);
				CBrariFen.Instance.TraceTrace(
					string.Format("FileSys:OpenWriteStream Open (write) {0}\n",m_fileName));
			}
			catch (Exception e)
			{
				exept = e;
				m_fp = null;
				CBrariFen.Instance.TraceError(
					string.Format("FileSys:OpenWriteStream Cannot open {0} for writing\n", m_fileName));
			}
			return m_fp;
		}
		public void CloseWriteStream()
		{
			if (m_fp != null)
			{
				CBrariFen.Instance.TraceTrace(
					string.Format("FileSys:CloseWriteStream Close (write) {0}\n", m_fileName));
				m_fp.Close();
				m_fp = null;
			}
		}
		public bool Open(string fileName,out SdSfError exept)
		{
			BinaryReader r = null;

			exept = null;
			try
			{
				m_fp = File.OpenRead(fileName);
				r = new BinaryReader(m_fp);
				CBrariFen.Instance.TraceTrace(
					string.Format("FileSys:Open (read) {0}\n",fileName));
			}
			catch(Exception e)
			{
				string s = String.Format("Cannot open {0} : {1}",fileName,e.Message);
				CBrariFen.Instance.TraceError(
					string.Format("FileSys:Open Error: {0}\n",s));
				exept = new SdSfError(s,e);
				return false;
			}

			m_fileInfo = new FileInfo(fileName);
			m_fileName = m_fileInfo.FullName;

			// Slots sit at the quarter points. For example, a 0x400000-byte file is probed at 0x0,
			// 0x100000, 0x200000 and 0x300000.
			uint step = (uint)(m_fileInfo.Length / 4);

			try
			{
				for (uint i = 0; i < 4; i++)
				{
					m_headerOffset = i * step;
					m_fp.Seek(m_headerOffset, SeekOrigin.Begin);
					m_hdr = T_FS_HEADER_FORMAT.FromBinaryReaderBlock(r);
					CBrariFen.Instance.TraceTrace(
						string.Format("Locate header at offset {0:x}\n", m_headerOffset));

					m_signature = m_hdr.Valid1;
					if (m_signature == 0xBB11BB11)
					{
						m_blockSize = Utils.Swap_4(m_hdr.DeviceInfo.BlockSize);
						m_nbrOfBlocks = Utils.Swap_4(m_hdr.DeviceInfo.NbrOfBlocks);
						m_pattern = Utils.AsciiByteArrayToString(m_hdr.Pattern).TrimEnd(new char[]{'\r', '\n', ' '});
						CBrariFen.Instance.TraceTrace(
							string.Format("FileSys:Open Found Header at {0:x}, blocksize {1:x} nbrblocks {2:x}\n", 
							m_headerOffset, m_blockSize, m_nbrOfBlocks));
						CBrariFen.Instance.TraceTrace(m_pattern + "\n");
						// Returns with m_fp still open and positioned just after the header, where
						// readEntryDef starts reading.
						return true;
					}
				}

				string c = String.Format("Cannot find a valid header in {0}", fileName);
				CBrariFen.Instance.TraceError(
					string.Format("FileSys:Open Error: {0}\n",c));
				exept = new SdSfError(c);
			}
			catch(Exception e)
			{
				string s = String.Format("Error reading {0} : {1}",fileName,e.Message);
				CBrariFen.Instance.TraceError(
					string.Format("FileSys:Open Error: {0}\n",s));
				exept = new SdSfError(s, e);
			}
			m_fp.Close();
			m_fp = null;
			CBrariFen.Instance.TraceTrace(
				string.Format("FileSys:Open Close (read) {0}\n",fileName));
			return false;
		}

		/// <summary>
		/// Writes the entry-definition, EOF-mark and busy-list tables, in that order, through a
		/// fresh write stream and stops at the first Write that reports false. Only SdSfError is
		/// caught here, and the stream is closed in every case.
		/// </summary>
		public bool ReWrite()
		{
			bool rtn = false;
			Exception e;


			if (OpenWriteStream(out e) == null)
				return false;
			try
			{
				if (!m_entryDefsTable.Write(m_fp))
				{
					throw new SdSfError("Error Writing entryDefTable");
				}
				if (!m_eofMarkTable.Write(m_fp))
				{
					throw new SdSfError("Error Writing eofMarkTable");
				}
				if (!m_busyList.Write(m_fp))
				{
					throw new SdSfError("Error Writing busyList");
				}
				rtn = true;
			}
			catch (SdSfError sderr)
			{
				CBrariFen.Instance.TraceError(
					string.Format("FileSys:ReWrite Writing failed : {0}\n",sderr.Message));
			}
			finally
			{
				m_fp.Close();
				m_fp = null;
				CBrariFen.Instance.TraceTrace(
					string.Format("FileSys:ReWrite Close (write) {0}\n",m_fileName));
			}
			return rtn;
		}



		public void Dump(TextWriter tw)
		{
			string s = Pattern.Replace('\r','_');
			s = s.Replace('\n','_');

			tw.WriteLine("File system dump: " + m_fileName + "\nAll values are in hexadecimal");
			tw.WriteLine(String.Format("Header at           0x{0:X}", m_headerOffset));
			tw.WriteLine(String.Format("BlockSize           0x{0:X}", m_blockSize));
			tw.WriteLine(String.Format("NbrOfBlocks         0x{0:X}", m_nbrOfBlocks));
			tw.WriteLine(String.Format("FileEntries         0x{0:X}", m_fileEntries));
			tw.WriteLine(String.Format("EntryDefSizeInBytes 0x{0:X}", m_entryDefSizeInBytes));
			tw.WriteLine(String.Format("Pattern             {0}", s));
			tw.WriteLine(String.Format("Signature           0x{0:X}", m_signature));
			tw.WriteLine(String.Format("Paddding            0x{0:X}", m_padding));
			tw.WriteLine(String.Format("Signature2          0x{0:X}", m_signature2));
			m_entryDefsTable.Dump(tw);
			m_eofMarkTable.Dump(tw);
			m_busyList.Dump(tw);
		}

		public static IEnumerable<T_ENTRY_DEFINITION> List(T_ENTRY_DEFINITION[] entryDefs)
		{
			foreach (T_ENTRY_DEFINITION x in entryDefs)
			{
				yield return x;
			}
		}

		/// <summary>
		/// Must follow a successful Open, because it reads from m_fp at the position just after the
		/// header. It closes the stream when done.
		/// </summary>
		public bool readEntryDef()
		{
			// The header's block also holds the entry table and a 4-byte signature. For example,
			// BlockSize 0x1000, a 0x100-byte header and 0x20-byte entries leave 0xEFC bytes: 0x77
			// entries plus 0x1C bytes of padding.
			int blockLessHeaders = (int)BlockSize - T_FS_HEADER_FORMAT.GetStructSize() - 4;

			m_fileEntries = blockLessHeaders / T_ENTRY_DEFINITION.GetStructSize();
			m_padding = blockLessHeaders % T_ENTRY_DEFINITION.GetStructSize();

			T_ENTRY_DEFINITION[] entryDefs = new T_ENTRY_DEFINITION[m_fileEntries];
			BinaryReader r = new BinaryReader(m_fp);

			long org = m_fp.Position;
			m_entryDefSizeInBytes = (uint)(m_fileEntries * T_ENTRY_DEFINITION.GetStructSize());


			int i;
			for (i = 0; i < m_fileEntries; i++)
			{
				entryDefs[i] = T_ENTRY_DEFINITION.FromBinaryReaderBlock(r);
			}
			if (m_padding > 0)
				r.ReadBytes(m_padding);

			m_signature2 = r.ReadUInt32();

			CBrariFen.Instance.TraceTrace(
				string.Format("FileSys:readEntryDef Signature={0:X} at {1:X}\n",m_signature2, r.BaseStream.Position-4));

			// Without the expected signature, the entry count is recomputed from the bytes between
			// the table start and the next block boundary. For example, a header at 0x1000 with
			// BlockSize 0x1000 gives a boundary at 0x2000.
			if (m_signature2 != 0x33A55A33)
			{
				int nextHeader = (int) (((m_headerOffset+(int)BlockSize)/ (int) BlockSize) * (int)BlockSize);
				m_fileEntries = ((int)nextHeader - (int)org) / T_ENTRY_DEFINITION.GetStructSize();
				Array.Resize(ref entryDefs,m_fileEntries);
				CBrariFen.Instance.TraceWarning(
					string.Format("FileSys:readEntryDef Size has been reduced to {0} elements\n",m_fileEntries));
			}

			// Only entries marked valid are used. Busy-list and file/EOF entries load their tables
			// from the byte offsets they hold; the other known types are only traced.
			foreach (T_ENTRY_DEFINITION x in List(entryDefs))
			{
				T_ENTRY_DEFINITION entryDef = x;
				if ((E_VALIDITY)entryDef.Valid == E_VALIDITY.ENTRY_VALID)
				{
					uint loc = 0;
					switch ((E_ENTRY_TYPE)entryDef.EntryType)
					{
						case E_ENTRY_TYPE.BUSY_LIST_ENTRY_TYPE:
							loc = Utils.Swap_4(entryDef.ListLoc.BusyListLoc);
							if (!ProcessBusyListLoc(loc))
								return false;
							break;
						case E_ENTRY_TYPE.FILENAME_AND_EOF_ENTRY_TYPE:
							loc = Utils.Swap_4(entryDef.ListLoc.FileEntryListLoc);
							if (!ProcessFileEntyListLoc(loc))
								return false;
							loc = Utils.Swap_4(entryDef.AddLoc.EOFMarkLoc);
							if (!ProcessEOFMarkLoc(loc))
								return false;
							break;
						case E_ENTRY_TYPE.NEXT_BLOCK_ENTRY_TYPE:
							loc = Utils.Swap_4(entryDef.AddLoc.NextBlockOffset);
							CBrariFen.Instance.TraceWarning(
								string.Format("FileSys:readEntryDef NextBlockOffset {0}\n",loc));
							break;
						case E_ENTRY_TYPE.COMPRESS_ENTRY_TYPE_1:
							loc = Utils.Swap_4(entryDef.AddLoc.SectorErased);
							CBrariFen.Instance.TraceWarning(
								string.Format("FileSys:readEntryDef SectorErased {0}\n",loc));
							break;
						case E_ENTRY_TYPE.COMPRESS_ENTRY_TYPE_2:
							loc = Utils.Swap_4(entryDef.AddLoc.SectorErased);
							CBrariFen.Instance.TraceWarning(
								string.Format("FileSys:readEntryDef SectorErased {0}\n",loc));
							break;
						default:
							break;
					}
				}
			}

			// The tables are linked after the loop, so the order of entries in the table does not
			// matter.
			m_eofMarkTable.BusyList = m_busyList;
			m_entryDefsTable.BusyList = m_busyList;
			m_entryDefsTable.EofMarkTable = m_eofMarkTable;
			m_fp.Close();
			m_fp = null;
			CBrariFen.Instance.TraceTrace(
				string.Format("FileSys:readEntryDef Close (read) {0}\n",m_fileName));
			
			return true;
		}
		/// <summary>
		/// Audits the four header slots and the busy-list marks of the blocks they occupy, and
		/// returns its findings as text. It needs the tables loaded by readEntryDef. Any unfixable
		/// finding sets m_lockFs. A header block marked free is set busy in memory, and unless
		/// bReadOnly is set, the busy list is then written back.
		/// </summary>
		public List<string> checkHeaders(bool bReadOnly)
		{
			List<string> errorList = new List<string>();
			int blockLessHeaders = (int)BlockSize - T_FS_HEADER_FORMAT.GetStructSize();

			m_fileEntries = ((int)blockLessHeaders + 4) / 
							T_ENTRY_DEFINITION.GetStructSize();
			m_padding = blockLessHeaders % T_ENTRY_DEFINITION.GetStructSize();
			m_lockFs = false;



			// If this returns null, the BinaryReader constructor throws, and the catch below
			// records that as an unfixable error.
			m_fp = OpenReadStream();
			try
			{
				BinaryReader r = new BinaryReader(m_fp);

				uint step = (uint)(m_fileInfo.Length / 4);
				for (uint i = 0; i < 4; i++)
				{
					uint offset = i * step;
					m_fp.Seek(offset, SeekOrigin.Begin);
					T_FS_HEADER_FORMAT h = T_FS_HEADER_FORMAT.FromBinaryReaderBlock(r);
					CBrariFen.Instance.TraceTrace(
						string.Format("Locate header at offset {0:x}\n", offset));

					// A slot without the valid signature must look like the spare slots Format
					// writes: the reference pattern, then only 0xFF bytes from Valid1 to the end
					// of the block.
					if (h.Valid1 != 0xBB11BB11)
					{
						byte[] r1 = Encoding.ASCII.GetBytes(m_refPattern);
						if (!Utils.IsArrayEqual(r1, h.Pattern))
						{
							errorList.Add(String.Format("Error: Partition {0} pattern not correct CANNOT FIX", i));
							m_lockFs = true;
						}
						// The check starts at Valid1's offset inside the header struct, so idx is
						// measured from that field.
						IntPtr ptrValid = Marshal.OffsetOf(typeof(T_FS_HEADER_FORMAT), "Valid1");
						r.BaseStream.Seek(offset + (int)ptrValid, SeekOrigin.Begin);
						uint cnt = BlockSize - (uint)(int) ptrValid;
						byte[] buf = r.ReadBytes(Convert.ToInt32(cnt));
						int idx = Array.FindIndex(
							buf, delegate(byte x) { return x != 0xFF; });
						if (idx != -1)
						{
							errorList.Add(String.Format("Error: Partition {0} was overwritten at {1} CANNOT FIX", i, idx));
							m_lockFs = true;
						}
					}
					else
					{
						uint nbr = Utils.Swap_4(h.DeviceInfo.NbrOfBlocks);
						// 0x3FFF is the same block-count limit that Format enforces by enlarging
						// the block size.
						if (nbr >= 0x3FFF)
						{
							errorList.Add(String.Format("Error: To many blocks in Filesystem ({0}) CANNOT FIX", nbr));
							m_lockFs = true;
						}
					}
					// The block holding the slot must be busy. A free mark is repaired. A busy
					// block used by a file, or any other mark, cannot be fixed.
					ushort block = Convert.ToUInt16(offset / BlockSize);
					if (BusyList[block] == CBusyList.FreeEntry)
					{
						string s = bReadOnly ? "CANNOT FIX (write protected)" : "FIXED";
						errorList.Add(String.Format("Warning: Partition {0} block {1} is marked free, {2}",
						                            i, block, s));
						BusyList[block] = CBusyList.BusyEntry;
						m_saveBusyListAfterFix = true;
					}
					else if(BusyList[block] == CBusyList.BusyEntry)
					{
						if (EofMarkTable.IsUsedByFile(block))
						{
							errorList.Add(String.Format("Error: Partition {0} block {1} is used by a file CANNOT FIX",
								i, block));
							m_lockFs = true;
						} 
					}
					else
					{
						errorList.Add(String.Format("Error: Partition {0} block {1} is used by a file CANNOT FIX",
								i, block));
							m_lockFs = true;
					}
					// A slot that is not block-aligned reaches into the next block, which gets the
					// same check. For example, step 0x1800 with BlockSize 0x1000 puts slot 1
					// across blocks 1 and 2.
					if (offset % BlockSize != 0)
					{
						block++;
						if (BusyList[block] == CBusyList.FreeEntry)
						{
							string s = bReadOnly ? "CANNOT FIX (write protected)" : "FIXED";
							errorList.Add(String.Format("Warning: Partition {0} block {1} is marked free, {2}",
							                            i, block, s));
							BusyList[block] = CBusyList.BusyEntry;
							m_saveBusyListAfterFix = true;
						} else if (BusyList[block] == CBusyList.BusyEntry)
						{
							if (EofMarkTable.IsUsedByFile(block))
							{
								errorList.Add(String.Format("Error: Partition {0} block {1} is used by a file CANNOT FIX",
									i, block));
								m_lockFs = true;
							}
						}
						else
						{
							errorList.Add(String.Format("Error: Partition {0} block {1} is used by a file CANNOT FIX",
								i, block));
							m_lockFs = true;
						}

					}
				}
			}
			catch (Exception e)
			{
				errorList.Add(String.Format("Error: {0} CANNOT FIX",e.Message));
				m_lockFs = true;
			}
			finally
			{
				if (m_fp != null)
					m_fp.Close();
			}
			// The in-memory busy list was already changed above; only writing it to disk depends
			// on bReadOnly.
			FileStream fp;
			Exception exept;
			if (m_saveBusyListAfterFix && !bReadOnly)
			{
				fp = OpenWriteStream(out exept);
				try
				{
					if (exept != null)
					{
						errorList.Add(String.Format("Error: {0} CANNOT FIX", exept.Message));
						m_lockFs = true;
					}
					else
						BusyList.Write(fp);
				}
				catch (Exception e)
				{
					errorList.Add(String.Format("Error: {0} CANNOT FIX", e.Message));
					m_lockFs = true;
				}
				finally
				{
					CloseWriteStream();
				}
			}
			return errorList;
		}

		/// <summary>
		/// Rebuilds an empty file system in place from the header read by Open, so Open must have
		/// succeeded first.
		/// </summary>
		public void Format()
		{
			uint blkSz = Utils.Swap_4(m_hdr.DeviceInfo.BlockSize);
			uint flashSize = Utils.Swap_4(m_hdr.DeviceInfo.FlashSize);
			uint nbrBlk = Utils.Swap_4(m_hdr.DeviceInfo.NbrOfBlocks);

			bool bRefresh = false;
			// The block size doubles until the count drops below 0x3FFF. For example, flash size
			// 0x4000000 with 0x1000-byte blocks gives 0x4000 blocks; with 0x2000-byte blocks it
			// gives 0x2000.
			while (nbrBlk >= 0x3FFF)
			{
				blkSz*=2;
				nbrBlk = flashSize / blkSz;
				bRefresh = true;
			}
			// A new block size needs a busy list of the new length, and the header fields are
			// updated to match.
			if (bRefresh || m_busyList == null)
			{
				m_busyList = new CBusyList(0, (int)nbrBlk);
				m_blockSize = blkSz;
				m_nbrOfBlocks = nbrBlk;
				m_hdr.DeviceInfo.BlockSize = Utils.Swap_4(blkSz);
				m_hdr.DeviceInfo.NbrOfBlocks = Utils.Swap_4(nbrBlk);
			}

			BusyList.FreeAll();


			// Header blocks are marked busy before Insert reserves table space. The same quarter
			// offsets are used as in Open and checkHeaders.
			uint step = (uint)(m_fileInfo.Length / 4);
			for (uint i = 0; i < 4; i++)
			{
				uint offset = i * step;
				ushort block = Convert.ToUInt16(offset / BlockSize);
				BusyList[block] = CBusyList.BusyEntry;
				if (offset % BlockSize != 0)
				{
					BusyList[block + 1] = CBusyList.BusyEntry;
				}
			}
			byte[] buff = new byte[BlockSize];
			for (int i = 0; i < BlockSize; i++)
				buff[i] = 0xFF;

			ushort nbrEntries;
			ushort entryDefBlock = BusyList.Insert(1, out nbrEntries);
			ushort eofMarkBlock = BusyList.Insert(1, out nbrEntries);

			T_ENTRY_DEFINITION fileDef = new T_ENTRY_DEFINITION();
			// Locations are stored as byte offsets (block number times BlockSize), passed through
			// Utils.Swap_4 like the other header fields.
			fileDef.AddLoc.EOFMarkLoc = Utils.Swap_4(eofMarkBlock * BlockSize);
			fileDef.ListLoc.FileEntryListLoc = Utils.Swap_4(entryDefBlock * BlockSize);
			fileDef.EntryType = E_ENTRY_TYPE.FILENAME_AND_EOF_ENTRY_TYPE;
			fileDef.Valid = E_VALIDITY.ENTRY_VALID;

			// Reserves Size*2 bytes rounded down to blocks, plus one block. For example, Size
			// 0x2000 with BlockSize 0x1000 gives 0x4000/0x1000+1 = 5 blocks.
			int busySizeInBlocks = (BusyList.Size * 2) / (int)BlockSize + 1;
			ushort busyListBlock = BusyList.Insert(busySizeInBlocks, out nbrEntries);

			T_ENTRY_DEFINITION busyDef = new T_ENTRY_DEFINITION();
			busyDef.AddLoc.EOFMarkLoc  = 0;
			busyDef.ListLoc.BusyListLoc = Utils.Swap_4(busyListBlock * BlockSize);
			busyDef.EntryType = E_ENTRY_TYPE.BUSY_LIST_ENTRY_TYPE;
			busyDef.Valid = E_VALIDITY.ENTRY_VALID;

			BusyList.Offset = (uint)busyListBlock * BlockSize;

			if (bRefresh)
			{
				m_entryDefsTable = null;
				m_eofMarkTable = null;
			}

			Exception exept;
			OpenWriteStream(out exept);
			if (m_fp == null)
			{
				throw new CError(exept.Message);
			}
			BinaryWriter w = new BinaryWriter(m_fp);
			BusyList.Write(m_fp);

			m_fp.Seek(eofMarkBlock * BlockSize, SeekOrigin.Begin);
			w.Write(buff);

			m_fp.Seek(entryDefBlock * BlockSize, SeekOrigin.Begin);
			w.Write(buff);
			// One thing we do not do is write the entry bits 
			// for the entryDefTable itself into the entryDefTable.

			MemoryStream mf = new MemoryStream();
			BinaryWriter wm = new BinaryWriter(mf);
			T_ENTRY_DEFINITION.ToBinaryWriterBlock(wm, fileDef);
			T_ENTRY_DEFINITION.ToBinaryWriterBlock(wm, busyDef);

			// rest2 sizes the filler so the header, two entries, filler and 4-byte signature fill
			// exactly one block, the layout readEntryDef reads back.
			int rest2 = (int)BlockSize - 
				          T_FS_HEADER_FORMAT.GetStructSize() - 
				          4 - 
				          2 * (T_ENTRY_DEFINITION.GetStructSize());

			wm.Write(buff, 0, rest2);
			wm.Write((uint)0x33A55A33);
			wm.Close();

			// The first three slots get Valid1 0xFFFFFFFF and 0xFF filler, the form checkHeaders
			// expects for spare slots. The last quarter gets the entry table built in mf.
			for (uint i = 0; i < 3; i++)
			{
				uint offset = i * step;
				WriteHeader(w, m_hdr, offset, null);
			}
			byte[] arr = mf.ToArray();
			WriteHeader(w,m_hdr,3*step, arr);

			CloseWriteStream();
		}

		public FileSys()
		{
		}

		private bool ProcessBusyListLoc(uint offset)
		{
			// The busy list is sized with NbrOfBlocks from the accepted header.
			m_busyList = new CBusyList(offset,(int)NbrOfBlocks);
			BusyList.Read(m_fp);
			ushort tmp = m_busyList.FreeSpace; // Debug 
			return true;
		}

		private bool ProcessFileEntyListLoc(uint offset)
		{
			m_entryDefsTable = new CEntryDefsTable(offset,BlockSize);
			m_entryDefsTable.Read(m_fp);
			return true;
		}

		private bool ProcessEOFMarkLoc(uint offset)
		{
			m_eofMarkTable = new CEofMarkTable(offset,BlockSize);
			m_eofMarkTable.Read(m_fp);
			return true;
		}

		/// <summary>
		/// Writes a header at offset, followed by data. With null data it sets Valid1 to 0xFFFFFFFF
		/// and fills the rest of the block with 0xFF. Errors are traced and returned as false
		/// rather than thrown.
		/// </summary>
		private bool WriteHeader(BinaryWriter bw, T_FS_HEADER_FORMAT hdr, uint offset, byte[] data)
		{
			try
			{
				bw.BaseStream.Seek(offset, SeekOrigin.Begin);
				if (data == null)
				{
					hdr.Valid1 = 0xFFFFFFFF;
					data = new byte[(int) BlockSize - T_FS_HEADER_FORMAT.GetStructSize()];
					for (int j = 0; j < data.Length; j++)
						data[j] = 0xFF;
				}
				T_FS_HEADER_FORMAT.ToBinaryWriterBlock(bw, hdr);
				bw.Write(data);
			}
			catch (Exception e)
			{
				CBrariFen.Instance.TraceError(
					string.Format("Cannot write header at {0:x} : {1}\n",offset,e.Message));
				return false;
			}
			return true;
		}
	}
}
