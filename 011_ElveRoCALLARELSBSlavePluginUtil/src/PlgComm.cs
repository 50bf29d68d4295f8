/*
 * Base for the byte-level transport of a plug-in: a derived class receives raw chunks and feeds
 * them to OnReceive, which passes each byte to a frame dispatcher and handles every completed
 * frame. Derived classes supply the dispatcher, frame formatting, receiving, error handling and
 * cleanup. Dispose runs CleanUp when called explicitly, but not from the finalizer.
 */
using System;
using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Exceptions;
using ElveRo.CALLAREL.NorviLix.Interfaces;

namespace ElveRo.CALLAREL.SBSlave_PluginUtil
{
    public abstract class PlgComm : IDisposable
    {
        protected const int m_RxBufferSize = 1024;
        protected byte[] m_Frame = null;
        protected bool m_Disposed = false;

        public PlgComm()
        {

        }
        ~PlgComm()
        {
            try
            {
                Dispose(false);
            }
            catch (Exception e)
            {
                Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, "~CSCCommManager -> Error:{0}", e.Message);
            }

        }

        protected abstract void CleanUp();
        protected abstract byte[] FormatTelegram(IRequest aResponse);
        /// <summary>
        /// Returns false when the byte just fed completes a frame, which makes OnReceive dispatch
        /// that frame and reset the dispatcher.
        /// </summary>
        protected abstract bool DispatchByte(byte b);
        protected abstract void ResetDispatcher();
        protected abstract void DispatchRequest();

        protected abstract void Receive(int aBufferSize, int aTimeout);
        
        protected abstract void DeviceErrorHandling();

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        protected virtual void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                // CleanUp runs only on explicit disposal; during finalization other managed
                // objects may already be finalized.
                if (disposing)
                {
                    try
                    {
                        CleanUp();
                    }
                    catch
                    {
                        Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, "Socket Error: Fail to Close!");
                    }
                }
            }
            m_Disposed = true;
        }
        #region Port handler



        protected virtual void OnReceive(byte[] aBytes, int aCount)
        {
            try
            {
                var isSplitted = true;
                Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Binary, "< {0}", new Core.Util.HexFormater(aBytes, aCount));
                // One chunk may hold several frames; each completed frame is handled before the
                // next byte is fed.
                for (int i = 0; i < aCount; i++)
                {
                    if (DispatchByte(aBytes[i]) == false)
                    {
                        Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Outgoing, "OnReceive, SBus request received");
                        DispatchRequest();
                        ResetDispatcher();

                        // The chunk counts as split unless its last byte closes a frame: for 10
                        // bytes where a frame ends at index 9 nothing is logged, but if it ends at
                        // index 5, or no frame ends at all, the remaining bytes are taken as part
                        // of a frame continuing in the next chunk.
                        if (i == aCount - 1)
                        {
                            isSplitted = false;
                        }
                    }
                }
                if (isSplitted)
                {
                    Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Outgoing, "Data splitted");
                }
            }
            catch (PcdException e)
            {
                Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, "OnReceive -> Error, PcdException: {0}", e.Message);
                // Any failure while dispatching discards the partial frame so the next chunk
                // starts on an empty dispatcher.
                ResetDispatcher();
            }
            catch (Exception e)
            {
                Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, "OnReceive -> Error, Exception: {0}", e.Message);
                ResetDispatcher();
            }
        }
        protected virtual void OnError(int aErrorCode, string aErrorMsg)
        {
            try
            {
                Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.ConnectionStatus,
                    "OnError, code={0} message={1}", aErrorCode, aErrorMsg);
                // Failures inside the error handling are logged and not passed back to the code
                // that reported the error.
                DeviceErrorHandling();
            }
            catch (Exception e)
            {
                Globals.Logger.Log(ElveRo.CALLAREL.Core.Interfaces.Logging.LogMessageType.Error, "OnError, Exception -> Error:{0}", e.Message);
            }
        }
        #endregion
    }
}
