/*
 * Adapts the plugin framework's PlgComm base to a serial port by building S-Bus frames from
 * requests, writing them through a PlgSerialClient and handing received bytes to a
 * SerialDispatcher. IComm.FormatTelegram stores the request in m_PlgRequest before building the
 * frame, and IComm.Send reads port name, station, flags and timeout from that stored request.
 * FormatTelegram must therefore be called for a request before Send. The client's receive,
 * no-response and port-error events go to the base class handlers, while the overridden hooks
 * forward to the client or dispatcher.
 */
using System;
using System.IO;
using System.IO.Ports;

using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.SBMaster_PluginUtil;
using ElveRo.CALLAREL.SBMaster_PluginUtil.Interfaces;
using ElveRo.CALLAREL.SB_PluginUtils;
namespace ElveRo.CALLAREL.SBMaster_SerialPlugin
{

    public class SerialComm : PlgComm, IComm
    {
        #region Private Constants and Variables
        /// <summary>
        /// Owns the serial port; CleanUp disposes it.
        /// </summary>
        private PlgSerialClient m_CommSerial;
        private SerialDispatcher m_Dispatcher;
        #endregion

        #region Constructors, Destructors
        /// <summary>
        /// Construtor for the Serial Communication 
        /// </summary>
        public SerialComm()
            : base()
        {
            // A failure is logged and not rethrown, so the constructor returns even if the client
            // or dispatcher was not created.
            try
            {
                // Each client event is bound to the matching base handler, so the base class sees
                // every serial receive, timeout and port error.
                m_CommSerial = new PlgSerialClient(new PlgSerialClient.OnReceiveDelegate(base.OnReceive),
                                                   new PlgSerialClient.OnNoResponseDelegate(base.OnNoResponse),
                                                   new PlgSerialClient.OnPortErrorDelegate(base.OnError));

                m_Dispatcher = new SerialDispatcher(this);

            }
            catch (Exception ex)
            {
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,
                                       "SerialComm -> Error:{0}", ex.Message);
            }
        }
        /// <summary>
        /// Finaliser, Called during garbage collection
        /// </summary>
        ~SerialComm()
        {
            // Passes false to Dispose, and any exception is logged rather than left to escape the
            // finalizer.
            try
            {
                //Free Resource
                Dispose(false);
            }
            catch (Exception ex)
            {
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,
                                            "~SerialComm -> Error:{0}", ex.Message);
            }
        }

        #endregion

        protected override void Receive(int aBufferSize, int aTimeout)
        {
            // Forwards the buffer size and timeout from the base class to the client unchanged.
            m_CommSerial.Receive(aBufferSize, aTimeout);
        }

        /// <summary>
        /// Deliberately empty; the serial link has no extra device-level recovery here.
        /// </summary>
        protected override void DeviceErrorHandling()
        { }

        protected override Boolean DispatchByte(byte b)
        {
            // The dispatcher's result goes back to the base class unchanged.
            return m_Dispatcher.DispatchByte(b);
        }

        protected override void DispatchTerminated()
        {
            // Clears the client's dispatching flag once the base class reports dispatching has
            // ended.
            m_CommSerial.IsDispatching = false;
        }

        protected override void CleanUp()
        {
            // Any exception from disposing the client is logged, not rethrown.
            try
            {
                //Since Serial do not require log off
                //Skip log off and directly close the port.
                m_CommSerial.Dispose();
            }
            catch
            {
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,
                     "COM Port Error: Fail to Close!");
            }
        }

        /// <summary>
        /// Counts every byte that is not DLE, e.g. a 10-byte frame holding two DLE bytes gives 8;
        /// in the default unchecked context a count past 255 wraps to 0.
        /// </summary>
        protected virtual byte CalcSize(byte[] iBytes)
        {
            byte cnt = 0;
            foreach (byte b in iBytes)
            {
                if (b != PlgTxDataModeBuffer.DLE)
                {
                    cnt++;
                }
            }
            if (cnt == 17)
            {
                return cnt;
            }
            return cnt;
        }
        /// <summary>
        /// Builds the inner frame FS, 0x00, station, telegram, then CRC; in Secure mode that whole
        /// frame is wrapped as FS, 0x10, size, sequence, inner frame.
        /// </summary>
        protected override byte[] FormatTelegram(PlgRequest aRequest)
        {
            byte[] Frame = null;
            try
            {
                PlgTxBuffer lTxBuffer = null;

                lTxBuffer = new PlgTxDataModeBuffer();

                lTxBuffer.Push(PlgTxDataModeBuffer.FS);
                lTxBuffer.Push((byte)0x00);
                lTxBuffer.Push((byte)aRequest.iPcdOpenData.SBusStation);
                lTxBuffer.Push(aRequest.Telegram);
                // Called only after station and telegram are pushed, so the checksum step stays
                // last in the inner frame.
                lTxBuffer.CRC();

                Frame = lTxBuffer.GetBytes();
                
                if (aRequest.iPcdOpenData.DataMode == SBMasterUtils.Interfaces.DataMode.Secure)
                {                                            
                    lTxBuffer = new PlgTxSecureDataModeBuffer();

                    lTxBuffer.Push(PlgTxDataModeBuffer.FS);
                    lTxBuffer.Push((byte)0x10);
                    
                    // The size comes from the finished inner frame, including its CRC bytes.
                    lTxBuffer.Push(CalcSize(Frame));
                    // Only a first attempt (RetryCnt 0) advances the sequence, so retries resend
                    // the same number: first send gives 1, its retry still 1.
                    lTxBuffer.Push(GetSequence(aRequest.RetryCnt == 0));
                    lTxBuffer.Push(Frame);

                    Frame = lTxBuffer.GetBytes();
                }

            }
            catch (Exception ex)
            {
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,
                                        "FormatTelegram -> Error:{0}", ex.Message);
                // Logged here, then IComm.FormatTelegram logs again and wraps it in a
                // PcdException.
                throw ex;
            }
            
            return Frame;
        }


        /// <summary>
        /// Per-instance sequence counter, starting at 0 and returned as-is until the first
        /// increment.
        /// </summary>
        byte m_SbusSequence = 0;
        public byte GetSequence(bool bIncrement)
        {
            if (bIncrement)
            {
                m_SbusSequence++;
                // A value equal to DLE or FS is stepped over by one more increment; past 255 the
                // byte wraps to 0 in an unchecked context.
                if ((m_SbusSequence == PlgTxDataModeBuffer.DLE) || (m_SbusSequence == PlgTxDataModeBuffer.FS))
                {
                    m_SbusSequence++;
                }
            }
            return m_SbusSequence;
        }

        #region IComm Members
        /// <summary>
        /// Format the byte stream frame
        /// </summary>
        /// <param name="aRequest"></param>
        /// <returns>byte[] </returns>
        Byte[] IComm.FormatTelegram(PlgRequest aRequest)
        {
            byte[] Frame = null;
            try
            {
                // Kept for Send, which reads the port, station, flags and expected reply length
                // from it.
                m_PlgRequest = aRequest;
                Frame = FormatTelegram(aRequest);
            }
            catch (Exception ex)
            {
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,
                                        "FormatTelegram -> Error:{0}", ex.Message);
                PcdException Ex = new PcdException("FormatTelegram",
                                                     NorviLix.ErrorCode.CannotLoadplugin,
                                                     "Cannot Format the Telegram",
                                                     ex);
                throw Ex;
            }
            return Frame;

        }

        /// <summary>
        /// Send a byte stream frame with the PCD.
        /// </summary>
        /// <param name="aFrame"></param>
        void IComm.Send(Byte[] aFrame)
        {
            // After disposal a send is ignored silently instead of throwing.
            if (m_Disposed)
                return;
            try
            {
                m_Frame = aFrame;
                string error;

                //Open the port
                try
                {                    
                    // Connect runs on every send, which is what lets IComm.ClosePort close the
                    // port and the next send reopen it.
                    m_CommSerial.Connect(m_PlgRequest.iPcdOpenData);
                }
                catch
                {
                    error = string.Format(null, "Cannot open port {0}", m_PlgRequest.iPcdOpenData.SerialPortName);
                    NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, error);
                    // An empty fourth argument is passed to the exception constructor in place of
                    // an inner exception.
                    throw new PcdException("SerialComm.Send",NorviLix.ErrorCode.CannotLoadplugin, error, "");
                }

                //Send the data 
                try
                {
                    m_CommSerial.Send( m_Frame);
                }
                catch
                {
                    error = string.Format(null, "Serial Port Error: Fail to Send to {0}", m_PlgRequest.iPcdOpenData.SerialPortName);
                    NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error, error);
                    throw new PcdException("SerialComm.Send", NorviLix.ErrorCode.CannotLoadplugin, error, "");

                }
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Packet, "Send to -> {0}, SBusStn:{1}", m_PlgRequest.iPcdOpenData.SerialPortName, m_PlgRequest.iPcdOpenData.SBusStation);
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Dump, "> {0}", new Core.Util.HexFormater(m_Frame));
                // Initialised after the frame is written and before receiving starts, with the
                // number of reply bytes the request expects.
                m_Dispatcher.InitDispatcher(ref  m_PlgRequest, m_PlgRequest.iRequest.RxCount);
                // Only the top four bits of Flags are tested: 0x30000005 masks to 0x30000000 and
                // receives with timeout 0, while any other top nibble uses NoResponseTimeout.
                if (((ulong)m_PlgRequest.iRequest.Flags & 0xf0000000) != 0x30000000)
                {
                    m_CommSerial.Receive(m_RxBufferSize, m_PlgRequest.iPcdOpenData.NoResponseTimeout);
                }
                else
                    m_CommSerial.Receive(m_RxBufferSize, 0);
                // Send returns only after the request's WaitOne returns.
                m_PlgRequest.WaitOne();
            }
            catch (Exception ex)
            {
                // Every failure, including the PcdExceptions thrown above, is wrapped once more
                // with CannotLoadplugin.
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,
                                        "Send -> Error:{0}", ex.Message);
                PcdException Ex = new PcdException("Send",
                                                     NorviLix.ErrorCode.CannotLoadplugin,
                                                     "Cannot Send the telegram",
                                                     ex);
                throw Ex;
            }
        }


        /// <summary>
        ///  close the Stream
        /// </summary>
        void IComm.Unload()
        {
            //if the ojects is dispose, just return
            if (m_Disposed)
                return;
            try
            {
                // A second Unload returns early through m_Disposed instead of disposing again.
                Dispose();
            }
            catch (Exception ex)
            {
                NorviLix.Globals.Logger.Log(Core.Interfaces.Logging.LogMessageType.Error,
                                        "Close -> Error:{0}", ex.Message);
                PcdException Ex = new PcdException("Unload",
                                                     NorviLix.ErrorCode.CannotLoadplugin,
                                                     "Cannot Unload the plugin",
                                                     ex);
                throw Ex;
            }
        }

        /// <summary>
        /// Close the serial port; the next send opens it again
        /// </summary>
        void IComm.ClosePort(SBMasterUtils.Interfaces.IPcdOpenData aIPcdOpenData)
        {
            // The open-data argument is not used; the client's current port is closed.
            m_CommSerial.ClosePort();
        }

        /// <summary>
        /// Get Serial Plugin Ports
        /// </summary>
        /// <param name="oPorts"></param>
        /// <param name="oPortNames"></param>
        void IComm.GetPluginPorts(out int[] oPorts, out string[] oPortNames)
        {
            // Port numbers and names come straight from the client.
            m_CommSerial.GetPluginPorts(out oPorts, out oPortNames);
        }
        #endregion
    }
}
