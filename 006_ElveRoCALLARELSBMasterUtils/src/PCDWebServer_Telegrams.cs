/*
 * Builds and decodes the S-Bus telegram for the PCD web server command. A request carries the
 * command byte, a length byte, a request id, a packet number and the payload. A reply carries a
 * length byte, an answer id, an optional answer packet number and then content bytes. PcdWebServer
 * does the whole exchange in one call through SBMasterClient.SendRequest.
 * BuildReq_PcdWebServerSComm and DecodeRsp_PcdWebServerSComm split the same two halves, so the
 * request can be sent separately and its reply decoded afterwards.
 */
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Serialize;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBMasterUtils
{
  /// <summary>
  /// Has only static methods, and the private constructor stops instances from being created.
  /// </summary>
  internal class PCDWebServer_Telegrams
  {
    // static class
    private PCDWebServer_Telegrams()
    {
    }

    //Telegram: EE 11 AF RID xx xx xx xx xx xx xx -- -- yy yy PCD ContentString CS
    internal static byte[] PcdWebServer(ISBMasterConnection iISBMasterConnection, int RidNumber, int PackN, byte[] SrcData, out int AidNumber, out int ApackN)
    {
      // Request flags come from the shared Globals.m_RF, so each telegram built here uses whatever
      // flags are set there at call time.
      RequestFlags LocRF = Globals.m_RF;
      iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Optional3, "{0} pcdconn={1}", "PcdWebServerSComm", iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Optional4, "RidNumber={0} PackN={1}", RidNumber, PackN);
      // A null payload is treated as zero bytes, so the telegram still carries its four header
      // bytes.
      int DataSize = (SrcData == null) ? 0 : SrcData.Length;
      byte[] Result = new byte[0];
      AidNumber = 0;
      ApackN = 0;

      IRequest iRequest = new CRequest(RequestType.RQ, iISBMasterConnection.PcdConn, LocRF, new byte[0]);

      // Capacity is the four header bytes plus the payload. For example, a 3-byte payload gives a
      // capacity of 7 and a length byte of 4.
      CRequestBuilder Builder = new CRequestBuilder(iRequest, (4 + DataSize));
      Builder.push((byte)COMMAND.CC_PCD_WEB_SERVER);
      Builder.push((byte)(DataSize + 1));
      Builder.push((byte)RidNumber);
      Builder.push((byte)PackN);
      Builder.push(SrcData, 0, DataSize);
      Builder.update();
      iRequest.RxCount = -1;

      // The reply comes back as an IRequest, and decoding starts on it straight away.
      IRequest response = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, iRequest);
      byte b = 0;
      byte AIDNumber = 0;
      byte APackN = 0;
      CRequestDecoder Decode = new CRequestDecoder(response);
      Decode.pop(ref b);
      Decode.pop(ref AIDNumber);

      // b counts the answer id, the optional packet number and the content. With b = 5, the answer
      // id, a packet number and 3 content bytes are read.
      b--; //size includes the AIDNumber byte

      if (b > 0)
      {
        Decode.pop(ref APackN);
        b--; //size includes the APackN byte
      }

      // When only the id and the packet number arrived, Result stays the empty array created
      // above.
      if (b > 0)
      {
        Result = new byte[b];
        Decode.pop(ref Result, 0, b);
      }


      AidNumber = AIDNumber;
      ApackN = APackN;

      iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Optional4, "AidNumber={0} ApackN={1} DataSize={2}", AidNumber, ApackN, b);


      return Result;
    }

    #region Request Builders
    //------------------
    // Request Builders
    //------------------


    //Telegram: EE 11 AF RID xx xx xx xx xx xx xx -- -- yy yy PCD ContentString CS
    internal static IRequest BuildReq_PcdWebServerSComm(ISBMasterConnection iISBMasterConnection, int RidNumber, int PackN, byte[] SrcData)
    {
      RequestFlags LocRF = Globals.m_RF;

      iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Optional3, "{0} pcdconn={1}", "PcdWebServerSComm", iISBMasterConnection.PcdConn);

      iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Optional4, "RidNumber={0} PackN={1}", RidNumber, PackN);
      int DataSize = (SrcData == null) ? 0 : SrcData.Length;

      // Produces the same bytes that PcdWebServer builds, but returns the request unsent for the
      // caller to send.
      IRequest Result = new CRequest(RequestType.RQ, iISBMasterConnection.PcdConn, LocRF, new byte[0]);

      CRequestBuilder Builder = new CRequestBuilder(Result, (4 + DataSize));
      Builder.push((byte)COMMAND.CC_PCD_WEB_SERVER);
      Builder.push((byte)(DataSize + 1));
      Builder.push((byte)RidNumber);
      Builder.push((byte)PackN);
      Builder.push(SrcData, 0, DataSize);
      Builder.update();
      Result.RxCount = -1;


      return Result;
    }

    //Telegram: EE 11 AF RID xx xx xx xx xx xx xx -- -- yy yy PCD ContentString CS
    internal static byte[] DecodeRsp_PcdWebServerSComm(ISBMasterConnection iISBMasterConnection, IRequest iRequest, out int AidNumber, out int ApackN)
    {
      byte[] Result = new byte[0];
      byte b = 0;
      byte AIDNumber = 0;
      byte APackN = 0;
      // Reads the reply exactly as PcdWebServer does, so the two decoders must change together.
      CRequestDecoder Decode = new CRequestDecoder(iRequest);
      Decode.pop(ref b);
      Decode.pop(ref AIDNumber);

      b--; //size includes the AIDNumber byte

      if (b > 0)
      {
        Decode.pop(ref APackN);
        b--; //size includes the APackN byte
      }

      if (b > 0)
      {
        Result = new byte[b];
        Decode.pop(ref Result, 0, b);
      }


      AidNumber = AIDNumber;
      ApackN = APackN;

      iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Optional4, "AidNumber={0} ApackN={1} DataSize={2}", AidNumber, ApackN, b);


      return Result;
    }
    #endregion

  }
}
