/*
 * Serves three kinds of slave requests: block writes of 32-bit register, counter or timer values,
 * reads of input, output or flag bit ranges, and writes of output or flag bits. Each handler first
 * rejects a request that is too short or has no callback attached. It then reads the command byte,
 * block length and 16-bit start address in wire order with CRequestDecoder and checks the length
 * fields against the real data size. Next it maps the command to a type letter and calls the user
 * callback. The write handlers answer with an acknowledge when the callback returns and with a
 * reject when it throws. The read handler answers with a data response that holds the packed bits,
 * and CMD_IDs lists the commands each class serves.
 */
using System;
using System.Collections;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Implementation of the RTC Write Telegram (Cmd_Id: PCD_CMD_WRRT 14, PCD_CMD_WRRZ 10, PCD_CMD_WRRU 15)
    /// </summary>
    /// <remarks>
    /// <para><b>This Telegram consists of using the .NET Callback Mechanism on PcdWrRTC.</b></para>
    /// </remarks>
    public class PcdWrRTC_Telegram : ISBSlaveRequestHandler
    {
        #region PcdWrRTC Delegate and Event

        /// <summary>
        /// Write RTC Callback
        /// </summary>
        /// <param name="iType">'R':Register, 'C':Counter, 'T':Timer</param>
        /// <param name="iAddress">First Address</param>
        /// <param name="iValues">RTC Values</param>
        public delegate void DOnPcdWrRTC(char iType, int iAddress, int[] iValues);

        /// <summary>
        /// While this stays null, every request is rejected before any decoding happens.
        /// </summary>
        private DOnPcdWrRTC m_OnPcdWrRTC = null;
        /// <summary>
        /// Returns or sets the Callback Function
        /// </summary>
        public DOnPcdWrRTC OnPcdWrRTC
        {
            get { return m_OnPcdWrRTC; }
            set { m_OnPcdWrRTC = value; }
        }

        #endregion

        #region CMD_IDs and Serviced Size

        /// <summary>
        /// Request Cmd_ID for this Telegram Class
        /// </summary>
        public static byte[] CMD_IDs = 
        {
            PcdUtils.PCD_CMD_WRRT, 
            PcdUtils.PCD_CMD_WRRZ, 
            PcdUtils.PCD_CMD_WRRU
        };

        /// <summary>
        /// Minimum Serviced Telegram Size = 8
        /// </summary>
        public static int SIZE = 8;

        #endregion

        #region Basic Members

        public PcdWrRTC_Telegram()
        {
        }

        /// <summary>
        /// Dtor
        /// </summary>
        ~PcdWrRTC_Telegram()
        {
        }

        #endregion

        #region ISBSlaveRequestHandler Implementation

        /// <summary>
        /// Serves the Request and Builds the Response Telegram
        /// </summary>
        /// <param name="iRequest">received Request</param>
        /// <returns>Response to Request</returns>
        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            #region Request and Result Sanity Checks

            // Eight bytes is the smallest accepted telegram: one command byte, one block length
            // byte, a two-byte address and one four-byte value.
            if (iRequest.DataSize < SIZE)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            // The request is rejected here without decoding, so a handler that has no callback
            // still sends an answer.
            if (OnPcdWrRTC == null)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }
            
            #endregion

            #region Decode Request

            CRequestDecoder request = new CRequestDecoder(iRequest);

            byte cmdId = 0;
            byte blockLen = 0;
            short address = 0;

            // The pops read the fields in the order they sit in the telegram, so their sequence
            // must match the wire layout.
            request.pop(ref cmdId);
            request.pop(ref blockLen);
            request.pop(ref address);            

            // check blockLen
            if (blockLen < 5 || blockLen > 129 || iRequest.DataSize != (blockLen + 3))
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            // The data size check ties the fields together as data size = blockLen + 3. For
            // example, blockLen 9 needs a data size of 12 and gives cnt = (9 - 1) / 4 = 2 values.
            // The accepted range 5..129 allows 1 to 32 values.
            byte cnt = (byte)((blockLen - 1) / sizeof(int));

            int[] values = new int[cnt];
            request.pop(ref values, 0, cnt);
            
            #endregion

            #region Perform Operation and Build Response

            // If the command is not one of the three in CMD_IDs, cType stays '\0' and the callback
            // receives it unchanged.
            char cType = '\0';
            switch (cmdId)
            {
                case PcdUtils.PCD_CMD_WRRT:
                    cType = 'R';
                    break;
                case PcdUtils.PCD_CMD_WRRZ:
                    cType = 'C';
                    break;
                case PcdUtils.PCD_CMD_WRRU:
                    cType = 'T';
                    break;
            }

            IRequest response = null;

            // An acknowledge is built only after the callback returns, and any exception from the
            // callback turns into a reject.
            try
            {
                // The address is the unsigned 16-bit wire value.
                this.OnPcdWrRTC(cType, address & 0xFFFF, values);
                response = PcdUtils.CreateAckResponse(iRequest);
            }
            catch (Exception)
            {
                response = PcdUtils.CreateNakResponse(iRequest);
            }
            
            return response;
            
            #endregion
        }

        #endregion
    }


    /// <summary>
    /// Implementation of the OF Read Telegram (Cmd_Id: PCD_CMD_RDFX 2, PCD_CMD_RDIX 3, PCD_CMD_RDOX 5)
    /// </summary>
    /// <remarks>
    /// <para><b>This Telegram consists of using the .NET Callback Mechanism on PcdRdIOF.</b></para>
    /// </remarks>
    public class PcdRdIOF_Telegram : ISBSlaveRequestHandler
    {
        #region PcdRdIOF Delegate and Event

        /// <summary>
        /// Read IOF Callback
        /// </summary>
        /// <param name="iType">'I','O','F'</param>
        /// <param name="iAddress">First Bit</param>
        /// <param name="nbr">Number of Bits to read</param>
        public delegate BitArray DOnPcdRdIOF(char iType, int iAddress, int nbr);

        /// <summary>
        /// While this stays null, every read request is rejected.
        /// </summary>
        private DOnPcdRdIOF m_OnPcdRdIOF = null;
        /// <summary>
        /// Returns or sets the Callback Function
        /// </summary>
        public DOnPcdRdIOF OnPcdRdIOF
        {
            get { return m_OnPcdRdIOF; }
            set { m_OnPcdRdIOF = value; }
        }

        #endregion

        #region CMD_IDs and Serviced Size

        /// <summary>
        /// Request Cmd_ID for this Telegram Class
        /// </summary>
        public static byte[] CMD_IDs = 
        {
            PcdUtils.PCD_CMD_RDFX, 
            PcdUtils.PCD_CMD_RDIX, 
            PcdUtils.PCD_CMD_RDOX
        };

        /// <summary>
        /// Telegram Size is constant = 4
        /// </summary>
        public static int SIZE = 4;

        #endregion

        #region Basic Members

        public PcdRdIOF_Telegram()
        {
        }

        /// <summary>
        /// Dtor
        /// </summary>
        ~PcdRdIOF_Telegram()
        {
        }
        #endregion

        #region ISBSlaveRequestHandler Implementation

        /// <summary>
        /// Serves the Request and Builds the Response Telegram
        /// </summary>
        /// <param name="iRequest">received Request</param>
        /// <returns>Response to Request</returns>
        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            #region Request and Result Sanity Checks
            
            // The size must be exactly four bytes: command, block length and a two-byte address,
            // with no payload.
            if (SIZE != iRequest.DataSize)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            if (m_OnPcdRdIOF == null)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }
            
            #endregion

            #region Decode Request

            CRequestDecoder request = new CRequestDecoder(iRequest);

            byte cmdId = 0;
            byte blockLen = 0;
            short address = 0;
            
            request.pop(ref cmdId);
            request.pop(ref blockLen);
            request.pop(ref address);            
            
            // check blockLen.
            if (blockLen > 127)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            #endregion

            #region Perform Operation and Build Response

            IRequest response = null;

            try
            {
                char cType = '\0';
                switch (cmdId)
                {
                    case PcdUtils.PCD_CMD_RDFX:
                        cType = 'F';
                        break;
                    case PcdUtils.PCD_CMD_RDIX:
                        cType = 'I';
                        break;
                    case PcdUtils.PCD_CMD_RDOX:
                        cType = 'O';
                        break;
                }

                // The block length is the bit count minus one. A blockLen of 0 asks for 1 bit, and
                // the largest accepted value, 127, asks for 128 bits.
                byte cnt = (byte) (blockLen + 1);
                BitArray values = m_OnPcdRdIOF(cType, address, cnt);

                // The callback must return exactly cnt bits. A null result, or for example 16 bits
                // when 10 were asked for, produces a reject.
                if (values != null && cnt == values.Count)
                {
                    // The answer is a data telegram made from the request, and its builder is
                    // sized to the packed byte count so that the whole payload fits.
                    response = new CRequest(iRequest, RequestType.DATA_REQUEST, null);

                    byte[] bytes = PcdUtils.BitArrayToByteArray(values);
                    CRequestBuilder responseBuilder = new CRequestBuilder(response, bytes.Length);
                    responseBuilder.push(bytes, 0, bytes.Length);
                }
                else
                {
                    // This returns from inside the try, so the reject does not pass through the
                    // response variable.
                    return PcdUtils.CreateNakResponse(iRequest);
                }
            
            }
            catch (Exception)
            {
                // Exceptions from the callback or from building the response both end in a reject.
                response = PcdUtils.CreateNakResponse(iRequest);
            }

            return response;
            
            #endregion
        }

        #endregion
    }


    /// <summary>
    /// Implementation of the OF Write Telegram (Cmd_Id: PCD_CMD_WRFX 11, PCD_CMD_WROX 13)
    /// </summary>
    /// <remarks>
    /// <para><b>This Telegram consists of using the .NET Callback Mechanism on PcdWrOF.</b></para>
    /// </remarks>
    public class PcdWrOF_Telegram : ISBSlaveRequestHandler
    {
        #region PcdWrOF Delegate and Event
        
        /// <summary>
        /// Write OF Callback
        /// </summary>
        /// <param name="iType">'F' or 'O'</param>
        /// <param name="iAddress">First Address</param>
        /// <param name="iValues">BitArray</param>
        public delegate void DOnPcdWrOF(char iType, int iAddress, BitArray iValues);

        /// <summary>
        /// While this stays null, every write request is rejected.
        /// </summary>
        private DOnPcdWrOF m_OnPcdWrOF = null;
        /// <summary>
        /// Returns or sets the Callback Function
        /// </summary>
        public DOnPcdWrOF OnPcdWrOF
        {
            get { return m_OnPcdWrOF; }
            set { m_OnPcdWrOF = value; }
        }

        #endregion

        #region CMD_IDs and Serviced Size

        /// <summary>
        /// Request Cmd_ID for this Telegram Class
        /// </summary>
        public static byte[] CMD_IDs = 
        {
            PcdUtils.PCD_CMD_WRFX, 
            PcdUtils.PCD_CMD_WROX
        };

        /// <summary>
        /// Minimum Serviced Telegram Size = 6
        /// </summary>
        public static int SIZE = 6;

        #endregion

        #region Basic Members

        public PcdWrOF_Telegram()
        {
        }

        /// <summary>
        /// Dtor
        /// </summary>
        ~PcdWrOF_Telegram()
        {
        }

        #endregion

        #region ISBSlaveRequestHandler Implementation

        /// <summary>
        /// Serves the Request and Builds the Response Telegram
        /// </summary>
        /// <param name="iRequest">received Request</param>
        /// <returns>Response to Request</returns>
        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            #region Request Sanity Checks
            
            // Six bytes is the smallest accepted telegram: command, block length, a two-byte
            // address, the byte read into maxAddress, and one data byte.
            if (iRequest.DataSize < SIZE)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            if (OnPcdWrOF == null)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            #endregion

            #region Decode Request

            CRequestDecoder request = new CRequestDecoder(iRequest);

            byte cmdId = 0;
            byte blockLen = 0;
            short address = 0;
            // This byte follows the address, and its value plus one becomes the number of bits
            // passed to the callback.
            byte maxAddress = 0;

            request.pop(ref cmdId);
            request.pop(ref blockLen);
            request.pop(ref address);
            request.pop(ref maxAddress);
                        
            // check blockLen.
            if (blockLen < 3 || blockLen > 18 || maxAddress > 127 || iRequest.DataSize != (blockLen + 3) || maxAddress >= (blockLen - 2) * 8)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            // The header takes five bytes, so data size = 5 + cnt = blockLen + 3. The accepted
            // blockLen range 3..18 therefore gives 1 to 16 raw bytes, which is 8 to 128 bits.
            byte cnt = (byte)(blockLen - 2);
            byte[] rawValues = new byte[cnt];
            request.pop(ref rawValues, 0, cnt);

            // The BitArray byte constructor puts the least significant bit of each byte first, so
            // bit 0 of the first raw byte becomes index 0.
            BitArray values = new BitArray(rawValues);
            // Setting Length trims the bit array to the bits sent. For example, blockLen
            // 4 gives 2 bytes, which is 16 bits, and a maxAddress of 9 keeps 10 of them. A
            // maxAddress of 20 asks for more bits than those 16 and is rejected above.
            values.Length = maxAddress + 1;

            #endregion

            #region Perform Operation and Build Response

            // If the command is not one of the two in CMD_IDs, cType stays '\0' and the callback
            // receives it unchanged.
            char cType = '\0';
            switch (cmdId)
            {
                case PcdUtils.PCD_CMD_WRFX:
                    cType = 'F';
                    break;
                case PcdUtils.PCD_CMD_WROX:
                    cType = 'O';
                    break;
            }

            IRequest response = null;
            
            // As in the register write, an acknowledge goes out only after the callback returns,
            // and any exception becomes a reject.
            try
            {
                this.OnPcdWrOF(cType, address, values);
                response = PcdUtils.CreateAckResponse(iRequest);
            }
            catch (Exception)
            {
                response = PcdUtils.CreateNakResponse(iRequest);
            }
            
            return response;
            
            #endregion
        } 

        #endregion
    }
}
