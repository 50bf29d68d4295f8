namespace ElveRo.QuaroLix
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using ElveRo.BrariFen;

	/// <summary>
	/// Common base for files and directories of the file system.
	/// </summary>
	[ComVisible(false)]
	internal class CFileAndDirectory
	{
		// What file system is this part of
		internal FileSys m_fs;

		// Information regarding this object the file position of its entry def is the key
		internal string m_fname;
		internal uint	m_position;
		internal uint	m_parent;
		internal byte	m_type;
		internal byte	m_access, m_group;

		/// <summary>
		/// Progress notification for long operations
		/// </summary>
		public event ProgressEvent	OnProgress;

		internal CFileAndDirectory(FileSys fs, string fname, byte type, byte access, byte group, uint position, uint parent)
		{
			m_fs = fs;

			m_fname = fname;
			m_type = type;
			m_access = access;
			m_group = group;
			m_position = position;
			m_parent = parent;
			OnProgress = null;
		}

		public override string ToString()
		{
			return string.Format("{0} E:{1:X8} P:{2:X8} A:{3:X2} G:{4:X2}",
				m_fname, m_position, m_parent, m_access, m_group);
		}

		/// <summary>
		/// access the filename
		/// </summary>
		public string Filename
		{
			get { return m_fname; }
		}
		/// <summary>
		/// access the type info
		/// </summary>
		public byte Type
		{
			get { return m_type; }
		}
		/// <summary>
		/// access the acces info
		/// </summary>
		public byte Access
		{
			get { return m_access; }
		}
		/// <summary>
		/// access the group
		/// </summary>
		public byte Group
		{
			get { return m_group; }
		}
		/// <summary>
		/// access the position in the fs
		/// </summary>
		public uint Position
		{
			get { return m_position; }
		}
		/// <summary>
		/// access the parant
		/// </summary>
		public uint Parent
		{
			get { return m_parent; }
		}

		/// <summary>
		/// Remove file or directory entry
		/// </summary>
		/// <returns>Indicate if all is OK</returns>
		public virtual bool Remove()
		{
			return m_fs.EntryDefsTable.Remove(m_position, true);
		}

		/// <summary>
		/// Rename or change access 
		/// </summary>
		/// <param name="newFileName">New file name to use</param>
		public void Rename(string newFileName, byte newAccess, byte newGroup)
		{
			if (newFileName != null && newFileName.Length > 0) {
				m_fname = newFileName;
			}
			m_access = newAccess;
			m_group = newGroup;
		}

		protected bool FireProgress(string fromFile, string toFile, int progress, ProgressOp op)
		{
			if (OnProgress == null)
				return true;

			ProgressEventArgs ea = new ProgressEventArgs(fromFile, toFile, progress, op);
			try {
				return OnProgress(this, ea);
			}
			catch (System.Exception) {
				return true;
			}
		}
	}
}
