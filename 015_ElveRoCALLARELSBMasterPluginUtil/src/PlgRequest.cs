/*
 * Wraps one controller request together with its answer, status and retry count, and lets threads
 * block until the request is complete. The constructor reads the request's flags and creates an
 * unsignalled manual-reset event. A worker then stores the reply through SetAnswer or Answer,
 * records CommStatus and RetryCnt, and calls SetReady, which releases every thread blocked in
 * WaitOne. SetNotReady rearms the event, and CloseHandle must come last, since it releases the
 * event and leaves the field null.
 */
using System;

using ElveRo.CALLAREL.NorviLix;
using ElveRo.CALLAREL.NorviLix.Interfaces;
using ElveRo.CALLAREL.SBMasterUtils.Interfaces;
using System.Threading;

namespace ElveRo.CALLAREL.SBMaster_PluginUtil
{
    public class PlgRequest
    {
        // The states and flag codes by the names 018 uses: a state is read as an ErrorCode, so OK
        // and the ACK (COMMUNICATION_NAK) are 0 and a bad frame is tried again.
        public const int COMMUNICATION_OK = (int)ErrorCode.PCD_OK;
        public const int COMMUNICATION_NAK = (int)ErrorCode.PCD_OK;
        public const int COMMUNICATION_FAIL = (int)ErrorCode.PCD_NAK;
        public const int COMMUNICATION_ERROR = (int)ErrorCode.PCD_COMMERR;
        public const RequestFlags FLAG_TYPE_BUS_MASK = RequestFlags.FD_MASK;
        public const RequestFlags FLAG_TYPE_SCADA_COMM = RequestFlags.FD_BADSEQU;
        public const RequestFlags FLAG_TYPE_INFORMATION = RequestFlags.FD_BADAT;

        /// <summary>
        /// Manual-reset, so once set it stays signalled and every current and later waiter passes
        /// until SetNotReady resets it.
        /// </summary>
        private ManualResetEvent m_IsReadyEvent = null;

        private byte[] m_Answer = null;

        private bool m_IsReady = false;

        private int m_CommStatus = 0;

        private short m_RetryCnt = 0;

        private IRequest m_IRequest = null;
        private IPcdOpenData m_IPcdOpenData = null;

        private bool m_IsPcdReadStation = false;
        
        public PlgRequest(IPcdOpenData aIPcdOpenData, IRequest aIRequest)
        {
            m_IRequest = aIRequest;
            m_IPcdOpenData = aIPcdOpenData;
            m_IsReady = false;

            // Falls im Flags-Byte das PcdReadStation-Bit gesetzt ist, handelt es sich um einen PcdReadStation-
            // -Befehl und dieser muss anders behandelt werden.
            m_IsPcdReadStation = (((ulong)m_IRequest.Flags & (ulong)RequestFlags.F_RDSTATION) != 0);

            // Starts unsignalled, so WaitOne blocks until SetReady is called.
            m_IsReadyEvent = new ManualResetEvent(false);
        }

        public void CloseHandle() 
        { 
            m_IsReadyEvent.Close();
            // From here on WaitOne, SetReady and SetNotReady would dereference null, so none of
            // them may be called after CloseHandle.
            m_IsReadyEvent = null;
        }

        public void WaitOne()
        {
            // Blocks with no timeout, and returns at once if the event is already set.
            m_IsReadyEvent.WaitOne();
        }

        //--------------------------------------------------------------------------
        public byte[] Answer
        {
            get { return m_Answer; }
            set
            {
                // An empty array is stored as null, the same as a null value, so readers need only
                // a null check to detect "no answer".
                if (value != null && value.Length > 0)
                {
                    // Buffer-Referenz wird nicht einfach kopiert, da immer wieder dasselbe Answer-Buffer übergeben
                    // wird. Deswegen wird jedesmal ein neuer Buffer angelegt!
                    m_Answer = new byte[value.Length];
                    Array.Copy(value,0, m_Answer, 0, value.Length);
                }
                else
                    m_Answer = null;
            }
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// Setzt den Telegram Buffer auf den per Parameter übergebenen Buffer. 
        /// Die Referenz des übergebenen Buffer kann nicht einfach genommen
        /// werden da eine Arbeits-Buffer übergeben wird welcher immer wieder 
        /// neu geladen wird. Der Buffer muss in irgend einen Container wie
        /// z.B. array kopiert werden bei jedem neuen Aufruf.
        /// </summary>
        /// <param name="buffer">der zu kopierende Telegram Buffer</param>
        /// <param name="offset">der Offset</param>
        /// <param name="count">Anzahl zu kopierende Bytes</param>
        //--------------------------------------------------------------------------
        public void SetAnswer(byte[] buffer, int offset, int count)
        {
            // For example, a 256-byte buffer with offset 4 and count 10 gives a new 10-byte array
            // holding bytes 4 to 13. A count of zero or less stores null. If offset plus count
            // runs past the buffer, Array.Copy throws, leaving m_Answer as the new zero-filled
            // array.
            if (count > 0)
            {
                m_Answer = new byte[count];
                Array.Copy(buffer, offset, m_Answer, 0, count);
            }
            else
                m_Answer = null;
        }

        //--------------------------------------------------------------------------
        public void SetReady()
        {
            // Updates both the event used by waiting threads and the flag read by IsReady, so the
            // two stay in step.
            lock (this)
            {
                m_IsReady = true;
            }
            m_IsReadyEvent.Set();
        }

        //--------------------------------------------------------------------------
        public void SetNotReady()
        {
            // Unsignals the event, so later WaitOne calls block again until the next SetReady.
            m_IsReadyEvent.Reset();
            m_IsReady = false;
        }

        //--------------------------------------------------------------------------
        public bool IsReady
        {
            get
            {
                lock (this)
                {
                    return m_IsReady;
                }
            }
        }

        //--------------------------------------------------------------------------
        public short RetryCnt
        {
            get { return m_RetryCnt; }
            set { m_RetryCnt = value; }
        }

        //--------------------------------------------------------------------------
        public int CommStatus
        {
            get { return m_CommStatus; }
            set { m_CommStatus = value; }
        }

        //--------------------------------------------------------------------------
        public IRequest iRequest
        {
            get { return m_IRequest; }
        }

        //--------------------------------------------------------------------------
        public IPcdOpenData iPcdOpenData
        {
            get { return m_IPcdOpenData; }
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// der Telegram Buffer 
        /// </summary>
        public byte[] Telegram
        {
            // Reads through iRequest on every access, so it always reflects the wrapped request's
            // current buffer.
            get { return iRequest.Data; }
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// die Anzahl der im Telegram Buffer abgelegten Telegramm Bytes
        /// </summary>
        public int TelegramSize
        {
            get { return iRequest.DataSize; }
        }

        //--------------------------------------------------------------------------
        public bool IsPcdReadStation
        {
            get { return m_IsPcdReadStation;}
            set { m_IsPcdReadStation = value;}
        }

        public override string ToString()
        {
            // Reading IsReady here takes the lock on this object, and the returned string ends
            // with a newline.
            return String.Format("Status:{0}, RetryCnt:{1}, isReady:{2}, isRdStn:{3}\n",m_CommStatus, RetryCnt,IsReady,IsPcdReadStation);

        }
    }
}
