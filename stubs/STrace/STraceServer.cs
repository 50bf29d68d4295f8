// Stand-in for the STrace trace server, a COM server that is not had here. It carries the Guid of
// 009's STraceClass coclass, so CBrariFen takes it as its tracer when it is loaded in the program,
// and it writes each trace line to the program's trace output (System.Diagnostics.Trace).
// Its mask is all categories and never changes, so it raises no Notify.
using System;
using System.Runtime.InteropServices;
using BrarifenProxy;

namespace STraceStandIn
{
    [Guid("327E77DA-4699-4F5C-92E6-4453362216AA")]
    public class STraceServer : STrace
    {
        public event ISTraceEvents_NotifyEventHandler Notify;

        public void Trace(int Mask, string Buffer)
        {
            Write(Buffer);
        }

        public void TraceStamp(int Mask, string Buffer)
        {
            Write(DateTime.Now.ToString("HH:mm:ss.fff ") + Buffer);
        }

        public void TraceStampEx(string Buffer)
        {
            Write(DateTime.Now.ToString("HH:mm:ss.fff ") + Buffer);
        }

        private static void Write(string line)
        {
            System.Diagnostics.Trace.WriteLine(line.TrimEnd('\r', '\n'));
        }
    }
}
