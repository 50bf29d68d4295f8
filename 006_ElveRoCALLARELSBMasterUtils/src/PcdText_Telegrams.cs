//-------------------------------------------------------------------- Includes
using System ;
using System.Collections.Generic ;
using System.Linq ;
using System.Runtime.InteropServices ;
using ElveRo.CALLAREL.Core.Interfaces.Logging ;
using ElveRo.CALLAREL.NorviLix ;
using ElveRo.CALLAREL.NorviLix.Exceptions ;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils
{
  //-------------------------------------------------------------------- Class
  /// <summary>
  /// PcdText_Telegrams class provides functions to access S-Bus IP device
  /// </summary>
  internal class PcdText_Telegrams
  {
    
    /// <summary>
    /// The private constructor keeps the class from being created; every member is static and gets
    /// the connection as a parameter, so calls share no state except the request flags read from
    /// Globals.m_RF.
    /// </summary>
    private PcdText_Telegrams () { }
    //------------------------------------------------------ Function PcdWrTextChar
    /// <summary>
    /// Writes raw text to PCD's text memory.
    /// </summary>
    /// <param name="iISBMasterConnection">Connection to the PCD.</param>
    /// <param name="number">text number</param>
    /// <param name="offset">memory offset. offset+size must not exceed textmemory size.</param>
    /// <param name="text">Characters to write.</param>
    /// <exception cref="PcdException">If fails.</exception>
    internal static void PcdWrTextChar (ISBMasterConnection iISBMasterConnection, int number, int offset, Byte [] text)
    {
      // Every telegram built in this class uses these same global request flags, so a change to
      // Globals.m_RF affects all later calls.
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdWrTextChar",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, offset={1}",number,offset);      
      int 		size = text.Length ;

      // Only the upper bound of the text number is checked before anything is sent; numbers above
      // 8191 raise PcdException and no telegram goes out.
      if (number > 8191)
        throw new PcdException ("PcdWrTextChar",ErrorCode.typErrPcdParam,"number > PCD_MAXTEXT","") ;
      // For text numbers up to 3999, the write stops at the first zero byte. Example: {0x41, 0x42,
      // 0x00, 0x43} gives size 2, and 0x43 is never sent. For numbers from 4000 to 8191, the whole
      // array is sent, zero bytes included.
      if (number <= 3999)
      {
        int lSize = 0 ;
        foreach (Byte c in text)
        {
          if (c == 0)
            break ;
          lSize ++ ;
        }
        // lSize can never exceed text.Length, so this only shortens size when a zero byte was
        // found.
        if (size > lSize)
          size = lSize ;
      }

      int lIndex = 0;
      // An empty array sends no telegram and returns quietly. So does an array that starts with a
      // zero byte for a low text number.
      while (size > 0)
      {
        // Each telegram carries at most 128 characters. Example: 300 bytes go out as 128, 128 and
        // 44 bytes, at offset, offset+128 and offset+256.
        int lSize = Math.Min(128,size);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        // The buffer holds the payload plus six header bytes: the command, the length, two bytes
        // of text number and two bytes of offset.
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,lSize+6) ;
        lBuilder.push        ((byte)(SBGlobals.S_WRTEXTCHAR)) ;
        // The length byte counts the payload plus three. A full chunk gives 131, which still fits
        // in one byte.
        lBuilder.push        ((byte)(lSize+3)) ;
        // Only the low 16 bits of number and offset go into the telegram.
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)offset) ;
        lBuilder.push        (text,lIndex,lSize) ;
        // update is called after the last push and before the request is sent or returned.
        lBuilder.update      () ;
        // A write expects no data back, so the receive count is zero.
        lRequest.RxCount      = 0 ;
        IRequest lRsp = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, lRequest);

        // A reply is handed to PcdUtils.ProcessAckNak only when its command equals the ACK/NAK
        // code. Any other reply is accepted without inspection, and the loop moves on.
        if (lRsp.Command  == (RequestType)(SBGlobals.S_ACK_NAK)) {
          PcdUtils.ProcessAckNak ("PcdWrTextChar", lRsp) ;    
        }
                            
        // offset moves on in the controller's memory, and lIndex moves on in the source array, by
        // the same amount. This makes each chunk land directly after the previous one.
        offset += lSize ;
        lIndex += lSize ;
        size -= lSize ;

      }
    }

    /// <summary>
    /// Builds the same telegrams as PcdWrTextChar, with the same zero-byte cut and 128-character
    /// chunks, but returns them in chunk order without sending them. ACK/NAK replies are evaluated
    /// separately by DecodeRsp_PcdWrTextChar.
    /// </summary>
    internal static List<IRequest> BuildReq_PcdWrTextChar(ISBMasterConnection iISBMasterConnection, int number, int offset, Byte [] text)
    {
      List <IRequest> iRequestList = new List<IRequest>() ;

      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdWrTextChar",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, offset={1}",number,offset);      
      int size = text.Length ;

      if (number > 8191)
        throw new PcdException ("PcdWrTextChar",ErrorCode.typErrPcdParam,"number > PCD_MAXTEXT","") ;
      if (number <= 3999)
      {
        int lSize = 0 ;
        foreach (Byte c in text)
        {
          if (c == 0)
            break ;
          lSize ++ ;
        }
        if (size > lSize)
          size = lSize ;
      }

      int lIndex = 0;
      while (size > 0)
      {
        int lSize = Math.Min(128,size);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,lSize+6) ;
        lBuilder.push        ((byte)(SBGlobals.S_WRTEXTCHAR)) ;
        lBuilder.push        ((byte)(lSize+3)) ;
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)offset) ;
        lBuilder.push        (text,lIndex,lSize) ;
        lBuilder.update      () ;
        lRequest.RxCount      = 0 ;

        // The list keeps chunk order, so the first entry writes at the starting offset.
        iRequestList.Add(lRequest) ;

        offset += lSize ;
        lIndex += lSize ;
        size -= lSize ;

      }

      return iRequestList ;
    } 
    /// <summary>
    /// Walks a list of replies and hands each ACK/NAK reply to PcdUtils.ProcessAckNak. An empty
    /// list, or replies with other commands, pass without any action. The connection parameter is
    /// not read.
    /// </summary>
    internal static void DecodeRsp_PcdWrTextChar (ISBMasterConnection iISBMasterConnection, List <IRequest> iRequestList)
    {
      foreach (IRequest lRsp in iRequestList)
      {
        if (lRsp.Command  == (RequestType)(SBGlobals.S_ACK_NAK))
        {
          PcdUtils.ProcessAckNak ("PcdWrTextChar", lRsp) ;    
        }
      }
    }

    //-------------------------------------------------------- Function PcdRdText
    /// <summary>
    /// Reads raw characters from PCD's text memory.
    /// </summary>
    /// <param name="iISBMasterConnection">Connection to the PCD.</param>
    /// <param name="number">text number</param>
    /// <param name="offset">text offset</param>
    /// <param name="size">number of characters.</param>
    /// <returns>characters read.</returns>
    internal static Byte [] PcdRdTextChar (ISBMasterConnection iISBMasterConnection, int number, int offset, int size)
    {
      // Reads in chunks and copies each reply straight into one result array of the requested
      // size.
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdRdTextChar",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, offset={1}, size={2}",number,offset,size);      
      // Only the upper bound of the text number is checked. A size of 0 gives an empty array and
      // sends no telegram.
      if (number > 8191)
        throw new PcdException ("PcdRdTextChar",ErrorCode.typErrPcdParam,"number > PCD_MAXTEXT","") ;
      int		lSize = size ;
      int		iIndex = 0 ;
      // The result is allocated once at the requested size and filled chunk by chunk through
      // iIndex.
      Byte[] lResult = new Byte [lSize] ;
      while (lSize > 0)
      {
        // Reads are split into chunks of at most 128 characters. Example: a size of 200 gives
        // requests for 128 and 72 characters, at offset and offset+128.
        int lSize2 = Math.Min(128,lSize);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        // A read request is only six bytes: command, count, text number and offset. No payload is
        // sent.
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,6) ;
        lBuilder.push        ((byte)(33)) ;
        // The count byte is the number of characters minus one, so a full chunk of 128 is sent as
        // 127.
        lBuilder.push        ((byte)(lSize2-1)) ;
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)offset) ;
        lBuilder.update      () ;
        // The expected reply length is one byte per character, because
        // Marshal.SizeOf(typeof(Byte)) is 1.
        lRequest.RxCount      = lSize2 * Marshal.SizeOf (typeof (Byte)) ;
        IRequest lRsp = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, lRequest);
        CRequestDecoder lDecoder = new CRequestDecoder (lRsp) ;
        // Exactly lSize2 bytes are copied from the reply into lResult at iIndex, whatever the
        // reply's own DataSize is.
        lDecoder.pop         (ref lResult,iIndex,lSize2);
        offset += lSize2 ;
        iIndex += lSize2 ;
        lSize -= lSize2 ;
      }
      return lResult ;
    }

    /// <summary>
    /// Builds the same chunked read requests as PcdRdTextChar without sending them. The characters
    /// are put together afterwards by DecodeRsp_PcdRdTextChar from the matching replies.
    /// </summary>
    internal static List<IRequest> BuildReq_PcdRdTextChar(ISBMasterConnection iISBMasterConnection, int number, int offset, int size)
    {
      List <IRequest> iRequestList = new List<IRequest>() ;
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdRdTextChar",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, offset={1}, size={2}",number,offset,size);      
      if (number > 8191)
        throw new PcdException ("PcdRdTextChar",ErrorCode.typErrPcdParam,"number > PCD_MAXTEXT","") ;
      int		lSize = size ;
      int		iIndex = 0 ;
      while (lSize > 0)
      {
        int lSize2 = Math.Min(128,lSize);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,6) ;
        lBuilder.push        ((byte)(33)) ;
        lBuilder.push        ((byte)(lSize2-1)) ;
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)offset) ;
        lBuilder.update      () ;
        lRequest.RxCount      = lSize2 * Marshal.SizeOf (typeof (Byte)) ;

        iRequestList.Add(lRequest) ;

        offset += lSize2 ;
        iIndex += lSize2 ;
        lSize -= lSize2 ;
      }
      return iRequestList ;
    }

    /// <summary>
    /// The result is sized from each reply's DataSize, not from the count that was asked for, so
    /// short replies give a shorter array. Example: replies of 128 and 72 bytes give a 200-byte
    /// array, with the second reply's bytes starting at index 128. An empty list gives an empty
    /// array.
    /// </summary>
    internal static Byte[] DecodeRsp_PcdRdTextChar (ISBMasterConnection iISBMasterConnection, List <IRequest> iRequestList)
    {
      int lMaxLength = 0 ;
      foreach (IRequest lRsp in iRequestList)
        lMaxLength += lRsp.DataSize ; 
      Byte[] lResult = new Byte [lMaxLength] ;

      int lIndex = 0 ;
      foreach (IRequest lRsp in iRequestList)
      {
        CRequestDecoder lDecoder = new CRequestDecoder (lRsp) ;
        int lDataSize = lRsp.DataSize ;
        lDecoder.pop         (ref lResult,lIndex,lDataSize);
        lIndex += lDataSize ;
      }
      return lResult ;
    }

    //------------------------------------------------------ Function PcdWrDBItem
    /// <summary>
    /// writes values to PCD's datablock memory.
    /// </summary>
    /// <param name="iISBMasterConnection">Connection to the PCD.</param>
    /// <param name="number">datablock number</param>
    /// <param name="item">item number.</param>
    /// <param name="values">Double words to write.</param>
    /// <exception cref="PcdException">If fails.</exception>
    internal static void PcdWrDBItem (ISBMasterConnection iISBMasterConnection, int number, int item, int [] values)
    {
      // Writes the values in chunks and checks each reply for an ACK/NAK before moving on to the
      // next chunk.
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdWrDBItem",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, item={1}",number,item);      
      // Data block numbers above 8191 are refused before any telegram is built.
      if (number > 8191)
        throw new PcdException ("PcdWrDBItem",ErrorCode.typErrPcdParam,"number > PCD_MAXDB","") ;
      // An empty values array sends nothing.
      int       size = values.Length ;

      int lIndex = 0;
      while (size > 0)
      {
        // Each telegram carries at most 32 values. Example: 70 values go out as 32, 32 and 6, to
        // items item, item+32 and item+64.
        int lSize = Math.Min(32,size);
        // The payload takes four bytes per value. 32 values make 128 bytes, which fits the byte
        // cast.
        Byte lSendSize = (byte)(lSize * Marshal.SizeOf (typeof (int)));
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        // The buffer holds the payload plus six header bytes: command, length, data block number
        // and item.
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,lSendSize+6) ;
        lBuilder.push        ((byte)(SBGlobals.S_WRDBITEM)) ;
        // The length byte is the payload bytes plus three. Example: 131 for a full chunk, and 27
        // for a last chunk of 6 values.
        lBuilder.push        ((byte)(lSendSize+3)) ;
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)item) ;
        // lIndex and lSize pick out the slice of values that this chunk carries.
        lBuilder.push        (values,lIndex,lSize) ;
        lBuilder.update      () ;
        lRequest.RxCount      = 0 ;
        IRequest lRsp = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, lRequest);

        // Only an ACK/NAK reply is passed to PcdUtils.ProcessAckNak; other replies are taken as
        // they are.
        if (lRsp.Command  == (RequestType)(SBGlobals.S_ACK_NAK))
        {
          PcdUtils.ProcessAckNak ("PcdWrDBItem", lRsp) ;    
        }
                            
        // item advances by the count of values, not by bytes, because the controller addresses
        // data blocks by item.
        lIndex += lSize ;
        item += lSize ;
        size -= lSize ;
      }
    }

    /// <summary>
    /// Builds the same 32-value chunks as PcdWrDBItem without sending them, in item order. Replies
    /// are checked afterwards by DecodeRsp_PcdWrDBItem.
    /// </summary>
    internal static List<IRequest> BuildReq_PcdWrDBItem(ISBMasterConnection iISBMasterConnection, int number, int item, int [] values)
    {
      List <IRequest> iRequestList = new List<IRequest>() ;
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdWrDBItem",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, item={1}",number,item);      
      if (number > 8191)
        throw new PcdException ("PcdWrDBItem",ErrorCode.typErrPcdParam,"number > PCD_MAXDB","") ;
      int lItemSize = values.Length ;

      int lIndex = 0;
      while (lItemSize > 0)
      {
        int lSize = Math.Min(32,lItemSize);
        Byte lSendSize = (byte)(lSize * Marshal.SizeOf (typeof (int)));
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,lSendSize+6) ;
        lBuilder.push        ((byte)(SBGlobals.S_WRDBITEM)) ;
        lBuilder.push        ((byte)(lSendSize+3)) ;
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)item) ;
        lBuilder.push        (values,lIndex,lSize) ;
        lBuilder.update      () ;
        lRequest.RxCount      = 0 ;

        iRequestList.Add(lRequest) ;

        lIndex += lSize ;
        item += lSize ;
        lItemSize -= lSize ;
      }

      return iRequestList ;
    }

    /// <summary>
    /// Hands each ACK/NAK reply in the list to PcdUtils.ProcessAckNak. An empty list does nothing.
    /// </summary>
    internal static void DecodeRsp_PcdWrDBItem(ISBMasterConnection iISBMasterConnection, List <IRequest> iRequestList)
    {
      foreach (IRequest lRsp in iRequestList)
      {
        if (lRsp.Command  == (RequestType)(SBGlobals.S_ACK_NAK))
        {
          PcdUtils.ProcessAckNak ("PcdWrDBItem", lRsp) ;    
        }
      }
    }

    //-------------------------------------------------------- Function PcdRdDBItem
    /// <summary>
    /// reads values from PCD's datablock memory.
    /// </summary>
    /// <param name="iISBMasterConnection">Connection to the PCD.</param>
    /// <param name="number">datablock number</param>
    /// <param name="item">item number</param>
    /// <param name="elements">number of items to retrieve.</param>
    /// <returns>Double words.</returns>
    internal static int [] PcdRdDBItem (ISBMasterConnection iISBMasterConnection, int number, int item, int elements)
    {
      // Reads items in chunks and copies each reply straight into a result array of the requested
      // length.
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdRdDBItem",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, item={1}, elements={2}",number,item,elements);      
      if (number > 8191)
        throw new PcdException ("PcdRdDBItem",ErrorCode.typErrPcdParam,"number > PCD_MAXDB","") ;
      // Zero or negative element counts raise PcdException before any telegram is sent.
      if (elements <= 0)
        throw new PcdException ("PcdRdDBItem",ErrorCode.typErrPcdParam,"elements must be bigger than 0","") ;
      int		iIndex = 0 ;
      int[] lResult = new int [elements] ;
      while (elements > 0)
      {
        // At most 32 items are read per telegram. Example: 40 elements are read as 32 and 8,
        // starting at item and item+32.
        int lSize = Math.Min(32,elements);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,6) ;
        lBuilder.push        ((byte)(SBGlobals.S_RDDBITEM)) ;
        // The count byte is the number of items minus one, so 32 items are sent as 31.
        lBuilder.push        ((byte)(lSize-1)) ;
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)item) ;
        lBuilder.update      () ;
        // The expected reply is four bytes per item, so a full chunk is 128 bytes.
        lRequest.RxCount      = lSize * Marshal.SizeOf (typeof (int)) ;
        IRequest lRsp = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, lRequest);
        CRequestDecoder lDecoder = new CRequestDecoder (lRsp) ;
        // lSize ints are copied from the reply into lResult at iIndex.
        lDecoder.pop         (ref lResult,iIndex,lSize);
        iIndex += lSize ;
        item += lSize ;
        elements -= lSize ;
      } 
      return lResult ;
    }

    /// <summary>
    /// Builds the same chunked read requests as PcdRdDBItem, with the same checks, without sending
    /// them. The values are put together afterwards by DecodeRsp_PcdRdDBItem.
    /// </summary>
    internal static List<IRequest> BuildReq_PcdRdDBItem(ISBMasterConnection iISBMasterConnection, int number, int item, int elements)
    {
      List <IRequest> iRequestList = new List<IRequest>() ;
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdRdDBItem",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "number={0}, item={1}, elements={2}",number,item,elements);      
      if (number > 8191)
        throw new PcdException ("PcdRdDBItem",ErrorCode.typErrPcdParam,"number > PCD_MAXDB","") ;
      if (elements <= 0)
        throw new PcdException ("PcdRdDBItem",ErrorCode.typErrPcdParam,"elements must be bigger than 0","") ;
      while (elements > 0)
      {
        int lSize = Math.Min(32,elements);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,6) ;
        lBuilder.push        ((byte)(SBGlobals.S_RDDBITEM)) ;
        lBuilder.push        ((byte)(lSize-1)) ;
        lBuilder.push        ((short)number) ;
        lBuilder.push        ((short)item) ;
        lBuilder.update      () ;
        lRequest.RxCount      = lSize * Marshal.SizeOf (typeof (int)) ;

        iRequestList.Add(lRequest) ;

        item += lSize ;
        elements -= lSize ;
      } 
      return iRequestList ;
    }

    /// <summary>
    /// Each reply's DataSize is divided by four to get its count of ints. Bytes past the last full
    /// group of four are ignored. Example: replies of 128 and 32 bytes give 32 + 8 = 40 ints, with
    /// the second reply starting at index 32.
    /// </summary>
    internal static int[] DecodeRsp_PcdRdDBItem (ISBMasterConnection iISBMasterConnection, List <IRequest> iRequestList)
    {
      int lMaxLength = 0 ;
      foreach (IRequest lRsp in iRequestList)
        lMaxLength += lRsp.DataSize / Marshal.SizeOf (typeof (int)) ; 
      int[] lResult = new int [lMaxLength] ;

      int lIndex = 0 ;
      foreach (IRequest lRsp in iRequestList)
      {
        CRequestDecoder lDecoder = new CRequestDecoder (lRsp) ;
        int lDataSize = lRsp.DataSize / Marshal.SizeOf (typeof (int)) ;
        lDecoder.pop         (ref lResult,lIndex,lDataSize);
        lIndex += lDataSize ;
      }
      return lResult ;
    }


    /// <summary>
    /// Reads the sizes of elements consecutive program blocks, starting at blockNumber, and returns
    /// each size as a 24-bit value.
    /// </summary>
    internal static int [] PcdRdBlockSize (ISBMasterConnection iISBMasterConnection, char blockType, int blockNumber, int elements)
    {
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdRdBlockSize",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "blockType={0}, blockNumber={1}, elements={2}",blockType,blockNumber,elements);      

      // blockType is matched against the letters of "CXPFSTEDBIA" regardless of case. Its position
      // in that string is sent as the type code. Example: 'p' becomes 'P', which is at index 2.
      // Any other character raises PcdException.
      int lBlockType = "CXPFSTEDBIA".IndexOf(char.ToUpper(blockType)) ;
      if (lBlockType == -1)
        throw new PcdException ("PcdRdBlockSize",ErrorCode.typErrPcdParam,"Invalid blockType [CXPFSTEDBIA]","") ;

      // Each size arrives as three bytes, so the raw buffer holds elements*3 bytes. elements2
      // keeps the original count, because the loop uses up elements.
      byte[] lResult = new byte [elements * 3] ;
      int lIndex = 0 ;
      int elements2 = elements;
      while (elements > 0)
      {
        // At most 32 blocks are asked for per telegram. Example: 40 blocks give requests for 32
        // and 8.
        int lSize = Math.Min(32,elements);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        // The request is five bytes: command, count minus one, type code, and a two-byte block
        // number.
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,5) ;
        lBuilder.push        ((byte)(SBGlobals.S_RDBLOCKSIZE)) ;
        lBuilder.push        ((byte)(lSize-1)) ;
        lBuilder.push        ((byte)(lBlockType)) ;
        lBuilder.push        ((short)blockNumber) ;
        lBuilder.update      () ;
        // The expected reply is three bytes per block, so a full chunk is 96 bytes.
        lRequest.RxCount      = lSize * 3 ;
        IRequest lRsp = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, lRequest);
        CRequestDecoder lDecoder = new CRequestDecoder (lRsp) ;
        lDecoder.pop         (ref lResult,lIndex,lSize * 3);
        lIndex += lSize * 3 ;
        // blockNumber advances, so the next telegram continues with the block after the last one
        // read.
        blockNumber += lSize ;
        elements -= lSize ;
      } 
      int [] lResult2 = new int [elements2] ;
      int lIndex2 = 0 ;
      // Each three-byte group is combined with the first byte as most significant. Example: 0x01,
      // 0x02, 0x03 give 0x010203 = 66051.
      for (int i=0;i<elements2;i++)
      {
        lResult2[i] = (lResult[lIndex2 + 0] << 16) + (lResult[lIndex2 + 1] << 8) + (lResult[lIndex2 + 2]) ;
        lIndex2 += 3 ;
      }
      return lResult2 ;
    }

    /// <summary>
    /// Builds the same requests as PcdRdBlockSize without sending them. An element count of zero or
    /// less returns an empty list.
    /// </summary>
    internal static List<IRequest> BuildReq_PcdRdBlockSize(ISBMasterConnection iISBMasterConnection, char blockType, int blockNumber, int elements)
    {
      List <IRequest> iRequestList = new List<IRequest>() ;
      RequestFlags    lRF       = Globals.m_RF ;
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_PROTOCOL), "{0} pcdconn={1}","PcdRdBlockSize",iISBMasterConnection.PcdConn);
      iISBMasterConnection.SBMasterClient.Logger.Log((LogMessageType)(SBGlobals.LOG_DETAIL), "blockType={0}, blockNumber={1}, elements={2}",blockType,blockNumber,elements);      

      int lBlockType = "CXPFSTEDBIA".IndexOf(char.ToUpper(blockType)) ;
      if (lBlockType == -1)
        throw new PcdException ("PcdRdBlockSize",ErrorCode.typErrPcdParam,"Invalid blockType [CXPFSTEDBIA]","") ;

      while (elements > 0)
      {
        int lSize = Math.Min(32,elements);
        IRequest lRequest  = new CRequest  (RequestType.typeWrByteo, iISBMasterConnection.PcdConn,lRF) ;
        CRequestBuilder lBuilder  = new CRequestBuilder (lRequest,5) ;
        lBuilder.push        ((byte)(SBGlobals.S_RDBLOCKSIZE)) ;
        lBuilder.push        ((byte)(lSize-1)) ;
        lBuilder.push        ((byte)(lBlockType)) ;
        lBuilder.push        ((short)blockNumber) ;
        lBuilder.update      () ;
        lRequest.RxCount      = lSize * 3 ;
        iRequestList.Add(lRequest);
        blockNumber += lSize ;
        elements -= lSize ;
      }
      return iRequestList ;
    }

    /// <summary>
    /// Joins all reply bytes and turns every full three-byte group into one size. lMaxLength/3
    /// drops any leftover bytes. Example: replies of 96 and 24 bytes give 40 sizes.
    /// </summary>
    internal static int[] DecodeRsp_PcdRdBlockSize(ISBMasterConnection iISBMasterConnection, List <IRequest> iRequestList)
    {
      int lMaxLength = 0 ;
      foreach (IRequest lRsp in iRequestList)
        lMaxLength += lRsp.DataSize; 
      byte[] lResult = new byte [lMaxLength] ;

      int lIndex = 0 ;
      foreach (IRequest lRsp in iRequestList)
      {
        CRequestDecoder lDecoder = new CRequestDecoder (lRsp) ;
        int lDataSize = lRsp.DataSize;
        lDecoder.pop         (ref lResult,lIndex,lDataSize);
        lIndex += lDataSize;
      }
      int lMaxLength2 = lMaxLength/3 ;
      int [] lResult2 = new int [lMaxLength2] ;
      int lIndex2 = 0 ;
      for (int i=0;i<lMaxLength2;i++)
      {
        lResult2[i] = (lResult[lIndex2 + 0] << 16) + (lResult[lIndex2 + 1] << 8) + (lResult[lIndex2 + 2]) ;
        lIndex2 += 3 ;
      }
      return lResult2 ;
    }
  }
}
