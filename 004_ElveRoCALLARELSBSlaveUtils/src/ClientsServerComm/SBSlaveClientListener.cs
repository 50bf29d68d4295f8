/*
 * Accepts TCP clients on one IPv4 endpoint and hands each accepted socket to a factory delegate,
 * or to a new SBSlaveStubClient when none is set. Accepting runs as a chain of asynchronous calls:
 * each completion starts the next accept. The chain ends when the listening socket is closed, and
 * the terminate delegate is then called.
 */
using System;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm
{
  public class SBSlaveClientListener
  {
    public delegate void FOnTerminated(object state);
    public delegate ISBSlaveClient_ServerIfc FOnNewConnction(Socket aSocket);

    protected ISBSlaveServer m_ISBSlaveServer;
    protected FOnTerminated m_OnTerminate;
    protected FOnNewConnction m_OnNewConnection;
    protected Socket m_Listener;

    public FOnTerminated OnTerminate
    {
      get 
      {
        return m_OnTerminate;
      }
      set
      {
        m_OnTerminate=value;
      }
    }
    public FOnNewConnction OnNewConnction
    {
      get
      {
        return m_OnNewConnection;
      }
      set
      {
        m_OnNewConnection=value;
      }
    }
    public SBSlaveClientListener(ISBSlaveServer iISBSlaveServer,FOnNewConnction iOnNewConnection,FOnTerminated iOnTerminate)
    {
      m_ISBSlaveServer=iISBSlaveServer;
      m_OnTerminate=iOnTerminate;
      m_OnNewConnection=iOnNewConnection;
    }
    public SBSlaveClientListener(ISBSlaveServer iISBSlaveServer)
    {
      m_ISBSlaveServer=iISBSlaveServer;
      m_OnTerminate=null;
      m_OnNewConnection=null;
    }

    /// <summary>
    /// Does nothing if already listening. ReuseAddress is set before Bind so the port can be bound
    /// again soon after a previous listener closed; the listening socket itself is passed as the
    /// accept state so that the handler re-arms on the same socket.
    /// </summary>
    public void StartListening(IPEndPoint iIPEndPoint)
    {
      if(m_Listener!=null)
      {
        return;
      }
      m_Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      m_Listener.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
      m_Listener.Bind(iIPEndPoint);
      //queue up to 10 pending connections
      m_Listener.Listen(10);
      //call up the AcceptEventHandler method if the connection is accepted                                   
       m_Listener.BeginAccept(new AsyncCallback(AcceptEventHandler), m_Listener);

    }
 
    /// <summary>
    /// Closing the socket makes the pending accept complete with an exception in EndAccept, which
    /// the handler treats as the end of listening; clearing the field lets StartListening create a
    /// new socket.
    /// </summary>
    public void StopListening()
    {
      lock(this)
      {
        m_Listener.Close();
        m_Listener=null;
      }
    }
    /// <summary>
    /// A failure while building the client is only logged, and listening continues; only an
    /// EndAccept failure stops the chain and fires OnTerminate, with this listener as its argument.
    /// </summary>
    protected void AcceptEventHandler(IAsyncResult ar)
    {
      Socket remoteSocket = null;
      bool error=false;
      Socket workSocket = (Socket) ar.AsyncState;
      try
      {
        remoteSocket = workSocket.EndAccept(ar);
      }
      catch(Exception)
      {
        error=true;
      }
      if(!error)
      {
        try
        {
          if(m_OnNewConnection!=null)
          {
            m_OnNewConnection(remoteSocket);
          }
          else
          {
            new SBSlaveStubClient(m_ISBSlaveServer,remoteSocket);
          }
        }
        catch(Exception ex)
        {
          Globals.Logger.Log(
            LogMessageType.ERROR,
            "SBSlaveConnectionListerner.AcceptEventHandler: Error while creating SBSlaveStubClient: {0}",
            ex.Message);
          remoteSocket.Close();
        }
        //accept the next connection
        try
        {
          workSocket.BeginAccept(new AsyncCallback(AcceptEventHandler), workSocket);
        }
        catch(Exception)
        {
          if(m_OnTerminate!=null)
          {
            m_OnTerminate(this);
          }
        }
      }
      else
      {
        if(m_OnTerminate!=null)
        {
          m_OnTerminate(this);
        }
      }
    }
  }
}
