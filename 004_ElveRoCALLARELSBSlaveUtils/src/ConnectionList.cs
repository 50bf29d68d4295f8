/*
 * Keeps a table of open connections keyed by an integer ID. Every member locks the same Hashtable,
 * so adds, removals, lookups and the key snapshot can be called from several threads. Looking up
 * an unknown ID gives null rather than an exception.
 */
using System;
using System.Collections;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    public class ConnectionList
    {
        public ConnectionList()
        {
        }
        ~ConnectionList()
        {
        }

        public void Add(int ipcdConn, ISBSlaveConnection iConnection)
        {
            lock(m_pcdConnList)
            {
                // Hashtable.Add throws on a key that is already present, so an ID must be deleted
                // before it can be reused.
                m_pcdConnList.Add(ipcdConn, iConnection);
            }
        }

        public void Delete(int ipcdConn)
        {
            lock(m_pcdConnList)
            {
                // Removing an absent ID does nothing.
                if(m_pcdConnList.Contains(ipcdConn))
                {
                    m_pcdConnList.Remove(ipcdConn);
                }
            }
        }

        public void Delete(ISBSlaveConnection iConnection)
        {
			// Matching keys are collected first and removed after the loop, because changing a
			// Hashtable while enumerating its keys throws. One connection may be stored under
			// several IDs, and all of them are removed.
			ArrayList toBeRemoved = new ArrayList();
			
			lock(m_pcdConnList)
			{
				foreach( int key in m_pcdConnList.Keys )
				{
					// This compares references, so only the same connection object matches.
					if(m_pcdConnList[key] == iConnection)
						toBeRemoved.Add(key);
				}

				foreach(int key in toBeRemoved)
				{
					m_pcdConnList.Remove(key);
				}
			}
        }
  
        public void DeleteAll()
        {
            lock(m_pcdConnList)
            {
                m_pcdConnList.Clear();
            }
        }

        public ISBSlaveConnection this [int index]
        {
            get 
            {
                ISBSlaveConnection conn = null;

                lock(m_pcdConnList)
                {
					if(m_pcdConnList.Contains(index))
					{
						conn = (ISBSlaveConnection)m_pcdConnList[index];
					}
				}

                return conn;
            }
        }

        public int Count
        {
            get { int ret; lock(m_pcdConnList){ret = m_pcdConnList.Count;} return ret;}
        }
	
        public int[] Indexes
        {
            get 
            {
                int[] val;

                lock(m_pcdConnList)
                {
                    val = new int[m_pcdConnList.Count];
                    // The keys are copied under the lock, so the caller gets a snapshot that later
                    // adds or deletes do not change; the order follows the Hashtable, not the
                    // order of insertion.
                    m_pcdConnList.Keys.CopyTo(val, 0);
                }

                return val;
            }
        }

		private Hashtable m_pcdConnList    = new Hashtable();
    }
}
