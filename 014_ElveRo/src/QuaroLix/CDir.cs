namespace ElveRo.QuaroLix
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.IO;
	using ElveRo.BrariFen;

	/// <summary>
	/// A directory of the file system.
	/// </summary>
	[ComVisible(false)]
	internal class CDir : CFileAndDirectory
	{
		/// <summary>
		/// The sub-directory list of this directory
		/// </summary>
		internal List<CDir>		m_subDirs;
		/// <summary>
		/// The list of files in the sub-director
		/// </summary>
		internal List<CFile>	m_files;


		public CDir[] SubDirs
		{
			get
			{
				CDir[]	dirs = new CDir[m_subDirs.Count];
				m_subDirs.CopyTo(dirs, 0);
				return dirs;
			}
		}

		public CFile[] Files
		{
			get
			{
				CFile[] files = new CFile[m_files.Count];
				m_files.CopyTo(files, 0);
				return files;
			}
		}

		internal CDir(FileSys fs, string fname, byte type, byte access, byte group, uint position, uint parent)
			: base(fs, fname, type, access, group, position, parent)
		{
			m_subDirs = new List<CDir>();
			m_files = new List<CFile>();
		}

		/// <summary>
		/// Used for debugging only
		/// </summary>
		public override string ToString()
		{
			return "D " + base.ToString();
		}

		/// <summary>
		/// Find this directory or a sub-directory by its entry position
		/// </summary>
		/// <param name="position">Entry position of the directory</param>
		internal CDir findSubDir(uint position)
		{
			if (m_position == position)
				return this;
			if (m_subDirs.Count == 0)
				return null;
			foreach (CDir d in m_subDirs) {
				CDir d1 = (CDir)d;
				if (d1.m_position == position)
					return d1;
			}
			// Recurse...
			foreach (CDir d in m_subDirs) {
				CDir d1 = (CDir)d;
				CDir d2 = d1.findSubDir(position);
				if (d2 != null)
					return d2;

			}
			return null;
		}

		internal void Dump(TextWriter tw, int ident)
		{
			if (m_fname != null) {
				// Dump directory information
				string s = new string(' ', ident);
				tw.Write(s);
				tw.WriteLine(ToString());
			}

			foreach (CDir dir in this.SubDirs) {
				dir.Dump(tw, ident + 2);
			}
			foreach (CFile f in this.Files) {
				string s = new string(' ', ident + 2);
				tw.Write(s);
				tw.WriteLine(f.ToString());
			}
		}
	}
}
