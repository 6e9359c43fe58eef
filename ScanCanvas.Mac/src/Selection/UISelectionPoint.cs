/*
 * One of the eight resize handles, a Rectangle tied to a PointPosition. Every mouse event,
 * including button release, is sent to the base handlers with args that carry this handle's
 * position. SetCursor receives the cursor type to show and passes it on to the frame.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Selection
{
	public class UISelectionPoint : UIBaseSelectionPoint, IUISelectionPointHavingMouseEvent, IUISelectionElementHavingMouseEvent
	{
		Rectangle shape;
		UISelectionFrame frame;

		public override object NativeShape
		{
			get
			{
				return shape;
			}
		}

		/// <summary>
		/// This property is write-only, and the handle's box is copied into the rectangle.
		/// </summary>
		protected override Rect Data
		{
			set
			{
				shape.SetData(value.X, value.Y, value.Width, value.Height);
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
				// Visibility is filtered, so reading IsVisible after setting it to true can still
				// return false.
				shape.Visible = CheckIsVisible(value);
			}
		}

		bool CheckIsVisible(bool value)
		{
			// Handles stay hidden for objects whose manager is a mat manager. With no object, the
			// requested value is kept.
			if (SCObject != null && SCObject.Manager.IsMatManager) value = false;						
			return value;
		}

		public UISelectionPoint(UISelectionFrame selectionFrame, IScanCanvasObject scobject, PointPosition pointPosition)
			: base(scobject, pointPosition)
		{
			frame = selectionFrame;

			shape = new Rectangle()
			{
				FillColor = 0xFFFFFFFF,
				StrokeColor = 0xFF0000FF,
				StrokeThickness = 2,
				StrokeThicknessExpand = 6,
			};
		}

		public void MouseDown(SCMouseEventArgs e)
		{
		    // The position tells the handler which of the eight handles got the event.
		    e.Handled = OnMouseDown(this, CreateArgs(e, this.position));
		}

		public void MouseUp(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseUp(this, CreateArgs(e, this.position));
		}

		public void RightMouseDown(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseRightButtonDown (this, CreateArgs (e, this.position));
		}

		public void RightMouseUp(SCMouseEventArgs e)
		{
		    e.Handled = OnMouseRightButtonUp (this, CreateArgs (e, this.position));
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
		    // Moves are handled as repeated enters, so the enter handling runs on every move.
		    e.Handled = OnMouseEnter ();
		}

		public void MouseDragged(SCMouseEventArgs e)
		{
		    // no event
		}

		SCSelectionFramePointMouseEventArgs CreateArgs(SCMouseEventArgs e, PointPosition pos)
		{
			var args = new SCSelectionFramePointMouseEventArgs(this.SCObject, pos);
		    MouseDevice.SetMouseArgsProperties(this.SCObject.Manager, args, e);
		    return args;
		}

		protected override void SetCursor(bool global, CursorTypes cursor)
		{
			this.frame.SetCursor(cursor, global);
		}

		protected override void ClearCursor()
		{
			this.frame.ResetCursor();
		}
	}
}
