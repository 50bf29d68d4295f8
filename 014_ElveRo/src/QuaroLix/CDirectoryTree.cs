namespace ElveRo.QuaroLix
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.IO;
	using ElveRo.BrariFen;

	/// <summary>
	/// Calling interface for assessing the contents of an SD-card.
	/// </summary>
	[ProgId("Lanverex.SD.Filesystem")]
	[Guid("F3C08AC0-96B4-4490-AC44-8F1AF03EB66A")]
	[ClassInterface(ClassInterfaceType.None)]	// -> Inherits IDispatch
	[ComVisible(true)]
	public class CDirectoryTree :
		ICDirectoryTree
	{
		private const byte VERSION = 2;
		// Root of the directory tree
		private CDir	m_root = null;

		// How many found items are there 
		private uint	m_count;
		private List<ICFileInfo> m_fileInfoList;

		// Connection to the physical file
		private FileSys		m_fs;
		private string		m_statusReport;

		// Refuse all modifications when set
		private bool		m_readOnly = false;

		/// <summary>
		/// Progress notification for long operations
		/// </summary>
		public event ProgressEvent	OnProgress;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="readOnly">Open the file system write protected</param>
		public CDirectoryTree(bool readOnly)
		{
			m_count = 0;
			m_root = null;
			m_fs = null;
			m_fileInfoList = new List<ICFileInfo>();
			m_readOnly = readOnly;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CDirectoryTree()
			: this(false)
		{
		}

		/// <summary>
		/// Mount the file system
		/// </summary>
		/// <param name="fileName">Path to filesystem image file</param>
		public void Open(string fileName)
		{
			m_fs = new FileSys();
			SdSfError sfErr;

			if (!m_fs.Open(fileName, out sfErr)) {
				throw new CError(string.Format("Cannot open {0}", fileName), sfErr);
			}
			try {
				// Read the EntryDef headers
				m_fs.readEntryDef();
				// check the file system headers - return a list of any errors
				List<string> fs_errList = m_fs.checkHeaders(m_readOnly);
				// Make a string of the errors
				m_statusReport = string.Join("\n", fs_errList.ToArray());

				// Build the tree structure
				ScanEntryDefs();
			}
			catch (SdSfError err) {
				throw new CError(string.Format("Cannot read entrydefs {0}", fileName), err);
			}
		}

		/// <summary>
		/// Remove an item from the file system
		/// </summary>
		public void Remove(string sfFullPath)
		{
			PanicIfReadOnly("Remove");
			int index = FindIndex(sfFullPath);
			if (index != -1) {
				BrariFen.CBrariFen.Instance.TraceTrace(string.Format("CDirectoryTree:Remove {0}\n", sfFullPath));

				ICFileInfo info = m_fileInfoList[index];
				info.OnProgress += OnProgress;
				bool bRemoved = info.Remove();
				info.OnProgress -= OnProgress;
				ScanEntryDefs();
				if (!bRemoved) {
					throw new CError(string.Format("Cannot delete {0}", sfFullPath));
				}
			}
		}

		/// <summary>
		/// Extract a file from the .sd / .sf file being examined
		/// </summary>
		/// <param name="sfDirectory">Directory containing the file in the fs</param>
		/// <param name="sfFileName">Name in the fs</param>
		/// <param name="dstDir">Destination diretory in the real host filesystem</param>
		/// <returns></returns>
		public void Extract(string sfDirectory, string sfFileName, string dstDir, bool bRecurse)
		{
			bool bSuccess = false;
			string sfFullPath = Path.Combine(sfDirectory, sfFileName);
			ICFileInfo info = Find(sfFullPath);
			if (info != null) {
				if (info.IsFile) {
					BrariFen.CBrariFen.Instance.TraceTrace(string.Format("CDirectoryTree:Extract {0} to {1}\n", sfFullPath, dstDir));

					// Check is OK to proceed
					if (!FireProgress(sfFileName, sfFileName, 0, ProgressOp.E_EXTRACT)) {
						throw new CUsrAbortException(string.Format("extracting {0}", sfFileName));
					}

					// Use the CFile.Extract to do the work
					try {
						if (IsWithinFolder(dstDir, Path.Combine(dstDir, sfFileName))) {
							bSuccess = info.Extract(dstDir, sfFileName);
						}
						else {
							BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Extract {0} is outside {1}\n", sfFileName, dstDir));
						}
					}
					catch (CUsrAbortException) {
						throw;
					}
				}
				else {
					bSuccess = true;
					SubDirScanType scanType = SubDirScanType.SD_FILES;
					if (bRecurse) {
						scanType |= SubDirScanType.SD_RECURSE;
					}
					BrariFen.CBrariFen.Instance.TraceTrace(string.Format("CDirectoryTree:Extract {0} to {1}\n", sfFullPath, dstDir));
					// Get the details about the sub-directory
					ICFileInfoCollection subs = GetSubDirs(sfFullPath, scanType);
					foreach (ICFileInfo item in subs) {
						// process            
						string aDir = (Path.GetDirectoryName(item.Pathname));
						string aName = (Path.GetFileName(item.Pathname));
						string dDir = Path.Combine(dstDir, aDir);
						if (!IsWithinFolder(dstDir, dDir)) {
							BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Extract {0} is outside {1}\n", aDir, dstDir));
							bSuccess = false;
							continue;
						}
						Extract(aDir, aName, dDir, bRecurse);
					}
				}
			}
			if (!bSuccess) {
				throw new CError(string.Format("Cannot extract {0}", sfFullPath));
			}
		}

		/// <summary>
		/// Add a file to the file system
		/// </summary>
		public void Add(string sfDirectory, string sfFileName, string srcPath, int flags, byte access, byte group)
		{
			PanicIfReadOnly("Add");
			string sPath = srcPath;
			string sfFullPath = Path.Combine(sfDirectory, sfFileName);
			FileInfo fileInfo = new FileInfo(sPath);
			if (!fileInfo.Exists) {
				string s = string.Format("File {0} not found", sPath);
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Add {0}\n", s));
				throw new CError(s);
			}
			if (fileInfo.Length > int.MaxValue) {
				string s = string.Format("File {0} too big", sPath);
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Add {0}\n", s));
				throw new CError(s);
			}

			// How many blocks will it need
			ushort numberOfBlocks = (ushort)((fileInfo.Length + m_fs.BlockSize) / m_fs.BlockSize);
			ushort lastBlock;

			// Find and allocate the blocks
			ushort firstBlock = m_fs.BusyList.Insert(numberOfBlocks, out lastBlock);
			if (firstBlock == ushort.MaxValue) {
				string s = string.Format("No space to create file {0}", Path.Combine(sfDirectory, sfFileName));
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Add {0}\n", s));
				throw new CError(s);
			}

			uint dEntryPosition = CreateFile(sfDirectory, sfFileName, firstBlock, lastBlock, (int)fileInfo.Length, access, group);
			if (dEntryPosition == uint.MaxValue) {
				m_fs.BusyList.Remove(firstBlock);
				string s = string.Format("Cannot create file {0}", Path.Combine(sfDirectory, sfFileName));
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Add {0}\n", s));
				throw new CError(s);
			}

			// move the data in FLASH
			Exception openError;
			FileStream fs = File.OpenRead(sPath);
			FileStream flash = m_fs.OpenWriteStream(out openError);
			ushort[] blocksArray = m_fs.BusyList.List(firstBlock);
			Exception copyError = openError;
			if (flash != null) {
				int remainingBytes = (int)fileInfo.Length;
				byte[] buffer = new byte[m_fs.BlockSize];

				try {
					foreach (ushort flashBlockNumber in blocksArray) {
						if (!FireProgress(sPath, sfFullPath, (int)(fileInfo.Length - remainingBytes), ProgressOp.E_ADD)) {
							throw new CUsrAbortException(string.Format("packing {0}", sPath));
						}
						int todo = (int)Math.Min(remainingBytes, m_fs.BlockSize);

						// Read from the source file
						fs.Read(buffer, 0, todo);

						// Write to FLASH
						flash.Seek((long)(flashBlockNumber * m_fs.BlockSize), SeekOrigin.Begin);
						flash.Write(buffer, 0, todo);

						remainingBytes -= todo;
					}
				}
				catch (CUsrAbortException ex) {
					copyError = ex;
					BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Add Abort {0}\n", ex.Message));
				}
				catch (Exception ex) {
					copyError = ex;
					BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:Add Error copying data {0}\n", ex.Message));
				}
				finally {
					fs.Close();
					m_fs.CloseWriteStream();
				}
			}
			if (copyError != null) {
				// the entry goes, with its blocks, and the list shows it
				m_fs.EntryDefsTable.Remove(dEntryPosition, true);
				ScanEntryDefs();
				throw new CError("Failed to copy the data", copyError);
			}

			ScanEntryDefs();
		}

		/// <summary>
		/// Write a back up the version of the filesystem kept in RAM
		/// </summary>
		/// <remarks>This is not a disaster recovery tool!</remarks>
		public void Save()
		{
			PanicIfReadOnly("Save");
			if (!m_fs.ReWrite())
				throw new CError(string.Format("Failed to save {0}", SdSfFileName));
		}



		/// <summary>
		/// Make a directory in the filesystem
		/// </summary>
		/// <param name="sfDirectory">name of direcorty to be created</param>
		/// <param name="sfParent">in named parent</param>
		/// <param name="access">access rights of the new directory</param>
		/// <param name="group">group of the new directory</param>
		public void MkDir(string sfDirectory, string sfParent, byte access, byte group)
		{
			PanicIfReadOnly("MkDir");
			// Append this direcory if it is not already there.
			string newDirName = (sfParent == string.Empty) ? sfDirectory : Path.Combine(sfParent, sfDirectory);
			BrariFen.CBrariFen.Instance.TraceTrace(string.Format("CDirectoryTree:MkDir {0}\n", newDirName));

			uint d = CreateDir(newDirName, access, group);
			if (d != uint.MaxValue) {
				ScanEntryDefs();
			}
			else {
				string s = string.Format("Cannot create directory {0}", sfDirectory);
				BrariFen.CBrariFen.Instance.TraceTrace(string.Format("CDirectoryTree:MkDir {0}\n", s));
				throw new CError(s);
			}
		}

		/// <summary>
		/// Rename a file
		/// </summary>
		/// <param name="sfOldPathName"></param>
		/// <param name="sfNewPathName"></param>
		public void Rename(string sfOldPathName, string sfNewPathName, byte access, byte group)
		{
			PanicIfReadOnly("Rename");
			ICFileInfo info = Find(sfOldPathName);
			if (info == null) {
				throw new CError(string.Format("File {0} not found", sfOldPathName));
			}
			BrariFen.CBrariFen.Instance.TraceTrace(string.Format("CDirectoryTree:Rename {0} to {1} set {2} {3}\n",
				sfOldPathName, sfNewPathName, access, group));
			if (!info.Rename(sfNewPathName, access, group)) {
				throw new CError(string.Format("Cannot rename {0}", sfOldPathName));
			}
			ScanEntryDefs();
		}

		public ICFileInfo Find(string sfFullPath)
		{
			return m_fileInfoList.Find(i => string.Compare(sfFullPath, i.Pathname, true) == 0);
		}

		public ICFileInfoCollection GetSubDirs(string sfDirectory, SubDirScanType scanType)
		{
			CFileInfo info = Find(sfDirectory) as CFileInfo;
			if (info != null && info.IsFile) {
				return null;
			}
			else {
				List<ICFileInfo> cFileInfoList = new List<ICFileInfo>();
				CreateCFileInfoList(sfDirectory == string.Empty ? m_root : info.Info as CDir, sfDirectory, scanType, ref cFileInfoList);
				return new CFileInfoCollection(cFileInfoList);
			}
		}

		/// <summary>
		/// Provide access to the file system
		/// </summary>
		protected FileSys FileSystem
		{
			get { return m_fs; }
		}

		/// <summary>
		/// Access the collection of files
		/// </summary>
		public ICFileInfoCollection Files
		{
			get
			{
				return new CFileInfoCollection(m_fileInfoList);
			}
		}

		public bool IsFsOkToUse
		{
			get { return FileSystem.IsFsOkToUse; }
		}




		/// <summary>
		/// generate dump information
		/// </summary>
		public void Dump(TextWriter tw)
		{
			m_fs.Dump(tw);
		}

		/// <summary>
		/// Block size of the underlying file system
		/// </summary>
		public uint BlockSize
		{
			get { return m_fs.BlockSize; }
		}

		/// <summary>
		/// Number of files found in file system
		/// </summary>
		public uint Count
		{
			get { return m_count; }
		}

		/// <summary>
		/// LANVEREX filesystem file name
		/// </summary>
		public string SdSfFileName
		{
			get { return m_fs.FileSysName; }
		}

		/// <summary>
		/// LANVEREX filesystem status information
		/// </summary>
		public string FsStatusReport()
		{
			return m_statusReport;
		}

		/// <summary>
		/// Access the space information for the file system
		/// </summary>
		/// <param name="total">Size of the file system</param>
		/// <param name="used">Amount used</param>
		/// <param name="free">Amount free</param>
		public void SpaceInfo(out uint total, out uint used, out uint free)
		{
			if (m_fs == null) {
				total = free = used = 0;
			}
			else {
				total = (uint)m_fs.BusyList.BusylistArray.Length;
				free = m_fs.BusyList.FreeSpace;
				used = total - free;
			}
		}


		/// <summary>
		/// Indicate if a file is a file or a directory
		/// </summary>
		/// <param name="sfPathName"></param>
		/// <returns></returns>
		public bool IsFile(string sfPathName)
		{
			ICFileInfo info = Find(sfPathName);
			if (info != null) {
				return info.IsFile;
			}
			return false;
		}

		public void Backup(string backupFileName)
		{
			FileStream fs = null;
			BinaryWriter bw = null;

			try {
				// Open binary restore file
				fs = File.Create(backupFileName);
			}
			catch (Exception ex) {
				string s = string.Format("Cannot open {0} : {1}\n", backupFileName, ex.Message);
				BrariFen.CBrariFen.Instance.TraceError(s);
				throw new CError(s);
			}

			try {
				// write the header info
				bw = new BinaryWriter(fs);
				bw.Write((byte)VERSION);
				bw.Write(BlockSize);
				bw.Write(Count);
				bw.Write(Path.GetFileName(SdSfFileName));
				bw.Write(m_fs.Pattern);		// text header to distinguish file type for restore later

				// Write the contents of the file
				foreach (ICFileInfo info in m_fileInfoList) {
					info.OnProgress += OnProgress;

					string logInfo = string.Format("{0:d2} {1:d2} {2:d1} {3,40} {4:d}\n", info.FileAccess, info.FileGroup
						, Convert.ToInt32(info.IsFile), info.Pathname, info.FileSize
						);
					BrariFen.CBrariFen.Instance.TraceCallback(logInfo);

					// Write all of this to the output file
					bw.Write(Convert.ToByte(info.IsFile));
					bw.Write(info.FileSize);
					bw.Write(info.FileAccess);
					bw.Write(info.FileGroup);
					bw.Write(info.Pathname);
					bw.Write(info.FileSize);

					// Back up the file
					info.Extract(fs);

					info.OnProgress -= OnProgress;
				}

				// Write a terminator
				bw.Write((byte)0xFF);
			}
			catch (CUsrAbortException) {
				BrariFen.CBrariFen.Instance.TraceWarning("Aborted by user\n");
				throw;
			}
			catch (System.Exception ex) {
				string s = string.Format("Write error to {0} : {1}\n", backupFileName, ex.Message);
				BrariFen.CBrariFen.Instance.TraceError(s);
				throw new CError(s);
			}
			finally {
				bw.Close();
				fs.Close();
			}
		}

		public void Restore(string backupFileName)
		{
			FileStream fs = null;
			BinaryReader br = null;

			try {
				// Open binary restore file
				fs = File.OpenRead(backupFileName);
			}
			catch (Exception ex) {
				string s = string.Format("Cannot open {0} : {1}\n", backupFileName, ex.Message);
				BrariFen.CBrariFen.Instance.TraceError(s);
				throw new CError(s);
			}

			try {
				// read the header info
				br = new BinaryReader(fs);
				byte version = br.ReadByte();
				uint blockSize = br.ReadUInt32();
				uint count = br.ReadUInt32();
				string fileName = br.ReadString();
				string sfPattern = br.ReadString();

				// Is it a viable file type
				if (version != VERSION || !sfPattern.StartsWith("File System for FLASH")) {
					string s = string.Format("Invalid file or version for restore {0}\n", backupFileName);
					BrariFen.CBrariFen.Instance.TraceError(s);
					throw new CError(s);
				}

				// Read the contents of the file
				while (true) {
					byte val = br.ReadByte();
					if (val == 0xFF)
						break;

					bool isFile = Convert.ToBoolean(val);
					uint dataSize = br.ReadUInt32();
					byte access = br.ReadByte();
					byte group = br.ReadByte();
					string sfPath = br.ReadString();
					dataSize = br.ReadUInt32();

					if (isFile) {
						AddFromStream(sfPath, dataSize, fs, 0, access, group);
					}
					else {
						CreateDir(sfPath, access, group);
					}
				}

				// Recreate ...
				ScanEntryDefs();

			}
			catch (EndOfStreamException ex) {
				// a backup cut short: list what came back, and fail
				ScanEntryDefs();
				string s = string.Format("Read error from {0} : {1}\n", backupFileName, ex.Message);
				BrariFen.CBrariFen.Instance.TraceError(s);
				throw new CError(s);
			}
			catch (CUsrAbortException) {
				// specical trap from AddFromStream
				BrariFen.CBrariFen.Instance.TraceWarning("Aborted by user\n");
				throw;
			}
			catch (System.Exception ex) {
				string s = string.Format("Read error from {0} : {1}\n", backupFileName, ex.Message);
				BrariFen.CBrariFen.Instance.TraceError(s);
				throw new CError(s);
			}
			finally {
				br.Close();
				fs.Close();
			}
		}

		/// <summary>
		/// Completely clear down an FLASH, and restore the directory structure
		/// </summary>
		public void Format()
		{
			m_fs.Format();

			// Remount
			this.Open(this.SdSfFileName);

			// re-create some basic directories
			this.MkDir("WEBPAGES", "", 7, 8);
			this.MkDir("CONFIG", "", 7, 2);

			// Save the changes
			this.Save();
		}

		/// <summary>
		/// Find or create all directories of a path
		/// </summary>
		/// <returns>Entry position of the deepest directory, uint.MaxValue for the root</returns>
		private uint CreateDir(string sfFullPath, byte access, byte group)
		{
			// Make sure the path ends with a separator
			if (!sfFullPath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				sfFullPath = sfFullPath + Path.DirectorySeparatorChar.ToString();
			}
			List<string> sfPaths = Utils.SplitFileName(sfFullPath);
			uint parent = uint.MaxValue;
			for (int index = 1; index < sfPaths.Count - 1; index++) {
				bool bFound = false;
				foreach (CEntryDef entry in m_fs.EntryDefsTable.Children(parent)) {
					if (entry.Valid == E_VALIDITY.ENTRY_VALID && entry.FileType == E_FS_FILE_TYPE.FS_DIR) {
						string dirName = entry.FileName;
						if (string.Compare(dirName, sfPaths[index], true) == 0) {
							parent = entry.FileEntryOffset;
							bFound = true;
							break;
						}
					}
				}
				if (!bFound) {
					// Create the remaining directories
					return createDirs(parent, index, sfPaths, access, group);
				}
			}
			return parent;
		}

		/// <summary>
		/// Create the entry for a file, replacing any existing one
		/// </summary>
		private uint CreateFile(string sfDirectoryName, string sfFileName, ushort firstDataBlock, ushort lastBlock, int fileSize, byte access, byte group)
		{
			uint position = uint.MaxValue;
			int index = FindIndex(Path.Combine(sfDirectoryName, sfFileName));
			if (index != -1) {
				ICFileInfo existing = m_fileInfoList[index];
				existing.Remove();
				m_fileInfoList.RemoveAt(index);
			}
			uint parent = CreateDir(sfDirectoryName, access, group);
			m_fs.EntryDefsTable.Add(parent, true, sfFileName, firstDataBlock, access, group, out position);
			m_fs.EofMarkTable.Add(position, fileSize, lastBlock);
			return position;
		}

		/// <summary>
		/// Collect the files and directories below a directory
		/// </summary>
		private static void CreateCFileInfoList(CDir dir, string path, SubDirScanType scanType, ref List<ICFileInfo> destination)
		{
			foreach (CFile file in dir.Files) {
				string pathName = Path.Combine(path, file.Filename);
				CFileInfo info = new CFileInfo(pathName, file);
				if ((scanType & SubDirScanType.SD_FILES) != 0) {
					destination.Add(info);
				}
			}
			foreach (CDir subDir in dir.SubDirs) {
				string pathName = Path.Combine(path, subDir.Filename);
				CFileInfo info = new CFileInfo(pathName, subDir);
				if ((scanType & SubDirScanType.SD_DIRS) != 0) {
					destination.Add(info);
				}
				if ((scanType & SubDirScanType.SD_RECURSE) != 0) {
					CreateCFileInfoList(subDir, pathName, scanType, ref destination);
				}
			}
		}

		/// <summary>
		/// Build the directory tree from the entry definitions
		/// </summary>
		private void ScanEntryDefs()
		{
			m_root = new CDir(m_fs, null, 0, 0, 0, uint.MaxValue, uint.MaxValue);
			m_count = 0;

			foreach (CEntryDefsList entryList in m_fs.EntryDefsTable.FileEntryListOfLists) {
				foreach (CEntryDef entry in entryList.FileEntryList) {
					m_count++;
					if (entry.Valid == E_VALIDITY.ENTRY_CLEANED) {
						continue;
					}
					if (entry.EntryType == E_ENTRY_TYPE.NEXT_BLOCK_ENTRY_TYPE) {
						continue;
					}
					if (entry.FileType == E_FS_FILE_TYPE.FS_DIR) {
						CDir dir = new CDir(m_fs, entry.FileName, (byte)entry.FileType, (byte)entry.AccessType, (byte)entry.GroupType, entry.FileEntryOffset, entry.EntryPos);
						if (dir.Parent == uint.MaxValue) {
							m_root.m_subDirs.Add(dir);
						}
						else {
							CDir parentDir = m_root.findSubDir(dir.Parent);
							if (parentDir != null) {
								parentDir.m_subDirs.Add(dir);
							}
							else {
								BrariFen.CBrariFen.Instance.TraceWarning(string.Format("Sub-dir {0:X} not found\n", dir.Parent));
							}
						}
					}
					else {
						CFile file = new CFile(m_fs, entry.FileName, (byte)entry.FileType, (byte)entry.AccessType, (byte)entry.GroupType, entry.FileEntryOffset, entry.EntryPos, entry.FirstDataBlock);
						if (file.Parent == uint.MaxValue) {
							m_root.m_files.Add(file);
						}
						else {
							CDir parentDir = m_root.findSubDir(file.Parent);
							if (parentDir != null) {
								parentDir.m_files.Add(file);
							}
							else {
								BrariFen.CBrariFen.Instance.TraceWarning(string.Format("Sub-dir {0:X} not found\n", file.Parent));
							}
						}
					}
				}
			}

			m_fileInfoList.Clear();
			SubDirScanType scanType = SubDirScanType.SD_DIRS | SubDirScanType.SD_FILES | SubDirScanType.SD_RECURSE;
			CreateCFileInfoList(m_root, string.Empty, scanType, ref m_fileInfoList);
		}

		/// <summary>
		/// Indicate if a host path lies within a host folder or is that folder
		/// </summary>
		private static bool IsWithinFolder(string baseDir, string path)
		{
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
			string trimmedBase = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (string.Compare(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), trimmedBase, StringComparison.OrdinalIgnoreCase) == 0) {
				return true;
			}
			return fullPath.StartsWith(trimmedBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		private int FindIndex(string sfFullPath)
		{
			return m_fileInfoList.FindIndex(i => string.Compare(sfFullPath, i.Pathname, true) == 0);
		}

		/// <summary>
		/// Create the directories of a path from the given index on
		/// </summary>
		private uint createDirs(uint parent, int index, List<string> sfPaths, byte access, byte group)
		{
			uint position = uint.MaxValue;
			for (; index < sfPaths.Count - 1; index++) {
				m_fs.EntryDefsTable.Add(parent, false, sfPaths[index], ushort.MaxValue, access, group, out position);
				parent = position;
			}
			return position;
		}

		/// <summary>
		/// Refuse the operation if the file system is write protected
		/// </summary>
		private void PanicIfReadOnly(string operation)
		{
			if (m_readOnly || m_fs.Info.IsReadOnly) {
				string s = string.Format("File {0} is write protected", m_fs.FileSysName);
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:{0} {1}\n", operation, s));
				throw new CError(s);
			}
		}

		private bool FireProgress(string fromFile, string toFile, int progress, ProgressOp op)
		{
			if (OnProgress == null)
				return true;

			ProgressEventArgs ea = new ProgressEventArgs(fromFile, toFile, progress, op);
			BrariFen.CBrariFen.Instance.TraceCallback(string.Format("CDirectoryTree:FireProgress {0}\n", ea.ToString()));
			try {
				return OnProgress(this, ea);
			}
			catch (System.Exception) {
				return true;
			}
		}

		/// <summary>
		/// Add a file to the file system, reading its data from a stream
		/// </summary>
		private void AddFromStream(string sfPath, uint dataSize, Stream source, int flags, byte access, byte group)
		{
			PanicIfReadOnly("Add");
			if (dataSize > int.MaxValue) {
				string s = string.Format("Data too big");
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:AddFromStream {0}\n", s));
				throw new CError(s);
			}

			// How many blocks will it need
			ushort numberOfBlocks = (ushort)((dataSize + BlockSize) / BlockSize);
			ushort lastBlock;

			// Find and allocate the blocks
			ushort firstBlock = m_fs.BusyList.Insert(numberOfBlocks, out lastBlock);
			if (firstBlock == ushort.MaxValue) {
				string s = string.Format("No space to create file {0}", sfPath);
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:AddFromStream {0}\n", s));
				throw new CError(s);
			}

			string sfDirectory = Path.GetDirectoryName(sfPath);
			string sfFileName = Path.GetFileName(sfPath);
			uint dEntryPosition = CreateFile(sfDirectory, sfFileName, firstBlock, lastBlock, (int)dataSize, access, group);
			if (dEntryPosition == uint.MaxValue) {
				m_fs.BusyList.Remove(firstBlock);
				string s = string.Format("Cannot create file {0}", sfPath);
				BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:AddFromStream {0}\n", s));
				throw new CError(s);
			}

			// move the data in FLASH
			Exception openError;
			FileStream flash = m_fs.OpenWriteStream(out openError);
			ushort[] blocksArray = m_fs.BusyList.List(firstBlock);
			Exception copyError = openError;
			if (flash != null) {
				int remainingBytes = (int)dataSize;
				byte[] buffer = new byte[BlockSize];

				try {
					foreach (ushort flashBlockNumber in blocksArray) {
						if (!FireProgress("Stream", sfPath, (int)(dataSize - remainingBytes), ProgressOp.E_ADD)) {
							throw new CUsrAbortException(string.Format("packing {0}", "Stream"));
						}
						int todo = (int)Math.Min(remainingBytes, BlockSize);

						// Read from the source stream
						source.Read(buffer, 0, todo);

						// Write to FLASH
						flash.Seek((long)(flashBlockNumber * BlockSize), SeekOrigin.Begin);
						flash.Write(buffer, 0, todo);

						remainingBytes -= todo;
					}
				}
				catch (CUsrAbortException ex) {
					copyError = ex;
					BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:AddFromStream Abort {0}\n", ex.Message));
				}
				catch (Exception ex) {
					copyError = ex;
					BrariFen.CBrariFen.Instance.TraceError(string.Format("CDirectoryTree:AddFromStream Error copying data {0}\n", ex.Message));
				}
				finally {
					m_fs.CloseWriteStream();
				}
			}
			if (copyError != null) {
				// the entry goes, with its blocks, and the list shows it
				m_fs.EntryDefsTable.Remove(dEntryPosition, true);
				ScanEntryDefs();
				throw new CError("Failed to copy the data", copyError);
			}

			ScanEntryDefs();
		}
	}
}
