/*
 * Declares Win32 window-messaging, window-state and global-atom functions from user32.dll and
 * kernel32.dll for managed code, plus a result enum for message exchanges. A caller finds a window
 * by class or title, then sends or posts messages to that handle. SendMessage is bound under three
 * managed names, so one native entry point can take either plain integer parameters or a structure
 * by reference. Atoms are added, read back and deleted through kernel32, and ReplyMessage and
 * InSendMessage let a receiver tell whether it is inside a sent message and answer it early.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ElveRo.PG5.CommunicationWithSPM
{
    /// <summary>
    /// ERROR is the only negative code, so a sign test separates failure from the other outcomes.
    /// </summary>
    public enum WindowMessageResult
    {
        ERROR = -1,
        OK = 0,
        YES = 1,
        NO = 2,
        MODIFIED = 3,
    }

    public static class Win32Class
    {
        [DllImport("user32.dll")]
        public static extern bool IsWindowEnabled(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnabled);

        [DllImport("user32.dll")]
        public static extern int GetWindowText(IntPtr hWnd, [Out] StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessageCLOSE(IntPtr hWnd, uint iMsg, nint wParam, nint lParam);

        /// <summary>
        /// cd is passed by ref, so the native call receives lParam as a pointer to the caller's
        /// structure.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessageCOPYDATA(IntPtr hWnd, uint iMsg, nint wParam, ref COPYDATASTRUCT cd);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint uiMsg, nint wParam, nint lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr PostMessage(IntPtr hWnd, uint uiMsg, nint wParam, nint lParam);

        [DllImport("user32.dll")]
        public static extern uint RegisterWindowMessage(string sMessage);

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error read the failure code after a false
        /// return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool ReplyMessage(IntPtr lResult);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GlobalSize(IntPtr hmem);

        /// <summary>
        /// nSize is the buffer's capacity in characters, and the return value is the count of
        /// characters copied, zero on failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GlobalGetAtomName(ushort nAtom, [Out] StringBuilder lpBuffer, int nSize);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern ushort GlobalAddAtom(string lpString);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern ushort GlobalDeleteAtom(ushort nAtom);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool InSendMessage();
    }
}
