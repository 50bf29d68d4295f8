using System;

namespace ElveRo.CALLAREL.SCommUtil.Exceptions
{
    /// <summary>
    /// A failed SComm call: the function, the status the driver returned (ComNoError when the client itself
    /// refused the call) and a text.
    /// </summary>
    public class SCommException : Exception
    {
        public SCommException(string iFunction, SCommComStatus iStatus, string iMessage)
            : base(String.Format("{0}: {1} ({2})", iFunction, iMessage, iStatus))
        {
            Function = iFunction;
            Status = iStatus;
        }

        public string Function { get; private set; }
        public SCommComStatus Status { get; private set; }
    }
}
