/*
 * Answers read and write requests for 32-bit items of a numbered data block. Both handlers check
 * the data length and the callback, then pop the command byte, count, block number and offset in
 * wire order. They then call the delegate assigned by the host program. Reads pack the delegate's
 * integers into the response at four bytes each; writes unpack integers from the request and
 * return an acknowledge. Every rejected or failing request is answered with a negative acknowledge
 * from PcdUtils rather than an exception.
 */
using System;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;


namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Telegram reads data base DWord item.
    ///
    /// Request Format		Type			Range			Value
    /// Command ID			u8				150 (0x96)		strictly        
    /// Number of items		u8				1-32            number of DB ints to read
    /// DB number			u16				1-65535         strictly        
    /// DW Offset			u16				0-65535         DB offset
    ///
    /// Response			Type			Range			Value  
    /// N x 4 bytes
    /// </summary>
    public class PcdRdDBItem_Telegram : ISBSlaveRequestHandler
    {
        /// <summary>
        /// Receives the block number, the item offset and the item count; the returned array must
        /// hold exactly that many values.
        /// </summary>
        public delegate int[] DOnPcdRdDBItem(int iDBNumber, int iOffset, int nbr);

        public static byte CMD_ID = (byte)0x96;
        /// <summary>
        /// Read requests carry exactly 6 data bytes: command, count, block number and offset.
        /// </summary>
        public static int  SIZE   = 1 + 1 + 2 + 2;

        private DOnPcdRdDBItem m_OnPcdRdDBItem = null;

        public PcdRdDBItem_Telegram()
        {
        }
        ~PcdRdDBItem_Telegram()
        {
        }

        public DOnPcdRdDBItem OnPcdRdDBItem
        {
            get {return m_OnPcdRdDBItem;}
            set {m_OnPcdRdDBItem = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if( SIZE != iRequest.DataSize )
                return PcdUtils.CreateNakResponse( iRequest );

            if(m_OnPcdRdDBItem == null)
                return PcdUtils.CreateNakResponse( iRequest );

            CRequestDecoder decoder = new CRequestDecoder(iRequest);

            byte  dummy      = 0;
            byte  noOfItems  = 0;
            short dbNumber   = 0;
            short dbOffset   = 0;

            decoder.pop(ref dummy);
            decoder.pop(ref noOfItems);
            decoder.pop(ref dbNumber);
            decoder.pop(ref dbOffset);

            // The wire count is one less than the number of items, so 0 means one item and 31
            // means 32; anything above 31 is refused.
            if(noOfItems > 31)
                return PcdUtils.CreateNakResponse(iRequest);

            IRequest response = null;

            try
            {
                // For example, a count byte of 9 asks the callback for 10 items.
                byte nbr = (byte)(noOfItems + 1);

                int[] values = m_OnPcdRdDBItem((ushort)dbNumber, (ushort)dbOffset, nbr);

                if(values != null && nbr == values.Length)
                {
                    response = new CRequest( iRequest, RequestType.telegramResponse, null );
                    // Each item takes 4 bytes, so 32 items give a 128-byte payload; an array of
                    // any length other than nbr is answered with a negative acknowledge.
                    CRequestBuilder builder = new CRequestBuilder( response, nbr * 4 );

                    builder.push(values, 0, values.Length);
                } else 
                    return PcdUtils.CreateNakResponse( iRequest );

            }
            catch(Exception)
            {
                response = PcdUtils.CreateNakResponse(iRequest);
            }

            return response;
        }

        #endregion

    }

    /// <summary>
    /// Writes data base DWord items.
    ///
    /// Request Format		Type			Range			Value
    /// Command ID			u8				0x97 (151)		strictly
    /// Number of items		u8				1-32			Number of DB items
    /// DB number			u16				1-65535			strictly
    /// Offset				u16				0-65535			
    /// DB items			u32	
    ///
    /// Response			Type			Range			Value
    /// A = Acknowledge (no response data)
    /// or N = Negative Ack (error code follows, see Error Response)
    /// </summary>
    public class PcdWrDBItem_Telegram : ISBSlaveRequestHandler
    {
        public delegate void DOnPcdWrDBItem(int iDBNumber, int iOffset, int[] iDBItems);

        public static byte CMD_ID    = (byte)0x97;
        /// <summary>
        /// Minimum data length: the 6-byte header plus one 4-byte item.
        /// </summary>
        public static int  SIZE      = 1 + 1 + 2 + 2 + 4;

        private DOnPcdWrDBItem m_OnPcdWrDBItem = null;

        public PcdWrDBItem_Telegram()
        {
        }
        ~PcdWrDBItem_Telegram()
        {
        }

        public DOnPcdWrDBItem OnPcdWrDBItem
        {
            get {return m_OnPcdWrDBItem;}
            set {m_OnPcdWrDBItem = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if (iRequest.DataSize < SIZE )
                return PcdUtils.CreateNakResponse(iRequest);

            if(m_OnPcdWrDBItem == null)
                return PcdUtils.CreateNakResponse(iRequest);

            CRequestDecoder decoder = new CRequestDecoder(iRequest);

            byte dummy     = 0;
            byte noOfItems = 0;
            short dbNumber = 0;
            short dbOffset = 0;

            decoder.pop(ref dummy);
            decoder.pop(ref noOfItems);
            decoder.pop(ref dbNumber);
            decoder.pop(ref dbOffset);

            // Here the count byte is the byte count of the items plus 3; only 7 through 131 are
            // accepted.
            if(noOfItems < 7 || noOfItems > 131)
                return PcdUtils.CreateNakResponse(iRequest);

            // Integer division turns the count into items: 7 gives 1 item, 131 gives 32, and 10
            // also gives 1 because the remainder is dropped.
            byte noOfDbnbrs = (byte)((noOfItems - 3)/4);
            if (iRequest.DataSize < 1 + 1 + 2 + 2 + noOfDbnbrs * 4)
                return PcdUtils.CreateNakResponse(iRequest);

            int[] dbItems = new int[noOfDbnbrs];
            
            decoder.pop(ref dbItems, 0, noOfDbnbrs);
            
            IRequest response = null;

            try
            {
                // The whole decoded array is handed over at once; an exception from the callback
                // yields a negative acknowledge instead of an acknowledge.
                m_OnPcdWrDBItem((ushort)dbNumber, (ushort)dbOffset, dbItems);
                response = PcdUtils.CreateAckResponse( iRequest );
            }
            catch(Exception)
            {
                response = PcdUtils.CreateNakResponse( iRequest );
            }

            return response;
        }

        #endregion

    }
}
