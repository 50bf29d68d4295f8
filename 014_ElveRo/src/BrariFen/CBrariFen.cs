/*
 * Routes trace messages to an STrace server, giving each a severity mask and a short prefix. The
 * one instance is built on first use of Instance. Its constructor finds a server, preferring a
 * managed class in a loaded assembly over the COM coclass, and subscribes to the server's Notify
 * event. If no server can be created, m_tracer stays null and every Trace method does nothing.
 */
using BrarifenProxy;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ElveRo.BrariFen
{
	[ComVisible(false)]
    public sealed class CBrariFen
    {
		private class Nested
        {
            /// <summary>
            /// The empty static constructor stops the runtime from initializing instance early, so
            /// the instance is created only when Instance is first read.
            /// </summary>
            static Nested () 
            {
            }

            internal static readonly CBrariFen instance = new CBrariFen ();
        }

        public static CBrariFen Instance
        {
            get
            {
                return Nested.instance;
            }
        }

		private STrace m_tracer;
		private int m_mask;

		private CBrariFen()
		{
			try
			{
				m_tracer = createTracer();
				m_tracer.Notify += new ISTraceEvents_NotifyEventHandler(onNotify);
			}
			catch (Exception)
			{
				// no STrace server: tracing stays off
				m_tracer = null;
			}
		}

		// The STrace server: a class of the program under the STrace coclass's Guid, else the COM server
		private static STrace createTracer()
		{
			Guid clsid = typeof(STraceClass).GUID;
			string proxyName = typeof(STrace).Assembly.GetName().Name;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				// GetExportedTypes is not supported on dynamic assemblies. An assembly that does
				// not reference the proxy assembly cannot define a type implementing STrace.
				if (a.IsDynamic || !Array.Exists(a.GetReferencedAssemblies(), n => n.Name == proxyName))
					continue;
				foreach (Type t in a.GetExportedTypes())
				{
					// IsImport excludes the COM interop coclass itself, which carries the same
					// Guid.
					if (t.IsClass && !t.IsImport && t.GUID == clsid && typeof(STrace).IsAssignableFrom(t))
						return (STrace)Activator.CreateInstance(t);
				}
			}
			return new STraceClass();
		}

		private void onNotify(int OldMask, int NewMask, int Command)
		{
			// A removed trace clears the mask; any other command stores the new mask.
			if ((Commands)Command == Commands.TraceRemoved)
				m_mask = 0;
			else
				m_mask = NewMask;
		}
		public void TraceTrace(string msg)
		{
			if (m_tracer != null)
			{
				m_tracer.TraceStamp((int)TraceMask.TMSK_TRACE,"TRC: "+msg);
			}
		}
		public void TraceError(string msg)
		{
			if (m_tracer != null)
			{
				m_tracer.TraceStamp((int)TraceMask.TMSK_ERROR,"ERR: "+msg);
			}
		}
		public void TraceWarning(string msg)
		{
			if (m_tracer != null)
			{
				m_tracer.TraceStamp((int)TraceMask.TMSK_WARNING,"WRN: "+msg);
			}
		}
		public void TraceTempo(string msg)
		{
			if (m_tracer != null)
			{
				m_tracer.TraceStamp((int)TraceMask.TMSK_TEMPO,"TMP: "+msg);
			}
		}
		public void TraceCallback(string msg)
		{
			if (m_tracer != null)
			{
				m_tracer.TraceStamp((int)TraceMask.TMSK_CALLBACK,"CBK: "+msg);
			}
		}

    }
}
