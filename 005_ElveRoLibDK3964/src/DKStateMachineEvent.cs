using System;

namespace ElveRo.LibDK3964
{
    /// <summary>
    /// State machine event.
    /// </summary>
    internal class DKStateMachineEvent
    {
        public DKStateMachineEvent()
        {
        }

        /// <summary>
        /// The Data.
        /// </summary>
        public Byte DataByte;

        /// <summary>
        /// True if data is the last byte of a DLE package.
        /// </summary>
        public Boolean IsLastByte;

        /// <summary>
        /// True if event is the result of a time out.
        /// </summary>
        public Boolean Timeout;
    }
}
