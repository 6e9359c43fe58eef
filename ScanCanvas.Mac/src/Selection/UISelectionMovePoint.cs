/*
 * A small square move handle placed by its center and drawn as a Rectangle.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
    public class UISelectionMovePoint : UISelectionMoveArea, IUISelectionMovePoint
    {
        public DoublePoint Center
        {
            set
			{
			    // Integer size/2 is 1, so center (50,30) gives a 2x2 rectangle at (49,29). The
			    // cast holds because the constructor stores a Rectangle.
			    int size = 2;
				(shape as Rectangle).SetData(value.X - size / 2, value.Y - size / 2, size, size);
            }
        }

        public UISelectionMovePoint(UISelectionFrame selectionFrame, IScanCanvasObject scobject)
		: base(selectionFrame, scobject)
        {
			shape = new Rectangle()
			{
				FillColor = 0x80FFFFFF,
				StrokeColor = 0xFF0000FF,
				StrokeThickness = 2,
				StrokeThicknessExpand = 10
			};
        }
    }
}
