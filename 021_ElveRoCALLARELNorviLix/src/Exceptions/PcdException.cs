/*
 * The error of a controller, driver or plug-in call: the function that failed, an ErrorCode, a
 * message and a detail text (the inner exception's message when one is given).
 */
using System;

namespace ElveRo.CALLAREL.NorviLix.Exceptions
{
    public class PcdException : Exception
    {
        private string m_Function;
        private ErrorCode m_ErrorCode;
        private string m_Detail;

        public PcdException(string iFunction, ErrorCode iErrorCode, string iMessage, string iDetail)
            : base(iMessage)
        {
            m_Function = iFunction;
            m_ErrorCode = iErrorCode;
            m_Detail = iDetail;
        }

        public PcdException(string iFunction, ErrorCode iErrorCode, string iMessage, Exception iInner)
            : base(iMessage, iInner)
        {
            m_Function = iFunction;
            m_ErrorCode = iErrorCode;
            m_Detail = iInner == null ? "" : iInner.Message;
        }

        // used by 006: no detail text
        public PcdException(string iFunction, ErrorCode iErrorCode, string iMessage)
            : this(iFunction, iErrorCode, iMessage, "")
        {
        }

        public string Function
        {
            get { return m_Function; }
        }

        public ErrorCode ErrorCode
        {
            get { return m_ErrorCode; }
        }

        public string Detail
        {
            get { return m_Detail; }
        }

        public override string ToString()
        {
            return String.Format("{0}: {1} ({2}) {3}", m_Function, Message, m_ErrorCode, m_Detail);
        }
    }
}
