/*
 * Signals that a component failed to change state; the second constructor also keeps the
 * underlying exception as the inner cause.
 */
using System;

namespace ElveRo.CALLAREL.Core.Interfaces.Component
{
    /// <summary>
    /// Exception type to indicate a component state change failed
    /// </summary>
    public class ComponentStateChangeException : Exception
    {
        public ComponentStateChangeException(string msg) : base(msg) { }

        public ComponentStateChangeException(string msg, Exception inner) : base(msg, inner) { }
    }
}
