/*
 * The outline drawn around a selection, a stroked Shape whose geometry and visibility are
 * forwarded from the base selection members.
 */
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
	public class UISelectionLine : UIBaseSelectionLine
	{
		Shape shape;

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

		/// <summary>
		/// This property is write-only, and each assignment passes the new outline geometry
		/// straight to the shape.
		/// </summary>
		public override PathGeometry Data
		{
			set
			{
				shape.SetGeometryData(value);
			}
		}

		public UISelectionLine()
		{
			shape = new Shape()
			{
				StrokeColor = 0xFF0000FF,
				StrokeThickness = 1,
				FillColor = 0,
			};
		}
	}
}
