/*
 * A stroked Line for the selection's rotation line. The base class sets its two ends through
 * SetPoint, and its visibility is forwarded to the shape.
 */
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
	public class UISelectionRotationLine : UIBaseSelectionRotationLine
	{
        Line shape;
		
        public override object NativeShape
        {
            get
			{
				return shape;
            }
        }

		public override bool IsVisible
		{
			get
			{
				return shape.Visible;
			}
			set
			{
				shape.Visible = value;
			}
		}

		public UISelectionRotationLine()
		{
			shape = new Line
			{
				StrokeColor = 0xFF0000FF,
				StrokeThickness = 2,
			};
		}

		public override void SetPoint(DoublePoint startPoint, DoublePoint endPoint)
		{
			shape.SetData(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
		}
	}
}
