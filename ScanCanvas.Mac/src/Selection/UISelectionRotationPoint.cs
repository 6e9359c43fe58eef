/*
 * The rotation handle, an 8 by 8 Ellipse placed by its center. Mouse events go to the base
 * handlers with args carrying the selected object. It asks the frame for the cursor named
 * rotate_cursor.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
	public class UISelectionRotationPoint : UIBaseSelectionRotationPoint, IUISelectionPointHavingMouseEvent,
		IUISelectionElementHavingMouseEvent
	{
		Ellipse shape;
		UISelectionFrame frame;

		public override object NativeShape
		{
			get
			{
				return shape;
			}
		}

		public override DoublePoint Center
		{
			set
			{
				// Only the position changes: center (100,40) on the 8 by 8 ellipse puts its box at
				// (96,36).
				this.shape.CenterPoint = value;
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

		public UISelectionRotationPoint(UISelectionFrame frame, IScanCanvasObject scobject)
			: base(scobject)
		{
			this.frame = frame;

			// The ellipse is built at the origin with a fixed 8 by 8 size, and Center only moves
			// it later.
			shape = new Ellipse(0, 0, 8, 8)
			{
				FillColor = 0xFFFFFFFF,
				StrokeColor = 0xFF0000FF,
				StrokeThickness = 2,
				StrokeThicknessExpand = 4
			};
		}

		SCSelectionFrameRotationPointMouseEventArgs CreateArgs(SCMouseEventArgs e)
		{
			var args = new SCSelectionFrameRotationPointMouseEventArgs(this.SCObject);
		    MouseDevice.SetMouseArgsProperties(this.SCObject.Manager, args, e);

		    return args;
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
		    // Moves run the enter handling again, as on the other handles.
		    e.Handled = OnMouseEnter ();
		}

		public void MouseDragged(SCMouseEventArgs e)
		{
		    // no event
		}

		protected override void SetCursor(bool global)
		{
			// The cursor is passed by name here, not as a CursorTypes value, because the frame's
			// generic SetCursor accepts either.
			this.frame.SetCursor("rotate_cursor", global);
		}

		protected override void ClearCursor()
		{
			this.frame.ResetCursor();
		}
	}
}
