/*
 * Copies a folder tree: CopyTo records the destination, then Copy recreates each source folder
 * under it, copies that folder's files and recurses into its subfolders.
 */
using System;
using System.IO;

namespace ElveRo.CALLAREL.NorviLix.Helpers
{
	/// <summary>
	/// Directory helper,
	/// Support a recursive copy method
	/// </summary>
	public class DirectoryInfoEx
	{
		protected string m_SourcePath = null;
		protected string m_DestinationPath = null;

		public DirectoryInfoEx(string iSourcePath)
		{
			m_SourcePath = iSourcePath;
		}

		public void CopyTo(string iDestinationPath)
		{
			m_DestinationPath = iDestinationPath;
			Copy(m_SourcePath);
		}

		protected void Copy(string dir)
		{
			// Target paths are made by replacing the source path text, e.g. source C:\a,
			// destination D:\b and folder C:\a\x give D:\b\x.
			string localdir = dir.Replace(m_SourcePath,m_DestinationPath);

			// check if dir exists
			DirectoryInfo localdir_di = new DirectoryInfo(localdir);
			if (!localdir_di.Exists)
			{
				localdir_di.Create();
			}

			// get all files in directory and copy to dest dir
			string[] srcfiles = Directory.GetFiles(dir);			
			foreach (string s in srcfiles) 
			{
				string destfile = s.Replace(m_SourcePath,m_DestinationPath);
				// File.Copy without overwrite throws if the target file already exists.
				File.Copy(s,destfile);
			}
		
			// copy subdirectories
			string[] srcdirs = Directory.GetDirectories(dir);

			foreach (string s in srcdirs) 
			{
				Copy(s);
			}
		}
	}
}
