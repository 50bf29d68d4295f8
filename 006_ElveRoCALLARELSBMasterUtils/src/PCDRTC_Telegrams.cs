/*
 * Reads and writes blocks of registers, timers or counters on a controller connection. It splits
 * each block into telegrams of at most 31 values for writes and 32 for reads. PcdWrRTC and
 * PcdRdRTC send every telegram themselves through the connection's client and wait for each answer
 * in turn. The BuildReq_ methods build the same telegram list without sending it, and a caller
 * later passes the answers, in the same order, to the matching DecodeRsp_ method. Every entry
 * point runs the same media-type switch, zero-count check and upper-address check before anything
 * is built.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;

using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.SBMasterUtils
{
    internal class PCDRTC_Telegrams
    {
        /// <summary>
        /// The private constructor leaves the class as a holder of static methods only.
        /// </summary>
        private PCDRTC_Telegrams()
        {
        }

        /// <summary>
        /// Writes values to consecutive addresses starting at address, sending one chunk of up to
        /// 31 values at a time and waiting for its answer before the next. Type 'R' allows
        /// addresses up to 16383, and 'T' and 'C' up to 1599. Any other type, an empty array or a
        /// range past the limit throws PcdException before anything is sent. If a later chunk
        /// fails, the earlier chunks have already been sent.
        /// </summary>
        internal static void PcdWrRTC(ISBMasterConnection iISBMasterConnection, char type, int address, int [] values)
        {
            RequestFlags rf = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Verbose, "{0} pcdconn={1}", "PcdWrRTC", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.DriverElement, "type={0} address={1} nbr={2}", type, address, values.Length);
            byte subCommand = 0x00;
            int lastAddr	= 0;
            int remaingValues = values.Length;
            switch (type)
            {
                case 'R':
                    subCommand = (byte) MediaRTCCommand.PUTRNB;
                    lastAddr=16383;
                    break;
                case 'T':
                    subCommand = (byte) MediaRTCCommand.PUTTNB;
                    lastAddr=1599;
                    break;
                case 'C':
                    subCommand = (byte) MediaRTCCommand.PUTCNB;
                    lastAddr=1599;
                    break;
                default:
                    throw new PcdException("PcdWrRTC", ErrorCode.PcdWrRTC, "invalid media type [RTC]");
            }

            // Check value count
            if (remaingValues == 0)
            {
                throw new PcdException("PcdWrRTC", ErrorCode.PcdWrRTC, "count is zero");
            }

            // Check overflowe
            if ((address + remaingValues - 1) > lastAddr)
            {
                throw new PcdException("PcdWrRTC", ErrorCode.PcdWrRTC, "address overflow");
            }

            int nbrSentValues = 0;
            while (remaingValues > 0)
            {
                // For example, 70 values at address 100 go out as 31 at 100, 31 at 131 and 8 at
                // 162. At 4 bytes per int a full chunk carries 124 data bytes, which still fits
                // the byte cast.
                int amountToSend = Math.Min(31, remaingValues);  // cannot send more than 31 values
                byte dataSize = (byte) (amountToSend * Marshal.SizeOf(typeof(int)));
                IRequest iRequest = new CRequest(RequestType.ExchangePCD, iISBMasterConnection.PcdConn, rf, new byte[0]);
                // The body is the sub-command byte, the byte dataSize + 1 (125 for a full chunk),
                // a two-byte address and the data, which is why the capacity is dataSize + 4.
                CRequestBuilder b = new CRequestBuilder(iRequest, dataSize+4);
                b.push(subCommand);
                b.push((byte) (dataSize+1));
                // The range check keeps every address at or below 16383, so the short cast does
                // not wrap for valid blocks.
                b.push((short)address);
                b.push(values, nbrSentValues, amountToSend);
                b.update();
                // A write expects no data bytes back.
                iRequest.RxCount = 0;

                IRequest ireqAnswer = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, iRequest);
                // Only NdP answers go to PcdUtils.ProcessAckNak; any other answer command is
                // accepted without further checks.
                if (ireqAnswer.Command == RequestType.NdP)
                {
                    PcdUtils.ProcessAckNak("PcdWrRTC", ireqAnswer);
                }
                // The offset, remaining count and address advance together, so the next chunk
                // continues exactly where this one ended.
                nbrSentValues += amountToSend;
                remaingValues -= amountToSend;
                address += amountToSend;
            }
            
        }

        /// <summary>
        /// Applies the same checks and chunking as PcdWrRTC, but returns the telegrams unsent in
        /// address order; their answers belong in DecodeRsp_PcdWrRTC.
        /// </summary>
        internal static List<IRequest> BuildReq_PcdWrRTC(ISBMasterConnection iISBMasterConnection, char type, int address, int[] values)
        {
            List<IRequest> iRequestList = new List<IRequest>();
            RequestFlags rf = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Verbose, "{0} pcdconn={1}", "PcdWrRTC", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.DriverElement, "type={0} address={1} nbr={2}", type, address, values.Length);
            byte subCommand = 0x00;
            int lastAddr = 0;
            int remaingValues = values.Length;
            switch (type)
            {
                case 'R':
                    subCommand = (byte)MediaRTCCommand.PUTRNB;
                    lastAddr = 16383;
                    break;
                case 'T':
                    subCommand = (byte)MediaRTCCommand.PUTTNB;
                    lastAddr = 1599;
                    break;
                case 'C':
                    subCommand = (byte)MediaRTCCommand.PUTCNB;
                    lastAddr = 1599;
                    break;
                default:
                    throw new PcdException("PcdWrRTC", ErrorCode.PcdWrRTC, "invalid media type [RTC]");
            }

            // Check value count
            if (remaingValues == 0)
            {
                throw new PcdException("PcdWrRTC", ErrorCode.PcdWrRTC, "count is zero");
            }

            // Check overflowe
            if ((address + remaingValues - 1) > lastAddr)
            {
                throw new PcdException("PcdWrRTC", ErrorCode.PcdWrRTC, "address overflow");
            }

            int nbrSentValues = 0;
            while (remaingValues > 0)
            {
                int amountToSend = Math.Min(31, remaingValues);  // cannot send more than 31 values
                byte dataSize = (byte)(amountToSend * Marshal.SizeOf(typeof(int)));
                IRequest iRequest = new CRequest(RequestType.ExchangePCD, iISBMasterConnection.PcdConn, rf, new byte[0]);
                CRequestBuilder b = new CRequestBuilder(iRequest, dataSize + 4);
                b.push(subCommand);
                b.push((byte)(dataSize + 1));
                b.push((short)address);
                b.push(values, nbrSentValues, amountToSend);
                b.update();
                iRequest.RxCount = 0;
                iRequestList.Add(iRequest);

                nbrSentValues += amountToSend;
                remaingValues -= amountToSend;
                address += amountToSend;
            }

            return iRequestList;
        }

        /// <summary>
        /// Hands each NdP answer to PcdUtils.ProcessAckNak; other answers pass silently, and an
        /// empty list does nothing.
        /// </summary>
        internal static void DecodeRsp_PcdWrRTC(ISBMasterConnection iISBMasterConnection, List<IRequest> iRequestList)
        {

            foreach(IRequest ireqAnswer in iRequestList)
            {
                if (ireqAnswer.Command == RequestType.NdP)
                {
                    PcdUtils.ProcessAckNak("PcdWrRTC", ireqAnswer);
                }
            }
        }

        /// <summary>
        /// Reads nbr values from address onward into a new array, using the same type limits and
        /// checks as the write but chunks of up to 32. For example, 70 values are fetched as 32, 32
        /// and 6, landing at offsets 0, 32 and 64.
        /// </summary>
        internal static int [] PcdRdRTC(ISBMasterConnection iISBMasterConnection, char type, int address, int nbr)
        {
            RequestFlags rf = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Verbose, "{0} pcdconn={1}", "PcdRdRTC", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.DriverElement, "type={0} address={1} nbr={2}", type, address, nbr);
            byte subCommand = 0x00;
            int lastAddr	= 0;
            int remaingValues = nbr;
            switch (type)
            {
                case 'R':
                    subCommand = (byte)MediaRTCCommand.GETRNB;
                    lastAddr = 16383;
                    break;
                case 'T':
                    subCommand = (byte)MediaRTCCommand.GETTNB;
                    lastAddr = 1599;
                    break;
                case 'C':
                    subCommand = (byte)MediaRTCCommand.GETCNB;
                    lastAddr = 1599;
                    break;
                default:
                    throw new PcdException("PcdRdRTC", ErrorCode.PcdRdRTC, "invalid media type [RTC]");
            }

            // Check value count
            if (remaingValues == 0)
            {
                throw new PcdException("PcdRdRTC", ErrorCode.PcdRdRTC, "count is zero");
            }

            // Check overflow
            if ((address + remaingValues - 1) > lastAddr)
            {
                throw new PcdException("PcdRdRTC", ErrorCode.PcdRdRTC, "address overflow");
            }


            int nbrReceivedValues = 0;
            int[] values = new int[nbr];
            while (remaingValues > 0)
            {
                int amountToReceive = Math.Min(32, remaingValues);  // cannot send more than 32 values
                IRequest iRequest = new CRequest(RequestType.ExchangePCD, iISBMasterConnection.PcdConn, rf, new byte[0]);
                CRequestBuilder b = new CRequestBuilder(iRequest, 4);
                b.push(subCommand);
                // The count field holds the number of values minus one, so a full chunk of 32
                // sends 31.
                b.push((byte)(amountToReceive-1));
                b.push((short)address);
                b.update();
                // This is the number of answer bytes expected: 4 per int, which is 128 for a full
                // chunk and 24 for a final chunk of 6.
                iRequest.RxCount = amountToReceive * Marshal.SizeOf(typeof(int));

                IRequest ireqAnswer = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, iRequest);
                CRequestDecoder d = new CRequestDecoder(ireqAnswer);
                // Each chunk's values go in at the running offset, so the result fills in address
                // order.
                d.pop(ref values, nbrReceivedValues, amountToReceive);
                nbrReceivedValues += amountToReceive;
                remaingValues -= amountToReceive;
                address += amountToReceive;
            }
            return values;
        }

        /// <summary>
        /// Builds the read telegrams without sending them. The answers must reach
        /// DecodeRsp_PcdRdRTC in the same order for the values to line up with their addresses.
        /// </summary>
        internal static List<IRequest> BuildReq_PcdRdRTC(ISBMasterConnection iISBMasterConnection, char type, int address, int nbr)
        {
            List<IRequest> iRequestList = new List<IRequest>();
            RequestFlags rf = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Verbose, "{0} pcdconn={1}", "PcdRdRTC", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.DriverElement, "type={0} address={1} nbr={2}", type, address, nbr);
            byte subCommand = 0x00;
            int lastAddr = 0;
            int remaingValues = nbr;
            switch (type)
            {
                case 'R':
                    subCommand = (byte)MediaRTCCommand.GETRNB;
                    lastAddr = 16383;
                    break;
                case 'T':
                    subCommand = (byte)MediaRTCCommand.GETTNB;
                    lastAddr = 1599;
                    break;
                case 'C':
                    subCommand = (byte)MediaRTCCommand.GETCNB;
                    lastAddr = 1599;
                    break;
                default:
                    throw new PcdException("PcdRdRTC", ErrorCode.PcdRdRTC, "invalid media type [RTC]");
            }

            // Check value count
            if (remaingValues == 0)
            {
                throw new PcdException("PcdRdRTC", ErrorCode.PcdRdRTC, "count is zero");
            }

            // Check overflow
            if ((address + remaingValues - 1) > lastAddr)
            {
                throw new PcdException("PcdRdRTC", ErrorCode.PcdRdRTC, "address overflow");
            }

            while (remaingValues > 0)
            {
                int amountToReceive = Math.Min(32, remaingValues);  // cannot send more than 32 values
                IRequest iRequest = new CRequest(RequestType.ExchangePCD, iISBMasterConnection.PcdConn, rf, new byte[0]);
                CRequestBuilder b = new CRequestBuilder(iRequest, 4);
                b.push(subCommand);
                b.push((byte)(amountToReceive - 1));
                b.push((short)address);
                b.update();
                iRequest.RxCount = amountToReceive * Marshal.SizeOf(typeof(int));
                iRequestList.Add(iRequest);

                remaingValues -= amountToReceive;
                address += amountToReceive;
            }
            return iRequestList;
        }

        /// <summary>
        /// Sizes the result from the answers rather than the requested count: each contributes
        /// DataSize / 4 values, so answers of 128 and 24 bytes give 38 values. An empty list yields
        /// an empty array, and any trailing bytes short of a whole int are ignored.
        /// </summary>
        internal static int[] DecodeRsp_PcdRdRTC(ISBMasterConnection iISBMasterConnection, List<IRequest> iRequestList)
        {            
            int nbr = 0;
            foreach (IRequest iRequest in iRequestList)
            {
                nbr += (iRequest.DataSize / Marshal.SizeOf(typeof(int)));
            }

            int[] values = new int[nbr];
            int nbrReceivedValues = 0;
            // The second pass decodes each answer into the next free slice, so list order becomes
            // address order.
            foreach (IRequest iRequest in iRequestList)
            {
                CRequestDecoder d = new CRequestDecoder(iRequest);
                int amountToReceive = iRequest.DataSize / Marshal.SizeOf(typeof(int));
                d.pop(ref values, nbrReceivedValues, amountToReceive);
                nbrReceivedValues += amountToReceive;
            }            
            return values;
        }
    }

    // C# equivalent of the eMediaRTCCommand 
    internal enum MediaRTCCommand : byte
    {
        /// <summary>
        /// These values are sent as the first telegram byte; the GET members serve the reads and
        /// the PUT members the writes, one pair each for types R, T and C.
        /// </summary>
        GETRNB = 6,
        PUTRNB = 14,
        GETTNB = 7,
        PUTTNB = 15,
        GETCNB = 0,
        PUTCNB = 10,
    }
}
