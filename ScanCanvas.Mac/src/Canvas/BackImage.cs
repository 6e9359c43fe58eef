/*
 * Holds an image with its placement rectangle and draws it shifted by a view origin; each new
 * instance takes the next id from a static counter shared by all instances.
 */
using AppKit;
using CoreGraphics;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	internal class BackImage
	{
		/// <summary>
		/// Shared across all instances and incremented in the constructor, so ids count up from 0
		/// in creation order.
		/// </summary>
		private static int BackId = 0;

		public CGRect Rect {get; private set;}
		public NSImage Image {get; private set;}
		public int Id {get; private set;}
		public BackImage (NSImage image, double left, double top, double width, double height) {
			Image = image;
			Rect = new CGRect (left, top, width, height);
			Id = BackId++;
		}

		/// <summary>
		/// Adds vo to the stored left and top and keeps the width and height, so the image moves
		/// with the origin but is never resized.
		/// </summary>
		public void Draw (DoublePoint vo) {
			Image.Draw (new CGRect (vo.X + Rect.Left, vo.Y + Rect.Top, Rect.Width, Rect.Height));
		}
	}
}
