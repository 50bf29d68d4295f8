/*
 * Wraps a COM tracing component for managed callers: ISTrace and the STraceClass coclass send text
 * strings across COM, with or without a category mask, and ISTraceEvents carries notifications
 * back. The sink helper implements the event interface and forwards each Notify call to one
 * managed delegate. That delegate must be assigned before notifications arrive, or they are
 * dropped. Masks are built by OR-ing TraceMask flags, and Notify's Command argument carries
 * Commands values.
 */
namespace BrarifenProxy {
    
    
    /// <summary>
    /// Receives outgoing ISTraceEvents calls and relays them to m_NotifyDelegate, turning a COM
    /// callback into an ordinary managed call.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class ISTraceEvents_SinkHelper : BrarifenProxy.ISTraceEvents {
        
        /// <summary>
        /// Holds one target, not an event. If several handlers are combined into it, all of them
        /// run in order, and an exception in one stops the ones after it.
        /// </summary>
        public BrarifenProxy.ISTraceEvents_NotifyEventHandler m_NotifyDelegate;
        
        /// <summary>
        /// Set to zero by the constructor and never read or changed by this class. It is public so
        /// the code that connects the sink can store a value here.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Passes old mask, new mask and command through unchanged. With no delegate set, the call
        /// returns silently, so notifications that arrive before assignment are lost.
        /// </summary>
        public void Notify(int OldMask, int NewMask, int Command) {
            if ((this.m_NotifyDelegate != null)) {
                this.m_NotifyDelegate(OldMask, NewMask, Command);
                return;
            }
        }
        
        /// <summary>
        /// Internal, so only code in this assembly can create a sink. Both fields start empty.
        /// </summary>
        internal ISTraceEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_NotifyDelegate = null;
        }
    }
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("52142D48-A9F4-4E25-9DA8-5208AD11C2F6")]
    public interface ISTrace {
        
        /// <summary>
        /// Mask should be built from TraceMask flags. Buffer is marshalled as a BSTR that is
        /// allocated for the duration of the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(202)]
        void Trace([System.Runtime.InteropServices.InAttribute()] int Mask, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Buffer);
        
        /// <summary>
        /// Takes the same arguments as Trace but is reached under its own DispId, 205. STraceClass
        /// declares the same DispIds, so calls made through either type land on the same member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(205)]
        void TraceStamp([System.Runtime.InteropServices.InAttribute()] int Mask, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Buffer);
        
        /// <summary>
        /// Takes no mask, so the caller cannot choose a category for this message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(206)]
        void TraceStampEx([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Buffer);
    }
    
    /// <summary>
    /// Each name is a single bit, so flags combine with OR: T_ERROR | T_WARNING is 2 + 4 = 6. Bits
    /// 1024 and 2048 have no name between T_CALLBACK and T_DRVENTRY.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("EAA853AC-5343-4E31-AB51-8EDDE87320CE")]
    public enum TraceMask {
        
        T_TRACE = 1,
        
        T_ERROR = 2,
        
        T_WARNING = 4,
        
        T_INFO = 8,
        
        T_DLLENTRY = 16,
        
        T_DLLPARAM = 32,
        
        T_TELEGRAM = 64,
        
        T_COMM = 128,
        
        T_IPC = 256,
        
        T_CALLBACK = 512,
        
        T_DRVENTRY = 4096,
        
        T_DRVPARAM = 8192,
        
        T_NOTIFY = 16384,
        
        T_LOCK = 32768,
        
        T_GENERIC = 65536,
        
        T_TEMPO = 131072,

        /// <summary>
        /// -1 has all 32 bits set in two's complement, so it matches every flag above as well as
        /// every unnamed bit.
        /// </summary>
        T_ALL = -1,

        // names used by 014
        TMSK_TRACE = T_TRACE,
        TMSK_ERROR = T_ERROR,
        TMSK_WARNING = T_WARNING,
        TMSK_TEMPO = T_TEMPO,
        TMSK_CALLBACK = T_CALLBACK,
    }
    
    /// <summary>
    /// InterfaceType 2 is InterfaceIsIDispatch, so callbacks arrive through IDispatch by DispId
    /// rather than by vtable slot.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4096)))]
    [System.Runtime.InteropServices.GuidAttribute("9569FA52-8598-4DF9-A288-B882497D3DBA")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    public interface ISTraceEvents {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(201)]
        void Notify([System.Runtime.InteropServices.InAttribute()] int OldMask, [System.Runtime.InteropServices.InAttribute()] int NewMask, [System.Runtime.InteropServices.InAttribute()] int Command);
    }
    
    /// <summary>
    /// Matches the signature of Notify, so a handler can be stored unchanged in the sink's delegate
    /// field.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void ISTraceEvents_NotifyEventHandler([System.Runtime.InteropServices.InAttribute()] int OldMask, [System.Runtime.InteropServices.InAttribute()] int NewMask, [System.Runtime.InteropServices.InAttribute()] int Command);
    
    /// <summary>
    /// ComSourceInterfaces names ISTraceEvents as the outgoing interface, with the list ending in a
    /// double null. The extern methods have no managed body; the runtime routes them to the COM
    /// object under the same DispIds as ISTrace.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(((short)(0)))]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("BrarifenProxy.ISTraceEvents\0\0")]
    [System.Runtime.InteropServices.GuidAttribute("327E77DA-4699-4F5C-92E6-4453362216AA")]
    public class STraceClass : BrarifenProxy.ISTrace, BrarifenProxy.STrace, BrarifenProxy.ISTraceEvents_Event {
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(202)]
        public virtual extern void Trace([System.Runtime.InteropServices.InAttribute()] int Mask, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Buffer);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(205)]
        public virtual extern void TraceStamp([System.Runtime.InteropServices.InAttribute()] int Mask, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Buffer);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(206)]
        public virtual extern void TraceStampEx([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Buffer);
        
        public virtual extern event BrarifenProxy.ISTraceEvents_NotifyEventHandler Notify;
    }
    
    /// <summary>
    /// Each value has two names: Loaded and TraceLoaded are both 1, for example. Comparisons work
    /// with either name, but ToString on such a value may return either one.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("9A99A471-A2A0-4BAC-83EF-25F9E2464BC4")]
    public enum Commands {
        
        TraceRemoved = 0,
        
        TraceLoaded = 1,
        
        TraceChanged = 2,

        Removed = 0,

        Loaded = 1,

        Changed = 2,
    }
    
    /// <summary>
    /// Three exclusive modes rather than flags, so the values 0, 1 and 2 are not meant to be
    /// combined with OR.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("45513155-9332-4759-A9C4-7079C6AB3D3D")]
    public enum TimeDisplay {
        
        FULL = 0,
        
        TIMEONLY = 1,
        
        NONE = 2,
    }
}
