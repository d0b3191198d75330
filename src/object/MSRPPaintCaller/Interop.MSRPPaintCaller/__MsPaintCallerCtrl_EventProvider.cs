/*
 * Forwards the explicit PaintUpdated and PaintClosed interface events to add_ and remove_ methods
 * of the same partial class; Finalize, under a lock on the instance, unadvises every sink helper's
 * cookie and releases the connection point.
 */
using System;
using System.Runtime.InteropServices;

namespace MSRPPaintCaller
{
	internal sealed partial class __MsPaintCallerCtrl_EventProvider
	{
		event __MsPaintCallerCtrl_PaintUpdatedEventHandler __MsPaintCallerCtrl_Event.PaintUpdated
		{
			add { add_PaintUpdated(value); }
			remove { remove_PaintUpdated(value); }
		}

		event __MsPaintCallerCtrl_PaintClosedEventHandler __MsPaintCallerCtrl_Event.PaintClosed
		{
			add { add_PaintClosed(value); }
			remove { remove_PaintClosed(value); }
		}

		public void Finalize()
		{
			lock (this)
			{
				// Exceptions from Unadvise or the release are swallowed, ending the loop at the
				// first failure.
				try
				{
					if (m_ConnectionPoint == null)
					{
						return;
					}
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						__MsPaintCallerCtrl_SinkHelper sinkHelper = (__MsPaintCallerCtrl_SinkHelper)m_aEventSinkHelpers[i];
						m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
					}
					Marshal.ReleaseComObject(m_ConnectionPoint);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
