using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MSRPPaintCaller;
using Xunit;

public class PaintCallerTests : IDisposable
{
	private readonly string m_FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

	private readonly MsPaintCallerCtrlStandIn m_Paint = new MsPaintCallerCtrlStandIn();

	public PaintCallerTests()
	{
		using (Bitmap bitmap = new Bitmap(48, 24))
		{
			bitmap.Save(m_FilePath, ImageFormat.Png);
		}
		string path = m_FilePath;
		m_Paint.SetInitialPictureFilePath(ref path);
		m_Paint.DoEdit();
	}

	public void Dispose()
	{
		File.Delete(m_FilePath);
	}

	[Fact]
	public void SavingRaisesPaintUpdatedWithThePictureSizeInHimetric()
	{
		int width = 0, height = 0;
		m_Paint.PaintUpdated += (ref stdole.StdPicture picture) => { width = picture.Width; height = picture.Height; };
		m_Paint.DoSavePicture();
		// The values are 48 px * 2540 / 96 = 1270 and 24 px * 2540 / 96 = 635 HIMETRIC.
		Assert.Equal(new[] { 1270, 635 }, new[] { width, height });
	}

	[Fact]
	public void ClosingPaintReachesEveryPaintClosedHandler()
	{
		int closed = 0;
		m_Paint.PaintClosed += () => closed++;
		m_Paint.PaintClosed += () => closed += 10;
		m_Paint.ClosePaint();
		// Both handlers run once, giving 1 + 10 = 11.
		Assert.Equal(11, closed);
	}

	[Fact]
	public void RemovingPaintUpdatedStopsItWhilePaintClosedStillArrives()
	{
		int updated = 0, closed = 0;
		__MsPaintCallerCtrl_PaintUpdatedEventHandler handler = (ref stdole.StdPicture picture) => updated++;
		m_Paint.PaintUpdated += handler;
		m_Paint.PaintClosed += () => closed++;
		m_Paint.PaintUpdated -= handler;
		m_Paint.DoSavePicture();
		m_Paint.ClosePaint();
		Assert.Equal(new[] { 0, 1 }, new[] { updated, closed });
	}

	[Fact]
	public void RemovingAHandlerNeverAddedDoesNothing()
	{
		int heard = 0;
		// Every -= here passes a fresh lambda that was never added, so nothing is removed and no
		// handler adds 10; the two += handlers give 1 + 1 = 2.
		m_Paint.PaintClosed -= () => heard += 10;
		m_Paint.PaintUpdated += (ref stdole.StdPicture picture) => heard++;
		m_Paint.PaintClosed -= () => heard += 10;
		m_Paint.PaintClosed += () => heard++;
		m_Paint.PaintUpdated -= (ref stdole.StdPicture picture) => heard += 10;
		m_Paint.DoSavePicture();
		m_Paint.ClosePaint();
		Assert.Equal(2, heard);
	}

	[Fact]
	public void AfterDisposeNoHandlerHearsAnything()
	{
		int heard = 0;
		m_Paint.PaintUpdated += (ref stdole.StdPicture picture) => heard++;
		m_Paint.PaintClosed += () => heard++;
		m_Paint.Dispose();
		// The save and close still run after Dispose; only the handlers must stay silent.
		m_Paint.DoSavePicture();
		m_Paint.ClosePaint();
		Assert.Equal(0, heard);
	}
}
