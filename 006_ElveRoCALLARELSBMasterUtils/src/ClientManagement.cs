/*
 * Keeps open PCD links: each pairs a communication plugin, its open data and the owning client.
 * PcdConnectionList gives each link an integer handle from 1 to 32767 and stores it in a
 * Hashtable. Every read or change locks on that table, so threads can share one list. Callers look
 * a link up by handle, by port and device, or by client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils
{
	public class PcdConnection
	{
		private ICommPlugin m_plugin;
		private PcdOpenData m_pcdopendata;
		private ISBMasterClient_ServerIfc m_sbmasterClient;

		public PcdConnection(ICommPlugin pcdPlugin, PcdOpenData pcdopendata, ISBMasterClient_ServerIfc sbmasterClient)
		{
			m_plugin = pcdPlugin;
			m_pcdopendata = pcdopendata;
			m_sbmasterClient = sbmasterClient;
		}
		~PcdConnection()
		{
		}
		
		public ICommPlugin Plugin
		{
			get { return m_plugin; }
		}
		public PcdOpenData Pcdopendata
		{
			get { return m_pcdopendata; }
		}
		public ISBMasterClient_ServerIfc SBMasterClient
		{
			get { return m_sbmasterClient; }
		}
	}

	public class PcdConnectionList
	{
		/// <summary>
		/// Highest handle Add will assign; after it, handle search wraps back to 1.
		/// </summary>
		static int m_maxIndex = 32767;  // max 0x7FFF possible

		int m_nextIndex;
		Hashtable m_pcdConnList;    // of PcdConnection

		public PcdConnectionList()
		{
			m_nextIndex = 1;			// skip 0 (=no connection present)
			m_pcdConnList = new Hashtable();
		}

		~PcdConnectionList()
		{
			DeleteAll();
		}

		/// <summary>
		/// Returns the new handle, or 0 when every handle is taken; on 0 nothing is stored.
		/// </summary>
		public int Add( PcdConnection p )
		{
			int idx;
			int retryFromBegin = 0;

			lock (m_pcdConnList)
			{
				// The search starts after the last handle given out. Example: if 32767 is next but
				// taken, idx becomes 1 and searching continues upward; reaching 32767 a second
				// time gives up with 0.
				idx = m_nextIndex;
				while (m_pcdConnList.Contains(idx))
				{
					if ( idx == m_maxIndex )
					{
						if (retryFromBegin == 0)
						{
							idx = 1;
							retryFromBegin = 1;
						}
						else
						{
							idx = 0;
							break;
						}
					}
					else
					{
						idx++;
					}
				}

				if (idx > 0)
				{
					m_pcdConnList.Add(idx, p);
				}

				// After a failed search (idx 0) or a wrap at 32767, the next search starts again
				// at 1.
				m_nextIndex = (idx >= m_maxIndex) ? 1 : idx + 1;
			}

			return idx;
		}

		public void Delete(int index)
		{
			lock (m_pcdConnList)
			{
				if (m_pcdConnList.Contains(index))
				{
					m_pcdConnList.Remove(index);
				}
			}
		}

		public void Delete(PcdConnection p)
		{
			// Matching keys are collected first because removing entries while enumerating Keys
			// would break the enumeration.
			ArrayList deleteIndex = new ArrayList();

			lock (m_pcdConnList)
			{
				foreach (int k in m_pcdConnList.Keys)
				{
					if (m_pcdConnList[k] == p)
					{
						deleteIndex.Add(k);
					}
				}

				foreach (int i in deleteIndex)
				{
					m_pcdConnList.Remove(i);
				}
			}
		}

		public void DeleteAll()
		{
			lock (m_pcdConnList)
			{
				m_pcdConnList.Clear();
				m_nextIndex = 1;
			}
		}

		/// <summary>
		/// Unknown handles yield null instead of throwing.
		/// </summary>
		public PcdConnection this[int index]
		{
			get
			{
				PcdConnection p=null;
				lock (m_pcdConnList)
				{
					if (m_pcdConnList.Contains(index))
					{
						p = (PcdConnection)m_pcdConnList[index];
					}
				}

				return p;
			}
		}

		public int Count
		{
			get
			{
				int count;
				lock (m_pcdConnList)
				{
					count = m_pcdConnList.Count;
				}

				return count;
			}
		}

		public int[] Indexes 
		{
			get 
			{
				int[] indexes;
				lock (m_pcdConnList)
				{
					// Copies the keys under the lock, so callers get a snapshot they can iterate
					// while the list changes.
					indexes = new int[m_pcdConnList.Count];
					m_pcdConnList.Keys.CopyTo(indexes,0);
				}

				return indexes;
			}
		}

		public PcdConnection FindPlugin(PCDPort port, int device)
		{
			PcdConnection connFound = null;

			lock (m_pcdConnList)
			{
				// Only the first match is returned, and Hashtable order is unspecified.
				foreach (PcdConnection pcdConn in m_pcdConnList.Values)
				{
					if (pcdConn.Pcdopendata.Port == port && pcdConn.Pcdopendata.Device == device)
					{
						connFound = pcdConn;
						break;
					}
				}
			}

			return connFound;

		}

		public List<PcdConnection> FindConnectionsOfClient(ISBMasterClient_ServerIfc iClient)
		{
			List<PcdConnection> list = new List<PcdConnection>();

			lock (m_pcdConnList)
			{
				foreach (int i in m_pcdConnList.Keys)
				{
					PcdConnection pcdConn = (PcdConnection)m_pcdConnList[i];
					// Compares by reference.
					if (pcdConn.SBMasterClient == iClient)
					{
						list.Add(pcdConn);
					}
				}
			}

			return list;

		}
	}
}
