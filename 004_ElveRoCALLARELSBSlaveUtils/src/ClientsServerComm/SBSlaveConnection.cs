/*
 * Represents one controller connection on the slave side: it opens and closes the link through the
 * owning client object and answers incoming bus requests. The constructor builds one handler
 * object per telegram kind and files it in a table under each command byte it serves.
 * ForwardRequest looks up the first data byte in that table, lets the handler or a NAK build the
 * reply, and returns the reply through the client. The application plugs in its answers through
 * the On... properties, which store delegates straight into those handler objects. Open and close
 * run either synchronously or through Begin/End pairs that run the same call on a thread-pool
 * thread.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Resources;
using System.Net.Sockets;
using System.Threading;


using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.NorviLix.ClientsServerComm;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using PCDPort=ElveRo.CALLAREL.NorviLix.PCDPort;


namespace ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm
{
  using ElveRo.CALLAREL.NorviLix;
  using ElveRo.CALLAREL.NorviLix.Logging;

  public class SBSlaveConnection: ISBSlaveConnection
  {
    public const int INFINIT_TRANSACTION_TIMEOUT=-1;
    public const int DEFAULT_TRANSACTION_TIMEOUT=30000;

    /// <summary>
    /// Connection id returned by the open request; 0 means no controller connection is open, and
    /// Connected, PcdComOpen and PcdComClose all test for that.
    /// </summary>
    private int m_Pcdconn;
    private ISBSlaveClient_ConnectionIfc m_SBSlaveClient;
    private PcdStatus_Telegram m_PcdStatus_Telegram;
    private PcdVersion_Telegram  m_PcdVersion_Telegram;
    private PcdRdSBusStationNumber_Telegram m_PcdRdSBusStationNumber_Telegram;
    private PcdRdClock_Telegram m_PcdRdClock_Telegram;
    private PcdWrClock_Telegram m_PcdWrClock_Telegram;
    private PcdRdRTC_Telegram m_PcdRdRTC_Telegram;
    private PcdWrRTC_Telegram m_PcdWrRTC_Telegram;
    private PcdRdIOF_Telegram m_PcdRdIOF_Telegram;
    private PcdWrOF_Telegram m_PcdWrOF_Telegram;
    private PcdRdTextChar_Telegram m_PcdRdTextChar_Telegram;
    private PcdWrTextChar_Telegram m_PcdWrTextChar_Telegram;
    private PcdRdDBItem_Telegram m_PcdRdDBItem_Telegram;
    private PcdWrDBItem_Telegram m_PcdWrDBItem_Telegram;
    private PcdRdBlockSize_Telegram m_PcdRdBlockSize_Telegram;
    private PcdRdBlockAddress_Telegram m_PcdRdBlockAddress_Telegram;
    private int m_TransactionTimeout=DEFAULT_TRANSACTION_TIMEOUT;
    /// <summary>
    /// Maps each command byte to the handler object that serves it; several bytes can map to one
    /// object, as the three timer-read opcodes do.
    /// </summary>
    private Hashtable m_SupportedSBusTelegrams=new Hashtable();

    public bool Connected
    {
      get 
      {
        return m_Pcdconn!=0;
      }
    }
    /// <summary>
    /// Every command byte may appear in only one telegram's id list: Hashtable.Add throws
    /// ArgumentException on a duplicate key, which would make this constructor fail.
    /// </summary>
    public SBSlaveConnection(
      ISBSlaveClient_ConnectionIfc iISBSlaveClient
      )
    {
      m_SBSlaveClient=iISBSlaveClient;
      m_PcdStatus_Telegram=new PcdStatus_Telegram();
      // The status, timer read, timer write and flag telegrams each serve several opcodes, so each
      // of their bytes is added pointing at one shared instance.
      foreach(byte b in PcdStatus_Telegram.CMD_IDs)
      {
        m_SupportedSBusTelegrams.Add(b,m_PcdStatus_Telegram);
      }
      m_PcdVersion_Telegram=new PcdVersion_Telegram();
      m_SupportedSBusTelegrams.Add(PcdVersion_Telegram.CMD_ID,m_PcdVersion_Telegram);
      m_PcdRdSBusStationNumber_Telegram=new PcdRdSBusStationNumber_Telegram();
      m_SupportedSBusTelegrams.Add(PcdRdSBusStationNumber_Telegram.CMD_ID,m_PcdRdSBusStationNumber_Telegram);
      m_PcdRdClock_Telegram=new PcdRdClock_Telegram();
      m_SupportedSBusTelegrams.Add(PcdRdClock_Telegram.CMD_ID,m_PcdRdClock_Telegram);
      m_PcdWrClock_Telegram=new PcdWrClock_Telegram();
      m_SupportedSBusTelegrams.Add(PcdWrClock_Telegram.CMD_ID,m_PcdWrClock_Telegram);
      m_PcdRdRTC_Telegram=new PcdRdRTC_Telegram();
      foreach(byte b in PcdRdRTC_Telegram.CMD_IDs)
      {
        m_SupportedSBusTelegrams.Add(b,m_PcdRdRTC_Telegram);
      }
      m_PcdWrRTC_Telegram=new PcdWrRTC_Telegram();
      foreach(byte b in PcdWrRTC_Telegram.CMD_IDs)
      {
        m_SupportedSBusTelegrams.Add(b,m_PcdWrRTC_Telegram);
      }
      m_PcdRdIOF_Telegram=new PcdRdIOF_Telegram();
      foreach(byte b in PcdRdIOF_Telegram.CMD_IDs)
      {
        m_SupportedSBusTelegrams.Add(b,m_PcdRdIOF_Telegram);
      }
      m_PcdWrOF_Telegram=new PcdWrOF_Telegram();
      foreach(byte b in PcdWrOF_Telegram.CMD_IDs)
      {
        m_SupportedSBusTelegrams.Add(b,m_PcdWrOF_Telegram);
      }
      m_PcdRdTextChar_Telegram=new PcdRdTextChar_Telegram();
      m_SupportedSBusTelegrams.Add(PcdRdTextChar_Telegram.CMD_ID,m_PcdRdTextChar_Telegram);
      m_PcdWrTextChar_Telegram=new PcdWrTextChar_Telegram();
      m_SupportedSBusTelegrams.Add(PcdWrTextChar_Telegram.CMD_ID,m_PcdWrTextChar_Telegram);
      m_PcdRdDBItem_Telegram=new PcdRdDBItem_Telegram();
      m_SupportedSBusTelegrams.Add(PcdRdDBItem_Telegram.CMD_ID,m_PcdRdDBItem_Telegram);
      m_PcdWrDBItem_Telegram=new PcdWrDBItem_Telegram();
      m_SupportedSBusTelegrams.Add(PcdWrDBItem_Telegram.CMD_ID,m_PcdWrDBItem_Telegram);
      m_PcdRdBlockSize_Telegram=new PcdRdBlockSize_Telegram();
      m_SupportedSBusTelegrams.Add(PcdRdBlockSize_Telegram.CMD_ID,m_PcdRdBlockSize_Telegram);
      m_PcdRdBlockAddress_Telegram=new PcdRdBlockAddress_Telegram();
      m_SupportedSBusTelegrams.Add(PcdRdBlockAddress_Telegram.CMD_ID,m_PcdRdBlockAddress_Telegram);
    }
    /// <summary>
    /// Takes the same lock as the PcdConn getter, so a reader on another thread sees the new id.
    /// </summary>
    protected void SetPcdConn(int iPcdConn)
    {
      lock(this)
      {
        m_Pcdconn=iPcdConn;
      }
    }
    public ISBSlaveClient_ConnectionIfc SBSlaveClient
    {
      get
      {
        return m_SBSlaveClient;
      }
    }
    public int PcdConn
    {
      get
      {
        lock(this)
        {
          return m_Pcdconn;
        }
      }
    }

    public int TransactionTimeout
    {
      get
      {
        lock(this)
        {
          return m_TransactionTimeout;
        }
      }
      set
      {
        lock(this)
        {
          m_TransactionTimeout=value;;
        }
      }
    }
    /// <summary>
    /// Only SBUS_REQ requests are answered; any other command returns without sending anything. The
    /// first data byte selects the handler, and a reply is always sent back through the client:
    /// either the handler's own result or a reduced NAK when the byte has no entry.
    /// </summary>
    public void ForwardRequest(IRequest iRequest)
    {
      IRequest aResponse=null;
      if(RequestType.SBUS_REQ!=iRequest.Command)
      {
        return;
      }
      byte cmd=iRequest.Data[0];
      // Hashtable returns null for a missing key, which is the unsupported case below; the key is
      // a boxed byte, and boxed numbers match only stored keys of the same type.
      ISBSlaveRequestHandler iSBSlaveRequestHandler=(ISBSlaveRequestHandler)m_SupportedSBusTelegrams[cmd];
      SBSlaveClient.Logger.Log(LogMessageType.MISC,"ForwardRequest, sbus request of command:{0} received",cmd);
      if(null==iSBSlaveRequestHandler)
      {
        aResponse=PcdUtils.CreateNakReducedResponse(iRequest);
        SBSlaveClient.Logger.Log(LogMessageType.MISC,"ForwardRequest, sbus request of command:{0} not supported",cmd);
      }
      else
      {
        aResponse=iSBSlaveRequestHandler.HandleSBusRequest(iRequest);
      }
      m_SBSlaveClient.SendResponse(this,aResponse);
    }
    /// <summary>
    /// Thread-pool worker for BeginPcdComOpen: unpacks the parameter array in the order it was
    /// built (open data, then flags), runs the synchronous open, and hands any exception to CallCB
    /// instead of letting it escape the pool thread.
    /// </summary>
    protected void PcdComOpenAsynch(
      object state
      )
    {
      Exception ex=null;
      AAsyncResult aAsyncResult=(AAsyncResult)state;
      SBSlaveConnection self=(SBSlaveConnection)aAsyncResult.Self;

      try
      {
        self.PcdComOpen((PcdOpenData)((object[])aAsyncResult.Parameters)[0],(int)((object[])aAsyncResult.Parameters)[1]);
      }
      catch(Exception aEx)
      {
        ex=aEx;
      }
      aAsyncResult.CallCB(ex);
    }
    /// <summary>
    /// Sends an OPEN_REQ carrying connection id 0 and the serialized open data, waits for the
    /// client's reply, and takes the connection id from it; registering afterwards lets the client
    /// pair later traffic for that id with this object. Throws ERR_ALREADY_OPEN while an id is
    /// held.
    /// </summary>
    public void PcdComOpen(PcdOpenData pcdopendata,int flags)
    {
      if(PcdConn!=0)
      {
        throw new NorviLix.Exceptions.PcdException("PcdComOpen",ErrorCode.ERR_ALREADY_OPEN,"Connection already open","");
      }
      SBSlaveClient.Logger.Log(LogMessageType.TRACE,"{0} flags={1:X}","PcdComOpen",flags);
      IRequest request=new CRequest(RequestType.OPEN_REQ,0,(RequestFlags)flags,pcdopendata.ToByteArray());
      IRequest response=SBSlaveClient.SendRequest(this,request);
      m_Pcdconn=response.PcdConn;
      SBSlaveClient.RegisterConnection(this,m_Pcdconn);
    }
    /// <summary>
    /// Returns at once; the result object carries this instance and the parameters to the worker,
    /// plus the caller's callback and state.
    /// </summary>
    public IAsyncResult BeginPcdComOpen(
      PcdOpenData pcdopendata,
      int flags,
      System.AsyncCallback callback,
      object state
      )
    {
      object[] parameters=new object[]{pcdopendata,flags};
      AAsyncResult aAsyncResult=new AAsyncResult(this,parameters,callback,state);
      System.Threading.ThreadPool.QueueUserWorkItem(
        new WaitCallback(PcdComOpenAsynch)
        ,aAsyncResult);
      return aAsyncResult;
    }
    /// <summary>
    /// Blocks until the worker has signalled the wait handle, then lets HandleFailed deal with the
    /// exception recorded by CallCB; the using block disposes the result object on the way out.
    /// </summary>
    public void EndPcdComOpen(
      IAsyncResult asyncResult
      )
    {
      AAsyncResult aAsyncResult=(AAsyncResult)asyncResult;
      using(aAsyncResult)
      {
        aAsyncResult.AsyncWaitHandle.WaitOne();
        aAsyncResult.HandleFailed();
      }
    }
    protected void PcdComCloseAsynch(
      object state
      )
    {
      Exception ex=null;
      AAsyncResult aAsyncResult=(AAsyncResult)state;
      SBSlaveConnection self=(SBSlaveConnection)aAsyncResult.Self;

      try
      {
        self.PcdComClose((int)((object[])aAsyncResult.Parameters)[0]);
      }
      catch(Exception aEx)
      {
        ex=aEx;
      }
      aAsyncResult.CallCB(ex);
    }
    /// <summary>
    /// Unregisters before sending CLOSE_REQ and clears the id once SendRequest returns or throws,
    /// so a failed send still leaves the connection closed locally. Throws
    /// ERR_CLOSED when no id is held.
    /// </summary>
    public void PcdComClose(int flags)
    {
      if(PcdConn==0)
      {
        throw new NorviLix.Exceptions.PcdException("PcdComClose",ErrorCode.ERR_CLOSED,"Connection closed","");
      }
      SBSlaveClient.UnregisterConnection(this,m_Pcdconn);
      SBSlaveClient.Logger.Log(LogMessageType.TRACE,"{0} pcdconn={1} flags={2:X}","PcdComClose",PcdConn,flags);
      IRequest request=new CRequest(RequestType.CLOSE_REQ,PcdConn,(RequestFlags)flags,new byte[0]);
      try
      {
        SBSlaveClient.SendRequest(this,request);
      }
      finally
      {
        m_Pcdconn=0;
      }
    }
    /// <summary>
    /// Same pattern as BeginPcdComOpen, with flags as the only parameter.
    /// </summary>
    public IAsyncResult BeginPcdComClose(
      int flags,
      System.AsyncCallback callback,
      object state
      )
    {
      object[] parameters=new object[]{flags};
      AAsyncResult aAsyncResult=new AAsyncResult(this,parameters,callback,state);
      System.Threading.ThreadPool.QueueUserWorkItem(
        new WaitCallback(PcdComCloseAsynch)
        ,aAsyncResult);
      return aAsyncResult;
    }
    public void EndPcdComClose(
      IAsyncResult asyncResult
      )
    {
      AAsyncResult aAsyncResult=(AAsyncResult)asyncResult;
      using(aAsyncResult)
      {
        aAsyncResult.AsyncWaitHandle.WaitOne();
        aAsyncResult.HandleFailed();
      }
    }
    // --- telegram handling ---
    public PcdStatus_Telegram.DOnPcdRdStatus OnPcdRdStatus
    {
      // These properties read and write the hook stored in the matching handler object, so a hook
      // set here is the one that handler calls when ForwardRequest routes its command byte to it;
      // a telegram whose hook is left null answers with a NAK, as the timer handler does.
      get {return m_PcdStatus_Telegram.OnPcdRdStatus;}
      set {m_PcdStatus_Telegram.OnPcdRdStatus=value;}
    }  
    public PcdVersion_Telegram.DOnPcdRdVersion OnPcdRdVersion
    {
      get {return m_PcdVersion_Telegram.OnPcdRdVersion;}
      set {m_PcdVersion_Telegram.OnPcdRdVersion=value;}
    }
    public PcdRdSBusStationNumber_Telegram.DOnPcdRdSBusStationNumber OnPcdRdSBusStationNumber
    {
      get {return m_PcdRdSBusStationNumber_Telegram.OnPcdRdSBusStationNumber;}
      set {m_PcdRdSBusStationNumber_Telegram.OnPcdRdSBusStationNumber=value;}
    }  
    public PcdRdClock_Telegram.DOnPcdRdClock OnPcdRdClock
    {
      get {return m_PcdRdClock_Telegram.OnPcdRdClock;}
      set {m_PcdRdClock_Telegram.OnPcdRdClock=value;}
    }  
    public PcdWrClock_Telegram.DOnPcdWrClock OnPcdWrClock
    {
      get {return m_PcdWrClock_Telegram.OnPcdWrClock;}
      set {m_PcdWrClock_Telegram.OnPcdWrClock=value;}
    }  
    public PcdRdRTC_Telegram.DOnPcdRdRTC OnPcdRdRTC
    {
      get {return m_PcdRdRTC_Telegram.OnPcdRdRTC;}
      set {m_PcdRdRTC_Telegram.OnPcdRdRTC=value;}
    }  
    public PcdWrRTC_Telegram.DOnPcdWrRTC OnPcdWrRTC
    {
      get {return m_PcdWrRTC_Telegram.OnPcdWrRTC;}
      set {m_PcdWrRTC_Telegram.OnPcdWrRTC=value;}
    }  
    public PcdRdIOF_Telegram.DOnPcdRdIOF OnPcdRdIOF
    {
      get {return m_PcdRdIOF_Telegram.OnPcdRdIOF;}
      set {m_PcdRdIOF_Telegram.OnPcdRdIOF=value;}
    }  
    public PcdWrOF_Telegram.DOnPcdWrOF OnPcdWrOF
    {
      get {return m_PcdWrOF_Telegram.OnPcdWrOF;}
      set {m_PcdWrOF_Telegram.OnPcdWrOF=value;}
    }  
    public PcdRdTextChar_Telegram.DOnPcdRdTextChar OnPcdRdTextChar
    {
      get {return m_PcdRdTextChar_Telegram.OnPcdRdTextChar;}
      set {m_PcdRdTextChar_Telegram.OnPcdRdTextChar=value;}
    } 
    public PcdWrTextChar_Telegram.DOnPcdWrTextChar OnPcdWrTextChar
    {
      get {return m_PcdWrTextChar_Telegram.OnPcdWrTextChar;}
      set {m_PcdWrTextChar_Telegram.OnPcdWrTextChar=value;}
    } 
    public PcdRdDBItem_Telegram.DOnPcdRdDBItem OnPcdRdDBItem
     {
       get {return m_PcdRdDBItem_Telegram.OnPcdRdDBItem;}
       set {m_PcdRdDBItem_Telegram.OnPcdRdDBItem=value;}
     }
    public PcdWrDBItem_Telegram.DOnPcdWrDBItem OnPcdWrDBItem
    {
      get {return m_PcdWrDBItem_Telegram.OnPcdWrDBItem;}
      set {m_PcdWrDBItem_Telegram.OnPcdWrDBItem=value;}
    }
    public PcdRdBlockSize_Telegram.DOnPcdRdBlockSize OnPcdRdBlockSize
    {
      get {return m_PcdRdBlockSize_Telegram.OnPcdRdBlockSize;}
      set {m_PcdRdBlockSize_Telegram.OnPcdRdBlockSize=value;}
    }
    public PcdRdBlockAddress_Telegram.DOnPcdRdBlockAddress OnPcdRdBlockAddress
    {
      get {return m_PcdRdBlockAddress_Telegram.OnPcdRdBlockAddress;}
      set {m_PcdRdBlockAddress_Telegram.OnPcdRdBlockAddress=value;}
    }
    /// <summary>
    /// The four static helpers pass straight through to PCDConv, converting between text, the
    /// controller's FFP float format and IEEE floats.
    /// </summary>
    public static uint PcdAToFFP(string nbr,out int status)
    {
      return NorviLix.PCDConv.PcdAToFFP(nbr,out status);
    }
    public static string PcdFFPToA(uint ffp)
    {
      return NorviLix.PCDConv.PcdFFPToA(ffp);
    }
    public static float PcdFFPToIEEE(uint ffp)
    {
      return NorviLix.PCDConv.PcdFFPToIEEE(ffp);
    }
    public static uint PcdIEEEToFFP(float f)
    {
      return NorviLix.PCDConv.PcdIEEEToFFP(f);
    }
  }
}
