/*
 * Holds the plugin, the open data and the client interface that belong to one PCD connection.
 * These are fixed at construction, and a PcdConn number is assigned later through its setter.
 */
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;


namespace ElveRo.CALLAREL.SBSlaveUtils
{
    public class PcdConnection
    {

        // --------------------------------------------------------------------------------------------

        public PcdConnection(ICommPlugin pcdPlugin, PcdOpenData pcdopendata, ISBSlaveClient_ServerIfc sbSlaveClient)
        {
            // The values are stored as given, and null is not rejected here, so the getters can
            // return null.
            m_plugin = pcdPlugin;
            m_pcdopendata = pcdopendata;
            m_sbSlaveClient = sbSlaveClient;
        }
        // --------------------------------------------------------------------------------------------

        ~PcdConnection()
        {
        }

        // --------------------------------------------------------------------------------------------

        public ICommPlugin Plugin
        {
            get { return m_plugin; }
        }

        // --------------------------------------------------------------------------------------------

        public PcdOpenData Pcdopendata
        {
            get { return m_pcdopendata; }
        }

        // --------------------------------------------------------------------------------------------

        public ISBSlaveClient_ServerIfc SBSlaveClient
        {
            get { return m_sbSlaveClient; }
        }

        // --------------------------------------------------------------------------------------------

        public int PcdConn
        {
            // PcdConn is the only member that can change after construction, and it reads 0 until
            // a caller sets it.
            get { return m_PcdConn; }
            set { m_PcdConn = value; }
        }

        // --------------------------------------------------------------------------------------------

        private ICommPlugin m_plugin = null;
        /// <summary>
        /// Open data passed to the constructor, exposed read-only through Pcdopendata.
        /// </summary>
        private PcdOpenData m_pcdopendata;
        private int m_PcdConn;
        private ISBSlaveClient_ServerIfc m_sbSlaveClient = null;

    }
}
