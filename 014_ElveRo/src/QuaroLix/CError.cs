/*
 * Exception type for this library's failures, optionally wrapping the exception that caused one.
 */
using System;

namespace ElveRo.QuaroLix
{
    /// <summary>
    /// Keeps this type hidden from COM clients.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CError : System.Exception
    {
        public CError(string message) : base(message) { }
        public CError(string message, System.Exception inner) : base(message, inner) { }
    }
}
