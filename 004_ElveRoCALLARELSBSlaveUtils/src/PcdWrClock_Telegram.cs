/*
 * Handles a clock-write telegram: it checks the size and the callback, then decodes an opcode byte
 * followed by PcdClock.N BCD bytes into a PcdClock and passes it to the callback. The reply is an
 * ACK when the callback returns normally. A wrong size, a missing callback or an exception thrown
 * by the callback gives a NAK.
 */
using System;
using ElveRo.CALLAREL.NorviLix;
using System.Net.Sockets;
using ElveRo.CALLAREL.SBSlaveUtils.ClientsServerComm;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    public class PcdWrClock_Telegram : ISBSlaveRequestHandler
    {

        public static Byte CMD_ID = 0x0C;
        /// <summary>
        /// One opcode byte plus the BCD clock bytes; any other length gets a NAK before decoding
        /// starts.
        /// </summary>
        public static int SIZE = 9;

        public delegate void DOnPcdWrClock(PcdClock iClock);
        /// <summary>
        /// Receives the decoded clock; until it is set through OnPcdWrClock, every request is
        /// answered with a NAK.
        /// </summary>
        private DOnPcdWrClock m_OnPcdWrClock = null;
 
        // --------------------------------------------------------------------------------------------

        public PcdWrClock_Telegram()
        {
        }

        // --------------------------------------------------------------------------------------------

        ~PcdWrClock_Telegram()
        {
        }

        public DOnPcdWrClock OnPcdWrClock
        {
            get { return m_OnPcdWrClock; }
            set { m_OnPcdWrClock = value; }
        }

        // --------------------------------------------------------------------------------------------

        public IRequest HandleSBusRequest(IRequest iRequest)
        {

            if (SIZE != iRequest.DataSize)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            if (m_OnPcdWrClock == null)
            {
                return PcdUtils.CreateNakResponse(iRequest);
            }

            CRequestDecoder lDecoder = new CRequestDecoder(iRequest);

            byte[] lBuffer = new byte[PcdClock.N];
            PcdClock lPcdClock = new PcdClock();
            byte lOpcode = 0;
            // The leading opcode byte is read only to step past it; its value is not checked.
            lDecoder.pop(ref lOpcode);
            lDecoder.pop(ref lBuffer, 0, PcdClock.N);

            // BCD bytes become plain numbers, so 0x59 gives 59. The index order matches what the
            // read telegram pushes: week of year, day of week, year, month, day, hour, minute,
            // second.
            short[] lWords = PcdUtils.BcdToWord(lBuffer, PcdClock.N);
            lPcdClock.WeekOfYear = lWords[0];
            lPcdClock.DayOfWeek = lWords[1];
            lPcdClock.Year = lWords[2];
            lPcdClock.Month = lWords[3];
            lPcdClock.Day = lWords[4];
            lPcdClock.Hour = lWords[5];
            lPcdClock.Minute = lWords[6];
            lPcdClock.Second = lWords[7];


            IRequest lResponse = null;
            // Only the callback and the ACK creation are inside this try; the decoding above runs
            // outside it, so exceptions from the decoder are not turned into a NAK.
            try
            {
                // ---- write new clock value to PCD
                m_OnPcdWrClock(lPcdClock);



                // ---- response
                lResponse = PcdUtils.CreateAckResponse(iRequest);
            }
            catch (Exception)
            {
                // A callback that throws makes the reply a NAK.
                lResponse = PcdUtils.CreateNakResponse(iRequest);
            }
            return lResponse;
        }

    }
}
