/*
 * Answers block size requests. It checks for an exact 5-byte request, then decodes the count, the
 * block type and the first block number. It asks the host delegate for the sizes and packs each
 * one into 3 bytes of the response. A wrong length, an unset delegate, a count above 31, an array
 * of the wrong length or a thrown exception gives a negative acknowledge.
 */
using System;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Telegram reads block sizes.
    /// 
    /// Request Format		Type			Range			Value
    /// Command ID			u8				156 (0x9c)		strictly
    /// Number of blocks	u8				1-32
    /// Block Type			u8				0-8				
    /// Block address		u16	
    ///
    /// Response			Type			Range			Value
    /// N x 3 bytes	
    /// </summary>
    public class PcdRdBlockSize_Telegram : ISBSlaveRequestHandler
    {
        /// <summary>
        /// Called with the block type, the first block number and how many sizes to return; the
        /// result must have exactly that many entries.
        /// </summary>
        public delegate int[] DOnPcdRdBlockSize(int iBlockType, int iBlockNumber, int nbr);

        public static byte CMD_ID = (byte)0x9C;
        /// <summary>
        /// Data layout: command, count, block type and a 2-byte block number, 5 bytes in all.
        /// </summary>
        public static int  SIZE   = 1 + 1 + 1 + 2;

        private DOnPcdRdBlockSize m_OnPcdRdBlockSize = null;

        public PcdRdBlockSize_Telegram()
        {
        }
        ~PcdRdBlockSize_Telegram()
        {
        }

        public DOnPcdRdBlockSize OnPcdRdBlockSize
        {
            get {return m_OnPcdRdBlockSize;}
            set {m_OnPcdRdBlockSize = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if( SIZE != iRequest.DataSize )
                return PcdUtils.CreateNakResponse( iRequest );

            if(m_OnPcdRdBlockSize == null)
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

            if(noOfItems > 31)
                return PcdUtils.CreateNakResponse(iRequest);

            IRequest response = null;

            try
            {
                // The wire count plus one, so 0 asks for one size and 31 asks for 32.
                byte nbr = (byte)(noOfItems + 1);

                int[] values = m_OnPcdRdBlockSize(blockType, blockNumber, nbr);

                if(values != null && nbr == values.Length)
                {
                    response = new CRequest( iRequest, RequestType.telegramResponse, null );
                    CRequestBuilder builder = new CRequestBuilder( response, nbr * 3 );

                    byte[] responseBytes = new byte[nbr * 3];

                    int index = 0;
                    // Each value is written as its low 24 bits, most significant byte first:
                    // 0x012345 becomes 01 23 45, and the top byte of the int is dropped.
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
