/*
 * Pairs an element point with its coordinate, converted once at construction from the main view
 * into the root view, for testing whether a rectangle from xy1 to xy2 covers it, edges included.
 */
using CoreGraphics;
using AppKit;
using ScanCanvas.Selection;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	internal class SelectionPoint
	{
		public IUIFreeFormElementPoint Point { get; private set; }
		CGPoint coord;

		internal SelectionPoint(SCLMainView canvas, NSView canvasRoot, IUIFreeFormElementPoint point)
		{
			Point = point;
			var p = point.Coordinate;
			coord = canvas.ConvertPointToView (new CGPoint (p.X, p.Y), canvasRoot);
		}

		internal bool IsOverwrap(DoublePoint xy1, DoublePoint xy2)
		{
			return xy1.X <= coord.X && xy1.Y <= coord.Y && xy2.X >= coord.X && xy2.Y >= coord.Y;
		}
	}
}
