/*
 * Keeps PcdConnection objects in a Hashtable keyed by integer handles from 1 to 32767, and every
 * member locks on that table before touching it. Add hands out the next free handle, cycling
 * upward and wrapping back to 1, and writes that handle into the connection's PcdConn. Lookups
 * find a connection by port and device, by owning client, or by plugin plus S-Bus address. A
 * separate check reports S-Bus station clashes within one plugin. Handles can be released one at a
 * time, by connection, or all at once, and the finalizer clears the whole table.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    public class PcdConnectionList
    {
        private int m_nextIndex;
        /// <summary>
        /// Highest handle Add will return; 0 is never stored and means the table is full.
        /// </summary>
        private static int m_maxIndex = 32767;
        private Hashtable m_pcdConnList;


        public PcdConnectionList()
        {
            m_nextIndex = 1;
            m_pcdConnList = new Hashtable();
        }

        /// <summary>
        /// Empties the table when the object is finalized.
        /// </summary>
        ~PcdConnectionList()
        {
            DeleteAll();
        }

        /// <summary>
        /// Search starts at m_nextIndex and steps upward past taken handles. Example: with
        /// m_nextIndex 5 and handles 5 and 6 taken, it returns 7 and sets m_nextIndex to 8.
        /// </summary>
        public int Add(PcdConnection p) // returns 0 if list is full, otherwise the index of the new item
        {
            int rval;
            int nswrap = 0;

            lock (m_pcdConnList)
            {
                rval = m_nextIndex;
                // After 32767 has been handed out, m_nextIndex is 32768, so the search restarts at
                // 1.
                if (rval > m_maxIndex)
                    rval = 1;
                while (m_pcdConnList.Contains(rval))
                {
                    // Reaching the maximum the first time wraps to 1; reaching it a second time
                    // means every handle has been probed, so the loop gives up with 0.
                    if (rval == m_maxIndex)
                    {
                        if (0 == nswrap)
                        {
                            rval = 1;
                            nswrap = 1;
                        }
                        else
                        {
                            rval = 0; /* complete loop*/
                            break;
                        }
                    }
                    else
                        rval++;
                }

                if (0 != rval)
                {
                    p.PcdConn = rval;
                    m_pcdConnList.Add(rval, p);
                }
                // On failure rval is 0, so the next call starts again at 1.
                m_nextIndex = rval + 1;
            }//lock

            return rval;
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

        /// <summary>
        /// Compares stored values by reference. Keys are collected first and removed afterwards,
        /// because removing from a Hashtable while enumerating its Keys throws
        /// InvalidOperationException.
        /// </summary>
        public void Delete(PcdConnection p)
        {
            ArrayList removelist = new ArrayList();

            lock (m_pcdConnList)
            {
                // find all matching connections
                foreach (int i in m_pcdConnList.Keys)
                {
                    if (m_pcdConnList[i] == p)
                    {
                        removelist.Add(i);
                    }
                }
                // remove all matching connections from hashtable
                foreach (int i in removelist)
                {
                    m_pcdConnList.Remove(i);
                }
            }//lock
        }

        public void DeleteAll()
        {
            lock (m_pcdConnList)
            {
                m_pcdConnList.Clear();
                // Resets the counter as well, so numbering restarts at 1.
                m_nextIndex = 1;
            }
        }

        /// <summary>
        /// Returns the first connection whose settings match both port and device, or null.
        /// Hashtable order is unspecified, so if several connections match, which one comes back is
        /// not defined.
        /// </summary>
        public PcdConnection FindPlugin(PCDPort port, int device)
        {
            PcdConnection rval = null;

            lock (m_pcdConnList)
            {
                foreach (PcdConnection p in m_pcdConnList.Values)
                {
                    PcdOpenData pod = p.Pcdopendata;
                    if ((pod.Port == port) && (pod.Device == device))
                    {
                        rval = p;  // match found
                        break;
                    }
                }
            }
            return rval;
        }

        public List<PcdConnection> FindConnectionsOfClient(ISBSlaveClient_ServerIfc iClient)
        {
            List<PcdConnection> rval = new List<PcdConnection>();
            lock (m_pcdConnList)
            {
                foreach (int i in m_pcdConnList.Keys)
                {
                    PcdConnection p = (PcdConnection)m_pcdConnList[i];
                    // Reference comparison of the client objects.
                    if (p.SBSlaveClient == iClient)
                    {
                        rval.Add(p);
                    }
                }
            }
            return rval;
        }

        /// <summary>
        /// Only connections of the given plugin are checked. Among them, the first one matches if
        /// it lists the broadcast address, if the request itself is a broadcast, or if the
        /// request's address is one of its stations. A connection with an empty station list never
        /// matches, not even for a broadcast.
        /// </summary>
        public PcdConnection FindConnectionByPluginAndRequest(ICommPlugin iSource, IRequest iRequest)
        {
            lock (m_pcdConnList)
            {
                foreach (PcdConnection p in m_pcdConnList.Values)
                {
                    if (p.Plugin == iSource)
                    {
                        int[] stations = p.Pcdopendata.SBusStations;
                        for (int i = 0; i < stations.Length; i++)
                        {
                            if( NorviLix.Globals.PCD_BROADCAST == stations[i] ||								// our broadcast address ?
                                NorviLix.Globals.PCD_BROADCAST == iRequest.SBusAddress ||	// broadcast request?
                                iRequest.SBusAddress  == stations[i] )
                            {
                                return p;
                            }
                        }
                    }
                }
            }//lock
            return null;
        }

        /// <summary>
        /// Returns true on any overlap with a connection of the same plugin, or when either side
        /// lists the broadcast address. Example: an existing connection with stations {2,3} and new
        /// stations {3} gives true, while {4} gives false. The new list is only inspected against
        /// existing connections that have at least one station.
        /// </summary>
        public bool SBusAddressAlreadyInUse(ICommPlugin iSource, PcdOpenData iPcdOpenData)
        {
            lock (m_pcdConnList)
            {
                foreach (PcdConnection p in m_pcdConnList.Values)
                {
                    if (p.Plugin == iSource)
                    {
                        int[] stations = p.Pcdopendata.SBusStations;
                        for (int i = 0; i < stations.Length; i++)
                        {
                            if (NorviLix.Globals.PCD_BROADCAST == stations[i]) return true;	// our broadcast address ?
                            int[] iStations = iPcdOpenData.SBusStations;
                            for (int j = 0; j < iStations.Length; j++)
                            {
                                if (NorviLix.Globals.PCD_BROADCAST == iStations[j]) return true;
                                if (stations[i] == iStations[j]) return true;	// already in use
                            }
                        }
                    }
                }
            }//lock
            return false;
        }


        /// <summary>
        /// Returns null for an unknown handle instead of throwing.
        /// </summary>
        public PcdConnection this[int index]
        {
            get
            {
                PcdConnection rval = null;

                lock (m_pcdConnList)
                {
                    if (m_pcdConnList.Contains(index))
                    {
                        rval = (PcdConnection)m_pcdConnList[index];
                    }
                }
                return rval;
            }
        }

        public int Count
        {
            get
            {
                int rval;

                lock (m_pcdConnList)
                {
                    rval = m_pcdConnList.Count;
                }
                return rval;
            }
        }

        /// <summary>
        /// The keys are copied under the lock, so the caller gets a snapshot it can iterate while
        /// the list keeps changing.
        /// </summary>
        public int[] Indexes // return array of used indexes
        {
            get
            {
                int[] rval;

                lock (m_pcdConnList)
                {
                    rval = new int[m_pcdConnList.Count];
                    m_pcdConnList.Keys.CopyTo(rval, 0);
                }
                return rval;
            }
        }

    }

}
