/*
 * Builds, sends and decodes the two clock telegrams exchanged with a PCD over an
 * ISBMasterConnection. Each telegram has a blocking form that sends through
 * SBMasterClient.SendRequest and waits for the response. It also has a split form, where BuildReq_
 * returns the unsent request and DecodeRsp_ interprets a response later. Both forms log the call,
 * take flags from Globals.m_RF and fill a REQ_DATA CRequest through CRequestBuilder in the same
 * way, so they produce the same request bytes. The clock travels as eight converted fields in one
 * fixed order, both when written and when read.
 */
using System;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Logging;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;

namespace ElveRo.CALLAREL.SBMasterUtils
{
    internal class PcdClock_Telegrams
    {
        /*
         * Private constructor. Object cannot be constructed externally
         */
        private PcdClock_Telegrams() { }

        /*
         * SBMaster Telegrams
         * Each telegram can be sent and awaited in one call, or built with BuildReq_ and
         * its response decoded with DecodeRsp_
         */

        /*
         * PcdWrClock
         */
        static internal void PcdWrClock(ISBMasterConnection iISBMasterConnection, PcdClock clock)
        {
            RequestFlags RF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.PLUGIN, "{0} pcdconn={1}", "PcdWrClock", iISBMasterConnection.PcdConn);
            IRequest iRequest_request = new CRequest(RequestType.REQ_DATA, iISBMasterConnection.PcdConn, RF, new byte[] { });
            // The builder capacity of 9 equals the bytes pushed below: one leading byte plus the
            // eight clock fields, 1 + 8 = 9.
            CRequestBuilder requestBuilder = new CRequestBuilder(iRequest_request, 9);
            // The field order that follows (week of year, day of week, year, month, day, hour,
            // minute, second) must match the index order used when a read response is decoded, so
            // a clock written and then read keeps each value in place.
            requestBuilder.push((byte)(5 + 7));
            requestBuilder.push((PcdUtils.WordToBcd(clock.WeekOfYear)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.DayOfWeek)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Year)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Month)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Day)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Hour)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Minute)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Second)));
            // Called once, after the final push, when the payload is complete.
            requestBuilder.update();
            // A write expects no data bytes back, so the expected receive count is zero.
            iRequest_request.RxCount = 0;

            IRequest iRequest = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, iRequest_request);
            // Only a NAK response is passed to ProcessAckNak; any other response ends the call
            // without further checks.
            if (iRequest.Command == RequestType.RSP_NAK)
            {
                PcdUtils.ProcessAckNak("PcdWrClock", iRequest);
            }
        }

        /// <summary>
        /// Builds the same request as PcdWrClock but returns it unsent, so the caller can send it
        /// and then hand the response to DecodeRsp_PcdWrClock.
        /// </summary>
        static internal IRequest BuildReq_PcdWrClock(ISBMasterConnection iISBMasterConnection, PcdClock clock)
        {
            RequestFlags RF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.PLUGIN, "{0} pcdconn={1}", "PcdWrClock", iISBMasterConnection.PcdConn);
            IRequest iRequest_request = new CRequest(RequestType.REQ_DATA, iISBMasterConnection.PcdConn, RF, new byte[] { });
            CRequestBuilder requestBuilder = new CRequestBuilder(iRequest_request, 9);
            requestBuilder.push((byte)(5 + 7));
            requestBuilder.push((PcdUtils.WordToBcd(clock.WeekOfYear)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.DayOfWeek)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Year)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Month)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Day)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Hour)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Minute)));
            requestBuilder.push((PcdUtils.WordToBcd(clock.Second)));
            requestBuilder.update();
            iRequest_request.RxCount = 0;
            return iRequest_request;
        }

        static internal void DecodeRsp_PcdWrClock(ISBMasterConnection iISBMasterConnection, IRequest iRequest)
        {
            if (iRequest.Command == RequestType.RSP_NAK) PcdUtils.ProcessAckNak("PcdWrClock", iRequest);
        }


        /*
         * PcdRdClock
         */
        static internal PcdClock PcdRdClock(ISBMasterConnection iISBMasterConnection)
        {
            RequestFlags RF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.PLUGIN, "{0} pcdconn={1}", "PcdRdClock", iISBMasterConnection.PcdConn);
            IRequest iRequest_request = new CRequest(RequestType.REQ_DATA, iISBMasterConnection.PcdConn, RF, new byte[] { });
            // One-byte payload, so the capacity of 1 matches the single push.
            CRequestBuilder requestBuilder = new CRequestBuilder(iRequest_request, 1);
            requestBuilder.push((byte)4);
            requestBuilder.update();
            // Eight response bytes are expected, the same eight the decoder pops below.
            iRequest_request.RxCount = 8;
            IRequest iRequest = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, iRequest_request);

            CRequestDecoder requestDecoder = new CRequestDecoder(iRequest);
            byte[] Mesz = new byte[8];
            PcdClock clock = new PcdClock();
            // Pops eight bytes into Mesz from offset 0; BcdToWord then turns them into eight
            // shorts, and indexes 0 through 7 map to the clock fields in the same order the write
            // pushes them.
            requestDecoder.pop(ref Mesz, 0, 8);
            short[] wBCDtoHL = PcdUtils.BcdToWord(Mesz, 8);

            clock.WeekOfYear = wBCDtoHL[0];
            clock.DayOfWeek = wBCDtoHL[1];
            clock.Year = wBCDtoHL[2];
            clock.Month = wBCDtoHL[3];
            clock.Day = wBCDtoHL[4];
            clock.Hour = wBCDtoHL[5];
            clock.Minute = wBCDtoHL[6];
            clock.Second = wBCDtoHL[7];
            return clock;
        }

        /// <summary>
        /// Unsent counterpart of PcdRdClock; its response is meant for DecodeRsp_PcdRdClock.
        /// </summary>
        static internal IRequest BuildReq_PcdRdClock(ISBMasterConnection iISBMasterConnection)
        {
            RequestFlags RF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.PLUGIN, "{0} pcdconn={1}", "PcdRdClock", iISBMasterConnection.PcdConn);
            IRequest iRequest_request = new CRequest(RequestType.REQ_DATA, iISBMasterConnection.PcdConn, RF, new byte[] { });
            CRequestBuilder requestBuilder = new CRequestBuilder(iRequest_request, 1);
            requestBuilder.push((byte)4);
            requestBuilder.update();
            iRequest_request.RxCount = 8;
            return iRequest_request;
        }

        static internal PcdClock DecodeRsp_PcdRdClock(ISBMasterConnection iISBMasterConnection, IRequest iRequest)
        {
            // Decodes exactly as PcdRdClock does, so both paths yield the same PcdClock from the
            // same response bytes.
            CRequestDecoder requestDecoder = new CRequestDecoder(iRequest);
            byte[] Mesz = new byte[8];
            PcdClock clock = new PcdClock();
            requestDecoder.pop(ref Mesz, 0, 8);
            short[] wBCDtoHL = PcdUtils.BcdToWord(Mesz, 8);

            clock.WeekOfYear = wBCDtoHL[0];
            clock.DayOfWeek = wBCDtoHL[1];
            clock.Year = wBCDtoHL[2];
            clock.Month = wBCDtoHL[3];
            clock.Day = wBCDtoHL[4];
            clock.Hour = wBCDtoHL[5];
            clock.Minute = wBCDtoHL[6];
            clock.Second = wBCDtoHL[7];
            return clock;
        }
    }
}
