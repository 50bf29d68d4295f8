/*
 * Answers the station number request. After checking for a one-byte request and a set delegate, it
 * passes the address the request arrived with to the host delegate. The delegate's byte is
 * returned as a one-byte response, and an exception from the delegate becomes a negative
 * acknowledge.
 */
using System;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Telegram reads SBus station number.
    ///
    /// Request Format	Type	Range	Value
    /// Command ID		u8		0x1D (29), strictly
    ///          
    /// Response		Type	Range	Value
    /// Station Number	u8		1-127	
    /// </summary>
    public class PcdRdSBusStationNumber_Telegram : ISBSlaveRequestHandler
    {
        /// <summary>
        /// Gets the request's bus address and returns the station number to report.
        /// </summary>
        public delegate byte DOnPcdRdSBusStationNumber(byte iAcceptedSBusAddress);


        public static byte CMD_ID = (byte)0x1D;
        public static int  SIZE   = 1;

        private DOnPcdRdSBusStationNumber m_OnPcdRdSBusStationNumber = null;

        public PcdRdSBusStationNumber_Telegram()
        {
        }
        ~PcdRdSBusStationNumber_Telegram()
        {
        }

        public DOnPcdRdSBusStationNumber OnPcdRdSBusStationNumber
        {
            get {return m_OnPcdRdSBusStationNumber;}
            set {m_OnPcdRdSBusStationNumber = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if( SIZE != iRequest.DataSize )
                return PcdUtils.CreateNakResponse(iRequest);

            // Unlike the other handlers, nothing is decoded here, since the only data byte is the
            // command.
            if(m_OnPcdRdSBusStationNumber == null)
                return PcdUtils.CreateNakResponse(iRequest);

            IRequest response = null;

            try
            {
                // The cast keeps only the low byte of SBusAddress.
                byte sbusStationNr = m_OnPcdRdSBusStationNumber((byte)iRequest.SBusAddress);

			    response = new CRequest( iRequest, RequestType.telegramResponse, null );
			    CRequestBuilder builder = new CRequestBuilder( response, 1 );
			    builder.push(sbusStationNr);
                
			    builder.update();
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
