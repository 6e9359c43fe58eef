/*
 * A move area laid along the selection outline. It is a thick stroke with HitStrokeOnly set, and
 * its path comes from Data.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
    public class UISelectionMoveBorder : UISelectionMoveArea, IUISelectionMoveBorder
    {
        public PathGeometry Data
        {
            set
			{
				// This property is write-only, and each assignment passes the outline geometry to
				// the shape.
				shape.SetGeometryData(value);
            }
        }

        public UISelectionMoveBorder(UISelectionFrame selectionFrame, IScanCanvasObject scobject)
		: base(selectionFrame, scobject)
        {
			shape = new Shape()
			{
				HitStrokeOnly = true,
				StrokeColor = 0x00FFFFFF,
				StrokeThickness = 8,
				FillColor = 0,
			};
        }
    }
}
