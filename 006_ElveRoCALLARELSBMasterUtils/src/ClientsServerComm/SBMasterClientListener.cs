using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils.ClientsServerComm
{
  /// <summary>
  /// Listens for new client connections
  /// </summary>
  public class SBMasterClientListener
  {
    /// <summary>
    /// call back function to handle notifications from the SLL
    /// </summary>
    ///  <param name="aSocket">the client connection socket</param>
    /// <returns>client_server interface object</returns>
    public delegate ISBMasterClient_ServerIfc FOnNewConnction(Socket aSocket);

    /// <summary>
    /// call back function to handle notifications from the SLL
    /// </summary>
    /// <param name="state">notification state</param>
    public delegate void FOnTerminated(Object state);

    protected ISBMasterServer m_ISBMasterServer;
    protected FOnTerminated m_OnTerminate;
    protected FOnNewConnction m_OnNewConnection;
    protected Socket m_Listener;

    //--------------
    // Constructors
    //--------------
    public SBMasterClientListener(ISBMasterServer iISBMasterServer) : this(iISBMasterServer, null, null)
    {
    }

    public SBMasterClientListener(ISBMasterServer iISBMasterServer, FOnNewConnction iOnNewConnection, FOnTerminated iOnTerminate)
    {
      m_ISBMasterServer = iISBMasterServer;
      m_OnTerminate = iOnTerminate;
      m_OnNewConnection = iOnNewConnection;
    }

    #region Properties
    //--------------
    // Properties
    //--------------
    public FOnTerminated OnTerminate
    {
      get { return m_OnTerminate; }
      set { m_OnTerminate = value; }
    }

    public FOnNewConnction OnNewConnction
    {
      get { return m_OnNewConnection; }
      set { m_OnNewConnection = value; }
    }
    #endregion

    #region Public methods
    //--------------
    // PUBLIC METHODS
    //--------------

    /// <summary>
    /// Start listening on a given socket
    /// </summary>
    /// <param name="iIPEndPoint">The end point to listen on</param>
    public void StartListening(System.Net.IPEndPoint iIPEndPoint)
    {
      if (m_Listener != null)
        return;

      m_Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      m_Listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
      m_Listener.Bind(iIPEndPoint);
      m_Listener.Listen(10);
      m_Listener.BeginAccept(new AsyncCallback(AcceptEventHandler), m_Listener);
    }

    /// <summary>
    /// Shutdown the listener thread that listens for new client connections
    /// </summary>
    public void StopListening()
    {
      lock (this)
      {
        m_Listener.Close();
        m_Listener = null;
      }
    }
    #endregion

    #region private methods
    //--------------
    // PROTECTED METHODS
    //--------------

    /// <summary>
    /// Socket callback method handles new connections
    /// </summary>
    /// <param name="ar">socket state info</param>
    protected void AcceptEventHandler(IAsyncResult ar)
    {
      Socket handler = null;
      bool bError = false;
      Socket listener = (Socket)ar.AsyncState;

      try
      {
        handler = listener.EndAccept(ar);
      }
      catch (Exception)
      {
        bError = true;
      }

      if (!bError)
      {
        try
        {
          if (m_OnNewConnection != null)
            m_OnNewConnection(handler);
          else //internal connection handling
          {
            new SBMasterStubClient(m_ISBMasterServer, handler);
          }
        }
        catch (Exception)
        {
          handler.Close();
        }

        try
        {
          listener.BeginAccept(new AsyncCallback(AcceptEventHandler), listener);
        }
        catch (Exception)
        {
          if (m_OnTerminate != null)
            m_OnTerminate(this);
        }
      }
      else
      {
        if (m_OnTerminate != null)
          m_OnTerminate(this);
      }
    } 
    #endregion
  }
}
