/*
 * Sends an HTTP-style request to a remote station through the SCommXX7 COM component and streams
 * the reply back through a callback. GetResource builds the request bytes, sends the first frame
 * and then blocks on an AutoResetEvent. The component's event callback, scommXX7_AllEvts, drives
 * the rest of the exchange: an OK acknowledgement sends the next request frame while any remain,
 * each data frame is forwarded to the response handler and answered with DK_OK, and the
 * send-finished event after the final OK releases the waiter. Errors reported by the component are
 * stored in errorMsg, and Wait turns them into exceptions. The fields are shared between the
 * calling thread and the callback, which uses stateLock and the idle flag to ignore events when no
 * request is in progress.
 */
#define LOG

using System;
using System.Text;
using System.Threading;
using System.IO.Ports;
using ElveRo.CALLAREL.WebConnect;
using System.Diagnostics;
using ElveRo.CALLAREL.Core.Interfaces.WebServer;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.WebConnect.XX7
{
    public partial class XX7SCommConnection : IXX7PcdConnection, IPcdConnection, IDisposable
    {
        #region constants
        /// <summary>
        /// Largest frame handed to Send, including the 5-byte header that SendRequest writes, so
        /// one frame carries at most 225 request bytes.
        /// </summary>
        const int MAX_XX7_FRAME = 230;
        /// <summary>
        /// Values written to header byte 4 of outgoing request frames and checked in data[4] of
        /// incoming frames to mark the final frame.
        /// </summary>
        const byte LAST_PACKET      = 0;
        const byte NOT_LAST_PACKET  = 1;
        const int RESPONSE_TIMEOUT_MODEM = 70000;
        const int RESPONSE_TIMEOUT = 3000;

        #endregion

        #region attributes

        private SCommXX7.COSCommXX7 scommXX7 = null;
        private int xx7conn = 0;
        /// <summary>
        /// Passed by GetResource to Wait as milliseconds, both as the WaitOne interval and as the
        /// allowed gap since the last accepted component event.
        /// </summary>
        private int noResponseTimeout = 0;

        private int retires = 0;
        /// <summary>
        /// Set by every SendRequest so that the next incoming OK counts as the acknowledgement of
        /// that frame rather than as a completion signal.
        /// </summary>
        private bool expectOk = false;
        /// <summary>
        /// True while request frames remain after the one just sent, so their acknowledgements
        /// trigger SendRequest(null).
        /// </summary>
        private bool sendingRequest = false;
        /// <summary>
        /// Set once the OK for the last response frame has been sent; the FINISHED_XX7_SEND_CMD
        /// event that follows clears it and releases the waiter.
        /// </summary>
        private bool waitingForDataSent = false;
        
        /// <summary>
        /// Acknowledgement frame with the same first four header bytes as request frames, byte 4
        /// equal to LAST_PACKET, then 'O', 'K' and a zero byte. Incoming OKs are recognised by
        /// bytes 5 and 6 only.
        /// </summary>
        byte[] DK_OK = { 0, 12, 127, 127, 0, (byte)'O', (byte)'K', 0 };

        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitOne in Wait.
        /// </summary>
        private AutoResetEvent waitEvent = new AutoResetEvent(false);
        private byte[] request = null;
        /// <summary>
        /// Offset of the first request byte not yet sent.
        /// </summary>
        private int requestPtr = 0;
        /// <summary>
        /// Non-null means an error is pending: Wait throws with this text, and StartWait clears it.
        /// </summary>
        private string errorMsg = null;
        /// <summary>
        /// Refreshed by StartWait and by every accepted callback event, so Wait times out only
        /// after a period of silence, not after a fixed total duration.
        /// </summary>
        private DateTime lastEvent = DateTime.Now;

        private WebConnect wc;
        private PcdConnectionDispatcher disp;

        private static object connLock = new object();
        /// <summary>
        /// Static and guarded by connLock, so numbers are shared by all instances.
        /// </summary>
        private static int conn = 0;

        private ConnectionState connState = ConnectionState.Disconnected;

        /// <summary>
        /// True outside GetResource; while it is true the callback drops every event.
        /// </summary>
        private bool idle = true;
        private object stateLock = new object();

        private PartitialResponseHandler responseHandler;

        #endregion

        #region ctor
        /// <summary>
        /// Failure to create the COM object is rethrown as CommException with code "1".
        /// </summary>
        public XX7SCommConnection()
        {
            try
            {
                scommXX7 = new SCommXX7.COSCommXX7Class();
                connState = ConnectionState.Connected;
            }
            catch (Exception e)
            {
                throw new CommException(e.Message, "1", "CreateXX7SComm");
            }
        }

        #endregion
        /// <summary>
        /// Gets the Connection State.
        /// </summary>
        /// <value>The connection state.</value>
        public ConnectionState ConnectionState
        {
            get { return connState; }
        }

        #region private connection methods

        /// <summary>
        /// Returns a value in 1..65000. Example: with conn at 64999, the increment gives 65000, the
        /// modulo gives 0, and the second increment returns 1.
        /// </summary>
        private int GetConnectionNo()
        {
            lock (connLock)
            {
                conn++;
                conn %= 65000;
                return ++conn;
            }
        }

        public void GetResource(IHttpRequest request, PartitialResponseHandler responseHandler)
        {
            // Stored so that the callback thread can forward response data and errors.
            this.responseHandler = responseHandler;
            this.waitingForDataSent = false;

            // Cleared before sending so that the callback accepts the events this request
            // produces.
            idle = false;
            wc.Log(LogMessageType.XX7Comm, "xx7: Entering GetResource of XX7SCommConnection");
            try
            {
                byte[] req = RequestBuilder.BuildRequest(request, RequestFeatures.HMD_URL, disp.StationSettings.Name);

                Exception e = null;
                try
                {
                    // Clears any stale error and starts the inactivity clock before the first
                    // frame can trigger events.
                    StartWait();
                    SendRequest(req);
                }
                catch (Exception e2)
                {
                    wc.Log(LogMessageType.XX7Error, "xx7: GetResource failed: {0}", e2.Message);
                    e = new CommException("xx7 Communnication Error - Send failure", "2",
                        "XX7SCommConnection::GetResource()->SendRequest()", false);
                }
                // A failure to build or start the send is reported through the handler with null
                // data instead of being thrown to the caller.
                if (e != null)
                {
                    responseHandler(null, 0, e);
                    return;
                }
                wc.Log(LogMessageType.XX7Comm, "xx7: First request packet sent");
                try
                {
                    // Returns normally only when waitEvent is set with no pending error. Errors
                    // and timeouts reach the handler as CommException code "3".
                    Wait(noResponseTimeout);
                }
                catch (Exception e3)
                {
                    responseHandler(null, 0, new CommException("xx7 Communnication Error: " + e3.Message, "3",
                        "XX7SCommConnection::GetResource()->Wait ()", false));
                }
            }
            finally
            {
                // Taken under stateLock so that a callback already running finishes before idle
                // makes later events be ignored.
                lock (stateLock)
                {
                    idle = true;
                }
                
                Thread.Sleep(50);

                wc.Log(LogMessageType.XX7Comm, "xx7: Leaving GetResource of XX7SCommConnection");
            }
        }

        /// <summary>
        /// "COM3" gives 3. Null, a name without the case-sensitive "COM" prefix, bare "COM" or a
        /// non-numeric suffix all give 0.
        /// </summary>
        public int GetSerialPort(string serialPortName)
        {
            if (serialPortName == null || !serialPortName.StartsWith("COM")) { return 0; }
            try
            {
                return int.Parse(serialPortName.Substring(3));
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Drops the component reference, so a later Dispose skips Disconnect. It then kills every
        /// process whose lower-cased name contains "scommxx7", ignoring per-process failures.
        /// </summary>
        public void KillSCommXX7()
        {
            scommXX7 = null;
            try
            {
                foreach (Process p in Process.GetProcesses())
                {
                    try
                    {
                        if (p.ProcessName.ToLower().Contains("scommxx7"))
                        {
                            p.Kill();
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }
    #endregion

        #region Events

        private void StartWait()
        {
            lastEvent = DateTime.Now;
            errorMsg = null;
        }

        /// <summary>
        /// Loops while WaitOne timed out or an error is pending. For example, with a timeout of
        /// 3000, if a data event arrived 1000 ms before the wait expired, the elapsed 1000 is below
        /// 3000, so it waits again. Any pending error is thrown first.
        /// </summary>
        private void Wait(int timeout)
        {
            while (!waitEvent.WaitOne(timeout, false) || errorMsg != null)
            {
                TimeSpan tsSinceLast = DateTime.Now - lastEvent;

                if (errorMsg != null)
                {
                    if (wc != null)
                    {
                        wc.Log(LogMessageType.XX7Error, "xx7: Got Error event: {0}", errorMsg);
                    }
                    throw new Exception(errorMsg);
                }

                if (tsSinceLast.TotalMilliseconds > timeout)
                {
                    if (wc != null)
                    {
                        wc.Log(LogMessageType.XX7Error, "xx7: No reaction from SCommXX7 within {0}ms", timeout);
                    }
                    throw new Exception("No response");
                }
            }
        }

        /// <summary>
        /// A non-null argument starts a new request at offset 0, and null continues from
        /// requestPtr. Example with 500 bytes: the frames are 230 (225 bytes), then 230 (225
        /// bytes), then 60 (50 bytes), and only the last one is marked LAST_PACKET.
        /// </summary>
        private void SendRequest(byte[] req)
        {
            if (req != null)
            {
                request = req;
                requestPtr = 0;
                wc.Log(LogMessageType.XX7CommDetail, "xx7: -> Sending request with length of {0} bytes", req.Length);
            }
            else
            {
                wc.Log(LogMessageType.XX7CommDetail, "xx7: -> Sending next part of request starting from {0}", requestPtr);
            }

            bool lastPacket = false;
            int packetSize = Math.Min(MAX_XX7_FRAME, request.Length - requestPtr + 5);

            lastPacket = request.Length - requestPtr + 5 <= MAX_XX7_FRAME;

            byte[] packet = new byte[packetSize];
            packet[0] = 0;
            packet[1] = 12;
            packet[2] = 127;
            packet[3] = 127;
            packet[4] = lastPacket ? LAST_PACKET : NOT_LAST_PACKET;
            for (int i = 0; i < packetSize - 5; i++)
            {
                packet[5 + i] = request[i + requestPtr];
            }
            requestPtr += packetSize - 5;

            expectOk = true;
            // False after the final frame, so its OK is only consumed and sends nothing further.
            sendingRequest = !lastPacket;

            wc.Log(LogMessageType.XX7CommDetail, "xx7: -> Packet: '{0}'", Encoding.ASCII.GetString(packet, 5, packetSize-5));
            try
            {
                scommXX7.Send(xx7conn, packet);
            }
            catch (Exception e)
            {
                wc.Log(LogMessageType.XX7CommDetail, "xx7: -> Send failed: '{0}'", e.Message);
                // Recorded instead of thrown, because this also runs inside the callback; Wait
                // raises it when it next wakes or times out.
                errorMsg = "Send failed. SCommXX7 busy, retry later.";
            }
        }

        /// <summary>
        /// Runs under stateLock for the whole event. It returns 1 except when a
        /// connection-established event carries no byte array, which returns 0.
        /// </summary>
        private int scommXX7_AllEvts(int evtTypeNum, int Reason, int id, object dataObj)
        {
            lock (stateLock)
            {
                if (idle)
                {
                    return 1;
                }
                
                lastEvent = DateTime.Now;
                
                SCommXX7.TEvtType evtType = (SCommXX7.TEvtType)evtTypeNum;
                SCommXX7.TReason_Codes reasonCode = (SCommXX7.TReason_Codes)Reason;
                
                wc.Log(LogMessageType.XX7CommDetail, "xx7: <- Event: Type:{0} Reason: {1}, Id: {2}, data: {3}", evtType, reasonCode, id, dataObj);

                // Events for any connection id other than xx7conn are logged and dropped.
                if (id != this.xx7conn)
                {
                    wc.Log(LogMessageType.XX7CommDetail, "xx7: x- Ignoring cause of id (curr: {4}) missmatch: Event: Type:{0} Reason: {1}, Id: {2}, data: {3}", evtType, reasonCode, id, dataObj, this.xx7conn);
                    return 1;
                }

                switch (reasonCode)
                {
                    case SCommXX7.TReason_Codes.FINISHED_XX7_SEND_CMD:
                        // Only the send-finished event after the final OK ends the wait;
                        // send-finished events for earlier frames are ignored.
                        if (waitingForDataSent)
                        {
                            waitingForDataSent = false;
                            waitEvent.Set();
                        }
                        break;
                    case SCommXX7.TReason_Codes.CONNECTION_TIMEOUT_XX7_CMD:
                    case SCommXX7.TReason_Codes.USER_DISCONNECT_REQUEST_XX7_CMD:
                        // Stores the reason name and wakes the waiter, so Wait throws it at once.
                        errorMsg = reasonCode.ToString();
                        waitEvent.Set();
                        break;
                    case SCommXX7.TReason_Codes.CONNECTION_ESTABLISHED_XX7_CMD:
                        // A payload that is not a byte array wakes the waiter with no error, which
                        // ends GetResource normally.
                        if (!(dataObj is byte[]))
                        {
                            waitEvent.Set();
                            return 0;
                        }
                        byte[] data = dataObj as byte[];
                        if (data.Length == 0 || (data.Length == 5 && data[4] == 0x80))
                        {
                            wc.Log(LogMessageType.XX7CommDetail, "xx7: Packet is contains no data or is 0x80 packet.. Ignoring");
                        }
                        else if (data.Length >= 7 && data[5] == 'O' && data[6] == 'K')
                        {
                            wc.Log(LogMessageType.XX7CommDetail, "xx7: Packet is 'O' 'K'");
                            // An OK that arrives while no request frame awaits acknowledgement is
                            // taken as the end of the exchange.
                            if (expectOk)
                            {
                                expectOk = false;
                                if (this.sendingRequest)
                                {
                                    SendRequest(null);
                                }
                            }
                            else
                            {
                                waitEvent.Set();
                            }
                        }
                        else
                        {
                            wc.Log(LogMessageType.XX7CommDetail, "xx7: Packet contains data of size : {0}", data.Length - 5);
                            // Strips the 5-byte header and passes only the payload to the handler.
                            byte[] content = new byte[data.Length - 5];
                            Array.Copy(data, 5, content, 0, content.Length);
                            
                            try
                            {
                                if (!idle)
                                {
                                    responseHandler(content, content.Length, null);
                                }
                            }
                            catch (Exception e)
                            {
                                // Handler exceptions are logged and swallowed so that the OK below
                                // is still sent.
                                wc.Log(LogMessageType.Error, "xx7: PartitialResponseHandler failed!!!" + e.Message +
                                                                "\n" + e.StackTrace);
                            }
                            wc.Log(LogMessageType.XX7CommDetail, "xx7: -> Sending OK");
                            
                                        try
                                        {
                                            scommXX7.Send(xx7conn, DK_OK);
                                            // For the final frame the waiter is released only
                                            // after the component reports that this OK has been
                                            // sent.
                                            if (data[4] == LAST_PACKET)
                                            {
                                                waitingForDataSent = true;
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            wc.Log(LogMessageType.XX7CommDetail, "xx7: -> Send failed: '{0}'", e.Message);
                                            errorMsg = "Send failed. SCommXX7 busy, retry later.";
                                        }
                                    
                        }
                        break;
                    case SCommXX7.TReason_Codes.ERROR_IN_XX7_PARAM_LIST:
                    case SCommXX7.TReason_Codes.FORCED_DISCONNECTION_XX7_CMD:
                    case SCommXX7.TReason_Codes.SEND_FAILED_DUE_TO_WRONG_STATE_XX7_CMD:
                        // Stores the component's text without setting waitEvent, so Wait sees it
                        // only after its current interval times out.
                        errorMsg = dataObj.ToString();
                        break;
                }
                return 1;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disconnect errors are swallowed. After KillSCommXX7 nothing is done, because scommXX7 is
        /// null.
        /// </summary>
        public void Dispose()
        {
            if (scommXX7 != null)
            {
                try
                {
                    Disconnect();
                }
                catch { }
            }
        }

        #endregion

        #region IXX7PcdConnection Members


        public bool WillRespondedContentLengthBeCorrect(IHttpRequest request)
        {
            // Every call throws.
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
