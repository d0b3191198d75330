// A stand-in for the MsPaintCaller ActiveX control, the Paint window it opens and the part the COM
// runtime plays for a COM object's events. It is not the control: none of those exists off Windows,
// where new MsPaintCallerCtrl() makes the real one. Members that nothing calls throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MSRPPaintCaller
{
	public sealed class MsPaintCallerCtrlStandIn : MsPaintCallerCtrl, IConnectionPointContainer, IConnectionPoint, IDisposable
	{
		private readonly __MsPaintCallerCtrl_Event m_EventProvider;

		private readonly Dictionary<int, __MsPaintCallerCtrl> m_Sinks = new Dictionary<int, __MsPaintCallerCtrl>();

		private int m_LastCookie;

		private string m_FilePath;

		private Bitmap m_Picture;

		private ImageFormat m_Format;

		public MsPaintCallerCtrlStandIn()
		{
			ComEventInterfaceAttribute attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(__MsPaintCallerCtrl_Event), typeof(ComEventInterfaceAttribute));
			m_EventProvider = (__MsPaintCallerCtrl_Event)Activator.CreateInstance(attribute.EventProvider, this);
		}

		public event __MsPaintCallerCtrl_PaintUpdatedEventHandler PaintUpdated
		{
			add { m_EventProvider.PaintUpdated += value; }
			remove { m_EventProvider.PaintUpdated -= value; }
		}

		public event __MsPaintCallerCtrl_PaintClosedEventHandler PaintClosed
		{
			add { m_EventProvider.PaintClosed += value; }
			remove { m_EventProvider.PaintClosed -= value; }
		}

		public void SetInitialPictureFilePath(ref string strFilePath)
		{
			m_FilePath = strFilePath;
		}

		public void DoEdit()
		{
			using (Image loaded = Image.FromFile(m_FilePath))
			{
				m_Format = loaded.RawFormat;
				m_Picture = new Bitmap(loaded);
			}
		}

		public void DoSavePicture()
		{
			m_Picture.Save(m_FilePath, m_Format);
			foreach (__MsPaintCallerCtrl sink in new List<__MsPaintCallerCtrl>(m_Sinks.Values))
			{
				stdole.StdPicture picture = new Picture(m_Picture);
				sink.PaintUpdated(ref picture);
			}
		}

		public void ClosePaint()
		{
			m_Picture = null;
			foreach (__MsPaintCallerCtrl sink in new List<__MsPaintCallerCtrl>(m_Sinks.Values))
			{
				sink.PaintClosed();
			}
		}

		public void Dispose()
		{
			((IDisposable)m_EventProvider).Dispose();
		}

		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
		{
			if (riid != typeof(__MsPaintCallerCtrl).GUID)
			{
				throw new COMException("CONNECT_E_NOCONNECTION", unchecked((int)0x80040200));
			}
			ppCP = this;
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			pdwCookie = ++m_LastCookie;
			// A sink that does not implement __MsPaintCallerCtrl throws InvalidCastException here,
			// where a COM connection point returns CONNECT_E_CANNOTCONNECT.
			m_Sinks.Add(pdwCookie, (__MsPaintCallerCtrl)pUnkSink);
		}

		public void Unadvise(int dwCookie)
		{
			// An unknown or already removed cookie is silently ignored in this stub, while a COM
			// connection point returns CONNECT_E_NOCONNECTION for it.
			m_Sinks.Remove(dwCookie);
		}

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }

		public void GetConnectionInterface(out Guid pIID) { throw new NotSupportedException(); }

		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotSupportedException(); }

		public void EnumConnections(out IEnumConnections ppEnum) { throw new NotSupportedException(); }

		// The picture PaintUpdated hands on: a bitmap, its size in HIMETRIC at 96 dpi.
		private sealed class Picture : stdole.StdPicture
		{
			private readonly Bitmap m_Bitmap;

			public Picture(Bitmap bitmap)
			{
				m_Bitmap = bitmap;
			}

			public short Type { get { return 1; } }

			public int Width { get { return m_Bitmap.Width * 2540 / 96; } }

			public int Height { get { return m_Bitmap.Height * 2540 / 96; } }

			public int Handle { get { throw new NotSupportedException(); } }

			public int hPal { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

			public void Render(int hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc, IntPtr prcWBounds) { throw new NotSupportedException(); }
		}
	}
}
