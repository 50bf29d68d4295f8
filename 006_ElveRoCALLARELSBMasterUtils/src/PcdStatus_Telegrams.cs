/*
 * Builds, sends and decodes two server-access telegrams, one reading the run status of a CPU and
 * one reading the version. Each telegram comes in three forms: a blocking call that builds the
 * request, sends it through SendRequest and decodes the answer, a BuildReq_ method that only
 * builds it, and a DecodeRsp_ method that only decodes an answer already received. Every request
 * is an empty ServerAccess CRequest for the connection's PcdConn with the shared Globals.m_RF
 * flags, one pushed command byte, and RxCount set to the expected answer length. The split forms
 * let callers send built requests on their own and decode the answers afterwards.
 */
#region USINGS
using System;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix.Interfaces;
#endregion USINGS

namespace ElveRo.CALLAREL.SBMasterUtils
{
    internal class PcdStatus_Telegrams
    {
        /// <summary>
        /// Private so the class is used only through its static methods.
        /// </summary>
        private PcdStatus_Telegrams()
        { 
        }
        /// <summary>
        /// Communication failures are folded into the returned status instead of thrown; only an
        /// out-of-range cpu throws.
        /// </summary>
        internal static PCDStatus PcdRdStatus(ISBMasterConnection iISBMasterConnection, int cpu)
        {
            RequestFlags rF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Lev7, "{0} pcdconn={1}", "PcdRdStatus", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Lev8, "cpu = {0}", cpu);
            // The check sits outside the try below, so its PcdException reaches the caller instead
            // of becoming NoConnection.
            if (cpu < 0 || cpu > 7)
            {
                throw new PcdException("PcdRdStatus", ErrorCode.ClntParam, "Invalid cpu number [0-7]", "");
            }
            IRequest request = new CRequest(RequestType.ServerAccess, iISBMasterConnection.PcdConn, rF, new byte[0]);
            CRequestBuilder requestBuilder = new CRequestBuilder(request, 1);
            // The command byte encodes the CPU, e.g. cpu 3 gives 20 + 3 = 23.
            requestBuilder.push((byte)(20 + cpu));
            requestBuilder.update();
            // One answer character is expected.
            request.RxCount = 1;
            // Kept when the answer letter is not one of the six handled below.
            PCDStatus pcdStatusRet = PCDStatus.NotResponding;
            try
            {
                IRequest iAnswer = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, request);
                CRequestDecoder requestDecoder = new CRequestDecoder(iAnswer);
                string answer = "";
                requestDecoder.pop(ref answer, 1);
                // Any other letter, or an empty string, matches no case and leaves NotResponding.
                switch (answer)
                {
                case "S":
                        pcdStatusRet = PCDStatus.Stop;
                        break;
                    case "H":
                        pcdStatusRet = PCDStatus.Halt;
                        break;
                    case "R":
                        pcdStatusRet = PCDStatus.Run;
                        break;
                    case "C":
                        pcdStatusRet = PCDStatus.Compiling;
                        break;
                    case "D":
                        pcdStatusRet = PCDStatus.Download;
                        break;
                    case "B":
                        pcdStatusRet = PCDStatus.Backup;
                        break;
                }
            }
            catch (PcdException)
            {
                // Covers the ConnectionLost errors SendRequest throws on timeout or closed
                // connection, and translated PcdError answers.
                pcdStatusRet = PCDStatus.NoConnection;
            }
            catch (Exception)
            {
                pcdStatusRet = PCDStatus.NotResponding;
            }
            return pcdStatusRet;
        }
        /// <summary>
        /// Builds exactly the request PcdRdStatus sends, with the same cpu check, but leaves
        /// sending to the caller; pair it with DecodeRsp_PcdRdStatus.
        /// </summary>
        internal static IRequest BuildReq_PcdRdStatus(ISBMasterConnection iISBMasterConnection, int cpu)
        {
            RequestFlags rF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Lev7, "{0} pcdconn={1}", "PcdRdStatus", iISBMasterConnection.PcdConn);
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Lev8, "cpu = {0}", cpu);
            if (cpu < 0 || cpu > 7)
            {
                throw new PcdException("PcdRdStatus", ErrorCode.ClntParam, "Invalid cpu number [0-7]", "");
            }
            IRequest request = new CRequest(RequestType.ServerAccess, iISBMasterConnection.PcdConn, rF, new byte[0]);
            CRequestBuilder requestBuilder = new CRequestBuilder(request, 1);
            requestBuilder.push((byte)(20 + cpu));
            requestBuilder.update();
            request.RxCount = 1;

            return request;
        }
        /// <summary>
        /// Same answer mapping as PcdRdStatus, applied to an answer the caller already has.
        /// </summary>
        internal static PCDStatus DecodeRsp_PcdRdStatus(ISBMasterConnection iISBMasterConnection, IRequest iRequest)
        { 
            PCDStatus pcdStatusRet = PCDStatus.NotResponding;
            try
            {
                CRequestDecoder requestDecoder = new CRequestDecoder(iRequest);

                string answer = "";
                requestDecoder.pop(ref answer, 1);
                switch (answer)
                {
                    case "S":
                        pcdStatusRet = PCDStatus.Stop;
                        break;
                    case "H":
                        pcdStatusRet = PCDStatus.Halt;
                        break;
                    case "R":
                        pcdStatusRet = PCDStatus.Run;
                        break;
                    case "C":
                        pcdStatusRet = PCDStatus.Compiling;
                        break;
                    case "D":
                        pcdStatusRet = PCDStatus.Download;
                        break;
                    case "B":
                        pcdStatusRet = PCDStatus.Backup;
                        break;
                }
            }
            catch (PcdException)
            {
                // A PcdException while decoding is reported as NoConnection, as in the blocking
                // form.
                pcdStatusRet = PCDStatus.NoConnection;
            }
            catch (Exception)
            {
                pcdStatusRet = PCDStatus.NotResponding;
            } 

            return pcdStatusRet;
        }

        /// <summary>
        /// Unlike PcdRdStatus there is no try here, so any exception from SendRequest or decoding
        /// reaches the caller.
        /// </summary>
        internal static string PcdRdVersion(ISBMasterConnection iISBMasterConnection)
        {
            RequestFlags rF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Lev7, "{0} pcdconn={1}", "PcdRdVersion", iISBMasterConnection.PcdConn);
            IRequest request = new CRequest(RequestType.ServerAccess, iISBMasterConnection.PcdConn, rF, new byte[0]);
            CRequestBuilder requestBuilder = new CRequestBuilder(request, 1);
            // Fixed command byte; the version request takes no parameter.
            requestBuilder.push((byte)(32));
            requestBuilder.update();
            // The answer is read as a nine-character string.
            request.RxCount = 9;
            IRequest iAnswer = iISBMasterConnection.SBMasterClient.SendRequest(iISBMasterConnection, request);
            CRequestDecoder requestDecoder = new CRequestDecoder(iAnswer);
            string answer = "";
            requestDecoder.pop(ref answer, 9);
            return answer;
        }
        /// <summary>
        /// Builds the request PcdRdVersion sends, for use with DecodeRsp_PcdRdVersion.
        /// </summary>
        internal static IRequest BuildReq_PcdRdVersion(ISBMasterConnection iISBMasterConnection)
        {
            RequestFlags rF = Globals.m_RF;
            iISBMasterConnection.SBMasterClient.Logger.Log(LogMessageType.Lev7, "{0} pcdconn={1}", "PcdRdVersion", iISBMasterConnection.PcdConn);
            IRequest request = new CRequest(RequestType.ServerAccess, iISBMasterConnection.PcdConn, rF, new byte[0]);
            CRequestBuilder requestBuilder = new CRequestBuilder(request, 1);
            requestBuilder.push((byte)(32));
            requestBuilder.update();
            request.RxCount = 9;
            return request;
        }
        /// <summary>
        /// Reads the first nine characters of the given answer, with no error mapping.
        /// </summary>
        internal static string DecodeRsp_PcdRdVersion(ISBMasterConnection iISBMasterConnection, IRequest iRequest)
        {
            CRequestDecoder requestDecoder = new CRequestDecoder(iRequest);
            string answer = "";
            requestDecoder.pop(ref answer, 9);
            return answer;
        }
    }
}
