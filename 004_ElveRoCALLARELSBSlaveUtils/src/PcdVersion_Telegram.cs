/*
 * Answers the version request. The request is just the command byte, and the host delegate
 * supplies a version string that is sent as exactly 9 ASCII bytes. Shorter strings are padded with
 * spaces. A null string, an unset delegate, a wrong length or an exception produces a negative
 * acknowledge.
 */
using System;
using System.Text;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBSlaveUtils.Interfaces;

namespace ElveRo.CALLAREL.SBSlaveUtils
{
    /// <summary>
    /// Telegram reads PCD version.
    ///
    /// Request Format	Type	Range	Value
    /// Command ID		u8		0x20 (32), strictly
    ///          
    /// Response		Type	Range	Value
    /// Version			text	Min 9 characters	
    /// </summary>
    public class PcdVersion_Telegram : ISBSlaveRequestHandler
    {
        public delegate string DOnPcdRdVersion();

        public static byte CMD_ID = (byte)0x20;
        /// <summary>
        /// Only the single command byte is accepted as request data.
        /// </summary>
        public static int  SIZE   = 1;

        private DOnPcdRdVersion m_OnPcdRdVersion = null;

        public PcdVersion_Telegram()
        {
        }
        ~PcdVersion_Telegram()
        {
        }

        public DOnPcdRdVersion OnPcdRdVersion
        {
            get {return m_OnPcdRdVersion;}
            set {m_OnPcdRdVersion = value;}
        }

        #region ISBSlaveRequestHandler Members

        public IRequest HandleSBusRequest(IRequest iRequest)
        {
            if( SIZE != iRequest.DataSize )
                return PcdUtils.CreateNakResponse(iRequest);

            if(m_OnPcdRdVersion == null)
                return PcdUtils.CreateNakResponse(iRequest);

            CRequestDecoder decoder = new CRequestDecoder(iRequest);

            byte cmdCode = 0;

            // Popped only to step past the command byte; the value is not used.
            decoder.pop(ref cmdCode);

            IRequest response = null;

            try
            {
                string version = m_OnPcdRdVersion();

                if(version != null)
                {
                    // Padding to 9 guarantees at least 9 bytes to copy: "V1.2" becomes "V1.2"
                    // followed by five spaces.
                    version = version.PadRight(9, ' ');
                    byte[] versionparams = Encoding.ASCII.GetBytes(version);

                    response = new CRequest( iRequest, RequestType.telegramResponse, null );
                    CRequestBuilder builder = new CRequestBuilder( response, 9 );
                    // Only the first 9 bytes are sent, so a 12-character version string is cut to
                    // its first 9.
                    builder.push(versionparams, 0, 9);

                    builder.update();
                } else 
                    return PcdUtils.CreateNakResponse(iRequest);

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
