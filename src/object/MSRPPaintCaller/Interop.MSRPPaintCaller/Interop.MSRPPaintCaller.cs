/*
 * Declares the COM interfaces and coclass of an ActiveX control with three methods and a dispatch
 * source interface raising two events, and bridges those events to .NET delegates through
 * connection points. Adding a handler to an event goes through the event provider named by the
 * ComEventInterface attribute. The provider finds the connection point on first use, advises a new
 * sink helper for each handler, and keeps the helpers in a list. Calls from the control on a sink
 * are forwarded to its stored delegate. Removing the last remaining helper unadvises it and
 * releases the connection point, and all of this provider state is guarded by locking the
 * provider.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSRPPaintCaller
{
	/// <summary>
	/// Implements the source interface so the control can call back into managed code; each
	/// instance carries one delegate and sits on one advise connection.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class __MsPaintCallerCtrl_SinkHelper : __MsPaintCallerCtrl
	{
		/// <summary>
		/// Only one of the two delegate fields is set per helper, so the other callback does
		/// nothing on that helper.
		/// </summary>
		public __MsPaintCallerCtrl_PaintUpdatedEventHandler m_PaintUpdatedDelegate;

		public __MsPaintCallerCtrl_PaintClosedEventHandler m_PaintClosedDelegate;

		/// <summary>
		/// Cookie returned by Advise, needed later by Unadvise to cut exactly this sink's
		/// connection.
		/// </summary>
		public int m_dwCookie;

		public void PaintUpdated(ref stdole.StdPicture NewPicture)
		{
			if (m_PaintUpdatedDelegate != null)
			{
				m_PaintUpdatedDelegate(ref NewPicture);
			}
		}

		public void PaintClosed()
		{
			if (m_PaintClosedDelegate != null)
			{
				m_PaintClosedDelegate();
			}
		}

		/// <summary>
		/// Helpers start unadvised with both delegates empty; the provider fills them right after
		/// Advise succeeds.
		/// </summary>
		internal __MsPaintCallerCtrl_SinkHelper()
		{
			m_dwCookie = 0;
			m_PaintUpdatedDelegate = null;
			m_PaintClosedDelegate = null;
		}
	}

	internal sealed partial class __MsPaintCallerCtrl_EventProvider : __MsPaintCallerCtrl_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		private System.Collections.ArrayList m_aEventSinkHelpers;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Looks up the connection point for the source interface by its GUID and starts an empty
		/// helper list; runs whenever no connection point is held, including after the last handler
		/// was removed.
		/// </summary>
		private void Init()
		{
			Guid riid = typeof(__MsPaintCallerCtrl).GUID;
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out m_ConnectionPoint);
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public void add_PaintUpdated(__MsPaintCallerCtrl_PaintUpdatedEventHandler mDelegate)
		{
			// Locking the provider serializes adds and removes against the shared list and
			// connection point.
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				__MsPaintCallerCtrl_SinkHelper sinkHelper = new __MsPaintCallerCtrl_SinkHelper();
				int pdwCookie = 0;
				// Each handler gets its own Advise, so adding the same delegate twice makes two
				// connections and two calls per event.
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_PaintUpdatedDelegate = mDelegate;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
		}

		/// <summary>
		/// Removes only the first helper whose PaintUpdated delegate equals the given one; an
		/// unknown delegate leaves everything unchanged.
		/// </summary>
		public void remove_PaintUpdated(__MsPaintCallerCtrl_PaintUpdatedEventHandler mDelegate)
		{
			lock (this)
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				// The count is read before RemoveAt, and the loop breaks right after removing, so
				// indexing never runs past the shrunken list.
				int count = m_aEventSinkHelpers.Count;
				for (int i = 0; i < count; i++)
				{
					__MsPaintCallerCtrl_SinkHelper sinkHelper = (__MsPaintCallerCtrl_SinkHelper)m_aEventSinkHelpers[i];
					if (sinkHelper.m_PaintUpdatedDelegate != null && sinkHelper.m_PaintUpdatedDelegate.Equals(mDelegate))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
						// Compares the count taken before removal: with one helper the list is now
						// empty and the connection point is released, so a later add calls Init
						// again; with two helpers, count is 2 and the connection stays.
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;
					}
				}
			}
		}

		public void add_PaintClosed(__MsPaintCallerCtrl_PaintClosedEventHandler mDelegate)
		{
			lock (this)
			{
				if (m_ConnectionPoint == null)
				{
					Init();
				}
				__MsPaintCallerCtrl_SinkHelper sinkHelper = new __MsPaintCallerCtrl_SinkHelper();
				int pdwCookie = 0;
				m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
				sinkHelper.m_dwCookie = pdwCookie;
				sinkHelper.m_PaintClosedDelegate = mDelegate;
				m_aEventSinkHelpers.Add(sinkHelper);
			}
		}

		/// <summary>
		/// Same matching and teardown as remove_PaintUpdated, but compares the PaintClosed
		/// delegate.
		/// </summary>
		public void remove_PaintClosed(__MsPaintCallerCtrl_PaintClosedEventHandler mDelegate)
		{
			lock (this)
			{
				if (m_aEventSinkHelpers == null)
				{
					return;
				}
				int count = m_aEventSinkHelpers.Count;
				for (int i = 0; i < count; i++)
				{
					__MsPaintCallerCtrl_SinkHelper sinkHelper = (__MsPaintCallerCtrl_SinkHelper)m_aEventSinkHelpers[i];
					if (sinkHelper.m_PaintClosedDelegate != null && sinkHelper.m_PaintClosedDelegate.Equals(mDelegate))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
						if (count <= 1)
						{
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// The container must implement IConnectionPointContainer or the cast throws; the
		/// connection point is not looked up until the first handler is added.
		/// </summary>
		public __MsPaintCallerCtrl_EventProvider(object pContainer)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pContainer;
		}

		/// <summary>
		/// Calls Finalize and then stops the runtime from finalizing this provider a second time.
		/// </summary>
		public void Dispose()
		{
			Finalize();
			GC.SuppressFinalize(this);
		}
	}

	[TypeLibType(TypeLibTypeFlags.FControl)]
	[Guid("5CD494E4-E459-4413-BBF0-D8236F2CD706")]
	[ComSourceInterfaces(typeof(__MsPaintCallerCtrl))]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	public class MsPaintCallerCtrlClass : _MsPaintCallerCtrl, MsPaintCallerCtrl, __MsPaintCallerCtrl_Event
	{
		[DispId(1610809355)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void SetInitialPictureFilePath([Out][In][MarshalAs(UnmanagedType.BStr)] ref string strFilePath);

		[DispId(1610809356)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void DoEdit();

		[DispId(1610809357)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern void DoSavePicture();

		/// <summary>
		/// The runtime routes adding and removing handlers on these events through the event
		/// provider.
		/// </summary>
		public virtual extern event __MsPaintCallerCtrl_PaintUpdatedEventHandler PaintUpdated;

		public virtual extern event __MsPaintCallerCtrl_PaintClosedEventHandler PaintClosed;
	}

	[Guid("A1869428-5266-4DC3-98B9-6472D5B0F827")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface _MsPaintCallerCtrl
	{
		[DispId(1610809355)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetInitialPictureFilePath([Out][In][MarshalAs(UnmanagedType.BStr)] ref string strFilePath);

		[DispId(1610809356)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DoEdit();

		[DispId(1610809357)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DoSavePicture();
	}

	[Guid("066DA8E0-6A27-4201-921E-CF3C8C1BC10A")]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface __MsPaintCallerCtrl
	{
		/// <summary>
		/// PreserveSig keeps these callbacks from being wrapped in HRESULT translation.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void PaintUpdated([Out][In][MarshalAs(UnmanagedType.Interface)] ref stdole.StdPicture NewPicture);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void PaintClosed();
	}

	[ComEventInterface(typeof(__MsPaintCallerCtrl), typeof(__MsPaintCallerCtrl_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface __MsPaintCallerCtrl_Event
	{
		event __MsPaintCallerCtrl_PaintUpdatedEventHandler PaintUpdated;

		event __MsPaintCallerCtrl_PaintClosedEventHandler PaintClosed;
	}

	/// <summary>
	/// Creating this interface with new makes an instance of the coclass named in CoClass.
	/// </summary>
	[Guid("A1869428-5266-4DC3-98B9-6472D5B0F827")]
	[CoClass(typeof(MsPaintCallerCtrlClass))]
	[ComImport]
	public interface MsPaintCallerCtrl : _MsPaintCallerCtrl, __MsPaintCallerCtrl_Event
	{
	}

	[ComVisible(false)]
	public delegate void __MsPaintCallerCtrl_PaintUpdatedEventHandler([Out][In][MarshalAs(UnmanagedType.Interface)] ref stdole.StdPicture NewPicture);
	[ComVisible(false)]
	public delegate void __MsPaintCallerCtrl_PaintClosedEventHandler();
}
