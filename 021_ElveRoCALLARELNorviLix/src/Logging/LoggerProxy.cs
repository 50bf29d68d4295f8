/*
 * Forwards log messages and log-history queries to the logger exposed by an ILoader. One lock
 * covers these calls and ReplaceLoggerProxy, so a swap of loader and source never interleaves with
 * a call in progress. Without a loader, logging does nothing and the history query returns null.
 */
using System;
using System.Threading;
using System.Text;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.NorviLix.Logging
{
	public class LoggerProxy
	{
		ILoader       mLoader;
		ILogSource    mLogSource;
		/// <summary>
		/// When true, Log prefixes each message with the caller's managed thread id.
		/// </summary>
		bool m_IncludeThreadID;

		object m_SyncObject = new object();

		public LoggerProxy()
		{}

		public LoggerProxy(ILoader iLoader, ILogSource iLogSource)
			: this(iLoader, iLogSource, false)
		{
		}

		public LoggerProxy(ILoader iLoader, ILogSource iLogSource, bool iIncludeThradID)
		{
			mLoader    = iLoader;
			mLogSource = iLogSource;
			m_IncludeThreadID = iIncludeThradID;
		}

		~LoggerProxy()
		{
		}

		/// <summary>
		/// Copies only the loader and log source from the other proxy; this instance keeps its own
		/// thread-id setting.
		/// </summary>
		public void ReplaceLoggerProxy(LoggerProxy iLoggerProxy)
		{
			lock(m_SyncObject)
			{
				mLoader = iLoggerProxy.mLoader;
				mLogSource = iLoggerProxy.mLogSource;
			}
		}

		public void Log(LogMessageType type, string fmtMsg, params object[] objects)
		{
			string msg;
			lock (m_SyncObject)
			{
				try
				{
					if (mLoader != null) 
					{
						if (m_IncludeThreadID)
						{
							msg = String.Format("(ThraedID:{0}) ", Thread.CurrentThread.ManagedThreadId) + fmtMsg;
						}
						else
						{
							msg = fmtMsg;
						}
						// The prefix is prepended to the format string, so the objects still fill
						// its original placeholders; any exception from the logger is caught below
						// and dropped.
						mLoader.Logger.Log(mLogSource, type, msg, objects);
					}
				}
				catch
				{}
			}
		}

		public string[] GetLatestLogMessages(int lines, bool reverse)
		{
			string[] retVal = null;
			lock(m_SyncObject)
			{
				if (mLoader != null) 
				{
					retVal = mLoader.Logger.GetLatestLogMessages(lines,reverse);
				}
			}
			return retVal;
		}
		private static string HexFormat1(byte[] b)
		{
			int i,j;
			int len = b.Length;
			StringBuilder s = new StringBuilder(16*4+8);
			// For 20 bytes the loop runs twice: the first row has 16 hex pairs, the second has 4
			// pairs and 12 three-space pads so the character column lines up. For exactly 16 bytes
			// the check below stops an empty second row.
			for (i=0;i<len/16 + 1;i++)
			{
				if (i*16 == len)
					break;
				for (j=0;j<16;j++)
				{
					if (i*16 + j >= len)
						break;
					byte c = b[i*16 + j];
					int d = (int)Convert.ChangeType(c, typeof(int));
					s.AppendFormat("{0:X2} ",d);
				}
				for(;j<16;j++)
				{
					s.AppendFormat("   ");
				}
				for (j=0;j<16 && i*16 + j < len;j++)
				{
					byte c = b[i*16 + j];
					char d = (char)Convert.ChangeType(c, typeof(char));
					// Bytes outside 32 to 127 print as a dot.
					if (c < 32 || c > 127)
						d = '.';
					s.AppendFormat("{0}",d);
				}
				s.Append("\r\n");
			}

			return s.ToString();
		}

	}
}
