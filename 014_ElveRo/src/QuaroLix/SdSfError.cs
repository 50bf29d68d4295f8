/*
 * Exception type that forwards a message and optional inner cause to Exception.
 */
using System;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// Hidden from COM callers.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SdSfError : Exception
    {
        public SdSfError(string message) : base(message) { }
        public SdSfError(string message, Exception inner) : base(message, inner) { }
    }
}
