/*
 * Connects .NET delegates to a COM object's event connection point, with one advise per subscribed
 * handler, and tears the connection down when the last handler leaves. Each add method first looks
 * up the connection point through Init if there is none yet. It then wraps the handler in a new
 * sink helper, advises it and stores the helper with its returned cookie in a shared list. Each
 * remove method finds the first helper holding an equal delegate of its kind and unadvises it by
 * cookie. If that was the only entry, it releases the connection point and drops the list, so the
 * next add starts over. Locking on the provider instance serializes all access to the shared
 * fields.
 */
namespace SCommXX7
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Threading;

    internal sealed partial class ISCommXX7Events_EventProvider : ISCommXX7Events_Event, IDisposable
    {
        /// <summary>
        /// Holds one sink helper per subscription of any event kind; it is null until the first add
        /// and null again after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Set by Init and released when the list empties; the add methods treat null as not yet
        /// connected.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// The constructor casts the COM source object to this interface, so an object without
        /// connection points fails at construction rather than at the first subscription.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;

        public ISCommXX7Events_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }

        /// <summary>
        /// Every call advises a new helper, so adding the same handler twice yields two helpers
        /// with two cookies, and both fire until each is removed separately.
        /// </summary>
        public void add_AllEvts(ISCommXX7Events_AllEvtsEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                // Init creates both the connection point and the list, so the first subscription,
                // or one after everything was removed, reconnects before advising.
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                ISCommXX7Events_SinkHelper helper = new ISCommXX7Events_SinkHelper();
                int cookie = 0;
                // The cookie from Advise is kept on the helper because Unadvise in the remove
                // methods needs it to cut exactly this subscription.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only this one delegate slot is filled, so each helper serves a single event kind
                // and the other remove methods skip it.
                helper.m_AllEvtsDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void add_CloseEvt(ISCommXX7Events_CloseEvtEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                ISCommXX7Events_SinkHelper helper = new ISCommXX7Events_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Same pattern as add_AllEvts, filling only the close-event slot of its own
                // helper.
                helper.m_CloseEvtDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void add_DataEvt(ISCommXX7Events_DataEvtEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                ISCommXX7Events_SinkHelper helper = new ISCommXX7Events_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Same pattern, filling only the data-event slot.
                helper.m_DataEvtDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void add_OpenEvt(ISCommXX7Events_OpenEvtEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                ISCommXX7Events_SinkHelper helper = new ISCommXX7Events_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Same pattern, filling only the open-event slot.
                helper.m_OpenEvtDelegate = value;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Runs this object's Finalize cleanup directly, then SuppressFinalize keeps the garbage
        /// collector from running it a second time.
        /// </summary>
        public void Dispose()
        {
            this.ReleaseSinks();
            GC.SuppressFinalize(this);
        }

        private void Init()
        {
            IConnectionPoint point;
            // Identifier of the event interface whose connection point is requested; the bytes go
            // unchanged to the Guid constructor.
            Guid eventsGuid = new Guid(new byte[] { 
                0xa3, 0x63, 0x7d, 2, 0xf5, 0x5c, 0xd6, 0x11, 0x93, 0x7d, 0, 0xb0, 0xd0, 0xe2, 0x53, 0xea
             });
            // FindConnectionPoint takes the identifier by ref as the COM signature requires; the
            // list is created only after it returns, so a failed lookup on a fresh provider leaves
            // both fields null.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out point);
            this.m_ConnectionPoint = point;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Removing a handler that was never added, or removing before any add, does nothing,
        /// because the list is null or no helper matches.
        /// </summary>
        public void remove_AllEvts(ISCommXX7Events_AllEvtsEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ISCommXX7Events_SinkHelper helper = (ISCommXX7Events_SinkHelper) this.m_aEventSinkHelpers[i];
                        // Delegate Equals compares target and method, so a separately created
                        // delegate for the same method on the same object still matches; only the
                        // first match is removed.
                        if ((helper.m_AllEvtsDelegate != null) && helper.m_AllEvtsDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // count was read before RemoveAt, so a value of 1 means the list is
                            // now empty; with a single helper, count is 1, the helper is unadvised
                            // and the connection point is released and cleared.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            // Leaving at once avoids indexing the shrunken list with the stale
                            // count.
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void remove_CloseEvt(ISCommXX7Events_CloseEvtEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ISCommXX7Events_SinkHelper helper = (ISCommXX7Events_SinkHelper) this.m_aEventSinkHelpers[i];
                        // Only helpers created by add_CloseEvt have this slot set; the others are
                        // skipped.
                        if ((helper.m_CloseEvtDelegate != null) && helper.m_CloseEvtDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Same last-entry rule as remove_AllEvts: nulling both fields together
                            // keeps the add and remove null checks in agreement.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void remove_DataEvt(ISCommXX7Events_DataEvtEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ISCommXX7Events_SinkHelper helper = (ISCommXX7Events_SinkHelper) this.m_aEventSinkHelpers[i];
                        // Only helpers created by add_DataEvt have this slot set.
                        if ((helper.m_DataEvtDelegate != null) && helper.m_DataEvtDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void remove_OpenEvt(ISCommXX7Events_OpenEvtEventHandler value)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ISCommXX7Events_SinkHelper helper = (ISCommXX7Events_SinkHelper) this.m_aEventSinkHelpers[i];
                        // Only helpers created by add_OpenEvt have this slot set.
                        if ((helper.m_OpenEvtDelegate != null) && helper.m_OpenEvtDelegate.Equals(value))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // With one helper left before removal, the connection point is
                            // released, so a later add_OpenEvt calls Init again.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
