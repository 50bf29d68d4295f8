using System;
using System.Collections.Generic;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using System.Collections; // for BitArray


namespace ElveRo.CALLAREL.SBMasterUtils
{
    class PCDIOF_Telegrams
    {
        #region constructors

        /// <summary />
        private PCDIOF_Telegrams() { }

        #endregion

        #region PcdWrOF

        /// <summary>
        /// PcdWrOF - Collection of telegrams to write digital outputs and flags
        /// </summary>
        /// <param name="iISBMasterConnection">IF for SBMaster client & PcdConn</param>
        /// <param name="type">'O' ... physical outputs, 'F' ... logical outputs flags</param>
        /// <param name="address">Start address</param>
        /// <param name="values">array of bit values (true ... HIGH, false ... LOW)</param>
        /// <exception cref="PcdException">This exception is thrown to report a PCD errorcode of the PCD</exception>
        /// <exception cref="TimeOutException">This exception is thrown when a request runs in timeout</exception>
        internal static void PcdWrOF(ISBMasterConnection iISBMasterConnection, char type, int address, BitArray values)
        {
            RequestFlags reqFlags = Globals.m_RF; // reqFlags === { .SEQ_NONE | .REQ_ACKNOWLEDGE | .SEQ_RETRY };
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Telegram, "{0} pcdconn={1}", "PcdWrOF", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Data1, "type={0} address={1} nbr={2}", type, address, values.Length);
            
            byte service = 0; // pcd service to use in request
            int maxAddress = 0; // higest allowed address
            int nbr = values.Length; // number of elements to write

            // check, that request can be constructed
            switch (type)
            {
                case 'O':									// outputs
                    service = 13;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                case 'F':									// flags
                    service = 11;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                default:									// should not happen
                    throw new PcdException("PcdWrOF", ErrorCode.InvalidParameter, "invalid media type [OF]", "");
            }

            if (nbr == 0)									// check if write request holds 0 bytes
            {
                throw new PcdException("PcdWrOF", ErrorCode.InvalidParameter, "invalid media size, cannot be empty", "");
            }
            if ((address + nbr - 1) > maxAddress)				// check if address overflow
            {
                throw new PcdException("PcdWrOF", ErrorCode.InvalidParameter, "address overflow", "");
            }

            Byte[] allBytes = PcdUtils.BitArrayToByteArray( values );
            int ofs = 0;									// calculate counts for all the requests

            while (nbr > 0)									// now construction the requests
            {
                int lChunk = Math.Min(128, nbr);			// 128 bits (data buffer limitation in PCD)
                byte nbrChars = (byte)((lChunk + 7) / 8);		// length in bytes

                IRequest iRequest = new CRequest(RequestType.Acknowledge, iISBMasterConnection.PcdConn, reqFlags, new byte[0]);
                CRequestBuilder reqBuilder = new CRequestBuilder(iRequest, nbrChars + 5);
                reqBuilder.push(service); 	// service to execute
                reqBuilder.push((byte)(nbrChars + 2));	// number of bytes to transmit (0 .. 19)
                reqBuilder.push((short)address);	// register start address
                reqBuilder.push((byte)(lChunk - 1));	// number of elements-1    (0 .. 127)
                reqBuilder.push(allBytes, ofs, nbrChars);
                reqBuilder.update();
                iRequest.RxCount = 0; 						// no data expected in the answer

                IRequest iRequestResp = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, iRequest );
                if (iRequestResp.Command == RequestType.AcknowledgeNegative)
                {
                    PcdUtils.ProcessAckNak( "PcdWrOF", iRequestResp );
                }

                ofs += nbrChars;
                nbr -= lChunk;
                address += lChunk;
            }
        }

        #endregion
        #region BuildReq_PcdWrOF
        /// <summary />
        internal static List<IRequest> BuildReq_PcdWrOF(ISBMasterConnection iISBMasterConnection, char type, int address, BitArray values)
        {
            List<IRequest> iRequestList = new List<IRequest>();
            
            RequestFlags reqFlags = Globals.m_RF; // reqFlags === { .SEQ_NONE | .REQ_ACKNOWLEDGE | .SEQ_RETRY };
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Telegram, "{0} pcdconn={1}", "PcdWrOF", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Data1, "type={0} address={1} nbr={2}", type, address, values.Length);

            byte service = 0; // pcd service to use in request
            int maxAddress = 0; // higest allowed address
            int nbr = values.Length; // number of elements to write

            // check, that request can be constructed
            switch (type)
            {
                case 'O':									// outputs
                    service = 13;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                case 'F':									// flags
                    service = 11;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                default:									// should not happen
                    throw new PcdException("PcdWrOF", ErrorCode.InvalidParameter, "invalid media type [OF]", "");
            }

            if (nbr == 0)									// check if write request holds 0 bytes
            {
                throw new PcdException("PcdWrOF", ErrorCode.InvalidParameter, "invalid media size, cannot be empty", "");
            }
            if ((address + nbr - 1) > maxAddress)				// check if address overflow
            {
                throw new PcdException("PcdWrOF", ErrorCode.InvalidParameter, "address overflow", "");
            }

            Byte[] allBytes = PcdUtils.BitArrayToByteArray(values);
            int ofs = 0;									// calculate counts for all the requests

            while (nbr > 0)									// now construction the requests
            {
                int lChunk = Math.Min(128, nbr);			// 128 bits (data buffer limitation in PCD)
                byte nbrChars = (byte)((lChunk + 7) / 8);		// length in bytes

                IRequest iRequest = new CRequest(RequestType.Acknowledge, iISBMasterConnection.PcdConn, reqFlags, new byte[0]);
                CRequestBuilder reqBuilder = new CRequestBuilder(iRequest, nbrChars + 5);
                reqBuilder.push(service); 	// service to execute
                reqBuilder.push((byte)(nbrChars + 2));	// number of bytes to transmit (0 .. 19)
                reqBuilder.push((short)address);	// register start address
                reqBuilder.push((byte)(lChunk - 1));	// number of elements-1    (0 .. 127)
                reqBuilder.push(allBytes, ofs, nbrChars);
                reqBuilder.update();
                iRequest.RxCount = 0; 						// no data expected in the answer

                // add item
                iRequestList.Add( iRequest );
                ofs += nbrChars;
                nbr -= lChunk;
                address += lChunk;
            }
            return iRequestList;
        }
        #endregion
        #region DecodeRsp_PcdWrOF
        /// <summary />
        internal static void DecodeRsp_PcdWrOF(ISBMasterConnection iISBMasterConnection, List<IRequest> iRequestList)
        {
            foreach (IRequest iRequest in iRequestList)
            {
                if (iRequest.Command == RequestType.AcknowledgeNegative)
                {
                    PcdUtils.ProcessAckNak("PcdWrOF", iRequest);
                }
            }
        }
        #endregion

        #region PcdRdIOF

        /// <summary>
        /// PcdRdIOF - Read bit array at given address from iClient (=SBMasterLib_ServerSide)
        /// </summary>
        /// <param name="iISBMasterConnection">IF for SBMaster client & PcdConn</param>
        /// <param name="type">'I' ... physical inputs, 'O' ... physical outputs, 'F' ... logical outputs flags</param>
        /// <param name="address">Start address</param>
        /// <param name="nbr">Number of bits to read</param>
        /// <returns>array of bit values (true ... HIGH, false ... LOW)</returns>
        /// <exception cref="PcdException">This exception is thrown to report a PCD errorcode of the PCD</exception>
        /// <exception cref="TimeOutException">This exception is thrown when a request runs in timeout</exception>
        internal static BitArray PcdRdIOF(ISBMasterConnection iISBMasterConnection, char type, int address, int nbr)
        {
            RequestFlags reqFlags = Globals.m_RF; // reqFlags === { .SEQ_NONE | .REQ_ACKNOWLEDGE | .SEQ_RETRY };
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Telegram, "{0} pcdconn={1}", "PcdRdIOF", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Data1, "type={0} address={1} nbr={2}", type, address, nbr);
            
            byte service = 0; // pcd service to use in request
            int maxAddress = 0; // higest allowed address
            int xnbr = nbr; // number of elements to read

            // check, that request can be constructed
            switch (type)
            {
                case 'I':									// inputs
                    service = 3;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                case 'O':									// outputs
                    service = 5;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                case 'F':									// flags
                    service = 2;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                default:									// should not happen
                    throw new PcdException("PcdRdIOF", ErrorCode.InvalidParameter, "invalid media type [IOF]", "");
            }

            if (xnbr == 0)									// check if read request holds 0 bytes
            {
                throw new PcdException("PcdRdIOF", ErrorCode.InvalidParameter, "invalid media size, cannot be empty", "");
            }
            if ((address + xnbr - 1) > maxAddress)				// check if address overflow
            {
                throw new PcdException("PcdRdIOF", ErrorCode.InvalidParameter, "address overflow", "");
            }

            Byte[] allBytes = new byte[(xnbr + 7) / 8];		// dimension array to take retrived data

            int ofs = 0;									// now reading the data in chunks of 128 bit
            while (xnbr > 0)								// calculate counts and do it...
            {
                int lChunk = Math.Min(128, xnbr);			// 128 bits (data buffer limitation in PCD)
                byte nbrChars = (byte)((lChunk + 7) / 8);		// length in bytes

                IRequest iRequest = new CRequest(RequestType.Acknowledge, iISBMasterConnection.PcdConn, reqFlags, new byte[0]);
                CRequestBuilder reqBuilder = new CRequestBuilder(iRequest, 4);
                reqBuilder.push(service); 	// service to execute
                reqBuilder.push((byte)(lChunk - 1));	// number of elements-1  (0 .. 127)
                reqBuilder.push((short)address);	// register start address
                reqBuilder.update();
                iRequest.RxCount = (int)nbrChars; 	// expected answer length

                IRequest iRequestResp = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, iRequest );
                if (iRequestResp.Command == RequestType.AcknowledgeNegative)
                {
                    PcdUtils.ProcessAckNak( "PcdRdIOF", iRequestResp );
                }
                CRequestDecoder reqDecoder = new CRequestDecoder(iRequestResp);

                reqDecoder.pop(ref allBytes, ofs, nbrChars);

                ofs += nbrChars;
                xnbr -= lChunk;
                address += lChunk;
            }

            return new BitArray( allBytes ) { Length = nbr };
        }

        #endregion
        #region BuildReq_PcdRdIOF
        /// <summary />
        internal static List<IRequest> BuildReq_PcdRdIOF(ISBMasterConnection iISBMasterConnection, char type, int address, int nbr)
        {
            List<IRequest> iRequestList = new List<IRequest>();

            RequestFlags reqFlags = Globals.m_RF; // reqFlags === { .SEQ_NONE | .REQ_ACKNOWLEDGE | .SEQ_RETRY };
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Telegram, "{0} pcdconn={1}", "PcdRdIOF", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Data1, "type={0} address={1} nbr={2}", type, address, nbr);

            byte service = 0; // pcd service to use in request
            int maxAddress = 0; // higest allowed address
            int xnbr = nbr; // number of elements to read

            // check, that request can be constructed
            switch (type)
            {
                case 'I':									// inputs
                    service = 3;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                case 'O':									// outputs
                    service = 5;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                case 'F':									// flags
                    service = 2;                           // service code
                    maxAddress = 8191;                      // max address allowed (0..8191)
                    break;
                default:									// should not happen
                    throw new PcdException("PcdRdIOF", ErrorCode.InvalidParameter, "invalid media type [IOF]", "");
            }

            if (xnbr == 0)									// check if read request holds 0 bytes
            {
                throw new PcdException("PcdRdIOF", ErrorCode.InvalidParameter, "invalid media size, cannot be empty", "");
            }
            if ((address + xnbr - 1) > maxAddress)				// check if address overflow
            {
                throw new PcdException("PcdRdIOF", ErrorCode.InvalidParameter, "address overflow", "");
            }

            while (xnbr > 0)								// now reading the data in chunks of 128 bit
            {
                int lChunk = Math.Min(128, xnbr);			// 128 bits (data buffer limitation in PCD)
                byte nbrChars = (byte)((lChunk + 7) / 8);		// length in bytes

                IRequest iRequest = new CRequest(RequestType.Acknowledge, iISBMasterConnection.PcdConn, reqFlags, new byte[0]);
                CRequestBuilder reqBuilder = new CRequestBuilder(iRequest, 4);
                reqBuilder.push(service); 	// service to execute
                reqBuilder.push((byte)(lChunk - 1));	// number of elements-1  (0 .. 127)
                reqBuilder.push((short)address);	// register start address
                reqBuilder.update();
                iRequest.RxCount = (int)nbrChars; 	// expected answer length

                iRequestList.Add(iRequest);
                xnbr -= lChunk;
                address += lChunk;
            }

            return iRequestList;
        }
        #endregion
        #region DecodeRsp_PcdRdIOF
        /// <summary />
        internal static BitArray DecodeRsp_PcdRdIOF(ISBMasterConnection iISBMasterConnection, List<IRequest> iRequestList)
        {
            int count = 0;
            foreach (IRequest iRequest in iRequestList)
            {
                count += iRequest.DataSize;
            }
            Byte[] allBytes = new byte[count];		// dimension array to take retrieved data
            int ofs = 0;
            foreach (IRequest iRequest in iRequestList)
            {
                if (iRequest.Command == RequestType.AcknowledgeNegative)
                {
                    PcdUtils.ProcessAckNak("PcdRdIOF", iRequest);
                }
                CRequestDecoder reqDecoder = new CRequestDecoder(iRequest);
                int cChunk = iRequest.DataSize;
                reqDecoder.pop(ref allBytes, ofs, cChunk);
                ofs += cChunk;
            }
            return new BitArray(allBytes);
        }
        #endregion

    } // class PCDIOF_Telegrams

} // namespace ElveRo.CALLAREL.SBMasterUtils
