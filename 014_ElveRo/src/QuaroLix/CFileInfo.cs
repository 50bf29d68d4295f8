using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using ElveRo.BrariFen;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// CFileInfo for the file Info.
    /// </summary>
    [Guid("B81DFAFE-75CA-48b3-8BE6-50611F26522E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class CFileInfo : ICFileInfo
    {
        private string m_pathName;
        private CFileAndDirectory m_info;
        private ProgressEvent m_onProgress;

        internal CFileInfo(string pathName, CDir info)
        {
            m_pathName = pathName;
            m_info = info;
            m_onProgress = null;
        }

        internal CFileInfo(string pathName, CFile info)
        {
            m_pathName = pathName;
            m_info = info;
            m_onProgress = null;
        }

		internal CFileAndDirectory Info { get { return IsFile ? (CFileAndDirectory)(m_info as CFile) : m_info as CDir; } }

        public static List<string> SplitPathname(string path)
        {
            return Utils.SplitFileName(path);
        }

        public string Pathname { get { return m_pathName; } }

        public bool IsFile { get { return m_info.Type == (byte)E_FS_FILE_TYPE.FS_FILE; } }

		/// <summary>
		/// Is file writable (or deletable)
		/// </summary>
		public bool IsWritable { get { return (m_info.Access & 3) != 0; } }

		/// <summary>
		/// File access as a string
		/// </summary>
        public string FileAccessStr { get { return CEntryDef.AccessTypeStr((E_FS_ACCESS_TYPE)m_info.Access); } }

		/// <summary>
		/// Group as a string
		/// </summary>
        public string GroupStr { get { return CEntryDef.GroupStr((E_FS_GROUP_TYPE)m_info.Group); } }

		/// <summary>
		/// File access as a byte
		/// </summary>
        public byte FileAccess { get { return m_info.Access; } }

		/// <summary>
		/// Group as a byte
		/// </summary>
        public byte FileGroup { get { return m_info.Group; } }

		/// <summary>
		/// File size in bytes
		/// </summary>
        public uint FileSize
        {
            get
            {
                uint resultSize = 0;
                uint sizeAdjust = 0;

                if (this.IsFile)
                {
                    CFile f = m_info as CFile;
                    // note that the total number of blocks includes the ending
                    // block which is not used. Need to subtract 1 for this
                    resultSize = (uint)(f.m_blocks.Count - 1);
                    sizeAdjust = f.m_eof[1];
                }
                // FileSize = (TotalNumberOfBlocks * BlockSize) + ((IndexOfLastBlock*BlockSize)+End of file)
                return (resultSize * m_info.m_fs.BlockSize) + sizeAdjust;
            }
        }

        public bool Extract(string destinationDirectory, string destinationFile)
        {
            CBrariFen.Instance.TraceTrace(string.Format("CFileInfo:Extract {0} to {1}\n", m_info.ToString(), Path.Combine(destinationDirectory ?? string.Empty, destinationFile)));
            if (this.IsFile)
            {
                string dstFile;
                if (destinationDirectory != null)
                {
                    try
                    {
                        if (!Directory.Exists(destinationDirectory))
                            Directory.CreateDirectory(destinationDirectory);
                        dstFile = Path.Combine(destinationDirectory, destinationFile);
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }
                }
                else
                    dstFile = destinationFile;

				//fire start event
                if(!FireProgress(this.Info.Filename, dstFile, 0, ProgressOp.E_EXTRACT))
				{
					throw new CUsrAbortException("Abort");
				}
				m_info.OnProgress += m_onProgress;
                try
                {
                    return (m_info as CFile).Extract(dstFile);
                }
                finally
                {
                    m_info.OnProgress -= m_onProgress;
                }
            }
            return false;
        }

        public bool Extract(Stream fp_writer)
        {
            CBrariFen.Instance.TraceTrace(string.Format("CFileInfo:Extract {0}\n", m_info.ToString()));
            if (this.IsFile)
            {
				if(!FireProgress(this.Info.Filename, "Stream", 0, ProgressOp.E_EXTRACT))
				{
					throw new CUsrAbortException("Abort");
				}
				m_info.OnProgress += m_onProgress;
                try
                {
                    return (m_info as CFile).Extract(fp_writer);
                }
                finally
                {
                    m_info.OnProgress -= m_onProgress;
                }
            }
            return false;
        }

        public bool Remove()
        {
            CBrariFen.Instance.TraceTrace(string.Format("CFileInfo:Remove {0}\n", m_info.ToString()));
            return m_info.m_fs.EntryDefsTable.Remove(m_info.Position, true);
        }

        public bool Rename(string path, byte fileAccess, byte fileGroup)
        {
            CBrariFen.Instance.TraceTrace(string.Format("CFileInfo:Rename {0}\n", m_info.ToString()));
            return m_info.m_fs.EntryDefsTable.Rename(m_info.Position, path, fileAccess, fileGroup);
        }

		public event ProgressEvent OnProgress
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)] 
			add { this.m_onProgress += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)] 
			remove { this.m_onProgress -= value; }
		}

        /// <summary>
        /// convert the path string to a list
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string SplitPathname()
        {
            List<string> l = ElveRo.QuaroLix.Utils.SplitFileName(this.Pathname);
            return string.Join(";", l.ToArray());
        }

        /// <summary>
        /// return a string representation of a file info
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_info.ToString() +
                string.Format(" {0} S:{1} {2} {3}", Pathname, this.FileSize, this.FileAccessStr, this.GroupStr);
        }

		/// <summary>
		/// Fire the progress event.
		/// If there is no event, allow process to continue
		/// If there is an event listener that crashes, catch it and allow process to continue
		/// </summary>
		/// <param name="fromFile"></param>
		/// <param name="toFile"></param>
		/// <param name="progress"></param>
		/// <param name="op"></param>
		/// <returns>true to continue process, false to abort</returns>
		private bool FireProgress(string fromFile, string toFile, int progress, ProgressOp op)
		{
			if(m_onProgress == null)
				return true;
			
			ProgressEventArgs e = new ProgressEventArgs(fromFile, toFile, progress, op);
			CBrariFen.Instance.TraceCallback(string.Format("CFileInfo:FireProgress {0}\n", e.ToString()));
			try
			{
				return m_onProgress(this, e);
			}
			catch (System.Exception)
			{
			}
			return true;
		}

    }
}
