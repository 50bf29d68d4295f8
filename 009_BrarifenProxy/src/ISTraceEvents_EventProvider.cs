/*
 * Exposes a COM object's connection point as a managed .NET event. The constructor only stores the
 * container. The connection point and the helper list are looked up on the first subscription.
 * Each handler gets its own sink helper, advised separately and keyed by its cookie. Both
 * accessors lock on the instance.
 */
using System;
using System.Collections;

namespace BrarifenProxy
{
	#region ISTraceEvents_EventProvider Implementation
	internal sealed partial class ISTraceEvents_EventProvider : ISTraceEvents_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp;
			// Identifies the event interface whose connection point is requested from the
			// container.
			Guid eventsGuid = new Guid(new byte[] {
												  0x52, 0xFA, 0x69, 0x95, 0x98, 0x85, 0xF9, 0x4D, 0xA2, 0x88,
												  0xB8, 0x82, 0x49, 0x7D, 0x3D, 0xBA });
			m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out tmp);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)tmp;
			m_aEventSinkHelpers = new ArrayList();
		}

		public event ISTraceEvents_NotifyEventHandler Notify
		{
			add
			{
				lock(this)
				{
					// A null connection point means either first use or that the last handler was
					// removed, so Init runs again and starts a fresh helper list.
					if (m_ConnectionPoint == null) Init();
					ISTraceEvents_SinkHelper helper = new ISTraceEvents_SinkHelper();
					int cookie = 0;
					m_ConnectionPoint.Advise(helper, out cookie);
					helper.m_dwCookie = cookie;
					helper.m_NotifyDelegate = value;
					m_aEventSinkHelpers.Add(helper);
				}
			}
			remove
			{
				lock(this)
				{
					if (m_aEventSinkHelpers != null)
					{
						int cnt = m_aEventSinkHelpers.Count;
						for(int index = 0; index < cnt; index++)
						{
							ISTraceEvents_SinkHelper helper = (ISTraceEvents_SinkHelper)m_aEventSinkHelpers[index];
							// Only the first helper whose delegate equals the value is removed, so
							// a handler added twice needs two removals.
							if ((helper.m_NotifyDelegate != null) && (helper.m_NotifyDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(helper.m_dwCookie);
								// cnt is the count before RemoveAt, so 1 means the list is now
								// empty.
								if (cnt == 1) // If it was the last element in m_aEventSinkHelpers...
								{ 
									// ... release the ConnectionPoint as well.
									System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break; // next value for index could be invalid.
							}
						}
					}
				}
			}
		}

		public ISTraceEvents_EventProvider(object objectWithEvents)
		{
			// Throws InvalidCastException if the object lacks IConnectionPointContainer.
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)objectWithEvents;
		}

		public void Dispose()
		{
			Cleanup();
			GC.SuppressFinalize(this);
		}
	}
	#endregion
}
