/*
 * The rest of the SCommXX7 COM server's interop assembly: the server's interface, its event source interface
 * with the .NET event interface, handler delegates and sink helper that ISCommXX7Events_EventProvider uses,
 * and the event and reason codes of its events. The coclass COSCommXX7Class is the server itself; here it is
 * the stand-in in stubs/SCommXX7Server.
 */
namespace SCommXX7
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Kind of an event of the server; AllEvts passes it with every event.
    /// </summary>
    public enum TEvtType
    {
        OPEN_EVT,
        CLOSE_EVT,
        DATA_EVT
    }

    /// <summary>
    /// Why the server raised an event.
    /// </summary>
    public enum TReason_Codes
    {
        CONNECTION_ESTABLISHED_XX7_CMD,
        FINISHED_XX7_SEND_CMD,
        CONNECTION_TIMEOUT_XX7_CMD,
        USER_DISCONNECT_REQUEST_XX7_CMD,
        FORCED_DISCONNECTION_XX7_CMD,
        ERROR_IN_XX7_PARAM_LIST,
        SEND_FAILED_DUE_TO_WRONG_STATE_XX7_CMD
    }

    public delegate int ISCommXX7Events_AllEvtsEventHandler(int evtType, int Reason, int id, object data);

    public delegate int ISCommXX7Events_CloseEvtEventHandler(int Reason, int id, object data);

    public delegate int ISCommXX7Events_DataEvtEventHandler(int Reason, int id, object data);

    public delegate int ISCommXX7Events_OpenEvtEventHandler(int Reason, int id, object data);

    /// <summary>
    /// The server's event source interface.
    /// </summary>
    [Guid("027D63A3-5CF5-11D6-937D-00B0D0E253EA"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISCommXX7Events
    {
        [DispId(1)]
        int AllEvts(int evtType, int Reason, int id, object data);
        [DispId(2)]
        int CloseEvt(int Reason, int id, object data);
        [DispId(3)]
        int DataEvt(int Reason, int id, object data);
        [DispId(4)]
        int OpenEvt(int Reason, int id, object data);
    }

    /// <summary>
    /// The server's events as .NET events.
    /// </summary>
    [ComEventInterface(typeof(ISCommXX7Events), typeof(ISCommXX7Events_EventProvider))]
    public interface ISCommXX7Events_Event
    {
        event ISCommXX7Events_AllEvtsEventHandler AllEvts;
        event ISCommXX7Events_CloseEvtEventHandler CloseEvt;
        event ISCommXX7Events_DataEvtEventHandler DataEvt;
        event ISCommXX7Events_OpenEvtEventHandler OpenEvt;
    }

    /// <summary>
    /// Receives the server's calls for one subscription and hands them to its delegate.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class ISCommXX7Events_SinkHelper : ISCommXX7Events
    {
        public int m_dwCookie;
        public ISCommXX7Events_AllEvtsEventHandler m_AllEvtsDelegate;
        public ISCommXX7Events_CloseEvtEventHandler m_CloseEvtDelegate;
        public ISCommXX7Events_DataEvtEventHandler m_DataEvtDelegate;
        public ISCommXX7Events_OpenEvtEventHandler m_OpenEvtDelegate;

        public int AllEvts(int evtType, int Reason, int id, object data)
        {
            return m_AllEvtsDelegate != null ? m_AllEvtsDelegate(evtType, Reason, id, data) : 0;
        }

        public int CloseEvt(int Reason, int id, object data)
        {
            return m_CloseEvtDelegate != null ? m_CloseEvtDelegate(Reason, id, data) : 0;
        }

        public int DataEvt(int Reason, int id, object data)
        {
            return m_DataEvtDelegate != null ? m_DataEvtDelegate(Reason, id, data) : 0;
        }

        public int OpenEvt(int Reason, int id, object data)
        {
            return m_OpenEvtDelegate != null ? m_OpenEvtDelegate(Reason, id, data) : 0;
        }
    }

    /// <summary>
    /// The server's own interface: a connection numbered by the client is opened on a serial port, carries
    /// the client's packets and is closed again.
    /// </summary>
    public interface ISCommXX7
    {
        void Connect(int conn, int comPort);
        void Send(int conn, object data);
        void Disconnect(int conn);
    }

    /// <summary>
    /// The server object as its clients use it: its interface and its events.
    /// </summary>
    public interface COSCommXX7 : ISCommXX7, ISCommXX7Events_Event
    {
    }

    internal sealed partial class ISCommXX7Events_EventProvider
    {
        event ISCommXX7Events_AllEvtsEventHandler ISCommXX7Events_Event.AllEvts
        {
            add { add_AllEvts(value); }
            remove { remove_AllEvts(value); }
        }

        event ISCommXX7Events_CloseEvtEventHandler ISCommXX7Events_Event.CloseEvt
        {
            add { add_CloseEvt(value); }
            remove { remove_CloseEvt(value); }
        }

        event ISCommXX7Events_DataEvtEventHandler ISCommXX7Events_Event.DataEvt
        {
            add { add_DataEvt(value); }
            remove { remove_DataEvt(value); }
        }

        event ISCommXX7Events_OpenEvtEventHandler ISCommXX7Events_Event.OpenEvt
        {
            add { add_OpenEvt(value); }
            remove { remove_OpenEvt(value); }
        }

        ~ISCommXX7Events_EventProvider()
        {
            this.ReleaseSinks();
        }

        /// <summary>
        /// Unadvises every sink helper still subscribed and releases the connection point.
        /// </summary>
        private void ReleaseSinks()
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint != null)
                {
                    foreach (ISCommXX7Events_SinkHelper helper in this.m_aEventSinkHelpers)
                    {
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
