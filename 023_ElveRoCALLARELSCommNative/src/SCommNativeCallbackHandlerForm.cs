/*
 * Turns WM_COPYDATA messages sent to a hidden form's window into calls on registered handlers, and
 * defines the settings record that is marshaled to native code. CreateCallbackForm builds the form
 * through an ITaskRunner. A client subscribes to the OnCallback events, and CallbackWnd supplies
 * the window handle the messages go to. WndProc unpacks each message into a code, a data word and
 * an ASCII text, calls the one handler for that code, and returns that handler's value as the
 * message result. INTPcdOpenData copies SCommPcdOpenData field by field into a layout with
 * explicit marshaling rules, and converts back implicitly.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.SCommUtil;

namespace ElveRo.CALLAREL.SCommNative
{
    /// <summary>
    /// Each event is stored in a private delegate field that WndProc reads directly, and a code
    /// with no subscriber is answered with 0. Instances come only from CreateCallbackForm, because
    /// the constructor is private.
    /// </summary>
    public class SCommNativeCallbackHandlerForm
        : System.Windows.Forms.Form, ElveRo.CALLAREL.SCommUtil.Interfaces.ISCommCallbackHandler
    {
        /// <summary>
        /// Values of PCALLBACKSTRUCT.m_ID. Codes that have no case in WndProc, such as
        /// PCD_CALLBACK_MSGYESNO (9) and PCD_CALLBACK_PROGRESS_TXT (10), reach OnUnknownCallback
        /// with their number.
        /// </summary>
        protected enum ComCallbackCode
        {
            PCD_CALLBACK_OPEN=0,
            PCD_CALLBACK_TEXT=1,
            PCD_CALLBACK_PROGRESS=2,
            PCD_CALLBACK_ASKCANCEL=3,
            PCD_CALLBACK_CLOSE=4,
            PCD_CALLBACK_ENABLESTOP=5,
            PCD_CALLBACK_MSGOK=6,
            PCD_CALLBACK_MSGOKCANCEL=7,
            PCD_CALLBACK_MSGBUTTON=8,
            PCD_CALLBACK_MSGYESNO=9,
            PCD_CALLBACK_PROGRESS_TXT=10
        }

        /// <summary>
        /// Values that may arrive in COPYDATASTRUCT.dwData. Only DRV_CALLBACK is unpacked here, and
        /// a WM_COPYDATA carrying any other value is left to the base window procedure.
        /// </summary>
        protected enum CallbackCode
        {
            DRV_RETRY=100,
            DRV_IOPENDING=101,
            DRV_CALLBACK=102,
            DRV_NOIMP=103,
            DRV_PASSWORD=104,
            DRV_DISCONNECT=105,
            DRV_ENQUERY=106,
            DRV_SEQNUM=107
        }

        /// <summary>
        /// Header at the start of the block that lpData points to. m_Size counts this header plus
        /// the text bytes that follow it directly, so with three 4-byte fields a block with m_Size
        /// 17 carries 5 text bytes.
        /// </summary>
        protected struct PCALLBACKSTRUCT
        {
            public int m_Size;
            public ComCallbackCode m_ID;
            public Int32 m_Data;
        }

        /// <summary>
        /// Read from the lParam of WM_COPYDATA. lpData is turned into a pointer to a
        /// PCALLBACKSTRUCT, with any text stored right behind it.
        /// </summary>
        protected struct COPYDATASTRUCT
        {
            public IntPtr dwData;		// function identifier
            public int cbData;		// size of data
            public IntPtr lpData;		// data structure
        }

        /// <summary>
        /// Win32 message number of WM_COPYDATA, the only message that WndProc intercepts.
        /// </summary>
        private const Int32 WM_COPYDATA = 0x004A;

        System.ComponentModel.IContainer components;

        /// <summary>
        /// Runner used both to create the form and to dispose it, so both happen through the same
        /// UI context.
        /// </summary>
        private ITaskRunner uiContext;
        /// <summary>
        /// Backing delegates for the events below. Each may hold several combined handlers, or be
        /// null when none is attached.
        /// </summary>
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackOpen;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackText;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackProgress;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackAskCancel;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackClose;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackEnableStop;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackMsgOk;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackMsgOkCancel;
        private SCommUtil.Interfaces.DCallbackNotification m_OnCallbackMsgButton;
        private SCommUtil.Interfaces.DUnknownCallbackNotificaton m_OnUnknownCallback;


        /// <summary>
        /// Frees components only on an explicit dispose, because during finalization other managed
        /// objects may already be gone. The base call is made in both cases.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Only creates the container and sets the title, so the form has no controls.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "SCommNativeCallbackHandlerForm";
		}

        /// <summary>
        /// Kept private so that every instance is built by CreateCallbackForm with a uiContext.
        /// </summary>
        private SCommNativeCallbackHandlerForm(ITaskRunner uiContext)
        {
            this.uiContext = uiContext;
            InitializeComponent();
        }

        /// <summary>
        /// The accessors are Synchronized, so they lock the form instance and concurrent
        /// subscriptions cannot lose a handler while the delegate is recombined.
        /// </summary>
        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackOpen
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackOpen += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackOpen -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackText
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackText += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackText -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackProgress += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackProgress -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackAskCancel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackAskCancel += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackAskCancel -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackClose
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackClose += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackClose -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackEnableStop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackEnableStop += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackEnableStop -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackMsgOk
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackMsgOk += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackMsgOk -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackMsgOkCancel
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackMsgOkCancel += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackMsgOkCancel -= value; }
        }

        public event SCommUtil.Interfaces.DCallbackNotification OnCallbackMsgButton
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnCallbackMsgButton += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnCallbackMsgButton -= value; }
        }

        /// <summary>
        /// Also receives the raw code, because it covers every m_ID that has no case of its own.
        /// </summary>
        public event SCommUtil.Interfaces.DUnknownCallbackNotificaton OnUnknownCallback
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_OnUnknownCallback += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_OnUnknownCallback -= value; }
        }



        //IScommCallback functionality:

        public IntPtr CallbackWnd
        {
            // Reading Handle creates the window handle if it does not exist yet. The window then
            // belongs to the thread that read it, so WndProc, and with it every handler, runs on
            // that thread's message loop.
            get { return this.Handle; }
        }



        /// <summary>
        /// A message counts as handled only when it is WM_COPYDATA with dwData equal to
        /// DRV_CALLBACK. Everything else, including other WM_COPYDATA messages, goes to
        /// base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            bool messageHandled = false;

            if (m.Msg == WM_COPYDATA)
            {
                // GetLParam copies the COPYDATASTRUCT out of the memory that lParam points to. The
                // sender's data stays valid only while the sender waits for this message, so
                // everything is read before WndProc returns.
                COPYDATASTRUCT c = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));

                if (c.dwData == (IntPtr)(int)CallbackCode.DRV_CALLBACK)
                {
                    PCALLBACKSTRUCT cs = (PCALLBACKSTRUCT)Marshal.PtrToStructure(c.lpData,typeof(PCALLBACKSTRUCT));

                    // Get the String
                    Int32 size = cs.m_Size - Marshal.SizeOf(typeof(PCALLBACKSTRUCT));
                    // size is m_Size minus the 12-byte header. For example, m_Size 17 gives 5, and
                    // an m_Size of 12 or less gives zero or a negative number, so text stays
                    // empty.
                    String text = "";
                    if (size > 0)
                    {
                        // Get Text string
                        IntPtr offset = new System.IntPtr(c.lpData.ToInt64() + Marshal.SizeOf(typeof(PCALLBACKSTRUCT)));
                        // The text starts right after the header. With size 5, the five bytes at
                        // lpData+12 become a 5-character string. ASCII decoding turns bytes above
                        // 0x7F into '?', and a zero byte, if the block contains one, stays in text
                        // as '\0'.
                        Byte[] data = new Byte[size];
                        Marshal.Copy(offset, data, 0, size);
                        text = ASCIIEncoding.ASCII.GetString(data);
                    }


                    // Stays 0 when the matching delegate is null, including an unknown code with
                    // no OnUnknownCallback handler.
                    Int32 callbackResult = 0;
                    // Each case invokes its delegate only when it is non-null. If several handlers
                    // are combined, all of them run and callbackResult keeps the return value of
                    // the last one.
                    switch (cs.m_ID)
                    {
                        case ComCallbackCode.PCD_CALLBACK_OPEN:
                            if (m_OnCallbackOpen != null)
                                callbackResult = m_OnCallbackOpen(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_TEXT:
                            if (m_OnCallbackText != null)
                                callbackResult = m_OnCallbackText(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_PROGRESS:
                            if (m_OnCallbackProgress != null)
                                callbackResult = m_OnCallbackProgress(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_ASKCANCEL:
                            if (m_OnCallbackAskCancel != null)
                                callbackResult = m_OnCallbackAskCancel(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_CLOSE:
                            if (m_OnCallbackClose != null)
                                callbackResult = m_OnCallbackClose(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_ENABLESTOP:
                            if (m_OnCallbackEnableStop != null)
                                callbackResult = m_OnCallbackEnableStop(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_MSGOK:
                            if (m_OnCallbackMsgOk != null)
                                callbackResult = m_OnCallbackMsgOk(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_MSGOKCANCEL:
                            if (m_OnCallbackMsgOkCancel != null)
                                callbackResult = m_OnCallbackMsgOkCancel(cs.m_Data, text);
                            break;
                        case ComCallbackCode.PCD_CALLBACK_MSGBUTTON:
                            if (m_OnCallbackMsgButton != null)
                                callbackResult = m_OnCallbackMsgButton(cs.m_Data, text);
                            break;
                        // Any m_ID outside the cases above, for example 10 for
                        // PCD_CALLBACK_PROGRESS_TXT, is passed on as its integer value.
                        default:
                            if (m_OnUnknownCallback != null)
                                callbackResult = m_OnUnknownCallback((Int32)cs.m_ID, cs.m_Data, text);
                            break;
                    }

                    // Set even when no handler ran, so a recognised callback never reaches the
                    // base procedure. The sender gets m.Result back as the return value of its
                    // message.
                    messageHandled = true;
                    m.Result = (IntPtr)(callbackResult);
                }
            }

            if(!messageHandled)
                base.WndProc(ref m);
        }

        /// <summary>
        /// Hides Component.Dispose() with a version that runs disposal as a task on uiContext.
        /// base.Dispose() ends in the Dispose(bool) override with disposing true, which frees
        /// components before the form itself.
        /// </summary>
        public void Dispose()
        {
            uiContext.RunTask(new Task(() =>
                {
                    base.Dispose();
                    return;
                }
                )
                );
        }

        /// <summary>
        /// form is assigned inside the task, so the returned reference is non-null only if RunTask
        /// has run the task by the time it returns.
        /// </summary>
        public static SCommNativeCallbackHandlerForm CreateCallbackForm(ElveRo.CALLAREL.Core.Interfaces.Loader.ITaskRunner uiContext)
        {
            SCommNativeCallbackHandlerForm form = null;
            uiContext.RunTask(new ElveRo.CALLAREL.Core.Interfaces.Loader.Task(() =>
                {
                    form = new SCommNativeCallbackHandlerForm(uiContext);
                    // The form is never shown and exists only for its window procedure.
                    form.Visible = false;
                    return;
                }
                )
                );
            return form;
        }
    }


    /// <summary>
    /// The struct uses the default sequential layout and ANSI charset. Each bool marshals as a
    /// 4-byte BOOL, each ByValTStr string as an inline 64-byte buffer, and vals as 70 inline bytes.
    /// Field order and these attributes therefore fix the native layout, and reordering or retyping
    /// a field changes it.
    /// </summary>
    public struct INTPcdOpenData
    {
        public SCommUtil.SCommComPort Port;
        public Int16 Device;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bPguMode;
        public SCommSBusModes SbusMode;
        public SCommProtocol Protocol;
        public SCommBaudRate BaudRate;
        public UInt32 TsDelay;
        public UInt32 TnDelay;
        public UInt32 Timeout;
        public UInt32 BreakLen;
        public UInt32 UartFifoLen;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bDontClose;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bPortOpen;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bConnected;
        public SCommChannelTypesTag dwType;
        /// <summary>
        /// A string longer than this fixed buffer is truncated when marshaled, and a shorter one is
        /// padded within the 64 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String Channel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String Section;

        // Internal parameter
        public SCommSBusModesToTry ModeToTry;
        public UInt32 Cpu;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bAutoStn;
        public UInt32 Retry;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String DeviceName;
        // Modem
        [MarshalAs(UnmanagedType.Bool)]
        public bool bUseModem;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bAutoAnswer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String PhoneNumber;
        public UInt32 CountryCode;
        public UInt32 AreaCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String Location;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bUseDialing;
        UInt32 DialRetry;
        [MarshalAs(UnmanagedType.Bool)]
        public bool bBues;
        // IPC specific
        public IntPtr hPWDlgParentWnd;
        public SCommReqStation ReqestedStation; ///< Allow to reqest a station during open
        public Int16 SrcSap;		///< Source SAP, only if bAutoStn is FALSE
        public Int16 DstSap;		///< Destination SAP, only if bAutoStn is FALSE
        public Int16 BDstSap;		///< Broadcast Destination SAP, only if bAutoStn is FALSE
        /// <summary>
        /// The constructor allocates vals at exactly this length, because a by-value array whose
        /// length does not match SizeConst cannot be marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 70, ArraySubType = UnmanagedType.U1)]
        public byte[] vals;

        // The code assumes the data in PcdOpenData and INTPcdOpenData to be identical
        // as we copy them in a buffer and access them as PcdOpenData
        public INTPcdOpenData(SCommPcdOpenData iPcdOpenData)
        {
            // Copies every field of the input one by one in declaration order. vals is the only
            // field not taken from the input.
            Port = iPcdOpenData.Port;
            Device = iPcdOpenData.Device;
            bPguMode = iPcdOpenData.bPguMode;
            SbusMode = iPcdOpenData.SbusMode;
            Protocol = iPcdOpenData.Protocol;
            BaudRate = iPcdOpenData.BaudRate;
            TsDelay = iPcdOpenData.TsDelay;
            TnDelay = iPcdOpenData.TnDelay;
            Timeout = iPcdOpenData.Timeout;
            BreakLen = iPcdOpenData.BreakLen;
            UartFifoLen = iPcdOpenData.UartFifoLen;
            bDontClose = iPcdOpenData.bDontClose;
            bPortOpen = iPcdOpenData.bPortOpen;
            bConnected = iPcdOpenData.bConnected;
            dwType = iPcdOpenData.dwType;
            Channel = iPcdOpenData.Channel;
            Section = iPcdOpenData.Section;
            ModeToTry = iPcdOpenData.ModeToTry;
            Cpu = iPcdOpenData.Cpu;
            bAutoStn = iPcdOpenData.bAutoStn;
            Retry = iPcdOpenData.Retry;
            DeviceName = iPcdOpenData.DeviceName;
            bUseModem = iPcdOpenData.bUseModem;
            bAutoAnswer = iPcdOpenData.bAutoAnswer;
            PhoneNumber = iPcdOpenData.PhoneNumber;
            CountryCode = iPcdOpenData.CountryCode;
            AreaCode = iPcdOpenData.AreaCode;
            Location = iPcdOpenData.Location;
            bUseDialing = iPcdOpenData.bUseDialing;
            DialRetry = iPcdOpenData.DialRetry;
            bBues = iPcdOpenData.bBues;
            hPWDlgParentWnd = iPcdOpenData.hPWDlgParentWnd;
            ReqestedStation = iPcdOpenData.ReqestedStation;
            SrcSap = iPcdOpenData.SrcSap;
            DstSap = iPcdOpenData.DstSap;
            BDstSap = iPcdOpenData.BDstSap;
            // Zero-filled and 70 bytes long, matching SizeConst.
            vals = new byte[70];
        }

        /// <summary>
        /// Reverse copy, applied wherever an INTPcdOpenData is assigned to an SCommPcdOpenData.
        /// vals is not carried over.
        /// </summary>
        public static implicit operator SCommPcdOpenData(INTPcdOpenData iPcdOpenData)
        {
            // ldata is declared without new, so the return compiles only if every field of
            // SCommPcdOpenData is assigned below. A field added to that struct needs a matching
            // assignment here.
            SCommPcdOpenData ldata;
            ldata.Port = iPcdOpenData.Port;
            ldata.Device = iPcdOpenData.Device;
            ldata.bPguMode = iPcdOpenData.bPguMode;
            ldata.SbusMode = iPcdOpenData.SbusMode;
            ldata.Protocol = iPcdOpenData.Protocol;
            ldata.BaudRate = iPcdOpenData.BaudRate;
            ldata.TsDelay = iPcdOpenData.TsDelay;
            ldata.TnDelay = iPcdOpenData.TnDelay;
            ldata.Timeout = iPcdOpenData.Timeout;
            ldata.BreakLen = iPcdOpenData.BreakLen;
            ldata.UartFifoLen = iPcdOpenData.UartFifoLen;
            ldata.bDontClose = iPcdOpenData.bDontClose;
            ldata.bPortOpen = iPcdOpenData.bPortOpen;
            ldata.bConnected = iPcdOpenData.bConnected;
            ldata.dwType = iPcdOpenData.dwType;
            ldata.Channel = iPcdOpenData.Channel;
            ldata.Section = iPcdOpenData.Section;
            ldata.ModeToTry = iPcdOpenData.ModeToTry;
            ldata.Cpu = iPcdOpenData.Cpu;
            ldata.bAutoStn = iPcdOpenData.bAutoStn;
            ldata.Retry = iPcdOpenData.Retry;
            ldata.DeviceName = iPcdOpenData.DeviceName;
            ldata.bUseModem = iPcdOpenData.bUseModem;
            ldata.bAutoAnswer = iPcdOpenData.bAutoAnswer;
            ldata.PhoneNumber = iPcdOpenData.PhoneNumber;
            ldata.CountryCode = iPcdOpenData.CountryCode;
            ldata.AreaCode = iPcdOpenData.AreaCode;
            ldata.Location = iPcdOpenData.Location;
            ldata.bUseDialing = iPcdOpenData.bUseDialing;
            ldata.DialRetry = iPcdOpenData.DialRetry;
            ldata.bBues = iPcdOpenData.bBues;
            ldata.hPWDlgParentWnd = iPcdOpenData.hPWDlgParentWnd;
            ldata.ReqestedStation = iPcdOpenData.ReqestedStation;
            ldata.SrcSap = iPcdOpenData.SrcSap;
            ldata.DstSap = iPcdOpenData.DstSap;
            ldata.BDstSap = iPcdOpenData.BDstSap;
            return ldata; 
        }
    }

}
