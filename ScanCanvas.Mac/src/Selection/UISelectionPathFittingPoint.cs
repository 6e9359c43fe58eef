/*
 * A handle for path fitting on the selected object, drawn from geometry the base class supplies as
 * Data. Mouse events are wrapped with the selected object and passed to the base handlers. Cursor
 * requests go to the owning frame.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
	public class UISelectionPathFittingPoint : UIBaseSelectionPathFittingPoint, IUISelectionPointHavingMouseEvent,
		IUISelectionElementHavingMouseEvent
	{
		Shape shape;
		UISelectionFrame frame;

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

		public UISelectionPathFittingPoint(UISelectionFrame selectionFrame, IScanCanvasObject scobject)
			: base(scobject)
		{
			frame = selectionFrame;
			// The shape starts from the base Data geometry, untransformed.
			shape = new Shape(Data)
			{
				FillColor = 0xFFFFFFFF,
				StrokeColor = 0xFF0000FF,
				StrokeThickness = 2,
				StrokeThicknessExpand = 6,
				StrokeMiterLimit = 0,
			};
		}

		protected override Transform Transform
		{
			set
			{
				// Reloading Data first makes each transform apply to the base geometry instead of
				// stacking on the previous one.
				shape.SetGeometryData(Data);
				shape.Transform(value);
			}
		}

		public void MouseDown(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseDown(this, CreateArgs(e));
		}

		public void MouseUp(SCMouseEventArgs e)
		{
		}

		public void RightMouseDown(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseRightButtonDown(this, CreateArgs(e));
		}

		public void RightMouseUp(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseRightButtonUp(this, CreateArgs(e));
		}

		public void MouseEnter(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseEnter ();
		}

		public void MouseLeave(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseLeave ();
		}

		public void MouseMove(SCMouseEventArgs e)
		{
		    // A move over the handle is treated as a fresh enter, so the same handling runs on
		    // every move.
		    e.Handled = OnMouseEnter ();
		}

		public void MouseDragged(SCMouseEventArgs e)
		{
		    // no event
		}

		protected override void SetCursor(bool global)
		{
			this.frame.SetCursor(CursorTypes.SearchingObject, global);
		}

		protected override void ClearCursor()
		{
			this.frame.ResetCursor();
		}

		SCSelectionFramePathFittingPointMouseEventArgs CreateArgs(SCMouseEventArgs e)
		{
			// Args carry the selected object, and the raw mouse state is copied in through the
			// object's manager.
			var args = new SCSelectionFramePathFittingPointMouseEventArgs(this.SCObject);
		    MouseDevice.SetMouseArgsProperties(SCObject.Manager, args, e);
			return args;
		}
	}
}
