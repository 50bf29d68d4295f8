/*
 * The remaining interop pieces of the STrace server: the coclass interface STrace (what callers hold
 * and create), the event interface ISTraceEvents_Event, and the finalizer half of
 * ISTraceEvents_EventProvider, which lets go of the connection point and its sinks.
 */
using System;

namespace BrarifenProxy {
    
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("52142D48-A9F4-4E25-9DA8-5208AD11C2F6")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(BrarifenProxy.STraceClass))]
    public interface STrace : BrarifenProxy.ISTrace, BrarifenProxy.ISTraceEvents_Event {
    }
    
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(BrarifenProxy.ISTraceEvents), typeof(BrarifenProxy.ISTraceEvents_EventProvider))]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(16)))]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface ISTraceEvents_Event {
        
        event BrarifenProxy.ISTraceEvents_NotifyEventHandler Notify;
    }
    
    internal sealed partial class ISTraceEvents_EventProvider {
        
        ~ISTraceEvents_EventProvider() {
            Cleanup();
        }
        
        private void Cleanup() {
            lock (this) {
                if (m_ConnectionPoint == null) {
                    return;
                }
                foreach (ISTraceEvents_SinkHelper helper in m_aEventSinkHelpers) {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
