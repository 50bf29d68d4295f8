/*
 * Answers read and write requests for characters of a numbered text. Each handler first checks the
 * request length and that its delegate is set. It then decodes the fixed header in wire order with
 * CRequestDecoder and calls the delegate that the host program assigned. A missing delegate, a bad
 * length or a thrown exception turns into a negative acknowledge built by PcdUtils. The read
 * handler returns the delegate's string as ASCII bytes; the write handler decodes ASCII text from
 * the request and returns a plain acknowledge.
 */
using System;
using System.Text;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;


namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Reads single (1-255) characters from text block. Text numbers can be 1-255.
    ///
    /// Request Format		Type			Range
    /// Command ID			u8				0x21 (33)
    /// Number of characters u8				1-255
    /// Text number			u16				1-255
    /// Offset				u16				0-65535
    ///
    /// Response			Type			Range
    /// Text				text
    /// </summary>
    public class PcdRdTextChar_Telegram : ISBSlaveRequestHandler
    {
        /// <summary>
        /// Called with the text number, the character offset and the number of characters wanted;
        /// it must return a string of exactly that many ASCII characters, or the request is
        /// refused.
        /// </summary>
        public delegate string DOnPcdRdTextChar(int iTextNumber, int iOffset, int nbr);

	    public static byte CMD_ID = (byte)0x21;
	    /// <summary>
	    /// Request data length: command ID, count, text number and offset, 6 bytes in all; a read
	    /// request must match it exactly.
	    /// </summary>
	    public static int  SIZE   = 1 + 1 + 2 + 2;

	    private DOnPcdRdTextChar m_OnPcdRdTextChar = null;

        public PcdRdTextChar_Telegram()
        {
        }
        ~PcdRdTextChar_Telegram()
        {
        }

        public DOnPcdRdTextChar OnPcdRdTextChar
        {
		    get {return m_OnPcdRdTextChar;}
		    set {m_OnPcdRdTextChar = value;}
	    }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            // Both guards answer with a negative acknowledge instead of throwing, so a request
            // with the wrong length or no host callback still gets a reply.
            if( SIZE != iRequest.DataSize )
                return PcdUtils.CreateNakResponse( iRequest );

            if(m_OnPcdRdTextChar == null)
                return PcdUtils.CreateNakResponse( iRequest );

            CRequestDecoder decoder = new CRequestDecoder(iRequest);

            byte  dummy        = 0;
            byte  noOfTextChar = 0;
            short textNr       = 0;
            short offset       = 0;

            // Fields are popped in wire order; the first byte, the command ID, is read only to
            // move the decoder past it.
            decoder.pop(ref dummy);
            decoder.pop(ref noOfTextChar);
            decoder.pop(ref textNr);
            decoder.pop(ref offset);

            if(noOfTextChar > 255)
                return PcdUtils.CreateNakResponse(iRequest);

            IRequest response = null;

            try
            {
                // The count on the wire is one less than the number of characters, so a count byte
                // of 4 asks for 5 characters.
                byte noOfTexts = (byte)(noOfTextChar + 1);

                string text = m_OnPcdRdTextChar(textNr, (ushort)offset, noOfTexts);

                // Both the length and the ASCII byte count must equal the requested number, so the
                // payload has exactly that many bytes; a null, shorter or longer string is
                // refused.
                if(text != null && noOfTexts == text.Length && noOfTexts == Encoding.ASCII.GetByteCount(text))
                {
                    response = new CRequest( iRequest, RequestType.telegramResponse, null );
                    // The builder is sized to the payload, one byte per character.
                    CRequestBuilder builder = new CRequestBuilder( response, noOfTexts );

                    byte[] textarray = Encoding.ASCII.GetBytes(text);
                    builder.push(textarray, 0, textarray.Length);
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
    /// Writes single (1-255) characters from text block. Text numbers can be 1-255.
    ///
    /// Request Format		Type			Range
    /// Command ID			u8				0x25 (37)
    /// Number of characters u8				4-131
    /// Text number			u16				1-255
    /// Offset				u16				0-65535
    /// Text				text
    ///
    /// Response			Type			Range
    /// A = Acknowledge (no response data)
    /// or N = Negative Ack (error code follows, see Error Response)
    /// </summary>
    public class PcdWrTextChar_Telegram : ISBSlaveRequestHandler
    {
        public delegate void DOnPcdWrTextChar(int iTextNumber, int iOffset, string iText);

        public static byte CMD_ID = (byte)0x25;
        /// <summary>
        /// Minimum data length: the 6-byte header plus at least one text byte; longer requests are
        /// accepted.
        /// </summary>
        public static int  SIZE   = 1 + 1 + 2 + 2 + 1;

        private DOnPcdWrTextChar m_OnPcdWrTextChar = null;

        public PcdWrTextChar_Telegram()
        {
        }
        ~PcdWrTextChar_Telegram()
        {
        }

        public DOnPcdWrTextChar OnPcdWrTextChar
        {
            get {return m_OnPcdWrTextChar;}
            set {m_OnPcdWrTextChar = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if (iRequest.DataSize < SIZE )
                return PcdUtils.CreateNakResponse(iRequest);

            if(m_OnPcdWrTextChar == null)
                return PcdUtils.CreateNakResponse(iRequest);

            CRequestDecoder decoder = new CRequestDecoder(iRequest);

            byte dummy        = 0;
            byte noOfTextChar = 0;
            short textNr       = 0;
            short offset       = 0;

            decoder.pop(ref dummy);
            decoder.pop(ref noOfTextChar);
            decoder.pop(ref textNr);
            decoder.pop(ref offset);

            if(noOfTextChar < 4 || noOfTextChar > 131)
                return PcdUtils.CreateNakResponse(iRequest);

            // The count field minus 3 gives the number of text bytes, so 4 through 131 maps to 1
            // through 128 characters; for example, a count of 7 means 4 characters.
            byte noOfTexts = (byte)(noOfTextChar - 3);
            if (iRequest.DataSize < 1 + 1 + 2 + 2 + noOfTexts)
                return PcdUtils.CreateNakResponse(iRequest);
            byte[] textarr = new byte[noOfTexts];
            
            decoder.pop(ref textarr, 0, noOfTexts);
            string text = Encoding.ASCII.GetString(textarr, 0, noOfTexts);
            
            IRequest response = null;

            try
            {
                // An exception from the host callback becomes a negative acknowledge; otherwise an
                // acknowledge with no data is returned.
                m_OnPcdWrTextChar(textNr, (ushort)offset, text);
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
