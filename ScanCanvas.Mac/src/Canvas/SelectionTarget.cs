/*
 * Captures an object's rotated bounds in selection-view coordinates, so that rubber-band selection
 * can test overlap against them.
 */
using ScanCanvas;
using ScanCanvas.Group;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;
using AppKit;

namespace ScanCanvas.Canvas
{
	public class SelectionTarget
	{
		internal IScanCanvasObject SCObject{ get; private set; }
		internal Rect Bounds  { get; private set; }
		/// <summary>
		/// Clamps zero or negative sizes to 0.001, so a flat object, for example one with width 0,
		/// still gets a width of 0.001.
		/// </summary>
		double CheckZero(double value)
		{
			if (value <= 0.0) {
				return 0.001;
			} else {
				return value;
			}
		}

		internal SelectionTarget(NSView canvas, IScanCanvasObject obj)
		{
			SCObject = obj;
			var rect = obj.ObjFrame.RotatedBounds.Rect;
			var main = ((SCObject.Manager.CanvasManager.CanvasView as MainViewWrapper).Container as SCLMainView);
			var selectionCanvas = ((SCObject.Manager.CanvasManager.CanvasSelect as SelectionCanvasConatainer).Container as SCLSelectionView);
			var point = selectionCanvas.ConvertPointFromView (new CoreGraphics.CGPoint (rect.Left, rect.Top), main);
			var point2 = selectionCanvas.ConvertPointFromView (new CoreGraphics.CGPoint(rect.Right, rect.Bottom), main);

			Bounds = new Rect((double)point.X, (double)point.Y, CheckZero((double)(point2.X - point.X)), CheckZero((double)(point2.Y - point.Y)));
		}

		/// <summary>
		/// Overlap holds unless the rectangle from xy1 to xy2 lies wholly left of, right of, above
		/// or below the bounds; touching edges count as overlap.
		/// </summary>
		internal bool IsOverwrap(DoublePoint xy1, DoublePoint xy2, double w, double h)
		{
			if (xy1.X > Bounds.Right || xy2.X < Bounds.Left || xy1.Y > Bounds.Bottom || xy2.Y < Bounds.Top) {
				return false;
			}
			return true;
		}
	}
}
