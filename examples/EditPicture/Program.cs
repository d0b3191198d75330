/*
 * Edits the picture file named by the first argument through the Paint caller, printing
 * PaintUpdated sizes and PaintClosed; the second save prints nothing because its handler was
 * removed.
 */
using System;
using MSRPPaintCaller;

internal static class Program
{
	private static void Main(string[] args)
	{
		// On Windows this is new MsPaintCallerCtrl(), the control itself.
		MsPaintCallerCtrlStandIn paint = new MsPaintCallerCtrlStandIn();
		__MsPaintCallerCtrl_PaintUpdatedEventHandler updated = (ref stdole.StdPicture picture) => Console.WriteLine("PaintUpdated: " + picture.Width + " x " + picture.Height + " HIMETRIC");
		paint.PaintUpdated += updated;
		paint.PaintClosed += () => Console.WriteLine("PaintClosed");
		// Without an argument this throws IndexOutOfRangeException.
		string path = args[0];
		paint.SetInitialPictureFilePath(ref path);
		paint.DoEdit();
		paint.DoSavePicture();
		paint.PaintUpdated -= updated;
		paint.DoSavePicture();
		paint.ClosePaint();
		paint.Dispose();
	}
}
