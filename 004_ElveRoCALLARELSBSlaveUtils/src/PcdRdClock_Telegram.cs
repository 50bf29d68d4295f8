/*
 * Answers a clock-read telegram by asking a callback for the current PcdClock and returning its
 * fields as BCD in an answer request. A wrong data size, a missing callback or any exception while
 * reading or building turns into a NAK response, so every request gets a reply.
 */
using System;
using System.Linq;
using ElveRo.CALLAREL.NorviLix;
using System.Net.Sockets;
using ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    public class PcdRdClock_Telegram : ISBSlaveRequestHandler
    {

        public static Byte CMD_ID = 0x04;
        /// <summary>
        /// Expected request data length in bytes; any other length is refused with a NAK before the
        /// callback is called.
        /// </summary>
        public static int SIZE = 1;

        /// <summary>
        /// Supplies the clock value; until it is set through OnPcdRdClock, every request is
        /// answered with a NAK.
        /// </summary>
        public delegate PcdClock DOnPcdRdClock();
        private DOnPcdRdClock m_OnPcdRdClock = null;
 
        // --------------------------------------------------------------------------------------------

        public PcdRdClock_Telegram()
        {
        }

        // --------------------------------------------------------------------------------------------

        ~PcdRdClock_Telegram()
        {
        }

        public DOnPcdRdClock OnPcdRdClock
        {
            get { return m_OnPcdRdClock; }
            set { m_OnPcdRdClock = value; }
        }

        // --------------------------------------------------------------------------------------------

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if (SIZE != iRequest.DataSize)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            if (m_OnPcdRdClock == null)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            IRequest lResponse = null;
            try
            {
                // ---- get clock value from PCD
                PcdClock lClock = m_OnPcdRdClock();

                // ---- response
                lResponse = new CRequest(iRequest, RequestType.eANSWER, null); 
                // The response is an eANSWER built on the incoming request, and the fields are
                // appended in a fixed order: week of year, day of week, year, month, day, hour,
                // minute, second. The write telegram decodes them in the same order.
                CRequestBuilder lRequestBuilder = new CRequestBuilder(lResponse, PcdClock.N);
                // Each field is pushed as BCD, so a value of 45 is sent as the digit nibbles 4 and
                // 5.
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.WeekOfYear));
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.DayOfWeek));
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.Year));
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.Month));
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.Day));
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.Hour));
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.Minute));
                lRequestBuilder.push(PcdUtils.WordToBcd(lClock.Second));
                // Called once after all eight pushes, before the response is returned.
                lRequestBuilder.update();
            }
            catch (Exception)
            {
                // Any failure, including an exception thrown by the callback, yields a NAK instead
                // of a partial answer.
                lResponse = PcdUtils.CreateNakResponse(iRequest);
            }
            return lResponse;
        }

    }
}
