/*
 * Answers block address requests with the same flow as the block size handler. The request must be
 * exactly 5 bytes, the block type and first block number are decoded in order, and the count is
 * sent as one less than the number of blocks. A host delegate supplies the values, and each
 * address goes out as 3 bytes. Any failed check or exception from the delegate yields a negative
 * acknowledge.
 */
using System;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Telegram reads block addresses.
    /// Request Format		Type			Range			Value					
    /// Command ID			u8				155 (0x9B)		strictly				
    /// Number of blocks	u8				1-32					
    /// Block Type			u8				0-8							
    /// Block number		u16	
    ///
    /// Response			Type			Range			Value	
    /// N x 3 bytes 
    /// </summary>
    public class PcdRdBlockAddress_Telegram : ISBSlaveRequestHandler
    {
        /// <summary>
        /// Receives the block type, the first block number and the count; it must return exactly
        /// count addresses.
        /// </summary>
        public delegate int[] DOnPcdRdBlockAddress(int iBlockType, int iBlockNumber, int nbr);


        public static byte CMD_ID = (byte)0x9B;
        public static int  SIZE   = 1 + 1 + 1 + 2;

        private DOnPcdRdBlockAddress m_OnPcdRdBlockAddress = null;

        public PcdRdBlockAddress_Telegram()
        {
        }
        ~PcdRdBlockAddress_Telegram()
        {
        }

        public DOnPcdRdBlockAddress OnPcdRdBlockAddress
        {
            get {return m_OnPcdRdBlockAddress;}
            set {m_OnPcdRdBlockAddress = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if( SIZE != iRequest.DataSize )
                return PcdUtils.CreateNakResponse( iRequest );

            if(m_OnPcdRdBlockAddress == null)
                return PcdUtils.CreateNakResponse( iRequest );

            CRequestDecoder decoder = new CRequestDecoder(iRequest);

            byte  dummy      = 0;
            byte  noOfItems  = 0;
            byte  blockType  = 0;
            short blockNumber= 0;

            decoder.pop(ref dummy);
            decoder.pop(ref noOfItems);
            decoder.pop(ref blockType);
            decoder.pop(ref blockNumber);

            // Counts above 31 are refused, which caps a reply at 32 addresses, or 96 bytes.
            if(noOfItems > 31)
                return PcdUtils.CreateNakResponse(iRequest);

            IRequest response = null;

            try
            {
                // For example, a count byte of 2 asks for 3 addresses and a 9-byte payload.
                byte nbr = (byte)(noOfItems + 1);

                int[] values = m_OnPcdRdBlockAddress(blockType, blockNumber, nbr);

                if(values != null && nbr == values.Length)
                {
                    response = new CRequest( iRequest, RequestType.telegramResponse, null );
                    CRequestBuilder builder = new CRequestBuilder( response, nbr * 3 );

                    byte[] responseBytes = new byte[nbr * 3];

                    int index = 0;
                    // Each address is sent as its low 24 bits, big-endian; an address of 0x1000
                    // goes out as 00 10 00, and bits above 24 are not sent.
                    for(int i = 0; i < nbr; i++)
                    {
                        responseBytes[index++] = (byte)(values[i] >> 16);
                        responseBytes[index++] = (byte)(values[i] >> 8);
                        responseBytes[index++] = (byte)(values[i]);
                    }
                    builder.push(responseBytes, 0, responseBytes.Length);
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
}
