/*
 * Answers status requests that arrive under any of eight command IDs, each of which selects a CPU
 * index. The request is only the command byte. Its offset from the first ID is passed to the host
 * delegate, and the returned byte becomes a one-byte response. An unset delegate, a wrong length
 * or an exception gives a negative acknowledge.
 */
using System;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Telegram reads PCD status register.
    ///
    /// Request Format	Type	Range
    /// Command ID		u8		0x14 (20) pcd1
    ///                      ..
    ///                      
    ///                 u8		0x1B (27) pcd8	
    ///          
    /// Response		Type	Range
    /// Status			u8		0 (normal mode), 1 (idle mode)
    /// </summary>
    public class PcdStatus_Telegram : ISBSlaveRequestHandler
    {
	    public delegate byte DOnPcdRdStatus(byte iCpu);

	    /// <summary>
	    /// Consecutive IDs whose position in this list matches the CPU index computed below.
	    /// </summary>
	    public static byte[] CMD_IDs = 
	    {
            (byte)0x14,(byte)0x15,(byte)0x16,(byte)0x17,
            (byte)0x18,(byte)0x19,(byte)0x1A,(byte)0x1B
	    };

	    public static int SIZE = 1;

		DOnPcdRdStatus m_OnPcdRdStatus = null;

        public PcdStatus_Telegram()
        {
        }
        ~PcdStatus_Telegram()
        {
        }

        public DOnPcdRdStatus OnPcdRdStatus
        {
            get {return m_OnPcdRdStatus;}
            set {m_OnPcdRdStatus = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if( SIZE != iRequest.DataSize )
                return PcdUtils.CreateNakResponse( iRequest );

            if(m_OnPcdRdStatus == null)
                return PcdUtils.CreateNakResponse( iRequest );

            CRequestDecoder decoder = new CRequestDecoder(iRequest);

            byte cmdCode = 0;

            decoder.pop(ref cmdCode);
            // The command byte minus the first ID gives the CPU index, in the range 0 through 7:
            // for example, 0x17 yields 3.
            byte cpu = (byte)(cmdCode - 0x14);

            IRequest response = null;

            try
            {

                // The delegate's byte is sent as is, without checking the range listed above.
                byte status = m_OnPcdRdStatus(cpu);

			    response = new CRequest( iRequest, RequestType.telegramResponse, null );
			    CRequestBuilder builder = new CRequestBuilder( response, 1 );
			    builder.push(status);
                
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
