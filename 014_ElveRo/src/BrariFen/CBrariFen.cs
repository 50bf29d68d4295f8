using BrarifenProxy;
using System.Runtime.InteropServices;

namespace ElveRo.BrariFen
{
	[ComVisible(false)]
    public sealed class CBrariFen
    {
		private class Nested
        {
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

		private STraceClass m_tracer;
		private int m_mask;

		private void onNotify(int OldMask, int NewMask, int Command)
		{
			if ((NotifyCommand)Command == NotifyCommand.NTFY_DLLSHUTDOWN)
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
