/*
 * Holds one progress report: source and destination names, a progress value and the operation
 * kind. All are set once in the constructor and exposed read-only.
 */
using System;
using System.Runtime.InteropServices;

namespace ElveRo.QuaroLix
{
	/// <summary>
	/// Progress event argument class
	/// </summary>
    [ComVisible(true)]
    [Guid("AACA98B4-A160-45a6-86F2-9A579D89C3BF")]
    public class ProgressEventArgs : System.EventArgs
	{
		private string m_srcFileName;
		private string m_dstFileName;
		private int m_progress;
		private ProgressOp m_op;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="srcFileName"></param>
		/// <param name="dstFileName"></param>
		/// <param name="progress"></param>
		/// <param name="op"></param>
		public ProgressEventArgs(string srcFileName, string dstFileName, int progress, ProgressOp op)
		{
			m_srcFileName = srcFileName;
			m_dstFileName = dstFileName;
			m_progress = progress;
			m_op = op;
		}

		public string SrcFileName { get { return m_srcFileName; } }
		public string DstFileName { get { return m_dstFileName; } }
		/// <summary>
		/// CFileInfo passes 0 here when an extraction starts.
		/// </summary>
		public int Progress { get { return m_progress; } }
		public ProgressOp Op { get { return m_op; } }

		/// <summary>
		/// To string.
		/// </summary>
		/// <returns></returns>
        public override string ToString()
        {
            // CFileInfo writes this text to its callback trace. For example, source a, destination
            // b, progress 0 and op E_EXTRACT give "S:a D:b P:0 O:E_EXTRACT".
            return string.Format("S:{0} D:{1} P:{2:D} O:{3}", m_srcFileName, m_dstFileName, m_progress, m_op.ToString());
        }
	
	}
}
