/*
 * Turns plugin requests into framed telegrams and exchanges them with a remote station over a TCP
 * socket. IComm.FormatTelegram records the request, FDL address and endpoint, then
 * PreWriteTelegram connects, activates a source SAP when needed and picks the protocol number, and
 * only then does the protected FormatTelegram build the bytes. IComm.Send transmits the frame,
 * arms the dispatcher, starts a receive and blocks on the request's WaitOne; incoming bytes reach
 * the dispatcher through DispatchByte. The flags m_IsActivateSap and m_IsCloseSap switch
 * FormatTelegram between the SAP activation, SAP close and normal layouts, so they must be set
 * before it is called and cleared afterwards.
 */
using System;
using System.Diagnostics;
using System.Net;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.Core.Util;
using ElveRo.CALLAREL.SB_PluginUtils;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Serialize;
using ElveRo.CALLAREL.NorviLix.Logging;
using System.Net.Sockets;
using ElveRo.CALLAREL.NorviLix;


namespace ElveRo.CALLAREL.SBMaster_ProfiPlugin
{
  public class CSCProfiComm : PlgComm, IComm
  {
    public CSCProfiComm()
    {
      // Stays -1 until PreWriteTelegram sets it to 2 or 0; FormatTelegram writes it into the PCD
      // socket header of normal telegrams.
      m_nProtocol = -1;
      try
      {
        m_FdlSSap     = Globals.PCD_NETLINK_SRC_SAP;
        m_FdlDSap     = Globals.PCD_NETLINK_DST_SAP;
        m_FdlBSap   = Globals.PCD_NETLINK_DST_B_SAP;
        // One entry per FDL station address 0..125, each holding the destination SAP recorded for
        // that station; 255 means none is recorded and GetFdlDSap falls back to m_FdlDSap. A
        // station address of 126 or more throws IndexOutOfRangeException wherever the map is
        // indexed.
        m_FdlStationMap = new int [126];

        // valeur par defaut 255
        for (int x=0; x<126; x++ )
        {
          m_FdlStationMap[x] = 255;
        }
        
        // The socket reports back through these callbacks; OnNoResponse is overridden below so a
        // timeout resets the FDL state first.
        m_CommSocket = new PlgSocketClient(true, OnReceive, OnNoResponse, OnError);
        m_Dispatcher = new CSCProfiDispatcher(this);
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "CSCProfiComm -> Error:{0}", Ex.Message);
      }

    }

    /// <summary>
    /// Exceptions are caught here because an exception escaping a finalizer ends the process.
    /// </summary>
    ~CSCProfiComm()
    {
      try
      {
        Dispose(false);
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "~CSCCommManager -> Error:{0}", Ex.Message);
      }
    }

    /// <summary>
    /// Sends a bare message header with length 0 and the FDL_EmptyMessage code. It reuses the
    /// current FDL sequence number without advancing it. Any failure is logged and gives false.
    /// </summary>
    public bool EmptyMessage()
    {
      bool Result = false;
      try
      {
        // message vide
        MessageHeader lMessageHeader = new MessageHeader();
        lMessageHeader.msg_rx = 0x00;
        lMessageHeader.msg_tx = 0xFF;
        lMessageHeader.msg_ln = 0x00;
        lMessageHeader.msg_nr = GetFdlSequence(false);
        lMessageHeader.msg_a = 0xFF;
        lMessageHeader.msg_f = 0x00;
        lMessageHeader.msg_b = (byte)Globals.FDL_EmptyMessage;
        lMessageHeader.msg_e = 0x00;
        byte[] Buffer = CSerialize.ToByteArray(lMessageHeader);
        m_CommSocket.Send(Buffer, false);
        Globals.Logger.Log(LogMessageType.Protocol, "> {0}", lMessageHeader);
        return true;
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "EmptyMessage -> Error:{0}", Ex.Message);
        Result = false;
      }
      return Result;
    }

    public ushort GetSequence(bool bIncrement)
    {
      // Pre-increment, so the first incrementing call returns 1. The ushort wraps from 65535 back
      // to 0.
      return bIncrement ? ++m_SbusSequence : m_SbusSequence;
    }

    public byte GetFdlSequence(bool bIncrement)
    {
      // Same scheme as GetSequence, but as a byte it wraps from 255 to 0.
      return bIncrement ? ++m_FdlSequence : m_FdlSequence;
    }

    public void IncFdlSSap()
    {
      // PcdFdlActivateSap calls this to try the next source SAP after a reply carrying 0x13. At
      // 125 it throws, which makes the activation catch block abandon the attempt.
      if (m_FdlSSap >= 125)
      {
        PcdException PcdEx = new PcdException("IncFdlSSap", ErrorCode.UnknownError, "FDL Source SAP >= 125\nFdlSSap: " + m_FdlSSap, "");
        throw PcdEx;
      }
      else
      {
        m_FdlSSap++;
      }
    }
    public int GetFdlSSap()
    {
      return m_FdlSSap;
    }

    public int GetFdlBDSap()
    {
      return m_FdlBSap;
    }

    public int GetFdlDSap()
    {
      // Example: if m_FdlStationMap[5] is 255 and m_FdlAddress is 5, the default m_FdlDSap is
      // returned; any other stored value is returned as is.
      int allocatedSap = m_FdlStationMap[m_FdlAddress];
      return allocatedSap != 255 ? allocatedSap : m_FdlDSap;
    }

    public void SetFdlDSap(int allocatedSap)
    {
      m_FdlStationMap[m_FdlAddress] = allocatedSap;
    }

    public bool IsAllocatedFdlSap()
    {
      // True when the entry for the current address still holds 255, meaning no SAP is recorded.
      // PreWriteTelegram then selects protocol 2, and otherwise 0.
      return m_FdlStationMap[m_FdlAddress] == 255;
    }

    public int GetFdlAddress()
    {
      return m_FdlAddress;
    }

    public int GetFdlProtocol()
    {
      return m_nProtocol;
    }

    /// <summary>
    /// True only while PcdFdlCloseSap is building and awaiting the close telegram.
    /// DeviceErrorHandling also clears it.
    /// </summary>
    public bool IsCloseSap
    {
      get
      {
        return m_IsCloseSap;
      }
    }

    //---------------------------
    protected override void Receive(int aBufferSize, int aTimeout)
    {
      m_CommSocket.Receive(aBufferSize, aTimeout);
    }
    //---------------------------

    //---------------------------
    protected override void OnNoResponse()
    {
      // State is reset and the socket closed before the base handling runs. The next
      // PreWriteTelegram then sees a disconnected socket, reconnects and activates a SAP again.
      DeviceErrorHandling();
      base.OnNoResponse();
    }
    //---------------------------

    //---------------------------
    // fonction a surcharger pour la gestion des erreurs devices
    protected override void DeviceErrorHandling()
    {
      m_FdlConnected = false;
      m_IsActivateSap = false;
      m_IsCloseSap = false;
      // Restoring the defaults discards any IncFdlSSap increments. The station map is not cleared
      // here; PreWriteTelegram clears the current station's entry when it reconnects.
      m_FdlSSap     = Globals.PCD_NETLINK_SRC_SAP;
      m_FdlDSap     = Globals.PCD_NETLINK_DST_SAP;
      m_FdlBSap   = Globals.PCD_NETLINK_DST_B_SAP;

      // ferme la connection Socket
      m_CommSocket.CloseSocket();
    }
    //---------------------------

    //---------------------------
    // fonction a surcharger pour dispacthBytes
    protected override bool DispatchByte(byte b)
    {
      return m_Dispatcher.DispatchByte(b);
    }
    //---------------------------

    //---------------------------
    // fonction a surcharger a la fin d'un dispatchByte
    protected override void DispatchTerminated()
    {
      // Clears the socket's dispatching flag once a dispatch run has finished.
      m_CommSocket.IsDispatching = false;
    }
    //---------------------------

    //---------------------------
    protected override void CleanUp()
    {
      try
      {
        // A failure while disposing the socket is logged and swallowed.
        m_CommSocket.Dispose();
      }
      catch
      {
        Globals.Logger.Log(LogMessageType.Error, "Socket Error: Fail to Close!");
      }
    }
    //---------------------------

    //-------------------------------
    protected override byte[] FormatTelegram(PlgRequest aRequest)
    {
      // Builds one of three layouts. Activation is a fixed 15-byte frame. Close is a message
      // header, SAP and address bytes and a PCD socket header with no payload. A normal telegram
      // carries, in order, the message header, source SAP, destination SAP, address, service
      // level, data length, PCD socket header, two extra bytes and the telegram.
      byte[] Result = null;
      // construction du telegram
      PlgTxBuffer lTxBuffer = null;
      uint lTelegramSize = (uint)aRequest.TelegramSize;
      try
      {
        lTxBuffer = new PlgTxBuffer();
        // The source SAP is pushed from the current m_FdlSSap, so each activation retry after
        // IncFdlSSap asks for the next SAP. The FDL sequence advances for every frame built here.
        if (m_IsActivateSap)
        {
          // telegram activation SAP
          lTxBuffer.Push((byte)7);
          lTxBuffer.Push(0xff);
          lTxBuffer.Push((byte)7);
          lTxBuffer.Push(GetFdlSequence(true));
          lTxBuffer.Push((byte)0);
          lTxBuffer.Push((byte)0);
          lTxBuffer.Push((byte)Globals.FDL_Sap_Activate);
          lTxBuffer.Push((byte)0);
          lTxBuffer.Push((byte)GetFdlSSap());
          lTxBuffer.Push(0xFF);
          lTxBuffer.Push((byte)4);
          lTxBuffer.Push(0xF4);
          lTxBuffer.Push(0xF4);
          lTxBuffer.Push(0xF4);
          lTxBuffer.Push(0xF4);
        }
        else
        {
          if (m_IsCloseSap)
          {
            // The close telegram has only the PCD socket header as data, so the length byte equals
            // PCDSOCKETHEADER_SIZE and the header uses the fixed protocol 6.
            MessageHeader lMessageHeader = new MessageHeader();
            lMessageHeader.msg_rx = (byte)7;
            lMessageHeader.msg_tx = 0xFF;
            lMessageHeader.msg_ln = (byte)(Globals.FDL_DATA_REPLY_REQ_SIZE + Globals.PCDSOCKETHEADER_SIZE);
            lMessageHeader.msg_nr = GetFdlSequence(true);
            lMessageHeader.msg_a = (byte)0;
            lMessageHeader.msg_f = (byte)0;
            lMessageHeader.msg_b = (byte)Globals.FDL_Send_Data_Reply;
            lMessageHeader.msg_e = (byte)0;
            byte[] data = CSerialize.ToByteArray(lMessageHeader);
            for (int i = 0; i < data.Length; i++)
              lTxBuffer.Push(data[i]);

            lTxBuffer.Push((byte)GetFdlSSap());
            lTxBuffer.Push((byte)GetFdlDSap());
            lTxBuffer.Push((byte)GetFdlAddress());
            lTxBuffer.Push((byte)1);//Service Level Primary Data
            lTxBuffer.Push((byte)Globals.PCDSOCKETHEADER_SIZE);

            PCDSocketHeader lPCDSocketHeader = new PCDSocketHeader();
            lPCDSocketHeader.dwSize = Globals.SwapDw((uint)Globals.PCDSOCKETHEADER_SIZE);
            lPCDSocketHeader.Version = Globals.PCD_FDL_VERSION;
            lPCDSocketHeader.Protocol = 6;
            // The SBus sequence advances only on a first attempt (RetryCnt 0), so a retried
            // request reuses its earlier sequence number.
            lPCDSocketHeader.Sequence = Globals.SwapW(GetSequence(aRequest.RetryCnt == 0));
            data = CSerialize.ToByteArray(lPCDSocketHeader);
            for (int i = 0; i < data.Length; i++)
              lTxBuffer.Push(data[i]);
          }
          else
          {
            // telegramme normal
            bool bBroadCast = (aRequest.IsPcdReadStation == false) && (aRequest.iPcdOpenData.SBusStation == 255);

            MessageHeader lMessageHeader = new MessageHeader();
            lMessageHeader.msg_rx = (byte)7;
            lMessageHeader.msg_tx = 0xFF;
            // The + 2 counts the CmdLibrary byte and the SBus station byte pushed before the
            // telegram. Example: for a 10-byte telegram the data length byte is
            // PCDSOCKETHEADER_SIZE + 12. Each sum is cast to byte, so a total over 255 is
            // truncated.
            lMessageHeader.msg_ln = (byte)(lTelegramSize + (uint)Globals.FDL_DATA_REPLY_REQ_SIZE + (uint)Globals.PCDSOCKETHEADER_SIZE + 2);
            lMessageHeader.msg_nr = GetFdlSequence(true);
            lMessageHeader.msg_a = (byte)0;
            lMessageHeader.msg_f = (byte)0;
            // different pour telegramme broadcast
            if (bBroadCast)
              lMessageHeader.msg_b = (byte)Globals.FDL_Send_Data_No_Ack_Req;
            else
              lMessageHeader.msg_b = (byte)Globals.FDL_Send_Data_Reply;
            lMessageHeader.msg_e = (byte)0;
            byte[] data = CSerialize.ToByteArray(lMessageHeader);
            for (int i = 0; i < data.Length; i++)
              lTxBuffer.Push(data[i]);

            lTxBuffer.Push((byte)GetFdlSSap());

            //Address SAP from PCD
            if (bBroadCast)
            {
              lTxBuffer.Push((byte)GetFdlBDSap());
              lTxBuffer.Push((byte)(Globals.PCD_MAXFDLADD + 1));
            }
            else
            {
              lTxBuffer.Push((byte)GetFdlDSap());
              lTxBuffer.Push((byte)GetFdlAddress());
            }

            lTxBuffer.Push((byte)1);//Service Level Primary Data
            lTxBuffer.Push((byte)((uint)Globals.PCDSOCKETHEADER_SIZE + 2 + lTelegramSize));

            PCDSocketHeader lPCDSocketHeader = new PCDSocketHeader();
            lPCDSocketHeader.dwSize = Globals.SwapDw((uint)Globals.PCDSOCKETHEADER_SIZE + 2 + lTelegramSize);
            lPCDSocketHeader.Version = Globals.PCD_FDL_VERSION;
            lPCDSocketHeader.Protocol = (byte)GetFdlProtocol();
            lPCDSocketHeader.Sequence = Globals.SwapW(GetSequence(aRequest.RetryCnt == 0));
            data = CSerialize.ToByteArray(lPCDSocketHeader);
            for (int i = 0; i < data.Length; i++)
              lTxBuffer.Push(data[i]);

            lTxBuffer.Push((byte)0);//CmdLibrary=0
            lTxBuffer.Push((byte)aRequest.iPcdOpenData.SBusStation); // just to have sbusNumber inside Plugin signal messages
            lTxBuffer.Push(aRequest.Telegram);
          }//else
        }//if
        Result = lTxBuffer.GetBytes();
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "FormatTelegram -> Error:{0}", Ex.Message);
        // The error is logged and passed to the caller; the IComm wrapper turns it into a
        // PcdException.
        throw Ex;
      }
      return Result;
    }
    //-------------------------

    //-------------------------
    byte[] IComm.FormatTelegram(PlgRequest aRequest)
    {
      byte[] Result = null;
      try
      {
        // The request and address must be stored first, because PcdFdlActivateSap and GetFdlDSap
        // read m_PlgRequest and m_FdlAddress. An unparsable IP string throws here and is wrapped
        // below. If PreWriteTelegram fails, null is returned instead of a frame.
        m_PlgRequest = aRequest;
        m_FdlAddress = m_PlgRequest.iPcdOpenData.FdlStation;
        m_RemoteIPPoint = new IPEndPoint(IPAddress.Parse(aRequest.iPcdOpenData.IpAddress), Globals.PCD_SOCKET_NETLINK_PORT_NUMBER);

        if (PreWriteTelegram())
        {
          Result = FormatTelegram(m_PlgRequest);
        }//if 
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "FormatTelegram -> Error:{0}", Ex.Message);
        PcdException PcdEx = new PcdException("FormatTelegram", ErrorCode.UnknownError, "Cannot format the telegram", Ex);
        throw PcdEx;
      }
      return Result;
    }
    //-------------------------

    //-------------------------
    void IComm.Send(byte[] aFrame)
    {
      // After disposal the call does nothing and raises no error.
      if (m_Disposed)
        return;
      try
      {
        if (!m_CommSocket.IsConnected)
        {
          Globals.Logger.Log(LogMessageType.Data, "Send -> Tcp Connection");
          m_CommSocket.Connect(m_RemoteIPPoint);
        }
        // to avoid recursive sequence for cycling open/close
        if (!m_FdlConnected)
        {
          Globals.Logger.Log(LogMessageType.Data, "Send -> Activate SAP");
          // PcdFdlActivateSap sets m_FdlConnected to true before sending, so neither this check
          // nor the one in PreWriteTelegram re-enters activation while it runs.
          PcdFdlActivateSap();
        }
        m_Frame = aFrame;
        // The request is reset before sending, and the WaitOne at the end of this block waits on
        // it for the reply.
        m_PlgRequest.SetNotReady();

        try
        {
          // A send failure is only logged; execution still arms the dispatcher, starts the receive
          // and waits.
          m_CommSocket.Send(m_Frame, true);
        }
        catch
        {
          Globals.Logger.Log(LogMessageType.Error, "Socket Error: Fail to Send!");
        }

        Globals.Logger.Log(LogMessageType.Data, "Send to -> IpAddr:{0}:{1}, FdlStn:{2}, SBusStn:{3}", m_RemoteIPPoint.Address, m_RemoteIPPoint.Port, m_PlgRequest.iPcdOpenData.FdlStation, m_PlgRequest.iPcdOpenData.SBusStation);
        Globals.Logger.Log(LogMessageType.Protocol, "> {0}", new HexFormater(m_Frame));
        m_Dispatcher.InitDispatcher(ref m_PlgRequest, m_PlgRequest.iRequest.RxCount);
        // A PcdIdRead request starts its receive with a timeout of 0. All other requests use the
        // configured NoResponseTimeout.
        if ((m_PlgRequest.iRequest.Flags & RequestFlags.TypeMask) == RequestFlags.PcdIdRead)
          m_CommSocket.Receive(1024, 0);
        else
          m_CommSocket.Receive(1024, m_PlgRequest.iPcdOpenData.NoResponseTimeout);
        m_PlgRequest.WaitOne();
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "Send -> Error:{0}", Ex.Message);
        PcdException PcdEx = new PcdException("Send", ErrorCode.UnknownError, "Cannot send the telegram", Ex);
        throw PcdEx;
      }
    }

    //-------------------------
    void IComm.ClosePort(IPcdOpenData aIPcdOpenData)
    {
      if (m_Disposed)
        return;
      try
      {
        // After the close exchange, the station's map entry is reset to 255 so the next use falls
        // back to the default destination SAP. PcdFdlCloseSap catches its own exceptions, so this
        // catch mainly covers the map indexing.
        PcdFdlCloseSap();
        m_FdlStationMap[aIPcdOpenData.FdlStation] = 255;
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "Close -> Error:{0}", Ex.Message);
        PcdException PcdEx = new PcdException("ClosePort", ErrorCode.UnknownError, "Cannot Close the Port", Ex);
        throw PcdEx;
      }
    }

    //-------------------------
    void IComm.Unload()
    {
      if (m_Disposed)
        return;
      try
      {
        base.Dispose();
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "Close -> Error:{0}", Ex.Message);
        PcdException PcdEx = new PcdException("Unload", ErrorCode.UnknownError, "Cannot Unload the plugin", Ex);

        throw PcdEx;
      }
    }
    //-------------------------

    //-------------------------
    void IComm.GetPluginPorts(out int[] oPorts, out string[] oPortNames)
    {
      // No ports are reported; both outputs are null.
      oPorts = null; oPortNames = null;
    }
    //-------------------------

    #region Private members

    //-------------------------
    private bool PreWriteTelegram()
    {
      // Any exception, such as a failed connect or activation, is logged and gives false, and
      // IComm.FormatTelegram then returns null.
      bool lResult = true;

      try
      {
        // A fresh connection clears the connected and activating flags and the current station's
        // SAP entry, which forces a new activation and protocol 2 below.
        if (!m_CommSocket.IsConnected)
        {
          m_CommSocket.Connect(m_RemoteIPPoint);
          m_FdlConnected = false;
          m_IsActivateSap = false;
          SetFdlDSap(255);
        }

        // to avoid recursive sequence for cycling open/close
        if (!m_FdlConnected && !m_IsActivateSap)
        {
          PcdFdlActivateSap();
        }


        if (IsAllocatedFdlSap())
        {
          m_nProtocol = 2;
        }
        else
        {
          m_nProtocol = 0;
        }
      }
      catch
      {
        Globals.Logger.Log(LogMessageType.Hardware, "PreWriteTelegram FAILED");
        lResult = false;
      }

      return lResult;
    }
    //-------------------------

    //-------------------------
    // en fait corresponsd a l'initialisation du comm manager, le nom actuel possede une certaine ambiguite.
    private void PcdFdlActivateSap()
    {
      // Makes up to three attempts, with Retry going 2, 1, 0. The caller's request is set aside
      // and a fresh PlgRequest is used, so the activation reply does not land in the caller's
      // answer. The original is restored after the loop, or in the catch block.
      int Retry = 2;
      m_FdlConnected = true;
      PlgRequest lTemp = null;
      try
      {
        IPcdOpenData lIPcdOpenData  = m_PlgRequest.iPcdOpenData;
        IRequest     lIRequest      = m_PlgRequest.iRequest;
        
        // sauve original
        lTemp = m_PlgRequest;
        m_PlgRequest = new PlgRequest(lIPcdOpenData, lIRequest);
        
        while (Retry >= 0)
        {
          ushort lPreviousFlag = m_Dispatcher.GetFlag();
          // The dispatcher runs in ACK_VALID mode only while the activation reply is awaited; the
          // previous mode is restored after WaitOne.
          m_Dispatcher.SetFlag(DISPATCHMETHOD_ACK_VALID);
          m_IsActivateSap = true;
          // The reply is expected to be 10 bytes long; this count also sets the length test below.
          m_PlgRequest.iRequest.RxCount = 10;
          m_PlgRequest.CommStatus = 0;
          byte[] lFrame = FormatTelegram(m_PlgRequest);
          m_CommSocket.Send(lFrame, false);
          Globals.Logger.Log(LogMessageType.Protocol, "> {0}", new HexFormater(lFrame));
          m_Dispatcher.InitDispatcher(ref m_PlgRequest, m_PlgRequest.iRequest.RxCount);
          m_CommSocket.Receive(1024, m_PlgRequest.iPcdOpenData.NoResponseTimeout);
          Globals.Logger.Log(LogMessageType.Trace, "PcdFdlActivateSap -> Waiting Answer:{0}", m_PlgRequest);
          m_PlgRequest.WaitOne();
          m_Dispatcher.SetFlag(lPreviousFlag);
					// An answer no longer than a message header stops the loop as no answer. A
					// full-length answer stops it unless byte 1 is 0x13, in which case the next
					// source SAP is tried. A short answer spends a retry on the same SAP.
					if (m_PlgRequest.Answer.Length > Globals.MESSAGEHEADER_SIZE)
					{
            Globals.Logger.Log(LogMessageType.Trace, "if (m_PlgRequest.Answer.Count > 0)");
            if (m_PlgRequest.Answer.Length >= m_PlgRequest.iRequest.RxCount)
						{
							if (m_PlgRequest.Answer[1] != 0x13)
							{
							  break;
							}
							else
							{
								Globals.Logger.Log(LogMessageType.Trace, "m_FdlSSap: {0}", m_FdlSSap);
								// on boucle jusqu'a ce qu'on trouve un port sans message d'erreur
								IncFdlSSap();
								--Retry;
							}
						}
						else
						{
							--Retry;
						}
					}
					else
					{
						break;//pas de reponse du PG
					}
        }
        // restore original
        m_PlgRequest = lTemp;

        m_IsActivateSap = false;
      }
      catch (Exception Ex)
      {
        // This also catches the exception IncFdlSSap throws at SAP 125. Clearing m_FdlConnected
        // lets the next Send or PreWriteTelegram try activation again.
        Globals.Logger.Log(LogMessageType.Error, "PcdFdlActivateSap -> Error:{0}", Ex.Message);
        if (lTemp != null)
          m_PlgRequest = lTemp;
        m_IsActivateSap = false;
        m_FdlConnected = false;
      }
    }
    //-------------------------

    //-------------------------
    private void PcdFdlCloseSap()
    {
      try
      {
        // m_PlgRequest is replaced by a fresh request built from the current one's data and is
        // left in place afterwards. m_IsCloseSap must be true before FormatTelegram so it builds
        // the close layout.
        m_PlgRequest = new PlgRequest(m_PlgRequest.iPcdOpenData, m_PlgRequest.iRequest);
        m_PlgRequest.CommStatus = 0;
        m_IsCloseSap = true;
        m_PlgRequest.CommStatus = 0;
        byte[] lFrame = FormatTelegram(m_PlgRequest);
        ushort lPreviousFlag = m_Dispatcher.GetFlag();
        // The dispatcher runs in CHECKSUM_VALID mode only while the close reply is awaited, then
        // returns to its previous mode.
        m_Dispatcher.SetFlag(DISPATCHMETHOD_CHECKSUM_VALID);
        m_CommSocket.Send(lFrame, false);
        Globals.Logger.Log(LogMessageType.Protocol, "> {0}", new HexFormater(lFrame));
        m_Dispatcher.InitDispatcher(ref m_PlgRequest, m_PlgRequest.iRequest.RxCount);
        m_CommSocket.Receive(1024, m_PlgRequest.iPcdOpenData.NoResponseTimeout);
        Globals.Logger.Log(LogMessageType.Trace, "PcdFdlCloseSap -> Waiting Answer:{0}", m_PlgRequest);
        m_PlgRequest.WaitOne();
        m_Dispatcher.SetFlag(lPreviousFlag);
        // After the close exchange, the next Send or PreWriteTelegram activates a SAP again.
        m_FdlConnected = false;
        m_IsCloseSap = false;
      }
      catch (Exception Ex)
      {
        Globals.Logger.Log(LogMessageType.Error, "PcdFdlCloseSap -> Error:{0}", Ex.Message);
        m_IsCloseSap = false;
      }
    }
    #endregion

    #region Private members
    private PlgSocketClient m_CommSocket;
    private IPEndPoint      m_RemoteIPPoint;

    private CSCProfiDispatcher m_Dispatcher;

    private int   m_FdlSSap;        // source SAP pour protocol FDL 
    private int   m_FdlDSap;        // destination SAP pour protocol FDL 
    private int   m_FdlBSap;        // B destination SAP pour protocol FDL 
    /// <summary>
    /// Set from the request's FdlStation in IComm.FormatTelegram; it indexes m_FdlStationMap and is
    /// the address byte of unicast telegrams.
    /// </summary>
    private int   m_FdlAddress;
    private int[] m_FdlStationMap;
    private ushort m_SbusSequence = 0; // numero sequence sbus
    private byte  m_FdlSequence = 0; // numero sequence fld
    /// <summary>
    /// Written into the PCD socket header of normal telegrams; 2 when no destination SAP is
    /// recorded for the station, 0 otherwise.
    /// </summary>
    private int   m_nProtocol;

    /// <summary>
    /// True from the start of an activation until a close, a device error or a failed activation.
    /// </summary>
    private bool  m_FdlConnected =  false;
    private bool  m_IsCloseSap = false;
    /// <summary>
    /// While true, FormatTelegram builds the activation frame instead of the request's telegram.
    /// </summary>
    private bool m_IsActivateSap = false;


    /// <summary>
    /// Dispatcher modes passed to SetFlag during the activation and close exchanges.
    /// </summary>
    private const int DISPATCHMETHOD_ACK_VALID       = 0x01;
    private const int DISPATCHMETHOD_CHECKSUM_VALID  = 0x02;
    #endregion
  }



}
