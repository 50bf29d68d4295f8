/*
 * Receives callback packets from native code as window messages and turns them into .NET events.
 * This WinForms control exposes its window handle through CallbackWnd. When a WM_COPYDATA message
 * carrying the DRV_CALLBACK marker arrives, WndProc reads a 12-byte header and an ASCII text from
 * the memory that LParam points to, then raises the event that matches the packet's code. Handlers
 * run inside WndProc, on the thread that pumps this control's messages. A message that is not a
 * callback, or whose event has no subscriber, goes on to the base control's handling.
 */
using System.Windows.Forms;
using System;
using ElveRo.CALLAREL.SCommUtil.Interfaces;
using System.Runtime.InteropServices;

namespace ElveRo.CALLAREL.SCommNative
{

    public class SCommNativeCallbackHandler : System.Windows.Forms.Control, ISCommCallbackHandler
    {

        /// <summary>
        /// Win32 message number for WM_COPYDATA; WndProc looks at no other message.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Values the native side puts in WParam; only DRV_CALLBACK (102) marks a message as a
        /// callback packet here, and any other value sends the message straight to base.WndProc.
        /// </summary>
        protected enum CallbackCode
        {
            DRV_RETRY = 100,
            DRV_IOPENDING = 101,
            DRV_CALLBACK = 102,
            DRV_NOIMP = 103,
            DRV_PASSWORD = 104,
            DRV_DISCONNECT = 105,
            DRV_ENQUERY = 106,
            DRV_SEQNUM = 107
        }

        /// <summary>
        /// Packet codes are numbered implicitly from 0 (PCD_CALLBACK_OPEN) to 10
        /// (PCD_CALLBACK_PROGRESS_TXT); they must match the numbers the native side writes, so
        /// inserting or reordering members changes which event fires.
        /// </summary>
        protected enum ComCallbackCode
        {
            PCD_CALLBACK_OPEN,
            PCD_CALLBACK_TEXT,
            PCD_CALLBACK_PROGRESS,
            PCD_CALLBACK_ASKCANCEL,
            PCD_CALLBACK_CLOSE,
            PCD_CALLBACK_ENABLESTOP,
            PCD_CALLBACK_MSGOK,
            PCD_CALLBACK_MSGOKCANCEL,
            PCD_CALLBACK_MSGBUTTON,
            /// <summary>
            /// PCD_CALLBACK_MSGYESNO (9) and PCD_CALLBACK_PROGRESS_TXT (10) have no case in
            /// WndProc, so they reach OnUnknownCallback.
            /// </summary>
            PCD_CALLBACK_MSGYESNO,
            PCD_CALLBACK_PROGRESS_TXT
        }

        public SCommNativeCallbackHandler()
            : base()
        {
        }

        /// <summary>
        /// Each code with its own case has an event that receives the packet's data word and its
        /// text.
        /// </summary>
        public event DCallbackNotification OnCallbackOpen;
        public event DCallbackNotification OnCallbackText;
        public event DCallbackNotification OnCallbackProgress;
        public event DCallbackNotification OnCallbackAskCancel;
        public event DCallbackNotification OnCallbackClose;
        public event DCallbackNotification OnCallbackEnableStop;
        public event DCallbackNotification OnCallbackMsgOk;
        public event DCallbackNotification OnCallbackMsgOkCancel;
        public event DCallbackNotification OnCallbackMsgButton;
        /// <summary>
        /// Raised for codes without a case of their own, passing the raw code number as well.
        /// </summary>
        public event DUnknownCallbackNotificaton OnUnknownCallback;

        //stream protocol: 
        //4 Bytes packet length (including the 12 header bytes)
        //4 Bytes Code
        //4 Bytes Data
        //followed by a 0-terminated ascii text

        public IntPtr CallbackWnd
        {
            // Reading Handle creates the control's window if it has none yet; this is the handle
            // the native side must address its messages to.
            get { return this.Handle; }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                if ((int)CallbackCode.DRV_CALLBACK == (int)m.WParam)
                {
                    // LParam is taken as the address of the packet itself, and pData advances by 4
                    // bytes after each header field is read.
                    int pData = m.LParam.ToInt32();
                    int nPacketLen = Marshal.ReadInt32((IntPtr)pData);
                    pData += Marshal.SizeOf(nPacketLen);

                    ComCallbackCode eCallbackCode = (ComCallbackCode)Marshal.ReadInt32((IntPtr)pData);
                    pData += sizeof(int);

                    int nCallbackData = Marshal.ReadInt32((IntPtr)pData);
                    pData += Marshal.SizeOf(nCallbackData);

                    // The text length is the total length minus the three 4-byte header fields.
                    // For example, a packet length of 18 leaves 6 bytes, such as "Hello" plus its
                    // terminating zero. A length of 12 or less leaves the text empty.
                    int nDataLen = nPacketLen - 12;
                    string sCallbackText = "";

                    if (nDataLen > 0)
                    {
                        // callback data contains ascii string
                        byte[] unicodeBytes = new byte[nDataLen];
                        Marshal.Copy((IntPtr)pData, unicodeBytes, 0, nDataLen);

                        // ASCII decoding turns any byte above 127 into '?'; the following
                        // Substring then drops the final character, so "Hello\0" becomes "Hello".
                        sCallbackText = System.Text.Encoding.ASCII.GetString(unicodeBytes);

                        // remove last 0 character
                        sCallbackText = sCallbackText.Substring(0, sCallbackText.Length - 1);
                    }

                    // Each case raises its event and returns, so a handled packet never reaches
                    // base.WndProc; with no subscriber the case breaks and the message falls
                    // through to the base handling.
                    switch (eCallbackCode)
                    {
                        case ComCallbackCode.PCD_CALLBACK_OPEN:
                            if (null != OnCallbackOpen)
                            {
                                OnCallbackOpen(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_TEXT:
                            if (null != OnCallbackText)
                            {
                                OnCallbackText(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_PROGRESS:
                            if (null != OnCallbackProgress)
                            {
                                OnCallbackProgress(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_ASKCANCEL:
                            if (null != OnCallbackAskCancel)
                            {
                                OnCallbackAskCancel(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_CLOSE:
                            if (null != OnCallbackClose)
                            {
                                OnCallbackClose(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_ENABLESTOP:
                            if (null != OnCallbackEnableStop)
                            {
                                OnCallbackEnableStop(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_MSGOK:
                            if (null != OnCallbackMsgOk)
                            {
                                OnCallbackMsgOk(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_MSGOKCANCEL:
                            if (null != OnCallbackMsgOkCancel)
                            {
                                OnCallbackMsgOkCancel(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        case ComCallbackCode.PCD_CALLBACK_MSGBUTTON:
                            if (null != OnCallbackMsgButton)
                            {
                                OnCallbackMsgButton(nCallbackData, sCallbackText);
                                return;
                            }
                            break;

                        default:
                            if (null != OnUnknownCallback)
                            {
                                OnUnknownCallback((int)eCallbackCode, nCallbackData, sCallbackText);
                                return;
                            }
                            break;
                    }
                }
            }

            // Reached for every message other than WM_COPYDATA, for other WParam values, and for
            // callbacks that no subscriber handled.
            base.WndProc(ref m);
        }
    }
}
