/*
 * Reassembles length-prefixed requests from a byte stream that may arrive in chunks of any size.
 * Each add call appends its chunk to a pending buffer and then drains that buffer. While a
 * complete request is buffered, a CRequest is built and passed to the callback given at
 * construction, and the unconsumed tail becomes the new pending buffer. The bytes of a partial
 * request wait for later add calls.
 */
using System;
using System.Net;
using ElveRo.CALLAREL.Core.Interfaces.Logging;
using ElveRo.CALLAREL.NorviLix.Logging;

namespace ElveRo.CALLAREL.NorviLix
{
    public class PcdRequestFactory
    {
        /// <summary>
        /// Bytes received but not yet consumed, or null when nothing is pending.
        /// </summary>
        private byte[] m_saveBuffer;
        private PcdRequestCreated m_OnPcdRequestCreated;
        private LoggerProxy m_Logger;

        public PcdRequestFactory(PcdRequestCreated iOnPcdRequestCreated, LoggerProxy iLogger)
        {
            m_OnPcdRequestCreated = iOnPcdRequestCreated;
            m_saveBuffer = null;
            m_Logger = iLogger;
        }

        /// <summary>
        /// Copies the first iNBytes of iBuffer, so the caller may reuse its buffer afterwards. The
        /// callback runs synchronously on the caller's thread before this method returns.
        /// </summary>
        public void add(byte[] iBuffer, int iNBytes)
        {
            if (m_saveBuffer != null)
            {
                byte[] newBuffer = new byte[m_saveBuffer.Length + iNBytes];
                Array.Copy(m_saveBuffer, 0, newBuffer, 0, m_saveBuffer.Length);
                Array.Copy(iBuffer, 0, newBuffer, m_saveBuffer.Length, iNBytes);
                m_saveBuffer = newBuffer;
            }
            else
            {
                m_saveBuffer = new byte[iNBytes];
                Array.Copy(iBuffer, 0, m_saveBuffer, 0, iNBytes);
            }
            process();
        }

        public delegate void PcdRequestCreated(CRequest iRequest);

        private void process()
        {
            while (true)
            {
                if (m_saveBuffer == null)
                {
                    return;
                }
                if (m_saveBuffer.Length < 4)
                {
                    return;
                }

                // The first four bytes are a big-endian length that counts the prefix itself. For
                // example, bytes 00 00 00 0A announce a 10-byte request, and 14 buffered bytes
                // leave 4 for the next pass.
                int sizeRequest = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_saveBuffer, 0));
                // A length below four cannot even cover its own prefix, so the stream cannot be
                // resynchronised and all pending bytes are dropped.
                if (sizeRequest < 4)
                {
                    m_Logger.Log(LogMessageType.kERROR,
                                       "PcdRequestFactory.process() invalid request size {0}, discarding {1} buffered bytes",
                                       sizeRequest, m_saveBuffer.Length);
                    m_saveBuffer = null;
                    return;
                }
                if (sizeRequest > m_saveBuffer.Length)
                {
                    break;
                }

                byte[] remainBuffer = null;

                if (sizeRequest < m_saveBuffer.Length)
                {
                    remainBuffer = new byte[m_saveBuffer.Length - sizeRequest];
                    Array.Copy(m_saveBuffer, sizeRequest, remainBuffer, 0, m_saveBuffer.Length - sizeRequest);
                }

                try
                {
                    CRequest request = new CRequest(m_saveBuffer);
                    /*
                     * clearing of the internal m_saveBuffer cannot be done earlier,
                     * because the OnPcdRequestCreated handler will be invoked
                     * BEFORE this function has finished !
                     */
                    if (m_OnPcdRequestCreated != null)
                    {
                        m_OnPcdRequestCreated(request);
                    }
                }
                catch (Exception e)
                {
                    // A failure while building the request or inside the callback is only logged,
                    // and the loop still moves on to the remaining bytes.
                    m_Logger.Log(LogMessageType.kERROR,
                                       "PcdRequestFactory.process() error during building request or in subscribers handler {0}",
                                       e.ToString());
                }

                m_saveBuffer = remainBuffer;

            }
        }

    }
}
